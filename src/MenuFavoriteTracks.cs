/*
 * Fills a scrolling list with one entry per favorite track and shows how many there are. Setup
 * clears the list and sets load_tracks, and the next Update does the build. Update also rebuilds
 * once whenever ApplicationData.main_menu_reload is set, and allow_reload holds it to a single
 * build until that flag clears. BuildTrackList fetches the favorites from MenuTrackController and
 * passes each new entry its track, its position and the TRACK_RACE_FAVORITE mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuFavoriteTracks : MonoBehaviour {

	public GameObject EntryPrefab;
	public RectTransform List;
	public Text TextLevel;
	public GameObject Loading;

	private int num_tracks;
	private bool load_tracks;
	private MenuTrackController TrackController;
	private bool allow_reload = true;

	void Awake ()
	{
		TrackController = GameObject.Find("/MainMenu/TrackController").GetComponent<MenuTrackController>();
	}
	
	void Update ()
	{
		if (load_tracks || (allow_reload && ApplicationData.main_menu_reload))
		{
			load_tracks = false;
			allow_reload = false;
			BuildTrackList();
		}
		// Reload is re-armed only once main_menu_reload is false again, so a flag that stays set
		// does not rebuild on every frame.
		if (!ApplicationData.main_menu_reload) allow_reload = true;
	}

	public void Setup()
	{
		TrackController.LoadAllTrackInfos();
		foreach (Transform child in List.transform)
		{
			// Emptying the list here clears it at once, a frame before Update rebuilds it.
			Destroy(child.gameObject);
		}
		
		load_tracks = true;
	}

	private void BuildTrackList()
	{
		foreach (Transform child in List.transform)
		{
			Destroy(child.gameObject);
		}

		// Entries sit 240 units apart, starting 55 below the top: the entry at i = 2 goes to y =
		// -535.
		float distance = 240f;

		TrackController.LoadAllTrackInfos();
		TrackController.InitFetchFavoriteTracks();
		num_tracks = TrackController.FavoritesGetNumTracks();
		
		// Shows "1 Track" for exactly one; otherwise "0 Tracks", "3 Tracks" and so on.
		TextLevel.text = num_tracks+" Track"+((num_tracks != 1) ? "s" : string.Empty);
		
		for (int i = 0; i < num_tracks; i++)
		{
			MenuTrackController.Track TrackInfo = TrackController.FetchFavoriteTrack(i);
			
			GameObject TrackEntry = Instantiate(EntryPrefab) as GameObject;
			
			TrackEntry.GetComponent<MenuTrackEntry>().SetupEntry(TrackInfo, List.transform, -distance*i-55, this.gameObject, ApplicationData.GameMode.TRACK_RACE_FAVORITE);
		}
		List.sizeDelta = new Vector2(100f, distance*(num_tracks-1)-55);

		Loading.SetActive(false);
	}
}
