using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message view. A blocking message hides the exit button and shows a reboot button instead.
/// MenuController treats any message containing "ERROR" as blocking.
/// </summary>
public class FeedbackView : View
{

	public Text       T_Text;
	public GameObject BT_Exit;
	public GameObject BT_Reboot;

	public void SetMessage(string text, bool blocker)
	{
		T_Text.text       = text;
		BT_Exit.SetActive(!blocker);
		BT_Reboot.SetActive(blocker);
	}

	public void BT_Reboot_Clicked()
	{
		MenuController.Instance.RebootOrder();
	}
}
