using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animate Sprite sheet.
/// </summary>
public class AnimateSprite : MonoBehaviour
{
    private Image Img;
    private int index;
    public string sheetname;
    public float speed;
    public int index_max;
    private Sprite[] sprites;
    private float delay;
    
	// Use this for initialization
	void Start ()
    {
        Img = GetComponent<Image>();
        sprites = Resources.LoadAll<Sprite>(sheetname);

	}
	
	// Update is called once per frame
	void Update ()
    {
        delay += Time.deltaTime;
        if(delay > speed)
        {
            delay -= speed;
            Img.sprite = sprites[index];
            index++;
            if(index > index_max)
            {
                index = 0;
            }
        }

    }
}
