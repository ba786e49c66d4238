using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PIN keypad in front of the menu. The user lock lets admin and user PINs through, the admin lock
/// (MenuController._LockAdminView) only admin PINs.
/// </summary>
public class LockView : View
{
    public Text       DisplayText;
    public FailedText Failed;

    private string _EnteredPin = string.Empty;

    /// <summary>
    /// Whether players need a PIN to reach the main menu. Kept in PlayerPrefs, on by default.
    /// </summary>
    public static bool UserLoginEnabled
    {
        get { return PlayerPrefs.GetInt("UserLoginEnabled", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("UserLoginEnabled", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    private bool IsAdminLock
    {
        get { return MenuController.Instance._LockAdminView == this; }
    }

    public override void Show()
    {
        // While login is off, the user lock opens straight onto the main menu.
        if (!UserLoginEnabled && !IsAdminLock)
        {
            MenuController.Instance.ChangeView(this, 0);
            return;
        }
        base.Show();
    }

    public void BT_KeypadNr_Click(string number)
    {
        // Entry is capped at 4 digits, as in the add PIN panel.
        if (_EnteredPin.Length < 4)
        {
            _EnteredPin += number;
            UpdateDisplay();
        }
    }

    public void BT_Del_Clicked()
    {
        if (_EnteredPin.Length > 0)
        {
            _EnteredPin = _EnteredPin.Remove(_EnteredPin.Length - 1);
            UpdateDisplay();
        }
    }

    public void BT_Enter_Clicked()
    {
        short pin;
        // An empty entry fails to parse and counts as an unknown PIN.
        byte level = Int16.TryParse(_EnteredPin, out pin) ? MenuController.Instance.CheckPin(pin) : (byte)0;
        _EnteredPin = string.Empty;
        UpdateDisplay();

        if (level == 2)
        {
            MenuController.Instance.ChangeView(this, 2);
        }
        else if (level == 1 && !IsAdminLock)
        {
            MenuController.Instance.ChangeView(this, 0);
        }
        else
        {
            Failed.GO();
        }
    }

    /// <summary>
    /// Only the admin lock has a way back to the main menu; the user lock has to be passed.
    /// </summary>
    public void BT_Back_Clicked()
    {
        if (IsAdminLock)
        {
            MenuController.Instance.ChangeView(this, 0);
        }
    }

    private void UpdateDisplay()
    {
        DisplayText.text = new string('*', _EnteredPin.Length);
    }
}
