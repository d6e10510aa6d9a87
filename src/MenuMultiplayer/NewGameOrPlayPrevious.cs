/*
 * Offers a play-again button, for the last Build'n'Drive level or the last race track list
 * depending on raceOnly. Each time the window is enabled it reads the saved choice and disables
 * the button if there is none. PlayAgain then opens the lobby in the matching mode.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class NewGameOrPlayPrevious : MonoBehaviour {
			public Button PlayAgainButton;
			public Text LevelNumber;
			public LobbyController Lobby;
			public bool raceOnly;
		
		private int prev_level;
		private string prev_tracks;

		private NetworkController NetController;

		void Awake ()
		{
			NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
			// Restores the last race track list into NetworkController before other windows read
			// it; ServerRaceSelectTracks writes the same key.
			NetController.game_race_tracks = PlayerPrefs.GetString("ServerPreviousTracks", string.Empty);
		}

		void Update ()
		{

		}

		void OnEnable()
		{
			if (!raceOnly) EnableBuildNDrive();
			else EnableRaceOnly();
		}

		void EnableBuildNDrive()
		{
			prev_level = PlayerPrefs.GetInt("ServerPreviousGameLevel", 0);
			// 0 is the default when no level was saved; real levels start at 1.
			if (prev_level == 0)
			{
				LevelNumber.text = string.Empty;
				PlayAgainButton.interactable = false;
			}
			else
			{
				LevelNumber.text = "Level "+prev_level;
				PlayAgainButton.interactable = true;
			}
		}

		void EnableRaceOnly()
		{
			prev_tracks = NetController.game_race_tracks;
			if (prev_tracks == string.Empty)
			{
				LevelNumber.text = string.Empty;
				PlayAgainButton.interactable = false;
			}
			else
			{
				// Track ids are joined with '|', so "4|9|12" shows as "3 Tracks".
				string[] prev_tracks_array = prev_tracks.Split('|');
				LevelNumber.text = prev_tracks_array.Length+" Track"+((prev_tracks_array.Length != 1) ? "s" : string.Empty);
				PlayAgainButton.interactable = true;
			}
		}

		public void PlayAgain()
		{
			Lobby.Init(raceOnly ? (int)ApplicationData.GameMode.TRACK_RACE_FAVORITE : (int)ApplicationData.GameMode.BUILD_N_DRIVE, prev_level, string.Empty);
		}
    }
}
