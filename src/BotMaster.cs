/*
 * Keeps the server's bot population in step with a target count and puts each bot into a ship.
 * SetBots compares humans plus bots against the target and calls AddBot or RemoveBot until the two
 * match. AddBot registers a new player over the network, then SpawnBot tries a free seat in a live
 * ship, then a seat in a pending ship, then requests a new ship chosen from the bot's resources.
 * botList is the shared record of bot ids: adding appends to it, removal drops entries and sends
 * RemovePlayerById, and taking any seat deducts its gunnerCost.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BotMaster : MonoBehaviour{
    public PlayerManager pManager;
    public GameRules rules;
    public TeamUI teamUI;
    
    bool botsEnabled = false;
    public string botCountString = "31";
    /// <summary>
    /// Target total of humans plus bots; SetBots overwrites it and ReplacePlayer reads it, and it
    /// stays 11 until SetBots first runs.
    /// </summary>
    int botCount =  11;
    int botsSpawned = 0;
    
    bool spawnFighters = true;
    bool spawnCorvettes = true;
    bool spawnFrigates = true;
    bool spawnCapitals = false;
    
    /// <summary>
    /// Suffix for the "Bot N" display name, raised on every AddBot and never lowered by removals,
    /// so names keep climbing.
    /// </summary>
    int botNumber = 1;
    
    /// <summary>
    /// Delay in seconds used by WaitThenSpawn before a bot is spawned.
    /// </summary>
    float botSpawnWait = 5f;
    /// <summary>
    /// Ids of the bots created here, in insertion order; the fallback removal in RemoveBot(team)
    /// takes index 0, the oldest bot.
    /// </summary>
    List<int> botList = new List<int>();
    
    public ShipLister shipLister;
    /// <summary>
    /// When a bot has at least 75 resources, this forces a capital pick instead of a random class
    /// roll.
    /// </summary>
    public bool alwaysCapital = true;
    
    public bool replaceBotsWithPlayers = true;
    
	// Use this for initialization
	virtual public void Start () {
        
        // Only a dedicated server seeds bots at start, using the saved "DefaultBots" preference,
        // or 32 when none is saved.
        if(Network.isServer && MasterServer.dedicatedServer)
        {
            int bots = PlayerPrefs.GetInt("DefaultBots", 32);
        
            //init bots
            SetBots(bots);
        }
	}
    
    virtual public void PlayerAdded(int team)
    {
        
        // A joining human displaces one bot, preferring one on the team joined, so the total stays
        // near the target.
        if(replaceBotsWithPlayers && botList.Count > 0)
        {
            RemoveBot(team);
        }
    }
    
    virtual public void SetBots(int num)
    {
        botCount = num;
        
        // Humans are counted only when replacing bots; otherwise this stays zero and num limits
        // bots alone.
        int humanPlayers = 0;
            
            if(replaceBotsWithPlayers)
            {
                // The team lists hold bots too, so subtracting botList.Count leaves humans; e.g.
                // 20 listed with 12 bots gives 8 humans, and num 16 removes 4 bots while num 24
                // adds 4.
                humanPlayers += pManager.teamOnePlayerInfo.Count + pManager.teamTwoPlayerInfo.Count - botList.Count;
            }
            //remove if we need less bots
            
        if(humanPlayers + botList.Count > num)
        {
            // The Count guard ends the loop once no bots are left, even if humans alone exceed the
            // target.
            while(humanPlayers + botList.Count > num && botList.Count > 0)
            {
                RemoveBot();
            }
        }
        
        else
        {
            // Each AddBot grows botList by one, so this ends after num minus current players
            // additions.
            while (humanPlayers + botList.Count < num)
            {
                //we need more bots
                AddBot();
            }
        }
    }
    
    virtual public void RemoveBot()
    {
        int team = 2;
        
        // Removes from the team with more listed players; a tie removes from team 2.
        if(pManager.teamOnePlayerInfo.Count > pManager.teamTwoPlayerInfo.Count) //team two has fewer
        {
            team = 1;
        }
        
        RemoveBot(team);
    }
    
    virtual public void RemoveBot(int team)
    {
        bool removed = false;
        
        // The break right after Remove keeps the foreach from advancing over the changed list.
        foreach(int botId in botList)
        {
            PlayerData pd = pManager.LookupPlayerWithoutTeam(botId);
                        
            if(pd.team == team)
            {
                // Buffered for all peers, so players who join later also see the removal.
                pManager.networkView.RPC("RemovePlayerById", RPCMode.AllBuffered, botId );
                botList.Remove(botId);
                removed = true;
                break;
            }
        }
        
        // With no bot on that team, the oldest bot from either team is removed instead, unless its
        // id is 0.
        if(!removed && botList[0] != 0)
        {
            pManager.networkView.RPC("RemovePlayerById", RPCMode.AllBuffered, botList[0] );
            botList.Remove(botList[0]);
        }
        
    }
    
    virtual public void RemoveBots()
    {
        foreach(int botId in botList)
        {
            pManager.networkView.RPC("RemovePlayerById", RPCMode.AllBuffered, botId );
        }

        // Assigning a new list after the loop resets the count that SetBots and ReplacePlayer
        // read.
        botList = new List<int>();
    }
    
    
    
    //this is just used to immediately replace a single bot leaving due to player joining a ship
    //any additional bot replacements are handled by SetBots via constant checks
    virtual public void ReplacePlayer()
    {
        // Adds a bot only while fewer bots exist than the target, so repeated calls stop at
        // botCount.
        if(replaceBotsWithPlayers && botList.Count < botCount)
        {
            AddBot();
        }
    }
    
    virtual public void AddBot()
    {
        int team = 2;
        
        // Team 1 receives the bot only when it is strictly smaller; a tie sends it to team 2.
        if(pManager.GetTeamCount(1) < pManager.GetTeamCount(2)) //team two has fewer
        {
            team = 1;
        }
        
        int botId = pManager.GetNewPlayerId();
        
        // The id is recorded before the RPC so the SetBots loop sees the count rise at once.
        botList.Add(botId);
        
        // The bot is announced to all peers, buffered, with a default NetworkPlayer value, its
        // name, its team and pManager.startingRes.
        pManager.networkView.RPC("AddPlayer", RPCMode.AllBuffered, new NetworkPlayer(),
			"Bot "+botNumber,
			team,
			0, 0, 0, //we don't use these stats, after a certain number of bots it will go out of sync but it should be ok
			botId, true, pManager.startingRes );
        
        botNumber++;
        
        // Spawns at once, not after botSpawnWait.
        SpawnBot(botId, team);
    }
    
    virtual public void WaitAndSpawnAllBots()
    {
        // Every bot gets its own coroutine, so all of them spawn about botSpawnWait seconds after
        // this call, not one after another.
        foreach(int botId in botList)
        {
            PlayerData pd = pManager.LookupPlayerWithoutTeam(botId);
            WaitAndSpawnBot(botId, pd.team);
        }
    }
    
    virtual public void WaitAndSpawnBot(int botId, int team)
    {
        StartCoroutine(WaitThenSpawn(botId, team));
    }
    
    virtual public IEnumerator WaitThenSpawn(int botId, int team)
    {
        yield return new WaitForSeconds(botSpawnWait);
        
        SpawnBot(botId, team);
    }
    
    
    //Spawn a given bot
    virtual public void SpawnBot(int botId, int team)
    {
        
        // A live ship's free seat is tried first, then a pending ship, and a new ship is requested
        // only if neither has room.
        bool spawnedInShip = false;
        
        spawnedInShip = SpawnInActiveShip(botId, team);
        
        
        if(!spawnedInShip)
        {
            spawnedInShip = SpawnInPendingShip(botId, team);
        }
        
        
        if(!spawnedInShip)
        {
            CreateNewShip(botId, team);
        }
        
    }

    
    virtual public void CreateNewShip(int botId, int team)
    {
        PlayerData pd = teamUI.pManager.LookupPlayerWithoutTeam(botId);
        ShipType newShip = new ShipType();
        
        int shipChoice = 1;
        
        // Resources set how many classes can be rolled: below 10 only fighters, from 10 corvettes,
        // from 40 frigates, from 75 capitals.
        if(pd.res >= 75)
        {
            shipChoice = 4;
        }
        else if(pd.res >= 40)
        {
            shipChoice = 3;
        }
        else if(pd.res >= 10)
        {
            shipChoice = 2;
        }
        
        // The integer Random.Range excludes its max; e.g. 50 resources gives shipChoice 3, so a
        // roll of 0 to 2 picks a fighter, corvette or frigate.
        int shipClass = Random.Range(0, shipChoice);
        
        // With alwaysCapital set, 75 or more resources skips the roll; otherwise case 3 can still
        // land on a capital.
        if(shipChoice == 4 && alwaysCapital)
        {
            newShip = PickCapital();
        }
        //fighters/corvs
        else
        {
            switch(shipClass)
            {
                case 0:
                    newShip = PickFighter();
                    break;
                
                case 1:
                    newShip = PickCorvette();
                    break;
                     
                case 2:
                    newShip = PickFrigate();
                    break;
                    
                case 3:
                    newShip = PickCapital();
                    break;
            }
        }
        
        SpawnShip(newShip, botId, team);
    }
    
    
    virtual public bool SpawnInPendingShip(int botId, int team)
    {
        
        bool existing = false;
        
        // Takes the first pending ship on the bot's team with a free seat whose gunnerCost the bot
        // can pay.
        foreach(PendingTeamShip ship in teamUI.GetPendingShips())
        {
            ShipInfo shipType = (ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo));
            
            PlayerData pd = pManager.LookupPlayerWithoutTeam(botId);
            
            if(ship.team == team && ship.players.Count < shipType.seats && pd.res >= shipType.gunnerCost)
            {
                //find the seat
                int seat = 0;
                // Seats are scanned from the highest index down, so seat 0 is filled last; e.g.
                // four seats with 1 and 3 taken gives seat 2.
                for(int i = (shipType.seats - 1); i >=0; i--)
                {
                    if(!ship.players.ContainsKey(i))
                    {
                        seat = i;
                        break;
                    }
                }
                
                teamUI.TakePendingSeat(ship.id, seat, botId);
                teamUI.networkView.RPC("TakePendingSeat", RPCMode.AllBuffered, ship.id, seat, botId);

                // The seat's gunnerCost is charged through a buffered RPC so every peer's resource
                // count matches.
                pManager.networkView.RPC("RemovePlayerRes", RPCMode.AllBuffered, botId, shipType.gunnerCost);
                    
                existing = true;

                break;
            } 
        }
        
        return existing;
    }
    
    virtual public bool SpawnInActiveShip(int botId, int team)
    {
        
        bool existing = false;
        
        GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
        foreach(GameObject ship in ships)
        {
            ShipInfo sInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));

            PlayerData pd = pManager.LookupPlayerWithoutTeam(botId);
            
            // Ship-tagged objects without ShipInfo, on the other team, without seats, full, or too
            // costly are skipped.
            if(sInfo && sInfo.team == team && sInfo.seats > 0 && sInfo.GetPlayers().Count < sInfo.seats && pd.res >= sInfo.gunnerCost)
            {
                //pick the seat
                int seat = 0;
                for(int i = (sInfo.seats - 1); i >=0; i--)
                {
                    if(!sInfo.GetPlayers().ContainsKey(i))
                    {
                        seat = i;
                        break;
                    }
                }        
                sInfo.AddPlayer(botId, seat);
                
                // Others only, since the server already added the player to this ship locally just
                // above.
                ship.networkView.RPC("AddPlayer", RPCMode.OthersBuffered, botId, seat);
                
                //update pregame info
                teamUI.networkView.RPC("AddBotToShip", RPCMode.AllBuffered, sInfo.shipId, botId, seat);
                
                Transform seatObject = sInfo.GetSeatObject(seat);
                
                // Interceptors and bombers get a pilot script in any seat; corvettes get one only
                // in seat 0.
                if(sInfo.shipType == ShipType.INTERCEPTOR)
                {
                    seatObject.gameObject.AddComponent(typeof(BotInterceptorPilot));
                    BotInterceptorPilot bip = (BotInterceptorPilot)seatObject.GetComponent(typeof(BotInterceptorPilot));
                    bip.targetControls = (PlayerControls)seatObject.GetComponent(typeof(PlayerControls));
                }
                else if(sInfo.shipType == ShipType.BOMBER)
                {
                    seatObject.gameObject.AddComponent(typeof(BotBomberPilot));
                    BotBomberPilot bbp = (BotBomberPilot)seatObject.GetComponent(typeof(BotBomberPilot));
                    bbp.targetControls = (PlayerControls)seatObject.GetComponent(typeof(PlayerControls));
                }
                else if((sInfo.shipType == ShipType.LIGHT_CORV || sInfo.shipType == ShipType.HEAVY_CORV) && seat == 0)
                {
                    seatObject.gameObject.AddComponent(typeof(BotLightCorvPilot));
                    BotLightCorvPilot blcp = (BotLightCorvPilot)seatObject.GetComponent(typeof(BotLightCorvPilot));
                    blcp.targetControls = (PlayerControls)seatObject.GetComponent(typeof(PlayerControls));
                }
                else if(sInfo.shipType == ShipType.MINE_CORV && seat == 0)
                {
                    seatObject.gameObject.AddComponent(typeof(BotMinelayerPilot));
                    BotMinelayerPilot bmcp = (BotMinelayerPilot)seatObject.GetComponent(typeof(BotMinelayerPilot));
                    bmcp.targetControls = (PlayerControls)seatObject.GetComponent(typeof(PlayerControls));
                }
                else
                {
                    // Frigates and capitals get a pilot in seat 0 and a gunner that knows its seat
                    // elsewhere; any other seat also gets a gunner.
                    if(sInfo.shipClass == ShipClass.FRIGATE || sInfo.shipClass == ShipClass.CAPITAL)
                    {
                        if(seat == 0)
                        {
                            seatObject.gameObject.AddComponent(typeof(BotFrigatePilot));
                            BotFrigatePilot bfp = (BotFrigatePilot)seatObject.GetComponent(typeof(BotFrigatePilot));
                            bfp.targetControls = (PlayerControls)seatObject.GetComponent(typeof(PlayerControls));
                        }
                        else
                        {
                            seatObject.gameObject.AddComponent(typeof(BotGunner));
                            BotGunner bg = (BotGunner)seatObject.GetComponent(typeof(BotGunner));
                            bg.targetControls = (PlayerControls)seatObject.GetComponent(typeof(PlayerControls));
                            bg.mySeat = seat;
                        }
                    }
                    else
                    {
                        
                        seatObject.gameObject.AddComponent(typeof(BotGunner));
                        BotGunner bg = (BotGunner)seatObject.GetComponent(typeof(BotGunner));
                        bg.targetControls = (PlayerControls)seatObject.GetComponent(typeof(PlayerControls));
                        bg.mySeat = seat;
                    }
                }

                // The seat is initialised only after its controller script is attached and linked
                // to the seat's PlayerControls.
                sInfo.InitSeat(seat, 0, botId);

                pManager.networkView.RPC("RemovePlayerRes", RPCMode.AllBuffered, botId, sInfo.gunnerCost);
                existing = true;

                break;
            }
        }

        return existing;
    }

    virtual public void SpawnShip(ShipType type, int botId, int team)
    {
        int shipType = (int)type;
        int ability = -1;
        
        // Small ships draw from one ability pool and every other type from a second; both pools
        // share 2, 5, 6 and 7.
        switch(type)
        {
            case ShipType.INTERCEPTOR:
            case ShipType.BOMBER:
            case ShipType.LIGHT_CORV:
            case ShipType.MINE_CORV:
                int[] abArray = {0, 1, 2, 5, 6, 7};
                // The integer Random.Range excludes its max, so the index stays within the six entries.
                ability = abArray[Random.Range(0, abArray.Length)];
                break;
            
            default:
                int[] largeAbArray = {3, 4, 2, 5, 6, 7};
                ability = largeAbArray[Random.Range(0, largeAbArray.Length)];
                break;
        
        }
        
        // The ability number indexes teamUI.abilitynames directly, so every entry in both pools
        // must be a valid index there.
        string abilityName = teamUI.abilitynames[ability];

        teamUI.RequestPendingTeamShip(shipType, botId, team, true, ability, abilityName);
    }
    
    
    
    virtual public ShipType PickFighter()
    {
        // The roll covers 0 to 4, so interceptors come up one time in five and bombers four in
        // five.
        int type = Random.Range(0,5);
        
        return type == 0 ? ShipType.INTERCEPTOR : ShipType.BOMBER;
    }
    
    virtual public ShipType PickCorvette()
    {
        // A roll of 0 or 1 splits corvettes evenly between light and mine-laying.
        int type = Random.Range(0,2);
        
        return type == 0 ? ShipType.LIGHT_CORV : ShipType.MINE_CORV;
    }
    
    virtual public ShipType PickFrigate()
    {
        // The three frigate types are equally likely.
        int type = Random.Range(0,3);
        
        switch(type)
        {
            case 0:
                return ShipType.MISSILE_FRIG;
                
            case 1:
                return ShipType.FLAK_FRIG;
            
            default:
                return ShipType.BEAM_FRIG;
        }
    } 
    
    virtual public ShipType PickCapital()
    {
        // Every capital pick is a carrier.
        return ShipType.CARRIER;
    }
    
    
	virtual public void Main () {
		
	}


}
