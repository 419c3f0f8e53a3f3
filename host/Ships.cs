// The Assault level's ships and what goes with them, as blank placeholders carrying the game's
// components: the eleven ships TeamUI.LookupShipPrefab hands out, with their seats, cameras, weapons,
// shields, weak points and flight values; the collector CollectorGenerator launches; the gun of the
// bases' turrets; the projectiles per team that WeaponSelector gives out; the missiles, mines, pulses
// and kinetic rounds the weapons fire; the trails, the death camera and the abilities TeamUI names.
//
// Layers, as the scripts' masks and GameRules' collision matrix use them: ships, hulls, shields and
// mines on 0; missiles and the trigger volumes that rays should pass (shield and mine triggers, like
// the sector zones) on 8; bullets and rockets on 11.
//
// Flight values: the physics stand-in turns a body by torque / mass, so turn rates are given for
// that; the class flags of PilotControls (which would put in values tuned for the engine's inertia)
// stay off.
using System;
using UnityEngine;
using static GameHost.Scene;

namespace GameHost
{
    public static partial class Levels
    {
        /// <summary>
        /// Ships and weapons come first, then the backdrop: "SpaceCamera" alone carries the
        /// "SpaceScene_Camera" tag, and "SpaceCamera2" beside it is the untagged sibling.
        /// </summary>
        static partial void BuildShips(AssaultScene s)
        {
            ShipYard.Build(s);
            // The space backdrop's cameras: MateCam hands the inset camera to the tagged one's sibling.
            GameObject space = Obj("SpaceScene");
            Obj("SpaceCamera", space.transform, typeof(Camera), typeof(SU_SpaceSceneCamera)).tag = "SpaceScene_Camera";
            Obj("SpaceCamera2", space.transform, typeof(Camera), typeof(SU_SpaceSceneCamera));
        }

        // The builders of the ships and their parts, apart from the other levels' helpers.
        static class ShipYard
        {
            const int RayPassLayer = 8;
            /// <summary>
            /// Layer 2 is Unity's built-in Ignore Raycast layer, which raycasts with the default
            /// mask skip; only the mines' reach spheres use it.
            /// </summary>
            const int IgnoreRaycastLayer = 2;
            /// <summary>
            /// Every ProjectileLauncher round and rocket, and the ray-moved kinetic and pulse
            /// rounds, go on this layer.
            /// </summary>
            const int BulletLayer = 11;

            // The shared pieces the ships' weapons fire or leave behind.
            class Armory
            {
                /// <summary>
                /// Filled once in Build before any ship is made and shared by reference: every
                /// station reaches it through ship.armory, so each ship fires the same missile,
                /// mine and round prefabs.
                /// </summary>
                public Transform fighterMissile, heavyMissile, tvMissile, trackingMine, proxyMine, kineticBullet, pulse;
                public Transform rocketTrail, missileTrail, tvTrail, deathCam;
                /// <summary>
                /// One 64 by 64 texture serves as every weapon's crosshair and lock image.
                /// </summary>
                public Texture crosshair;
            }

            // A place a player sits: the ship's root for the pilot, "SeatN" for a gunner.
            class Station
            {
                /// <summary>
                /// go and t are the same object: the hull root for the pilot, the "SeatN" child for
                /// a gunner.
                /// </summary>
                public GameObject go;
                public Transform t;
                public PlayerControls controls;
                public PlayerController controller;
                /// <summary>
                /// Set only for gunner seats, by Gunner; on a pilot station it stays null, and
                /// launchers there get null gunnerControls.
                /// </summary>
                public GunnerControls gunner;
                public Camera cam;
                /// <summary>
                /// The hull the station belongs to; a Ship points at itself, so "st == st.ship"
                /// tells a pilot station from a gunner seat, as OuterMuzzle tests.
                /// </summary>
                public Ship ship;
            }

            /// <summary>
            /// Adds what only the hull has; radius scales every placement on it: seats, cameras,
            /// engine, muzzles, weak points, shield and trails.
            /// </summary>
            class Ship : Station
            {
                public ShipInfo info;
                public PilotControls pilot;
                public float radius;
                public Armory armory;
            }

            /// <summary>
            /// Copied by Hull into the Rigidbody (mass, drag, angularDrag) and into PilotControls
            /// (the rest).
            /// </summary>
            struct Flight
            {
                public float mass, drag, angularDrag, thrust, yaw, pitch, roll, ascend, maxSpeed;
            }

            /// <summary>
            /// Order matters: every armory field and the team projectiles must exist before the
            /// first ship, because the weapon builders read them from the armory; the collector and
            /// turret come last and reach into the base prefab, which must already carry a
            /// CollectorGenerator and a "Turret Spawner 1" child with a TurretSpawner.
            /// </summary>
            public static void Build(AssaultScene s)
            {
                Armory a = new Armory();
                a.crosshair = new Texture { name = "crosshair", width = 64, height = 64 };
                // Each team gets its own set of projectile prefabs in WeaponSelector.
                ProjectilePrefabs(s.weapons);
                a.rocketTrail = Trail("Rocket Trail");
                a.missileTrail = Trail("Missile Trail");
                a.tvTrail = Trail("TV Missile Trail");
                // Arguments are damage, then speed; the heavy missile's 350 is above 200, so
                // GuidedMissile gives it the heavy explosion, and the fighter missile's 150 gets
                // the light one.
                a.fighterMissile = GuidedMissile("Guided Missile", 150, 150);
                a.heavyMissile = GuidedMissile("Heavy Guided Missile", 350, 120);
                a.tvMissile = TVGuidedMissile();
                a.trackingMine = Mine("Tracking Mine", true);
                a.proxyMine = Mine("Proxy Mine", false);
                // Damage 20, shield damage 5 and lifetime 2 for the kinetic round; the pulse below
                // has 300, 100 and 4, with a PulseControl whose lifetime matches.
                a.kineticBullet = RaycastRound("Kinetic Round", 20, 5, 2, ExplosionType.BULLET);
                a.pulse = RaycastRound("Pulse", 300, 100, 4, ExplosionType.BULLET_SUPER);
                a.pulse.gameObject.AddComponent<PulseControl>().lifeTime = 4;
                a.deathCam = DeathCam();

                TeamUI t = s.teamUI;
                t.team1Trail = Trail("Team 1 Trail");
                t.team2Trail = Trail("Team 2 Trail");
                // Bots draw 0, 1, 2, 5, 6, 7 for fighters and corvettes and 3, 4, 2, 5, 6, 7 for bigger
                // ships (BotMaster.SpawnShip); ShipInfo.InitShip adds the named component.
                t.abilities = new[] { "Cloaking", "Flares", "Repairbots", "HyperInhibitor", "SensorJammer", "HyperCapacitor", "HyperDisruptor", "WeaponReloader", "OverchargeSensors" };
                // Same order as abilities: abilitynames[i] is the shown name of abilities[i].
                t.abilitynames = new[] { "Cloaking", "Flares", "Repairbots", "Hyperspace Inhibitor", "Sensor Jammer", "Hyperspace Capacitor", "Hyperspace Disruptor", "Weapon Reloader", "Overcharge Sensors" };

                // Each of the eleven TeamUI slots gets its own prefab root.
                t.interceptor = Interceptor(a);
                t.bomber = Bomber(a);
                t.lightCorv = LightCorvette(a);
                t.heavyCorv = HeavyCorvette(a);
                t.mineCorv = MineCorvette(a);
                t.missileFrig = MissileFrigate(a);
                t.flakFrig = FlakFrigate(a);
                t.beamFrig = BeamFrigate(a);
                t.destroyer = Destroyer(a);
                t.cruiser = Cruiser(a);
                t.carrier = Carrier(a);

                // The base prefab's collector generator launches this prefab.
                s.rules.basePrefab.GetComponent<CollectorGenerator>().collectorPrefab = Collector();
                // Only the turret prefab of "Turret Spawner 1" is armed here.
                TurretGun(a, s.rules.basePrefab.Find("Turret Spawner 1").GetComponent<TurretSpawner>().turretPrefab);
            }

            // ---- flight values per class ----
            // Turn rates are torque / mass in the stand-in, about a ship's every axis alike. Bots
            // yaw, pitch and roll at full input at once (roll against yaw); a roll as strong as the
            // turn would swing the nose round a cone and never onto the target, so roll is weak.
            // PilotControls multiplies pitch by up to 3 near cruising speed, so pitch is set at
            // two fifths of yaw. Fighters and corvettes double their input: a fighter turns at up
            // to 8 rad/s/s and about 2.7 rad/s, a frigate at 1.5 and 0.5, a capital at 1 and 0.33.

            static readonly Flight FighterFlight = new Flight { mass = 50, drag = 0.5f, angularDrag = 3f, thrust = 9000, yaw = 200, pitch = 80, roll = 25, ascend = 0, maxSpeed = 110 };
            /// <summary>
            /// Worked through the comment above: yaw 280 over mass 80 is 3.5 rad/s/s, 7 with
            /// doubled input, against the fighter's 200 / 50 = 4 and 8; thrust over mass drops from
            /// 180 to 150, and neither fighter has ascend thrust.
            /// </summary>
            static readonly Flight BomberFlight = new Flight { mass = 80, drag = 0.5f, angularDrag = 3f, thrust = 12000, yaw = 280, pitch = 110, roll = 35, ascend = 0, maxSpeed = 90 };
            /// <summary>
            /// Corvette: 500 / 200 = 2.5, doubled 5; pitch 200 is two fifths of yaw, and roll 60
            /// stays weak.
            /// </summary>
            static readonly Flight CorvetteFlight = new Flight { mass = 200, drag = 0.5f, angularDrag = 3f, thrust = 30000, yaw = 500, pitch = 200, roll = 60, ascend = 8000, maxSpeed = 70 };
            /// <summary>
            /// Heavy corvette: 700 / 300 is about 2.33, doubled about 4.67; thrust over mass 120
            /// and top speed 60, both below the light corvette's.
            /// </summary>
            static readonly Flight HeavyCorvetteFlight = new Flight { mass = 300, drag = 0.5f, angularDrag = 3f, thrust = 36000, yaw = 700, pitch = 280, roll = 90, ascend = 10000, maxSpeed = 60 };
            /// <summary>
            /// Frigate: 12000 / 8000 = 1.5 rad/s/s, undoubled; thrust over mass 30.
            /// </summary>
            static readonly Flight FrigateFlight = new Flight { mass = 8000, drag = 0.5f, angularDrag = 3f, thrust = 240000, yaw = 12000, pitch = 5000, roll = 1500, ascend = 50000, maxSpeed = 45 };
            /// <summary>
            /// Capital: 10000 / 10000 = 1 rad/s/s; it alone has drag 0.8, against 0.5 for every
            /// other class.
            /// </summary>
            static readonly Flight CapitalFlight = new Flight { mass = 10000, drag = 0.8f, angularDrag = 3f, thrust = 250000, yaw = 10000, pitch = 4000, roll = 1200, ascend = 60000, maxSpeed = 35 };

            // ---- the ships ----

            static Transform Interceptor(Armory a)
            {
                // Hull's arguments after the flight values: hit points 350, ship cost 2, gunner
                // cost 1, score 100, then one description per seat, so the interceptor has one
                // seat, its pilot's.
                Ship s = Hull(a, "Interceptor", ShipType.INTERCEPTOR, ShipClass.FIGHTER, 10f, FighterFlight, 350, 2, 1, 100,
                    "Pilot: kinetic guns, guided missiles");
                // Each weapon sits on its own mount child with its own NetworkView; the pilot's
                // guns fire from (±3, 0, 6) on it.
                GameObject guns = Mount(s, "Weapon 1");
                ProjectileLauncher gun = Launcher(guns, s, ProjectileType.LIGHT_BULLET, "Kinetic Guns", new Vector3(-3f, 0f, 6f), new Vector3(3f, 0f, 6f));
                GameObject rack = Mount(s, "Weapon 2");
                // Two fighter missiles with lock range 1000, fired from OuterMuzzle on the hull
                // root.
                GuidedMissiles missiles = Missiles(rack, s, a.fighterMissile, 2, 1000);
                Arm(s, gun, missiles);
                Trails(s);
                return s.t;
            }

            static Transform Bomber(Armory a)
            {
                Ship s = Hull(a, "Bomber", ShipType.BOMBER, ShipClass.FIGHTER, 12f, BomberFlight, 450, 2, 1, 120,
                    "Pilot: kinetic guns, heavy rockets");
                ProjectileLauncher gun = Launcher(Mount(s, "Weapon 1"), s, ProjectileType.LIGHT_BULLET, "Kinetic Guns", new Vector3(-3f, 0f, 7f), new Vector3(3f, 0f, 7f));
                // Rockets carry the armory's rocket trail, so Launcher also gives the pilot
                // station a LockAimer over these two muzzles that aims at big ships too.
                ProjectileLauncher rockets = Launcher(Mount(s, "Weapon 2"), s, ProjectileType.ROCKET, "Heavy Rockets", new Vector3(-5f, -2f, 6f), new Vector3(5f, -2f, 6f));
                Arm(s, gun, rockets);
                Trails(s);
                return s.t;
            }

            static Transform LightCorvette(Armory a)
            {
                // Three descriptions make three seats: the pilot, then gunner seats 1 and 2 made
                // in the loop below.
                Ship s = Hull(a, "Light Corvette", ShipType.LIGHT_CORV, ShipClass.CORVETTE, 25f, CorvetteFlight, 1500, 8, 2, 250,
                    "Pilot: medium guns, guided missiles", "Dorsal gunner: light and heavy guns", "Ventral gunner: light and heavy guns");
                // The bot pilot arms these on the ship's root itself.
                ProjectileLauncher gun = Launcher(s.go, s, ProjectileType.MEDIUM_BULLET, "Medium Guns", new Vector3(-6f, 0f, 18f), new Vector3(6f, 0f, 18f));
                // Four fighter missiles, on the root beside the guns.
                GuidedMissiles missiles = Missiles(s.go, s, a.fighterMissile, 4, 1000);
                Arm(s, gun, missiles);
                for (int i = 1; i <= 2; i++)
                {
                    // Seat 1 is above the hull and seat 2 below; each carries two mounts, light
                    // guns on "Weapon 1" and the heavy gun on "Weapon 2".
                    Station seat = Gunner(s, i);
                    ProjectileLauncher light = Launcher(Mount(seat, "Weapon 1"), seat, ProjectileType.LIGHT_BULLET, "Light Turret", new Vector3(-1.5f, 0f, 4f), new Vector3(1.5f, 0f, 4f));
                    ProjectileLauncher heavy = Launcher(Mount(seat, "Weapon 2"), seat, ProjectileType.HEAVY_BULLET, "Heavy Turret", new Vector3(0f, 0f, 5f));
                    Arm(seat, light, heavy);
                }
                // Two weak points taking double damage.
                WeakPoints(s, 2);
                Trails(s);
                return s.t;
            }

            static Transform HeavyCorvette(Armory a)
            {
                // Four descriptions, so four seats: the pilot plus gunners 1 to 3, the third being
                // port.
                Ship s = Hull(a, "Heavy Corvette", ShipType.HEAVY_CORV, ShipClass.CORVETTE, 28f, HeavyCorvetteFlight, 2200, 12, 2, 300,
                    "Pilot: heavy guns, guided missiles", "Dorsal gunner: light and medium guns", "Ventral gunner: light and medium guns", "Port gunner: light and medium guns");
                // On the root, as the light corvette's: its bot pilot (BotLightCorvPilot) finds them there.
                ProjectileLauncher gun = Launcher(s.go, s, ProjectileType.HEAVY_BULLET, "Heavy Guns", new Vector3(-7f, 0f, 20f), new Vector3(7f, 0f, 20f));
                GuidedMissiles missiles = Missiles(s.go, s, a.fighterMissile, 4, 1000);
                Arm(s, gun, missiles);
                for (int i = 1; i <= 3; i++)
                {
                    Station seat = Gunner(s, i);
                    ProjectileLauncher light = Launcher(Mount(seat, "Weapon 1"), seat, ProjectileType.LIGHT_BULLET, "Light Turret", new Vector3(-1.5f, 0f, 4f), new Vector3(1.5f, 0f, 4f));
                    ProjectileLauncher medium = Launcher(Mount(seat, "Weapon 2"), seat, ProjectileType.MEDIUM_BULLET, "Medium Turret", new Vector3(0f, 0f, 5f));
                    Arm(seat, light, medium);
                }
                WeakPoints(s, 2);
                Trails(s);
                return s.t;
            }

            static Transform MineCorvette(Armory a)
            {
                Ship s = Hull(a, "Minelayer Corvette", ShipType.MINE_CORV, ShipClass.CORVETTE, 25f, CorvetteFlight, 1400, 8, 2, 250,
                    "Pilot: tracking mines, proximity mines", "Dorsal gunner: medium guns, TV missile", "Ventral gunner: medium guns, TV missile");
                // Mines leave from behind the hull, clear of it: a mine explodes on its first collision.
                Minelayer tracking = Mines(Mount(s, "Weapon 1"), s, a.trackingMine, true, new Vector3(0f, 0f, -34f));
                Minelayer proxy = Mines(Mount(s, "Weapon 2"), s, a.proxyMine, false, new Vector3(0f, 0f, -34f));
                // Tracking mines are weapon one, so they start armed.
                Arm(s, tracking, proxy);
                for (int i = 1; i <= 2; i++)
                {
                    Station seat = Gunner(s, i);
                    // Both turret weapons sit on the seat object itself rather than on mounts.
                    ProjectileLauncher gun = Launcher(seat.go, seat, ProjectileType.MEDIUM_BULLET, "Medium Turret", new Vector3(-1.5f, 0f, 4f), new Vector3(1.5f, 0f, 4f));
                    TVMissile tv = TVLauncher(seat, a);
                    Arm(seat, gun, tv);
                }
                WeakPoints(s, 2);
                Trails(s);
                return s.t;
            }

            static Transform MissileFrigate(Armory a)
            {
                Ship s = Hull(a, "Missile Frigate", ShipType.MISSILE_FRIG, ShipClass.FRIGATE, 70f, FrigateFlight, 4000, 35, 3, 500,
                    "Pilot: heavy rockets", "Dorsal gunner: rocket battery", "Ventral gunner: rocket battery", "Port gunner: rocket battery, TV missile");
                ProjectileLauncher rockets = Launcher(Mount(s, "Weapon 1"), s, ProjectileType.ROCKET, "Heavy Rockets", new Vector3(-15f, 0f, 50f), new Vector3(15f, 0f, 50f));
                // No second weapon for the pilot: Arm leaves weaponTwo null and skips arming it.
                Arm(s, rockets, null);
                for (int i = 1; i <= 3; i++)
                {
                    Station seat = Gunner(s, i);
                    // Rockets again, so each seat gets its own LockAimer that aims at big ships as
                    // well.
                    ProjectileLauncher battery = Launcher(seat.go, seat, ProjectileType.LIGHTER_ROCKET, "Rocket Battery", new Vector3(-3f, 0f, 8f), new Vector3(3f, 0f, 8f));
                    // Only the port gunner, seat 3, gets a TV missile. Worked: radius 70 puts the
                    // seat at (-35, 0, 0), facing left, and its TV muzzle at (-95.5, 0, 4): reach
                    // 1.25 × 70 + 8 = 95.5 along the seat's direction, plus 4 along the seat's
                    // right, which is +z.
                    TVMissile tv = i == 3 ? TVLauncher(seat, a) : null;
                    Arm(seat, battery, tv);
                }
                // A shield of 800; frigates get no trails, since Trails is called only for the
                // fighters and corvettes.
                Shield(s, 800);
                WeakPoints(s, 2);
                return s.t;
            }

            static Transform FlakFrigate(Armory a)
            {
                Ship s = Hull(a, "Flak Frigate", ShipType.FLAK_FRIG, ShipClass.FRIGATE, 70f, FrigateFlight, 4000, 35, 3, 500,
                    "Pilot: heavy guns", "Dorsal gunner: flak, guided missiles", "Ventral gunner: flak, guided missiles", "Port gunner: flak, guided missiles");
                ProjectileLauncher gun = Launcher(Mount(s, "Weapon 1"), s, ProjectileType.HEAVY_BULLET, "Heavy Guns", new Vector3(-12f, 0f, 50f), new Vector3(12f, 0f, 50f));
                Arm(s, gun, null);
                for (int i = 1; i <= 3; i++)
                {
                    Station seat = Gunner(s, i);
                    // The "Flak Cannon" fires medium bullets; it and the fighter missiles share
                    // the seat object, the missiles leaving from OuterMuzzle.
                    ProjectileLauncher flak = Launcher(seat.go, seat, ProjectileType.MEDIUM_BULLET, "Flak Cannon", new Vector3(-2f, 0f, 8f), new Vector3(2f, 0f, 8f));
                    GuidedMissiles missiles = Missiles(seat.go, seat, a.fighterMissile, 4, 1000);
                    Arm(seat, flak, missiles);
                }
                Shield(s, 1000);
                WeakPoints(s, 2);
                return s.t;
            }

            static Transform BeamFrigate(Armory a)
            {
                Ship s = Hull(a, "Beam Frigate", ShipType.BEAM_FRIG, ShipClass.FRIGATE, 70f, FrigateFlight, 4500, 40, 3, 550,
                    "Pilot: beam cannon", "Dorsal gunner: beam cannon, heavy guns", "Ventral gunner: beam cannon, heavy guns");
                // The pilot's beam, range 1000, has its muzzle 55 ahead on the root.
                BeamCannon beam = Beam(s.go, s, ProjectileType.BEAM, 1000, new Vector3(0f, 0f, 55f));
                Arm(s, beam, null);
                for (int i = 1; i <= 2; i++)
                {
                    Station seat = Gunner(s, i);
                    // The seats' beams reach 800.
                    BeamCannon turretBeam = Beam(seat.go, seat, ProjectileType.BEAM, 800, new Vector3(0f, 0f, 8f));
                    // BotGunner.ChooseBeamFrigWeapon finds both on the seat itself.
                    ProjectileLauncher gun = Launcher(seat.go, seat, ProjectileType.HEAVY_BULLET, "Heavy Turret", new Vector3(0f, 1f, 8f));
                    Arm(seat, turretBeam, gun);
                }
                Shield(s, 800);
                WeakPoints(s, 2);
                return s.t;
            }

            static Transform Destroyer(Armory a)
            {
                // Six descriptions, so a pilot and gunner seats 1 to 5, the fifth facing back from
                // (0, 48, -48) at radius 120.
                Ship s = Hull(a, "Destroyer", ShipType.DESTROYER, ShipClass.CAPITAL, 120f, CapitalFlight, 9000, 70, 4, 1000,
                    "Pilot: super cannon", "Gunner: TV missile, kinetic guns", "Gunner: pulse cannon, kinetic guns", "Gunner: guided missiles, pulse cannon",
                    "Gunner: guided missiles, kinetic guns", "Gunner: guided missiles, TV missile");
                // The pilot's super cannon has a single muzzle 100 ahead.
                ProjectileLauncher cannon = Launcher(Mount(s, "Weapon 1"), s, ProjectileType.SUPER_BULLET, "Super Cannon", new Vector3(0f, 0f, 100f));
                Arm(s, cannon, null);
                Station s1 = Gunner(s, 1);
                // TV missile and kinetic gun share seat 1 with different muzzles: OuterMuzzle for
                // the TV missile, (1.5, 0, 10) on the seat for the kinetic gun.
                Arm(s1, TVLauncher(s1, a), Kinetic(s1, a));
                Station s2 = Gunner(s, 2);
                // The pulse muzzle at (-1.5, 0, 10) mirrors the kinetic one, so the two never
                // share a point.
                Arm(s2, Pulse(s2, a), Kinetic(s2, a));
                Station s3 = Gunner(s, 3);
                // Heavy guided missiles: range 1500, and with bigTargets they lock frigates,
                // capitals and the mothership too.
                Arm(s3, Missiles(s3.go, s3, a.heavyMissile, 4, 1500, true), Pulse(s3, a));
                Station s4 = Gunner(s, 4);
                Arm(s4, Missiles(s4.go, s4, a.heavyMissile, 4, 1500, true), Kinetic(s4, a));
                Station s5 = Gunner(s, 5);
                // Seat 5 has both missile types: the guided muzzle is offset -4 and the TV muzzle
                // +4 across the seat's line, so they do not coincide.
                Arm(s5, Missiles(s5.go, s5, a.heavyMissile, 4, 1500, true), TVLauncher(s5, a));
                // Shield 2500 and weak points at triple damage.
                Shield(s, 2500);
                WeakPoints(s, 3);
                return s.t;
            }

            static Transform Cruiser(Armory a)
            {
                Ship s = Hull(a, "Cruiser", ShipType.CRUISER, ShipClass.CAPITAL, 120f, CapitalFlight, 8500, 70, 4, 1000,
                    "Pilot: super cannon", "Gunner: beam cannon, kinetic guns", "Gunner: beam cannon, kinetic guns", "Gunner: beam cannon, heavy guns",
                    "Gunner: guided missiles, pulse cannon", "Gunner: guided missiles, pulse cannon");
                ProjectileLauncher cannon = Launcher(Mount(s, "Weapon 1"), s, ProjectileType.SUPER_BULLET, "Super Cannon", new Vector3(0f, 0f, 100f));
                Arm(s, cannon, null);
                for (int i = 1; i <= 2; i++)
                {
                    Station seat = Gunner(s, i);
                    // Seats 1 and 2: a beam of range 1000 with its muzzle 10 ahead, and kinetic
                    // guns.
                    Arm(seat, Beam(seat.go, seat, ProjectileType.BEAM, 1000, new Vector3(0f, 0f, 10f)), Kinetic(seat, a));
                }
                Station s3 = Gunner(s, 3);
                // Seat 3 swaps the kinetic guns for a heavy gun, its muzzle 2 above the beam's.
                Arm(s3, Beam(s3.go, s3, ProjectileType.BEAM, 1000, new Vector3(0f, 0f, 10f)),
                    Launcher(s3.go, s3, ProjectileType.HEAVY_BULLET, "Heavy Turret", new Vector3(0f, 2f, 10f)));
                for (int i = 4; i <= 5; i++)
                {
                    Station seat = Gunner(s, i);
                    Arm(seat, Missiles(seat.go, seat, a.heavyMissile, 4, 1500, true), Pulse(seat, a));
                }
                Shield(s, 3000);
                WeakPoints(s, 3);
                return s.t;
            }

            static Transform Carrier(Armory a)
            {
                // Radius 130, 11000 hit points, cost 75, and six seats.
                Ship s = Hull(a, "Carrier", ShipType.CARRIER, ShipClass.CAPITAL, 130f, CapitalFlight, 11000, 75, 4, 1200,
                    "Pilot: heavy guns", "Gunner: flak, guided missiles", "Gunner: flak, guided missiles", "Gunner: TV missile, pulse cannon",
                    "Gunner: light and heavy guns", "Gunner: TV missile, pulse cannon");
                // Heavy guns 20 to either side and 110 ahead.
                ProjectileLauncher gun = Launcher(Mount(s, "Weapon 1"), s, ProjectileType.HEAVY_BULLET, "Heavy Guns", new Vector3(-20f, 0f, 110f), new Vector3(20f, 0f, 110f));
                Arm(s, gun, null);
                // The seats as BotGunner.ChooseCarrierWeapon arms them.
                for (int i = 1; i <= 2; i++)
                {
                    Station seat = Gunner(s, i);
                    ProjectileLauncher flak = Launcher(seat.go, seat, ProjectileType.MEDIUM_BULLET, "Flak Cannon", new Vector3(-2f, 0f, 10f), new Vector3(2f, 0f, 10f));
                    Arm(seat, flak, Missiles(seat.go, seat, a.fighterMissile, 4, 1000));
                }
                // Seats 3 (port) and 5 (behind) both carry a pulse cannon first and a TV missile
                // second.
                foreach (int i in new[] { 3, 5 })
                {
                    Station seat = Gunner(s, i);
                    Arm(seat, Pulse(seat, a), TVLauncher(seat, a));
                }
                Station s4 = Gunner(s, 4);
                // Weapon one on the seat itself, so a lookup of the seat's launcher finds it too.
                ProjectileLauncher light = Launcher(s4.go, s4, ProjectileType.LIGHT_BULLET, "Light Turret", new Vector3(-2f, 0f, 10f), new Vector3(2f, 0f, 10f));
                // Weapon two keeps a mount of its own.
                ProjectileLauncher heavy = Launcher(Mount(s4, "Weapon 2"), s4, ProjectileType.HEAVY_BULLET, "Heavy Turret", new Vector3(0f, 2f, 10f));
                Arm(s4, light, heavy);
                Shield(s, 3000);
                WeakPoints(s, 3);
                return s.t;
            }

            // The resource collector: flown by its own BotCollectorPilot, with a mining beam that
            // BotCollectorPilot fires at resource waypoints.
            static Transform Collector()
            {
                // The collector has the ships' components but no Repairbots, seats or gunners, and
                // a bot pilot of its own; its values are set here directly rather than through
                // Hull and a Flight.
                GameObject go = Prefab("Collector", typeof(NetworkView), typeof(Rigidbody), typeof(SphereCollider), typeof(PlayerControls), typeof(ShipInfo),
                    typeof(PilotControls), typeof(PlayerController), typeof(UpdateShipState), typeof(ShipCollision), typeof(BotCollectorPilot));
                go.tag = "Ship";
                Transform t = go.transform;
                Rigidbody body = go.GetComponent<Rigidbody>();
                body.useGravity = false;
                body.mass = 100;
                body.drag = 0.5f;
                body.angularDrag = 4f;
                go.GetComponent<SphereCollider>().radius = 15f;
                PlayerControls controls = go.GetComponent<PlayerControls>();

                ShipInfo info = go.GetComponent<ShipInfo>();
                info.shipName = "Collector";
                info.shipType = ShipType.COLLECTOR;
                info.shipClass = ShipClass.CORVETTE;
                // 800 hit points, no cost, score 50, and its explosions fixed to the corvette ones
                // rather than taken from its class's number.
                info.maxHitpoints = 800;
                info.seats = 0;
                info.shipCost = 0;
                info.gunnerCost = 0;
                info.score = 50;
                info.explosionPrefab = ExplosionType.CORVETTE;
                info.preExplosionPrefab = ExplosionType.SUB_CORVETTE;
                // Hull breach is off, yet breachAlert still gets an AudioSource of its own.
                info.allowHullBreach = false;
                info.breachAlert = go.AddComponent<AudioSource>();

                PilotControls pilot = go.GetComponent<PilotControls>();
                pilot.controls = controls;
                // Thrust 8000 over mass 100 is 80; top speed 50, equal yaw, pitch and roll of 200,
                // and no ascend.
                pilot.thrustPower = 8000;
                pilot.maxSpeed = 50;
                pilot.yawSpeed = 200;
                pilot.pitchSpeed = 200;
                pilot.rollSpeed = 200;
                pilot.ascendSpeed = 0;
                // HyperAudio and HyperEffect are children of their own, not the engine pieces Hull
                // makes.
                pilot.hyperAudio = new[] { Add<AudioSource>("HyperAudio", t) };
                pilot.hyperEffect = Add<ParticleSystem>("HyperEffect", t);

                PlayerController controller = go.GetComponent<PlayerController>();
                controller.targetControls = controls;
                controller.enabled = false;
                controller.player = -1;   // nobody's: its beam credits no player

                go.GetComponent<ShipCollision>().info = info;
                BotCollectorPilot bot = go.GetComponent<BotCollectorPilot>();
                bot.targetControls = controls;
                bot.pilotControls = pilot;

                // The mining beam is weapon one, weaponTwo is never set, and with start damage and
                // increase both 0 it does no damage over its 300 range.
                BeamCannon beam = go.AddComponent<BeamCannon>();
                beam.beamWeaponType = ProjectileType.BEAM_COLLECTOR;
                beam.controls = controls;
                beam.controller = controller;
                // Muzzle 12 ahead of the centre, inside the 15 collider.
                beam.muzzle = Muzzle(t, "Muzzle", new Vector3(0f, 0f, 12f));
                beam.beamRange = 300;
                beam.startDamage = 0;
                beam.damageIncrease = 0;
                beam.weaponName = "Mining Beam";
                beam.crosshairIndexes = new[] { 2 };
                beam.armed = true;
                controller.weaponOne = beam;
                // The collector's only camera is its ThirdCam, so it also gets a FreeCam.
                Cam("ThirdCam", t, new Vector3(0f, 20f, -60f));
                return t;
            }

            // A base's turret (Assault.cs): one gun that its BotGunner turns and fires with nobody in
            // it (seat -1), taking the targets its FlagshipTurret ranks first.
            static void TurretGun(Armory a, Transform turret)
            {
                // Priorities rise from 1 for fighters to 5 for the flagship.
                FlagshipTurret ranks = turret.gameObject.AddComponent<FlagshipTurret>();
                ranks.fighterPriority = 1;
                ranks.corvPriority = 2;
                ranks.frigatePriority = 3;
                ranks.capPriority = 4;
                ranks.flagPriority = 5;
                // A Ship built around the existing turret prefab: its ShipInfo and sphere radius
                // come from the prefab, pilot stays null, and s.ship = s lets Gunner and Launcher
                // reach the armory.
                Ship s = new Ship { go = turret.gameObject, t = turret, info = turret.GetComponent<ShipInfo>(), radius = turret.GetComponent<SphereCollider>().radius, armory = a };
                s.ship = s;
                // Gunner makes "Seat1" at half the turret's radius above its centre and gives it
                // seat 1's arc and its class's turn speed; the arc is overridden below.
                Station seat = Gunner(s, 1);
                seat.gunner.leftLimit = seat.gunner.rightLimit = 180f;   // all round: its sector lies on every side
                // 80 up and 80 down replace seat 1's 80 and 10.
                seat.gunner.upLimit = seat.gunner.downLimit = 80f;
                ProjectileLauncher gun = Launcher(seat.go, seat, ProjectileType.MEDIUM_BULLET, "Medium Turret", new Vector3(-1.5f, 0f, 4f), new Vector3(1.5f, 0f, 4f));
                gun.recoilMagnitude = 0f;   // a gun on a fixed mount does not kick off its aim
                Arm(seat, gun, null);
                BotGunner bot = seat.go.AddComponent<BotGunner>();
                bot.targetControls = seat.controls;
                // targetControls is the seat's PlayerControls, the same ones the gun reads.
                bot.mySeat = -1;
            }

            // ---- the parts of a ship ----

            static Ship Hull(Armory a, string name, ShipType type, ShipClass cls, float radius, Flight f, float hp, int cost, int gunnerCost, int score, params string[] seats)
            {
                // Every ship prefab carries the same components and the "Ship" tag; Hull fills
                // them in and returns the Ship for the caller to add seats and weapons.
                GameObject go = Prefab(name, typeof(NetworkView), typeof(Rigidbody), typeof(SphereCollider), typeof(PlayerControls), typeof(ShipInfo),
                    typeof(PilotControls), typeof(PlayerController), typeof(UpdateShipState), typeof(ShipCollision), typeof(Repairbots), typeof(AudioSource));
                go.tag = "Ship";
                Ship s = new Ship { go = go, t = go.transform, radius = radius, armory = a };
                // A Ship points at itself as its station's ship: this is the pilot station.
                s.ship = s;
                Transform t = s.t;

                Rigidbody body = go.GetComponent<Rigidbody>();
                body.useGravity = false;
                body.mass = f.mass;
                body.drag = f.drag;
                body.angularDrag = f.angularDrag;
                // The hull's collider is a sphere of the given radius, the same radius every
                // placement below is scaled by.
                go.GetComponent<SphereCollider>().radius = radius;

                s.controls = go.GetComponent<PlayerControls>();
                s.controller = go.GetComponent<PlayerController>();
                s.controller.targetControls = s.controls;
                s.controller.enabled = false;   // InitSeat turns it on for the local player's seat

                ShipInfo info = s.info = go.GetComponent<ShipInfo>();
                info.shipName = name;
                info.shipType = type;
                info.shipClass = cls;
                info.maxHitpoints = hp;
                info.shipCost = cost;
                info.gunnerCost = gunnerCost;
                info.score = score;
                // seats counts the descriptions, the pilot's included.
                info.seats = seats.Length;
                info.seatDescriptions = seats;
                // Class and explosion are tied by number: the explosion takes ShipClass's integer
                // value, and the pre-explosion lies that many places after SUB_FIGHTER, so both
                // enums must keep their orders in step.
                info.explosionPrefab = (ExplosionType)(int)cls;
                info.preExplosionPrefab = ExplosionType.SUB_FIGHTER + (int)cls;
                info.breachAlert = go.GetComponent<AudioSource>();
                info.deathCamPrefab = a.deathCam;
                info.deathCamLocation = Obj("DeathCamLocation", t).transform;
                // The death camera sits 2r above and 6r behind the centre and looks along (0, -2r,
                // 6r), straight at the centre: for an interceptor, r = 10, from (0, 20, -60).
                info.deathCamLocation.localPosition = new Vector3(0f, radius * 2f, -radius * 6f);
                info.deathCamLocation.localRotation = Quaternion.LookRotation(new Vector3(0f, -radius * 2f, radius * 6f));

                PilotControls pilot = s.pilot = go.GetComponent<PilotControls>();
                pilot.controls = s.controls;
                pilot.thrustPower = f.thrust;
                pilot.yawSpeed = f.yaw;
                pilot.pitchSpeed = f.pitch;
                pilot.rollSpeed = f.roll;
                pilot.ascendSpeed = f.ascend;
                pilot.maxSpeed = f.maxSpeed;
                GameObject engine = Obj("Engine", t, typeof(ParticleSystem), typeof(AudioSource));
                // The engine sits 0.9r behind the centre with particles 0.3r wide, (0, 0, -9) and
                // 3 for an interceptor; its AudioSource also serves as the hyperspace audio.
                engine.transform.localPosition = new Vector3(0f, 0f, -radius * 0.9f);
                engine.GetComponent<ParticleSystem>().startSize = radius * 0.3f;
                pilot.engineEffects = new[] { engine.GetComponent<ParticleSystem>() };
                pilot.hyperAudio = new[] { engine.GetComponent<AudioSource>() };
                pilot.hyperEffect = Add<ParticleSystem>("HyperEffect", t);
                // The hyper, jump and repair effects are all made not to play on awake.
                pilot.hyperEffect.playOnAwake = false;
                GameObject jump = Obj("JumpEffect", t, typeof(ParticleSystem), typeof(AudioSource));
                pilot.jumpEffect = jump.GetComponent<ParticleSystem>();
                pilot.jumpEffect.playOnAwake = false;
                pilot.hyperSoundEffect = jump.GetComponent<AudioSource>();
                // SetVolumeAtStart on the jump object gets the same AudioSource as
                // hyperSoundEffect.
                jump.AddComponent<SetVolumeAtStart>().sound = pilot.hyperSoundEffect;

                go.GetComponent<ShipCollision>().info = info;
                go.GetComponent<Repairbots>().myEffect = Add<ParticleSystem>("RepairEffect", t);
                go.GetComponent<Repairbots>().myEffect.playOnAwake = false;

                // What ChangeShipColor paints in the team's colours.
                Obj("Hull Mesh", t, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "Spaceship_mat" };
                // PilotCam becomes the station's cam, which the pilot's guided missiles and lock
                // aimer use; ThirdCam sits 1.5r up and 5r back, and RearCam looks backward.
                s.cam = Cam("PilotCam", t, new Vector3(0f, radius * 0.3f, radius * 0.5f));
                Cam("ThirdCam", t, new Vector3(0f, radius * 1.5f, -radius * 5f));
                Cam("RearCam", t, new Vector3(0f, radius * 0.5f, -radius * 0.8f)).transform.localRotation = Quaternion.LookRotation(Vector3.back);
                info.mateCam = go.AddComponent<MateCam>();
                info.mateCam.info = info;
                info.mateCam.enabled = false;   // InitSeat turns it on for the local player's ship
                return s;
            }

            // A camera as the seats have them: off until InitSeat turns it on, with its dust.
            static Camera Cam(string name, Transform parent, Vector3 position)
            {
                // Every camera gets an AudioListener and a GameCamera, and both camera and
                // listener start disabled; only cameras named "ThirdCam" get a FreeCam.
                GameObject go = Obj(name, parent, typeof(Camera), typeof(AudioListener), typeof(GameCamera));
                if (name == "ThirdCam") go.AddComponent<FreeCam>();
                go.transform.localPosition = position;
                go.GetComponent<Camera>().enabled = false;
                go.GetComponent<AudioListener>().enabled = false;
                // The dust child is made inactive.
                Obj("SpaceParticles", go.transform, typeof(ParticleSystem)).SetActive(false);
                return go.GetComponent<Camera>();
            }

            // Gunner seats, by index: above, below, port, starboard, behind; each turns within its arc.
            static Station Gunner(Ship s, int index)
            {
                // Places and facings are indexed by seat number; entry 0 is never used, and an
                // index above 5 throws IndexOutOfRangeException. Worked: radius 25 puts seat 1 at
                // (0, 12.5, 0) and seat 2 at (0, -12.5, 0); radius 120 puts seat 5 at (0, 48,
                // -48), facing back.
                float r = s.radius;
                Vector3[] places = { Vector3.zero, new Vector3(0f, r * 0.5f, 0f), new Vector3(0f, -r * 0.5f, 0f), new Vector3(-r * 0.5f, 0f, 0f), new Vector3(r * 0.5f, 0f, 0f), new Vector3(0f, r * 0.4f, -r * 0.4f) };
                Vector3[] facings = { Vector3.forward, Vector3.forward, Vector3.forward, Vector3.left, Vector3.right, Vector3.back };
                // Each seat has its own NetworkView, controls, controller and GunnerControls.
                GameObject go = Obj("Seat" + index, s.t, typeof(NetworkView), typeof(PlayerControls), typeof(PlayerController), typeof(GunnerControls));
                go.transform.localPosition = places[index];
                go.transform.localRotation = Quaternion.LookRotation(facings[index]);
                Station seat = new Station { go = go, t = go.transform, ship = s };
                seat.controls = go.GetComponent<PlayerControls>();
                seat.controller = go.GetComponent<PlayerController>();
                seat.controller.targetControls = seat.controls;
                // The seat's controller is marked as a turret and starts off, like the pilot's.
                seat.controller.isTurret = true;
                seat.controller.enabled = false;
                // SeatCam sits close to the seat's origin, r × 0.08 up and r × 0.05 back.
                seat.cam = Cam("SeatCam", go.transform, new Vector3(0f, r * 0.08f, -r * 0.05f));
                GunnerControls g = seat.gunner = go.GetComponent<GunnerControls>();
                g.controls = seat.controls;
                g.shipInfo = s.info;
                g.seatCam = seat.cam;
                // Degrees a step at full input: bots steer with 0.2, so corvette turrets turn 100 a
                // second and capital ones 60.
                g.yawSpeed = g.pitchSpeed = s.info.shipClass == ShipClass.CORVETTE ? 10f : s.info.shipClass == ShipClass.FRIGATE ? 8f : 6f;
                // Arcs in degrees from the seat's facing: seat 1, above, swings 150 either side,
                // 80 up and 10 down; seat 2 mirrors it; seats 3 to 5 get 80 either side, 60 up and
                // 40 down.
                switch (index)
                {
                    case 1: g.leftLimit = g.rightLimit = 150f; g.upLimit = 80f; g.downLimit = 10f; break;
                    case 2: g.leftLimit = g.rightLimit = 150f; g.upLimit = 10f; g.downLimit = 80f; break;
                    default: g.leftLimit = g.rightLimit = 80f; g.upLimit = 60f; g.downLimit = 40f; break;
                }
                return seat;
            }

            // A child carrying one weapon and its own NetworkView (the weapon's RPCs go through it).
            static GameObject Mount(Station st, string name)
            {
                // Used only where a weapon needs an object of its own; a weapon added to the
                // station object itself shares that station's NetworkView instead.
                return Obj(name, st.t, typeof(NetworkView));
            }

            static Transform Muzzle(Transform parent, string name, Vector3 position)
            {
                // A bare child at the given local position; the weapons keep the reference, so its
                // name need not be unique.
                Transform m = Obj(name, parent).transform;
                m.localPosition = position;
                return m;
            }

            static Transform[] Muzzles(Transform parent, Vector3[] positions)
            {
                Transform[] muzzles = new Transform[positions.Length];
                // Named "Muzzle 1", "Muzzle 2" and so on, in the order of the positions.
                for (int i = 0; i < positions.Length; i++) muzzles[i] = Muzzle(parent, "Muzzle " + (i + 1), positions[i]);
                return muzzles;
            }

            // Weapon one starts armed, weapon two not, as InitSeat's SetWeaponOneArmed expects.
            static void Arm(Station st, MonoBehaviour one, MonoBehaviour two)
            {
                // weaponTwo may be null: the "if (two)" test, Unity's null check, skips arming it.
                st.controller.weaponOne = one;
                st.controller.weaponTwo = two;
                SetArmed(one, true);
                if (two) SetArmed(two, false);
            }

            static void SetArmed(MonoBehaviour weapon, bool armed)
            {
                // Each weapon class has its own armed field, hence one case per type; a weapon of
                // any other type is left as it is.
                switch (weapon)
                {
                    case ProjectileLauncher w: w.armed = armed; break;
                    case GuidedMissiles w: w.armed = armed; break;
                    case BeamCannon w: w.armed = armed; break;
                    case TVMissile w: w.armed = armed; break;
                    case Minelayer w: w.armed = armed; break;
                    case PulseCannon w: w.armed = armed; break;
                    case DualKineticGun w: w.armed = armed; break;
                    case Rockets w: w.armed = armed; break;
                }
            }

            static ProjectileLauncher Launcher(GameObject host, Station st, ProjectileType type, string weaponName, params Vector3[] muzzles)
            {
                // Added to host, tied to the station's controls, controller and gunner controls,
                // with one muzzle child per position given.
                ProjectileLauncher pl = host.AddComponent<ProjectileLauncher>();
                pl.weaponType = type;
                pl.weaponName = weaponName;
                pl.controls = st.controls;
                pl.playerController = st.controller;
                pl.gunnerControls = st.gunner;
                pl.muzzles = Muzzles(host.transform, muzzles);
                pl.crosshairTexture = st.ship.armory.crosshair;
                // Crosshair 0 by default; the rocket types switch to 3 below.
                pl.crosshairIndexes = new[] { 0 };
                // Values per projectile type; a type without a case, such as the beams, keeps the
                // component's defaults. From light to super bullet, fireRate rises from 0.12 to
                // 1.5, speed falls from 800 to 500 and the load shrinks from 40 to 6.
                switch (type)
                {
                    case ProjectileType.LIGHT_BULLET:
                        pl.fireRate = 0.12f; pl.projectileSpeed = 800; pl.spread = 0.3f; pl.maxProjectiles = 40; pl.reloadTime = 3f;
                        pl.audioEffect = AudioEffect.BULLET_LIGHT; pl.recoilMagnitude = 0.5f; pl.recoilLength = 0.2f;
                        break;
                    case ProjectileType.MEDIUM_BULLET:
                        pl.fireRate = 0.2f; pl.projectileSpeed = 700; pl.spread = 0.25f; pl.maxProjectiles = 30; pl.reloadTime = 4f;
                        pl.audioEffect = AudioEffect.BULLET_MEDIUM; pl.recoilMagnitude = 1f; pl.recoilLength = 0.3f;
                        break;
                    case ProjectileType.HEAVY_BULLET:
                        pl.fireRate = 0.5f; pl.projectileSpeed = 600; pl.spread = 0.2f; pl.maxProjectiles = 12; pl.reloadTime = 5f;
                        // Heavy and super bullets also set recoilUp.
                        pl.audioEffect = AudioEffect.BULLET_HEAVY; pl.recoilMagnitude = 2f; pl.recoilLength = 0.5f; pl.recoilUp = true;
                        break;
                    case ProjectileType.SUPER_BULLET:
                        pl.fireRate = 1.5f; pl.projectileSpeed = 500; pl.spread = 0.1f; pl.maxProjectiles = 6; pl.reloadTime = 8f;
                        pl.audioEffect = AudioEffect.BULLET_SUPER; pl.recoilMagnitude = 3f; pl.recoilLength = 1f; pl.recoilUp = true;
                        break;
                    case ProjectileType.ROCKET:
                        pl.fireRate = 0.8f; pl.projectileSpeed = 200; pl.spread = 0.5f; pl.maxProjectiles = 6; pl.reloadTime = 8f;
                        // Rockets carry the armory's rocket trail and use crosshair 3.
                        pl.audioEffect = AudioEffect.ROCKET_HEAVY; pl.trail = st.ship.armory.rocketTrail; pl.crosshairIndexes = new[] { 3 };
                        break;
                    case ProjectileType.LIGHTER_ROCKET:
                        pl.fireRate = 0.5f; pl.projectileSpeed = 250; pl.spread = 0.5f; pl.maxProjectiles = 8; pl.reloadTime = 6f;
                        pl.audioEffect = AudioEffect.ROCKET_LIGHT; pl.trail = st.ship.armory.rocketTrail; pl.crosshairIndexes = new[] { 3 };
                        break;
                }
                // Only the rocket types have a trail, so only they get the station's LockAimer,
                // aiming at big ships as well.
                if (pl.trail) Aimer(st, pl.muzzles, true);
                return pl;
            }

            // Missiles and TV missiles collide with whatever they start in (their launchers ignore no
            // colliders), so they leave from outside the hull and the shield, on the seat's side.
            static Transform OuterMuzzle(Station st, string name, float across)
            {
                Ship s = st.ship;
                // Worked for a frigate of radius 70: 1.25 × 70 + 8 = 95.5, past the shield
                // collider's 87.5 but inside the 98 shield trigger; a class below FRIGATE uses 1 ×
                // radius + 8.
                float reach = (s.info.shipClass >= ShipClass.FRIGATE ? 1.25f : 1f) * s.radius + 8f;
                // Parented to the hull root, not the seat; a gunner's muzzle is named after its
                // seat, such as "TV Muzzle Seat3", and turned as the seat is, while the pilot's
                // faces forward.
                Transform m = Obj(name + (st == s ? "" : " " + st.t.name), s.t).transform;
                m.localRotation = st == s ? Quaternion.identity : st.t.localRotation;
                // For the pilot, straight ahead at reach; for a gunner, along the line from the
                // hull's centre through the seat; then shifted along the muzzle's right, by -4 for
                // guided missiles and +4 for TV missiles.
                m.localPosition = (st == s ? Vector3.forward : st.t.localPosition.normalized) * reach + m.localRotation * Vector3.right * across;
                return m;
            }

            static GuidedMissiles Missiles(GameObject host, Station st, Transform missile, int count, int range, bool bigTargets = false)
            {
                GuidedMissiles gm = host.AddComponent<GuidedMissiles>();
                gm.missile = missile;
                // One muzzle, 4 to the left of the station's line.
                gm.muzzles = new[] { OuterMuzzle(st, "Missile Muzzle", -4f) };
                gm.shipCam = st.cam;
                gm.controls = st.controls;
                gm.playerController = st.controller;
                gm.pilotControls = st.ship.pilot;
                gm.shipinfo = st.ship.info;
                gm.maxMissiles = count;
                gm.maxLockRange = range;
                // Lock angle 5, fireRate 1, reload 10 and launch speed 60 are the same for every
                // launcher; count and range come from the caller.
                gm.maxLockAngle = 5;
                gm.fireRate = 1f;
                gm.reloadTime = 10f;
                gm.missileInitSpeed = 60f;
                gm.missileTrail = st.ship.armory.missileTrail;
                // bigTargets both names the weapon and widens its targets to frigates, capitals
                // and the mothership.
                gm.weaponName = bigTargets ? "Heavy Guided Missiles" : "Guided Missiles";
                gm.crosshairTexture = st.ship.armory.crosshair;
                gm.lockTexture = st.ship.armory.crosshair;
                gm.crosshairIndexes = new[] { 1 };
                gm.audioEffect = AudioEffect.MISSILE_FIGHTER;
                gm.targetFighters = true;
                gm.targetCorvettes = true;
                gm.targetMissiles = true;
                gm.targetFrigates = bigTargets;
                gm.targetCapitals = bigTargets;
                gm.targetMothership = bigTargets;
                // The same bigTargets goes to the station's LockAimer.
                Aimer(st, gm.muzzles, bigTargets);
                return gm;
            }

            // The lock that turns a seat's rocket or missile muzzles toward the enemy ahead of its camera.
            static void Aimer(Station st, Transform[] muzzles, bool bigTargets)
            {
                // One LockAimer per station object: a later call appends its muzzles to those
                // already held, while the target flags and references below are overwritten by the
                // last call.
                LockAimer aim = st.go.GetComponent<LockAimer>() ?? st.go.AddComponent<LockAimer>();
                aim.muzzles = aim.muzzles == null ? muzzles : [.. aim.muzzles, .. muzzles];
                aim.shipCam = st.cam;
                aim.playerController = st.controller;
                aim.shipinfo = st.ship.info;
                aim.lockTexture = st.ship.armory.crosshair;
                aim.targetFighters = aim.targetCorvettes = aim.targetMissiles = true;
                aim.targetFrigates = aim.targetCapitals = aim.targetMothership = bigTargets;
            }

            static BeamCannon Beam(GameObject host, Station st, ProjectileType type, int range, Vector3 muzzle)
            {
                BeamCannon beam = host.AddComponent<BeamCannon>();
                beam.beamWeaponType = type;
                beam.controls = st.controls;
                beam.controller = st.controller;
                // The muzzle is named "Beam Muzzle" under the host; energy 100, drain time 3,
                // start damage 4 rising by 0.08 and multiplier 3 are the same for every beam made
                // here.
                beam.muzzle = Muzzle(host.transform, "Beam Muzzle", muzzle);
                beam.beamRange = range;
                beam.maxEnergy = 100;
                beam.energyDrainTime = 3;
                beam.startDamage = 4;
                beam.damageIncrease = 0.08f;
                beam.damageMultiplier = 3;
                beam.crosshairTexture = st.ship.armory.crosshair;
                beam.crosshairIndexes = new[] { 2 };
                return beam;
            }

            static TVMissile TVLauncher(Station seat, Armory a)
            {
                // Always on the seat object; its muzzle comes from OuterMuzzle at +4, so on a seat
                // with guided missiles too the two stay apart.
                TVMissile tv = seat.go.AddComponent<TVMissile>();
                tv.missilePrefab = a.tvMissile;
                tv.muzzle = OuterMuzzle(seat, "TV Muzzle", 4f);
                tv.controls = seat.controls;
                tv.controller = seat.controller;
                tv.myCam = seat.cam;
                // Reload 20, launch speed 100, and index 3 for both crosshair and missile.
                tv.reloadTime = 20f;
                tv.initSpeed = 100;
                tv.TVTrail = a.tvTrail;
                tv.crosshairTextureInside = a.crosshair;
                tv.crosshairTextureOutside = a.crosshair;
                tv.crosshairIndexes = new[] { 3 };
                tv.missileIndexes = new[] { 3 };
                tv.audioEffect = AudioEffect.MISSILE_TV;
                return tv;
            }

            static Minelayer Mines(GameObject host, Station st, Transform mine, bool tracking, Vector3 muzzle)
            {
                Minelayer ml = host.AddComponent<Minelayer>();
                ml.minePrefab = mine;
                ml.muzzle = Muzzle(host.transform, "Mine Muzzle", muzzle);
                // The muzzle is turned to face backward, so mines are thrown out behind at speed
                // 25.
                ml.muzzle.localRotation = Quaternion.LookRotation(Vector3.back);
                ml.controls = st.controls;
                ml.controller = st.controller;
                ml.tracking = tracking;
                // Four mines per load, at most 8 alive.
                ml.maxMines = 4;
                ml.maxMinesAlive = 8;
                ml.reloadTime = 8f;
                ml.fireRate = 1.5f;
                ml.mineInitVel = 25;
                ml.weaponName = tracking ? "Tracking Mines" : "Proximity Mines";
                ml.crosshairTexture = st.ship.armory.crosshair;
                ml.crosshairIndexes = new[] { 3 };
                ml.audioEffect = tracking ? AudioEffect.MINE_TRACK : AudioEffect.MINE_PROXY;
                return ml;
            }

            static DualKineticGun Kinetic(Station seat, Armory a)
            {
                DualKineticGun gun = seat.go.AddComponent<DualKineticGun>();
                // A single muzzle 1.5 right and 10 ahead of the seat; only muzzle1 and
                // bullet1Prefab are set.
                gun.muzzle1 = Muzzle(seat.t, "Kinetic Muzzle", new Vector3(1.5f, 0f, 10f));
                gun.bullet1Prefab = a.kineticBullet;
                gun.controls = seat.controls;
                gun.fireRate = 0.1f;
                gun.bulletSpread = 0.5f;
                gun.maxBullets = 40;
                gun.reloadTime = 4f;
                gun.crosshairTexture = a.crosshair;
                return gun;
            }

            static PulseCannon Pulse(Station seat, Armory a)
            {
                PulseCannon pulse = seat.go.AddComponent<PulseCannon>();
                pulse.pulsePrefab = a.pulse;
                pulse.muzzle = Muzzle(seat.t, "Pulse Muzzle", new Vector3(-1.5f, 0f, 10f));
                pulse.controls = seat.controls;
                pulse.controller = seat.controller;
                // A WeaponEnergy already on the seat is reused rather than a second added; each
                // pulse costs 150.
                pulse.energy = seat.go.GetComponent<WeaponEnergy>() ?? seat.go.AddComponent<WeaponEnergy>();
                pulse.pulseEnergyCost = 150;
                pulse.crosshairTexture = a.crosshair;
                pulse.crosshairIndexes = new[] { 0 };
                return pulse;
            }

            // Weak points: small colliders at the engines that take multiplied damage, standing out
            // of the hull sphere so that rays and beams from behind reach them.
            static void WeakPoints(Ship s, int multiplier)
            {
                float r = s.radius;
                // Worked for radius 25: centres at (±8.75, 0, -22.5), each sphere of radius 5; a
                // centre lies about 24.1 from the hull's centre, so the sphere reaches about 29.1,
                // beyond the hull's 25.
                for (int i = 0; i < 2; i++)
                {
                    GameObject wp = Obj("WeakPoint " + (i + 1), s.t, typeof(SphereCollider), typeof(MeshRenderer), typeof(WeakPoint));
                    // Tagged "WeakPoint", with a WeakPoint whose multiplier the caller chooses: 2
                    // for corvettes and frigates, 3 for capitals.
                    wp.tag = "WeakPoint";
                    wp.transform.localPosition = new Vector3(i == 0 ? -r * 0.35f : r * 0.35f, 0f, -r * 0.9f);
                    wp.GetComponent<SphereCollider>().radius = r * 0.2f;
                    wp.GetComponent<WeakPoint>().multiplier = multiplier;
                    wp.GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "WeakPoint_mat" };
                }
            }

            // The shield: a collider tagged "Shield" around the hull that takes projectile hits while it
            // holds, the mesh that shows it, and the trigger that tells launchers inside it.
            static void Shield(Ship s, int points)
            {
                float r = s.radius;
                GameObject go = Obj("Shield", s.t, typeof(NetworkView), typeof(SphereCollider), typeof(ShipShield));
                go.tag = "Shield";
                // Collider 1.25r, mesh scaled to 2.5r, trigger 1.4r: at radius 70 that is 87.5,
                // 175 and 98, so OuterMuzzle's 95.5 lies between collider and trigger.
                go.GetComponent<SphereCollider>().radius = r * 1.25f;
                ShipShield shield = go.GetComponent<ShipShield>();
                shield.maxShield = points;
                shield.shieldCollider = go.GetComponent<SphereCollider>();
                GameObject mesh = Obj("ShieldMesh", go.transform, typeof(MeshRenderer));
                mesh.transform.localScale = Vector3.one * r * 2.5f;
                shield.shieldMesh = mesh.GetComponent<MeshRenderer>();
                shield.shieldMesh.sharedMaterial = new Material { name = "Shield_mat" };
                shield.powerUp = Add<AudioSource>("PowerUp", go.transform);
                shield.powerDown = Add<AudioSource>("PowerDown", go.transform);
                GameObject trigger = Obj("ShieldTrigger", go.transform, typeof(SphereCollider), typeof(ShieldTrigger));
                trigger.layer = RayPassLayer;
                trigger.GetComponent<SphereCollider>().radius = r * 1.4f;
                trigger.GetComponent<SphereCollider>().isTrigger = true;
                trigger.GetComponent<ShieldTrigger>().shipShield = shield;
                // Both colliders are handed to ShipShield, and the ship's ShipInfo points to the
                // shield.
                shield.shieldTrigger = trigger.GetComponent<SphereCollider>();
                s.info.shipShield = shield;
            }

            // Fighters and corvettes leave their team's trail from these (ShipInfo.InitShip).
            static void Trails(Ship s)
            {
                float r = s.radius;
                // Two empty children 0.4r to each side at the hull's back, named "Trail" and
                // "Trail2".
                Obj("Trail", s.t).transform.localPosition = new Vector3(-r * 0.4f, 0f, -r);
                Obj("Trail2", s.t).transform.localPosition = new Vector3(r * 0.4f, 0f, -r);
            }

            // ---- what the weapons fire ----

            // WeaponSelector's prefabs, per team, indexed by ProjectileType.
            static void ProjectilePrefabs(WeaponSelector w)
            {
                // Two separate sets, team 1's and team 2's, each indexed by ProjectileType.
                w.team1Weapons = TeamProjectiles(1);
                w.team2Weapons = TeamProjectiles(2);
            }

            static Transform[] TeamProjectiles(int team)
            {
                string n = " (Team " + team + ")";
                // Nine slots indexed by ProjectileType's integer values, so every value used must
                // be below 9; a slot not filled stays null.
                Transform[] p = new Transform[9];
                // Round's arguments: name, tag, collider radius, damage, shield damage, lifetime,
                // explosion and the light flag; only the light bullet is marked light.
                p[(int)ProjectileType.LIGHT_BULLET] = Round("Light Bullet" + n, "Bullet", 8f, 12, 4, 2, ExplosionType.BULLET, true);
                p[(int)ProjectileType.MEDIUM_BULLET] = Round("Medium Bullet" + n, "Bullet", 9f, 35, 10, 2, ExplosionType.BULLET_MEDIUM, false);
                p[(int)ProjectileType.HEAVY_BULLET] = Round("Heavy Bullet" + n, "Bullet", 10f, 90, 25, 3, ExplosionType.BULLET_HEAVY, false);
                p[(int)ProjectileType.SUPER_BULLET] = Round("Super Bullet" + n, "Bullet", 12f, 250, 80, 4, ExplosionType.BULLET_SUPER, false);
                // Rockets: damage 300, 100 to shields, lifetime 8 and acceleration 150 for the
                // heavy one; 150, 50, 10 and 100 for the light one.
                p[(int)ProjectileType.ROCKET] = Rocket("Rocket" + n, 300, 100, 8, ExplosionType.H_MISSILE, 150f);
                p[(int)ProjectileType.LIGHTER_ROCKET] = Rocket("Light Rocket" + n, 150, 50, 10, ExplosionType.L_MISSILE, 100f);
                // Inner and outer beam widths: 20 and 40 for the beam, 4 and 8 for the
                // collector's.
                p[(int)ProjectileType.BEAM] = BeamPrefab("Beam" + n, 20f, 40f);
                p[(int)ProjectileType.BEAM_COLLECTOR] = BeamPrefab("Collector Beam" + n, 4f, 8f);
                // The beam origin is only a particle system.
                p[(int)ProjectileType.BEAM_ORIGIN] = Prefab("Beam Origin" + n, typeof(ParticleSystem)).transform;
                return p;
            }

            // A round that flies by its rigidbody and hits by collision (ProjectileLauncher's). Its
            // sphere is generous: physics steps do not sweep, and at 800 a second a round moves 16
            // a step.
            static Transform Round(string name, string tag, float radius, int damage, int shieldDamage, int lifeTime, ExplosionType explosion, bool light)
            {
                // Worked with the 16 a step from the comment above: a light round of radius 8 is
                // 16 across, so its spheres at consecutive steps touch with no gap; a medium round
                // at 700 moves 14 a step against 18 across.
                GameObject go = Prefab(name, typeof(NetworkView), typeof(Rigidbody), typeof(SphereCollider), typeof(Projectile));
                go.tag = tag;
                go.layer = BulletLayer;
                Rigidbody body = go.GetComponent<Rigidbody>();
                body.useGravity = false;
                // Mass 0.1, no drag and no gravity, so it keeps the speed it is launched with.
                body.mass = 0.1f;
                body.drag = 0f;
                body.angularDrag = 0f;
                go.GetComponent<SphereCollider>().radius = radius;
                Projectile p = go.GetComponent<Projectile>();
                p.damage = damage;
                p.shieldDamage = shieldDamage;
                // One point of health and a damage multiplier of 1 for plain rounds; Rocket raises
                // both.
                p.health = 1;
                p.lifeTime = lifeTime;
                p.explosion = explosion;
                p.lightBullet = light;
                p.multiplier = 1;
                p.myCollider = go.GetComponent<SphereCollider>();
                return go.transform;
            }

            static Transform Rocket(string name, int damage, int shieldDamage, int lifeTime, ExplosionType explosion, float accel)
            {
                Transform t = Round(name, "Rocket", 8f, damage, shieldDamage, lifeTime, explosion, false);
                Projectile p = t.GetComponent<Projectile>();
                p.health = 20;
                p.multiplier = 2;
                p.alwaysShake = true;
                p.accel = true;
                p.accelDelay = 0.5f;
                // accelValue is acceleration times mass, a force: 150 × 0.1 = 15 for the rocket,
                // 100 × 0.1 = 10 for the light rocket.
                p.accelValue = accel * t.rigidbody.mass;
                // TrailLoc sits 3 behind the centre.
                Obj("TrailLoc", t).transform.localPosition = new Vector3(0f, 0f, -3f);
                return t;
            }

            // A round moved by its own ray each step (DualKineticGun's and PulseCannon's BulletControl).
            static Transform RaycastRound(string name, int damage, int shieldDamage, int lifeTime, ExplosionType explosion)
            {
                // Only a NetworkView and BulletControl, no collider or rigidbody, with the tag and
                // layer of the other bullets.
                GameObject go = Prefab(name, typeof(NetworkView), typeof(BulletControl));
                go.tag = "Bullet";
                go.layer = BulletLayer;
                BulletControl b = go.GetComponent<BulletControl>();
                b.bulletDamage = damage;
                b.bulletShieldDamage = shieldDamage;
                b.lifeTime = lifeTime;
                b.bulletExplosion = explosion;
                return go.transform;
            }

            static Transform BeamPrefab(string name, float inner, float outer)
            {
                // Four line renderers (hit and miss, each outer and inner) and three lights are
                // children; the hit particles are a separate prefab named after the beam with "
                // Hit".
                GameObject go = Prefab(name, typeof(AudioSource), typeof(BeamControl));
                Transform t = go.transform;
                BeamControl beam = go.GetComponent<BeamControl>();
                beam.hitChild = Add<LineRenderer>("Hit Outer", t);
                beam.hitInner = Add<LineRenderer>("Hit Inner", t);
                beam.missChild = Add<LineRenderer>("Miss Outer", t);
                beam.missInner = Add<LineRenderer>("Miss Inner", t);
                beam.lightStart = Add<Light>("Light Start", t);
                beam.lightEnd = Add<Light>("Light End", t);
                beam.lightMid = Add<Light>("Light Mid", t);
                beam.hitParticles = Prefab<ParticleSystem>(name + " Hit");
                beam.maxInnerWidth = inner;
                beam.maxOuterWidth = outer;
                return t;
            }

            static Transform GuidedMissile(string name, int damage, int speed)
            {
                GameObject go = Prefab(name, typeof(NetworkView), typeof(Rigidbody), typeof(SphereCollider), typeof(MissileControl), typeof(MissileCollision));
                go.tag = "Missile";
                // On the ray-pass layer, unlike the rounds on 11.
                go.layer = RayPassLayer;
                Rigidbody body = go.GetComponent<Rigidbody>();
                body.useGravity = false;
                body.mass = 1f;
                body.drag = 0f;
                go.GetComponent<SphereCollider>().radius = 4f;
                MissileControl control = go.GetComponent<MissileControl>();
                control.missileSpeed = speed;
                // Every guided missile shares lifetime 8, delay 0.5, maxDegreesDelta 2 and health
                // 30; only speed and damage vary.
                control.lifetime = 8;
                control.delayTime = 0.5f;
                control.maxDegreesDelta = 2f;
                MissileCollision collision = go.GetComponent<MissileCollision>();
                collision.missileDamage = damage;
                collision.missileHealth = 30;
                // More than 200 damage gives the heavy explosion: 350 heavy, 150 light.
                collision.missileExplosion = damage > 200 ? ExplosionType.H_MISSILE : ExplosionType.L_MISSILE;
                LockSounds beeps = go.AddComponent<LockSounds>();
                beeps.control = control;
                beeps.lockAudio = go.AddComponent<AudioSource>();
                // The lock beep is a clip 0.1 long on the missile's own AudioSource.
                beeps.lockAudio.clip = Clip("lock beep", 0.1f);
                Obj("TrailLoc", go.transform).transform.localPosition = new Vector3(0f, 0f, -3f);
                return go.transform;
            }

            // The TV missile: a Projectile steered by TVControl; its DestroyThis hands control back
            // through TVControl.ReleaseControls.
            static Transform TVGuidedMissile()
            {
                GameObject go = Prefab("TV Missile", typeof(NetworkView), typeof(Rigidbody), typeof(SphereCollider), typeof(Projectile), typeof(TVControl));
                go.tag = "Missile";
                go.layer = RayPassLayer;
                Rigidbody body = go.GetComponent<Rigidbody>();
                body.useGravity = false;
                // Mass 25 and drag 1, against the guided missile's 1 and 0.
                body.mass = 25f;
                body.drag = 1f;
                go.GetComponent<SphereCollider>().radius = 5f;
                TVControl control = go.GetComponent<TVControl>();
                control.thrustPower = 5000;
                control.maxSpeed = 200;
                Projectile p = go.GetComponent<Projectile>();
                p.damage = 600;
                p.shieldDamage = 200;
                p.health = 40;
                p.lifeTime = 15;
                p.multiplier = 2;
                p.alwaysShake = true;
                p.aimToVelocity = false;
                p.explosion = ExplosionType.H_MISSILE;
                p.preDestroyScript = control;
                // The method is named by string, so it must match the method name on TVControl
                // exactly.
                p.preDestroyFunction = "ReleaseControls";
                p.myCollider = go.GetComponent<SphereCollider>();
                // The missile's own camera, made disabled by Cam like every other.
                Cam("MissileCam", go.transform, new Vector3(0f, 1f, -6f));
                Obj("TrailLoc", go.transform).transform.localPosition = new Vector3(0f, 0f, -4f);
                return go.transform;
            }

            static Transform Mine(string name, bool tracking)
            {
                GameObject go = Prefab(name, typeof(NetworkView), typeof(Rigidbody), typeof(SphereCollider), typeof(MineCollision), typeof(TimeToLive));
                go.tag = "Mine";
                Rigidbody body = go.GetComponent<Rigidbody>();
                body.useGravity = false;
                body.mass = 5f;
                body.drag = 1f;
                go.GetComponent<SphereCollider>().radius = 6f;
                MineCollision mine = go.GetComponent<MineCollision>();
                mine.tracking = tracking;
                // Tracking mines do 500 damage and proximity mines 350; both have health 30 and a
                // blast radius of 150.
                mine.damage = tracking ? 500 : 350;
                mine.health = 30;
                mine.explosionRadius = 150f;
                // Must equal the minelayer's shipName, which Hull takes from the name MineCorvette
                // passes, "Minelayer Corvette".
                mine.shipType = "Minelayer Corvette";
                mine.explosion = tracking ? ExplosionType.MINE_TRACK : ExplosionType.MINE_PROXY;
                // Gone after 180.
                go.GetComponent<TimeToLive>().lifeTime = 180f;
                // The reach within which it closes on or goes off at an enemy; no ray stops at it
                // (ShipInfo.PreExplode looks for its own hull with the default layers).
                GameObject reach = Obj("Reach", go.transform, typeof(SphereCollider));
                reach.layer = IgnoreRaycastLayer;
                // The reach's radius matches explosionRadius, 150.
                reach.GetComponent<SphereCollider>().radius = 150f;
                reach.GetComponent<SphereCollider>().isTrigger = true;
                Add<ParticleSystem>("Glow", go.transform);
                return go.transform;
            }

            static Transform Trail(string name)
            {
                GameObject go = Prefab(name, typeof(TrailRenderer), typeof(TrailControl));
                go.tag = "Trail";
                // Every trail prefab is tagged "Trail" and has destroyDelay 2.
                go.GetComponent<TrailControl>().destroyDelay = 2f;
                return go.transform;
            }

            static Transform DeathCam()
            {
                GameObject go = Prefab("Death Cam", typeof(NetworkView), typeof(Camera), typeof(AudioListener), typeof(DeathCamScript));
                go.tag = "DeathCam";
                // Made with camera and listener off.
                go.GetComponent<Camera>().enabled = false;
                go.GetComponent<AudioListener>().enabled = false;
                return go.transform;
            }
        }
    }
}
