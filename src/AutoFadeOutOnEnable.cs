/*
 * Blinks an Image on and off, then deactivates its GameObject. Each cycle lasts 1/1.5 ≈ 0.67 s,
 * and the image is visible for the first third of it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoFadeOutOnEnable : MonoBehaviour
{

    public int blink = 3;

    float time_fadeout;
    int m_blink;

    Image image;

    // Use this for initialization
    void Start()
    {
        time_fadeout = 1f;
        m_blink = blink;
        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {

        time_fadeout -= Time.deltaTime * 1.5f;

        Color color = image.color;

        if (time_fadeout > 0.5f)
        {
            color.a = 1;
        }
        else
        {
            color.a = 0f;
        }

        if (time_fadeout < 0)
        {
            time_fadeout = 1f;
            m_blink--;

            // With blink = 3, m_blink runs 3, 2, 1, 0, -1, so four cycles (about 2.7 s) play. The
            // counters are reset here because Start runs only once, which readies them for the
            // next enable.
            if (m_blink < 0)
            {
                gameObject.SetActive(false);
                m_blink = blink;
                time_fadeout = 1f;
            }
        }

        image.color = color;
    }
}
