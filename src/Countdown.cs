/*
 * Runs a timed 3-2-1-go sequence on a canvas. StartCountdown resets the four count images and the
 * state. Then, on each unpaused physics step, HandleCountdown shows and slides the image for the
 * current value, plays a beep for each count and a separate clip on the last one, and fades in the
 * time text from the second count on. At zero it sets go and allows ControlDrive to drive, and one
 * count later it calls Disable. Start must run before StartCountdown, because Start captures the
 * image start positions and itself calls Disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour
{
	public AudioClip BeepClip;
	public AudioClip GoClip;

	private AudioSource CountdownAudioSource;

	private bool play_audio=true;

	private Transform CountdownGo;
	private Vector3 init_position_go;

	private Transform Countdown1;
	private Vector3 init_position_1;

	private Transform Countdown2;
	private Vector3 init_position_2;
	
	private Transform Countdown3;
	private Vector3 init_position_3;

	private ControlDrive controlDrive;

	private Text time;

	private bool active;
	/// <summary>
	/// Current count: 3 down to 0 selects the image, and dropping below 0 ends the countdown.
	/// </summary>
	private int value;
	/// <summary>
	/// Time left in the current count, refilled by 1 each time it runs out.
	/// </summary>
	private float second;

	private float alpha;
	private float scroll_speed;
	private float fade_speed;

	private bool fade_time;
	private float time_alpha;

	public bool go;

	void Awake()
	{
		CountdownGo = transform.Find("Countdown/ImageGo");
		Countdown1 = transform.Find("Countdown/Image1");
		Countdown2 = transform.Find("Countdown/Image2");
		Countdown3 = transform.Find("Countdown/Image3");

		time = transform.Find("TextTime").GetComponent<Text>();

		CountdownAudioSource = gameObject.AddComponent<AudioSource>();
		CountdownAudioSource.playOnAwake = false;
		ApplicationData.RegisterFXAudioSource(CountdownAudioSource);
	}

	void Start ()
	{
		init_position_go = CountdownGo.position;
		init_position_1 = Countdown1.position;
		init_position_2 = Countdown2.position;
		init_position_3 = Countdown3.position;
		
		CountdownGo.gameObject.SetActive(false);
		Countdown1.gameObject.SetActive(false);
		Countdown2.gameObject.SetActive(false);
		Countdown3.gameObject.SetActive(false);

		// Scaled to screen width: 600 pixels per second at 1280 wide, so 900 at 1920.
		scroll_speed = 600.0f*Camera.main.pixelWidth/1280.0f;
		fade_speed = 2.0f;

		controlDrive = GameObject.Find("/Level/GameControl/Main Camera").GetComponent<ControlDrive>();

		Disable();
	}
	
	void FixedUpdate ()
	{
		if(!active || ApplicationData.pause)
			return;
		
		HandleCountdown();
	}

	public void StartCountdown()
	{
		if(active)
			return;

		CountdownGo.position = init_position_go;
		Countdown1.position = init_position_1;
		Countdown2.position = init_position_2;
		Countdown3.position = init_position_3;
		
		value = 3;
		second = 1.0f;
		active = true;
		go = false;

		Color c = time.color;
		c.a = time_alpha;
		time.color = c;

		play_audio = true;
		CountdownAudioSource.clip = BeepClip;
	}

	public void Disable()
	{
		fade_time = false;
		time_alpha = 0.0f;
		DisableGameObjects();
		active = false;
	}

	void DisableGameObjects()
	{
		CountdownGo.gameObject.SetActive(false);
		Countdown1.gameObject.SetActive(false);
		Countdown2.gameObject.SetActive(false);
		Countdown3.gameObject.SetActive(false);
	}

	void HandleCountdown()
	{
		// All four images are hidden on every step, so only the one for the current value is shown
		// again below.
		DisableGameObjects();

		second -= Time.deltaTime;
		if(second<0.0f)
		{
			// Adding rather than resetting keeps any overshoot, so counts stay one second apart on
			// average.
			second += 1.0f;
			value--;
			play_audio = true;

			if(value==2)
				fade_time = true;
			
			if(value<0)
			{
				Disable();
				return;
			}
		}

		switch(value)
		{
		case 0:
			GO();
			HandleImage(CountdownGo,1);
			break;
		case 1:
			HandleImage(Countdown1,-1);
			break;
		case 2:
			HandleImage(Countdown2,1);
			break;
		case 3:
			HandleImage(Countdown3,-1);
			break;
		}

		if(fade_time)
		{
			time_alpha += Time.deltaTime;
			if(time_alpha>1.0f)
			{
				time_alpha = 1.0f;
				fade_time = false;
			}
			
			Color c = time.color;
			c.a = time_alpha;
			time.color = c;
		}
		if(play_audio)
		{
			// Counts 3, 2 and 1 replay the beep. At 0 the clip is switched to GoClip, which
			// StartCountdown swaps back to the beep.
			if(value!=0)
			{
				CountdownAudioSource.Play();
			}
			else
			{
				CountdownAudioSource.clip = GoClip;
				CountdownAudioSource.Play();
			}
			play_audio = false;
		}
	}

	void HandleImage(Transform t, int direction)
	{
		t.gameObject.SetActive(true);

		Vector3 v = t.position;
		v.x += Time.deltaTime*scroll_speed*direction;
		t.position = v;

		Color c;
		Image im = t.GetComponent<Image>();
		c = im.color;

		bool fade = false;
		// An image fades only after passing the screen centre in its travel direction. Before
		// that, its alpha is held at 1.
		if(direction==1 && v.x>Camera.main.pixelWidth*0.5f)
			fade = true;
		if(direction==-1 && v.x<Camera.main.pixelWidth*0.5f)
			fade = true;

		if(fade)
		{
			c.a -= Time.deltaTime*fade_speed;
		}
		else
		{
			c.a = 1.0f;
		}

		im.color = c;
	}

	void GO()
	{
		go = true;
		controlDrive.allow_drive = true;
	}
}
