/*
 * Runs the startup and reconnect sequence and reports its progress on one label. Boot or Reconnect
 * clears every progress flag, shows the boot-and-reconnect view and starts a coroutine that asks
 * MenuController to connect to the central every 20 seconds until Connected is set. Other code
 * reports progress through the write-only properties. Each false-to-true change calls
 * UpdateLabelToCurrentStatus, which picks the first unmet step in a fixed order, shows its text
 * and starts a coroutine that repeats that step's request every 5 seconds until its flag is set.
 * When every flag is set, MenuController is told that loading is done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BootAndReconnectManager : MonoBehaviour
{
    public Text Label;

    private bool _Connected = false;
    /// <summary>
    /// Write-only, like the six properties below. Only a change from false to true moves the
    /// sequence on. Setting false, or setting true again, just stores the value.
    /// </summary>
    public bool Connected
    {
        set
        {
            var oldValue = _Connected;
            _Connected = value;

            if (!oldValue && value)
            {
                UpdateLabelToCurrentStatus();
            }
        }
    }

    private bool _SystemIsReady = false;
    public bool SystemIsReady
    {
        set
        {
            var oldValue = _SystemIsReady;
            _SystemIsReady = value;

            if (!oldValue && value)
            {
                UpdateLabelToCurrentStatus();
            }
        }
    }

    private bool _MenuIsBuild = false;
    public bool MenuIsBuild
    {
        set
        {
            var oldValue = _MenuIsBuild;
            _MenuIsBuild = value;

            if (!oldValue && value)
            {
                UpdateLabelToCurrentStatus();
            }
        }
    }

    private bool _BeamerStatusReceived = false;
    public bool BeamerStatusReceived
    {
        set
        {
            var oldValue = _BeamerStatusReceived;
            _BeamerStatusReceived = value;

            if (!oldValue && value)
            {
                UpdateLabelToCurrentStatus();
            }
        }
    }

    private bool _BallSizeReceived = false;
    public bool BallSizeReceived
    {
        set
        {
            var oldValue = _BallSizeReceived;
            _BallSizeReceived = value;

            if (!oldValue && value)
            {
                UpdateLabelToCurrentStatus();
            }
        }
    }

    private bool _PlayAreaRecieved = false;
    public bool PlayAreaRecieved
    {
        set
        {
            var oldValue = _PlayAreaRecieved;
            _PlayAreaRecieved = value;

            if (!oldValue && value)
            {
                UpdateLabelToCurrentStatus();
            }
        }
    }

    private bool _PinsReceived = false;
    public bool PinsReceived
    {
        set
        {
            var oldValue = _PinsReceived;
            _PinsReceived = value;

            if (!oldValue && value)
            {
                UpdateLabelToCurrentStatus();
            }
        }
    }


    /// <summary>
    /// Writes the backing fields rather than the properties, so clearing them never triggers a
    /// label update.
    /// </summary>
    private void ResetBootParameters()
    {
        _Connected = false;
        _SystemIsReady = false;
        _MenuIsBuild = false;
        _BeamerStatusReceived = false;
        _BallSizeReceived = false;
        _PlayAreaRecieved = false;
        _PinsReceived = false;
    }

    public void Boot()
    {
        ResetBootParameters();

        // Only a coupled install, one with a saved server MAC, gets the wake coroutine. Otherwise
        // the label says so, but the connection is still attempted below.
        if (SystemBooter.IsCoupled())
        {
            // Coroutines are started by name, so renaming the iterator methods below would keep
            // them from starting.
            StartCoroutine("BootSystem");

            Label.text = LanguageController.Instance.GetText((int)Lines.System_is_booting_);
        }
        else
        {
            Label.text = LanguageController.Instance.GetText((int)Lines.System_is_not_coupled_);
        }

        MenuController.Instance.ShowBootAndReconnectView();
        StartCoroutine("ConnectToCentral");
    }

    public void Reconnect()
    {
        ResetBootParameters();

        // Unlike Boot, this skips the wake step and only retries the connection.
        Label.text = LanguageController.Instance.GetText((int)Lines.Trying_to_reconnect_);

        MenuController.Instance.ShowBootAndReconnectView();
        StartCoroutine("ConnectToCentral");
    }

    private void UpdateLabelToCurrentStatus()
    {
        // Nothing happens until connected, so flags set earlier are only acted on once Connected
        // turns true. For example, if SystemIsReady and MenuIsBuild are already true when
        // Connected is set, the label goes straight to the beamer step.
        if (_Connected)
        {
            if (!_SystemIsReady)
            {
                Label.text = LanguageController.Instance.GetText((int)Lines._Analysing_hardware_);
                StartCoroutine("GetSystemStatus");
            }
            else if (!_MenuIsBuild)
            {
                Label.text = LanguageController.Instance.GetText((int)Lines._Loading_software_);
                StartCoroutine("GetMenuBuild");
            }
            else if (!_BeamerStatusReceived)
            {
                Label.text = LanguageController.Instance.GetText((int)Lines._Obtaining_beamer_status_);
                StartCoroutine("GetBeamerStatus");
            }
            else if (!_BallSizeReceived)
            {
                Label.text = LanguageController.Instance.GetText((int)Lines._Researching_ball_status_);
                StartCoroutine("GetBallSize");
            }
            else if (!_PlayAreaRecieved)
            {
                Label.text = LanguageController.Instance.GetText((int)Lines._Researching_play_area_status_);
                StartCoroutine("GetPlayAreaStatus");
            }
            else if (!_PinsReceived)
            {
                Label.text = LanguageController.Instance.GetText((int)Lines._Getting_positions_from_pins_);
                StartCoroutine("GetPins");
            }
            else
            {
                // Reached only after the connection and all six later steps are done.
                MenuController.Instance.DoneConnectingAndLoading();
            }
        }
    }


    /// <summary>
    /// Resends the wake request every 20 seconds while not connected. WaitForSecondsRealtime keeps
    /// counting even when Time.timeScale is 0.
    /// </summary>
    private IEnumerator BootSystem()
    {
        while (!_Connected)
        {
            SystemBooter.BootDaltabexSystem();


            yield return new WaitForSecondsRealtime(20);
        }
    }

    private IEnumerator ConnectToCentral()
    {
        while (!_Connected)
        {
            MenuController.Instance.BeginConnectWithCentral();

            yield return new WaitForSecondsRealtime(20);
        }
    }

    /// <summary>
    /// Each later step follows this pattern: the request is sent again every 5 seconds until the
    /// answering code sets the flag. The loop then ends at its next check, after the current wait.
    /// </summary>
    private IEnumerator GetSystemStatus()
    {
        while (!_SystemIsReady)
        {
            MenuController.Instance.GetSystemStatus();

            yield return new WaitForSecondsRealtime(5);
        }
    }

    private IEnumerator GetMenuBuild()
    {
        while (!_MenuIsBuild)
        {
            MenuController.Instance.GetMenuStructure();

            yield return new WaitForSecondsRealtime(5);
        }
    }

    private IEnumerator GetBeamerStatus()
    {
        while (!_BeamerStatusReceived)
        {
            MenuController.Instance.GetBeamerStatus();

            yield return new WaitForSecondsRealtime(5);
        }
    }

    private IEnumerator GetBallSize()
    {
        while (!_BallSizeReceived)
        {
            MenuController.Instance.GetBallSize();

            yield return new WaitForSecondsRealtime(5);
        }
    }

    private IEnumerator GetPlayAreaStatus()
    {
        while (!_PlayAreaRecieved)
        {
            MenuController.Instance.GetPlayAreaStatus();

            yield return new WaitForSecondsRealtime(5);
        }
    }

    private IEnumerator GetPins()
    {
        while (!_PinsReceived)
        {
            MenuController.Instance.GetPins();

            yield return new WaitForSecondsRealtime(5);
        }
    }
}
