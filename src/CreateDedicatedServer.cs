/*
 * Hosts a game server, either as a dedicated server from serverProperties.txt or from values typed
 * into UI labels. Awake starts a NAT connection test and disables the create button. Update polls
 * TestConnection until the test is done or testingTimeout runs out, then either starts the
 * dedicated server from file or enables the button again. Both hosting paths store settings in
 * PlayerPrefs, initialize the server with the useNat flag the test chose, register with the master
 * server under the game name plus version, and load Assault. MakeWindow and MakeClientWindow draw
 * GUILayout content for retesting, hosting, refreshing and joining.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class CreateDedicatedServer : MonoBehaviour
{
    public string gameName;
    public UILabel versionLabel;
    public int serverPort;
    public bool loadSettingFromFile;
    public UILabel descLabel;
    public UILabel playersLabel;
    public UILabel sectorsLabel;
    public UILabel asteroidsLabel;
    public UILabel cloudsLabel;
    public UILabel resourcesLabel;
    public UILabel gravWellsLabel;
    private float timeoutHostList;
    private float lastHostListRequest;
    private float hostListRefreshTimeout;
    private ConnectionTesterStatus connectionTestResult;
    private bool filterNATHosts;
    /// <summary>
    /// Set while a NAT punchthrough probe runs after a blocked public port; timer holds the time
    /// when that probe gives up.
    /// </summary>
    private bool probingPublicIP;
    private bool doneTesting;
    private float timer;
    /// <summary>
    /// Set only by TestConnection results and passed to every InitializeServer call here; it stays
    /// false until a result sets it.
    /// </summary>
    private bool useNat;
    object windowRect;
    object serverListRect;
    private bool hideTest;
    private string testMessage;
    /// <summary>
    /// When false the host takes a player slot, so OnClick lowers the connection limit by one.
    /// </summary>
    public bool dedicated;
    public UILabel buttonlabel;
    public UIButton createButton;
    /// <summary>
    /// Seconds after Awake that Update keeps polling the connection test.
    /// </summary>
    public float testingTimeout;
    public float testStart;

    public CreateDedicatedServer()
    {
        gameName = "BattleOfTauCeti";
        // Default port, replaced by the port line when settings come from file.
        serverPort = 25001;
        // Starting at -1000 puts realtimeSinceStartup past lastHostListRequest plus 10 at the
        // first MakeWindow draw, so a host list is requested at once.
        lastHostListRequest = -1000f;
        hostListRefreshTimeout = 10f;
        connectionTestResult = ConnectionTesterStatus.Undetermined;
        testMessage = "Undetermined NAT capabilities";
        testingTimeout = 5f;
    }

    public virtual void Start()
    {
    }

    public virtual void OnFailedToConnectToMasterServer(NetworkConnectionError info)
    {
        Debug.Log(info);
    }

    public virtual void OnFailedToConnect(NetworkConnectionError info)
    {
        Debug.Log(info);
    }

    public virtual void Awake()
    {
        Start();
        // TestConnection is asynchronous: this call starts the test, and Update keeps calling it
        // until a final status comes back.
        connectionTestResult = Network.TestConnection();
        if (Network.HavePublicAddress())
            Debug.Log("This machine has a public IP address");
        else
            Debug.Log("This machine has a private IP address");
        // Both references must be assigned before the button is touched; without them Awake skips
        // the UI change.
        if (buttonlabel && createButton)
        {
            buttonlabel.text = "Testing\nConnection....";
            createButton.collider.enabled = false;
        }
        // Marks the start of the testingTimeout window used by Update.
        testStart = Time.time;
    }

    public virtual void Update()
    {
        // Polling stops on doneTesting or after testingTimeout seconds, whichever comes first;
        // with timeout 5 and a test stuck on Undetermined, it stops 5 s after Awake. In the file
        // branch that follows, Update calls StartDedicatedServer on each frame that reaches it.
        if (!doneTesting && Time.time - testStart < testingTimeout)
            TestConnection();
        else if (loadSettingFromFile)
            StartDedicatedServer();
        else
        {
            // Runs every frame after testing when settings do not come from file, so the button
            // becomes usable even when the test failed or timed out.
            buttonlabel.text = "Create";
            createButton.collider.enabled = true;
        }
    }

    public virtual void StartDedicatedServer()
    {
        FileInfo serverPropertiesFile = null;
        StreamReader serverProperties = null;
        // serverProperties.txt format is as follows, one key=value pair per line
        // servername=
        // maxPlayers=int
        // sectorGenerator=int
        // asteroidGenerator=int
        // cloudGenerator=int
        // gravWellGenerator=int
        // startingResources=int
        // port=int
        // defaultBots=int

        serverPropertiesFile = new FileInfo(Application.dataPath + "/serverProperties.txt");
        // The file is looked up next to the game data, under Application.dataPath.
        if (null != serverPropertiesFile && serverPropertiesFile.Exists)
            serverProperties = serverPropertiesFile.OpenText();
        string servername = null;
        int serverMaxPlayer = 0;
        if (null == serverProperties)
            Debug.Log("serverProperties.txt not found or not readable");
        else try
        {
            char EQUALS = '='; // splits key and value in serverProperties.txt
            // Lines are read strictly in the order listed above. Keys are ignored, and only the
            // text after the first '=' is kept, so "port=25001" gives 25001.
            servername = serverProperties.ReadLine().Split(EQUALS)[1];
            // TryParse gives 0 for a malformed number instead of throwing, so a bad maxPlayers
            // line gives a server limit of 0.
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverMaxPlayer);
            int serverSectorGen;
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverSectorGen);
            int serverAsteroidGen;
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverAsteroidGen);
            int serverCloudGen;
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverCloudGen);
            int serverGravWells;
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverGravWells);
            int serverStartingRes;
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverStartingRes);
            // A bad port line sets serverPort to 0, replacing the 25001 default.
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverPort);
            int serverDefaultBots;
            int.TryParse(serverProperties.ReadLine().Split(EQUALS)[1], out serverDefaultBots);


            // Uses the same keys OnClick fills from the UI, except that ServerPlayers is not
            // written here and DefaultBots is written only here.
            PlayerPrefs.SetString("ServerDesc", servername);
            PlayerPrefs.SetInt("ServerSectors", serverSectorGen);
            PlayerPrefs.SetInt("ServerAsteroids", serverAsteroidGen);
            PlayerPrefs.SetInt("ServerClouds", serverCloudGen);
            PlayerPrefs.SetInt("ServerGravWells", serverGravWells);
            PlayerPrefs.SetInt("ServerStartingRes", serverStartingRes);
            PlayerPrefs.SetInt("DefaultBots", serverDefaultBots);
        }
        // A file that is short or lacks a separator throws above; it is closed all the same.
        finally { serverProperties.Close(); }
        // No server is started when the file could not be opened.
        if (null == serverProperties)
            return;

        //fire up server
        string finalGameName = gameName + "-" + versionLabel.text;
        Application.LoadLevel("Assault");
        Network.InitializeServer(serverMaxPlayer, serverPort, useNat);
        // Marks this host as dedicated in its master server registration.
        MasterServer.dedicatedServer = true;
        MasterServer.RegisterHost(finalGameName, servername, "Assault");
    }

    public virtual void OnClick()
    {
        // Clicks count only while this object's collider is enabled.
        if (this.collider.enabled)
        {
            // fail gathers the result of every field, so valid fields are saved even when another
            // one is bad, but the server starts only if all seven pass.
            bool fail = false;
            int tempInt;
            // An empty description counts as a failure.
            if (0 < descLabel.text.Length)
                PlayerPrefs.SetString("ServerDesc", descLabel.text);
            else
                fail = true;
            int setPlayers;
            if (int.TryParse(playersLabel.text, out setPlayers))
                PlayerPrefs.SetInt("ServerPlayers", setPlayers);
            else
                fail = true;
            if (int.TryParse(sectorsLabel.text, out tempInt))
                PlayerPrefs.SetInt("ServerSectors", tempInt);
            else
                fail = true;
            if (int.TryParse(asteroidsLabel.text, out tempInt))
                PlayerPrefs.SetInt("ServerAsteroids", tempInt);
            else
                fail = true;
            if (int.TryParse(cloudsLabel.text, out tempInt))
                PlayerPrefs.SetInt("ServerClouds", tempInt);
            else
                fail = true;
            if (int.TryParse(resourcesLabel.text, out tempInt))
                PlayerPrefs.SetInt("ServerStartingRes", tempInt);
            else
                fail = true;
            if (int.TryParse(gravWellsLabel.text, out tempInt))
                PlayerPrefs.SetInt("ServerGravWells", tempInt);
            else
                fail = true;
            if (!fail)
            {
                // A non-dedicated host plays too and takes one slot: 8 typed players give
                // InitializeServer a limit of 7 connections.
                if (!dedicated)
                    setPlayers--;
                string finalGameName = gameName + "-" + versionLabel.text;
                Network.InitializeServer(setPlayers, serverPort, useNat);
                // Unlike the file path, this follows the dedicated field, so a listen server
                // registers as non-dedicated.
                MasterServer.dedicatedServer = dedicated;
                MasterServer.RegisterHost(finalGameName, descLabel.text, "Assault");
                Application.LoadLevel("Assault");
            }
            else
                Debug.LogError("Error creating server!");
        }
    }

    public virtual void TestConnection()
    {
        // Start/Poll the connection test, report the results in a label and
        // react to the results accordingly
        connectionTestResult = Network.TestConnection();
        switch (connectionTestResult)
        {
            case ConnectionTesterStatus.Error:
                // Problem determining NAT capabilities
                testMessage = "Problem determining NAT capabilities";
                doneTesting = true;
                break;
            case ConnectionTesterStatus.Undetermined:
                // Undetermined NAT capabilities
                testMessage = "Undetermined NAT capabilities";
                // Undetermined means the test is still running, so Update keeps polling.
                doneTesting = false;
                break;
            case ConnectionTesterStatus.PublicIPIsConnectable:
                testMessage = "Directly connectable public IP address.";
                useNat = false;
                doneTesting = true;
                break;
            case ConnectionTesterStatus.PublicIPPortBlocked:
                // Non-connectble public IP address (port blocked),
                // running a server is impossible.
                testMessage = "Non-connectble public IP address (port " + serverPort +
                    " blocked), running a server is impossible.";
                // After a blocked public port, a NAT probe starts once and gets ten seconds; if
                // the port is still blocked after that, NAT is turned on and testing ends. With
                // the default testingTimeout of 5, Update stops polling before those ten seconds
                // pass.
                useNat = false;
                // If no NAT punchthrough test has been performed on this public
                // IP, force a test
                if (!probingPublicIP)
                {
                    Debug.Log("Testing if firewall can be circumvented");
                    connectionTestResult = Network.TestConnectionNAT();
                    probingPublicIP = true;
                    timer = Time.time + 10;
                }
                // NAT punchthrough test was performed but we still get blocked
                else if (Time.time > timer)
                {
                    probingPublicIP = false; 		// reset
                    useNat = true;
                    doneTesting = true;
                }
                break;
            case ConnectionTesterStatus.PublicIPNoServerStarted:
                // Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.
                testMessage = "Public IP address but server not initialized, it must be started to check server accessibility. Restart " +
                    "connection test when ready.";
                // doneTesting is left as it was, so polling goes on until the timeout.
                break;
            case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
                // Limited NAT punchthrough capabilities. Cannot connect to
                // all types of NAT servers. Running a server is ill advised.
                Debug.Log("LimitedNATPunchthroughPortRestricted");
                testMessage = "Limited NAT punchthrough capabilities. Cannot " +
                    "connect to all types of NAT servers.";
                useNat = true;
                doneTesting = true;
                break;
            case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
                // Limited NAT punchthrough capabilities. Cannot connect to
                // all types of NAT servers. Running a server is ill advised.
                Debug.Log("LimitedNATPunchthroughSymmetric");
                testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server " +
                    "is ill adviced as not everyone can connect.";
                useNat = true;
                doneTesting = true;
                break;
            case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
            case ConnectionTesterStatus.NATpunchthroughFullCone:
                Debug.Log("NATpunchthroughAddressRestrictedCone || NATpunchthroughFullCone");
                testMessage = "NAT punchthrough capable. Can connect to all " +
                    "servers and receive connections from all clients. Enabling " +
                    "NAT punchthrough functionality.";
                useNat = true;
                doneTesting = true;
                break;
            default:
                // This branch also leaves doneTesting unchanged.
                testMessage = "Error in test routine, got " + connectionTestResult;
                break;
        }
    }

    public virtual void MakeWindow(int id)
    {
        // hideTest hides only the test message and the retest button; the host controls below are
        // always drawn.
        hideTest = GUILayout.Toggle(hideTest, "Hide test info");
        if (!hideTest)
        {
            GUILayout.Label(testMessage);
            if (GUILayout.Button("Retest connection"))
            {
                Debug.Log("Redoing connection test");
                probingPublicIP = false;
                doneTesting = false;
                // Passing true forces a new test rather than returning the cached result. Clearing
                // doneTesting lets Update poll again, but only while testingTimeout since Awake
                // has not run out.
                connectionTestResult = Network.TestConnection(true);
            }
        }
        if (Network.peerType == NetworkPeerType.Disconnected)
        {
            // We are currently disconnected: Not a client or host
            GUILayout.BeginHorizontal();
            GUILayout.Space(10);
            if (GUILayout.Button("Start Server"))
            {
                // Unlike OnClick, this button uses a fixed limit of 32 and registers under the
                // bare game name, without the version.
                Network.InitializeServer(32, serverPort, useNat);
                MasterServer.RegisterHost(gameName, "stuff", "l33t game for all");
            }
            // Request a new host list from the master master server
            if (GUILayout.Button("Refresh available Servers") || Time.realtimeSinceStartup > lastHostListRequest + hostListRefreshTimeout)
            {
                // The list is requested on the button or every hostListRefreshTimeout (10) seconds
                // while disconnected. The reply arrives later, and MakeClientWindow reads it
                // through PollHostList.
                MasterServer.RequestHostList(gameName);
                lastHostListRequest = Time.realtimeSinceStartup;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        else
        {
            // We are currently either connected or host
            if (GUILayout.Button("Disconnect"))
            {
                Network.Disconnect();
                MasterServer.UnregisterHost();
            }
            GUILayout.FlexibleSpace();
        }
        // A rect larger than the window makes the whole window a drag handle.
        GUI.DragWindow(new Rect(0, 0, 1000, 1000));
    }

    public virtual void MakeClientWindow(int id)
    {
        const int leftAlignment = 5;
        GUILayout.Space(leftAlignment);
        // Get available hosts from the Unity master server
        HostData[] hostD = MasterServer.PollHostList();
        foreach (HostData host in hostD)
        {
            GUILayout.BeginHorizontal();
            int spacing = 5;
            // With the NAT filter enabled, hosts that need NAT punchthrough
            // are not shown.
            if (!filterNATHosts || !host.useNat)
            {
                // Available host found in the host list
                string hostInfo = host.connectedPlayers + "/" + host.playerLimit;
                GUILayout.Label(host.gameName);
                GUILayout.Space(spacing);
                GUILayout.Label(hostInfo);
                GUILayout.Space(spacing);
                string ip = string.Empty;
                if (host.useNat)
                {
                    GUILayout.Label("NAT");
                    GUILayout.Space(spacing);
                }
                // Print all available IP adresses to the host entry
                foreach (string i in host.ip)
                    ip += i + ":" + host.port + " ";
                // Lists every address of the host with the shared port, separated by spaces.
                GUILayout.Label(ip);
                GUILayout.Space(spacing);
                GUILayout.Label(host.comment);
                GUILayout.Space(spacing);
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Connect"))
                    Network.Connect(host);
            }
            GUILayout.EndHorizontal();
        }
    }

    public virtual void Main() { }
}
