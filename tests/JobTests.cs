/*
 * Drives the menu through the tablet's scene against a CentralUnit on loopback, one test per job.
 * Each test opens a Tablet and acts through Tap, Pin or the controller. It then checks two sides:
 * what the scene shows or activates, and which requests the central logged or what state it now
 * holds. Replies land over later frames, so waits go through Until instead of asserting at once.
 * AssertStepsInOrder is the shared boot check, used by both the first boot and the reconnect.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the menu, through the player's scene and the central stand-in.</summary>
public class JobTests
{
    /// <summary>
    /// The boot labels in the order the steps run; StepRequests lists, in the same order, the lines
    /// CentralUnit logs for the requests of one boot.
    /// </summary>
    static readonly string[] BootSteps = { "Analysing hardware...", "Loading software...", "Obtaining beamer status...", "Researching ball status...", "Researching play area status...", "Getting positions from pins..." };
    static readonly string[] StepRequests = { "12 system status", "16 menu structure", "23 beamer query", "25 get detection distance", "19 play area status", "7 get pins" };

    /// <summary>
    /// A step whose reply comes within the same frame is never on screen, so the labels seen must
    /// be the steps in order, ending with the last; the central's log has every step's request.
    /// </summary>
    static void AssertStepsInOrder(Tablet t, IEnumerable<string> labels, int boots)
    {
        // Only boot-step labels are kept. The next assert passes only if they follow BootSteps'
        // order with no repeats, since Where yields each step at most once: "Analysing
        // hardware...", "Getting positions from pins..." passes, while the same two reversed or
        // "Analysing hardware..." twice fails.
        string[] shown = labels.Where(BootSteps.Contains).ToArray();
        Assert.Equal(BootSteps.Where(shown.Contains), shown);
        Assert.Equal(BootSteps.Last(), shown.Last());
        // Each boot logs the six requests once, so boots of 2 expects the list twice in a row; "29
        // ..." language lines are dropped because they are not part of this sequence.
        Assert.Equal(Enumerable.Repeat(StepRequests, boots).SelectMany(step => step), t.Central.Requests.Where(request => !request.StartsWith("29 ")));
    }

    [Fact]
    public void Boot_goes_through_every_step_to_the_lock_view_and_wakes_a_coupled_system()
    {
        // The socket is bound before the tablet starts so that the wake packet sent during boot
        // can be received here.
        using (UdpClient wake = new UdpClient(new IPEndPoint(IPAddress.Loopback, 3)))
        using (Tablet t = new Tablet("AA-BB-CC-DD-EE-FF", boot: false, central: false))
        {
            using (t.CentralBackInASecond())
            {
                t.Until(() => t.Active("LockView"));
            }
            // Before the central answered, the boot view read the first-start text; the reconnect
            // test expects "Trying to reconnect..." instead.
            Assert.Equal("System is booting...", t.LabelBeforeCentral);
            AssertStepsInOrder(t, t.BootLabels, 1);
            Assert.False(t.Active("BootView"));
            wake.Client.ReceiveTimeout = 2000;
            IPEndPoint from = null;
            // A wake-on-LAN magic packet is six 0xFF bytes followed by the MAC sixteen times, 6 +
            // 16 × 6 = 102 bytes; the 2 s ReceiveTimeout makes a missing packet fail instead of
            // hang.
            Assert.Equal(102, wake.Receive(ref from).Length);
        }
    }

    [Fact]
    public void Reconnect_runs_the_boot_steps_again_when_the_central_is_back()
    {
        using (Tablet t = new Tablet())
        {
            // Labels from the first boot are skipped below, so only the reconnect's labels are
            // checked.
            int before = t.BootLabels.Count;
            // Stop closes every client socket, which drops the tablet's connection and starts its
            // reconnect path.
            t.Central.Stop();
            using (t.CentralBackInASecond())
            {
                // LockView alone could still be left over from the first boot; a second "7 get
                // pins" line shows the second boot has reached its last request.
                t.Until(() => t.Central.Requests.Count(request => request == "7 get pins") == 2 && t.Active("LockView"));
            }
            Assert.Equal("Trying to reconnect...", t.LabelBeforeCentral);
            // boots is 2 because the central's log still holds the first boot's requests.
            AssertStepsInOrder(t, t.BootLabels.Skip(before), 2);
        }
    }

    [Fact]
    public void Log_in_lets_each_PIN_through_to_its_level()
    {
        using (Tablet t = new Tablet())
        {
            // Timed from the failed tap: the failure view must hide itself after 5 to 7 seconds.
            Stopwatch shown = Stopwatch.StartNew();
            t.Tap("LockView BT_Enter_Clicked");
            Assert.True(t.Shows("LockViewFailed: Wrong PIN"));
            t.Until(() => !t.Active("LockViewFailed"));
            Assert.InRange(shown.Elapsed.TotalSeconds, 5, 7);
            // 9999 matches no PIN and 1111 is a user PIN; at the admin lock the user PIN 2222 is
            // refused and only 4321 passes.
            t.Pin("LockView", "9999");
            Assert.True(t.Active("LockViewFailed"));
            t.Pin("LockView", "1111");
            Assert.True(t.Active("MainView") && !t.Active("LockView"));
            t.Tap("MainView BT_Admin_Clicked");
            t.Pin("AdminLockView", "2222");
            Assert.True(t.Active("AdminLockViewFailed"));
            t.Pin("AdminLockView", "4321");
            Assert.True(t.Active("AdminView") && !t.Active("AdminLockView"));
            t.Tap("AdminView BT_exit_Click", "MainView BT_Lock_Clicked");
            // At the plain lock, an admin PIN skips the main view and opens AdminView directly.
            t.Pin("LockView", "1234");
            Assert.True(t.Active("AdminView"));
        }
    }

    [Fact]
    public void Browsing_opens_folders_goes_back_and_the_lock_tap_locks_or_stops_the_game()
    {
        using (Tablet t = new Tablet())
        {
            t.Pin("LockView", "1111");
            ScalingGridLayout grid = t.Controller._MainMenuView.Grid;
            // The root entries appear as items named by their ids, in order.
            Assert.Equal(new[] { "100", "200", "300" }, grid.Items.Select(item => item.name));
            Assert.All(grid.Items, item => Assert.Same(grid.transform, item.transform.parent));
            RectTransform first = grid.Items[0].GetComponent<RectTransform>(), last = grid.Items[2].GetComponent<RectTransform>();
            // The gap left of the first item equals the gap right of the last to three decimals,
            // so the row is centred between the grid's anchors.
            Assert.Equal(first.anchorMin.x - grid.MinAnchors.x, grid.MaxAnchors.x - last.anchorMax.x, 3);
            Assert.True(t.Shows("200: [Icon4]"));
            // Opening 200, then 210, replaces the items with 210's single child; Back returns to
            // 210's level, not to the root.
            t.Tap("200 Clicked", "210 Clicked");
            Assert.Equal(new[] { "211" }, grid.Items.Select(item => item.name));
            t.Tap("MainView BT_Back_Clicked");
            Assert.True(t.Shows("210: [Icon5]") && !t.Active("211"));
            t.Tap("MainView BT_Lock_Clicked");
            Assert.True(t.Active("LockView") && !t.Active("MainView"));
            t.Pin("LockView", "1111");
            // With user log-in off, the lock tap does not lock: it sends "11 stop game" and the
            // main view stays.
            LockView.UserLoginEnabled = false;
            t.Tap("MainView BT_Lock_Clicked");
            t.Until(() => t.Got("11 stop game"));
            Assert.True(t.Active("MainView"));
        }
    }

    [Fact]
    public void A_game_is_set_up_and_started_once_the_play_area_is_calibrated()
    {
        using (Tablet t = new Tablet())
        {
            t.OpenFootball();
            // Difficulty starts at Normal, and the third settings row stays hidden.
            Assert.True(t.Shows("GameIcon: [Icon2]") && t.Shows("SettingValue1: Normal") && !t.Active("SettingRow3"));
            t.Tap("SettingRow1 BT_ChangeSetting_Clicked");
            Assert.True(t.Shows("Easy: Easy") && t.Shows("Hard: Hard"));
            t.Tap("Hard Selected");
            // Choosing Hard sends request 33. CentralUnit's SetSetting replaces the second $ field
            // of the Difficulty part, so its text for game 101 starts "#Difficulty$Hard$list" with
            // the options kept.
            t.Until(() => t.Central.Settings(101).StartsWith("#Difficulty$Hard$list"));
            Assert.True(t.Shows("SettingValue1: Hard") && !t.Active("Easy"));
            t.Tap("GameView StartGame");
            // While the play area is not calibrated, starting shows only this message and sends no
            // "17 boot game".
            Assert.True(t.Shows("FeedbackText: Please callibrate the setup before playing. Contact an administrater if you do not know how."));
            Assert.False(t.Got("17 boot game 101"));
            t.Tap("FeedbackView Hide", "101 Clicked");
            t.Until(() => t.Shows("SettingName1: Difficulty"));
            t.Tap("GameView BT_Back_Clicked");
            Assert.True(t.Active("MainView") && !t.Active("GameView"));
            // The play area is marked calibrated directly on the controller, so 102 boots without
            // a calibration round trip.
            t.Controller.PlayAreaCallibrated(1);
            t.Tap("102 Clicked");
            t.Until(() => t.Got("17 boot game 102"));
            // The loading view lies over the main view, so both are active.
            Assert.True(t.Active("LoadingView") && t.Active("MainView"));
        }
    }

    [Fact]
    public void Feedback_is_shown_and_an_error_offers_only_reboot()
    {
        using (Tablet t = new Tablet())
        {
            // An ordinary text offers Exit; the "ERROR ..." text offers only Reboot, whose tap
            // sends "20 reboot".
            t.Central.Feedback("Game ended");
            t.Until(() => t.Shows("FeedbackText: Game ended"));
            Assert.True(t.Active("FeedbackExit") && !t.Active("FeedbackReboot"));
            t.Central.Feedback("ERROR camera lost");
            t.Until(() => t.Shows("FeedbackText: ERROR camera lost"));
            Assert.True(!t.Active("FeedbackExit") && t.Active("FeedbackReboot"));
            t.Tap("FeedbackView BT_Reboot_Clicked");
            t.Until(() => t.Got("20 reboot"));
        }
    }

    [Fact]
    public void User_PINs_are_listed_removed_added_and_cleared()
    {
        using (Tablet t = new Tablet())
        {
            t.Admin(0);
            // The admin PINs 1234 and 4321 are not listed; the user slots show 1111, 2222 and an
            // empty third.
            Assert.True(t.Shows("PinLabel1: 1111") && t.Shows("PinLabel2: 2222") && t.Shows("PinLabel3: "));
            t.Tap("PinLabel1 Clicked");
            Assert.True(t.Active("PinMark1"));
            t.Tap("AdvancedPanel BT_PinRemove_Click");
            t.Until(() => t.Shows("PinLabel1: 2222"));
            // After 1111 is removed, the central's list keeps its order with the admin pair first.
            Assert.Equal(new short[] { 1234, 4321, 2222 }, t.Central.Pins);
            t.Tap("AdvancedPanel BT_AddPin_Clicked", "AddPinPanel BT_AddClicked");
            // Adding with nothing entered is refused with the feedback and disables the add
            // button.
            Assert.True(t.Active("AddPinFeedback") && !t.Controller._AdminView.AdvPanel.BT_AddPin.interactable);
            // Delete drops the 9, and the 1 typed after 5 6 7 8 is ignored, so the display holds
            // at most four digits.
            t.Tap("AddPinPanel BT_KeypadNr_Click 5", "AddPinPanel BT_KeypadNr_Click 6", "AddPinPanel BT_KeypadNr_Click 9", "AddPinPanel BT_Del_Clicked");
            t.Tap("AddPinPanel BT_KeypadNr_Click 7", "AddPinPanel BT_KeypadNr_Click 8", "AddPinPanel BT_KeypadNr_Click 1");
            Assert.True(t.Shows("AddPinDisplay: 5 6 7 8"));
            t.Tap("AddPinPanel BT_AddClicked");
            t.Until(() => t.Shows("PinLabel2: 5678"));
            // 4321 is already an admin PIN, so adding it is refused and its feedback is then
            // awaited to hide.
            t.Tap("AddPinPanel BT_KeypadNr_Click 4321", "AddPinPanel BT_AddClicked");
            Assert.True(t.Active("AddPinFeedback"));
            t.Until(() => !t.Active("AddPinFeedback"), 5);
            t.Tap("AdvancedPanel BT_PinClear_Click");
            t.Until(() => t.Shows("PinLabel1: "));
            // Clearing keeps only the first two PINs, as CentralUnit's request 8 does with
            // RemoveRange from index 2.
            Assert.Equal(new short[] { 1234, 4321 }, t.Central.Pins);
        }
    }

    [Fact]
    public void Coupling_reboot_shutdown_and_the_login_setting_kept_for_the_next_start()
    {
        using (Tablet t = new Tablet())
        {
            t.Admin(0);
            Assert.True(t.Shows("CoupledIndicator: [Uncoupled]") && t.Controller._AdminView.AdvPanel.TG_RequereLogin.isOn);
            t.Tap("AdvancedPanel BT_CoupleTablet_Clicked");
            t.Until(() => t.Shows("CoupledIndicator: [Coupled]"));
            // The stored MAC is twelve upper-case hex digits, the form CentralUnit's MacAddress
            // answers with.
            Assert.Matches("^[0-9A-F]{12}$", PlayerPrefs.GetString("ServerMac", ""));
            t.Tap("AdvancedPanel BT_RebootSystem_Clicked", "AdvancedPanel BT_ShutdownSystem_Clicked", "AdvancedPanel SetRequereLogin false");
            t.Until(() => t.Got("20 reboot") && t.Got("21 shutdown"));
            // Turning log-in off is written to PlayerPrefs.txt at once, so the second Tablet below
            // reads it.
            Assert.Contains("UserLoginEnabled=0", File.ReadAllLines("PlayerPrefs.txt"));
        }
        using (Tablet t = new Tablet(login: null))
        {
            // Because of the saved setting, this tablet opens on MainView with no lock, and the
            // admin toggle reads off.
            Assert.True(t.Active("MainView") && !t.Active("LockView"));
            t.Tap("MainView BT_Admin_Clicked");
            t.Pin("AdminLockView", "1234");
            Assert.False(t.Controller._AdminView.AdvPanel.TG_RequereLogin.isOn);
        }
    }

    [Fact]
    public void The_projector_follows_the_central_and_refuses_power_while_changing()
    {
        using (Tablet t = new Tablet())
        {
            // CentralUnit starts with Beamer 0, which is shown as OFF with the warning.
            t.Admin(1);
            Assert.True(t.Shows("BeamerStatus: Beamer status: OFF") && t.Active("BeamerWarning"));
            // A power-on from 0 sets state 3 at once and state 1 two seconds later, seen as BOOT
            // and then ON. A power tap in between is refused with the message below.
            t.Tap("BeamerPanel BT_BeamerPower_Clicked");
            t.Until(() => t.Shows("BeamerStatus: Beamer status: BOOT"));
            t.Tap("BeamerPanel BT_BeamerPower_Clicked");
            Assert.True(t.Shows("FeedbackText: Beamers cannot be turned on or off during a transitional state. Please wait."));
            t.Until(() => t.Shows("BeamerStatus: Beamer status: ON"));
            Assert.False(t.Active("BeamerWarning"));
            // CentralUnit answers each of these four requests with newMenuStopLoading, so the
            // loading view must be gone once all four are logged.
            t.Tap("FeedbackView Hide", "BeamerPanel BT_KeyDown_Clicked", "BeamerPanel BT_HDMI2_Clicked", "AdminView BT_BeamFocusUp_Click", "AdminView BT_BeamZoomIn_Click");
            t.Until(() => t.Got("13 keystone down") && t.Got("34 beamer input hdmi2") && t.Got("14 focus up") && t.Got("15 zoom in") && !t.Active("LoadingView"));
            // A power-off from 1 goes through state 2, shown as COOL, and the warning returns.
            t.Tap("BeamerPanel BT_BeamerPower_Clicked");
            t.Until(() => t.Shows("BeamerStatus: Beamer status: COOL") && t.Active("BeamerWarning"));
        }
    }

    [Fact]
    public void Calibration_moves_and_sends_the_corners_steps_the_depth_and_draws_the_debug_outlines()
    {
        using (Tablet t = new Tablet())
        {
            t.Admin(2);
            t.Tap("CallibrationPanel ChangePanel 0");
            LineRenderer outline = t.Controller._AdminView.CalibrationView.Drawer;
            // Opening the panel sends "36 calibration aid" and draws the outline as five points.
            t.Until(() => outline.positionCount == 5);
            Assert.True(t.Got("36 calibration aid") && t.Active("CallibrationWarning"));
            Assert.Equal(40, outline.GetPosition(0).x, 3);
            Assert.Equal(270, outline.GetPosition(0).y, 3);
            // The drag moves the fourth outline point to (50, 20).
            t.Tap("drag PlayAreaCalibration 150 120");
            Assert.Equal(50, outline.GetPosition(3).x, 3);
            Assert.Equal(20, outline.GetPosition(3).y, 3);
            t.Tap("PlayAreaCalibration BT_Send_Clicked");
            t.Until(() => t.Central.Calibrated && !t.Active("CallibrationWarning"));
            // Corners holds x, y pairs; the pair at indices 4 and 5 carries the moved point, its y
            // of 1 - 20/300 (about 0.933) being the outline y of 20 flipped over 300.
            Assert.Equal(0.125, t.Central.Corners[4], 3);
            Assert.Equal(1 - 20 / 300.0, t.Central.Corners[5], 3);
            t.Tap("CallibrationPanel ChangePanel 1");
            // Opening the depth panel sets the detection software state to 4 and shows
            // CentralUnit's offset 0; one step up sends 28, which stores 1.
            t.Until(() => t.Shows("OffsetText: 0") && t.Central.DSoftStatus == 4);
            t.Tap("DepthCallibration ChangeOffset true");
            t.Until(() => t.Shows("OffsetText: 1") && t.Central.Offset == 1);
            // Both debug panels draw the sent corners once the central has handed them back.
            AdminView admin = t.Controller._AdminView;
            t.Tap("CallibrationPanel ChangePanel 2");
            t.Until(() => t.Central.DSoftStatus == 2 && admin.DetectView.Drawer.enabled && admin.DetectView.Drawer.GetPosition(3).x == outline.GetPosition(3).x);
            t.Tap("CallibrationPanel ChangePanel 3");
            t.Until(() => t.Central.DSoftStatus == 3 && admin.DepthDebugView.Drawer.positionCount == 5 && admin.DepthDebugView.Drawer.GetPosition(3).x == outline.GetPosition(3).x);
            t.Tap("CallibrationPanel ResetDSoftStatus");
            // Resetting returns the state to 1 and also sends "11 stop game".
            t.Until(() => t.Central.DSoftStatus == 1 && t.Got("11 stop game"));
        }
    }

    [Fact]
    public void Switching_to_Dutch_changes_texts_picture_and_sound_and_tells_the_central()
    {
        using (Tablet t = new Tablet())
        {
            Assert.True(t.Shows("LockViewTitle: Enter your PIN") && t.Shows("LockPicture: [Images/en/Flag]"));
            t.Tap("MenuController SwitchLanguage nl");
            Assert.True(t.Shows("LockViewTitle: Voer uw pincode in") && t.Shows("LockPicture: [Images/nl/Flag]") && t.Shows("LockSound: (sound Audio/nl/Welcome)"));
            // The switch reaches the central as request 29, whose text CentralUnit stores in
            // Language; it is also saved to PlayerPrefs.txt.
            t.Until(() => t.Central.Language == "nl");
            Assert.Contains("Language=nl", File.ReadAllLines("PlayerPrefs.txt"));
        }
    }

    [Fact]
    public void The_loading_screen_fades_its_parts_in_turn_on_each_show_and_hides_after_its_time_or_on_stop()
    {
        using (Tablet t = new Tablet())
        {
            Stopwatch clock = Stopwatch.StartNew();
            t.Controller._LoadingScreen.Begin(1);
            t.Frame();
            Image first = GameObject.Find("LoadingPart1").GetComponent<Image>();
            Image last = GameObject.Find("LoadingPart3").GetComponent<Image>();
            t.Until(() => first.color.a > 0);
            // The parts fade in turn: the first is visible while the third is still clear, and the
            // first stays ahead once the third starts.
            Assert.Equal(0, last.color.a);
            t.Until(() => last.color.a > 0);
            Assert.True(first.color.a > last.color.a);
            t.Until(() => !t.Active("LoadingView"));
            // Begin(1) hides the view by itself after one to two seconds of wall time.
            Assert.InRange(clock.Elapsed.TotalSeconds, 1, 2);
            // After Begin(-1) the view is ended here by StopLoading, and the fade starts again
            // from the first part on this new show.
            t.Controller._LoadingScreen.Begin(-1);
            t.Until(() => last.color.a > 0);
            Assert.True(first.color.a > last.color.a);
            t.Tap("MenuController StopLoading");
            Assert.False(t.Active("LoadingView"));
        }
    }

    [Fact]
    public void Ball_size_is_read_at_boot_and_sent_on_switch()
    {
        using (Tablet t = new Tablet())
        {
            // 200 is CentralUnit's starting Distance, read at boot through request 25.
            Assert.Equal(200, t.Controller.DetectDistance);
            t.Tap("MenuController SwitchBallSize 1 180");
            // The switch sends 30 with the half-size byte and 26 with the distance, and
            // CentralUnit stores both.
            t.Until(() => t.Central.HalfSize == 1 && t.Central.Distance == 180);
        }
    }
}
