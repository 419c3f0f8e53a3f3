// The Assault level: the managers the scripts find by name, their inspector values, and the prefabs
// that GameRules generates a round from (bases, sectors, structures, resources, asteroids, clouds,
// light). The HUD and menus are in AssaultUI.cs, the ships and their weapons in Ships.cs.
using System;
using UnityEngine;
using static GameHost.Scene;

namespace GameHost
{
    /// <summary>
    /// Holds the references that the builders share: BuildAssault creates one instance, Managers
    /// fills these fields, and each later step reads them, so every field stays null until Managers
    /// has run.
    /// </summary>
    public class AssaultScene
    {
        public GameRules rules;
        public PlayerManager pManager;
        public TeamUI teamUI;
        public BotMaster botMaster;
        public Notifications notes;
        public ScoreUpdater scoreBoard;
        public MusicEngine music;
        public CurrentData currentData;
        public ParticleStore particles;
        public AudioStore audioStore;
        public TargetInfo targetInfo;
        public WeaponSelector weapons;
        public ShipCache shipCache;
        public TextureStore textures;
        public EscapeMenu escapeMenu;
        public Camera mainCam;
    }

    public static partial class Levels
    {
        /// <summary>
        /// The order of these calls matters. Managers must come first, because RoundPrefabs is
        /// handed s.rules and Effects reads s.particles and s.audioStore. Any step run before
        /// Managers would find those fields still null.
        /// </summary>
        static AssaultScene BuildAssault()
        {
            AssaultScene s = new AssaultScene();
            Managers(s);
            RoundPrefabs(s.rules);
            Effects(s);
            BuildShips(s);
            BuildAssaultUI(s); // after the ships: the shop lists TeamUI's abilities
            return s;
        }

        /// <summary>
        /// The body of this partial method is in AssaultUI.cs, where it hands the whole HUD and
        /// menu build to AssaultHud.Build.
        /// </summary>
        static partial void BuildAssaultUI(AssaultScene s);
        static partial void BuildShips(AssaultScene s);

        /// <summary>
        /// Creates the main camera and one named object per manager, then links the managers
        /// through their inspector fields. GameRules, PlayerManager, TeamUI, BotMaster,
        /// Notifications, ParticleStore, AudioStore and TargetInfo each get a NetworkView on their
        /// object. MusicEngine gets an AudioSource instead.
        /// </summary>
        static void Managers(AssaultScene s)
        {
            GameObject cam = Obj("MainCam", null, typeof(Camera), typeof(AudioListener), typeof(SpectatorCamera));
            // Unity's Camera.main looks for the first enabled camera tagged MainCamera, so any
            // script that uses Camera.main gets this camera.
            cam.tag = "MainCamera";
            s.mainCam = cam.GetComponent<Camera>();
            s.rules = Obj("GameRules", null, typeof(NetworkView)).AddComponent<GameRules>();
            s.pManager = Obj("PlayerManager", null, typeof(NetworkView)).AddComponent<PlayerManager>();
            s.teamUI = Obj("TeamUI", null, typeof(NetworkView)).AddComponent<TeamUI>();
            s.botMaster = Obj("BotMaster", null, typeof(NetworkView)).AddComponent<BotMaster>();
            s.notes = Obj("Notifications", null, typeof(NetworkView)).AddComponent<Notifications>();
            s.music = Obj("MusicEngine", null, typeof(AudioSource)).AddComponent<MusicEngine>();
            s.currentData = Add<CurrentData>("CurrentData");
            s.particles = Obj("ParticleStore", null, typeof(NetworkView)).AddComponent<ParticleStore>();
            s.audioStore = Obj("AudioStore", null, typeof(NetworkView)).AddComponent<AudioStore>();
            s.targetInfo = Obj("TargetInfo", null, typeof(NetworkView)).AddComponent<TargetInfo>();
            s.weapons = Add<WeaponSelector>("WeaponSelector");
            s.shipCache = Add<ShipCache>("ShipCache");
            s.textures = Add<TextureStore>("TextureStore");
            s.escapeMenu = Add<EscapeMenu>("EscapeMenu");

            GameRules r = s.rules;
            r.notes = s.notes;
            r.pManager = s.pManager;
            r.botMaster = s.botMaster;
            r.shipCache = s.shipCache;
            // GameRules receives a list of twelve names. Nothing here fixes how many of them a
            // round uses.
            r.sectorNames = new[] { "Alpha", "Beta", "Gamma", "Delta", "Epsilon", "Zeta", "Eta", "Theta", "Iota", "Kappa", "Lambda", "Mu" };

            PlayerManager p = s.pManager;
            p.mainCam = s.mainCam;
            p.teamUI = s.teamUI;
            p.notes = s.notes;
            p.targetInfo = s.targetInfo;
            p.currentData = s.currentData;
            p.botMaster = s.botMaster;
            // The weak-point hit sound gets its own AudioSource on PlayerManager's object, so
            // playing it never cuts off another clip.
            p.weakpointHit = p.gameObject.AddComponent<AudioSource>();
            p.weakpointHit.clip = Clip("weak point hit", 0.3f);
            // The four box styles differ only in text colour: blue for the local player, green for
            // crewmates, white for everyone else and red for enemies. The UI builder later copies
            // the blue and red colours onto the two scoreboard grids, so these must be set before
            // it runs.
            p.localPlayerBox = Box(new Color(0.3f, 0.6f, 1f));
            p.crewMateBox = Box(new Color(0.4f, 1f, 0.4f));
            p.regBox = Box(Color.white);
            p.enemyBox = Box(new Color(1f, 0.3f, 0.3f));

            TeamUI t = s.teamUI;
            t.pManager = p;
            t.rules = r;
            t.gameRules = r;
            t.notes = s.notes;
            t.mainCam = s.mainCam;

            BotMaster b = s.botMaster;
            b.pManager = p;
            b.rules = r;
            b.teamUI = t;

            // The music engine plays through the AudioSource that was created together with its
            // object. Each of its four lists holds a single clip.
            s.music.currentMusic = s.music.GetComponent<AudioSource>();
            s.music.battleMusic = new[] { Clip("battle", 120f) };
            s.music.startingMusic = new[] { Clip("starting", 60f) };
            s.music.victoryMusic = new[] { Clip("victory", 20f) };
            s.music.defeatMusic = new[] { Clip("defeat", 20f) };

            // The spectator camera, TargetInfo, PlayerManager and TeamUI all point at the same
            // TargetInfo and CurrentData instances. State written by one of them is therefore seen
            // by all the others.
            cam.GetComponent<SpectatorCamera>().targetInfo = s.targetInfo;
            s.targetInfo.currentData = s.currentData;
            s.targetInfo.teamUI = t;
            s.targetInfo.pManager = p;
            // Each sound gets its own source, so the lock sound and the failed-lock sound never
            // have to swap clips on one source.
            s.targetInfo.targetAudio = s.targetInfo.gameObject.AddComponent<AudioSource>();
            s.targetInfo.targetFailAudio = s.targetInfo.gameObject.AddComponent<AudioSource>();
            s.targetInfo.targetAudio.clip = Clip("target");
            s.targetInfo.targetFailAudio.clip = Clip("target fail");

            // These are bare materials with only a name. They have no shader settings and no
            // textures.
            s.textures.neutralMat = new Material { name = "neutral" };
            s.textures.team1Mat = new Material { name = "team1" };
            s.textures.team2Mat = new Material { name = "team2" };
            s.textures.team1FleetMat = new Material { name = "team1Fleet" };
            s.textures.team2FleetMat = new Material { name = "team2Fleet" };

            // EscapeMenu needs PlayerManager and TeamUI here. Its panel and first selected button
            // are only set later, by the UI builder.
            s.escapeMenu.pManager = p;
            s.escapeMenu.teamUI = t;
        }

        /// <summary>
        /// Starts from the style named "box" and changes only the normal-state text colour. All
        /// other states and settings stay as they are in that style.
        /// </summary>
        static GUIStyle Box(Color text)
        {
            GUIStyle style = new GUIStyle("box");
            style.normal.textColor = text;
            return style;
        }

        // A sector's capture zone: the trigger sphere tagged "Sector" that its SectorControl sits on.
        static SectorControl SectorTrigger(Transform parent, float radius, bool capturable)
        {
            // The trigger is a child of parent and is named "SectorTrigger". The UI builder later
            // finds it by that name on the sector and base prefabs to give it a label, so renaming
            // it would leave both capture zones without one.
            GameObject trigger = Obj("SectorTrigger", parent, typeof(NetworkView), typeof(SphereCollider));
            trigger.tag = "Sector";
            // This is layer 8, the same layer that the repair structure's trigger zone uses.
            trigger.layer = 8;
            SphereCollider sphere = trigger.GetComponent<SphereCollider>();
            // The radius is in the trigger's local units: 2000 for a sector and 2500 around a
            // base.
            sphere.radius = radius;
            sphere.isTrigger = true;
            SectorControl control = trigger.AddComponent<SectorControl>();
            control.capturable = capturable;
            // The halo light is a child of the trigger object, so it follows the capture zone
            // wherever the zone goes.
            control.haloLight = Obj("Halo", trigger.transform, typeof(Light)).GetComponent<Light>();
            return control;
        }

        /// <summary>
        /// Every resource and asteroid prefab comes from this method, and they differ only in name,
        /// scale and tag. All current callers keep the default tag "Environment".
        /// </summary>
        static Transform Rock(string name, float scale, string tag = "Environment")
        {
            GameObject rock = Prefab(name, typeof(NetworkView), typeof(SphereCollider));
            rock.tag = tag;
            // The scale is uniform on all three axes, so the rock stays spherical and its sphere
            // collider scales with it.
            rock.transform.localScale = Vector3.one * scale;
            // The collider's radius of 0.3 is in local units, so it grows with the scale. An
            // asteroid at scale 90 gets a world radius of 27, and a crystal at scale 300 gets 90.
            rock.GetComponent<SphereCollider>().radius = 0.3f;
            return rock.transform;
        }

        /// <summary>
        /// Fills GameRules' prefab fields without placing anything in the level. Where a field is
        /// an array, its entries are variants of one thing. For example, asteroidPrefabs holds
        /// three sizes, at scales 90, 150 and 240.
        /// </summary>
        static void RoundPrefabs(GameRules r)
        {
            // The sector: its objects and collector paths on the root, the capture zone below.
            GameObject sector = Prefab("Sector", typeof(NetworkView), typeof(SectorObjects), typeof(SectorWayPoints));
            // A plain sector's zone has a radius of 2000 and can be captured. A base's zone is
            // 2500 and cannot be captured.
            SectorTrigger(sector.transform, 2000f, true);
            r.sectorPrefab = sector.transform;

            // There are two kinds of ordinary resource, both at scale 300, and two gravity
            // resources, at scale 300 and 400.
            r.resourceItems = new[] { Rock("Resource Crystal", 300f), Rock("Resource Ore", 300f) };
            r.gravResourceItems = new[] { Rock("Grav Resource", 300f), Rock("Grav Resource Large", 400f) };
            r.asteroidPrefabs = new[] { Rock("Asteroid Small", 90f), Rock("Asteroid Medium", 150f), Rock("Asteroid Large", 240f) };
            r.rareAsteroidPrefabs = new[] { Rock("Asteroid Rare", 300f) };

            GameObject cloud = Prefab("Dust Cloud", typeof(NetworkView), typeof(ParticleSystem));
            cloud.tag = "Environment";
            // The field holds the ParticleSystem component itself, not a Transform as the rock
            // arrays do.
            r.dustCloud = cloud.GetComponent<ParticleSystem>();

            GameObject light = Prefab("Main Light", typeof(NetworkView), typeof(Light));
            // The light prefab is stored as a Transform. No Light settings are changed here.
            r.mainLight = light.transform;

            r.sensorPrefab = Structure("Sensor Structure", typeof(SensorStructure));
            r.repairPrefab = Structure("Repair Structure", typeof(RepairStructure));
            r.hyperPrefab = Structure("Hyper Structure", typeof(HyperStructure));
            // The base is built last and receives r, because its structure slots are placed from
            // r.structureRadius.
            r.basePrefab = Base(r);
        }

        // A ship that does not fly (a structure or a turret): its pilot controls hold it in its sector.
        static GameObject Station(string name, float radius, float hitpoints, ShipType type, ShipClass shipClass)
        {
            // Structures, the base and the turret share this setup. A kinematic Rigidbody without
            // gravity is moved only by code, never by forces or collisions, while the sphere
            // collider still gives the station a size that can be hit.
            GameObject go = Prefab(name, typeof(NetworkView), typeof(Rigidbody), typeof(SphereCollider), typeof(ShipInfo), typeof(PlayerControls), typeof(PilotControls));
            go.tag = "Ship";
            go.GetComponent<Rigidbody>().isKinematic = true;
            go.GetComponent<Rigidbody>().useGravity = false;
            go.GetComponent<SphereCollider>().radius = radius;
            ShipInfo info = go.GetComponent<ShipInfo>();
            // shipName starts out as the prefab name. Base overwrites it afterwards.
            info.shipName = name;
            info.maxHitpoints = hitpoints;
            info.shipType = type;
            info.shipClass = shipClass;
            PilotControls pilot = go.GetComponent<PilotControls>();
            pilot.controls = go.GetComponent<PlayerControls>();
            // PilotControls receives a one-element array holding a new AudioSource on the same
            // object.
            pilot.hyperAudio = new[] { go.AddComponent<AudioSource>() };
            go.AddComponent<ShipHull>().info = info;   // rounds hit it here: it has no ShipCollision
            return go;
        }

        // A structure beside a base, with its own function.
        static Transform Structure(string name, Type function)
        {
            // Every structure is a TURRET-type ship of class CAPITAL, with radius 60 and 3000
            // hitpoints. Only the function component added below differs between them.
            GameObject go = Station(name, 60f, 3000f, ShipType.TURRET, ShipClass.CAPITAL);
            ShipInfo info = go.GetComponent<ShipInfo>();
            PilotControls pilot = go.GetComponent<PilotControls>();
            // The function is added by its Type and then matched against three known types. A type
            // that matches none of them is still added, but none of its fields are wired.
            Component f = go.AddComponent(function);
            if (f is RepairStructure repair)
            {
                repair.info = info;
                repair.effectOrigin = go.transform;
                // The beam is a separate prefab. The structure only keeps its transform in
                // effectPrefab. The beam's object gets a NetworkView and a LightningBolt, and that
                // bolt is handed to the RepairEffect.
                RepairEffect beam = Prefab<RepairEffect>("Repair Beam");
                beam.gameObject.AddComponent<NetworkView>();
                beam.bolt = beam.gameObject.AddComponent<LightningBolt>();
                repair.effectPrefab = beam.transform;
                // The repair zone is a child trigger sphere on layer 8, the same layer as the
                // sector triggers.
                SphereCollider zone = Obj("RepairZone", go.transform, typeof(SphereCollider)).GetComponent<SphereCollider>();
                zone.isTrigger = true;
                zone.gameObject.layer = 8;
                // The radius is copied once, from triggerRadius as it stands at build time.
                // Changing triggerRadius afterwards does not resize the collider.
                zone.radius = repair.triggerRadius;
            }
            else if (f is HyperStructure hyper)
            {
                hyper.info = info;
                hyper.pilotControls = pilot;
                hyper.inhib = go.AddComponent<HyperInhibitor>();
                // Both structure types that carry abilities mark them botControlled: the inhibitor
                // here, and the jammer and overcharge on the sensor structure.
                hyper.inhib.botControlled = true;
            }
            else if (f is SensorStructure sensor)
            {
                sensor.info = info;
                sensor.pilotControls = pilot;
                sensor.jammer = go.AddComponent<SensorJammer>();
                sensor.jammer.botControlled = true;
                sensor.overcharge = go.AddComponent<OverchargeSensors>();
                sensor.overcharge.botControlled = true;
            }
            return go.transform;
        }

        // The flagship and base of a team: its structures' places, its capture zone, its turrets,
        // the collector bay and the hyperspace points ships launch from.
        static Transform Base(GameRules r)
        {
            // The base is a MOTHER ship with radius 400 and 50000 hitpoints. Its ShipInfo name is
            // replaced by "Flagship", while the object itself stays named "Base".
            GameObject go = Station("Base", 400f, 50000f, ShipType.MOTHER, ShipClass.MOTHER);
            go.AddComponent<ShipQueue>();
            go.AddComponent<CollectorGenerator>();
            go.AddComponent<Repairbots>();   // what its repair structure heals it through
            go.GetComponent<ShipInfo>().shipName = "Flagship";
            Transform t = go.transform;

            Transform structures = Obj("Structures", t).transform;
            // Three empty slots are spaced evenly on a circle in the base's local XY plane. If
            // structureRadius were 500, slot 2 (i = 1, 120 degrees) would sit at about (−250, 433,
            // 0).
            for (int i = 0; i < 3; i++)
            {
                float angle = i * 120f * Mathf.Deg2Rad;
                Obj("Structure " + (i + 1), structures).transform.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * r.structureRadius;
            }
            // The base's own capture zone is larger than a sector's and passes capturable as
            // false.
            SectorTrigger(t, 2500f, false);

            // One turret prefab is built per base and shared by both spawners.
            Transform turret = Turret();
            for (int i = 0; i < 2; i++)
            {
                TurretSpawner spawner = Add<TurretSpawner>("Turret Spawner " + (i + 1), t);
                // Spawner 1 is placed at x = 450 and spawner 2 at x = −450, on either side of the
                // base at its height.
                spawner.transform.localPosition = new Vector3(i == 0 ? 450f : -450f, 0f, 0f);
                spawner.turretPrefab = turret;
            }

            Transform bay = Obj("CollectorBay", t).transform;
            // The bay sits 300 below the base. The collector points below are offsets from the
            // bay, so CollectorStart ends up at (0, −300, −600) relative to the base.
            bay.localPosition = new Vector3(0f, -300f, 0f);
            Obj("CollectorStart", bay).transform.localPosition = new Vector3(0f, 0f, -600f);
            Obj("CollectorReturn", bay).transform.localPosition = new Vector3(0f, -200f, -700f);
            Obj("CollectorFinal", bay).transform.localPosition = new Vector3(0f, 0f, -100f);
            CollectorGenerator collectors = go.GetComponent<CollectorGenerator>();
            collectors.collectorSpawn = Obj("CollectorSpawn", bay).transform;
            collectors.collectorSpawn.localPosition = new Vector3(0f, 0f, -500f);
            // LookRotation(Vector3.back) turns the spawn point's forward axis to face the bay's
            // −Z, the same side on which the other collector points lie.
            collectors.collectorSpawn.localRotation = Quaternion.LookRotation(Vector3.back);

            // Launch points point away from the base, so their lanes are clear of it.
            for (int i = 0; i < 4; i++)
            {
                Transform spawn = Add<HyperSpawn>("HyperSpawn " + (i + 1), t).transform;
                // i = 0 gives up. Each following point is a further quarter turn about the forward
                // axis, so the four points are 90 degrees apart around the base.
                Vector3 dir = Quaternion.AngleAxis(i * 90f, Vector3.forward) * Vector3.up;
                // Each point lies 600 units from the base's forward axis and 400 behind it. For i
                // = 0 that is the local position (0, 600, −400).
                spawn.localPosition = dir * 600f + Vector3.back * 400f;
                spawn.localRotation = Quaternion.LookRotation(Vector3.back);
            }
            return t;
        }

        // Its gun, the BotGunner that fires it and the FlagshipTurret ranking its targets are put on
        // with the ships' seats (Ships.cs, TurretGun).
        static Transform Turret()
        {
            // The turret is a TURRET-type ship of class CORVETTE, with radius 20 and 1500
            // hitpoints.
            return Station("Turret", 20f, 1500f, ShipType.TURRET, ShipClass.CORVETTE).transform;
        }

        // The explosions, effects and sound effects that ParticleStore and AudioStore hand out.
        static void Effects(AssaultScene s)
        {
            // The three local helpers return different things: Smoke gives a Transform, Boom a
            // Detonator and Particles a ParticleSystem. Each matches the type of the ParticleStore
            // fields it fills.
            ParticleStore p = s.particles;
            Transform Smoke(string name) => Prefab(name, typeof(ParticleSystem)).transform;
            Detonator Boom(string name) => Prefab<Detonator>(name);
            ParticleSystem Particles(string name) => Prefab<ParticleSystem>(name);
            p.fighterSmoke = Smoke("Fighter Smoke");
            p.corvSmoke = Smoke("Corvette Smoke");
            p.frigSmoke = Smoke("Frigate Smoke");
            p.capSmoke = Smoke("Capital Smoke");
            p.motherSmoke = Smoke("Mothership Smoke");
            p.fighterExplosion = Boom("Fighter Explosion");
            p.fighterSubExplosion = Boom("Fighter Sub Explosion");
            p.corvetteExplosion = Boom("Corvette Explosion");
            p.corvetteSubExplosion = Boom("Corvette Sub Explosion");
            p.frigateExplosion = Boom("Frigate Explosion");
            p.frigateSubExplosion = Boom("Frigate Sub Explosion");
            p.capitalExplosion = Boom("Capital Explosion");
            p.capitalSubExplosion = Boom("Capital Sub Explosion");
            p.mothershipExplosion = Boom("Mothership Explosion");
            p.mothershipSubExplosion = Boom("Mothership Sub Explosion");
            p.bulletExplosion = Boom("Bullet Explosion");
            p.lightMissileExplosion = Boom("Light Missile Explosion");
            p.heavyMissileExplosion = Boom("Heavy Missile Explosion");
            p.mediumBulletHit = Boom("Medium Bullet Hit");
            p.heavyBulletHit = Boom("Heavy Bullet Hit");
            p.superBulletHit = Boom("Super Bullet Hit");
            p.trackingMineHit = Boom("Tracking Mine Hit");
            p.proxyMineHit = Boom("Proxy Mine Hit");
            // The flare effect is the only effect here with a NetworkView and a Rigidbody.
            p.flareEffect = Prefab("Flare Effect", typeof(NetworkView), typeof(ParticleSystem), typeof(Rigidbody)).transform;
            // Gravity is switched off, so the flare's body is not pulled downwards.
            p.flareEffect.rigidbody.useGravity = false;
            p.hyperInhibitor = Particles("Hyper Inhibitor Effect");
            p.sensorJammer = Particles("Sensor Jammer Effect");
            p.sensorOvercharge = Particles("Sensor Overcharge Effect");
            p.weaponReloader = Particles("Weapon Reloader Effect");
            p.disruptorEffectFighter = Particles("Disruptor Effect Fighter");
            p.disruptorEffectCorvette = Particles("Disruptor Effect Corvette");
            p.disruptorEffectFrigate = Particles("Disruptor Effect Frigate");
            p.disruptorEffectCapital = Particles("Disruptor Effect Capital");

            AudioStore a = s.audioStore;
            // Each ability sound is a plain clip. The weapon clips below also pass a second number
            // to Clip.
            a.flareClip = Clip("flare");
            a.cloakClip = Clip("cloak");
            a.decloakClip = Clip("decloak");
            a.inhibitorClip = Clip("inhibitor");
            a.overchargeClip = Clip("overcharge");
            a.repairClip = Clip("repair");
            a.jammerClip = Clip("jammer");
            a.reloaderClip = Clip("reloader");
            a.bulletLight = Clip("bullet light", 0.3f);
            a.bulletMedium = Clip("bullet medium", 0.4f);
            a.bulletHeavy = Clip("bullet heavy", 0.5f);
            a.bulletSuper = Clip("bullet super", 0.6f);
            a.rocketLight = Clip("rocket light", 0.8f);
            a.rocketHeavy = Clip("rocket heavy", 1f);
            a.missileFighter = Clip("missile", 1f);
            a.missileTV = Clip("tv missile", 1f);
            a.mineTrack = Clip("tracking mine", 0.5f);
            a.mineProxy = Clip("proxy mine", 0.5f);
            // This is a prefab object holding just an AudioSource, stored as effectPrefab.
            a.effectPrefab = Prefab("Sound Effect", typeof(AudioSource)).transform;
        }
    }
}
