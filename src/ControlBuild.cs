/*
 * Runs the build phase of a level, where the player lays straight (GERADE) and curved (KURVE) road
 * pieces cell by cell on a 10-unit grid, turns the next piece in 90-degree steps, removes the last
 * piece, and runs up a price. A cursor cell (position_set) and the cell behind it (old_position)
 * feed GetNextPosition, which decides whether a piece fits and where the cursor moves next.
 * Placement then checks the new cursor cell against built and static streets through QuadInfo and
 * switches bonus fields on or off. A stored or network track can instead be rebuilt by LoadTrack,
 * which skips building, ends this phase with DisableControl and enables ControlDrive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;

public class ControlBuild : MonoBehaviour
{
	/// <summary>
	/// Pairs a cell with the predecessor position that GetNextPosition substitutes for old_position
	/// whenever the cursor stands on that cell.
	/// </summary>
	private class PositionInfo
    {
        public Vector3 position;
        public Vector3 old_position;
    }

	public GameObject streetGerade;
	public GameObject streetKurve;
	private QuadInfo QuadInfo;
	public GameObject UIgerade;
	public GameObject UIkurve;
	public GameObject sphere1;
	public GameObject sphere2;
	private ArrowController Arrow;
	public Transform ArrowTarget1;

	public GameObject hud;
	
	public GameObject StreetRemovePrefab;
	public GameObject StreetInvalidPrefab;
	public GameObject WrongStreetGeradePrefab;
    public GameObject WrongStreetKurvePrefab;

    private float rotation;
	/// <summary>
	/// Heading of the next piece in degrees, changed only in 90-degree steps and kept within [0,
	/// 360) by AddRotation.
	/// </summary>
	private float rotation_set;
	/// <summary>
	/// Cursor cell where the next piece is placed; the camera target and the QuadInfo marker follow
	/// it.
	/// </summary>
	private Vector3 position_set;

	public List<Street> streets;
    /// <summary>
    /// Pieces registered through RegisterStaticStreet; they block placement but are never removed
    /// by RemoveLastStreet or RemoveAllStreets.
    /// </summary>
    private List<Street> streetsStatic;
	public Text RoateTheRoad;

    private Vector3 camera_distance;
    private Vector3 camera_moveto_position;
    /// <summary>
    /// Cell of the piece behind the cursor; one end of any new piece must lie within 0.1 of it.
    /// </summary>
    private Vector3 old_position;
    /// <summary>
    /// Output of GetNextPosition: the free end of the candidate piece, where the cursor moves if
    /// the piece is built.
    /// </summary>
    private Vector3 new_position_set;

    /// <summary>
    /// Lowest streets count RemoveLastStreet may undo to; Reset sets it right after clearing the
    /// list, so it is zero there.
    /// </summary>
    private int streets_minimum;
    private bool control_active;
    /// <summary>
    /// Running cost of this build; every placement, failed placement and removal adds to it, and
    /// DisableControl copies it to ApplicationData.level_build_price.
    /// </summary>
    private int price;
    private Text hud_price;
    private List<PositionInfo> positionInfo;
    private CameraController cam;
    private ControlDrive controlDrive;
	private bool load_track;
	private GameObject ReadyToSaveInfo;
    private NetworkController NetController;
    private GameObject[] BonusFields;

    public AudioClip InvalidPositionClip;
    private AudioSource InvalidPositionAudioSource;

    public AudioClip BuildClip;
    private AudioSource BuildAudioSource;

    public AudioClip RemoveClip;
    private AudioSource RemoveAudioSource;

    public AudioClip BonusFieldClip;
    private AudioSource BonusFieldAudioSource;

	private LevelController mLevelController;

	private void Awake()
	{
		controlDrive = GetComponent<ControlDrive>();
		QuadInfo = GameObject.Find("/Level/GameControl/QuadInfo").GetComponent<QuadInfo>();
		Arrow = transform.FindChild("Arrow").GetComponent<ArrowController>();
		mLevelController = GameObject.Find("/Level/LevelController").GetComponent<LevelController>();
		ArrowTarget1 = mLevelController.ArrowTarget1;

		hud_price = hud.transform.Find("TextPrice").GetComponent<Text>();
		ReadyToSaveInfo = GameObject.Find("/Level/GameControl/Canvas/TextReadyToSave");

        streets = new List<Street>();
        streetsStatic = new List<Street>();
        positionInfo = new List<PositionInfo>();
        cam = GetComponent<CameraController>();
		BonusFields = GameObject.FindGameObjectsWithTag("BonusField");

        Debug.Log("Bonusfileds: " + BonusFields.Length);

        InvalidPositionAudioSource = gameObject.AddComponent<AudioSource>();
        InvalidPositionAudioSource.playOnAwake = false;
        InvalidPositionAudioSource.clip = InvalidPositionClip;
        ApplicationData.RegisterFXAudioSource(InvalidPositionAudioSource);

        BuildAudioSource = gameObject.AddComponent<AudioSource>();
        BuildAudioSource.playOnAwake = false;
        BuildAudioSource.clip = BuildClip;
        ApplicationData.RegisterFXAudioSource(BuildAudioSource);

        RemoveAudioSource = gameObject.AddComponent<AudioSource>();
        RemoveAudioSource.playOnAwake = false;
        RemoveAudioSource.clip = RemoveClip;
        ApplicationData.RegisterFXAudioSource(RemoveAudioSource);

        BonusFieldAudioSource = gameObject.AddComponent<AudioSource>();
        BonusFieldAudioSource.playOnAwake = false;
        BonusFieldAudioSource.clip = BonusFieldClip;
        ApplicationData.RegisterFXAudioSource(BonusFieldAudioSource);

        // Hides the rotate hint instantly; failed placements flash it back in and fade it out.
        RoateTheRoad.CrossFadeAlpha(0.0f, 0.0f, true);
		// Any load_track_id of 1 or more means a stored track is rebuilt instead of built by hand.
		if (ApplicationData.load_track_id < 1)
		{
			load_track = false;
		}
		else
		{
			load_track = true;
		}
    }

	private void Start()
	{
		ApplicationData.games_played++;

		// Ads are offered on the third game and on every game from the sixth on; games_played is
		// raised once per Start.
		if (ApplicationData.games_played == 3 || ApplicationData.games_played >= 6)
		{
			if (Advertisement.isSupported)
			{
				Advertisement.allowPrecache = true;
				Advertisement.Initialize ("YOUR_GAME_ID", false);
			}
			else
			{
			}
			
			// Only an ad that is already ready is shown; the result callback ignores the outcome.
			if (Advertisement.isReady(null))
			{
				ShowOptions options = new ShowOptions {
					pause = true,
					resultCallback = result => {
					}
				};
				Advertisement.Show(null, options);
			}
		}

		if (ApplicationData.is_network_game)
		{
			NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
			hud_price.gameObject.SetActive(false);
			// In the favorite-track race mode the track comes from the network, so building is
			// skipped as for a stored track.
			if(NetController.game_mode == (int)ApplicationData.GameMode.TRACK_RACE_FAVORITE)
			{
				load_track = true;
			}
		}

		Reset();
        EnableControl();
    }

    public void Reset()
    {
		control_active = true;
        ApplicationData.pause = false;
        transform.eulerAngles = new Vector3(59.4f, 5.8f, 0);
        // Scaled offset from cursor to camera, here (-5.4, 34.5, -15.9); the camera target is
        // always position_set plus this.
        camera_distance = new Vector3(-1.8f, 11.5f, -5.3f)*3.0f;
        camera_moveto_position = camera_distance;
        // Clearing first lets the following Count read give the undo floor of an empty track.
        RemoveAllStreets();
        Arrow.SetTargetAbove(ArrowTarget1.position, true);
        streets_minimum = streets.Count;


        QuadInfo.Reset();
        position_set = QuadInfo.transform.position;
        // The label is reset before price so the HUD shows 0 even though price is zeroed next.
        UpdatePrice(0);
        price = 0;

        camera_moveto_position = position_set + camera_distance;

		ApplicationData.race_only = false;

		GameObject obj_old = GameObject.Find("/Level/GameControl/Controller");
		if(obj_old){
			obj_old.SetActive(false);
		}
    }

    private void Update()
    {
		if (control_active==false || ApplicationData.pause==true)
		{
			return;
		}

		// LoadTrack ends with DisableControl, which clears control_active, so this branch runs
		// only on the first active frame.
		if (load_track == true)
        {
			LoadTrack();
			ApplicationData.race_only = true;
			return;
		}

		// Set before the network gate so the camera keeps moving while a network game waits to
		// start.
		cam.move_to = camera_moveto_position;

        if(ApplicationData.is_network_game && !NetController.game_allow_play){
            return;
        }

        // Keeps the QuadInfo marker on the cursor every frame, also after placements and removals.
        QuadInfo.SetPosition(position_set);


        if (Input.GetKeyDown(KeyCode.A))
        {
            SetStreetGerade();
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            SetStreetKurve();
        }
        
		if (Input.GetKeyDown(KeyCode.Q))
        {
            TurnLeft();
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            TurnRight();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            RemoveLastStreet();
        }
	}

    public void TurnRight()
    {
        AddRotation(-90);
        // The UI preview images rotate about z by the same heading, so they show the direction the
        // next piece will take.
        Vector3 euler = new Vector3(0, 0, rotation_set);
        Quaternion rotation = Quaternion.Euler(euler);
        UIgerade.transform.rotation = rotation;
        UIkurve.transform.rotation = rotation;
    }

    public void TurnLeft()
    {
        AddRotation(90);
        Vector3 euler = new Vector3(0, 0, rotation_set);
        Quaternion rotation = Quaternion.Euler(euler);
        UIgerade.transform.rotation = rotation;
        UIkurve.transform.rotation = rotation;
    }

    /// <summary>
    /// Wraps into [0, 360): 0 - 90 gives -90, which becomes 270; 270 + 90 gives 360, which becomes
    /// 0.
    /// </summary>
    private void AddRotation(float rotation)
    {
        this.rotation_set += rotation;
        if (this.rotation_set >= 360)
        {
            this.rotation_set -= 360;
        }
        if (this.rotation_set < 0)
        {
            this.rotation_set += 360;
        }
    }

	/// <summary>
	/// Computes both ends of a candidate piece placed on the cursor, requires one end to touch
	/// old_position, and stores the other end in new_position_set. Example for a straight at
	/// heading 0 with old_position 10 units behind in -z: the ends are cursor +(0,0,10) and cursor
	/// +(0,0,-10); the second matches, so the first becomes the next cell. A curve at heading 0 has
	/// ends cursor +(10,0,0) and cursor +(0,0,-10), so the same predecessor turns the cursor to +x.
	/// Returns false when neither end is within 0.1.
	/// </summary>
	private bool GetNextPosition(Street.Type type)
	{
		Vector3 new_position1;
		Vector3 new_position2;
        // If the cursor sits on a registered cell, its stored predecessor replaces old_position;
        // with several matches the last one wins.
        foreach (PositionInfo info in positionInfo)
        {
            if(Vector3.Distance(info.position, position_set) < 0.1)
            {
                old_position = info.old_position;
            }
        }

        if (type == Street.Type.GERADE)
        {
            new_position1 = position_set + Quaternion.Euler(new Vector3(0, rotation_set, 0)) * new Vector3(0, 0, 2) * 5;
            new_position2 = position_set + Quaternion.Euler(new Vector3(0, rotation_set, 0)) * new Vector3(0, 0, -2) * 5;
        }
        else
        {
            // Curves rotate by the negated heading, unlike straights.
            new_position1 = position_set + Quaternion.Euler(new Vector3(0, -rotation_set, 0)) * new Vector3(2, 0, 0) * 5;
            new_position2 = position_set + Quaternion.Euler(new Vector3(0, -rotation_set, 0)) * new Vector3(0, 0, -2) * 5;
        }

        float distance1 = Vector3.Distance(new_position1, old_position);
		float distance2 = Vector3.Distance(new_position2, old_position);

        if (distance1 > 0.1f && distance2 > 0.1f)
        {
            Debug.Log("Invalid position!");
            return false;
        }

        if (distance1 < 0.1f)
        {
            new_position_set = new_position2;
        }
        else
        {
            new_position_set = new_position1;
        }
        return true;
    }

	/// <summary>
	/// Marks QuadInfo invalid when the cell just moved to already holds a built or static street;
	/// the next placement then fails until RemoveLastStreet sets it valid again.
	/// </summary>
	public void CheckPositionForOtherStreets()
	{
		foreach (Street street in streets)
		{
			if (Vector3.Distance(street.position, new_position_set) < 0.1f)
			{
				QuadInfo.SetInvalid();
				break;
			}
		}

        foreach (Street street in streetsStatic)
        {
            if (Vector3.Distance(street.position, new_position_set) < 0.1f)
            {
                Debug.Log("Static street!");
                QuadInfo.SetInvalid();
                break;
            }
        }
    }
	
	public void RemoveLastStreet()
	{
		// With an empty list last is -1, which is below any floor, so the invalid sound plays
		// instead.
		int last = streets.Count - 1;
        if (last < streets_minimum)
		{
			Debug.Log("no remove sound info");
            InvalidPositionAudioSource.Play();
			return;
		}
        RemoveAudioSource.Play();
		// The cursor steps back onto the removed piece's cell so a new piece can be laid there.
		position_set = streets[last].position;

        camera_moveto_position = position_set + camera_distance;

        Instantiate(StreetRemovePrefab, position_set, Quaternion.identity);
        CheckBonusFieldDisable(position_set);

		// The first piece has no predecessor in the list, so old_position keeps its current value
		// in that case.
		if (last > 0)
		{
			old_position = streets[last - 1].position;
		}

		// Recomputes new_position_set from the removed piece's type before the piece itself is
		// destroyed.
		GetNextPosition(streets[last].street_type);
		streets[last].Remove();
		streets.RemoveAt(last);
		// Removal also adds to the price; it does not refund the build cost.
		price += 723;
		UpdatePrice(price);
        
        QuadInfo.SetValid();
    }

    public void SetStreetGerade()
    {
		// Both the fit test and the collision state must pass; QuadInfo.valid stays false after
		// the cursor lands on an occupied cell.
		if (GetNextPosition(Street.Type.GERADE) && QuadInfo.valid)
		{
			Street street = ScriptableObject.CreateInstance<Street>();
			// The piece is created at the cursor before the cursor advances, so old_position then
			// names this piece's cell.
			street.Init(Street.Type.GERADE, streetGerade, position_set, rotation_set);
			streets.Add(street);
			old_position = position_set;
			position_set = new_position_set;

            camera_moveto_position = position_set + camera_distance;

			price += 1100;
			// Tests the new cursor cell, since new_position_set now equals position_set.
			CheckPositionForOtherStreets();
            CheckBonusFieldEnable(old_position);
            BuildAudioSource.Play();
        }
        else
		{
			Debug.Log("Invalid sound, set dummy block/explode + verrechnen");
			// When the cell is blocked (QuadInfo invalid) only the sound and the charge happen;
			// the hint and the wrong-piece prefab show only for a bad heading.
			if(QuadInfo.valid)
			{
				RoateTheRoad.CrossFadeAlpha(1.0f, 0.0f, true);
                RoateTheRoad.CrossFadeAlpha(0.0f, 2.0f, false);
                Instantiate(WrongStreetGeradePrefab, position_set, Quaternion.Euler(new Vector3(0, rotation_set, 0)));
			}
			InvalidPositionAudioSource.Play();

			price += 1350;
        }
		UpdatePrice(price);
    }

    public void SetStreetKurve()
    {
		if (GetNextPosition(Street.Type.KURVE) && QuadInfo.valid)
		{
			Street street = ScriptableObject.CreateInstance<Street>();
			street.Init(Street.Type.KURVE, streetKurve, position_set, rotation_set);
			streets.Add(street);
			old_position = position_set;
			position_set = new_position_set;

            camera_moveto_position = position_set + camera_distance;

			price += 1400;
			CheckPositionForOtherStreets();
            CheckBonusFieldEnable(old_position);
            BuildAudioSource.Play();
        }
        else
		{
			Debug.Log("Invalid sound, set dummy block/explode + verrechnen");
			if(QuadInfo.valid)
			{
                RoateTheRoad.CrossFadeAlpha(1.0f, 0.0f, true);
                RoateTheRoad.CrossFadeAlpha(0.0f, 2.0f, false);
                // The wrong curve uses 90 minus the heading as its yaw, matching the negated
                // heading used for curves in GetNextPosition.
                Instantiate(WrongStreetKurvePrefab, position_set, Quaternion.Euler(new Vector3(0, 90 - rotation_set, 0)));
			}
			InvalidPositionAudioSource.Play();

			price += 1650;
        }
		UpdatePrice(price);
	}

    /// <summary>
    /// Moves the cursor to a given cell and predecessor, then precomputes new_position_set for a
    /// straight at the current heading.
    /// </summary>
    public void SetToPosition(Vector3 new_pos, Vector3 old_pos)
    {
        position_set = new_pos;
        old_position = old_pos;

        camera_moveto_position = position_set + camera_distance;
        GetNextPosition(Street.Type.GERADE);
    }

    public void SetNewArrowTarget(Vector3 pos)
    {
        Arrow.SetTargetAbove(pos);
    }

    public void EnableControl()
    {
        control_active = true;
        hud.SetActive(true);
		QuadInfo.gameObject.SetActive(true);
		Arrow.gameObject.SetActive(true);

		// Re-enables collision for the invalid-position quad; ControlDrive.EnableControl disables
		// it again.
		mLevelController.EnableInvalidQuadCollision();

		// A loaded track needs no build HUD or arrow, so they stay hidden instead of fading in.
		if (load_track == true)
		{
			hud.SetActive(false);
			Arrow.gameObject.SetActive(false);
		}
		else
		{
			FadeIn();
		}

		ApplicationData.play_state = ApplicationData.PlayState.BUILD;
	}

    public void DisableControl()
    {
        // Stores the build cost before anything else so later screens can read it.
        ApplicationData.level_build_price = price;
		if (ApplicationData.game_mode == ApplicationData.GameMode.NEWTRACK) {
			ReadyToSaveInfo.SetActive(true);
		}
        control_active = false;
        QuadInfo.gameObject.SetActive(false);
        // QuadInfo hides at once while the HUD and arrow fade out over one second.
        StartCoroutine(FadeOut());
    }

    void FadeIn()
    {
        hud_price.CrossFadeAlpha(1.0f, 1.0f, false);
        Image[] images = hud.transform.FindChild("ControlImages").gameObject.GetComponentsInChildren<Image>();
        foreach (Image i in images)
        {
            i.CrossFadeAlpha(1.0f, 1.0f, false);
        }

        Arrow.FadeIn();
    }

    IEnumerator FadeOut()
    {
        hud_price.CrossFadeAlpha(0.0f, 1.0f, false);
        Image[] images = hud.transform.FindChild("ControlImages").gameObject.GetComponentsInChildren<Image>();
        foreach (Image i in images)
        {
            i.CrossFadeAlpha(0.0f, 1.0f, false);
        }

        Arrow.FadeOut();

        // Deactivation waits for the one-second fade so the fade stays visible.
        yield return new WaitForSeconds(1.0f);

        hud.SetActive(false);
        Arrow.gameObject.SetActive(false);
    }

    private void RemoveAllStreets()
    {
        // Walks backward so RemoveAt never shifts an index not yet visited, and clears any bonus
        // field under each piece.
        int i = streets.Count - 1;
        for (int j = i; j >= 0; j--)
        {
            CheckBonusFieldDisable(streets[j].position);
            streets[j].Remove();
            streets.RemoveAt(j);
        }
	}

	public void UpdatePrice(int value)
	{
		hud_price.text = "Price: " + value + " Coins";
	}

    /// <summary>
    /// Adds a fixed piece that only blocks placement; when setOldPosition is set, it also records
    /// that a cursor on info_position continues from old_position.
    /// </summary>
    public void RegisterStaticStreet(Vector3 position, bool setOldPosition, Vector3 info_position, Vector3 old_position)
    {
        Street street = ScriptableObject.CreateInstance<Street>();
        street.Init(position);
        streetsStatic.Add(street);

        if (setOldPosition)
        {
            PositionInfo info = new PositionInfo();
            info.position = info_position;
            info.old_position = old_position;
            positionInfo.Add(info);
        }
    }

    /// <summary>
    /// Serializes as count followed by one "|x,y,z,rotation,type" entry per piece, with every
    /// number rounded to an int and type 0 for GERADE and 1 for KURVE. Example for two pieces:
    /// "2|0,0,10,90,0|10,0,10,0,1".
    /// </summary>
    public string GetTrackData()
    {
        string stdOut = string.Empty + streets.Count;
        foreach (Street street in streets)
        {
            int street_type = 0;
			if (street.street_type == Street.Type.KURVE)
				street_type = 1;

            stdOut += "|" + Mathf.RoundToInt(street.position.x) + "," + Mathf.RoundToInt(street.position.y) + "," + Mathf.RoundToInt(street.position.z) + "," + Mathf.RoundToInt(street.rotation) + "," + street_type;
        }
        return stdOut;
    }

	public void LoadTrack()
	{
		string trackdata;
        if(!ApplicationData.is_network_game){
	        trackdata = ApplicationData.LoadTrack(ApplicationData.load_track_id, true);
        }else{
            trackdata = NetController.game_race_track_data;
        }

		string[] data = trackdata.Split('|');
		// Starts at 1 because entry 0 holds the count; any type other than "0" is read as KURVE.
		for (int i = 1; i < data.Length; i++)
		{
			string[] data2 = data[i].Split(',');
			Vector3 position = new Vector3(float.Parse(data2[0]), float.Parse(data2[1]), float.Parse(data2[2]));
			float rotation = float.Parse(data2[3]);
			Street street = ScriptableObject.CreateInstance<Street>();

			if (data2[4] == "0")
			{
				street.Init(Street.Type.GERADE, streetGerade, position, rotation);
			}
			else
			{
				street.Init(Street.Type.KURVE, streetKurve, position, rotation);
			}
			streets.Add(street);
		}

		// Building is skipped: the loaded pieces are kept as they are and the drive phase starts
		// right away.
		DisableControl();
		controlDrive.EnableControl();
    }

    private void CheckBonusFieldEnable(Vector3 position)
    {
        foreach (GameObject field in BonusFields)
        {
            // A field counts as covered when a piece centre is within 0.3 of it; enabling also
            // plays the bonus sound.
            if (Vector3.Distance(position, field.transform.position) < 0.3f)
            {
                field.GetComponent<BonusfieldController>().Enable();
                BonusFieldAudioSource.Play();
            }
        }
    }

    private void CheckBonusFieldDisable(Vector3 position)
    {
        foreach (GameObject field in BonusFields)
        {
            if (Vector3.Distance(position, field.transform.position) < 0.3f)
            {
                field.GetComponent<BonusfieldController>().Disable();
            }
        }
    }
}
