/*
 * Persistent level loader: it keeps itself, the main menu and the event system alive across scene
 * loads, replaces the current scene with the chosen level asynchronously, and tears the level down
 * again on the way back to the menu. LoadLevel reads ApplicationData.load_level, looks up the
 * scene in LevelInfos, shows the loading screen and starts the load. Update feeds the slider and,
 * once the operation finishes, stops the menu music and calls LevelLoadingDone, which hides the
 * menu and notifies NetController in network games. ChangeToMainMenu deletes the level's root
 * objects, restores the menu and re-enables input a few frames later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelLoadController : MonoBehaviour
{
    /// <summary>
    /// Pairs a scene name with the text shown for it on the loading screen.
    /// </summary>
    class LevelInfo
    {
        public string unity_name;       // name in unity3d
        public string public_name;      // displayed level name
        public string info_text;        // description

        public LevelInfo(string _unity, string _public, string _info)
        {
            unity_name = _unity;
            public_name = _public;
            info_text = _info;
        }

        public string GetName()
        {
            return public_name + "   " + info_text;

        }
    }

    /// <summary>
    /// Ordered by level number: entry i holds level i+1. The ninth entry, CampainFinished, has no
    /// display text.
    /// </summary>
    List<LevelInfo> LevelInfos = new List<LevelInfo>();

    /// <summary>
    /// Frames left before EventSystemObject is re-enabled; -1 or 0 means no countdown is running.
    /// </summary>
    int framewait_enable_eventsystem = -1;

    AsyncOperation async;
    public GameObject MainMenu;
    public GameObject LoadingScreen;
    public Slider LoadingSlider;
    public GameObject EventSystemObject;
    public GameObject MainMenuCanvas;
    public Text LevelInfoText;

    bool load_level; // load a level 
    int level_number;
    bool enable_level; // load level and delete main menu
    int framewait;
    bool level_loaded;

    GameObject Level;

    NetworkController NetController;
    bool is_network_game;

    AudioListener MyAudioListener;

    void Awake()
    {
        // These objects must survive the non-additive LoadLevelAsync in LoadLevel, which otherwise
        // unloads every object of the previous scene.
        DontDestroyOnLoad(this);
        DontDestroyOnLoad(MainMenu);
        DontDestroyOnLoad(EventSystemObject);

        LevelInfos.Add(new LevelInfo("Level001-tutorial", "Level 1", "Tutorial Level, 0 Bonus Fields"));
        LevelInfos.Add(new LevelInfo("Level002-tutorial", "Level 2", "Tutorial Level, 0 Bonus Fields"));
        LevelInfos.Add(new LevelInfo("Level003-tutorial", "Level 3", "Tutorial Level, 0 Bonus Fields"));

        LevelInfos.Add(new LevelInfo("Level004-xsmall-desert", "Level 4", "Size Extra Small, 2 Bonus Fields"));
        LevelInfos.Add(new LevelInfo("Level005-small-desert-action", "Level 5", "Size Small, 1 Bonus Field   !!! ACTION LEVEL !!!"));
        LevelInfos.Add(new LevelInfo("Level006-medium-desert", "Level 6", "Size Medium, 5 Bonus Fields"));
        LevelInfos.Add(new LevelInfo("Level007-medium-desert", "Level 7", "Size Medium, 8 Bonus Fields"));
        LevelInfos.Add(new LevelInfo("Level008-small-desert-action", "Level 8", "Size Medium, 1 Bonus Field   !!! ACTION LEVEL !!!"));

        LevelInfos.Add(new LevelInfo("CampainFinished", string.Empty, string.Empty));
    }

    // Use this for initialization
    void Start()
    {
        load_level = false;
        enable_level = false;
        level_loaded = false;
        MyAudioListener = GetComponent<AudioListener>();
        NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
    }

    // Update is called once per frame
    void Update()
    {
        // Only LoadLevel sets async; load_level is cleared in LevelLoadingDone, so this branch
        // completes once per load.
        if (load_level && async != null)
        {
            LoadingSlider.value = async.progress;

            if (async.isDone)
            {
                MainMenuCanvas.GetComponent<MainMenuController>().StopMusic();
                LevelLoadingDone();
            }
        }

        if (framewait_enable_eventsystem > 0)
        {
            // ChangeToMainMenu sets the counter to 5, so input returns on the fifth Update after
            // that call.
            framewait_enable_eventsystem--;
            if (framewait_enable_eventsystem == 0)
            {
                EventSystemObject.SetActive(true);
            }
        }

    }

    public void LoadLevel()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Only a level loaded by this controller is deleted: level_loaded is set in
        // LevelLoadingDone and cleared in DeleteLevel.
        if (level_loaded)
            // if there is a level, unload it first
            DeleteLevel();

        enable_level = false;
        MainMenu.SetActive(true);
        LoadingSlider.value = 0f;
        LoadingScreen.SetActive(true);
        Debug.Log("force level load");

        ApplicationData.ResetTrackData();
        level_number = ApplicationData.load_level;
        // load_level is 1-based: 1 maps to index 0 (Level001-tutorial) and 9 maps to
        // CampainFinished. Values outside 1–9 throw ArgumentOutOfRangeException here.
        LevelInfoText.text = LevelInfos[level_number - 1].GetName();

        string scene = GetSceneName(level_number);
        ApplicationData.current_level = level_number;

        // The load is non-additive, so the previous scene is unloaded except for the
        // DontDestroyOnLoad objects.
        async = Application.LoadLevelAsync(scene);
        async.allowSceneActivation = true;

        // Input stays blocked while loading; the countdown started in ChangeToMainMenu switches it
        // back on.
        EventSystemObject.SetActive(false);
        load_level = true;
    }

    public void ChangeToMainMenu()
    {
        DeleteLevel();
        MainMenu.SetActive(true);
        SetOwnAudioListener();
        framewait_enable_eventsystem = 5;
        ApplicationData.main_menu_reload = true;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        MainMenuCanvas.GetComponent<MainMenuController>().PlayMusic();
    }

    private void DeleteLevel()
    {
        // Destroys every root object not tagged Keep, and children go with their roots.
        // FindObjectsOfType skips inactive objects, so any root that is inactive at this point is
        // left alone.
        GameObject[] all_objects = FindObjectsOfType<GameObject>();
        List<GameObject> delete_objects = new List<GameObject>();

        foreach (GameObject m in all_objects)
        {
            if (m.transform.parent == null && m.tag != "Keep")
                delete_objects.Add(m);
        }

        foreach (GameObject m in delete_objects)
        {
            Destroy(m);
        }

        // Destroy only takes effect at the end of the frame, so the objects queued above still
        // exist when this runs.
        ApplicationData.UpdateFXAudioSources();

        level_loaded = false;
    }

    private void LevelLoadingDone()
    {
        Debug.Log("Loading complete.");

        LoadingScreen.SetActive(false);
        MainMenu.SetActive(false);

        load_level = false;
        level_loaded = true;

        // In network games NetController.ClientReportLevelLoaded is called once per completed
        // load.
        if (ApplicationData.is_network_game)
        {
            NetController.ClientReportLevelLoaded();
        }
    }

    private int GetNextLevel()
    {
        ApplicationData.current_level++;
        return ApplicationData.current_level;
    }

    private string GetSceneName(int number)
    {
        // Uses the same 1-based mapping as LoadLevel; number must be between 1 and the count of
        // LevelInfos.
        return LevelInfos[number - 1].unity_name;
    }

    /// <summary>
    /// from MainMenuScene to game
    /// disable the audiolistener of the main menu,
    /// enable for the game
    /// </summary>
    /// <param name="g"></param>
    public void SetAudioListener(GameObject g)
    {
        // Moves listening from this object to g so that only one of the two listeners is on.
        // SetOwnAudioListener later turns this one back on without touching g's listener.
        MyAudioListener.enabled = false;
        g.GetComponent<AudioListener>().enabled = true;
    }

    /// <summary>
    /// from game to main menu scene
    /// disable the audiolistener of level,
    /// enable for this script
    /// </summary>
    private void SetOwnAudioListener()
    {
        MyAudioListener.enabled = true;
    }

}
