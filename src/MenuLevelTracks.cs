/*
 * Shows the tracks saved for one level as a scrolling list and handles deleting a track or
 * starting a new one. Setup clears the list and sets a flag, and the next Update calls
 * BuildTrackList. BuildTrackList has MenuTrackController reload all track infos, then builds one
 * MenuTrackEntry per track of the level. Each entry calls back into AskDeleteTrack, and a
 * confirmed delete ends in Setup, which starts the rebuild again.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelTracks : MonoBehaviour {

    public GameObject EntryPrefab;
    public RectTransform List;
    public Text TextLevel;
    public GameObject AskDeleteWindow;
    public Button AskDeleteYes;
    public GameObject Loading;

    private UnityEngine.Events.UnityAction actionDeleteEntry;
    private int num_tracks;
    private int level;
    /// <summary>
    /// Set by Setup so the rebuild happens on the next Update rather than at once.
    /// </summary>
    private bool load_tracks;
    private MenuTrackController TrackController;
    /// <summary>
    /// Latch for the global reload flag: it lets main_menu_reload trigger only one rebuild until
    /// that flag goes false again.
    /// </summary>
    private bool allow_reload = true;

    void Awake()
    {
        TrackController = GameObject.Find("/MainMenu/TrackController").GetComponent<MenuTrackController>();
    }

	void Update () {
        if (load_tracks || (allow_reload && ApplicationData.main_menu_reload))
        {
            load_tracks = false;
            allow_reload = false;
            BuildTrackList();
        }

        // Re-arms the latch once the global flag is cleared, so a flag that stays set does not
        // rebuild the list every frame.
        if (!ApplicationData.main_menu_reload) allow_reload = true;
    }

    public void Setup(int _level)
    {
        // clear the track list
        foreach (Transform track in List.transform)
        {
            // Destroy is deferred to the end of the frame, so BuildTrackList clears the list again
            // before adding entries.
            Destroy(track.gameObject);
        }

        level = _level;

        load_tracks = true;

        AskDeleteWindow.SetActive(false);

    }

    void BuildTrackList()
    {

        Debug.Log("Level Tracks: BuildTrackList");

        // clear the track list
        foreach (Transform track in List.transform)
        {
            Destroy(track.gameObject);
        }

        // Vertical spacing between entries. Entry i sits at -240*i-55, so the first entry is at
        // -55 and the second is at -295.
        float distance = 240f;

        // Read info for all tracks
        TrackController.LoadAllTrackInfos();
        // InitFetchLevelTracks must run after LoadAllTrackInfos, because the per-level counts and
        // the fetched tracks come from the list that LoadAllTrackInfos fills.
        TrackController.InitFetchLevelTracks(level);

        // Get number of tracks
        num_tracks = TrackController.LevelGetNumTracks();

        // Set level text
        TextLevel.text = "Level " + level + ", " + num_tracks + " Track" + (num_tracks == 1 ? "" : "s");

        for (int i = 0; i < num_tracks; i++)
        {
            // get track info
            MenuTrackController.Track TrackInfo = TrackController.FetchTrack(i);

            // instanciate track prefab
            GameObject prefab = (GameObject)Instantiate(EntryPrefab);
            MenuTrackEntry TrackEntry = prefab.GetComponent<MenuTrackEntry>();
            TrackEntry.SetupEntry(TrackInfo, List.transform, -distance * i - 55f, gameObject, ApplicationData.GameMode.TRACK_RACE);
        }

        // Content height grows with the count. For 3 tracks it is 240*2-55 = 425.
        List.sizeDelta = new Vector2(100f, distance * (num_tracks - 1) - 55f);

        Loading.SetActive(false);
    }

    public void NewTrack()
    {
        ApplicationData.game_mode = ApplicationData.GameMode.NEWTRACK;
        ApplicationData.load_level = level;
        // Id 0 is passed with NEWTRACK mode.
        ApplicationData.load_track_id = 0;
        ApplicationData.race_only = false;
        ApplicationData.is_campain = false;
        ApplicationData.is_network_game = false;
        GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().LoadLevel();
    }

    public void AskDeleteTrack(int id)
    {
        AskDeleteWindow.SetActive(true);

        // Clears earlier listeners so that only the track from the latest request is deleted,
        // instead of every track asked about before.
        AskDeleteYes.onClick.RemoveAllListeners();
        actionDeleteEntry = (() => { DeleteTrack(id); });
        AskDeleteYes.onClick.AddListener(actionDeleteEntry);
    }

    public void DeleteTrack(int id)
    {
        TrackController.DeleteTrack(id);

        // Setup hides the confirmation window and flags a rebuild, so the list reflects the
        // deletion on the next Update.
        Setup(level);
    }
}
