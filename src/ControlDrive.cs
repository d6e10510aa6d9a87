/*
 * Runs the drive phase once building ends: EnableControl resets the car, camera and HUD, then each
 * Update moves the camera, starts the engine once, starts the countdown when the camera has
 * settled, refreshes the time label and turns keyboard or touch input into the public input
 * vector. Driving time grows in FixedUpdate only while allow_drive is set and the game is not
 * paused. CarReachedFinish runs at most once per Reset; it stores time and damage, updates best
 * times for local free-play tracks, and after three seconds shuts the phase down and, outside
 * network games, enables Score.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnitySampleAssets.Vehicles.Car;


public class ControlDrive : MonoBehaviour
{
	private Vector3 CAMERA_DISTANCE_STATIC_NEAR = new Vector3(-1.8f, 11.5f, -5.3f);
	private Vector3 CAMERA_DISTANCE_STATIC_FAR = new Vector3(-3.6f, 23.0f, 0.0f);
	/// <summary>
	/// Half-scaled, this is (0, 8.65, -2), a camera slightly behind the car in its own frame;
	/// FOLLOW_FAR at +6 z sits ahead of it.
	/// </summary>
	private Vector3 CAMERA_DISTANCE_FOLLOW_NEAR = new Vector3(0f, 17.3f, -4.0f) * 0.5f;
	private Vector3 CAMERA_DISTANCE_FOLLOW_FAR = new Vector3(0f, 17.3f, 6.0f);
	public Vector2 input;
    public bool allow_drive;
    public GameObject hud;
	public Transform TargetStaticCamera;
    private Transform TargetFollowCamera;
    private float driving_time;
    private bool control_active;
    private Vector3 camera_moveto_position;
    private float distance_smooth;
    private Countdown countdown;
    private bool car_reached_finish;
    private Text hud_time;
    private CarControl car;
    private CameraController cam;
    private CarControllerControl controller;
    private NetworkController NetController;
    private bool start_engine;

	private LevelController mLevelController;
	private Quaternion static_rotation;

	private void Awake()
	{
		hud_time = hud.transform.Find("TextTime").GetComponent<Text>();
        countdown = hud.GetComponent<Countdown>();
		TargetFollowCamera = GameObject.Find("/Level/GameControl/Car").transform;
		car = GameObject.Find("/Level/GameControl/Car").GetComponent<CarControl>();
		cam = GetComponent<CameraController>();
        controller = GameObject.Find("/Level/GameControl/Controller").GetComponent<CarControllerControl>();

		mLevelController = GameObject.Find("/Level/LevelController").GetComponent<LevelController>();
		// The rotation the camera starts with; static mode eases back to it.
		static_rotation = transform.rotation;
	}

	private void Start()
	{
        if(ApplicationData.is_network_game){
            NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
            hud_time.gameObject.SetActive(false);
        }
        Reset();
    }
    /// <summary>
    /// Countdown for UpdateTime's throttle; the label is redrawn on one call out of five.
    /// </summary>
    private int updatetimeskip=0;
    private void FixedUpdate()
    {
        if (allow_drive == true && !ApplicationData.pause)
        {
            driving_time += Time.fixedDeltaTime;
        }
    }
    private void Update()
    {
        if (control_active == false)
        {
            return;
        }

        // Runs before the pause check, so the camera still eases toward its target while paused or
        // waiting for a network start.
        MoveCamera();

        if (control_active == false || ApplicationData.pause == true)
        {
            return;
        }

        if(ApplicationData.is_network_game && !NetController.game_allow_play){
            return;
        }

        // start_engine guards against starting the engine coroutine again on the frames before
        // engine_on becomes true.
        if (car.engine_on == false && start_engine == false)
        {
            start_engine = true;
            StartCoroutine(car.StartEngine());
        }
		
		if (countdown.go == false && !car_reached_finish)
		{
			float distance = Vector3.Distance(transform.position, camera_moveto_position);
			// The countdown begins only once the camera is within 4 units of its target, and not
			// after the finish.
			if (distance < 4.0f)
			{
				countdown.StartCountdown();
			}
		}

        UpdateTime(driving_time);
        controller.Enable();
        HandleInput();

        // Input is still read every frame but discarded until driving is allowed.
        if (allow_drive == false)
        {
            input = Vector2.zero;
        }
    }

    private void MoveCamera()
    {
		if (ApplicationData.camera_mode == ApplicationData.CameraMode.STATIC)
        {
            Vector3 camera_moveto_position_new;
            float camera_pitch_new;
            // Static mode uses speed magnitude, so fast reversing also pulls the camera out.
            if (Mathf.Abs(car.currentSpeed) < 6.0f)
            {
                camera_moveto_position_new = TargetStaticCamera.position + CAMERA_DISTANCE_STATIC_NEAR;
                camera_pitch_new = 60;

            }
            else
            {
                camera_moveto_position_new = TargetStaticCamera.position + CAMERA_DISTANCE_STATIC_FAR;
                camera_pitch_new = 50;
            }
            // Frame-rate-scaled easing: at 60 fps each frame covers about 5 percent of the
            // remaining gap.
            camera_moveto_position = Vector3.Lerp(camera_moveto_position, camera_moveto_position_new, Time.deltaTime * 3.0f);
            transform.rotation = Quaternion.Lerp(transform.rotation, static_rotation, Time.deltaTime*2.0f);
        }
        else
        {
            Vector3 camera_moveto_position_new;
            float camera_pitch_new;

            // Follow mode uses signed speed; reversing below -2 adds 17 units further behind,
            // giving an offset of (0, 8.65, -19) before yaw.
            if (car.currentSpeed < 6.0f)
            {
				Vector3 offset = Vector3.zero;
				if (car.currentSpeed < -2.0f)
				{
					offset = new Vector3(0, 0, -17.0f);
				}
                camera_moveto_position_new = Quaternion.Euler(0, car.transform.rotation.eulerAngles.y, 0) * (CAMERA_DISTANCE_FOLLOW_NEAR + offset);
                camera_pitch_new = 60;

            }
            else
            {
                camera_moveto_position_new = Quaternion.Euler(0, car.transform.rotation.eulerAngles.y, 0) * CAMERA_DISTANCE_FOLLOW_FAR;
                camera_pitch_new = 50;
            }
            camera_moveto_position = Vector3.Lerp(camera_moveto_position, TargetFollowCamera.position + camera_moveto_position_new, Time.deltaTime * 3.0f);
            Vector3 euler = transform.eulerAngles;
            euler.x = camera_pitch_new;
            euler.z = 0;
            // Camera yaw copies the car's yaw, so the view turns with the car.
            euler.y = car.transform.rotation.eulerAngles.y;
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(euler), Time.deltaTime*2.0f);
        }

        cam.move_to = camera_moveto_position;
    }

    public void CarReachedFinish()
    {
        // Repeated finish triggers are ignored until Reset clears car_reached_finish.
        if (car_reached_finish == true)
		{
			return;
		}

        if(ApplicationData.is_network_game){
            NetController.ClientReportFinishedGame();
        }

        car_reached_finish = true;
        allow_drive = false;
        ApplicationData.level_race_time = driving_time;
		ApplicationData.level_car_damage = car.damage;

		// Best times are checked and stored only outside campaigns and network games.
		if (ApplicationData.is_campain==false && ApplicationData.is_network_game==false)
		{
			ApplicationData.CheckBestTime();

			if (ApplicationData.is_besttime)
			{
				ApplicationData.UpdateTrackBestTime();
			}
		}
        StartCoroutine(HandleFinish());
    }

    public void EnableControl()
    {
        Reset();
        control_active = true;
        allow_drive = false;
        driving_time = 0;

        // Forced so the label shows 00:00:00 at once instead of waiting out the throttle.
        UpdateTime(driving_time, true);
        countdown.go = false;
        hud.SetActive(true);
        mLevelController.DisableInvalidQuadCollision();
		ApplicationData.play_state = ApplicationData.PlayState.DRIVE;
	}

    public void Reset()
    {
        control_active = false;
        ApplicationData.pause = false;
        transform.eulerAngles = new Vector3(59.4f, 5.8f, 0);
        camera_moveto_position = car.transform.position + CAMERA_DISTANCE_STATIC_FAR;
        allow_drive = false;
        car_reached_finish = false;

        Color hud_color = hud_time.color;
        hud_color.a = 0.0f;
        hud_time.color = hud_color;
        distance_smooth = 1.0f;
        controller.Disable();
        countdown.Disable();
        car.engine_on = false;
        start_engine = false;
	}

    private void HandleInput()
    {
        float vert = 0;
        float horz = 0;

		if (controller==null){
			return;
		}
		if (!controller.isActiveAndEnabled){
			return;
		}

		if (ApplicationData.control_mode == ApplicationData.ControlMode.KEYBOARD)
        {
			horz = CFInput.GetAxis("Horizontal");
			vert = CFInput.GetAxis("Vertical");

			// With the static camera the axes are rotated by the car's yaw. Example: yaw 90 and
			// only forward pressed gives (1,0,0) rotated to (0,0,-1), so vert 0 and horz -1.
			if (ApplicationData.camera_mode == ApplicationData.CameraMode.STATIC)
			{
				Vector3 axis = new Vector3(vert, 0, horz);
				axis = Quaternion.Euler(0, car.transform.rotation.eulerAngles.y, 0) * axis;
				vert = axis.x;
				horz = axis.z;
			}
        }
        else
        {
            // Touch mode without a controller yields no input and leaves the vector as it was.
            if (CFInput.ctrl == null)
            {
                vert = 0;
                horz = 0;
                return;
            }
            TouchStick Left = CFInput.ctrl.GetStick("Walk");
            TouchStick Right = CFInput.ctrl.GetStick("Fire");

            // Throttle comes from the "Walk" stick and steering from the "Fire" stick.
            vert = Left.GetAxis("Vertical");
            horz = Right.GetAxis("Horizontal");
        }

        // These keys override axis and stick values in both modes; when both W and S are held, S
        // wins because it is checked later.
        if (Input.GetKey(KeyCode.W))
            vert = 1;
        if (Input.GetKey(KeyCode.S))
            vert = -1;
        if (Input.GetKey(KeyCode.LeftArrow))
            horz = -1;
        if (Input.GetKey(KeyCode.RightArrow))
            horz = 1;

        input = new Vector2(horz, vert);
    }

    private IEnumerator HandleFinish()
    {
        // Waits three seconds before shutting the phase down.
        yield return new WaitForSeconds(3.0f);

        control_active = false;
        hud.SetActive(false);
        controller.Disable();
        car.engine_on = false;

        if(!ApplicationData.is_network_game){
            GetComponent<Score>().EnableControl();
        }

    }
    private void UpdateTime(float value)
    {
        UpdateTime(value, false);
	}

    /// <summary>
    /// Unless forced, only one call in five redraws the label. The third field is hundredths:
    /// 75.256 seconds gives minute 1, secunde 15, mili 25, shown as "Time 01:15:25".
    /// </summary>
    private void UpdateTime(float value, bool force)
	{
        if (force == false)
        {
            updatetimeskip--;
            if (updatetimeskip < 0)
            {
                updatetimeskip = 4;
            }else{
                return;
            }
        }

        int minute = Mathf.FloorToInt(value / 60F);
		int secunde = Mathf.FloorToInt(value % 60F);
		int mili = Mathf.FloorToInt(value*100 % 100F);
		hud_time.text = string.Format("Time {0:00}:{1:00}:{2:00}", minute, secunde, mili);
	}
}
