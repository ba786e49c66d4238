// The scene the engine would load, built in code from the real classes: the objects, their wiring
// and the prefabs that the menu uses. Tap and Screen are the player's input and output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Builds the scene under an inactive root, then activates it so Awake and OnEnable run; Start
    /// follows on the first frame.
    /// </summary>
    public static GameObject Build()
    {
        // Everything below hangs off this root while it is inactive, so no component wakes before
        // the fields assigned in this method are in place; the single SetActive(true) at the end
        // is what starts them.
        GameObject root = new GameObject("Canvas");
        root.SetActive(false);
        Transform canvas = root.transform;

        // One object carries the controller and its helpers, and the views reach them through the
        // MenuController fields set here.
        GameObject controllerObject = Add("MenuController", canvas);
        MenuController controller = controllerObject.AddComponent<MenuController>();
        controllerObject.AddComponent<UnityMainThreadDispatcher>();
        controller.TH = controllerObject.AddComponent<TextureHolder>();
        // MenuContentLoader.LoadPath picks a button's sprite as ButtonIcons[IconId], so menu
        // entries must use icon ids 0 to 9 to find one; an entry with icon 3 prints as its path
        // followed by ": [Icon3]".
        for (int i = 0; i < 10; i++)
        {
            controller.TH.ButtonIcons.Add(Blank("Icon" + i));
        }
        controller.language = controllerObject.AddComponent<LanguageSwitcher>();
        controller.BnRmanager = controllerObject.AddComponent<BootAndReconnectManager>();
        OptionMenuCeator optionMenuCreator = controllerObject.AddComponent<OptionMenuCeator>();

        // The view starts inactive and its label is its child, so the boot text reaches the screen
        // only once the view is shown.
        controller._BootAndReconnectView = Add("BootView", canvas, false).AddComponent<View>();
        controller.BnRmanager.Label = Label("BootLabel", controller._BootAndReconnectView.transform, "");

        controller._LockView = Lock("LockView", canvas, "");
        Transform lockView = controller._LockView.transform;
        // Lock adds the title label first, so child 0 is that title, and reordering Lock would
        // hang the localized text on another label. Its ID, (int)Lines.Enter_your_PIN_, is 9, the
        // tenth entry of the language's Texts.
        Text lockTitle = lockView.GetChild(0).GetComponent<Text>();
        L_Text localized = lockTitle.gameObject.AddComponent<L_Text>();
        localized.Label = lockTitle;
        localized.ID = (int)Lines.Enter_your_PIN_;
        // Screen lists an Image only once it has a sprite, and an AudioSource only once it has a
        // clip, so these two objects stay off the screen until something fills them.
        GameObject picture = Add("LockPicture", lockView);
        picture.AddComponent<L_Image>().Img = picture.AddComponent<Image>();
        GameObject sound = Add("LockSound", lockView);
        sound.AddComponent<L_Audio>().Source = sound.AddComponent<AudioSource>();
        // LockView.IsAdminLock compares against this field, so this assignment is what makes this
        // keypad accept only admin PINs and offer a way back.
        controller._LockAdminView = Lock("AdminLockView", canvas, "Admin PIN");

        controller._MainMenuView = Add("MainView", canvas, false).AddComponent<MainView>();
        Transform mainView = controller._MainMenuView.transform;
        Label("MainTitle", mainView, "Main menu");
        ScalingGridLayout grid = controller._MainMenuView.Grid = Add("MenuGrid", mainView).AddComponent<ScalingGridLayout>();
        grid.Canvas = grid.transform;
        grid.Items = new List<GameObject>();
        grid.MinAnchors = new Vector2(0.05f, 0.1f);
        grid.MaxAnchors = new Vector2(0.95f, 0.85f);
        // Both sprites are named, so the lock button prints as [Lock] or [ExitGame], whichever
        // ends up in Img.
        GameObject lockButton = Add("LockButton", mainView);
        LockImgSwitcher lockImage = lockButton.AddComponent<LockImgSwitcher>();
        lockImage.Img = lockButton.AddComponent<Image>();
        lockImage.Lock = Blank("Lock");
        lockImage.ExitGame = Blank("ExitGame");

        controller._GameView = Add("GameView", canvas, false).AddComponent<GameView>();
        Transform gameView = controller._GameView.transform;
        controller._GameView.Icon = Add("GameIcon", gameView).AddComponent<Image>();
        controller._GameView.SettingButtons = new GameObject[3];
        // Rows start inactive and SettingButtons[i - 1] holds row i, so SettingRow1 is index 0.
        for (int i = 1; i <= 3; i++)
        {
            GameOptionButton row = Add("SettingRow" + i, gameView, false).AddComponent<GameOptionButton>();
            row.ViewImIn = controller._GameView;
            row.Label = Label("SettingName" + i, row.transform, "");
            row.ButtonLabel = Label("SettingValue" + i, row.transform, "");
            // The cast needs the transform that Add created to be a RectTransform; with a plain
            // Transform it throws InvalidCastException.
            row.BT_ChangeSetting = (RectTransform)row.ButtonLabel.transform;
            controller._GameView.SettingButtons[i - 1] = row.gameObject;
        }

        AdminView admin = controller._AdminView = Add("AdminView", canvas, false).AddComponent<AdminView>();
        admin.AdvPanel = Add("AdvancedPanel", admin.transform).AddComponent<AdvancedPanel>();
        Transform advanced = admin.AdvPanel.transform;
        admin.AdvPanel.S_Coupled = Blank("Coupled");
        admin.AdvPanel.S_UnCoupled = Blank("Uncoupled");
        admin.AdvPanel.I_Coupled = Add("CoupledIndicator", advanced).AddComponent<Image>();
        // The indicator prints as [Uncoupled] until something sets another sprite.
        admin.AdvPanel.I_Coupled.sprite = admin.AdvPanel.S_UnCoupled;
        admin.AdvPanel.TG_RequereLogin = Add("LoginToggle", advanced).AddComponent<Toggle>();
        admin.AdvPanel.BT_AddPin = Add("AddPinButton", advanced).AddComponent<Button>();
        admin.AdvPanel.PinDisplays = new Text[6];
        // The six labels start empty, with PinLabel1 at index 0; PinLabel.Clicked ignores an empty
        // label, so a slot without a PIN cannot be selected. Each selection mark is a hidden child
        // of its label.
        for (int i = 1; i <= 6; i++)
        {
            Text pinText = Label("PinLabel" + i, advanced, "");
            PinLabel pinLabel = pinText.gameObject.AddComponent<PinLabel>();
            pinLabel.text = pinText;
            pinLabel.Panel = admin.AdvPanel;
            pinLabel.SelectedMark = Label("PinMark" + i, pinText.transform, "selected").gameObject;
            pinLabel.SelectedMark.SetActive(false);
            admin.AdvPanel.PinDisplays[i - 1] = pinText;
        }
        // The add PIN panel starts hidden and gets the same button as AdvancedPanel.BT_AddPin; its
        // feedback line stays hidden until switched on.
        AddPinPanel addPin = admin.AdvPanel.P_AddPin = Add("AddPinPanel", advanced, false).AddComponent<AddPinPanel>();
        addPin.AddPin = admin.AdvPanel.BT_AddPin;
        addPin.DisplayText = Label("AddPinDisplay", addPin.transform, "");
        addPin.Feedback = Label("AddPinFeedback", addPin.transform, "PIN not added").gameObject;
        addPin.Feedback.SetActive(false);

        BeamerPanel beamer = Add("BeamerPanel", admin.transform).AddComponent<BeamerPanel>();
        beamer.T_BeamerStatus = Label("BeamerStatus", beamer.transform, "Beamer status:");

        CallibrationPanel calibration = Add("CallibrationPanel", admin.transform).AddComponent<CallibrationPanel>();
        // All four sub panels start inactive, so PlayAreaCalibration's OnEnable, which asks the
        // controller for the corners, runs only when it is shown.
        admin.CalibrationView = Add("PlayAreaCalibration", calibration.transform, false).AddComponent<PlayAreaCalibration>();
        admin.CalibrationView.I_ViewPort = Viewport("PlayAreaViewport", admin.CalibrationView.transform);
        admin.CalibrationView.Drawer = admin.CalibrationView.I_ViewPort.GetComponent<LineRenderer>();
        // Screen prints an outline only while its LineRenderer is enabled and has points; only the
        // calibration drawer is switched on here.
        admin.CalibrationView.Drawer.enabled = true;
        admin.DepthView = Add("DepthCallibration", calibration.transform, false).AddComponent<DepthCallibration>();
        admin.DepthView.T_offset = Label("OffsetText", admin.DepthView.transform, "");
        admin.DetectView = Add("DetectionDebug", calibration.transform, false).AddComponent<DetectionDebug>();
        admin.DetectView.I_ViewPort = Viewport("DetectionViewport", admin.DetectView.transform);
        admin.DetectView.Drawer = admin.DetectView.I_ViewPort.GetComponent<LineRenderer>();
        admin.DepthDebugView = Add("DepthDebug", calibration.transform, false).AddComponent<DepthDebug>();
        admin.DepthDebugView.I_ViewPort = Viewport("DepthViewport", admin.DepthDebugView.transform);
        admin.DepthDebugView.Drawer = admin.DepthDebugView.I_ViewPort.GetComponent<LineRenderer>();
        calibration.SubPanels = new GameObject[] { admin.CalibrationView.gameObject, admin.DepthView.gameObject, admin.DetectView.gameObject, admin.DepthDebugView.gameObject };
        admin.Panels = new GameObject[] { advanced.gameObject, beamer.gameObject, calibration.gameObject };

        FeedbackView feedback = controller._FeedbackView = Add("FeedbackView", canvas, false).AddComponent<FeedbackView>();
        feedback.T_Text = Label("FeedbackText", feedback.transform, "");
        // Exit and reboot are plain labels, so they appear as text lines such as "FeedbackExit:
        // Close".
        feedback.BT_Exit = Label("FeedbackExit", feedback.transform, "Close").gameObject;
        feedback.BT_Reboot = Label("FeedbackReboot", feedback.transform, "Reboot").gameObject;

        controller._LoadingScreen = Add("LoadingView", canvas, false).AddComponent<LoadingView>();
        Label("LoadingText", controller._LoadingScreen.transform, "Loading...");
        LoadingAnimation animation = Add("LoadingAnimation", controller._LoadingScreen.transform).AddComponent<LoadingAnimation>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject part = Add("LoadingPart" + i, animation.transform);
            part.AddComponent<AnimationPartFading>().MyImage = part.AddComponent<Image>();
            animation.Parts.Add(part);
        }

        // Warning builds each popup hidden; SetState(true) brings its text onto the screen.
        controller._BeamerOffWarning = Warning("BeamerWarning", canvas, "The beamer is not on");
        controller._CallibrationWarning = Warning("CallibrationWarning", canvas, "The play area is not calibrated");

        // The templates live under an inactive object, so they never reach the screen and Tap,
        // which finds only active objects, cannot reach them.
        Transform prefabs = Add("Prefabs", canvas, false).transform;
        controller.ButtonBase = Add("MenuButton", prefabs);
        controller.ButtonBase.AddComponent<CustomButton>();
        controller.ButtonBase.AddComponent<Image>();
        optionMenuCreator.MenuBase = Add("OptionsMenu", prefabs);
        Text option = Label("Option", prefabs, "");
        option.gameObject.AddComponent<OptionMenuOption>().label = option;
        optionMenuCreator.MenuBase.AddComponent<OptionsMenu>().OptionBase = option.gameObject;

        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// Sets the active flag before parenting; passing false keeps a view or panel hidden until
    /// something calls Show or SetActive(true).
    /// </summary>
    private static GameObject Add(string name, Transform parent, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(active);
        gameObject.transform.parent = parent;
        return gameObject;
    }

    /// <summary>
    /// Labels are always active; to hide one, callers deactivate its object afterwards, as Lock and
    /// Warning do.
    /// </summary>
    private static Text Label(string name, Transform parent, string text)
    {
        Text label = Add(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A sprite with only a name, since Screen prints nothing of a sprite but its name in brackets.
    /// </summary>
    private static Sprite Blank(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>
    /// The title comes first because Build looks it up as child 0; the failed text starts hidden.
    /// </summary>
    private static LockView Lock(string name, Transform parent, string title)
    {
        LockView lockView = Add(name, parent, false).AddComponent<LockView>();
        Label(name + "Title", lockView.transform, title);
        lockView.DisplayText = Label(name + "Display", lockView.transform, "");
        lockView.Failed = Label(name + "Failed", lockView.transform, "Wrong PIN").gameObject.AddComponent<FailedText>();
        lockView.Failed.gameObject.SetActive(false);
        return lockView;
    }

    private static Image Viewport(string name, Transform parent)
    {
        // The viewport is 400 by 300 at (100, 100). Taking its rect as that size,
        // PlayAreaCalibration.OnDrag turns a drag to (300, 250) into ((300 - 100) / 400, (250 -
        // 100) / 300) = (0.5, 0.5).
        GameObject viewport = Add(name, parent);
        ((RectTransform)viewport.transform).sizeDelta = new Vector2(400, 300);
        viewport.transform.position = new Vector3(100, 100, 0);
        viewport.AddComponent<LineRenderer>();
        return viewport.AddComponent<Image>();
    }

    private static WarningPopup Warning(string name, Transform parent, string text)
    {
        WarningPopup warning = Label(name, parent, text).gameObject.AddComponent<WarningPopup>();
        warning.gameObject.SetActive(false);
        return warning;
    }

    /// <summary>
    /// A tap: "object method [arguments]" calls that public method on the components of the active
    /// object of that name, each argument converted to its parameter's type; "drag object x y"
    /// drags to that screen position.
    /// </summary>
    public static void Tap(string line)
    {
        // Words are split on spaces, so no argument can contain one; "LockView BT_KeypadNr_Click
        // 7" gives the object, the method and one argument.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // A drag needs exactly four words; "drag Foo 5" has three and is read as a call of method
        // Foo on an object named drag.
        bool drag = words[0] == "drag" && words.Length == 4;
        // A single word has no method to call, so it reports no active object and echoes the whole
        // line.
        GameObject target = words.Length > 1 ? GameObject.Find(words[drag ? 1 : 0]) : null;
        if (target == null)
        {
            Console.WriteLine("no active object " + (words.Length > 1 ? words[drag ? 1 : 0] : line));
            return;
        }
        bool called = false;
        // Every component of the object is checked, so two components with a matching method both
        // run.
        foreach (Component component in target.GetComponents<Component>())
        {
            if (drag)
            {
                IDragHandler handler = component as IDragHandler;
                if (handler != null)
                {
                    // Coordinates are parsed with the invariant culture, so 0.5 always uses a dot;
                    // a word that is not a number throws here, outside the try below.
                    handler.OnDrag(new PointerEventData { position = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)) });
                    called = true;
                }
                continue;
            }
            foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] parameters = method.GetParameters();
                // A method matches by name and argument count only; of overloads with equal
                // counts, the first one GetMethods returns is called, and the break skips the rest
                // on that component.
                if (method.Name != words[1] || parameters.Length != words.Length - 2)
                {
                    continue;
                }
                // Set before the try, so a failing call is reported as its exception and not as
                // "nothing to tap".
                called = true;
                try
                {
                    object[] arguments = new object[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        // Each word is converted to its parameter's type, e.g. "7" stays a string
                        // for BT_KeypadNr_Click or becomes an Int32 for an int parameter; a word
                        // that does not convert throws into the catch.
                        arguments[i] = Convert.ChangeType(words[i + 2], parameters[i].ParameterType, CultureInfo.InvariantCulture);
                    }
                    method.Invoke(component, arguments);
                }
                catch (Exception e)
                {
                    // Invoke wraps the method's own exception in a TargetInvocationException, so
                    // the inner one is printed; conversion errors have no inner exception and
                    // print as they are.
                    Console.Error.WriteLine(e.InnerException ?? e);
                }
                break;
            }
        }
        if (!called)
        {
            Console.WriteLine("nothing to tap: " + line);
        }
    }

    /// <summary>
    /// The screen: each active text, picture, sound and outline under the root, one line each, in
    /// hierarchy order.
    /// </summary>
    public static string Screen(GameObject root)
    {
        StringBuilder screen = new StringBuilder();
        Draw(root, screen);
        return screen.ToString();
    }

    private static void Draw(GameObject gameObject, StringBuilder screen)
    {
        // An inactive object hides its whole subtree, which is how hidden views and popups vanish
        // from the screen.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // For each object the order is text, picture, sound, outline, then the children depth
        // first; Program prints the screen again whenever this string changes.
        Text text = gameObject.GetComponent<Text>();
        Image image = gameObject.GetComponent<Image>();
        AudioSource audio = gameObject.GetComponent<AudioSource>();
        LineRenderer outline = gameObject.GetComponent<LineRenderer>();
        if (text != null)
        {
            screen.AppendLine(gameObject.name + ": " + text.text);
        }
        if (image != null && image.sprite != null)
        {
            screen.AppendLine(gameObject.name + ": [" + image.sprite.name + "]");
        }
        if (audio != null && audio.clip != null)
        {
            screen.AppendLine(gameObject.name + ": (sound " + audio.clip.name + ")");
        }
        if (outline != null && outline.enabled && outline.positionCount > 0)
        {
            screen.Append(gameObject.name + ":");
            for (int i = 0; i < outline.positionCount; i++)
            {
                // The coordinates are turned into text with the current culture's number format.
                screen.Append(" (" + outline.GetPosition(i).x + ", " + outline.GetPosition(i).y + ")");
            }
            screen.AppendLine();
        }
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            Draw(gameObject.transform.GetChild(i).gameObject, screen);
        }
    }
}
