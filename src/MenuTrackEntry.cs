/*
 * One row in a level's track list. SetupEntry places the row under the list, shows build cost,
 * best race time, thumbnail and favorite mark, and adds a click handler that loads the track in
 * race-only mode. Favorite and delete actions go back to MenuTrackController and to the
 * MenuLevelTracks object passed in at setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTrackEntry : MonoBehaviour {

    public RawImage TrackImage;
    public Text Costs;
    public Text RacingTime;
    public Button SetFavorit;
    public GameObject FavoritImage;
    private MainMenuController MainMenu;
    private MenuTrackController TrackController;
    MenuTrackController.Track TrackInfo;
    /// <summary>
    /// The MenuLevelTracks owner passed in through SetupEntry, and the target for delete requests.
    /// </summary>
    GameObject LevelTracks;

	void Awake () {
        MainMenu = GameObject.Find("/MainMenu/Canvas").GetComponent<MainMenuController>();
        TrackController = GameObject.Find("/MainMenu/TrackController").GetComponent<MenuTrackController>();
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}

    public void SetupEntry(MenuTrackController.Track _TrackInfo, Transform parent, float y, GameObject _LevelTracks, ApplicationData.GameMode game_mode)
    {
        transform.SetParent(parent);
        // Resets the scale after reparenting, so the row is not left scaled by the parent
        // transform.
        transform.localScale = new Vector3(1, 1, 1);
        transform.localPosition = new Vector3(0, y, 0);

        TrackInfo = _TrackInfo;
        LevelTracks = _LevelTracks;

        // costs
        Costs.text = TrackInfo.build_price.ToString();

        // racing time
        float newTime = TrackInfo.race_time;
        // A time of 0 means not raced, matching GetBestTime's rule.
        if (newTime == 0)
        {
            RacingTime.text = "--:--:--";
        }
        else
        {
            int minutes = Mathf.FloorToInt(newTime / 60F);
            int seconds = Mathf.FloorToInt(newTime % 60F);
            // For 75.5 s this gives minutes 1, seconds 15 and hundredths 50, which is shown as
            // "01:15:50".
            int hundredths = Mathf.FloorToInt((newTime * 100F) % 100);
            RacingTime.text = string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, hundredths);
        }

        // The Button is added at runtime, and its listener captures TrackInfo and game_mode from
        // this setup call.
        Button button = (Button)gameObject.AddComponent(typeof(Button));
        button.onClick.AddListener(() => {

            ApplicationData.game_mode = game_mode;
            ApplicationData.load_track_id = TrackInfo.id;
            ApplicationData.load_level = TrackInfo.level_number;
            ApplicationData.race_only = true;
            ApplicationData.is_campain = false;
            ApplicationData.is_network_game = false;
            GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().LoadLevel();
        });

        string textureLocation = Application.persistentDataPath + "/TrackImages/track" + TrackInfo.id + ".jpg";

        // load track image
        if (System.IO.File.Exists(textureLocation))
        {
            byte[] fileData = System.IO.File.ReadAllBytes(textureLocation);
            // The initial size is replaced by LoadImage with the decoded image's dimensions.
            Texture2D texture = new Texture2D(256, 256);
            texture.LoadImage(fileData);
            TrackImage.texture = texture;
        }

        FavoritImage.SetActive(TrackInfo.favorit);

    }

    public void FavoritTrack()
    {
        TrackController.ToggleFavorit(TrackInfo.id);
        // TrackInfo is the instance from the controller's list while that list has not been
        // reloaded, so it already carries the toggled flag.
        FavoritImage.SetActive(TrackInfo.favorit);
    }

    public void DeleteTrack()
    {
        // Only opens the confirmation window. The actual delete runs when its Yes button is
        // pressed.
        LevelTracks.GetComponent<MenuLevelTracks>().AskDeleteTrack(TrackInfo.id);
    }

}
