/*
 * Scene-side loader: Start, run as a coroutine, resets track data, takes
 * ApplicationData.load_level and replaces the scene asynchronously with the matching LevelNNN
 * scene. Meanwhile Update shows the percentage, and Escape jumps to the MainMenu scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadLevel : MonoBehaviour
{

    AsyncOperation async;
    public Text loading;

    int level_number;

    // Use this for initialization
    IEnumerator Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ApplicationData.ResetTrackData();
        level_number = ApplicationData.load_level;
        string scene = GetSceneName(level_number);
        ApplicationData.current_level = level_number;
        async = Application.LoadLevelAsync(scene);
        async.allowSceneActivation = true;
        yield return async;
        loading.text = "Loading complete.";
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            // This loads synchronously and replaces the scene; the return skips the progress text
            // for this frame.
            Application.LoadLevel("MainMenu");
            return;
        }

        if (async != null)
        {
            float progress = async.progress * 100;
            loading.text = "Loading Level " + level_number + "\n" + ((int)progress) + "%";

            if (async.isDone)
            {
                loading.text = "Loading complete.";
            }
        }
    }

    private int GetNextLevel()
    {
        ApplicationData.current_level++;
        return ApplicationData.current_level;
    }

    private string GetSceneName(int number)
    {
        // Pads the number to three digits: 7 gives Level007 and 12 gives Level012.
        return "Level" + string.Format("{0:000}", number);
    }


}
