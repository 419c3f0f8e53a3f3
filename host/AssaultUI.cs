// The Assault level's HUD and menus: the two UI roots that the scripts find by name ("UI Root (2D) -
// Ship" and "UI Root (2D) - Ship Corner") with every child path they look up, the panels and
// widgets that the managers' inspector fields point at, and the row, marker and label prefabs that
// the UI scripts instantiate. The widgets are the NGUI stand-ins; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameHost.Scene;

namespace GameHost
{
    public static partial class Levels
    {
        /// <summary>
        /// This is the body of the partial method declared with the level builder. It runs last in
        /// BuildAssault.
        /// </summary>
        static partial void BuildAssaultUI(AssaultScene s)
        {
            AssaultHud.Build(s);
        }

        // The builder's parts, kept in their own class so that their names stay apart from the
        // other builders of this partial class.
        static class AssaultHud
        {
            // NGUI's layer; the roots sit far below the play area, so that the buttons' colliders
            // never meet a ship, a sector or a ray.
            const int UILayer = 5;
            /// <summary>
            /// Both UI roots are placed at this same point, far below the play area.
            /// </summary>
            static readonly Vector3 RootPosition = new Vector3(0f, -100000f, 0f);

            // What each ability that TeamUI.abilities names does (the ships' builder fills that list).
            // BotMaster gives small ships 0, 1, 2, 5, 6, 7 and the others 2 to 7.
            static readonly Dictionary<string, string> AbilityDescriptions = new Dictionary<string, string>
            {
                { "Cloaking", "Turns the ship invisible to enemy sensors until it fires." },
                { "Flares", "Launches flares that pull locked missiles away." },
                { "Repairbots", "Repairs the hull over time." },
                { "HyperInhibitor", "Keeps enemy ships in the sector from jumping to hyperspace." },
                { "SensorJammer", "Hides friendly ships in the sector from enemy sensors." },
                { "HyperCapacitor", "Charges the hyperspace drive faster." },
                { "HyperDisruptor", "Knocks nearby enemy ships out of hyperspace." },
                { "WeaponReloader", "Reloads every weapon on the ship at once." },
                { "OverchargeSensors", "Reveals every enemy ship in the sector for a while." },
            };
            // The ships a player can buy, by ShipType; the small ones take the small ships' abilities.
            static readonly ShipType[] BuyableShips =
            {
                ShipType.INTERCEPTOR, ShipType.BOMBER, ShipType.LIGHT_CORV, ShipType.HEAVY_CORV, ShipType.MINE_CORV,
                ShipType.MISSILE_FRIG, ShipType.FLAK_FRIG, ShipType.BEAM_FRIG, ShipType.DESTROYER, ShipType.CRUISER, ShipType.CARRIER,
            };
            /// <summary>
            /// These are indexes into TeamUI.abilities. A small ship is barred from abilities 3 and
            /// 4, and any other buyable ship from 0 and 1. An index past the end of the list bars
            /// nothing.
            /// </summary>
            static readonly int[] BigShipsOnly = { 3, 4 };
            static readonly int[] SmallShipsOnly = { 0, 1 };

            /// <summary>
            /// This is the number of crosshair sprites the controller gets, named "Crosshair 0" to
            /// "Crosshair 7". Each name's number matches its place in spriteList.
            /// </summary>
            public const int Crosshairs = 8;
            /// <summary>
            /// Six seats are used both for the crew labels in the HUD and for the seat buttons of
            /// each listed ship.
            /// </summary>
            const int Seats = 6;
            /// <summary>
            /// Each team's scoreboard grid gets sixteen rows.
            /// </summary>
            const int ScoreRows = 16;
            /// <summary>
            /// The kill feed and the score popups each hold five rows.
            /// </summary>
            const int KillRows = 5;
            const int PopupRows = 5;

            /// <summary>
            /// Builds the two roots, then the HUD panels, then the menus, then hands the widgets to
            /// the managers, and finally sets the layer. Some steps depend on earlier ones:
            /// Connecting needs the target panel, and Escape needs the chat panel and the team
            /// panel. SetLayer comes last so that every object created before it lands on the UI
            /// layer.
            /// </summary>
            public static void Build(AssaultScene s)
            {
                Transform ship = Root("UI Root (2D) - Ship");
                Transform corner = Root("UI Root (2D) - Ship Corner");
                // Root creates the child "Camera", and all paths under the ship root start from
                // it. Paths under the corner root name "Camera/" themselves.
                Transform cam = ship.Find("Camera");

                HUDHealth hp = HealthPanel(cam);
                SpeakingPanel(cam);
                // The top anchor's panel is shared by the capture bar, the round labels, the win
                // banners, the hull breach warning and the notification label.
                Transform top = Path(cam, "Anchor - Top/Panel");
                top.gameObject.AddComponent<UIPanel>();
                CaptureBar(top);
                GameObject targetPanel = TargetPanel(cam, out UISlicedSprite lockSprite);
                CrosshairController crosshairs = CrosshairPanel(cam);
                ChatPanel chat = Chat(cam, s);
                KillFeed(cam);
                ScorePopUpper popups = ScorePopups(cam);
                Fps(cam);
                HUDCrew crew = CrewPanel(corner, s);
                HUDWeapon weapon = WeaponPanel(corner);

                // The round's labels above the capture bar.
                GameRules r = s.rules;
                // Hidden deactivates the label's object and returns it. So both round labels start
                // out inactive, and GameRules keeps the UILabel component of each.
                r.waitingLabel = Hidden(Label(top, "Label - Waiting", "Waiting for players...")).GetComponent<UILabel>();
                r.warmUpLabel = Hidden(Label(top, "Label - Warm Up", "Battle will begin in 30 seconds")).GetComponent<UILabel>();
                r.team1WinsUI = WinBanner(top, "Team 1 Wins", "Blue Team Wins!");
                r.team2WinsUI = WinBanner(top, "Team 2 Wins", "Red Team Wins!");
                r.targetPanel = targetPanel;
                UILabel breach = Label(top, "Label - Hull Breach", "HULL BREACH");
                // The hull breach warning is red with alpha 0. It is active but invisible until
                // something raises its alpha.
                breach.color = new Color(1f, 0.2f, 0.2f, 0f);
                s.notes.notificationLabel = Label(top, "Label - Notification");
                // For the notification label, only the label component is disabled. Its object
                // stays active.
                s.notes.notificationLabel.enabled = false;

                // The older capture bar, a renderer with its own material.
                GameObject oldBar = Obj("SectorCapturebar", top, typeof(MeshRenderer), typeof(SectorCapturebar));
                // The older bar's renderer gets a new material named "capture bar" and is then
                // linked to its SectorCapturebar.
                oldBar.GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "capture bar" };
                SectorCapturebar capturebar = oldBar.GetComponent<SectorCapturebar>();
                capturebar.barRenderer = oldBar.GetComponent<MeshRenderer>();
                capturebar.sectorLabel = Label(oldBar.transform, "Label");
                // The older bar is built complete and then deactivated. PlayerManager still gets
                // its SectorCapturebar.
                oldBar.SetActive(false);

                // Menus in the middle of the screen.
                Transform center = Path(cam, "Anchor - Center");
                GameObject teamPanel = TeamChoice(center, s);
                ScoreUpdater scoreboard = Scoreboard(center, s);
                // Connecting receives the target panel, so the connecting window can refer to it.
                ConnectingWindow connecting = Connecting(center, targetPanel);
                ShipsPanel(center, s, out GameObject shipsPanel, out ShipLister lister);
                LaunchScreen launch = LaunchPanel(center, s);
                Escape(center, s, chat, teamPanel);

                PlayerManager p = s.pManager;
                p.scoreboard = scoreboard.gameObject;
                p.capturebar = capturebar;
                p.scorePopper = popups;
                p.chatPanel = chat;
                p.teamPanel = teamPanel;
                p.connectingWindow = connecting;
                p.shipLister = lister;
                // This texture only has a name and a 60 by 60 size.
                p.hitMarkerTexture = new Texture { name = "hit marker", width = 60, height = 60 };
                p.uSpeakSenderPrefab = VoicePrefab();

                TeamUI t = s.teamUI;
                t.shipsPanel = shipsPanel;
                t.preparingLaunchScreen = launch.gameObject;
                t.shipLister = lister;
                t.hudHP = hp;
                t.hudCrew = crew;
                t.hudWeapon = weapon;
                t.crosshairController = crosshairs;
                t.lockSprite = lockSprite;
                t.targetPanel = targetPanel.GetComponent<UIPanel>();
                t.launchScreen = launch;

                s.botMaster.shipLister = lister;
                s.scoreBoard = scoreboard;
                r.scoreBoard = scoreboard;

                TargetInfo info = s.targetInfo;
                info.targetPanel = targetPanel.GetComponent<UIPanel>();
                info.targetTexture = new Texture { name = "target", width = 64, height = 64 };
                info.dataPrefab = TargetDataPrefab();
                info.weakpointPrefab = WeakpointPrefab();

                // Every capture zone, the sectors' and the bases', shows its name on the target panel.
                GameObject sectorLabel = SectorLabelPrefab();
                // Both the plain sector prefab and the base prefab carry a trigger named
                // "SectorTrigger" as a direct child. That is why a single Find on each root is
                // enough.
                foreach (Transform prefab in new[] { r.sectorPrefab, r.basePrefab })
                {
                    // A prefab that was not built, or a trigger without a SectorControl, is
                    // skipped rather than failing the whole build.
                    Transform trigger = prefab != null ? prefab.Find("SectorTrigger") : null;
                    if (trigger != null && trigger.GetComponent<SectorControl>() != null)
                        trigger.GetComponent<SectorControl>().labelPrefab = sectorLabel;
                }

                // SetLayer is recursive over the children that exist when it runs. It has to come
                // after every widget under both roots is created, or later widgets would stay off
                // the UI layer.
                SetLayer(ship);
                SetLayer(corner);
            }

            // ---- the roots ----

            // A UI root as NGUI makes one: scaled so that a unit is half the screen's height, with
            // the camera its widgets are seen through.
            static Transform Root(string name)
            {
                // With a screen 1080 pixels high, the scale is 2/1080. That makes 540 local units,
                // half the screen, equal to one world unit.
                Transform root = Obj(name).transform;
                root.position = RootPosition;
                root.localScale = Vector3.one * (2f / Screen.height);
                Camera camera = Obj("Camera", root, typeof(Camera), typeof(UICamera)).GetComponent<Camera>();
                // With depth 1 this camera draws after cameras of lower depth. Clearing only depth
                // keeps their image underneath the UI.
                camera.depth = 1f;
                camera.clearFlags = CameraClearFlags.Depth;
                // The mask 1 << 5, which is 32, lets this camera see only objects on the UI layer.
                camera.cullingMask = 1 << UILayer;
                return root;
            }

            /// <summary>
            /// Sets the layer depth-first on the object and on all its descendants that exist at
            /// the time of the call.
            /// </summary>
            static void SetLayer(Transform t)
            {
                t.gameObject.layer = UILayer;
                foreach (Transform child in t) SetLayer(child);
            }

            /// <summary>
            /// Deactivates the component's object and returns that object, so a caller can hide a
            /// widget and store it in a single expression.
            /// </summary>
            static GameObject Hidden(Component c)
            {
                c.gameObject.SetActive(false);
                return c.gameObject;
            }

            static T Widget<T>(Transform parent, string name, Color color) where T : UIWidget
            {
                // Colours the component that At returns for the named child of parent.
                T w = At<T>(parent, name);
                w.color = color;
                return w;
            }

            /// <summary>
            /// Builds a slider whose filled sprite is kept in step by a TieFilledSpriteToUISlider.
            /// The value is written to both the slider and the sprite, so they match from the
            /// start. For example, 0 makes the hyperspace bar start empty.
            /// </summary>
            static UISlider Bar(Transform parent, string name, float value, Color color)
            {
                UISlider slider = At<UISlider>(parent, name);
                UIFilledSprite fill = Widget<UIFilledSprite>(slider.transform, "Foreground", color);
                TieFilledSpriteToUISlider tie = slider.gameObject.AddComponent<TieFilledSpriteToUISlider>();
                tie.slider = slider;
                tie.mySprite = fill;
                slider.sliderValue = value;
                fill.fillAmount = value;
                return slider;
            }

            // A button: a collider to be clicked, its tinted sprite, its label, key links and the
            // game's scripts given.
            static GameObject Button(Transform parent, string name, string text, params Type[] scripts)
            {
                GameObject go = Obj(name, parent, typeof(UISlicedSprite), typeof(BoxCollider), typeof(UIButton), typeof(UIButtonKeys));
                // The click area is 200 by 40 in local units, and the same size for every button.
                go.GetComponent<BoxCollider>().size = new Vector3(200f, 40f, 1f);
                // The button tints its own sprite.
                go.GetComponent<UIButton>().tweenTarget = go;
                // The label is named "Label", and other code looks it up by that name: the
                // connecting window, the buy button, Selectable and the mute button. With null
                // text no label is made, so a null-text button must not be passed to any of those
                // lookups.
                if (text != null) Label(go.transform, "Label", text);
                // Scripts are added after the label, in the order given.
                foreach (Type t in scripts) go.AddComponent(t);
                return go;
            }

            /// <summary>
            /// Links a column of buttons into a vertical key cycle that wraps at both ends. With
            /// four buttons, the first one's up goes to column[(0 + 4 − 1) % 4], the last button,
            /// and the last one's down goes to column[0]. Every object passed in must carry a
            /// UIButtonKeys.
            /// </summary>
            static void Links(params GameObject[] column)
            {
                for (int i = 0; i < column.Length; i++)
                {
                    UIButtonKeys keys = column[i].GetComponent<UIButtonKeys>();
                    keys.selectOnUp = column[(i + column.Length - 1) % column.Length].GetComponent<UIButtonKeys>();
                    keys.selectOnDown = column[(i + 1) % column.Length].GetComponent<UIButtonKeys>();
                }
            }

            // A list that scrolls: a draggable panel over a grid, with its scroll bar.
            static UIGrid ScrollList(Transform parent, out UIScrollBar scrollBar)
            {
                // Creates the grid as a child of the draggable panel. The scroll bar sits beside
                // the panel, under parent. Code that needs the panel later reaches it through the
                // grid's parent.
                UIDraggablePanel drag = Obj("Draggable Panel", parent, typeof(UIPanel), typeof(UIDraggablePanel)).GetComponent<UIDraggablePanel>();
                UIGrid grid = Add<UIGrid>("Grid", drag.transform);
                grid.arrangement = UIGrid.Arrangement.Vertical;
                grid.cellHeight = 80f;
                // A sorted UIGrid orders its children by name. Fixed-width numbers in names keep
                // that order numeric, because "09" sorts before "10" as a string.
                grid.sorted = true;
                scrollBar = Add<UIScrollBar>("Scroll Bar", parent);
                scrollBar.background = Widget<UISlicedSprite>(scrollBar.transform, "Background", Color.grey);
                // The Foreground sprite is made, but it is not assigned to the scroll bar.
                Widget<UISlicedSprite>(scrollBar.transform, "Foreground", Color.white);
                // Hidden while the list fits on the screen.
                scrollBar.background.gameObject.SetActive(false);
                // Only the vertical scroll bar is set, which matches the grid's vertical
                // arrangement.
                drag.verticalScrollBar = scrollBar;
                return grid;
            }

            // ---- the ship HUD ----

            // Bottom left: hull, shields, the ability's charge and the hyperspace charge.
            static HUDHealth HealthPanel(Transform cam)
            {
                // The HUD works with two of the four bars, health and shields. The ability and
                // hyperspace bars are built beside them with their own labels.
                Transform panel = Path(cam, "Anchor - Bottom Left/Panel");
                panel.gameObject.AddComponent<UIPanel>();
                HUDHealth hp = panel.gameObject.AddComponent<HUDHealth>();
                hp.health = Bar(panel, "Progress Bar - Health", 1f, new Color(0.2f, 1f, 0.2f));
                hp.shields = Bar(panel, "Progress Bar - Shields", 1f, new Color(0.3f, 0.6f, 1f));
                Bar(panel, "Progress Bar - Ability", 1f, new Color(1f, 0.8f, 0.2f));
                Label(panel, "Label - Ability", "Ability");
                // The hyperspace bar starts at 0, while the other three start full.
                Bar(panel, "Progress Bar - Hyper", 0f, new Color(0.6f, 0.4f, 1f));
                Label(panel, "Label - Hyper", "Hyperspace");
                // Shown when the local player boards a ship.
                panel.gameObject.SetActive(false);
                return hp;
            }

            // Who is talking on voice chat; the names' line hides while nobody is.
            static void SpeakingPanel(Transform cam)
            {
                // The voice panel lives under the same bottom-left anchor as the health panel,
                // under its own name.
                Transform panel = Path(cam, "Anchor - Bottom Left/Panel - uSpeak");
                SpeakingPlayers speaking = panel.gameObject.AddComponent<SpeakingPlayers>();
                Transform speakers = Path(panel, "Speakers");
                Widget<UISprite>(speakers, "Icon", Color.white);
                speaking.speakingLabel = Label(speakers, "Label");
                speaking.speakersObject = speakers.gameObject;
                speakers.gameObject.SetActive(false);
            }

            // Top: the sector's capture bar, shown while the local ship is in a sector.
            static void CaptureBar(Transform top)
            {
                BetterCaptureBar bar = At<BetterCaptureBar>(top, "BetterCaptureBar");
                Transform t = bar.transform;
                // Two filled sprites, left and right, share the bar. A darker back sprite starts
                // at a fill amount of 0.
                bar.sprites = new[] { Widget<UIFilledSprite>(t, "Bar - Left", Color.white), Widget<UIFilledSprite>(t, "Bar - Right", Color.white) };
                bar.backSprite = Widget<UIFilledSprite>(t, "Bar - Back", new Color(0.3f, 0.3f, 0.3f));
                bar.backSprite.fillAmount = 0f;
                bar.sectorLabel = Label(t, "Label - Sector");
                // Both counters start at "x0". Their blue and red match the text colours of the
                // local-player and enemy box styles.
                bar.blueNum = Label(t, "Label - Blue", "x0");
                bar.blueNum.color = new Color(0.3f, 0.6f, 1f);
                bar.redNum = Label(t, "Label - Red", "x0");
                bar.redNum.color = new Color(1f, 0.3f, 0.3f);
                bar.gameObject.SetActive(false);
            }

            static Transform WinBanner(Transform top, string name, string text)
            {
                // Each banner has its text, a win sprite and a loss sprite, all inside one
                // deactivated object that GameRules keeps.
                Transform banner = Path(top, name);
                Label(banner, "Label", text);
                Widget<UISprite>(banner, "Win Sprite", Color.white);
                Widget<UISprite>(banner, "Loss Sprite", Color.white);
                banner.gameObject.SetActive(false);
                return banner;
            }

            // The panel the target markers, sector labels, speed and self-destruct warning are
            // placed on; shown while the local player flies.
            static GameObject TargetPanel(Transform cam, out UISlicedSprite lockSprite)
            {
                Transform panel = Path(cam, "Anchor - Target/Panel - Target");
                panel.gameObject.AddComponent<UIPanel>();

                // PilotData shows the speed and a fixed "m/s" label. It starts inactive inside the
                // already hidden target panel.
                PilotData pilot = At<PilotData>(panel, "PilotData");
                pilot.speed = Label(pilot.transform, "Label - Speed", "0");
                Label(pilot.transform, "Label - Unit", "m/s");
                pilot.gameObject.SetActive(false);

                // The leaving-sector warning is built hidden, and no field keeps it.
                Hidden(Label(panel, "LeavingSector", "You are leaving the Sector, turn back."));

                lockSprite = Widget<UISlicedSprite>(panel, "Lock Sprite", new Color(1f, 0.2f, 0.2f));
                lockSprite.transform.localScale = new Vector3(60f, 60f, 1f);
                // LockDefaults records the same 60 by 60 scale that the sprite starts with.
                lockSprite.gameObject.AddComponent<LockDefaults>().lockScale = new Vector3(60f, 60f, 1f);
                lockSprite.gameObject.SetActive(false);

                panel.gameObject.SetActive(false);
                return panel.gameObject;
            }

            // The weapons' crosshairs; each weapon shows the ones its crosshairIndexes name.
            static CrosshairController CrosshairPanel(Transform cam)
            {
                // The crosshairs sit in the centre anchor of the ship root, beside the menus.
                CrosshairController controller = At<CrosshairController>(cam, "Anchor - Center/Crosshairs");
                UISprite[] sprites = new UISprite[Crosshairs];
                for (int i = 0; i < Crosshairs; i++)
                {
                    // Every crosshair is white at 0.8 alpha and starts inactive.
                    sprites[i] = Widget<UISprite>(controller.transform, "Crosshair " + i, new Color(1f, 1f, 1f, 0.8f));
                    sprites[i].gameObject.SetActive(false);
                }
                controller.spriteList = sprites;
                return controller;
            }

            // Top left: the chat lines and the line being typed.
            static ChatPanel Chat(Transform cam, AssaultScene s)
            {
                Transform panel = Path(cam, "Anchor - Top Left/Panel");
                UIPanel uiPanel = panel.gameObject.AddComponent<UIPanel>();
                // The chat panel gets its own NetworkView on top of its UIPanel.
                panel.gameObject.AddComponent<NetworkView>();
                ChatPanel chat = panel.gameObject.AddComponent<ChatPanel>();
                chat.pManager = s.pManager;
                chat.myPanel = uiPanel;

                ChatDisplay display = At<ChatDisplay>(panel, "Chat Display");
                display.myLabel = Label(display.transform, "Label");
                chat.chatDisplay = display;

                // The input's box collider gives it a click area. ChatInput and ChatPanel keep
                // references to each other, and both share PlayerManager.
                GameObject inputObj = Obj("Chat Input", panel, typeof(BoxCollider), typeof(UIInput), typeof(ChatInput));
                UIInput input = inputObj.GetComponent<UIInput>();
                input.label = Label(inputObj.transform, "Label");
                ChatInput chatInput = inputObj.GetComponent<ChatInput>();
                chatInput.chatPanel = chat;
                chatInput.myInput = input;
                chatInput.pManager = s.pManager;
                chat.chatInput = chatInput;
                return chat;
            }

            // Top right: the last kills.
            static void KillFeed(Transform cam)
            {
                KillUpdater kills = At<KillUpdater>(cam, "Anchor - Top Right/Panel - Kills");
                GameObject[] rows = new GameObject[KillRows];
                for (int i = 0; i < KillRows; i++)
                {
                    KillRecord record = At<KillRecord>(kills.transform, "Kill " + i);
                    // Rows are stacked 30 units apart going down. Row i sits at y = −30 × i, so
                    // the five rows run from 0 to −120.
                    record.transform.localPosition = new Vector3(0f, -30f * i, 0f);
                    record.killer = Label(record.transform, "Label - Killer");
                    record.weapon = Label(record.transform, "Label - Weapon");
                    record.killed = Label(record.transform, "Label - Killed");
                    record.gameObject.SetActive(false);
                    rows[i] = record.gameObject;
                }
                kills.grid = rows;
            }

            // Right: the points just earned, newest first.
            static ScorePopUpper ScorePopups(Transform cam)
            {
                ScorePopUpper popper = At<ScorePopUpper>(cam, "Anchor - Right/Panel - Score Popups");
                GameObject[] rows = new GameObject[PopupRows];
                for (int i = 0; i < PopupRows; i++)
                {
                    ScoreRecord record = At<ScoreRecord>(popper.transform, "Popup " + i);
                    record.transform.localPosition = new Vector3(0f, -30f * i, 0f);
                    record.scoreLabel = Label(record.transform, "Label");
                    record.scoreLabel.color = new Color(1f, 0.75f, 0f);
                    // The tween goes from white to the label's own orange over 0.5 seconds. It
                    // starts disabled and is handed to the record.
                    TweenColor tween = record.scoreLabel.gameObject.AddComponent<TweenColor>();
                    tween.from = Color.white;
                    tween.to = new Color(1f, 0.75f, 0f);
                    tween.duration = 0.5f;
                    tween.enabled = false;
                    record.tweenColor = tween;
                    record.gameObject.SetActive(false);
                    rows[i] = record.gameObject;
                }
                popper.grid = rows;
                return popper;
            }

            static void Fps(Transform cam)
            {
                // The counter's object is active, but its label component starts disabled.
                FPSCounter fps = At<FPSCounter>(cam, "Anchor - Top Right/FPS Counter");
                fps.fpsLabel = Label(fps.transform, "Label");
                fps.fpsLabel.enabled = false;
            }

            // Bottom right of the corner root: the crew's seats and the weapon in use.
            static HUDCrew CrewPanel(Transform corner, AssaultScene s)
            {
                // The crew panel shares the bottom-right anchor of the corner root with the weapon
                // panel.
                Transform panel = Path(corner, "Camera/Anchor - Bottom Right/Panel");
                panel.gameObject.AddComponent<UIPanel>();
                Transform grid = Path(panel, "Grid");
                UIGrid uiGrid = grid.gameObject.AddComponent<UIGrid>();
                uiGrid.arrangement = UIGrid.Arrangement.Vertical;
                uiGrid.cellHeight = 24f;
                HUDCrew crew = grid.gameObject.AddComponent<HUDCrew>();
                crew.pManager = s.pManager;
                UILabel[] labels = new UILabel[Seats];
                // The labels are named "Label - Seat 1" to "Label - Seat 6", so crewLabels[i]
                // holds seat i + 1. They are stacked by the grid at 24 units apart.
                for (int i = 0; i < Seats; i++) labels[i] = Label(grid, "Label - Seat " + (i + 1));
                crew.crewLabels = labels;
                grid.gameObject.SetActive(false);

                // The mate cam's frame, placed from the screen's size.
                Obj("MateCam Box", Path(corner, "Camera"), typeof(MateCamBox)).AddComponent<UISlicedSprite>();
                return crew;
            }

            static HUDWeapon WeaponPanel(Transform corner)
            {
                // The weapon panel is a child of the crew panel's panel, next to the grid.
                HUDWeapon weapon = At<HUDWeapon>(corner, "Camera/Anchor - Bottom Right/Panel/Weapon");
                Transform t = weapon.transform;
                weapon.ammo = Label(t, "Label - Ammo", "000");
                weapon.divider = Label(t, "Label - Divider", "/");
                weapon.max = Label(t, "Label - Max", "000");
                weapon.weaponName = Label(t, "Label - Weapon Name");
                weapon.reloading = Label(t, "Label - Reloading", "Reloading");
                // The reloading label is red with alpha 0, invisible until something raises its
                // alpha.
                weapon.reloading.color = new Color(1f, 0.3f, 0.3f, 0f);
                weapon.reloadBar = Bar(t, "Progress Bar - Reload", 1f, Color.white);
                weapon.gameObject.SetActive(false);
                return weapon;
            }

            // ---- the menus ----

            // Choosing a team, shown once the player is known to the server.
            static GameObject TeamChoice(Transform center, AssaultScene s)
            {
                Transform panel = Path(center, "Panel - Team");
                panel.gameObject.AddComponent<UIPanel>();
                TeamPanel teamPanel = panel.gameObject.AddComponent<TeamPanel>();
                // useStart is turned off before the panel is deactivated, together with everything
                // else on it.
                teamPanel.useStart = false;
                Label(panel, "Label - Title", "Choose a Team");
                SpectatorCamera spectator = s.mainCam.GetComponent<SpectatorCamera>();
                // This local function captures panel, s and spectator, so every team button gets
                // the same PlayerManager, panel and spectator camera.
                GameObject Choice(string name, string text, int team, bool random)
                {
                    GameObject b = Button(panel, name, text, typeof(SelectTeam));
                    SelectTeam select = b.GetComponent<SelectTeam>();
                    select.team = team;
                    select.random = random;
                    select.pManager = s.pManager;
                    select.teamPanel = panel.gameObject;
                    select.mainCam = spectator;
                    return b;
                }
                // The four buttons form one key cycle: Team 1, Team 2, Random, Spectate. Random
                // and Spectate both carry team 0 and differ only in the random flag.
                Links(Choice("Button - Team 1", "Blue Team", 1, false), Choice("Button - Team 2", "Red Team", 2, false),
                      Choice("Button - Random", "Random", 0, true), Choice("Button - Spectate", "Spectate", 0, false));
                // A spectator's keys act while the cursor is locked.
                panel.Find("Button - Spectate").gameObject.AddComponent<LockCursorOnClick>();
                panel.gameObject.SetActive(false);
                return panel.gameObject;
            }

            // Tab: both teams' players, their score, kills, deaths, resources and ping.
            static ScoreUpdater Scoreboard(Transform center, AssaultScene s)
            {
                ScoreUpdater board = At<ScoreUpdater>(center, "Scoreboard");
                board.gameObject.AddComponent<UIPanel>();
                board.pManager = s.pManager;
                Transform t = board.transform;
                board.team1Wins = Label(t, "Label - Team 1 Wins", "0");
                board.team2Wins = Label(t, "Label - Team 2 Wins", "0");
                board.specLabel = Label(t, "Label - Spectators", "Spectators: ");
                board.serverLabel = Label(t, "Label - Server");
                // The team 1 rows take the local player's blue and the team 2 rows the enemy red,
                // both read from PlayerManager's box styles set up earlier.
                board.team1Grid = ScoreGrid(t, "Grid - Team 1", s.pManager.localPlayerBox.normal.textColor);
                board.team2Grid = ScoreGrid(t, "Grid - Team 2", s.pManager.enemyBox.normal.textColor);
                // Shown while the Scoreboard key is held; its Start, which asks for the server's
                // description, runs the first time, once a joining player is connected.
                board.gameObject.SetActive(false);
                return board;
            }

            static GameObject[] ScoreGrid(Transform board, string name, Color text)
            {
                // Each grid stacks sixteen row objects at 24 units apart.
                Transform grid = Path(board, name);
                UIGrid uiGrid = grid.gameObject.AddComponent<UIGrid>();
                uiGrid.arrangement = UIGrid.Arrangement.Vertical;
                uiGrid.cellHeight = 24f;
                GameObject[] rows = new GameObject[ScoreRows];
                for (int i = 0; i < ScoreRows; i++)
                {
                    // Rows are named "Row 00" to "Row 15", so they compare in numeric order as
                    // strings.
                    PlayerScore row = At<PlayerScore>(grid, "Row " + i.ToString("D2"));
                    Transform r = row.transform;
                    Widget<UISlicedSprite>(r, "Background", new Color(0f, 0f, 0f, 0.4f));
                    // Cell captures the row's transform and the grid's colour, so every cell in a
                    // row gets the same text colour.
                    UILabel Cell(string cell) { UILabel l = Label(r, cell); l.color = text; return l; }
                    row.playerName = Cell("Name");
                    row.score = Cell("Score");
                    row.kills = Cell("Kills");
                    row.deaths = Cell("Deaths");
                    row.res = Cell("Res");
                    row.ping = Cell("Ping");
                    row.gameObject.SetActive(false);
                    rows[i] = row.gameObject;
                }
                return rows;
            }

            // The window shown when the connection fails or drops; OK goes back to the main menu.
            static ConnectingWindow Connecting(Transform center, GameObject targetPanel)
            {
                ConnectingWindow window = At<ConnectingWindow>(center, "Window - Connecting");
                // The window's scene is set to "MainMenu", and loadScene is turned on for its OK
                // button.
                window.scene = "MainMenu";
                window.targetPanel = targetPanel;
                Transform panel = Path(window.transform, "Panel - Connecting");
                panel.gameObject.AddComponent<UIPanel>();
                window.label = Label(panel, "Label", "Connecting....");
                GameObject ok = Button(panel, "Button - OK", "OK", typeof(ConnectingButton));
                ConnectingButton button = ok.GetComponent<ConnectingButton>();
                button.connectingWindow = window;
                button.loadScene = true;
                // The button text is reached through the child named "Label" that Button creates.
                window.buttonLabel = ok.transform.Find("Label").GetComponent<UILabel>();
                window.connectingPanel = panel.gameObject;
                panel.gameObject.SetActive(false);
                // This level has no server browser; the window's browser panel is an empty stand-in.
                window.browserPanel = Obj("Panel - Browser", window.transform);
                window.browserPanel.SetActive(false);
                return window;
            }

            // The ships menu: the team's ships with their seats, and the shop to buy a new one.
            static void ShipsPanel(Transform center, AssaultScene s, out GameObject shipsPanel, out ShipLister lister)
            {
                // shipsPanel holds both sub-panels: the team's current ships and the shop. The
                // shop is built afterwards under the same parent.
                Transform panel = Path(center, "Panel - Ships");
                panel.gameObject.AddComponent<UIPanel>();
                shipsPanel = panel.gameObject;

                // The team's ships.
                Transform current = Path(panel, "Panel - Current Ships");
                current.gameObject.AddComponent<UIPanel>();
                Label(current, "Label - Title", "Ships");
                lister = current.gameObject.AddComponent<ShipLister>();
                lister.pManager = s.pManager;
                lister.shipGrid = ScrollList(current, out UIScrollBar scrollBar);
                lister.scrollBar = scrollBar;
                // ScrollList put the grid directly under the draggable panel, so the grid's parent
                // is that panel.
                lister.dragPanel = lister.shipGrid.transform.parent.GetComponent<UIDraggablePanel>();
                lister.listedShipPrefab = ListedShipPrefab();

                // The Buy a Ship button carries both the buy script and a ChangePanel. Its
                // ChangePanel targets are filled in once the shop exists.
                GameObject buyNew = Button(current, "Button - Buy Ship", "Buy a Ship", typeof(CurrentShipsBuyButton), typeof(ChangePanel));
                GameObject launch = Button(current, "Button - Launch", "Launch", typeof(LaunchButton));
                buyNew.GetComponent<CurrentShipsBuyButton>().launchButtonObject = launch;
                lister.launchButton = launch.GetComponent<UIButton>();
                lister.gridUpKey = buyNew.GetComponent<UIButtonKeys>();
                lister.gridDownKey = launch.GetComponent<UIButtonKeys>();
                // The grid's two keys point at each other, so the list of ships can be left
                // upwards through Buy and downwards through Launch.
                lister.gridUpKey.selectOnUp = lister.gridDownKey;
                lister.gridDownKey.selectOnDown = lister.gridUpKey;
                // Clickable once the player sits in the pilot's seat of a ship.
                launch.GetComponent<UIButton>().UpdateColor(false, true);
                launch.GetComponent<BoxCollider>().enabled = false;

                WaitingPlayers waiting = At<WaitingPlayers>(current, "Label - Waiting Players");
                // WaitingPlayers gets a UILabel added to its own object, starting with the text
                // "Waiting Players: ".
                waiting.label = waiting.gameObject.AddComponent<UILabel>();
                waiting.label.text = "Waiting Players: ";
                waiting.pManager = s.pManager;
                waiting.teamUI = s.teamUI;

                // The shop.
                Transform shop = BuyPanel(panel, s, current.gameObject);
                ChangePanel toShop = buyNew.GetComponent<ChangePanel>();
                toShop.nextPanel = shop.gameObject;
                toShop.myPanel = current.gameObject;

                panel.gameObject.SetActive(false);
            }

            static Transform BuyPanel(Transform shipsPanel, AssaultScene s, GameObject current)
            {
                Transform shop = Path(shipsPanel, "Panel - Buy");
                shop.gameObject.AddComponent<UIPanel>();
                Label(shop, "Label - Title", "Buy a Ship");
                PollResources poller = At<PollResources>(shop, "Label - Resources");
                // The resources label starts as the poller's own labelPrefix followed by "?".
                poller.gameObject.AddComponent<UILabel>().text = poller.labelPrefix + "?";
                UILabel infoLabel = Label(shop, "Label - Info");

                // The Buy button carries both the purchase script and an EnableDisable. Its label
                // starts as "Buy: ".
                GameObject buyObj = Button(shop, "Button - Buy", "Buy: ", typeof(BuySelectedShip), typeof(EnableDisable));
                BuySelectedShip buy = buyObj.GetComponent<BuySelectedShip>();
                buy.buyButtonLabel = buyObj.transform.Find("Label").GetComponent<UILabel>();
                // The buy button shares the ships menu's launch button, grid and listed-ship
                // prefab, all found or read from current.
                buy.launchButton = current.transform.Find("Button - Launch").GetComponent<UIButton>();
                buy.shipGrid = current.GetComponent<ShipLister>().shipGrid;
                buy.listedShipPrefab = current.GetComponent<ShipLister>().listedShipPrefab.gameObject;
                // The seat template is the first seat, "Seats/Seat 1", under the listed-ship
                // prefab, the path that ListedShipPrefab builds.
                buy.listedSeatPrefab = buy.listedShipPrefab.transform.Find("Seats/Seat 1").gameObject;
                // Buying starts disabled until a choice is made.
                buyObj.GetComponent<BoxCollider>().enabled = false;
                // Once bought, back to the team's ships, where the new one is listed.
                EnableDisable back = buyObj.GetComponent<EnableDisable>();
                back.toEnable = new[] { current };
                back.toDisable = new[] { shop.gameObject };

                GameObject backObj = Button(shop, "Button - Back", "Back", typeof(ChangePanel));
                backObj.GetComponent<ChangePanel>().nextPanel = current;
                backObj.GetComponent<ChangePanel>().myPanel = shop.gameObject;

                // The abilities, each available once a ship that can carry it is chosen.
                string[] scripts = s.teamUI.abilities;
                string[] names = s.teamUI.abilitynames;
                Transform abilityGrid = Path(shop, "Grid - Abilities");
                abilityGrid.gameObject.AddComponent<UIGrid>().maxPerLine = 3;
                UIButton[] abilityButtons = new UIButton[scripts.Length];
                List<GameObject> abilityObjs = new List<GameObject>();
                for (int i = 0; i < scripts.Length; i++)
                {
                    // If abilitynames is shorter than abilities, the button shows the script name
                    // instead.
                    string shown = i < names.Length ? names[i] : scripts[i];
                    GameObject b = Button(abilityGrid, "Button - " + i + " " + scripts[i], shown, typeof(AbilityButton), typeof(SelectableButton));
                    AbilityButton ability = b.GetComponent<AbilityButton>();
                    ability.abilityIndex = i;
                    ability.abilityName = shown;
                    // An ability missing from the dictionary gets its shown name as its
                    // description.
                    ability.description = AbilityDescriptions.TryGetValue(scripts[i], out string description) ? description : shown;
                    ability.buyButton = buy;
                    ability.infoLabel = infoLabel;
                    Selectable(b, buy);
                    // Every ability button starts unclickable. Choosing a ship decides which ones
                    // are switched on.
                    b.GetComponent<BoxCollider>().enabled = false;
                    abilityButtons[i] = b.GetComponent<UIButton>();
                    abilityObjs.Add(b);
                }

                // The ships; choosing one makes the abilities it can carry clickable.
                Transform shipGrid = Path(shop, "Grid - Ships");
                shipGrid.gameObject.AddComponent<UIGrid>().maxPerLine = 4;
                List<GameObject> shipObjs = new List<GameObject>();
                foreach (ShipType type in BuyableShips)
                {
                    // The ship buttons are named by the two-digit ShipType value and then the
                    // type, for example "Button - 03 LIGHT_CORV" for a value of 3. The shown text
                    // is the type name.
                    GameObject b = Button(shipGrid, "Button - " + ((int)type).ToString("D2") + " " + type, type.ToString(), typeof(BuyShipButton), typeof(ButtonEnableDisable), typeof(SelectableButton));
                    BuyShipButton buyShip = b.GetComponent<BuyShipButton>();
                    buyShip.shipType = type;
                    buyShip.teamUI = s.teamUI;
                    buyShip.buyButton = buy;
                    buyShip.poller = poller;
                    buyShip.infoLabel = infoLabel;
                    buyShip.buyButtonLabel = buy.buyButtonLabel;
                    // The small ships here are the interceptor, the bomber, the light corvette and
                    // the mine corvette. The heavy corvette counts as a big ship.
                    bool small = type == ShipType.INTERCEPTOR || type == ShipType.BOMBER || type == ShipType.LIGHT_CORV || type == ShipType.MINE_CORV;
                    int[] barred = small ? BigShipsOnly : SmallShipsOnly;
                    List<UIButton> on = new List<UIButton>(), off = new List<UIButton>();
                    // Sorts every ability button into on or off by index. With six abilities, an
                    // interceptor gets 0, 1, 2 and 5 switched on and 3 and 4 off, while a
                    // destroyer gets 2 to 5 on and 0 and 1 off.
                    for (int i = 0; i < abilityButtons.Length; i++) (Array.IndexOf(barred, i) >= 0 ? off : on).Add(abilityButtons[i]);
                    ButtonEnableDisable toggle = b.GetComponent<ButtonEnableDisable>();
                    toggle.toEnable = on.ToArray();
                    toggle.toDisable = off.ToArray();
                    Selectable(b, buy);
                    shipObjs.Add(b);
                }

                // The ship buttons, Buy and Back form one key cycle. The ability buttons form a
                // separate cycle of their own.
                shipObjs.Add(buyObj);
                shipObjs.Add(backObj);
                Links(shipObjs.ToArray());
                Links(abilityObjs.ToArray());
                shop.gameObject.SetActive(false);
                return shop;
            }

            static void Selectable(GameObject b, BuySelectedShip buy)
            {
                // The hover label is the button's "Label" child, so this method needs a button
                // created with text.
                SelectableButton selectable = b.GetComponent<SelectableButton>();
                selectable.button = b.GetComponent<UIButton>();
                selectable.hoverBack = b.transform.Find("Label").GetComponent<UILabel>();
                selectable.buyButton = buy;
            }

            // Shown while the player's ship waits in its base's launch queue.
            static LaunchScreen LaunchPanel(Transform center, AssaultScene s)
            {
                Transform panel = Path(center, "Panel - Launch");
                panel.gameObject.AddComponent<UIPanel>();
                // The launch screen's object carries its own NetworkView.
                panel.gameObject.AddComponent<NetworkView>();
                LaunchScreen launch = panel.gameObject.AddComponent<LaunchScreen>();
                Label(panel, "Label - Title", "Preparing to Launch....");
                launch.label = Label(panel, "Label", "Position in Queue: ");
                launch.pManager = s.pManager;
                launch.teamUI = s.teamUI;
                // The spinner is a SpriteSpin with a UISprite added to its object.
                Add<SpriteSpin>("Spinner", panel).gameObject.AddComponent<UISprite>();
                panel.gameObject.SetActive(false);
                return launch;
            }

            // Escape: back to the game, the ships menu, the team, the players, the server's
            // controls, abandon ship, the main menu, quit.
            static void Escape(Transform center, AssaultScene s, ChatPanel chat, GameObject teamPanel)
            {
                Transform panel = Path(center, "Panel - Escape");
                panel.gameObject.AddComponent<UIPanel>();
                GameObject escape = panel.gameObject;

                // Resume only hides the escape panel.
                GameObject resume = Button(panel, "Button - Resume", "Resume", typeof(EnableDisable));
                resume.GetComponent<EnableDisable>().toDisable = new[] { escape };

                GameObject ships = Button(panel, "Button - Ships", "Ships", typeof(ShowShipMenu), typeof(EnableDisable));
                ships.GetComponent<EnableDisable>().toDisable = new[] { escape };

                // Change Team shows the team choice panel and hides the escape panel.
                GameObject team = Button(panel, "Button - Team", "Change Team", typeof(EnableDisable));
                team.GetComponent<EnableDisable>().toEnable = new[] { teamPanel };
                team.GetComponent<EnableDisable>().toDisable = new[] { escape };

                GameObject players = Button(panel, "Button - Players", "Players", typeof(ChangePanel));
                // The Server button carries both a ChangePanel and InitServerControlButton. The
                // same script is on each of the server panel's controls.
                GameObject server = Button(panel, "Button - Server", "Server", typeof(ChangePanel), typeof(InitServerControlButton));

                GameObject abandon = Button(panel, "Button - Abandon Ship", "Abandon Ship", typeof(AbandonShip));
                AbandonShip abandonShip = abandon.GetComponent<AbandonShip>();
                abandonShip.pManager = s.pManager;
                abandonShip.teamUI = s.teamUI;
                abandonShip.escapeMenu = escape;

                GameObject menu = Button(panel, "Button - Main Menu", "Main Menu", typeof(LoadMainMenu));
                GameObject quit = Button(panel, "Button - Quit", "Quit", typeof(QuitButton));
                // All eight buttons form one vertical key cycle, from Resume round to Quit.
                Links(resume, ships, team, players, server, abandon, menu, quit);

                // These sub-panels are built after the buttons because they need the escape panel
                // to come back to. Their ChangePanel targets are filled once they exist.
                Transform playersPanel = PlayersPanel(center, s, chat, escape);
                players.GetComponent<ChangePanel>().nextPanel = playersPanel.gameObject;
                players.GetComponent<ChangePanel>().myPanel = escape;
                Transform serverPanel = ServerPanel(center, s, escape);
                server.GetComponent<ChangePanel>().nextPanel = serverPanel.gameObject;
                server.GetComponent<ChangePanel>().myPanel = escape;

                s.escapeMenu.escapePanel = escape;
                // Resume is the button the escape menu selects first.
                s.escapeMenu.selectedButton = resume.GetComponent<UIButtonKeys>();
                escape.SetActive(false);
            }

            // Everyone in the game, to mute, and on the server to kick.
            static Transform PlayersPanel(Transform center, AssaultScene s, ChatPanel chat, GameObject escape)
            {
                Transform panel = Path(center, "Panel - Players");
                panel.gameObject.AddComponent<UIPanel>();
                Label(panel, "Label - Title", "Players");
                // The list's scroll bar is discarded here, but ScrollList has already linked it to
                // the draggable panel.
                UIGrid grid = ScrollList(panel, out _);
                // This overrides ScrollList's 80-unit cell height with 40 for player rows.
                grid.cellHeight = 40f;
                GameObject back = Button(panel, "Button - Back", "Back", typeof(ChangePanel));
                back.GetComponent<ChangePanel>().nextPanel = escape;
                back.GetComponent<ChangePanel>().myPanel = panel.gameObject;

                PlayerListGrid list = grid.gameObject.AddComponent<PlayerListGrid>();
                list.pManager = s.pManager;
                list.chatPanel = chat;
                list.backButtonKeys = back.GetComponent<UIButtonKeys>();
                list.playerPrefab = PlayerRowPrefab();
                panel.gameObject.SetActive(false);
                return panel;
            }

            // The server's controls: the number of bots, whether players replace bots, a new round.
            static Transform ServerPanel(Transform center, AssaultScene s, GameObject escape)
            {
                Transform panel = Path(center, "Panel - Server");
                panel.gameObject.AddComponent<UIPanel>();
                Label(panel, "Label - Title", "Server");

                GameObject inputObj = Obj("Input - Bots", panel, typeof(BoxCollider), typeof(UIInput));
                UIInput input = inputObj.GetComponent<UIInput>();
                input.label = Label(inputObj.transform, "Label");
                GameObject setBots = Button(panel, "Button - Set Bots", "Set Bots", typeof(SetBots), typeof(InitServerControlButton));
                SetBots bots = setBots.GetComponent<SetBots>();
                bots.botMaster = s.botMaster;
                bots.input = input;
                // The bots input starts with BotMaster's botCountString as it is at build time.
                // The same text is kept as the default.
                bots.defaultInput = s.botMaster.botCountString;
                input.text = bots.defaultInput;

                GameObject replace = Obj("Checkbox - Replace Bots", panel, typeof(BoxCollider), typeof(UICheckbox), typeof(BotReplacing), typeof(InitServerControlButton));
                Label(replace.transform, "Label", "Players replace bots");
                Widget<UISprite>(replace.transform, "Checkmark", Color.white);
                UICheckbox check = replace.GetComponent<UICheckbox>();
                BotReplacing replacing = replace.GetComponent<BotReplacing>();
                replacing.botMaster = s.botMaster;
                replacing.checkBox = check;
                // The checkbox sends its events to its own object, where BotReplacing sits.
                check.eventReceiver = replace;
                // The checkbox starts from BotMaster's replaceBotsWithPlayers value at build time.
                check.isChecked = s.botMaster.replaceBotsWithPlayers;

                GameObject restart = Button(panel, "Button - Restart Round", "Restart Round", typeof(RestartRound), typeof(InitServerControlButton));
                restart.GetComponent<RestartRound>().rules = s.rules;

                GameObject back = Button(panel, "Button - Back", "Back", typeof(ChangePanel));
                back.GetComponent<ChangePanel>().nextPanel = escape;
                back.GetComponent<ChangePanel>().myPanel = panel.gameObject;
                // The key cycle runs from Set Bots to Restart Round to Back, and then back to Set
                // Bots.
                Links(setBots, restart, back);
                panel.gameObject.SetActive(false);
                return panel;
            }

            // ---- the prefabs ----

            // A ship's row in the ships menu: its name, place and ability, and a button per seat.
            // The seat button sits five steps below the draggable panel (button, seat, seats, row,
            // grid), as SeatButton climbs to it.
            static Transform ListedShipPrefab()
            {
                GameObject row = Prefab("Listed Ship", typeof(ListedShip));
                ListedShip listed = row.GetComponent<ListedShip>();
                Widget<UISlicedSprite>(row.transform, "Background", new Color(0f, 0f, 0f, 0.5f));
                listed.nameLabel = Label(row.transform, "Label - Name");
                listed.locLabel = Label(row.transform, "Label - Location", "Shipyard");
                listed.abilityLabel = Label(row.transform, "Label - Ability");
                SeatGrid seats = Add<SeatGrid>("Seats", row.transform);
                listed.seatGrid = seats;
                // The seats are laid out by a UIGrid at 120 units per cell.
                UIGrid grid = seats.gameObject.AddComponent<UIGrid>();
                grid.cellWidth = 120f;
                seats.seats = new ListedSeat[Seats];
                for (int i = 0; i < Seats; i++)
                {
                    ListedSeat seat = Add<ListedSeat>("Seat " + (i + 1), seats.transform);
                    // The seat button is created with null text, so it has no "Label" child. It
                    // gets "Label - Player" and "Label - Action" instead.
                    GameObject button = Button(seat.transform, "Button", null, typeof(SeatButton));
                    Label(button.transform, "Label - Player");
                    Label(button.transform, "Label - Action", "Take Seat");
                    seat.seatButton = button.GetComponent<UIButton>();
                    // seatNum counts from 0, while the seat names count from 1: "Seat 1" has
                    // seatNum 0.
                    seat.seatNum = i;
                    seats.seats[i] = seat;
                }
                // A prefab sits under neither UI root, so it sets its own layer here. Otherwise
                // the UI camera would not see its copies.
                SetLayer(row.transform);
                return row.transform;
            }

            // A player's row in the players list, with mute, kick and ban buttons two steps below
            // the grid's draggable panel, as PlayerActionButton climbs to it.
            static Transform PlayerRowPrefab()
            {
                GameObject row = Prefab("Player Row", typeof(PlayerListPlayer));
                PlayerListPlayer player = row.GetComponent<PlayerListPlayer>();
                player.playerName = Label(row.transform, "Label - Name");
                // Mute and Kick each carry their own action script next to PlayerActionButton. Ban
                // carries only PlayerActionButton.
                GameObject mute = Button(row.transform, "Button - Mute", "Mute", typeof(PlayerActionButton), typeof(MutePlayer));
                GameObject kick = Button(row.transform, "Button - Kick", "Kick", typeof(PlayerActionButton), typeof(KickPlayer));
                GameObject ban = Button(row.transform, "Button - Ban", "Ban", typeof(PlayerActionButton));
                MutePlayer mutePlayer = mute.GetComponent<MutePlayer>();
                mutePlayer.listPlayer = player;
                mutePlayer.buttonLabel = mute.transform.Find("Label").GetComponent<UILabel>();
                kick.GetComponent<KickPlayer>().listPlayer = player;
                // Only the server may kick; the list turns its kick buttons on there. There is no
                // ban.
                kick.GetComponent<BoxCollider>().enabled = false;
                ban.GetComponent<BoxCollider>().enabled = false;
                player.muteButton = mute.GetComponent<UIButton>();
                player.kickButton = kick.GetComponent<UIButton>();
                player.banButton = ban.GetComponent<UIButton>();
                foreach (GameObject b in new[] { mute, kick, ban })
                {
                    // Left and right form a wrapping cycle: mute's left is ban and its right is
                    // kick, kick sits between mute and ban, and ban's right wraps round to mute.
                    b.GetComponent<UIButtonKeys>().selectOnLeft = (b == mute ? ban : b == kick ? mute : kick).GetComponent<UIButtonKeys>();
                    b.GetComponent<UIButtonKeys>().selectOnRight = (b == mute ? kick : b == kick ? ban : mute).GetComponent<UIButtonKeys>();
                }
                SetLayer(row.transform);
                return row.transform;
            }

            // A player's voice, which each peer instantiates over the network for its own player.
            static Transform VoicePrefab()
            {
                // The voice prefab carries a NetworkView, the USpeaker, the sender and
                // SetVOIPNetwork.
                GameObject go = Prefab("uSpeakSender", typeof(NetworkView), typeof(USpeaker), typeof(BOTCNetworkUSpeakSender), typeof(SetVOIPNetwork));
                // The prefab carries the tag "uSpeakSender".
                go.tag = "uSpeakSender";
                // SetVOIPNetwork is pointed at the sender on the same object.
                go.GetComponent<SetVOIPNetwork>().sender = go.GetComponent<BOTCNetworkUSpeakSender>();
                return go.transform;
            }

            // A locked or revealed ship's marker: name, distance, crew, shields and hull. Markers
            // are wiped from the target panel by tag at the end of a round.
            static GameObject TargetDataPrefab()
            {
                GameObject go = Prefab("Target Data", typeof(TargetData));
                go.tag = "TempHUD";
                TargetData data = go.GetComponent<TargetData>();
                Transform t = go.transform;
                Widget<UISprite>(t, "Bracket", Color.white);
                data.shipname = Label(t, "Label - Name");
                data.distance = Label(t, "Label - Distance", "0 m");
                data.players = Label(t, "Label - Players");
                // The shields bar goes through Bar, with a filled sprite kept in step. The hull
                // slider is built by hand from two sliced sprites, and its value starts at 1.
                data.shields = Bar(t, "Progress Bar - Shields", 1f, new Color(0.3f, 0.6f, 1f));
                data.hull = At<UISlider>(t, "Progress Bar - Hull");
                data.hullBack = Widget<UISlicedSprite>(data.hull.transform, "Background", new Color(0f, 0f, 0f, 0.5f));
                data.hullFore = Widget<UISlicedSprite>(data.hull.transform, "Foreground", new Color(0.2f, 1f, 0.2f));
                data.hull.sliderValue = 1f;
                SetLayer(t);
                return go;
            }

            static GameObject WeakpointPrefab()
            {
                GameObject go = Prefab("Weak Point Marker", typeof(WeakpointData));
                go.tag = "TempHUD";
                Widget<UISprite>(go.transform, "Sprite", new Color(1f, 0.5f, 0f));
                // The multiplier label starts at "x1".
                go.GetComponent<WeakpointData>().multi = Label(go.transform, "Label", "x1");
                SetLayer(go.transform);
                return go;
            }

            // A sector's name, floating over it on the target panel.
            static GameObject SectorLabelPrefab()
            {
                GameObject go = Prefab("Sector Label");
                go.tag = "TempHUD";
                // The sector label prefab has no script of its own: just a sprite and an empty
                // label, tagged like the other markers.
                Widget<UISprite>(go.transform, "Sprite", Color.white);
                Label(go.transform, "Label");
                SetLayer(go.transform);
                return go;
            }
        }
    }
}
