/*
 * Switches between calibration sub-panels and starts the calibration aid when enabled.
 * ResetDSoftStatus sets DSoft status 1 and stops the aid.
 */
using UnityEngine;

public class CallibrationPanel : MonoBehaviour
{
	public GameObject[] SubPanels;

	public void ChangePanel(int nr)
	{
		foreach (GameObject go in SubPanels)
		{
			go.SetActive(false);
		}
		// nr must be a valid index into SubPanels.
		SubPanels[nr].SetActive(true);
	}

	void OnEnable()
	{
        MenuController.Instance.CallibrationAid(true);
	}

    public void ResetDSoftStatus()
    {
        MenuController.Instance.SetDSoftStatus(1);
        // Turning the aid off goes through the gateway's StopCurrentGame.
        MenuController.Instance.CallibrationAid(false);
    }
}
