/*
 * Campaign panel: shows the player's campaign level and score, a paged table of per-level costs
 * and times, and buttons to play, restart and page through the table. ReloadData pulls fresh
 * values from CampainData, fills the table five levels per page, jumps to the last page and
 * decides which buttons are visible. Update then slides StatisticParent toward the chosen page.
 * PlayCampain writes the campaign settings into ApplicationData and hands off to
 * LevelLoadController.LoadLevel, which loads the level stored in load_level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCampain : MonoBehaviour
{
    public GameObject AskRestartCampainWindow;
    public Text CampainStatus;

    public Transform StatisticParent;
    public GameObject[] Pages;
    public GameObject StatisticArea;

    public GameObject ButtonRestartCampain;
    public GameObject ButtonLeft;
    public GameObject ButtonRight;
    public GameObject ButtonPlay;

    CampainData data;

    int level;
    int score;

    int statistic_pages;
    Vector3 statistic_new_position;
    int statistic_current_page;

    bool campain_completed;

    bool reload_data = true;

    void Awake()
    {
        data = new CampainData();
        // Assumes Pages has at least three entries, each with TextLevel, TextCosts and TextTime
        // children.
        for (int i = 0; i < 3; i++)
        {
            Pages[i].transform.FindChild("TextLevel").GetComponent<Text>().text = string.Empty;
            Pages[i].transform.FindChild("TextCosts").GetComponent<Text>().text = string.Empty;
            Pages[i].transform.FindChild("TextTime").GetComponent<Text>().text = string.Empty;
        }
    }

    void OnEnable()
    {
        ReloadData();
        // Data is reloaded now and, through this flag, again on the next Update.
        reload_data = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (reload_data)
        {
            ReloadData();
        }
        else
        {
            // Each frame covers a fraction deltaTime*10 of the remaining distance, easing toward
            // the target; at 60 fps that is about a sixth per frame.
            StatisticParent.localPosition = Vector3.Lerp(StatisticParent.localPosition, statistic_new_position, Time.deltaTime * 10);
        }
    }

    private void ReloadData()
    {
        reload_data = false;

        data.Reload();

        FillStatistic();

        level = data.level;
        AskRestartCampainWindow.SetActive(false);

        // Starting from the current position keeps y and z fixed; only x is changed below and by
        // the page buttons.
        statistic_new_position = StatisticParent.localPosition;

        // Level 0 means no campaign progress: the table is hidden and play starts at level 1.
        if (level == 0)
        {
            StatisticArea.SetActive(false);
            level = 1;
        }
        else
        {
            StatisticArea.SetActive(true);
        }

        // Restarting is offered only once the player is past level 1.
        ButtonRestartCampain.SetActive(level > 1);

        // The CampainCompleted preference takes precedence over the level: when it is set, Play is
        // hidden and only the score is shown.
        if (PlayerPrefs.GetInt("CampainCompleted", 0) == 0)
        {
            CampainStatus.text = "Level: " + (level).ToString() + "\nScore: " + data.score.ToString();
            campain_completed = false;
            ButtonPlay.SetActive(true);
        }
        else
        {
            CampainStatus.text = "Campain completed\nScore: " + data.score.ToString();
            campain_completed = true;
            ButtonPlay.SetActive(false);
        }

        if (statistic_pages > 0)
        {
            statistic_current_page = statistic_pages - 1;
            // Targets the last filled page: with a 1920-pixel width and 2 pages, x becomes -1920.
            statistic_new_position.x = -Screen.currentResolution.width * statistic_current_page;
        }

        SetButtonActiveStates();

        Debug.Log("Campain data reloaded");
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void PlayCampain()
    {
        ApplicationData.game_mode = ApplicationData.GameMode.CAMPAIN;
        ApplicationData.load_level = level;
        ApplicationData.is_campain = true;
        ApplicationData.is_network_game = false;
        ApplicationData.load_track_id = -1;

        // The loader is found at /LevelLoader and reads load_level to choose the scene.
        GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().LoadLevel();
    }

    private void RemoveTracksCampainFlag()
    {

    }

    public void ShowAskRestartCampain()
    {
        AskRestartCampainWindow.SetActive(true);
    }

    public void HideAskRestartCampain()
    {
        AskRestartCampainWindow.SetActive(false);
    }

    /// <summary>
    /// Event function
    /// </summary>
    public void RestartCampain()
    {
        AskRestartCampainWindow.SetActive(false);
        // Resets the stored data, clears the completed flag and starts level 1 straight away,
        // without reloading this panel.
        data.Reset();
        level = 1;

        RemoveTracksCampainFlag();
        campain_completed = false;
        PlayerPrefs.SetInt("CampainCompleted", 0);
        PlayCampain();

    }

    /// <summary>
    /// Fills rows for levels 1 through GetNumStatistics()-1, five per page. A level with no
    /// recorded costs gets no row but still uses up one of its page's five slots. For example, a
    /// GetNumStatistics() of 9 puts levels 1–5 on page 0 and 6–8 on page 1, leaving statistic_pages
    /// at 2. Each group of five needs its own entry in Pages.
    /// </summary>
    private void FillStatistic()
    {
        statistic_pages = 0;
        // This local level shadows the field, which stays untouched here.
        int level = 1;

        // Pages sit one screen width apart, which is why paging moves StatisticParent by one
        // width.
        Pages[0].transform.localPosition = Vector3.zero;
        Pages[1].transform.localPosition = new Vector3(Screen.currentResolution.width, 0, 0);
        Pages[2].transform.localPosition = new Vector3(Screen.currentResolution.width * 2, 0, 0);

        int new_page = 0;
        bool new_text = true;

        Text tlevel = null;
        Text tcosts = null;
        Text ttime = null;

        while (level < data.GetNumStatistics())
        {
            if (new_text)
            {
                tlevel = Pages[statistic_pages].transform.FindChild("TextLevel").GetComponent<Text>();
                tcosts = Pages[statistic_pages].transform.FindChild("TextCosts").GetComponent<Text>();
                ttime = Pages[statistic_pages].transform.FindChild("TextTime").GetComponent<Text>();
                tlevel.text = string.Empty;
                tcosts.text = string.Empty;
                ttime.text = string.Empty;
                new_page = 0;
                statistic_pages++;
                new_text = false;
            }

            string costs = data.GetCosts(level);
            if (costs != null)
            {
                string time = data.GetTime(level);
                tlevel.text += level.ToString() + "\n";
                tcosts.text += costs + "\n";
                ttime.text += time + "\n";
            }

            level++;
            new_page++;

            if (new_page >= 5)
                new_text = true;
        }
    }

    public void PageLeft()
    {
        statistic_current_page--;
        // There is no bounds check here; SetButtonActiveStates hides the button on the first and
        // last page.
        statistic_new_position.x += Screen.currentResolution.width;

        SetButtonActiveStates();
    }

    public void PageRight()
    {
        statistic_current_page++;
        statistic_new_position.x -= Screen.currentResolution.width;

        SetButtonActiveStates();
    }

    private void SetButtonActiveStates()
    {
        ButtonLeft.SetActive(false);
        ButtonRight.SetActive(false);

        // With no pages both buttons stay hidden; otherwise each one appears only if a page exists
        // in its direction.
        if (statistic_pages == 0)
            return;

        if (statistic_current_page < statistic_pages - 1)
        {
            ButtonRight.SetActive(true);
        }

        if (statistic_current_page > 0)
        {
            ButtonLeft.SetActive(true);
        }
    }

}
