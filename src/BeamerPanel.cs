/*
 * Beamer control panel. Each frame it rewrites its status label from MenuController.BeamerStatus,
 * and it sends keystone, input and power commands. It opens the loading screen before each
 * command. Power only toggles from status 0 or 1; any other status shows a feedback message
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeamerPanel : MonoBehaviour
{
    public Text T_BeamerStatus;

    void Update()
    {
        // The text before the first colon is kept as a prefix so the suffix can be replaced every
        // frame. For example, "Beamer: ON" becomes "Beamer:" and then "Beamer: OFF" when the
        // status is 0. Any status outside 0 to 3 leaves just the prefix and the colon.
        string[] splitText = T_BeamerStatus.text.Split(':');
        T_BeamerStatus.text = splitText[0] + ":";
        switch (MenuController.Instance.BeamerStatus)
        {
            case 0:
                T_BeamerStatus.text += " OFF";
                break;
            case 1:
                T_BeamerStatus.text += " ON";
                break;
            case 2:
                T_BeamerStatus.text += " COOL";
                break;
            case 3:
                T_BeamerStatus.text += " BOOT";
                break;
        }
    }

    public void BT_KeyUp_Clicked()
    {
		MenuController.Instance.LoadingScreen (-1);
        MenuController.Instance.BeamerKeystone(true);
    }

    public void BT_KeyDown_Clicked()
    {
		MenuController.Instance.LoadingScreen (-1);
        MenuController.Instance.BeamerKeystone(false);
    }

    public void BT_HDMI1_Clicked()
    {
		MenuController.Instance.LoadingScreen (-1);
        MenuController.Instance.BeamerInputHDMI1(true);
    }

    public void BT_HDMI2_Clicked()
    {
		MenuController.Instance.LoadingScreen (-1);
        MenuController.Instance.BeamerInputHDMI1(false);
    }

    public void BT_BeamerPower_Clicked()
    {
        // Status 0 turns the beamer on and 1 turns it off. Statuses 2 and 3, which the label shows
        // as COOL and BOOT, are refused.
        switch (MenuController.Instance.BeamerStatus)
        {
            case 0:
				MenuController.Instance.LoadingScreen (-1);
                MenuController.Instance.BeamerPower(true);
                break;
            case 1:
				MenuController.Instance.LoadingScreen (-1);
                MenuController.Instance.BeamerPower(false);
                break;
            default:
                MenuController.Instance.RecieveFeedback("Beamers cannot be turned on or off during a transitional state. Please wait.");
                break;
        }
    }
}
