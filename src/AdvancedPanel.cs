/*
 * Admin panel that shows each frame whether a tablet is coupled, lists the user PINs, and keeps
 * track of one selected PinLabel. It forwards PIN, coupling, reboot, shutdown and
 * login-requirement actions. MenuController.NewPins calls UpdatePinDisplay each time a PIN list
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvancedPanel : MonoBehaviour
{
    public Image I_Coupled;
    public Sprite S_Coupled;
    public Sprite S_UnCoupled;

    public Text[] PinDisplays;
    public PinLabel _SelectedPin;

    public AddPinPanel P_AddPin;

    public Button BT_AddPin;

    public Toggle TG_RequereLogin;

    void Start()
    {
        TG_RequereLogin.isOn = LockView.UserLoginEnabled;
    }

    void Update()
    {
        // Comparing against the current sprite means the icon is swapped only when the coupled
        // state changes, not every frame.
        if (SystemBooter.IsCoupled() && I_Coupled.sprite == S_UnCoupled)
        {
            I_Coupled.sprite = S_Coupled;
            I_Coupled.color  = new Color(0, 255, 0);
        }
        else if (!SystemBooter.IsCoupled() && I_Coupled.sprite == S_Coupled)
        {
            I_Coupled.sprite = S_UnCoupled;
            I_Coupled.color  = new Color(225, 85, 0);
        }
    }

    public void UpdatePinDisplay(List<short> pins)
    {
        // The selection is dropped because the labels are about to be rewritten.
        if (_SelectedPin != null)
        {
            _SelectedPin.Deselect();
            _SelectedPin = null;
        }
        int index = 0;
        foreach (Text display in PinDisplays)
        {
            display.text = string.Empty;

            // The first two PINs in the list are never shown; CheckPin gives those two positions
            // level 2. For example, with 5 PINs the first three displays show pins[2] to pins[4]
            // and the rest stay blank.
            if (index < pins.Count-2)
            {
                display.text = pins[2 + index].ToString();
            }
            index++;
        }
    }

    public void BT_AddPin_Clicked()
    {
        P_AddPin.Show();
        // Stays off until AddPinPanel.Hide turns it back on.
        BT_AddPin.interactable = false;
    }


    public void BT_PinClear_Click()
    {
        MenuController.Instance.ClearPins();
    }

    public void BT_PinRemove_Click()
    {
        if (_SelectedPin != null)
        {
            MenuController.Instance.RemovePin(_SelectedPin.text.text);
        }
    }

    public void PinSelected(PinLabel selected)
    {
        if (_SelectedPin != null)
        {
            // The previous label is deselected here; selecting the new one is left to the caller.
            _SelectedPin.Deselect();
        }
        _SelectedPin = selected;
    }


    public void BT_CoupleTablet_Clicked()
    {
        // MenuController.GetMacAddress clears the MAC link again before it asks the gateway for
        // the coupling address.
        SystemBooter.ClearMacLink();
        MenuController.Instance.GetMacAddress();
    }

    public void BT_RebootSystem_Clicked()
    {
        MenuController.Instance.RebootOrder();
    }

    public void BT_ShutdownSystem_Clicked()
    {
        MenuController.Instance.ShutdownOrder();
    }

    public void SetRequereLogin(bool value)
    {
        // This writes a static field on LockView, so it affects every LockView.
        LockView.UserLoginEnabled = value;
    }
}
