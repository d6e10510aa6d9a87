/*
 * Shows multiplayer status in the level UI by mirroring NetworkController's game status. Outside a
 * network game, Start hides the network widgets and disables this component. Otherwise Update
 * reacts once per status change: it opens or closes the waiting and result windows and writes the
 * countdown or end messages. During the result state it alternates between race and overall
 * standings every 4 seconds. Reset picks which button set is shown for the server or a client, and
 * the button handlers send level, lobby, next-track or disconnect commands through the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkGameStatus : MonoBehaviour
{
	private NetworkController NetController;
	
	public GameObject MultiplayerWindow;
	public Text Status;
	public Text NetworkMessages;
	
	public GameObject RaceResultWindow;

	public Text PlayerNames;
	public Text PlayerPoints;
	public Text PlayerRank;
	
	public GameObject ButtonsServerBND;
	public GameObject ButtonsServerRace;
	public GameObject ButtonsServerRaceEnd;
	public GameObject ButtonsClient;
	
	public Text GameStartInfo;
	public Text GameInfo;
	
	private NetworkController.GameStatus controller_status_old;
	private float result_wait;
	private bool result_race;

	public GameObject ServerEndGameButton;
	
	private Score score;
	private string race_rank;

	void Start ()
	{
		RaceResultWindow.SetActive(false);

		if(!ApplicationData.is_network_game)
		{
			ServerEndGameButton.SetActive(false);
			NetworkMessages.gameObject.SetActive(false);
			// Disabling the component stops Update, so the network state is never polled in single
			// player.
			enabled = false;
			return;
		}
		
		GameInfo.text = string.Empty;
		if(Network.isServer)
		{
			ServerEndGameButton.SetActive(true);
		}
		score = GetComponent<Score>();
		Reset();
	}

	void Update ()
	{
		// Without a server or client connection, the level goes back to the main menu. This check
		// runs every frame.
		if(!Network.isServer && !Network.isClient)
		{
			GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().ChangeToMainMenu();
			return;
		}
		
		// Windows and texts are rewritten only when the status differs from the last one seen. As
		// a result, values such as the countdown number appear only at a status switch. Each
		// numbered pair of states shares one branch.
		if(controller_status_old != NetController.game_status)
		{
			switch(NetController.game_status)
			{
				case NetworkController.GameStatus.NONE:
				MultiplayerWindow.SetActive(false);
				RaceResultWindow.SetActive(false);
				break;
				
				case NetworkController.GameStatus.WAIT_FOR_OTHERS1:
				case NetworkController.GameStatus.WAIT_FOR_OTHERS2:
				RaceResultWindow.SetActive(false);
				MultiplayerWindow.SetActive(true);
				break;
				
				case NetworkController.GameStatus.START_COUNTDOWN1:
				case NetworkController.GameStatus.START_COUNTDOWN2:
				MultiplayerWindow.SetActive(true);
				Status.text = "Game start in "+NetController.game_start_countdown_value;
				Status.color = new Color32(212,228,24,255);
				break;
				
				case NetworkController.GameStatus.PLAY:
				MultiplayerWindow.SetActive(false);
				break;
				
				case NetworkController.GameStatus.GAME_END_COUNTDOWN1:
				case NetworkController.GameStatus.GAME_END_COUNTDOWN2:
				NetworkMessages.gameObject.SetActive(true);
				NetworkMessages.text = "The game ends in "+NetController.game_end_seconds_value+" seconds!";
				break;
				
				case NetworkController.GameStatus.RESULT:
				NetworkMessages.gameObject.SetActive(false);
				RaceResultWindow.SetActive(true);
				RaceResultWindow.transform.localPosition = Vector3.zero;
				
				PlayerNames.text = NetController.result_race_player_names;
				PlayerPoints.text = NetController.result_race_points;
				
				race_rank = "\n";
				for(int i=1;i<=NetController.num_players;i++)
				{
					race_rank += i+".\n";
				}
				PlayerRank.text = NetController.result_race_rank;
				// The race results show first for 4 seconds. After that, the timer below swaps to
				// the overall results and back, every 4 seconds.
				result_wait = 4.0f;
				result_race = true;
				
				GameInfo.text = NetController.result_game_info;
				break;
			}
			controller_status_old = NetController.game_status; 
		}
		
		if(NetController.game_status == NetworkController.GameStatus.RESULT)
		{
			result_wait -= Time.deltaTime;
			
			if(result_wait<0.0f)
			{
				result_wait = 4.0f;
				result_race = !result_race;
				if(result_race)
				{
					PlayerNames.text = NetController.result_race_player_names;
					PlayerPoints.text = NetController.result_race_points;
					PlayerRank.text = NetController.result_race_rank;
				}
				else
				{
					PlayerNames.text = NetController.result_overall_player_names;
					PlayerPoints.text = NetController.result_overall_points;
					PlayerRank.text = NetController.result_overall_rank;
				}
			}
		}
	}

	void Reset()
	{
		// Starting from NONE means that an initial NONE status triggers no window change.
		controller_status_old = NetworkController.GameStatus.NONE;
		result_wait = 0.0f;
		result_race = false;
		
		NetworkMessages.text = string.Empty;

		NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
		GameStartInfo.text = NetController.game_start_info;
		
		ButtonsClient.SetActive(false);
		ButtonsServerBND.SetActive(false);
		ButtonsServerRace.SetActive(false);
		ButtonsServerRaceEnd.SetActive(false);
		
		if(Network.isServer)
		{
			// The server gets the build-and-drive buttons, or race buttons that differ on the last
			// track. Clients get their own set.
			if(NetController.game_mode==(int)ApplicationData.GameMode.BUILD_N_DRIVE)
			{
				ButtonsServerBND.SetActive(true);
			}
			else
			{
				if(NetController.game_race_is_last_track)
				{
					ButtonsServerRaceEnd.SetActive(true);
				}
				else
					ButtonsServerRace.SetActive(true);
			}
		}
		else
		{
			ButtonsClient.SetActive(true);
		}
	}

	public void PlayAgain()
	{
		NetController.ServerSendLoadLevel();
	}

	public void ChangeToLobby()
	{
		NetController.ServerSendChangeToLobby();
	}

	public void NextTrack()
	{
		NetController.game_race_track_index++;
		NetController.ServerSendLoadLevel();
	}

	public void Disconnect()
	{
		// Disconnects with a 200 millisecond timeout.
		Network.Disconnect(200);
	}
}
