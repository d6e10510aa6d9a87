/*
 * Loads the next numbered level additively on its first frame and reports load progress in a text
 * field. Start picks the scene name by advancing ApplicationData.current_level, and Update then
 * performs the load once. Awake flags ApplicationData so other code can tell this loader is in
 * use. The LoadLevel coroutine sets async, which Update reads to show a percentage and to
 * deactivate this object when loading is done. Escape quits the application.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AdditiveLoader : MonoBehaviour
{

    AsyncOperation async;
    public Text loading;
    private string scene;
    private string title;

    bool load_level;
    bool loaded;

    void Awake()
    {
        ApplicationData.use_additive_loader = true;
        load_level = true;
    }

    // Use this for initialization
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GetNextLevel();

    }

    // Update is called once per frame
    void Update()
    {
        if (!loaded)
        {
            // Start has already set scene by now, because Unity runs Start before the first
            // Update; loaded limits this to a single call.
            Application.LoadLevelAdditive(scene);
            loaded = true;
        }

        if (Input.GetKeyDown("escape"))
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Application.Quit();
        }

        if (load_level && async != null)
        {
            // progress runs from 0 to 1, so 0.45 shows as 45%.
            float progress = async.progress * 100;
            loading.text = "Loading Level " + ApplicationData.current_level + "\n" + ((int)progress) + "%";

            if (async.isDone)
            {
                loading.text = "Loading complete.";
                gameObject.SetActive(false);
            }
        }
    }

    private void GetNextLevel()
    {
        ApplicationData.current_level++;
        // The number is zero-padded to three digits: a current_level of 2 becomes 3, giving
        // Level003.
        scene = "Level" + string.Format("{0:000}", ApplicationData.current_level);
        Debug.Log(scene);
    }

    public IEnumerator LoadLevel(string scene)
    {
        load_level = true;
        async = Application.LoadLevelAdditiveAsync(scene);
        async.allowSceneActivation = true;
        yield return async;

        Debug.Log("Loading complete");
        loading.text = "Loading complete.";
        load_level = false;
    }
}
