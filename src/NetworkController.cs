/*
 * Runs a multiplayer session over Unity's legacy Network API, with this one component acting as
 * either server or client and talking through RPCs on its network view. The server keeps the list
 * of registered players and broadcasts the game mode and level. It then tells every peer to load
 * the level and waits until all report ready. It runs a five-second start countdown, starts a
 * ten-second end countdown when the first player finishes, and finally scores the race and sends
 * the result text. Clients only store what the RPCs deliver in public fields and raise the
 * new_data flags; nothing in this class reads or clears those flags.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Network Controller.
/// </summary>
public class NetworkController : MonoBehaviour
{
    /// <summary>
    /// Gates RegisterPlayer. It is false until OnServerInitialized and while a level is loading or
    /// being played. ServerSendChangeToLobby sets it true again.
    /// </summary>
    public bool allow_register;

    /// <summary>
    /// StartCountdown and EndGameSeconds alternate between each numbered pair, so every received
    /// tick changes game_status even when the phase stays the same.
    /// </summary>
    public enum GameStatus
    {
        NONE,
        LOAD_LEVEL,
        WAIT_FOR_OTHERS1,
        WAIT_FOR_OTHERS2,
        START_COUNTDOWN1,
        START_COUNTDOWN2,
        PLAY,
        GAME_END_COUNTDOWN1,
        GAME_END_COUNTDOWN2,
        WAIT_ALL_FINISHED,
        RESULT
    };

    /// <summary>
    /// Registry filled by RegisterPlayer on the server. Readiness, finishing, ranking and all point
    /// totals are tracked here.
    /// </summary>
    private List<NetworkPlayerData> NetworkPlayers;
    private NetworkPlayerData NetworkPlayerDataServer;
    /// <summary>
    /// These flags are only ever set to true in this class, each time an RPC delivers new data.
    /// </summary>
    public bool new_data_available;
    public bool new_data_player_list;
    public bool new_server_player_name;
    public string server_player_name = string.Empty;
    public bool new_game_mode;
    /// <summary>
    /// Stays -1 until SetGameMode or ServerSendGameMode assigns a mode.
    /// </summary>
    public int game_mode = -1;
    public bool am_i_accepted;
    public bool wrong_version;
    public int game_race_track_index;
    public int game_race_num_tracks;
    public bool game_race_is_last_track;
    public string game_race_tracks = string.Empty;
    public string game_race_track_data = string.Empty;
    /// <summary>
    /// Parallel arrays built by UpdatePlayerList: a name and its overall points at the same index,
    /// plus one trailing empty entry.
    /// </summary>
    public string[] player_list;
    public string[] player_points;
    public bool game_allow_play;
    public int game_start_countdown_value;
    public string game_start_info;
    public int game_end_seconds;
    public bool game_end_mode;
    public float game_end_timer;
    public int game_end_seconds_value;
    public int game_level;
    /// <summary>
    /// Next race rank to hand out. ServerSendLoadLevel resets it to 1, and each finish report
    /// post-increments it.
    /// </summary>
    public int finished_game_rank;
    public int num_players;
    /// <summary>
    /// Points for the first three race ranks, chosen from the player count in ServerSendLoadLevel
    /// and returned by GetRankPoints.
    /// </summary>
    private int rank1_points;
    private int rank2_points;
    private int rank3_points;
    public string result_race_player_names;
    public string result_race_points;
    public string result_race_rank;
    public string result_overall_player_names;
    public string result_overall_points;
    public string result_overall_rank;
    public string result_game_info;
    /// <summary>
    /// Cleared at the start of each ServerSendLoadLevel.
    /// </summary>
    public List<string> game_messages;
    public GameStatus game_status;
    private float start_countdown_timer;
    /// <summary>
    /// Seconds left on the server's start countdown. It is only meaningful while game_status is a
    /// START_COUNTDOWN value.
    /// </summary>
    private int start_countdown_value = -1;


    // Use this for initialization
    void Start()
    {
        // Keeps the controller, its network view and the player list alive across the scene
        // changes that LoadLevel and ChangeToLobby trigger.
        DontDestroyOnLoad(this);
        NetworkPlayers = new List<NetworkPlayerData>();
        allow_register = false;
        game_messages = new List<string>();
        game_level = -1;

    }

    // Update is called once per frame
    void Update()
    {
        // Only the server drives the timed phases. Clients just react to the RPCs that these
        // phases send.
        if (Network.isServer)
        {
            if (game_status == GameStatus.WAIT_FOR_OTHERS1
                || game_status == GameStatus.WAIT_FOR_OTHERS2)
            {
                // An empty player list counts as ready, so the countdown would start at once.
                bool ready = true;
                foreach (NetworkPlayerData player in NetworkPlayers)
                {
                    if (!player.ready_to_play)
                    {
                        ready = false;
                        break;
                    }
                }

                if (ready)
                {
                    // Sending the first tick to All also runs StartCountdown locally. That moves
                    // game_status to a START_COUNTDOWN value, which stops this branch from
                    // restarting the countdown on the next frame.
                    start_countdown_value = 5;
                    start_countdown_timer = 1.0f;
                    ServerSendStartCountdown(start_countdown_value);
                }
            }

            if (game_status == GameStatus.START_COUNTDOWN1
                || game_status == GameStatus.START_COUNTDOWN2)
            {
                // Trace: 5 is sent at once, then 4, 3, 2 and 1 one second apart. When the value
                // reaches 0, StartGame is sent instead of a 0 tick, about five seconds after the
                // first tick.
                start_countdown_timer -= Time.deltaTime;
                if (start_countdown_timer < 0.0f)
                {
                    // Adding one second instead of resetting keeps the overshoot, so the ticks do
                    // not drift with frame time.
                    start_countdown_timer += 1.0f;
                    start_countdown_value--;
                    if (start_countdown_value == 0)
                    {
                        ServerSendStartGame();
                        return;
                    }

                    ServerSendStartCountdown(start_countdown_value);
                }
            }
            // Set by InitGameEndMode at the first finish. Ticks 9 down to 1 are sent, and at 0 the
            // results go out about ten seconds after the first finish.
            if (game_end_mode)
            {
                game_end_timer -= Time.deltaTime;
                if (game_end_timer < 0.0f)
                {
                    game_end_timer += 1.0f;
                    game_end_seconds--;
                    if(game_end_seconds == 0)
                    {
                        ServerSendResults();
                        // Clearing the mode stops further ticks and makes sure the results are
                        // sent only once per race.
                        game_end_mode = false;
                        return;
                    }

                    ServerSendStopSeconds(game_end_seconds);
                }
            }
        }
    }

    /// <summary>
    /// Inits the server.
    /// </summary>
    /// <param name="ErrorInfo">Error info.</param>
    public void InitServer(Text ErrorInfo)
    {
        // Registration stays closed until Unity calls OnServerInitialized after a successful
        // start.
        allow_register = false;

        NetworkConnectionError status;
        // NAT punch-through is requested only when the machine has no public address.
        bool useNat = !Network.HavePublicAddress();
        // Allows up to 10 incoming connections on the shared port. Only failure is reported, in
        // red on the given UI text; on success that text is left as it was.
        status = Network.InitializeServer(10, ApplicationData.network_port, useNat);
        if (status != NetworkConnectionError.NoError)
        {
            ErrorInfo.text = "Error: " + status.ToString();
            ErrorInfo.color = Color.red;
        }
    }

    /// <summary>
    /// Closes the server.
    /// </summary>
    public void CloseServer()
    {
        // The 200 is the disconnect timeout in milliseconds. Clearing the list stops old players
        // from carrying into the next session.
        Network.Disconnect(200);
        NetworkPlayers.Clear();
    }

    /// <summary>
    /// Raises the server initialized event.
    /// </summary>
    void OnServerInitialized()
    {
        // Opens registration and marks the host as accepted. It then registers the host's own name
        // through the same RPC that clients use, so the host becomes an entry in NetworkPlayers.
        allow_register = true;
        am_i_accepted = true;
        networkView.RPC("RegisterPlayer", RPCMode.All,
                            ApplicationData.network_player_name, ApplicationData.versiontxt);
    }

    /// <summary>
    /// Connects the client to an existing server.
    /// </summary>
    /// <returns>The client to server.</returns>
    /// <param name="ip">server IP address.</param>
    public NetworkConnectionError ConnectClientToServer(string ip)
    {
        // Returns the immediate connect result. Registration follows later, in
        // OnConnectedToServer.
        return Network.Connect(ip, ApplicationData.network_port);
    }

    /// <summary>
    /// Raises the (client) connected to server event.
    /// </summary>
    void OnConnectedToServer()
    {
        // Sends name and version to the server only. The reply comes back as a PlayerAccept
        // broadcast.
        networkView.RPC("RegisterPlayer", RPCMode.Server,
                        ApplicationData.network_player_name, ApplicationData.versiontxt);
        Debug.Log("Client connected (controller)");
    }

    /// <summary>
    /// Raises the player disconnected event (Server)
    /// </summary>
    /// <param name="player">Player.</param>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Player " + player + " disconnected");

        // The method returns right after Remove, so the list is not enumerated again after it
        // changes. RemoveRPCs drops buffered RPCs from the leaving player, and the new list is
        // broadcast to everyone.
        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            if (p.Player == player)
            {
                NetworkPlayers.Remove(p);
                Network.RemoveRPCs(player);

                networkView.RPC("UpdatePlayerList", RPCMode.All, CreatePlayerListString());
                return;
            }
        }
    }

    /// <summary>
    /// Registers the player on the server.
    /// </summary>
    /// <param name="player_name">Player name.</param>
    /// <param name="Info">netowork message info.</param>
    [RPC]
    public void RegisterPlayer(string player_name, string version, NetworkMessageInfo Info)
    {
        // PlayerAccept codes: 1 accepted, 0 refused because registration is closed, 3 version
        // mismatch.
        if (version != ApplicationData.versiontxt)
        {
            networkView.RPC("PlayerAccept", RPCMode.All, Info.sender, 3);
            return;
        }

        if (allow_register)
        {
            // '|' and '\n' are the field and record separators of CreatePlayerListString.
            // Replacing them keeps the broadcast list parseable.
            player_name = player_name.Trim();
            int double_names = 0;
            //avoid characters that will be use for file specific text
            player_name = player_name.Replace('|', '_');
            player_name = player_name.Replace('\n', '_');

            // Counts exact matches and earlier suffixed copies. With "Bob" and "Bob (2)"
            // registered, a new "Bob" gives double_names 2 and becomes "Bob (3)".
            foreach (NetworkPlayerData p in NetworkPlayers)
            {
                if(p.player_name == player_name || p.player_name.StartsWith(player_name + " ("))
                {
                    double_names++;
                }
            }

            if(double_names > 0)
            {
                player_name += " (" + (double_names+1) + ")";
            }


            NetworkPlayerData NewPlayer = new NetworkPlayerData();
            // Info.networkView is the view that carried the registration RPC.
            NewPlayer.NetView = Info.networkView;
            NewPlayer.NetViewID = Info.networkView.viewID;
            NewPlayer.Player = Info.sender;
            NewPlayer.player_name = player_name;
            if (Network.isServer)
            {
                NewPlayer.is_server = true;
            }

            NetworkPlayers.Add(NewPlayer);

            // Broadcast to all peers with the sender as a parameter. Each peer compares it with
            // its own Network.player, so only the sender reacts.
            networkView.RPC("PlayerAccept", RPCMode.All, Info.sender, 1);

            // Brings the new peer up to date: the host name, its own suffixed name if it was
            // changed, the current mode and level, and finally the sorted player list.
            networkView.RPC("SetServerPlayerName", RPCMode.Others,
                            ApplicationData.network_player_name);

            if (double_names > 0)
            {
                networkView.RPC("SetPlayerName", RPCMode.Others,
                                Info.sender, player_name);
            }

            networkView.RPC("SetGameMode", RPCMode.Others, game_mode, game_level);

            networkView.RPC("UpdatePlayerList", RPCMode.All, CreatePlayerListString());
        }
        else
        {
            // Sent when registration is closed, for example after ServerSendLoadLevel and before
            // the return to the lobby.
            networkView.RPC("PlayerAccept", RPCMode.All, Info.sender, 0);
        }
    }

    /// <summary>
    /// Accepts or denies a client (Client)
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="accepted">If set to <c>true</c> accepted.</param>
    [RPC]
    void PlayerAccept(NetworkPlayer player, int accepted)
    {
        Debug.Log("player " + Network.player);
        Debug.Log("player2 " + player);
        // The accept is broadcast, so each peer ignores replies meant for another player.
        if (Network.player == player)
        {
            wrong_version = false;

            // Only code 1 accepts. Codes 0 and 3 both leave the peer unaccepted, and 3 also raises
            // wrong_version.
            if (accepted == 1)
            {
                am_i_accepted = true;
            }
            else
            {
                am_i_accepted = false;
            }

            if (accepted == 3)
            {
                wrong_version = true;
            }

            new_data_available = true;

            Debug.Log("accepted " + am_i_accepted);
        }
    }

    /// <summary>
    /// Sets the name of the player. (Client)
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="player_name">Player name.</param>
    [RPC]
    void SetPlayerName(NetworkPlayer player, string player_name)
    {
        if (Network.player == player)
        {
            // Replaces the locally stored name with the suffixed name chosen by the server.
            ApplicationData.network_player_name = player_name;
            new_data_available = true;
        }
    }

    /// <summary>
    /// Request player names (Client)
    /// </summary>
    [RPC]
    void RequestPlayerNames()
    {
        // Rebuilds the list from NetworkPlayers, so the answer comes from the peer that keeps the
        // registry.
        networkView.RPC("UpdatePlayerList", RPCMode.All, CreatePlayerListString());
    }

    /// <summary>
    /// Updates the player list. (Client)
    /// </summary>
    /// <param name="new_player_list">New player list.</param>
    [RPC]
    void UpdatePlayerList(string new_player_list)
    {
        // Trace: "Ann|3\nBob|1" gives player_list ["Ann","Bob",""] and player_points ["3","1",""].
        // A line without '|' gets an empty points entry. An empty string gives ["",""] for both.
        Debug.Log("new player list: " + new_player_list);
        //Separate name and number of points and store each in an array
        //Named in here player_points but also includes rank.
        string[] split_names = new_player_list.Split('\n');
        string names = string.Empty;
        string points = string.Empty;
        foreach (string player_data in split_names)
        {
            string[] split_data = player_data.Split('|');
            names += split_data[0] + "\n";
            points += (split_data.Length > 1 ? split_data[1] : string.Empty) + "\n";
        }
        player_list = names.Split('\n');
        player_points = points.Split('\n');

        new_data_player_list = true;
        new_data_available = true;
    }

    /// <summary>
    /// Requests the name of the server player. (Client)
    /// </summary>
    [RPC]
    void RequestServerPlayerName()
    {
        networkView.RPC("SetServerPlayerName", RPCMode.Others, ApplicationData.network_player_name);
    }

    /// <summary>
    /// Sets the name of the server player. (Client)
    /// </summary>
    /// <param name="name">Name.</param>
    [RPC]
    void SetServerPlayerName(string name)
    {
        server_player_name = name;
        new_server_player_name = true;
        new_data_available = true;
    }

    /// <summary>
    /// Sets the game mode (Network Controller) (Client)
    /// </summary>
    /// <param name="set_game_mode">Set game mode.</param>
    /// <param name="set_game_level">Set game level.</param>
    [RPC]
    void SetGameMode(int set_game_mode, int set_game_level)
    {
        game_mode = set_game_mode;
        game_level = set_game_level;
        new_game_mode = true;
        new_data_available = true;
    }

    /// <summary>
    /// Loads the level (Client)
    /// </summary>
    /// <param name="set_game_mode">Set game mode.</param>
    /// <param name="level">Level number.</param>
    [RPC]
    void LoadLevel(int set_game_mode, int level, string track,
                   int num_tracks, bool is_last_track,
                   int set_num_players, string set_game_start_info,
                   string set_result_game_info)
    {
        // Peers that were refused or have the wrong version take no part in the game and ignore
        // game-flow RPCs.
        if (!am_i_accepted)
        {
            return;
        }

        //Set game mode and load level with LevelLoadController...
        game_mode = set_game_mode;
        // BUILD_N_DRIVE maps to the full network mode. Any other mode value is treated as a
        // network race.
        if (game_mode == (int)ApplicationData.GameMode.BUILD_N_DRIVE)
        {
            ApplicationData.game_mode = ApplicationData.GameMode.NETWORK_FULL;
            ApplicationData.race_only = false;
        }
        else
        {
            ApplicationData.game_mode = ApplicationData.GameMode.NETWORK_RACE;
            ApplicationData.race_only = true;
        }

        ApplicationData.load_level = level;
        ApplicationData.is_campain = false;
        ApplicationData.is_network_game = true;

        // Play stays blocked until StartGame. Load-level status also clears any end countdown left
        // from the previous race.
        game_allow_play = false;
        game_end_mode = false;
        game_status = GameStatus.LOAD_LEVEL;

        game_race_track_data = track;
        game_race_num_tracks = num_tracks;
        game_race_is_last_track = is_last_track;

        // The server already filled these fields in ServerSendLoadLevel, so only clients copy
        // them.
        if (Network.isClient)
        {
            //Clients does not have all other player names from LobbyController
            num_players = set_num_players;
            game_start_info = set_game_start_info;
            result_game_info = set_result_game_info;
        }

        // Expects a root object named LevelLoader with a LevelLoadController in the current scene.
        GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().LoadLevel();
    }

    /// <summary>
    /// Reports the ready (to play) (Server)
    /// </summary>
    /// <param name="Info">Info.</param>
    [RPC]
    void ReportReady(NetworkMessageInfo Info)
    {
        Debug.Log("Player " + Info.sender + " is ready");
        // Marks the sender ready. A sender that is not in the list is ignored.
        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            if (p.Player == Info.sender)
            {
                p.ready_to_play = true;
                return;
            }
        }
    }

    /// <summary>
    /// Starts the countdown (Client)
    /// </summary>
    [RPC]
    void StartCountdown(int value)
    {
        if (!am_i_accepted)
        {
            return;
        }

        game_start_countdown_value = value;
        if (game_status == GameStatus.START_COUNTDOWN1)
        {
            game_status = GameStatus.START_COUNTDOWN2;
        }
        else
        {
            game_status = GameStatus.START_COUNTDOWN1;
        }
    }

    /// <summary>
    /// Starts the game (Client)
    /// </summary>
    [RPC]
    void StartGame()
    {
        if (!am_i_accepted)
        {
            return;
        }

        game_status = GameStatus.PLAY;
        game_allow_play = true;

        Debug.Log("Start game");
    }

    /// <summary>
    /// Reports the finished game (Server)
    /// </summary>
    /// <param name="Info">Info.</param>
    [RPC]
    void ReportFinishedGame(NetworkMessageInfo Info)
    {
        // Post-increment: the first report gets rank 1 and the counter moves to 2. With three
        // players the ranks are 1, 2 and 3, which earn 2, 1 and 0 points. The rank is used up even
        // if the sender is not in the list.
        int old_rank = finished_game_rank++;

        Debug.Log("Player " + Info.sender + " finished game");
        // Only the first finish starts the ten-second end countdown; later calls return early.
        InitGameEndMode();

        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            if (p.Player == Info.sender) 
            {
                p.finished_game = true;
                p.race_rank = old_rank;
                p.race_points = GetRankPoints(old_rank);
                return;
            }
        }
    }

    /// <summary>
    /// Stops the game seconds (Client)
    /// </summary>
    [RPC]
    void EndGameSeconds(int value)
    {
        if (!am_i_accepted)
        {
            return;
        }

        game_end_seconds_value = value;
        if (game_status == GameStatus.GAME_END_COUNTDOWN1)
        {
            game_status = GameStatus.GAME_END_COUNTDOWN2;
        }
        else
        {
            game_status = GameStatus.GAME_END_COUNTDOWN1;
        }
    }

    /// <summary>
    /// Results the player all (Client)
    /// </summary>
    [RPC]
    void RaceResults(string race_player_names, string race_points, string race_rank,
                     string overall_player_names, string overall_points, string overall_rank,
                     int set_numplayers)
    {
        // Stores the six prepared text columns and the player count, and switches to the result
        // status.
        result_race_player_names = race_player_names;
        result_race_points = race_points;
        result_race_rank = race_rank;
        result_overall_player_names = overall_player_names;
        result_overall_points = overall_points;
        result_overall_rank = overall_rank;
        num_players = set_numplayers;
        game_status = GameStatus.RESULT;
    }

    /// <summary>
    /// Stops the game state machine (Client)
    /// </summary>
    [RPC]
    void StopGame()
    {
        // Resets the local game state machine without leaving the scene.
        game_allow_play = false;
        game_end_mode = false;
        game_status = GameStatus.NONE;
    }

    /// <summary>
    /// Changes to lobby (Client)
    /// </summary>
    [RPC]
    void ChangeToLobby()
    {
        GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().ChangeToMainMenu();
    }

    /// <summary>
    /// Server sends new game mode to others.
    /// </summary>
    /// <param name="set_game_mode">Set game mode.</param>
    /// <param name="set_game_level">Set game level.</param>
    public void ServerSendGameMode(int set_game_mode, int set_game_level)
    {
        game_mode = set_game_mode;
        game_level = set_game_level;
        networkView.RPC("SetGameMode", RPCMode.Others, game_mode, game_level);
        //Save new game level to previous server game level
        PlayerPrefs.SetInt("ServerPreviousGameLevel", game_level);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Server sends to everyone to load a level.
    /// </summary>
    public void ServerSendLoadLevel()
    {
        // do not allow new players to register...
        allow_register = false;

        game_messages.Clear(); //clear old messages...
        // Rank numbering restarts at 1 for each race.
        finished_game_rank = 1;

        game_start_info = string.Empty;
        //reset all states (ready, finished) of all players
        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            // Clears race-specific state. Overall points are kept so they carry across races.
            p.ready_to_play = false;
            p.finished_game = false;
            p.race_points = 0;
            p.race_rank = 0;
        }
        num_players = NetworkPlayers.Count;

        //Point Table
        if (num_players == 2)
        {
            rank1_points = 1;
            rank2_points = rank3_points = 0;
            game_start_info += "- Point Table -\n1st Place ...  1 Point\n2nd Place ... 0 Points\n";
        }
        if (num_players == 3)
        {
            rank1_points = 2;
            rank2_points = 1;
            rank3_points = 0;
            game_start_info += "- Point Table -\n1st Place ... 2 Points\n2nd Place ... 1 Point\n3rd Place ... 0 Points\n";
        }
        if (num_players > 3)
        {
            rank1_points = 3;
            rank2_points = 2;
            rank3_points = 1;
            game_start_info += "- Point Table -\n1st Place ... 3 Points\n2nd Place ... 2 Points\n3rd Place ... 1 Point\nall others ... 0 Points\n";
        }

        //Game infos
        bool last_track = false;
        int num_tracks = 0;
        game_start_info += "\n- Game Info -\n";
        if (game_mode == (int)ApplicationData.GameMode.BUILD_N_DRIVE)
        {
            game_start_info += "Build'n'Drive: Level " + game_level + "\n";
            result_game_info = "Level " + game_level;
        }
        else
        {
            //Network_Race
            string[] all_tracks = game_race_tracks.Split('|');
            num_tracks = all_tracks.Length;
            last_track = (game_race_track_index == (num_tracks - 1));
            game_race_track_data = ApplicationData.LoadTrack(System.Int32.Parse(all_tracks[game_race_track_index]), true);
            // The level shown and sent is read from ApplicationData after LoadTrack has run.
            game_level = ApplicationData.level_number;

            game_start_info += "Race: Level " + game_level + "\nTrack "
                           + (game_race_track_index + 1) + "/" + num_tracks;
            result_game_info = "Track " + (game_race_track_index + 1) + "/" + num_tracks;
            if (last_track)
            {
                game_start_info += " Last Track!";
                result_game_info += " - Game Completed";
            }
        }

        // Sent to All, so the server also goes through LoadLevel and loads the level the same way
        // clients do.
        networkView.RPC("LoadLevel", RPCMode.All,
                        game_mode, game_level, game_race_track_data,
                        num_tracks, last_track,
                        num_players, game_start_info,
                        result_game_info);
    }

    /// <summary>
    /// Sends start countdown to clients
    /// </summary>
    /// <param name="value">Countdown value.</param>
    public void ServerSendStartCountdown(int value)
    {
        networkView.RPC("StartCountdown", RPCMode.All, value);
    }

    /// <summary>
    /// Sends start game note to clients
    /// </summary>
    public void ServerSendStartGame()
    {
        networkView.RPC("StartGame", RPCMode.All);
    }

    /// <summary>
    /// Sends game end counter.
    /// </summary>
    /// <param name="value">Seconds to end game.</param>
    public void ServerSendStopSeconds(int value)
    {
        networkView.RPC("EndGameSeconds", RPCMode.All, value);
    }


    /// <summary>
    /// Server stops state machine on all clients.
    /// </summary>
    public void ServerSendStopGame()
    {
        networkView.RPC("StopGame", RPCMode.All);
    }

    /// <summary>
    /// Sends the race results to clients
    /// </summary>
    public void ServerSendResults()
    {
        // Each string is one display column, and its first line is a header. The race columns form
        // the first result page and the overall columns the second.
        string race_player_names = "Page 1/2\n";//List of player names
        string race_points = "Race points\n";//plus points this single race
        string race_rank = "\n"; //List of ranks for each player
        string overall_player_names = "Page 2/2\n";
        string overall_points = "Overall points\n";//overall points
        string overall_rank =  "\n"; //List of overall ranks
        // Must run before GetOverallResult so the overall totals include this race. Running it
        // twice for one race would add the race points twice.
        UpdateOverallPoints();
        GetRaceResult(ref race_player_names, ref race_points, ref race_rank);
        GetOverallResult(ref overall_player_names, ref overall_points, ref overall_rank);

        networkView.RPC("RaceResults", RPCMode.All,
                        race_player_names, race_points, race_rank,
                        overall_player_names, overall_points, overall_rank,
                        NetworkPlayers.Count);
    }

    /// <summary>
    /// Zeros the point totals but not race_points, then sends the emptied ranking to everyone.
    /// </summary>
    public void ServerResetPoints()
    {
        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            p.points = 0;
            p.overall_points = 0;
        }

        networkView.RPC("UpdatePlayerList", RPCMode.All, CreatePlayerListString());
    }
    
    /// <summary>
    /// Sends to clients to go to the lobby
    /// </summary>
    public void ServerSendChangeToLobby()
    {
        // Sends peers to the menu and refreshes their list, then reopens registration for
        // newcomers.
        networkView.RPC("ChangeToLobby", RPCMode.All);
        networkView.RPC("UpdatePlayerList", RPCMode.All, CreatePlayerListString());
        allow_register = true;
    }

    /// <summary>
    /// Client reports to server, the level was loaded (every client has done this)
    /// </summary>
    public void ClientReportLevelLoaded()
    {
        // Each peer enters the waiting state locally, and the server's Update then waits for every
        // entry to become ready.
        game_status = GameStatus.WAIT_FOR_OTHERS1;

        if (Network.isServer)
        {
            // On the server, the first entry flagged is_server is updated in place instead of
            // through ReportReady.
            foreach (NetworkPlayerData p in NetworkPlayers)
            {
                if(p.is_server == true)
                {
                    p.ready_to_play = true;
                    return;
                }
            }
        }
        else
        {
            networkView.RPC("ReportReady", RPCMode.Server);
        }
    }

    public void ClientReportFinishedGame()
    {
        // Uses the same post-increment ranking as ReportFinishedGame. On a client, only the
        // server's counter matters, and the client just reports the finish.
        int old_rank = finished_game_rank++;
        game_status = GameStatus.WAIT_ALL_FINISHED;

        if (Network.isServer)
        {
            InitGameEndMode();
            foreach (NetworkPlayerData p in NetworkPlayers)
            {
                if (p.is_server == true)
                {
                    p.finished_game = true;
                    p.race_rank = old_rank;
                    p.race_points = GetRankPoints(old_rank);
                    return;
                }
            }
        }
        else
        {
            networkView.RPC("ReportFinishedGame", RPCMode.Server);
        }
    }
 
    /// <summary>
    /// Sorts by overall points from high to low by counting down from the highest total. Players
    /// with equal totals keep their registration order. Example: Ann 3, Bob 1, Cy 3 gives
    /// "Ann|3\nCy|3\nBob|1".
    /// </summary>
    private string CreatePlayerListString()
    {
        string players = string.Empty;

        int max_points = 0;
        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            if (p.overall_points > max_points)
            {
                max_points = p.overall_points;
            }
        }

        for (int i = max_points; i >= 0; i--)
        {
            foreach (NetworkPlayerData p in NetworkPlayers)
            {
                if (i == p.overall_points)
                {
                    if (players != string.Empty)
                    {
                        players += "\n";
                    }
                    players += p.player_name + "|" + p.overall_points;
                }
            }
        }   
        return players;
    }

    private void InitGameEndMode()
    {
        // Makes repeated finish reports harmless: the countdown starts once and is not restarted.
        if (game_end_mode == true)
        {
            return;
        }

        //stop after 10 seconds
        game_end_seconds = 10;
        //folowing timer game
        game_end_timer = 1.0f;
        //start countdown process on server and send it to all clients...
        game_end_mode = true;
    }

    /// <summary>
    /// Lists finishers in rank order 1 to Count, with "+points" and "n." per line. Players with
    /// race_rank 0 are appended last with "-." and get no points line.
    /// </summary>
    private void GetRaceResult(ref string names, ref string points, ref string rank)
    {
        for (int i = 1; i <= NetworkPlayers.Count; i++)
        {
            foreach (NetworkPlayerData p in NetworkPlayers)
            {
                if (p.race_rank == i)
                {
                    names += p.player_name + "\n";
                    points += "+" + p.race_points + "\n";
                    rank += i + ".\n";
                }
            }
        }

        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            //race_rank 0 do not count on race points
            if (p.race_rank == 0)
            {
                names += p.player_name + "\n";
                rank += "-.\n";
            }
        }
    }

    private void UpdateOverallPoints()
    {
        //update overall points
        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            p.overall_points += p.race_points;
        }
    }

    /// <summary>
    /// Competition ranking where only the first of a tie shows its number. Totals 5, 3, 3, 1 give
    /// the ranks "1.", "2.", "" and "4.". With no players, best stays -1 and nothing is added.
    /// </summary>
    private void GetOverallResult(ref string names, ref string points, ref string ranks)
    {
        //biggest overall points
        int best = -1;
        foreach (NetworkPlayerData p in NetworkPlayers)
        {
            if (p.overall_points > best)
            {
                best = p.overall_points;
            }
        }
        //make overall sorted list...
        int rank = 0;
        for (int i = best; i >= 0; i--)
        {
            bool add_dot = true;
            foreach (NetworkPlayerData p in NetworkPlayers)
            {
                if (p.overall_points == i)
                {
                    names += p.player_name + "\n";
                    points += p.overall_points + "\n";
                    rank++;
                    //write . first...
                    if (add_dot == true) { ranks += rank + "."; }
                    ranks += "\n";
                    add_dot = false;
                }
            }
        }
    }

    /// <summary>
    /// Ranks above 3, and rank 0, earn no points.
    /// </summary>
    private int GetRankPoints(int rank)
    {
        switch (rank)
        {
            case 1: { return rank1_points; }
            case 2: { return rank2_points; }
            case 3: { return rank3_points; }
            default: { return 0; }
        }
    }

}
