/*
 * Entry screen for multiplayer. The server and join buttons both refuse an empty player name and
 * show NameError instead. Otherwise they save the name to PlayerPrefs and
 * ApplicationData.network_player_name before opening the next window. Hosting goes through
 * SelectServerGameMode.Init, which starts the server; joining just shows the join window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class MainMenu : MonoBehaviour {
		public InputField PlayerName;
		public GameObject Server;
		public GameObject Join;
		public GameObject NameError;

		public MainMenuController BaseMainMenu;

		void Start ()
		{
			// Prefills the name field from the last saved value.
			PlayerName.text = PlayerPrefs.GetString("PlayerName", string.Empty);
			NameError.SetActive(false);
		}

		public void StartServerMenu()
		{
			if (PlayerName.text == string.Empty)
			{
				NameError.SetActive(true);
				return;
			}
			NameError.SetActive(false);
			PlayerPrefs.SetString("PlayerName", PlayerName.text);
			PlayerPrefs.Save();
			ApplicationData.network_player_name = PlayerName.text;
			Server.GetComponent<SelectServerGameMode>().Init();
		}

		public void StartJoinMenu()
		{
			if (PlayerName.text == string.Empty)
			{
				NameError.SetActive(true);
				return;
			}
			NameError.SetActive(false);
			PlayerPrefs.SetString("PlayerName", PlayerName.text);
			PlayerPrefs.Save();
			ApplicationData.network_player_name = PlayerName.text;
			Join.SetActive(true);
		}

		public void Back()
		{
			NameError.SetActive(false);
			BaseMainMenu.ChangeToMainMenu();
		}
    }
}
