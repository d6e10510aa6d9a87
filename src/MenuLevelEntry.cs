/*
 * Fills one level row of the main menu with its number, track count, best price and best time, all
 * taken from MenuTrackController. Levels above ApplicationData.unlocked_levels get a pulsing lock
 * overlay. Unlocked rows get a click handler that opens that level's tracks. SetupEntry relies on
 * the controller references that Awake looks up.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelEntry : MonoBehaviour {
	public Text TextLevel;
	public Text TextTracks;
	public Text TextBestPrice;
	public Text TextBestTime;
	public Image LockedImage;
	public RawImage LevelImage;
	
	private MainMenuController MainMenu;
	private MenuTrackController TrackController;
	private bool locked;

	void Awake ()
	{
		MainMenu = GameObject.Find("/MainMenu/Canvas").GetComponent<MainMenuController>();
		TrackController = GameObject.Find("/MainMenu/TrackController").GetComponent<MenuTrackController>();
	}

	void Update ()
	{
		if (locked)
		{
			// The alpha swings between 0.4 and 1.6, and one full pulse takes 4 seconds.
			float alpha = Mathf.PingPong(Time.time * 0.6f, 1.2f) + 0.4f;
			Color new_color = LockedImage.color;
			new_color.a = alpha;
			LockedImage.color = new_color;
		}
	}

	public void SetupEntry(int level, Transform parent, float y)
	{
		this.transform.SetParent(parent);
		this.transform.localScale = new Vector3(1f, 1f, 1f);
		this.transform.localPosition = new Vector3(0f, y, 0f);

		TextLevel.text = level.ToString();
		TextTracks.text = TrackController.LevelGetNumTracks(level).ToString();

		TextBestPrice.text = TrackController.GetBestPrice(level).ToString();
		float time = TrackController.GetBestTime(level);
		if (time > 0)
		{
			// For example, 125.5 seconds shows as 02:05:50, where the last field is hundredths of
			// a second.
			int minutes = Mathf.FloorToInt(time / 60F);
			int seconds = Mathf.FloorToInt(time % 60F);
			int fraction = Mathf.FloorToInt((time * 100F) % 100F);
			TextBestTime.text = string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, fraction);
		}
		else
			TextBestTime.text = "--:--:--";

		// A level equal to unlocked_levels stays playable; only higher numbers lock.
		locked = level > ApplicationData.unlocked_levels;
		LockedImage.gameObject.SetActive(locked);
		if (!locked)
		{
			Button ButtonComponent = this.gameObject.GetComponent<Button>();
			if (ButtonComponent == null) ButtonComponent = this.gameObject.AddComponent<Button>();
			// Clearing the old listeners first stops a reused row from also opening a level it
			// showed earlier.
			ButtonComponent.onClick.RemoveAllListeners();
			ButtonComponent.onClick.AddListener(() => {
				MainMenu.ChangeToTracks(level);
			});
		}
		// Loads a texture named after the level, such as LevelImages/level3, from Resources; the
		// cast gives null if nothing loads.
		Texture new_image = Resources.Load("LevelImages/level"+level) as Texture;
		LevelImage.texture = new_image;
	}
}
