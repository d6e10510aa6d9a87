using UnityEngine;
using UnityEngine.UI;

public class MenuButtonColorFade : MonoBehaviour
{

    public Color color1;
    public Color color2;

    Button button;

    // Use this for initialization
    void Start()
    {
        button = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        ColorBlock cb = button.colors;
        cb.normalColor = Color.Lerp(color1, color2, Mathf.PingPong(Time.time * 0.6f, 1));
        button.colors = cb;
    }
}
