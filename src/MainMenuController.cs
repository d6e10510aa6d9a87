/*
 * Drives the main menu: it shows one panel at a time by deactivating all panels and activating the
 * requested one, keeping ApplicationData in step. On start it maps ApplicationData.game_mode to a
 * menu mode, so coming back from a game opens the matching menu. Panels with slow setup (level
 * list, tracks, favorites) first show the Loading overlay and wait three frames before they are
 * built. It also owns the menu music, which LevelLoadController stops and restarts around levels.
 * Exit quits the application, first showing an ad when the condition checked there holds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Advertisements;

public class MainMenuController : MonoBehaviour
{
    public enum MainMenuMode
    {
        MAIN,
        CAMPAIN,
        TRACKS,
        MULTIPLAYER,
        FAVORITS,
        OPTIONS,
        OPTIONS_AUDIO,
        OPTIONS_CONTROL,
        OPTIONS_VIEW
    }

    MainMenuMode mode;

    public GameObject MainMenu;
    public GameObject Campain;
    public GameObject Levels;
    public GameObject Tracks;
    public GameObject Favorits;

    public GameObject Options;
    public GameObject OptionsAudio;
    public GameObject OptionsControl;
    public GameObject OptionsView;


    public GameObject MultiplayerMain;
    public GameObject Loading;
    public Text Version;

    /// <summary>
    /// Frame countdown for clearing ApplicationData.main_menu_reload; it is reset to 5 each time it
    /// expires.
    /// </summary>
    int wait_frames = 5;

    bool allow_exit = true;

    void Awake()
    {
        // Init must run before the ApplicationData calls that follow.
        ApplicationData.Init();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ApplicationData.RegisterMusicAudiosSource(GetComponent<AudioSource>());
        Version.text = "Version " + ApplicationData.versiontxt;
        Version.gameObject.SetActive(false);
        Loading.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Ads are initialized only on platforms that support them; Exit also checks isReady before
        // showing one.
        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            Advertisement.Initialize("YOUR_GAME_ID", false);
        }

        // A game_mode without a case here leaves mainmenu_mode unchanged, so the menu stored
        // earlier is reopened below.
        switch (ApplicationData.game_mode)
        {
            case ApplicationData.GameMode.NONE:
                ApplicationData.mainmenu_mode = MainMenuMode.MAIN;
                break;

            case ApplicationData.GameMode.CAMPAIN:
                ApplicationData.mainmenu_mode = MainMenuMode.CAMPAIN;
                break;

            case ApplicationData.GameMode.NEWTRACK:
            case ApplicationData.GameMode.TRACK_RACE:
                ApplicationData.mainmenu_mode = MainMenuMode.TRACKS;
                break;

            case ApplicationData.GameMode.TRACK_RACE_FAVORITE:
                ApplicationData.mainmenu_mode = MainMenuMode.FAVORITS;
                break;
        }

        // Only MAIN, CAMPAIN, FAVORITS and TRACKS open a panel here; for other modes the panels
        // stay as they are in the scene.
        switch (ApplicationData.mainmenu_mode)
        {
            case MainMenuMode.MAIN:
                ChangeToMainMenu();
                break;

            case MainMenuMode.CAMPAIN:
                ChangeToCampain();
                break;

            case MainMenuMode.FAVORITS:
                ChangeToFavorits();
                break;

            case MainMenuMode.TRACKS:
                // The overlay stays up through the two frames in OpenTracks and the three more in
                // ChangeToTracks.
                Loading.SetActive(true);
                StartCoroutine(OpenTracks());

                break;
        }



    }

    // Update is called once per frame
    void Update()
    {
        if (ApplicationData.main_menu_reload)
        {
            // Starting from 5, the flag is cleared on the sixth Update: the counter goes 4, 3, 2,
            // 1, 0, then -1.
            wait_frames--;
            if (wait_frames < 0)
            {
                wait_frames = 5;
                ApplicationData.main_menu_reload = false;
            }
        }
    }

    /// <summary>
    /// Loading and Version are not in this set; callers switch those separately.
    /// </summary>
    private void DisableMenus()
    {
        MainMenu.SetActive(false);
        Campain.SetActive(false);
        Levels.SetActive(false);
        Tracks.SetActive(false);
        Favorits.SetActive(false);
        Options.SetActive(false);
        OptionsAudio.SetActive(false);
        OptionsControl.SetActive(false);
        OptionsView.SetActive(false);
        MultiplayerMain.SetActive(false);

    }


    /// <summary>
    /// Event function
    /// </summary>
    public void Exit()
    {
        Debug.Log("Quit");
        StopMusic();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // An ad is shown only when no game has been played and an ad is ready; pause = true is
        // passed in ShowOptions.
        if (ApplicationData.games_played == 0 && Advertisement.isReady())
        {
            ShowOptions options = new ShowOptions();
            options.pause = true;
            options.resultCallback = result =>
            {
                // The callback quits whatever the ad result was: finished, skipped or failed.
                Application.Quit();
            };

            Advertisement.Show(null, options);
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void ChangeToMainMenu()
    {
        DisableMenus();
        MainMenu.SetActive(true);
        // Of the ChangeTo methods, only this one and ChangeToCampain write
        // ApplicationData.mainmenu_mode, the value Start uses to pick a menu.
        mode = MainMenuMode.MAIN;
        ApplicationData.mainmenu_mode = mode;
        Version.gameObject.SetActive(false);
        allow_exit = true;
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void ChangeToCampain()
    {
        DisableMenus();
        Campain.SetActive(true);
        // Closes any restart confirmation left open from an earlier visit to the panel.
        Campain.GetComponent<MenuCampain>().HideAskRestartCampain();
        mode = MainMenuMode.CAMPAIN;
        ApplicationData.mainmenu_mode = mode;

        allow_exit = false;
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void ChangeToLevels()
    {
        allow_exit = false;
        Loading.SetActive(true);
        StartCoroutine(IEChangeToLevels());
    }

    IEnumerator IEChangeToLevels()
    {
        // Three end-of-frame waits let the Loading overlay be drawn before the panel is built.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        DisableMenus();
        Levels.SetActive(true);
        Levels.GetComponent<MenuLevels>().BuildLevelList();
    }

    /// <summary>
    /// Event function
    /// </summary>
    /// <param name="level"></param>
    public void ChangeToTracks(int level)
    {
        allow_exit = false;
        Loading.SetActive(true);
        StartCoroutine(IEChangeToTracks(level));
    }

    IEnumerator IEChangeToTracks(int level)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        DisableMenus();
        Tracks.SetActive(true);
        // Setup receives the level whose tracks are listed; OpenTracks passes
        // ApplicationData.current_level.
        Tracks.GetComponent<MenuLevelTracks>().Setup(level);
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void ChangeToOptions()
    {
        allow_exit = false;
        DisableMenus();
        Options.SetActive(true);
        // Options and its sub-panels set only the local mode, not ApplicationData.mainmenu_mode,
        // so Start never reopens them.
        mode = MainMenuMode.OPTIONS;
    }

    public void ChangeToOptionsAudio()
    {
        DisableMenus();
        OptionsAudio.SetActive(true);
        mode = MainMenuMode.OPTIONS_AUDIO;
    }

    public void ChangeToOptionsControl()
    {
        DisableMenus();
        OptionsControl.SetActive(true);
        mode = MainMenuMode.OPTIONS_CONTROL;
    }

    public void ChangeToOptionsView()
    {
        DisableMenus();
        OptionsView.SetActive(true);
        mode = MainMenuMode.OPTIONS_VIEW;
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void ChangeToFavorits()
    {
        allow_exit = false;
        Loading.SetActive(true);
        StartCoroutine(IEChangeToFavorits());
    }

    IEnumerator IEChangeToFavorits()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        DisableMenus();
        Favorits.SetActive(true);
        Favorits.GetComponent<MenuFavoriteTracks>().Setup();
        // Unlike the other deferred panels, this one records its mode, and only after the panel is
        // built.
        mode = MainMenuMode.FAVORITS;
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void ChangeToMultiplayerMain()
    {
        allow_exit = false;
        DisableMenus();
        MultiplayerMain.SetActive(true);
        // Only this panel turns the version text on; Awake and ChangeToMainMenu turn it off.
        Version.gameObject.SetActive(true);
    }

    public void PlayMusic()
    {
        // PlayMusic and StopMusic both use the AudioSource on this object, the same one registered
        // with ApplicationData in Awake.
        GetComponent<AudioSource>().Play();
    }
    public void StopMusic()
    {
        GetComponent<AudioSource>().Stop();
    }

    /// <summary>
    /// Fake Status, to  show loading screen before loading tracks files
    /// </summary>
    IEnumerator OpenTracks()
    {
        // Two frames pass with the overlay showing before all track infos are loaded through the
        // TrackController found at /MainMenu/TrackController.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        MenuTrackController TrackController = GameObject.Find("/MainMenu/TrackController").GetComponent<MenuTrackController>();
        TrackController.LoadAllTrackInfos();

        // ChangeToTracks then waits three more frames before setting up the Tracks panel.
        ChangeToTracks(ApplicationData.current_level);

    }

    public void OpenHowToPlay()
    {
        Application.OpenURL("http://www.racegame.example/tutorial.html");
    }

    public void BuyUrl()
    {
        Application.OpenURL("http://www.racegame.example/buy.html");
    }
}
