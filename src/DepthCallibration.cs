/*
 * Depth offset panel. On enable it sets DSoft status 4 and requests the offset, which arrives
 * through SetOffsetText. ChangeOffset steps the offset by one and sends it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepthCallibration : MonoBehaviour
{
	public Text T_offset;

	private short _Offset;

	void OnEnable()
	{
        MenuController.Instance.SetDSoftStatus(4);
        MenuController.Instance.GetOffset();
	}

	public void SetOffsetText(short offset)
	{
		_Offset = offset;
		T_offset.text = _Offset.ToString();
	}

	public void ChangeOffset(bool up)
	{
		if (up)
		{
			_Offset++;
		}
		else
		{
			_Offset--;
		}
		// The label is not updated here; it changes only when SetOffsetText is called.
		MenuController.Instance.SetOffset(_Offset);
	}
}
