// The levels' builders: each makes, in code, the objects, names, tags and inspector values that the
// game's scripts find or read in that level, and the prefabs they instantiate (blank placeholders
// carrying the game's components).
using System;
using UnityEngine;
using static GameHost.Scene;

namespace GameHost
{
    public static partial class Levels
    {
        /// <summary>
        /// The text the version label shows; CreateDedicatedServer and ServerBrowser are both given
        /// that same UILabel as versionLabel, so whatever either reads from it starts as this
        /// string.
        /// </summary>
        public const string Version = "1.0";

        // Set by the level builders, for the host's flags and the tests.
        public static MainMenuScene Menu;
        /// <summary>
        /// Menu and Assault stay null until their level is loaded, since only the lambdas in
        /// Register assign them; Program.Status returns early while Assault is null.
        /// </summary>
        public static AssaultScene Assault;

        /// <summary>
        /// Each builder is registered as a lambda, so nothing is built here: a level's objects are
        /// made when Host loads it, and dedicated is captured for the menu's build at that time.
        /// </summary>
        public static void Register(bool dedicated)
        {
            Host.RegisterLevel("MainMenu", () => Menu = BuildMainMenu(dedicated));
            Host.RegisterLevel("Assault", () => Assault = BuildAssault());
            // Adds the sample levels under their own names, in the same way.
            RegisterSamples();
        }

        /// <summary>
        /// Handles to the menu's components that Program drives: Main sets createServer's port,
        /// Connect fills directConnect or quickJoin and sends them "OnClick", and Browse reads the
        /// rows under browser's grid.
        /// </summary>
        public class MainMenuScene
        {
            public CreateDedicatedServer createServer;
            public ServerBrowser browser;
            public RefreshBrowser refresh;
            public DirectConnect directConnect;
            public QuickJoin quickJoin;
            public ConnectingWindow connectingWindow;
        }

        /// <summary>
        /// The Path calls here and in Options and Join share the prefix "Camera/Anchor", and Path
        /// finds an existing step before making one, so the Create, Options, Browser, Connecting
        /// and Target panels all end up as siblings under one Anchor.
        /// </summary>
        static MainMenuScene BuildMainMenu(bool dedicated)
        {
            MainMenuScene menu = new MainMenuScene();
            Transform root = Obj("UI Root (2D)").transform;
            Obj("SetupKeys", null, typeof(SetupKeys));
            Transform panel = Path(root, "Camera/Anchor/Panel - Create");
            // Label finds or adds a UILabel at that path and sets its text to Version; the same
            // label object is passed on to Join for the browser.
            UILabel version = Label(root, "Camera/Anchor/Label - Version", Version);

            // The button object carries the collider, UIButton and CreateDedicatedServer together,
            // and createButton points back at that object's own UIButton.
            GameObject create = Obj("Button - Create", panel, typeof(BoxCollider), typeof(UIButton));
            CreateDedicatedServer server = create.AddComponent<CreateDedicatedServer>();
            server.versionLabel = version;
            // Both fields follow the dedicated flag that Register captured.
            server.loadSettingFromFile = dedicated;
            server.dedicated = dedicated;
            server.createButton = create.GetComponent<UIButton>();
            server.buttonlabel = Label(create.transform, "Label", "Create");
            // Each field a UIInput showing its Label, filled by LoadServerPrefs; the arrows step it within min and max.
            LoadServerPrefs prefs = panel.gameObject.AddComponent<LoadServerPrefs>();
            // At finds or adds the UIInput at "Input - name" under the panel and gives it a child
            // "Label" with empty text; an InputModifier is added only when max is above zero, so
            // Description (0, 0) gets none while Players gets min 2 and max 32.
            UILabel Field(string name, int min, int max)
            {
                UIInput input = At<UIInput>(panel, "Input - " + name);
                input.label = Label(input.transform, "Label");
                if (max > 0) { InputModifier m = input.gameObject.AddComponent<InputModifier>(); m.min = min; m.max = max; }
                return input.label;
            }
            // Each field's label is shared by the server creator and the prefs loader, so a value
            // the loader writes into it is the one the creator reads.
            server.descLabel = prefs.descLabel = Field("Description", 0, 0);
            server.playersLabel = prefs.playersLabel = Field("Players", 2, 32);
            server.sectorsLabel = prefs.sectorsLabel = Field("Sectors", 3, 9);
            server.asteroidsLabel = prefs.asteroidsLabel = Field("Asteroids", 0, 100);
            server.cloudsLabel = prefs.cloudsLabel = Field("Clouds", 0, 100);
            server.resourcesLabel = prefs.resourcesLabel = Field("Resources", 0, 100);
            server.gravWellsLabel = prefs.gravWellsLabel = Field("Gravity Wells", 0, 100);
            menu.createServer = server;
            // Join and Options add their panels under the same root; Options also puts the Camera
            // and UICamera components on the "Camera" object that Path made for the panels.
            Join(menu, root, version);
            Options(root);
            // The menu's music, one track after another.
            AmbientMusic music = Obj("AmbientMusic", null, typeof(AudioSource), typeof(Music)).AddComponent<AmbientMusic>();
            // The AudioSource added on the same object becomes currentMusic, so the tracks play
            // through it.
            music.currentMusic = music.GetComponent<AudioSource>();
            // Clip sets each AudioClip's length in seconds: 180 and 150 here.
            music.ambientMusic = new[] { Clip("ambient 1", 180f), Clip("ambient 2", 150f) };
            return menu;
        }

        // The options screen, opened by "Button - Options": LoadPrefs fills it as it first opens, each
        // control keeps its pref as it changes, "Button - Save" keeps them all; a row of two
        // KeyBindingButtons (primary, secondary) for each action.
        const string Actions = "ThrustForward ThrustBack YawLeft YawRight PitchUp PitchDown RollLeft RollRight StrafeLeft StrafeRight AscendUp AscendDown " +
            "Fire SwitchWeapons SelectTarget Hyper Ability TurretYawLeft TurretYawRight TurretPitchUp TurretPitchDown Seat1 Seat2 Seat3 Seat4 Seat5 Seat6 CycleSeat " +
            "MateCam1 MateCam2 MateCam3 MateCam4 MateCam5 MateCam6 CycleSeatCam ThirdCam Menu Scoreboard showfps TextChatAll TextChatTeam TextChatCrew ToggleChatMode " +
            "ToggleSpecMode ToggleSpecInfo SpecZoomUp SpecZoomDown CycleShipsUp CycleShipsDown CycleSectorsLeft CycleSectorsRight";

        /// <summary>
        /// The Options button lives on the panel's parent, outside the panel, so it stays reachable
        /// after the panel is switched off at the end; Back, inside the panel, turns it off again.
        /// </summary>
        static void Options(Transform root)
        {
            GameObject camera = Path(root, "Camera").gameObject;
            camera.AddComponent<Camera>(); camera.AddComponent<UICamera>();
            Transform panel = Path(root, "Camera/Anchor/Panel - Options");
            Obj("Button - Options", panel.parent, typeof(BoxCollider)).AddComponent<EnableDisable>().toEnable = new[] { panel.gameObject };
            Obj("Button - Back", panel, typeof(BoxCollider)).AddComponent<EnableDisable>().toDisable = new[] { panel.gameObject };
            LoadPrefs load = panel.gameObject.AddComponent<LoadPrefs>();
            SaveOptions save = Obj("Button - Save", panel, typeof(BoxCollider)).AddComponent<SaveOptions>();
            // A new child named name under the panel carrying T, plus the option component on the
            // same object when option is not null; popup lists also get a "Label" child as their
            // textLabel.
            T Control<T>(string name, Type option) where T : Component
            {
                T c = Add<T>(name, panel);
                if (option != null) c.gameObject.AddComponent(option);
                if (c is UIPopupList list) list.textLabel = Label(c.transform, "Label");
                return c;
            }
            UIInput name = Control<UIInput>("Input - Name", typeof(OptionPlayerName));
            // The option component is handed the very input it sits next to.
            name.GetComponent<OptionPlayerName>().input = name;
            // One UILabel serves as the input's label and as both SaveOptions' and LoadPrefs'
            // nameLabel.
            save.nameLabel = load.nameLabel = name.label = Label(name.transform, "Label");
            // Each slider and checkbox is referenced three times: by SaveOptions, by LoadPrefs and
            // by its own option component on the same object.
            save.soundSlider = load.soundSlider = Control<UISlider>("Slider - Sound", typeof(OptionMasterVolume));
            save.soundSlider.GetComponent<OptionMasterVolume>().soundSlider = save.soundSlider;
            save.musicSlider = load.musicSlider = Control<UISlider>("Slider - Music", typeof(OptionMusicVolume));
            save.musicSlider.GetComponent<OptionMusicVolume>().musicSlider = save.musicSlider;
            save.shakeCheck = load.shakeCheck = Control<UICheckbox>("Checkbox - Camera Shake", typeof(OptionCamShake));
            save.shakeCheck.GetComponent<OptionCamShake>().shakeCheck = save.shakeCheck;
            save.fullscreenCheck = load.fullscreenCheck = Control<UICheckbox>("Checkbox - Fullscreen", typeof(OptionFullscreen));
            save.fullscreenCheck.GetComponent<OptionFullscreen>().fullscreenCheck = save.fullscreenCheck;
            // The field-of-view slider goes to LoadPrefs only; SaveOptions gets just its value
            // label, through FOVValue.
            load.FOVSlider = Control<UISlider>("Slider - Field of View", typeof(FieldOfViewOption));
            load.FOVOption = load.FOVSlider.GetComponent<FieldOfViewOption>();
            load.FOVOption.fovSlider = load.FOVSlider;
            // The label shows the slider's value at 0 until LoadPrefs moves it.
            save.FOVValue = load.FOVOption.fovLabel = Label(load.FOVSlider.transform, "Label", load.FOVOption.minFOV.ToString());
            // GetComponent picks up the QualityList that Control added, and pList points it back
            // at the popup list on the same object; the resolution popup below is wired the same
            // way.
            save.qualList = Control<UIPopupList>("Popup - Quality", typeof(QualityList)).GetComponent<QualityList>();
            save.qualList.pList = save.qualList.GetComponent<UIPopupList>();
            save.resList = Control<UIPopupList>("Popup - Resolution", typeof(ResolutionList)).GetComponent<ResolutionList>();
            save.resList.pList = save.resList.GetComponent<UIPopupList>();
            SetCrosshairHex hex = Control<UIPopupList>("Popup - Crosshair", typeof(SetCrosshairHex)).GetComponent<SetCrosshairHex>();
            // The popup is both SetCrosshairHex's dropdown and SaveOptions' crosshairList.
            hex.dropdown = save.crosshairList = hex.GetComponent<UIPopupList>();
            // The names are appended to whatever items the list already holds, in this order, with
            // "Custom" last.
            hex.dropdown.items.AddRange(new[] { "White", "Red", "Blue", "Yellow", "Green", "Cyan", "Custom" });
            // No option component on the hex input; its eventReceiver is the popup's object, so
            // the input's events go to the object carrying SetCrosshairHex.
            hex.hexInput = save.crosshairColor = Control<UIInput>("Input - Crosshair", null);
            hex.hexInput.label = Label(hex.hexInput.transform, "Label");
            hex.hexInput.eventReceiver = hex.gameObject;
            hex.testSprite = Add<UISprite>("Sprite - Crosshair", panel);
            Obj("Button - Reset Keys", panel, typeof(BoxCollider), typeof(ResetDefaultBindings));

            Transform keys = Path(panel, "Panel - Keys");
            // The key rows scroll: the draggable panel on "Panel - Keys" is given the scroll bar
            // made as its child.
            keys.gameObject.AddComponent<UIDraggablePanel>().verticalScrollBar = Add<UIScrollBar>("Scroll Bar", keys);
            UIGrid grid = Add<UIGrid>("Grid", keys);
            // Split on single spaces: each piece of the string ends with one space before the next
            // begins, so every entry is an action name; a doubled space would yield an empty
            // action and a row named "Row - ".
            foreach (string action in Actions.Split(' '))
            {
                Transform row = Path(grid.transform, "Row - " + action);
                Label(row, "Label", action);
                // Two buttons per row, primary first; both carry the same keyName and differ only
                // by primary.
                foreach (bool primary in new[] { true, false })
                {
                    KeyBindingButton b = Obj(primary ? "Button - Primary" : "Button - Secondary", row, typeof(BoxCollider)).AddComponent<KeyBindingButton>();
                    b.keyName = action;
                    b.primary = primary;
                    b.buttonLabel = Label(b.transform, "Label");
                }
            }
            // The panel is built while active and switched off last, so the options screen starts
            // hidden.
            panel.gameObject.SetActive(false);
        }

        // The server list, direct connect, quick join and the connecting window.
        static void Join(MainMenuScene menu, Transform root, UILabel version)
        {
            // Path reuses the "Camera/Anchor" made earlier, so these panels sit beside "Panel -
            // Create".
            Transform panel = Path(root, "Camera/Anchor/Panel - Browser");
            Transform connecting = Path(root, "Camera/Anchor/Panel - Connecting");
            // The ConnectingWindow sits directly under the root, not inside any panel, so hiding a
            // panel does not hide it.
            ConnectingWindow window = Add<ConnectingWindow>("ConnectingWindow", root);
            window.browserPanel = panel.gameObject;
            window.connectingPanel = connecting.gameObject;
            window.targetPanel = Path(root, "Camera/Anchor/Panel - Target").gameObject;
            window.label = Label(connecting, "Label - Message");
            GameObject cancel = Obj("Button - Cancel", connecting, typeof(BoxCollider));
            window.buttonLabel = Label(cancel.transform, "Label", "Cancel");
            cancel.AddComponent<ConnectingButton>().connectingWindow = window;
            // The connecting panel starts hidden.
            connecting.gameObject.SetActive(false);
            menu.connectingWindow = window;

            // The row prefab lives outside the scene; ServerBrowser gets it as serverButtonPrefab,
            // and each copy carries a ServerElement whose five labels are the row's children,
            // which Program.Browse prints.
            GameObject row = Prefab("Server Button", typeof(BoxCollider), typeof(UIButtonKeys));
            ServerElement element = row.AddComponent<ServerElement>();
            element.nameLabel = Label(row.transform, "Label");
            element.playersLabel = Label(row.transform, "Label - Players");
            element.addressLabel = Label(row.transform, "Label - Address");
            element.modeLabel = Label(row.transform, "Label - Mode");
            element.pingLabel = Label(row.transform, "Label - Ping");

            ServerBrowser browser = Add<ServerBrowser>("ServerBrowser", panel);
            browser.serverButtonPrefab = row;
            browser.grid = Add<UIGrid>("Grid", panel);
            browser.versionLabel = version;
            browser.connectingWindow = window.gameObject;
            // The Refresh button's UIButtonKeys is upButtonKeys and Back's is downButtonKeys;
            // RefreshBrowser sits on the Refresh object and points at this browser.
            browser.upButtonKeys = Obj("Button - Refresh", panel, typeof(BoxCollider)).AddComponent<UIButtonKeys>();
            browser.downButtonKeys = Obj("Button - Back", panel, typeof(BoxCollider)).AddComponent<UIButtonKeys>();
            menu.refresh = browser.upButtonKeys.gameObject.AddComponent<RefreshBrowser>();
            menu.refresh.browser = browser;
            menu.browser = browser;

            GameObject direct = Obj("Button - Direct Connect", panel, typeof(BoxCollider));
            menu.directConnect = direct.AddComponent<DirectConnect>();
            // The address input and IP checkbox are siblings of the button under the browser
            // panel; Program.Connect writes the address into this input, ticks the box and sends
            // "OnClick" to DirectConnect.
            menu.directConnect.input = Add<UIInput>("Input - Address", panel);
            menu.directConnect.input.label = Label(menu.directConnect.input.transform, "Label");
            menu.directConnect.ipCheck = Add<UICheckbox>("Checkbox - IP", panel);
            menu.directConnect.ipCheck.isChecked = true;
            menu.directConnect.cWindow = window;

            // The game's own address for quick join is not this machine's: the inspector value points here.
            menu.quickJoin = Obj("Button - Quick Join", panel, typeof(BoxCollider)).AddComponent<QuickJoin>();
            // Program.Connect replaces this with the host part of an address given with a port,
            // and sets remotePort from the rest.
            menu.quickJoin.remoteIP = "127.0.0.1";
        }
    }
}
