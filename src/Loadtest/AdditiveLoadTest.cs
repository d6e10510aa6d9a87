/*
 * Test harness for additive loading: Load starts loading Level001 on top of the current scene.
 * Update logs the progress every frame, then deactivates main once the operation is done.
 */
using UnityEngine;

namespace Loadtest
{
    public class AdditiveLoadTest : MonoBehaviour
    {
        AsyncOperation async;
        public GameObject main;
        bool loadit;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (loadit && async != null)
            {
                float progress = async.progress * 100;
                Debug.Log(progress);

                if (async.isDone)
                {
                    Debug.Log("Loading complete.");
                    loadit = false;
                    main.SetActive(false);
                }
            }
        }

        public void Load()
        {
            Debug.Log("load...");
            async = Application.LoadLevelAdditiveAsync("Level001");
            async.allowSceneActivation = true;
            loadit = true;
        }

        public void Go()
        {
            // async is assigned only in Load, so Load must run first; Load already sets this flag
            // to true.
            async.allowSceneActivation = true;
        }
    }
}
