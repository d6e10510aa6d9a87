/*
 * A plain record of one player in the server's list: network identity, name, ready and finished
 * flags, race rank and points, and running point totals.
 */
using UnityEngine;

/// <summary>
/// Player data on server.
/// </summary>
public class NetworkPlayerData
{
    public NetworkView NetView;
    public NetworkViewID NetViewID;
    public NetworkPlayer Player;
    public string player_name;
    public bool ready_to_play;
    public bool finished_game;
    public int race_points;
    public int race_rank;
    public int overall_points;
    public int points;
    public bool is_server;
}
