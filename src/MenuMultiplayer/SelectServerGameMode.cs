/*
 * Server setup window. Init shows it, hides the mode buttons and asks NetworkController to start a
 * server, with progress written to ServerStatus. When Unity's OnServerInitialized message arrives,
 * it shows the address and port and reveals the Build'n'Drive and Race-only buttons. CloseServer
 * shuts the server down through NetworkController and hides the window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class SelectServerGameMode : MonoBehaviour {
			public Button BuildNDrive;
			public Button RaceOnly;
			public Text ServerStatus;
			public Text IPAddress;

		private GameMode game_mode;
		private NetworkController NetController;

		void Start ()
		{
			IPAddress.text = string.Empty;
			NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
			IPAddress.gameObject.SetActive(false);
			// Hidden after setup; MainMenu.StartServerMenu reopens it through Init.
			this.gameObject.SetActive(false);	
		}

		public void Init()
		{
			this.gameObject.SetActive(true);
			HideItems();
			
			ServerStatus.text = "Starting server...";
			ServerStatus.color = Color.white;
			IPAddress.text = string.Empty;
			IPAddress.gameObject.SetActive(true);
			NetController.InitServer(ServerStatus);
		}

		void OnServerInitialized()
		{
			ServerStatus.text = "Server initialized and ready for players.";
			ServerStatus.color = Color.green;
			// Address and port come from the legacy Network API's local player.
			IPAddress.text = "IP Address: " + Network.player.ipAddress + "    Port: " + Network.player.port;
			EnableGameTypeButtons();
		}	

		public void CloseServer()
		{
			IPAddress.text = string.Empty;
			IPAddress.gameObject.SetActive(false);
			NetController.CloseServer();
			this.gameObject.SetActive(false);
		}

		void HideItems()
		{
			BuildNDrive.gameObject.SetActive(false);
			RaceOnly.gameObject.SetActive(false);
		}

		void EnableGameTypeButtons()
		{
			BuildNDrive.gameObject.SetActive(true);
			RaceOnly.gameObject.SetActive(true);
		}

		public void SelectBuildNDrive()
		{
			HideItems();
			game_mode = GameMode.BUILDNDRIVE;

			if (PlayerPrefs.HasKey("ServerBuildNDrive"))
			{
			}
		}
		
		public void SelectNewGame()
		{
			if (game_mode == GameMode.BUILDNDRIVE) NewGameBuildNDrive();
			else NewGameRaceOnly();
		}

		void NewGameBuildNDrive()
		{
			HideItems();
		}
		
		void NewGameRaceOnly()
		{
		}

		/// <summary>
		/// A mode choice local to this window, separate from ApplicationData.GameMode.
		/// </summary>
		enum GameMode
		{
			BUILDNDRIVE,
			RACEONLY
		}
    }
}
