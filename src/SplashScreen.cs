/*
 * Counts time from scene start and loads the MainMenu scene once five seconds have passed. A key
 * pressed after the first second pushes the counter past that limit at once.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{

    private float wait;

    // Use this for initialization
    void Start()
    {
        wait = 0.0f;
        ApplicationData.game_mode = ApplicationData.GameMode.NONE;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        wait += Time.deltaTime;
        if (wait > 1.0f)
        {
            if (Input.anyKey)
            {
                wait = 6.0f;
            }
        }


        if (wait > 5.0f)
        {
            Application.LoadLevel("MainMenu");
        }
    }
}
