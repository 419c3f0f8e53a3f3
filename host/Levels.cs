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
        public const string Version = "1.0";

        // Set by the level builders, for the host's flags and the tests.
        public static MainMenuScene Menu;
        public static AssaultScene Assault;

        public static void Register(bool dedicated)
        {
            Host.RegisterLevel("MainMenu", () => Menu = BuildMainMenu(dedicated));
            Host.RegisterLevel("Assault", () => Assault = BuildAssault());
            RegisterSamples();
        }

        public class MainMenuScene
        {
            public CreateDedicatedServer createServer;
            public ServerBrowser browser;
            public RefreshBrowser refresh;
            public DirectConnect directConnect;
            public QuickJoin quickJoin;
            public ConnectingWindow connectingWindow;
        }

        static MainMenuScene BuildMainMenu(bool dedicated)
        {
            MainMenuScene menu = new MainMenuScene();
            Transform root = Obj("UI Root (2D)").transform;
            Obj("SetupKeys", null, typeof(SetupKeys));
            Transform panel = Path(root, "Camera/Anchor/Panel - Create");
            UILabel version = Label(root, "Camera/Anchor/Label - Version", Version);

            GameObject create = Obj("Button - Create", panel, typeof(BoxCollider), typeof(UIButton));
            CreateDedicatedServer server = create.AddComponent<CreateDedicatedServer>();
            server.versionLabel = version;
            server.loadSettingFromFile = dedicated;
            server.dedicated = dedicated;
            server.createButton = create.GetComponent<UIButton>();
            server.buttonlabel = Label(create.transform, "Label", "Create");
            server.descLabel = Label(panel, "Input - Description/Label", "Local game");
            server.playersLabel = Label(panel, "Input - Players/Label", "16");
            server.sectorsLabel = Label(panel, "Input - Sectors/Label", "5");
            server.asteroidsLabel = Label(panel, "Input - Asteroids/Label", "25");
            server.cloudsLabel = Label(panel, "Input - Clouds/Label", "25");
            server.resourcesLabel = Label(panel, "Input - Resources/Label", "15");
            server.gravWellsLabel = Label(panel, "Input - Gravity Wells/Label", "25");
            menu.createServer = server;
            Join(menu, root, version);
            return menu;
        }

        // The server list, direct connect, quick join and the connecting window.
        static void Join(MainMenuScene menu, Transform root, UILabel version)
        {
            Transform panel = Path(root, "Camera/Anchor/Panel - Browser");
            Transform connecting = Path(root, "Camera/Anchor/Panel - Connecting");
            ConnectingWindow window = Add<ConnectingWindow>("ConnectingWindow", root);
            window.browserPanel = panel.gameObject;
            window.connectingPanel = connecting.gameObject;
            window.targetPanel = Path(root, "Camera/Anchor/Panel - Target").gameObject;
            window.label = Label(connecting, "Label - Message");
            GameObject cancel = Obj("Button - Cancel", connecting, typeof(BoxCollider));
            window.buttonLabel = Label(cancel.transform, "Label", "Cancel");
            cancel.AddComponent<ConnectingButton>().connectingWindow = window;
            connecting.gameObject.SetActive(false);
            menu.connectingWindow = window;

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
            browser.upButtonKeys = Obj("Button - Refresh", panel, typeof(BoxCollider)).AddComponent<UIButtonKeys>();
            browser.downButtonKeys = Obj("Button - Back", panel, typeof(BoxCollider)).AddComponent<UIButtonKeys>();
            menu.refresh = browser.upButtonKeys.gameObject.AddComponent<RefreshBrowser>();
            menu.refresh.browser = browser;
            menu.browser = browser;

            GameObject direct = Obj("Button - Direct Connect", panel, typeof(BoxCollider));
            menu.directConnect = direct.AddComponent<DirectConnect>();
            menu.directConnect.input = Add<UIInput>("Input - Address", panel);
            menu.directConnect.input.label = Label(menu.directConnect.input.transform, "Label");
            menu.directConnect.ipCheck = Add<UICheckbox>("Checkbox - IP", panel);
            menu.directConnect.ipCheck.isChecked = true;
            menu.directConnect.cWindow = window;

            // The game's own address for quick join is not this machine's: the inspector value points here.
            menu.quickJoin = Obj("Button - Quick Join", panel, typeof(BoxCollider)).AddComponent<QuickJoin>();
            menu.quickJoin.remoteIP = "127.0.0.1";
        }
    }
}
