/*
 * Lets the host build a race playlist. Favorite tracks fill one list with add entries, and each
 * add appends a removable entry to a second list. The picks are kept as a '|'-joined id string,
 * written to the ServerPreviousTracks preference and to NetworkController.game_race_tracks after
 * each add or removal. Enable decides between an empty list and the previous one, and OnEnable
 * then rebuilds both lists by replaying the saved ids through AddTrack. The lobby button appears
 * after an add and hides when the count drops below one.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class ServerRaceSelectTracks : MonoBehaviour {
			public RectTransform ListFavorites;
			public RectTransform ListSelected;
			public GameObject EntryPrefabAdd;
			public GameObject EntryPrefabSelected;
			public Text SelectedTracks;
			public LobbyController Lobby;
			public Button LobbyButton;

		private MenuTrackController TrackController;
		private int num_selected_tracks;
		/// <summary>
		/// Gives each selected entry a list_id one higher than the last, and resets only when the
		/// lists rebuild, so removals leave gaps but never repeat an id.
		/// </summary>
		private int added_id;
		/// <summary>
		/// False until Start, so the first OnEnable, which Unity runs before Start, does nothing;
		/// Start then runs the build, and later activations build directly.
		/// </summary>
		private bool allow_track_load;
		private NetworkController NetController;

		public string track_ids = string.Empty;

		public void Enable(bool new_game)
		{
			if (NetController == null) NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
			// A new game drops the previous playlist; otherwise OnEnable rebuilds the selected
			// list from it.
			if (new_game) NetController.game_race_tracks = string.Empty;
			track_ids = NetController.game_race_tracks;
			// Activation comes last because it runs OnEnable, which reads the track_ids set just
			// above.
			gameObject.SetActive(true);
		}

		float distance = 200;

		void Awake ()
		{
			TrackController = GameObject.Find("/MainMenu/TrackController").GetComponent<MenuTrackController>();
			NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
		}

		void Start ()
		{
			allow_track_load = true;
			OnEnable();
		}

		void Update ()
		{

		}

		void OnEnable()
		{
			if (!allow_track_load) return;

			LobbyButton.gameObject.SetActive(false);
			TrackController.LoadAllTrackInfos();

			foreach (Transform child in ListFavorites.transform)
			{
				Destroy(child.gameObject);
			}
			foreach (Transform child in ListSelected.transform)
			{
				Destroy(child.gameObject);
			}
			num_selected_tracks = 0;
			SelectedTracks.text = "Selected Tracks (" + num_selected_tracks+")";
			added_id = 0;
			BuildTrackListFavorites();
			if (track_ids != string.Empty)
			{
				Debug.Log("build "+track_ids);
				BuildSelectedList(track_ids);
			}
		}

		void BuildTrackListFavorites()
		{
			TrackController.LoadAllTrackInfos();
			TrackController.InitFetchFavoriteTracks();
			int List1_num_tracks = TrackController.FavoritesGetNumTracks();
			for (int i = 0; i < List1_num_tracks; i++)
			{
				MenuTrackController.Track TrackInfo = TrackController.FetchFavoriteTrack(i);
				GameObject TrackEntry = Instantiate(EntryPrefabAdd) as GameObject;
				TrackEntry.GetComponent<ServerTrackEntry>().SetupEntry(TrackInfo, ListFavorites.transform, -distance*i-55, this, false, 0);
			}
			ListFavorites.sizeDelta = new Vector2(100f, distance*(List1_num_tracks-1)-55);
		}

		void BuildSelectedList(string new_track_ids)
		{
			// Both holders are emptied first because AddTrack appends to them, so replaying "3|7"
			// rebuilds exactly "3|7"; ids with no matching track are skipped.
			track_ids = string.Empty;
			NetController.game_race_tracks = string.Empty;
			int num_tracks = TrackController.Tracks.Count;

			string[] track_array = new_track_ids.Split(new char[] { '|' } );
			foreach (string track_id in track_array)
			{
				int tid = int.Parse(track_id);
				for (int i = 0; i < num_tracks; i++)
				{
					if (TrackController.Tracks[i].id == tid)
					{
						AddTrack(TrackController.Tracks[i]);
						break;
					}
				}
			}
		}

		public void AddTrack(MenuTrackController.Track TrackInfo)
		{
			added_id++;
			GameObject TrackEntrySelected = Instantiate(EntryPrefabSelected) as GameObject;
			// Each new entry takes the next slot down: the first at y = -55, the second at -255.
			TrackEntrySelected.GetComponent<ServerTrackEntry>().SetupEntry(TrackInfo, ListSelected.transform, -distance*num_selected_tracks-55, this, true, added_id);
			num_selected_tracks++;
			ListSelected.sizeDelta = new Vector2(100f, distance*(num_selected_tracks-1)-55);
			Vector3 new_v = ListSelected.localPosition;
			// Moves the list up 200 units per entry plus 100, for example to y = 700 after three
			// adds.
			new_v.y = num_selected_tracks*200+100;
			ListSelected.localPosition = new_v;
			SelectedTracks.text = "Selected Tracks (" + num_selected_tracks+")";

			int track_id = TrackInfo.id;
			if (track_ids != string.Empty)
				track_ids += "|";
			track_ids += track_id;

			PlayerPrefs.SetString("ServerPreviousTracks", track_ids);
			PlayerPrefs.Save();

			NetController.game_race_tracks = track_ids;

			LobbyButton.gameObject.SetActive(true);
		}

		public void RemoveTrack(GameObject o, int list_id, int track_id)
		{
			// Rebuilds track_ids from the remaining entries in child order, and moves every entry
			// added after the removed one up by one slot.
			track_ids = string.Empty;
			foreach (Transform child in ListSelected.transform)
			{
				ServerTrackEntry entry = child.GetComponent<ServerTrackEntry>();
				if (entry.list_id != list_id)
				{
					if (track_ids != string.Empty)
						track_ids += "|";
					track_ids += entry.track_id;
				
					if (entry.list_id > list_id)
					{
						child.transform.localPosition += new Vector3(0, distance, 0);
					}
				}
			}

			// Destroy only takes effect at the end of the frame, so it is the list_id check above
			// that leaves this entry out of track_ids.
			Destroy(o);

			num_selected_tracks--;
			ListSelected.sizeDelta = new Vector2(100f, distance*(num_selected_tracks-1)-55);
			SelectedTracks.text = "Selected Tracks (" + num_selected_tracks+")";

			PlayerPrefs.SetString("ServerPreviousTracks", track_ids);
			PlayerPrefs.Save();

			NetController.game_race_tracks = track_ids;

			if (num_selected_tracks < 1) 
				LobbyButton.gameObject.SetActive(false);
		}

		public void GoToLobby()
		{
			Lobby.Init((int)ApplicationData.GameMode.TRACK_RACE_FAVORITE, 0, string.Empty);
		}
    }
}
