/*
 * Singleton that connects the UI views to a CentralGateway. UI requests are forwarded to the
 * gateway. Incoming data such as PINs, beamer status, play area, ball size, menu structure,
 * settings and feedback arrives through the Recieve, New and Update methods. These methods store
 * state, set flags on the BootAndReconnectManager, and push results into views. Awake sets
 * Instance and the view list; Start then creates the gateway and begins the boot sequence.
 * ChangeView selects views by their index in _Views.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    static        MenuController _Instance;
    /// <summary>
    /// Takes the directory two levels above the assembly's CodeBase URI. Remove(0, 6) then drops
    /// leading characters of the URI scheme, leaving a file path.
    /// </summary>
    public static string         Root = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase)).Remove(0, 6);

    public GameObject ButtonBase;

    private MenuContentLoader _ContentLoader;

    public TextureHolder TH;

    /// <summary>
    /// BeamerPanel reads these values as 0 OFF, 1 ON, 2 COOL and 3 BOOT.
    /// </summary>
    private byte           _BeamerStatus;
    private CentralGateway _Central;

    public BootAndReconnectManager BnRmanager;

    /// <summary>
    /// This list is null until NewPins runs, and CheckPin and AddPin read it directly.
    /// </summary>
    private List<short> _Pins;

    /// <summary>
    /// Keeps 250 until RecieveBallSize stores a received value.
    /// </summary>
    public byte  DetectDistance = 250;
    public byte  DSoftStatus;
    public bool  IsCallibrated  = true;

    public WarningPopup _CallibrationWarning;
    public WarningPopup _BeamerOffWarning;

    public static MenuController Instance { get { return _Instance; } } //Instance of this class
    public void Initiate()
    {
      
    }

    public byte BeamerStatus
    {
        get { return _BeamerStatus; }
        set
        {
            // Every status marks the beamer status as received. The beamer-off warning is shown
            // for any value other than 1.
            _BeamerStatus              = value;
            BnRmanager.BeamerStatusReceived = true;
            _BeamerOffWarning.SetState(value != 1);
        }
    }

    public void Awake() {
        _Instance =                              this;
        // The list order fixes the view indices: 0 main menu, 1 lock, 2 admin, 3 game, 4 feedback,
        // 5 loading, 6 boot and reconnect.
        _Views    = new List<View> {_MainMenuView, _LockView, _AdminView, _GameView, _FeedbackView, _LoadingScreen, _BootAndReconnectView};

        _ContentLoader = new MenuContentLoader(ButtonBase);
    }


    public static void RunMethodOnMainThread(Action method)
    {
        // The action is queued on UnityMainThreadDispatcher so it runs on Unity's main thread,
        // where Unity objects may be touched.
        UnityMainThreadDispatcher.Instance().Enqueue(method);
    }

    public void Start()
    {
        // Unity runs Start after Awake, so Instance and _Views already exist when the gateway is
        // created and the boot begins.
        _Central  = new CentralGateway();
        language.StartUp();
        BnRmanager.Boot();
    }

    public void StopLoading()
    {
        _LoadingScreen.gameObject.SetActive(false);
    }

    public void BeginConnect()
    {
        _Central.StartConnecting();
    }

    public void GetPlayAreaStatus()
    {
        _Central.GetPlayAreaStatus();
    }

    public void GetBallSize()
    {
        _Central.GetDetectionDistance();
    }

    public void GetMenuStructure()
    {
        _Central.GetMenuStructure();
    }

    public void GetPins()
    {
        _Central.GetPINs();
    }

    public void GetBeamerStatus()
    {
        _Central.BeamerPowerQuery();
    }

    public void DoneConnectingAndLoading()
    {
        // The boot view is hidden first, the menu is built, and then the lock view is shown.
        _BootAndReconnectView.Hide();
        _MainMenuView.Setup();
        _LockView.Show();
    }

    public void ConnectedToCentral()
    {
        BnRmanager.Connected = true;
        language.SendLanguageCode();
    }

    public void SystemIsReady()
    {
        BnRmanager.SystemIsReady = true;
    }

    public void MenuSctructureBuild()
    {
        BnRmanager.MenuIsBuild = true;
    }

    public void RebootOrder()
    {
        _Central.RebootSystem();
    }

    public void ShutdownOrder()
    {
        _Central.ShutdownSystem();
    }

    internal void LoadingScreen(float time)
    {
        _LoadingScreen.Begin(time);
    }



    public void ChangeView(View sender, int viewNumber)
    {
        // The sender is hidden before the target is shown. viewNumber must be a valid index into
        // _Views.
        sender.Hide();
        _Views[viewNumber].Show();
    }

    public void ShowGameOptions(string path, byte iconID)
    {
        // View 3 is the game view. The view is switched before PathOfGame is set, so
        // GameView.OnEnable runs first.
        ChangeView(_MainMenuView, 3);
        _GameView.PathOfGame = path;
        // iconID indexes TextureHolder.ButtonIcons.
        _GameView.Icon.sprite = Instance.TH.ButtonIcons[iconID];
        // The reply comes back through ReceiveGameSettings to GameView.
        _Central.GetGameSettings(path);
    }
    
    public List<GameObject> LoadMenuButtonsWithPath(StructureEntry path)
    {
        
        return _ContentLoader.LoadPath(path);
    }

    public StructureEntry GetMenuRoot()
    {
        return _ContentLoader.Root;
    }

    public void GetMacAddress()
    {
        SystemBooter.ClearMacLink();
        _Central.GetMacAddressForCoupling();
    }

    public void GetSystemStatus()
    {
        _Central.CheckSystemStatus();
    }

    public void StartGame(string path)
    {
        // IsCallibrated starts as true and is updated by PlayAreaCallibrated.
        if (IsCallibrated)
        {
            _LoadingScreen.Begin(6);
            _Central.BootGame(path);
        }
        else
        {
            // This text has no "ERROR", so the feedback view shows an exit button rather than a
            // reboot.
            RecieveFeedback("Please callibrate the setup before playing. Contact an administrater if you do not know how.");
        }
    }

    public void ShowBootAndReconnectView()
    {
        // Every listed view is hidden, the boot view included, and then the boot view alone is
        // shown.
        foreach (View view in _Views)
        {
            view.Hide();
        }

        _BootAndReconnectView.Show();
    }

    public void LostConnectionWithCentral()
    {
        BnRmanager.Reconnect();
    }

    public void BeginConnectWithCentral()
    {
        _Central.StartConnecting();
    }

    public void StopGame()
    {
        _Central.StopCurrentGame();
    }

    public void NewPins(List<short> pins)
    {
        _Pins                         = pins;
        BnRmanager.PinsReceived = true;
        _AdminView.AdvPanel.UpdatePinDisplay(_Pins);
    }

    public byte CheckPin(short pin)
    {
        // Returns 2 for a PIN at index 0 or 1, 1 for any later PIN, and 0 if the PIN is unknown.
        // For example, with [1111, 2222, 3333], 2222 gives 2, 3333 gives 1 and 4444 gives 0.
        if (_Pins.Contains(pin))
        {
            return _Pins.IndexOf(pin) < 2 ? (byte)2 : (byte)1;
        }
            return 0;
    }

    public void BeamerKeystone(bool up)
    {
        _Central.BeamerKeyStone(up);
    }

    public void BeamerFocus(bool up)
    {
        _Central.BeamerFocus(up);
    }

    public void BeamerZoom(bool zoomIn)
    {
        _Central.BeamerZoom(zoomIn);
    }

    public void BeamerVolume(bool up)
    {
        _Central.BeamerVolume(up);
    }

    public void BeamerPower(bool on)
    {
        _Central.BeamerPower(on);
    }

    public void BeamerPowerQuery()
    {
        _Central.BeamerPowerQuery();
    }

    public void BeamerPowerUpdate(byte status)
    {
        BeamerStatus = status;
    }

    public void BeamerInputHDMI1(bool isHDMI1)
    {
        _Central.SetBeamerInput(isHDMI1);
    }

    

    public bool AddPin(short pin)
    {
        // Duplicates are rejected. The limit of eight counts the two leading PINs too. The local
        // list is not changed here; it is replaced when NewPins receives the new list.
        if (CheckPin(pin) != 0)
        {
            return false;
        }

        if (_Pins.Count < 8)
        {
            _Central.AddPIN(pin);
            return true;
        }

        return false;
    }

    public void ClearPins()
    {
        _Central.ClearUserPINs();
    }

    public void RemovePin(string pin)
    {
        // Int16.Parse throws on text that is not a number or that falls outside the short range.
        _Central.RemovePIN(Int16.Parse(pin));
    }

	public void ResetDepth()
	{
		_Central.ResetDepth ();
	}

    public void GetPlayCorners()
    {
        _Central.GetPlayAreaCorners();
    }

    public void SendNewPlayarea(Vector2[] corners)
    {
        _Central.Callibrate(new List<Vector2>(corners));
    }

    public void RecievePlayArea(List<Vector2> corners)
    {
        _AdminView.SetPlayArea(corners.ToArray());
    }

    public void RecieveFeedback(string msg)
    {
        // Any message containing "ERROR" becomes blocking, which shows reboot instead of exit.
        _FeedbackView.SetMessage(msg, msg.Contains("ERROR"));
        _FeedbackView.Show();
    }

    public void RecieveMenuStructure(byte[] data)
    {
        _ContentLoader.BuildStructure(data);
    }


    public void PlayAreaCallibrated(byte AreaIsCallibrated)
    {
        BnRmanager.PlayAreaRecieved = true;
        // Only a value of 1 counts as calibrated; any other value shows the calibration warning.
        IsCallibrated               = AreaIsCallibrated == 1;

        _CallibrationWarning.SetState(!IsCallibrated);
    }

    public void SetLanguage(string code)
    {
        _Central.SetLanguage(code);
    }

    public void SwitchBallSize(byte halfsize, short distance)
    {
        // The half-size flag and the distance are sent as two separate gateway calls, in this
        // order.
        _Central.SetHalfsize(halfsize);
        _Central.SetDetectionDistance(distance);
    }
    
    public void RecieveBallSize(byte dist)
    {
        BnRmanager.BallSizeReceived = true;
        DetectDistance              = dist;
    }

    public void RecieveDSoftStatus(byte state)
    {
        DSoftStatus = state;
    }

    public void RecieveOffset(short offset)
    {
        _AdminView.SetOffsetNumber(offset);
    }

    public void SetOffset(short offset)
    {
        _Central.SetDetectionOffset(offset);
        
    }

    public void GetOffset()
    {
        _Central.GetDetectionOffset();
    }

    public void SetDSoftStatus(byte state)
    {
        _Central.SetDSoftState(state);
    }

    public void GetDSoftStatus()
    {
        _Central.GetDSoftState();
    }

    public void ReceiveGameSettings(string settingData)
    {
        _GameView.ReceiveGameSettings(settingData);
    }

    public void SendGameSettings(string path, string settingData)
    {
        _Central.SendGameSettings(path, settingData);
    }

    
	//Used to bring up the play area detection overlay, used in callibration for admins and game starup
	public void CallibrationAid(bool on)
	{
		// Turning the aid off uses StopCurrentGame, the same gateway call that StopGame makes.
		if (on) 
		{
            _Central.BootCallibrationAid();
        } 
		else
		{
            _Central.StopCurrentGame();
        }
	}

    //References to nessecary objects
    public MainView          _MainMenuView;
    /// <summary>
    /// This view is not in _Views, so ChangeView cannot reach it by index and
    /// ShowBootAndReconnectView does not hide it.
    /// </summary>
    public LockView          _LockAdminView;
    public LockView          _LockView;
    public AdminView         _AdminView;
    public GameView          _GameView;
    public FeedbackView      _FeedbackView;
    public LoadingView       _LoadingScreen;
    public View              _BootAndReconnectView;

    public LanguageSwitcher language;
	
	
    private List<View> _Views;
}
