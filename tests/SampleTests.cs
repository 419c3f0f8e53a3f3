/*
 * Runs the bundled sample levels, some against other game processes started as peers. In Castles,
 * each peer sees both castles in their owners' colours and watches the other one grow, and a taken
 * colour is replaced for a later joiner. In AuthServer, one peer sees the other's person play its
 * run animation. The JS level's boss, foam, asteroids, decals, restart, dampening and foam mesh
 * are checked. Load makes the data folder through the main menu before loading a level, so spawned
 * peers can share it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GameHost;
using UnityEngine;
using Xunit;

// The sample scripts in their own levels, as `host --level NAME` runs them.
public class SampleTests
{
    // A sample level here, after the data folder (with its port) is made.
    static void Load(string level)
    {
        TestGame.MainMenu(false, port => TestGame.Properties(port));
        Host.LoadLevel(level);
    }

    // The host's colour reaches the client before the host's buffered castle does; each castle's
    // network view observes its transform, so each peer sees the other's castle grow.
    [Fact]
    public void TwoCastlesPeersSeeBothCastlesInTheirPlayersColours()
    {
        Load("Castles");
        StringWriter serverLog = new StringWriter();
        using Process server = TestGame.Peer(serverLog, "--seconds", "60", "--data", TestGame.Folder, "--level", "Castles");
        try
        {
            // The peer gets two seconds of real time to start before this side is pointed at it.
            Thread.Sleep(2000);
            Levels.Sample.connectTo = "127.0.0.1";
            // Sorted by name, the local Castle(Clone) comes first and the peer's
            // Castle(Clone)Remote second.
            Func<CastleLogic[]> castles = () => TestGame.All<CastleLogic>().OrderBy(c => c.name).ToArray();
            Assert.True(TestGame.RunPaced(() => castles().Length == 2, 30f), "both castles spawned");
            Assert.Equal(new[] { Color.green, Color.yellow }, castles().Select(c => c.renderer.material.color));
            Assert.Equal("Castle(Clone)Remote", castles()[1].name);
            Host.PressButton("Grow Castle");
            Host.Step();
            // One press of Grow Castle makes the local castle 2 high.
            Assert.Equal(2f, castles()[0].transform.localScale.y);
            // Two grow commands typed to the peer take its castle to a height of 3.
            server.StandardInput.WriteLine("gui Grow Castle\ngui Grow Castle");
            server.StandardInput.Flush();
            Assert.True(TestGame.RunPaced(() => castles()[1].transform.localScale.y == 3f, 15f), "the host's castle grown here");
            // The castle's y position follows its height: 3 × 0.66.
            Assert.Equal(3f * 0.66f, castles()[1].transform.position.y, 4);
            Assert.True(TestGame.RunPaced(() => { lock (serverLog) return serverLog.ToString().Contains("Castles: Castle(Clone) RGBA(1.000, 0.922, 0.016, 1.000) height 3, Castle(Clone)Remote RGBA(0.000, 1.000, 0.000, 1.000) height 2"); }, 15f));
        }
        finally { server.Kill(); server.WaitForExit(); }
    }

    // Two joiners both keep the colour choice's first entry, green: the second is given a free one.
    [Fact]
    public void AColourAlreadyTakenIsReplacedByAFreeOne()
    {
        Load("Castles");
        CastlesNetworkInit init = GameObject.Find("Castles").GetComponent<CastlesNetworkInit>();
        init.maxPlayers = 3;
        // This process must be serving before the two joiners are started.
        TestGame.RunPaced(() => Network.isServer, 5f);
        StringWriter log = new StringWriter();
        using Process first = TestGame.Peer(log, "--seconds", "60", "--data", TestGame.Folder, "--level", "Castles", "--connect", "127.0.0.1");
        using Process second = TestGame.Peer(log, "--seconds", "60", "--data", TestGame.Folder, "--level", "Castles", "--connect", "127.0.0.1");
        try
        {
            Assert.True(TestGame.RunPaced(() => init.playerList.length == 3, 30f), "both joined");
            // The host keeps yellow and the first joiner gets green; the second also asks for
            // green and gets black.
            Assert.Equal(new[] { Color.yellow, Color.green, Color.black }, init.playerList.Cast<CastlePlayer>().Select(p => p.color));
        }
        finally { first.Kill(); first.WaitForExit(); second.Kill(); second.WaitForExit(); }
    }

    [Fact]
    public void TheOtherPeerPlaysThePersonsClip()
    {
        Load("AuthServer");
        StringWriter clientLog = new StringWriter();
        TestGame.RunPaced(() => Network.isServer, 5f);
        using Process client = TestGame.Peer(clientLog, "--seconds", "60", "--data", TestGame.Folder, "--level", "AuthServer", "--connect", "127.0.0.1");
        try
        {
            // Holding Vertical at 1 makes the local person run, and the client must then log that
            // it plays run.
            Host.SetAxis("Vertical", 1f);
            GameObject person = GameObject.Find("Person");
            Assert.True(TestGame.RunPaced(() => person.animation.IsPlaying("run") && Network.connections.Length == 1, 20f));
            Assert.True(TestGame.RunPaced(() => { lock (clientLog) return clientLog.ToString().Contains("Person plays run"); }, 20f));
        }
        finally { client.Kill(); client.WaitForExit(); }
    }

    [Fact]
    public void TheJsLevelsBossFiresFoamRisesAsteroidsGoAndAClickRestarts()
    {
        Load("Main (JS)");
        Host.SetMousePosition(new Vector3(Screen.width / 4f, 0, 0));
        Host.Run(3f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Contains(GameObject.Find("Water").GetComponent<WaterSpume>().foam, f => f.intensity > 0);
        Assert.Equal(0.25f, GameObject.Find("LifeBar").renderer.material.GetFloat("_Cutoff"), 3);
        Host.Run(3f);
        Assert.Null(GameObject.Find("Asteroid 3"));
        // The single decal system's single mesh must hold projectors after six seconds.
        Assert.NotEmpty(TestGame.All<DS_Decals>().Single().decalsMeshes.Single().projectors);
        GameObject boss = GameObject.Find("Boss");
        GameObject.Find("Restart").SendMessage("OnMouseDown");
        Host.Step();
        // boss, held from before, is null once the old level is destroyed, while fresh Boss and
        // Asteroid 3 objects exist.
        Assert.True(boss == null && GameObject.Find("Boss") != null && GameObject.Find("Asteroid 3") != null, "the level was loaded again");
    }

    // A dampening of a half per second slows an asteroid per second, not per frame once a second has
    // gone; and each foam quad's two triangles face the same way.
    [Fact]
    public void AsteroidDampeningIsPerSecondAndFoamQuadsFaceOneWay()
    {
        Load("Main (JS)");
        Ast_moveThisAdvanced asteroid = GameObject.Find("Asteroid 2").GetComponent<Ast_moveThisAdvanced>();
        asteroid.dampening = 0.5f;
        Host.Run(3f);
        // After three seconds at a dampening of half per second, the speed must lie between 0.15
        // and 0.3.
        Assert.InRange(asteroid.translationSpeedY, 0.15f, 0.3f);
        Mesh foam = GameObject.Find("Water").GetComponent<MeshFilter>().mesh;
        Assert.NotEmpty(foam.triangles);
        float[] facing = Enumerable.Range(0, foam.triangles.Length / 3).Select(t =>
        {
            Vector3 a = foam.vertices[foam.triangles[t * 3]], b = foam.vertices[foam.triangles[t * 3 + 1]], c = foam.vertices[foam.triangles[t * 3 + 2]];
            // The sign of the normal's y gives each triangle's facing: a = (0,0,0), b = (0,0,1), c
            // = (1,0,0) gives (0,0,1) × (1,0,0) = (0,1,0), so sign +1.
            return Mathf.Sign(Vector3.Cross(b - a, c - a).y);
        }).ToArray();
        // Every triangle must share the first triangle's sign.
        Assert.All(facing, f => Assert.Equal(facing[0], f));
    }
}
