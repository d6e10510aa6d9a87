/*
 * Multiplayer level row: shows "Level n" and locks levels above ApplicationData.unlocked_levels
 * with a pulsing overlay. Clicking an unlocked row stores the level under ServerPreviousGameLevel
 * and opens the lobby in BUILD_N_DRIVE mode for that level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class LevelEntry : MonoBehaviour {
			public Text TextLevel;
			public Image LockedImage;
			public RawImage LevelImage;
			private bool locked;

		void Awake ()
		{

		}

		void Update ()
		{
			if (locked)
			{
				float alpha = Mathf.PingPong(Time.time * 0.6f, 1.2f) + 0.4f;
				Color new_color = LockedImage.color;
				new_color.a = alpha;
				LockedImage.color = new_color;
			}
		}

		public void SetupEntry(int level, Transform parent, float y, LobbyController Lobby)
		{
			this.transform.SetParent(parent);
			this.transform.localScale = new Vector3(1f, 1f, 1f);
			this.transform.localPosition = new Vector3(0f, y, 0f);

			TextLevel.text = "Level "+level;

			// Same unlock rule as the single-player rows: a level equal to unlocked_levels stays
			// open.
			locked = level > ApplicationData.unlocked_levels;
			LockedImage.gameObject.SetActive(locked);
			if (!locked)
			{
				Button ButtonComponent = this.gameObject.GetComponent<Button>();
				if (ButtonComponent == null) ButtonComponent = this.gameObject.AddComponent<Button>();
				ButtonComponent.onClick.RemoveAllListeners();
				ButtonComponent.onClick.AddListener(() => {
					// NewGameOrPlayPrevious reads this key to offer the level again later.
					PlayerPrefs.SetInt("ServerPreviousGameLevel", level);
					Lobby.Init((int)ApplicationData.GameMode.BUILD_N_DRIVE, level, string.Empty);
				});
			}
			Texture new_image = Resources.Load("LevelImages/level"+level) as Texture;
			LevelImage.texture = new_image;

			PlayerPrefs.Save();
		}
    }
}
