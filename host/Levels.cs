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
        }

        public class MainMenuScene
        {
            public CreateDedicatedServer createServer;
        }

        static MainMenuScene BuildMainMenu(bool dedicated)
        {
            MainMenuScene menu = new MainMenuScene();
            Transform root = Obj("UI Root (2D)").transform;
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
            return menu;
        }
    }
}
