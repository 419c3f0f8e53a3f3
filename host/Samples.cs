// The sample scripts' own small levels (--level Castles, AuthServer, "Main (JS)"), each built with the
// objects, names, tags and inspector values those scripts read, and a status line every 5 s.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using static GameHost.Scene;

namespace GameHost
{
    public static partial class Levels
    {
        // The networked sample's companion, which Program.Connect points at the server.
        public static SampleNetwork Sample;

        /// <summary>
        /// Levels are found by these exact names, so "--level" must give "Main (JS)" with its space
        /// and brackets; each builder runs only when its level loads.
        /// </summary>
        static void RegisterSamples()
        {
            Host.RegisterLevel("Castles", BuildCastles);
            Host.RegisterLevel("AuthServer", BuildAuthServer);
            Host.RegisterLevel("Main (JS)", BuildJs);
        }

        /// <summary>
        /// Each sample level gets one "Status" object whose SampleStatus calls report on a timer
        /// and logs what it returns.
        /// </summary>
        static void Status(Func<string> report) { Obj("Status").AddComponent<SampleStatus>().report = report; }

        static void BuildCastles()
        {
            GameObject cam = Obj("Main Camera", null, typeof(Camera), typeof(FollowTarget));
            cam.tag = "MainCamera";
            // The castle prefab's NetworkView observes its own transform; castlePrefab and
            // playerPrefab below are both prefabs outside the scene.
            GameObject castle = Prefab("Castle", typeof(NetworkView), typeof(MeshRenderer), typeof(BoxCollider), typeof(CastleLogic));
            castle.networkView.observed = castle.transform;
            CastlesNetworkInit init = Obj("Castles", null, typeof(NetworkView)).AddComponent<CastlesNetworkInit>();
            init.castlePrefab = castle.transform;
            init.playerPrefab = Prefab("Invisible Player").transform;
            init.maxPlayers = 2;
            // SampleNetwork goes on the same object as CastlesNetworkInit, so its SendMessage of
            // "OnNetworkLoadedLevel" reaches that component; loadedLevel is what makes it send.
            Sample = init.gameObject.AddComponent<SampleNetwork>();
            Sample.loadedLevel = true;
            // One entry per CastleLogic: its name, its material's colour and its height as the y
            // of its local scale.
            Status(() => "Castles: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType(typeof(CastleLogic)).Cast<CastleLogic>()
                .Select(c => c.name + " " + c.renderer.material.color + " height " + c.transform.localScale.y)));
        }

        static void BuildAuthServer()
        {
            Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            // Here SampleNetwork shares its object with AuthServerNetworkLogic and loadedLevel
            // stays false, so it only starts or joins the network.
            Sample = Obj("AuthServer", null, typeof(AuthServerNetworkLogic)).AddComponent<SampleNetwork>();
            GameObject person = Obj("Person", null, typeof(NetworkView), typeof(Animation), typeof(ThirdPersonController));
            person.networkView.observed = person.transform;
            person.GetComponent<ThirdPersonController>().isControllable = true;
            person.AddComponent<AuthServerPersonAnimation>();
            person.AddComponent<NetworkSyncAnimation>();
            // The report names the first of these clips the person's animation is playing; with
            // none playing FirstOrDefault gives null, which concatenates as nothing.
            string[] clips = { "idle", "walk", "run", "jump", "jumpfall", "jumpcapefly", "ledgefall", "jumpland" };
            Status(() => "Person plays " + clips.FirstOrDefault(person.animation.IsPlaying));
        }

        static void BuildJs()
        {
            GameObject cam = Obj("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            // The camera stands at (0, 2, -10) looking along +z, toward the boss at z = 30 and the
            // asteroids at z = 40.
            cam.transform.position = new Vector3(0, 2, -10);

            GameObject decals = Prefab("Decals", typeof(DS_Decals));
            decals.GetComponent<DS_Decals>().uvRectangles = new[] { new Edelweiss.DecalSystem.UVRectangle(), new Edelweiss.DecalSystem.UVRectangle() };
            GameObject player = Obj("Player", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider));
            player.GetComponent<SphereCollider>().radius = 2;
            // SampleShot draws decals only on objects carrying ShieldDecals, so the player is the
            // shots' one target.
            player.AddComponent<ShieldDecals>().decalsPrefab = decals;

            GameObject bullet = Prefab("Bullet", typeof(SphereCollider), typeof(Rigidbody), typeof(SampleShot));
            // A trigger sphere on a kinematic body: the shot raises OnTriggerEnter in SampleShot
            // while its own Translate, not physics, moves it.
            bullet.GetComponent<SphereCollider>().isTrigger = bullet.rigidbody.isKinematic = true;
            GameObject boss = Obj("Boss", null, typeof(MeshRenderer));
            boss.transform.position = new Vector3(-10, 0, 30);
            // Euler (0, 90, 0) turns the boss's forward from +z to +x.
            boss.transform.rotation = Quaternion.Euler(0, 90, 0);
            Boss_js js = boss.AddComponent<Boss_js>();
            js.bulletPrefab = bullet;
            js.playerTransform = player.transform;

            GameObject restart = Obj("Restart", null, typeof(BoxCollider));
            // The reset text is a top-level object of its own, not a child of "Restart".
            restart.AddComponent<Restart_js>().resetText = Add<GUIText>("Reset Text");

            GameObject water = Obj("Water", null, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(WaterSpume));
            water.transform.position = new Vector3(10, -5, 0);
            // The water box, 20 by 4 by 20 centred at y = -5, has its top at y = -3; the ball
            // starts at (10, 5, 0), 8 above it.
            water.GetComponent<BoxCollider>().size = new Vector3(20, 4, 20);
            GameObject ball = Obj("Ball", null, typeof(SphereCollider), typeof(Rigidbody));
            ball.transform.position = new Vector3(10, 5, 0);

            Obj("LifeBar", null, typeof(MeshRenderer), typeof(LifeBar));
            Texture[] textures = { new Texture { name = "Rock" }, new Texture { name = "Ice" } };
            Type[] moves = { typeof(Ast_moveThis), typeof(Ast_moveThisAdvanced), typeof(Ast_destroyThisTimed) };
            // Three asteroids at x = -20, -10 and 0, each with the same texture pair and the
            // rotation script, and the i-th with moves[i] as its movement script.
            for (int i = 0; i < 3; i++)
            {
                GameObject ast = Obj("Asteroid " + (i + 1), null, typeof(MeshRenderer));
                ast.transform.position = new Vector3(-20 + 10 * i, 10, 40);
                ast.AddComponent<Ast_GetRandomTexture>().textures = textures;
                ast.AddComponent<Ast_rotateThis>();
                ast.AddComponent(moves[i]);
            }
            // Counts objects tagged "Enemy", sums the projectors over every decals mesh of every
            // DS_Decals, counts foam entries with positive intensity, counts Ast_rotateThis
            // components, and reads the life bar material's "_Cutoff" to two decimals.
            Status(() => "Main (JS): bullets " + GameObject.FindGameObjectsWithTag("Enemy").Length
                + ", decals " + UnityEngine.Object.FindObjectsOfType(typeof(DS_Decals)).Cast<DS_Decals>().Sum(d => d.decalsMeshes.Sum(m => m.projectors.Count))
                + ", foam " + water.GetComponent<WaterSpume>().foam.Count(f => f.intensity > 0)
                + ", asteroids " + UnityEngine.Object.FindObjectsOfType(typeof(Ast_rotateThis)).Length
                + ", life bar cutoff " + GameObject.Find("LifeBar").renderer.material.GetFloat("_Cutoff").ToString("0.00"));
        }
    }

    // What the samples' missing companion did: it starts the server on the port of the data folder's
    // serverProperties.txt (or joins connectTo, whose port may be given), then tells the level it has loaded.
    public class SampleNetwork : MonoBehaviour
    {
        /// <summary>
        /// Empty starts a server; otherwise "host" or "host:port" to join.
        /// </summary>
        public string connectTo;
        public bool loadedLevel;

        /// <summary>
        /// The port comes from the first line starting "port=": "port=26000" gives 26000 through
        /// Substring(5); without the file or such a line it is 25001. A server takes up to 4
        /// connections, without NAT; a join whose connectTo has no ":port" uses that same port.
        /// </summary>
        void Start()
        {
            string file = System.IO.Path.Combine(Host.DataPath, "serverProperties.txt");
            string line = File.Exists(file) ? File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith("port=")) : null;
            int port = line == null ? 25001 : int.Parse(line.Substring(5));
            string[] address = connectTo.Split(':');
            if (connectTo == "") Network.InitializeServer(4, port, false);
            else Network.Connect(address[0], address.Length > 1 ? int.Parse(address[1]) : port);
            // Sent after the network call, to every component on this object.
            if (loadedLevel) SendMessage("OnNetworkLoadedLevel");
        }
    }

    public class SampleStatus : MonoBehaviour
    {
        public Func<string> report;
        float next;

        /// <summary>
        /// The first report is 5 s after Start: starting at 0.02 s gives reports at 5.02, 10.02 and
        /// so on.
        /// </summary>
        void Start() { next = Time.time + 5f; }
        void Update()
        {
            if (Time.time < next) return;
            // Stepping next by 5 instead of from now keeps the schedule fixed; after a long pause
            // each Update logs once until next catches up.
            next += 5f;
            Debug.Log(report());
        }
    }

    // The sample's shot: flies forward, sprays a decal on a shield it hits, and is gone after 4 s.
    public class SampleShot : MonoBehaviour
    {
        /// <summary>
        /// Units per second along the shot's own forward axis.
        /// </summary>
        public float speed = 20f;

        /// <summary>
        /// The 4 s life is set as it starts, whether or not it hits.
        /// </summary>
        void Start() { Destroy(gameObject, 4f); }
        void Update() { transform.Translate(Vector3.forward * speed * Time.deltaTime); }
        void OnTriggerEnter(Collider other)
        {
            ShieldDecals shield = other.GetComponent<ShieldDecals>();
            // Colliders without ShieldDecals are passed through, and the shot flies on.
            if (shield == null) return;
            // The hit object's MeshRenderer is passed along; the shot is destroyed only after the
            // decal is drawn.
            shield.DrawDecal(transform.position, transform.rotation, other.GetComponent<MeshRenderer>());
            Destroy(gameObject);
        }
    }
}
