/*
 * Runs the multiplayer lobby window, turning flags raised by NetworkController into the player
 * list, points, waiting message and game-mode text. Update polls new_data_available, clears each
 * sub-flag it handles and then the main flag, so each batch of network data is applied once. The
 * window hides itself whenever the game is neither server nor client. Init is how the level and
 * track pickers open it: it hides the other windows, sends the chosen mode and level through
 * NetworkController, and shows the lobby.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class LobbyController : MonoBehaviour {
			public GameObject[] HideObjects;
			public Text PlayerList;
			public Text PlayerPoints;
			public ConnectToServer JoinGame;
			public Text Waiting;
			public Text GameMode;

			public GameObject AskResetPoints;
			public Button AskResetPointsButton;

		private NetworkController NetController;
		private bool reset_points;

		void Start ()
		{
			NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
			// Hidden right after the controller lookup; Init shows the window again, which runs
			// OnEnable.
			this.gameObject.SetActive(false);
		}

		void Update ()
		{
			// Dropping the connection from anywhere hides the lobby on the next frame.
			if (!Network.isServer && !Network.isClient) this.gameObject.SetActive(false);

			if (NetController.new_data_available)
			{
				if (NetController.new_data_player_list) UpdatePlayerList();

				// If the server refused this client, the reason replaces the player list that was
				// just drawn.
				if (!NetController.am_i_accepted)
				{
					if (NetController.wrong_version)
						PlayerList.text = "\nUnable to connect!\n\nThe server version is different to your version.\n\nThe server and client version must be the same.  You find the\nthe version number at the bottom left of this screen.";
					else
						PlayerList.text = "\nThe server does not accept new users at the moment.";
				}

				if (NetController.new_server_player_name)
				{
					NetController.new_server_player_name = false;
					Waiting.text = "Waiting for "+NetController.server_player_name+" to start the game...";
				}

				if (NetController.new_game_mode)
				{
					NetController.new_game_mode = false;
					SetGameModeString();
				}

				// Cleared last, so every sub-flag above is read in the same frame.
				NetController.new_data_available = false;
			}
		}

		void OnEnable()
		{
			UpdatePlayerList();

			if (Waiting != null) Waiting.text = string.Empty;

			SetGameModeString();
		}

		public void Init(int game_mode, int level, string track_list)
		{
			HideOtherWindows();
			NetController.ServerSendGameMode(game_mode, level);
			this.gameObject.SetActive(true);

			// The button that asks about resetting points appears only for BUILD_N_DRIVE.
			if (game_mode == (int)ApplicationData.GameMode.BUILD_N_DRIVE)
				AskResetPointsButton.gameObject.SetActive(true);
			else
				AskResetPointsButton.gameObject.SetActive(false);
		}
			
		private void HideOtherWindows()
		{
			for (int i = 0; i < HideObjects.Length; i++)
			{
				if (HideObjects[i] != null) HideObjects[i].SetActive(false);
			}
		}

		private void UpdatePlayerList ()
		{
			if (!NetController) return;
			
			// The headline count is one less than player_list's length, while the loop below still
			// lists every name: three names show as "2 Players".
			int num_players = NetController.player_list.Length-1;
			string player_list_text = num_players + " Player" + ((num_players == 1) ? string.Empty : "s") + ":\n";
			string player_points_text = "Points\n";

			int index = 0;
			foreach (string player_name in NetController.player_list)
			{
				// The local player's own name gets a trailing asterisk.
				if (player_name == ApplicationData.network_player_name)
					player_list_text += player_name+"*\n";
				else
					player_list_text += player_name+"\n";
				
				// player_points is indexed alongside player_list, so it needs at least as many
				// entries, in the same order.
				player_points_text += NetController.player_points[index] + "\n";
				index++;
			}

			PlayerList.text = player_list_text;
			PlayerPoints.text = player_points_text;

			NetController.new_data_player_list = false;
		}

		public void Back()
		{
			if (JoinGame != null) JoinGame.Disconnect(false);
			this.gameObject.SetActive(false);
		}

		private void SetGameModeString()
		{
			if (GameMode == null || NetController == null) return;

			if (NetController.game_mode == (int)ApplicationData.GameMode.BUILD_N_DRIVE)
				GameMode.text = "Game mode: Build'n'Drive";
			else if (NetController.game_mode == (int)ApplicationData.GameMode.TRACK_RACE_FAVORITE)
				GameMode.text = "Game mode: Race only";
			else
				GameMode.text = "Game mode: not set";
		}

		public void StartGame()
		{
			// Race-only games reset points before every start; Build'n'Drive keeps them unless
			// ResetPoints is used.
			if (NetController.game_mode == (int)ApplicationData.GameMode.TRACK_RACE_FAVORITE) NetController.ServerResetPoints();

			// Starts the race sequence from its first track.
			NetController.game_race_track_index = 0;
			NetController.ServerSendLoadLevel();
		}

		public void ResetPoints()
		{
			AskResetPoints.SetActive(false);
			NetController.ServerResetPoints();
		}
    }
}
