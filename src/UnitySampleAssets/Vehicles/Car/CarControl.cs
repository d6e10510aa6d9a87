/*
 * Player car behaviour built on CarController. Each physics step feeds ControlDrive input to the
 * car, sets brake materials and exhaust smoke, and mutes audio while paused or when the engine is
 * off. Collisions and triggers add damage, which spawns hit effects and damage smokes. At damage
 * 1, or on a Die trigger, the car explodes or dies. Die starts a ten-second countdown, then
 * Respawn resets the car onto the built street and restarts the engine by coroutine. Reset arms a
 * 30-frame window in which LateUpdate zeroes all velocities and wheel torques.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace UnitySampleAssets.Vehicles.Car
{
    [RequireComponent(typeof (CarController))]
    public class CarControl : MonoBehaviour
    {
         private CarController car; // the car controller we want to use
		public ControlDrive control;

		public GameObject Smoke1;
		public bool engine_on;

		public Transform explosionPrefab;
		public Transform CarExplodePrefab;

		public GameObject[] DamageSmokes;

		public AudioClip CrashClip;
		public AudioClip ExplosionClip;
		public AudioClip StartEngineClip;
		/// <summary>
		/// DoCarDamage lets num_explosions reach at most 6 and plays source num_explosions-1, so
		/// indexes 0 to 5 are used.
		/// </summary>
		private AudioSource[] CrashAudioSource = new AudioSource[6];
		private AudioSource ExplodeAudioSource;
		private AudioSource StartAudioSource;

		private Vector3 init_position;
		private Quaternion init_rotation;

		public float damage;
		private int clear_forces;
		private int num_explosions;
		private int explosion_waitframe;
		private bool exploded;
		/// <summary>
		/// Flags for the thresholds in HandleDamageSmoke, so each one fires once until
		/// RepairDisableSmoke, Reset or Die clears it.
		/// </summary>
		private bool[] smoke_active = new bool[5];

		private WheelCollider WheelHubRearLeft,WheelHubRearRight,WheelHubFrontLeft,WheelHubFrontRight;
		public GameObject Wheels;

		public Vector3 respawn_position;
		public Quaternion respawn_rotation;
		/// <summary>
		/// Seconds left before respawn; a negative value means no countdown is running, and Die
		/// sets it to 10.
		/// </summary>
		private float wait_for_respawn;
		public GameObject WaitingForRespawn;

		private CarAudio CarAudio;
		private CarSetMaterial SetMaterial;

		private Vector3 saved_velocity;
		private Vector3 saved_angular_velocity;

		private int crashes;

		// Use this for initialization
		void Awake () {
			for (int i = 0; i < 6; i++)
			{
				CrashAudioSource[i] = gameObject.AddComponent<AudioSource>();
				CrashAudioSource[i].playOnAwake = false;
				CrashAudioSource[i].clip = CrashClip;
				ApplicationData.RegisterFXAudioSource(CrashAudioSource[i]);
			}

			ExplodeAudioSource = gameObject.AddComponent<AudioSource>();
			ExplodeAudioSource.playOnAwake = false;
			ExplodeAudioSource.clip = ExplosionClip;
			ExplodeAudioSource.volume = ApplicationData.volume_fx;
			ApplicationData.RegisterFXAudioSource(ExplodeAudioSource);

			StartAudioSource = gameObject.AddComponent<AudioSource>();
			StartAudioSource.playOnAwake = false;
			StartAudioSource.clip = StartEngineClip;
			ApplicationData.RegisterFXAudioSource(StartAudioSource);

			GameObject start = GameObject.Find ("/Level/Start");
			// The start object's position is added to the car's own scene position, so the car
			// starts at the same offset from Level/Start.
			init_position = start.transform.position + transform.position;
			init_rotation = start.transform.rotation;

			WaitingForRespawn.SetActive (false);

		}

		void Start () {
            car = GetComponent<CarController>();
			WheelHubRearLeft = transform.FindChild ("WheelHubRearLeft").GetComponent<WheelCollider>();
			WheelHubRearRight = transform.FindChild ("WheelHubRearRight").GetComponent<WheelCollider>();
			WheelHubFrontLeft = transform.FindChild ("WheelHubFrontLeft").GetComponent<WheelCollider>();
			WheelHubFrontRight = transform.FindChild ("WheelHubFrontRight").GetComponent<WheelCollider>();

			CarAudio = GetComponent<CarAudio>();
			CarAudio.force_mute = true;

			Reset ();
        }
        
		void FixedUpdate () {
			if (ApplicationData.pause) {
				CarAudio.force_mute = true;
				return;
			}

			// During the countdown the car gets no input. The waiting indicator shows once under 7
			// seconds remain, that is after 3 seconds, and Respawn runs when the time passes below
			// zero.
			if (wait_for_respawn > 0) {
				wait_for_respawn -= Time.deltaTime;
				car.Move (0, 0);
				if (wait_for_respawn < 7) {
					WaitingForRespawn.SetActive (true);
				}
				if (wait_for_respawn < 0) {
					Respawn ();
				}
				return;
			}

			// Requiring clear_forces below 1 blocks input during the reset window, so the car
			// cannot drive while it is being held still.
			if (control.allow_drive && !exploded && clear_forces < 1) {
				float h = control.input.x;
				float v = control.input.y;

				car.handbreak = false;

				if (Mathf.Abs (h) < 0.003f && Mathf.Abs (car.CurrentSpeed) < 0.4f) {
					h = 0;
					car.handbreak = true; //use car.handbreak to prevent car sliding on slopes!
				}

				car.Move(h, v);

				// Brake material shows when the throttle opposes the direction of travel; for
				// example, v = -0.5 at speed 3 counts as braking forward motion.
				if (v < -0.1f && car.CurrentSpeed > 0.1f) {
					 SetMaterial.SetMaterialBreak();
				} else if (v > 0.1f && car.CurrentSpeed < -0.1f) {
					SetMaterial.SetMaterialBreak();
				} else {
					SetMaterial.SetMaterialNormal();
				}
			}
			else {
				car.Move(0,0);
				WheelHubRearLeft.brakeTorque = 100;
				WheelHubRearRight.brakeTorque = 100;
				SetMaterial.SetMaterialBreak();
			}

			// Exhaust smoke shows only when the engine is on and speed lies between -0.3 and 5.
			if (car.CurrentSpeed < -0.3 || car.CurrentSpeed > 5) {
				Smoke1.SetActive (false);
			} else {
				Smoke1.SetActive (engine_on);
			}

			CarAudio.force_mute = !engine_on;
		}

		void LateUpdate(){
			// Counts down the frames set by Reset or Die and zeroes forces each frame; at zero the
			// rigidbody is made non-kinematic again.
			if (clear_forces > 0) {
				clear_forces -= 1;
				ClearForces ();
				if (clear_forces == 0) {
					GetComponent<Rigidbody>().isKinematic = false;
				}
			}

			// num_explosions drops by one every 11 frames (the wait runs from 10 down past 0),
			// which frees a slot under the hit limit.
			if (num_explosions > 0) {
				explosion_waitframe -= 1;
				if (explosion_waitframe < 0) {
					num_explosions -= 1;
					explosion_waitframe = 10;
				}
			}
		}

		public void Reset(){
			Reset (false);
		}

		void Respawn(){
			Reset (true);
			StartCoroutine (StartEngine());
		}

		/// <summary>
		/// Reset(false) returns the car to the level start and clears the died flag, while
		/// Reset(true) uses FindRespawnPosition. Both restore the wheels, damage, smokes and
		/// material, and cancel the countdown.
		/// </summary>
		public void Reset(bool respawn){
			car.handbreak = false;
			ShowWheels (true);

			GetComponent<Rigidbody> ().isKinematic = false;
			clear_forces = 30;
		
			ClearForces ();

			if (!respawn) {
				GetComponent<Rigidbody> ().MovePosition (init_position);
				GetComponent<Rigidbody> ().rotation = (init_rotation);
				respawn_position = init_position;
				respawn_rotation = init_rotation;
				transform.position = init_position;
				transform.rotation = init_rotation;
				ApplicationData.died = false;
			} else {
				FindRespawnPosition ();
				GetComponent<Rigidbody> ().MovePosition (respawn_position);
				GetComponent<Rigidbody> ().rotation = (respawn_rotation);
				transform.position = respawn_position;
				transform.rotation = respawn_rotation;
			}


			damage = 0;
			Smoke1.SetActive(false);
			exploded = false;

			
			WaitingForRespawn.SetActive (false);

			//Reset Smoke
			for (int i=0; i < 5; i+=1) {
				smoke_active[i] = false;
				DamageSmokes[i].SetActive(false);
			}
			wait_for_respawn = -1;

			// Fetched again on each reset from CarSelector's current car, so material changes go
			// to whichever car it holds now.
			Transform CurrentCar = GetComponent<CarSelector> ().CurrentCar;
			SetMaterial = CurrentCar.GetComponent<CarSetMaterial> ();
			SetMaterial.SetMaterialNormal ();

		}
        

        public float currentSpeed{
            get { return car.CurrentSpeed; }
        }

		/// <summary>
		/// Pause stores the velocities and freezes the body; UnPause reapplies them as velocity
		/// changes, so motion resumes from a stop.
		/// </summary>
		public void Pause(){
			saved_velocity = GetComponent<Rigidbody> ().velocity; 
			saved_angular_velocity = GetComponent<Rigidbody> ().angularVelocity; 

			GetComponent<Rigidbody> ().isKinematic = true;
		}

		public void UnPause(){
			GetComponent<Rigidbody> ().isKinematic = false;
			GetComponent<Rigidbody> ().AddForce (saved_velocity, ForceMode.VelocityChange);
			GetComponent<Rigidbody> ().AddTorque (saved_angular_velocity, ForceMode.VelocityChange);


		}

		/// <summary>
		/// Infinite brake torque with zero motor torque holds every wheel still until other code
		/// sets the torques again.
		/// </summary>
		private void ClearForces(){
			GetComponent<Rigidbody> ().isKinematic = false;
			GetComponent<Rigidbody> ().velocity = new Vector3(0,0,0);
			GetComponent<Rigidbody> ().angularVelocity = new Vector3(0,0,0);
			GetComponent<Rigidbody> ().AddForce (new Vector3(0,0,0), ForceMode.VelocityChange);
			GetComponent<Rigidbody> ().AddTorque (new Vector3(0,0,0), ForceMode.VelocityChange);

			WheelHubRearLeft.brakeTorque = float.PositiveInfinity; //preset
			WheelHubRearLeft.motorTorque = 0;
			WheelHubRearRight.brakeTorque = float.PositiveInfinity;
			WheelHubRearRight.motorTorque = 0;
			WheelHubFrontLeft.brakeTorque = float.PositiveInfinity;
			WheelHubFrontLeft.motorTorque = 0;
			WheelHubFrontRight.brakeTorque = float.PositiveInfinity;
			WheelHubFrontRight.motorTorque = 0;

		}
		
		void OnCollisionEnter(Collision collision){
			if (collision.transform.tag == "Explode") {
				// Explode-tagged objects add their power to damage before DoCarDamage adds its
				// speed-based amount.
				damage += collision.gameObject.GetComponent<ExplodeObject>().power;
				DoCarDamage (transform.position, Vector3.up);
				Debug.Log (damage);
				return;
			}
		}

		void OnTriggerEnter(Collider other){
			// DieExplode triggers wreck the car visibly before it dies, while Die triggers only
			// start the respawn countdown.
			if (other.tag == "DieExplode") {
				Explode();
				Die();
				return;
			}
			if (other.tag == "Die") {
				Die();
				return;
			}
		}

		void OnCollisionStay(Collision collisionInfo){
			if (exploded) {
				return;
			}
			// Contacts below speed 0.1 are ignored, so a car resting against something takes no
			// damage.
			if (Mathf.Abs (currentSpeed) < 0.1f){
				return;
			}
			foreach(ContactPoint c in collisionInfo.contacts)
			{
				// is_wheel stays true only when neither collider is one of the four wheels; the
				// first such contact deals damage and ends the loop.
				bool is_wheel = true;
				if(c.thisCollider == WheelHubFrontLeft.collider || c.thisCollider == WheelHubFrontRight.collider || c.thisCollider == WheelHubRearRight.collider || c.thisCollider == WheelHubRearLeft.collider){
					is_wheel = false;
				} else if (c.otherCollider == WheelHubFrontLeft.collider || c.otherCollider == WheelHubFrontRight.collider || c.otherCollider == WheelHubRearRight.collider || c.otherCollider == WheelHubRearLeft.collider){
					is_wheel = false;
				}
				
				if(is_wheel){
					DoCarDamage(c.point, c.normal);
					return;
				}
			}
		}

		private void HandleDamageSmoke(Vector3 collision_position){
			if (damage < 0.5f) {
				return;
		    }
			// Each threshold enables the nearest inactive smoke once; for example, one hit taking
			// damage from 0.55 to 0.66 fires the 0.58 and 0.65 thresholds together.
			if (damage > 0.50f & smoke_active [0] == false) {EnableDamageSmoke (collision_position); smoke_active[0] = true;}
			if (damage > 0.58f & smoke_active [1] == false) {EnableDamageSmoke (collision_position); smoke_active[1] = true;}	
			if (damage > 0.65f & smoke_active [2] == false) {EnableDamageSmoke (collision_position); smoke_active[2] = true;}	
			if (damage > 0.73f & smoke_active [3] == false) {EnableDamageSmoke (collision_position); smoke_active[3] = true;}	
			if (damage > 0.80f) {DamageSmokes[4].SetActive(true);}
		}

		public void RepairDisableSmoke(){
			// Turns off the smokes whose threshold damage has fallen back below and clears their
			// flags, so they can fire again later.
			if (damage < 0.50f) {DamageSmokes[0].SetActive(false); smoke_active[0] = false;}
			if (damage < 0.58f) {DamageSmokes[1].SetActive(false); smoke_active[1] = false;}	
			if (damage < 0.65f) {DamageSmokes[2].SetActive(false); smoke_active[2] = false;}	
			if (damage < 0.73f) {DamageSmokes[3].SetActive(false); smoke_active[3] = false;}	
			if (damage < 0.80f) {DamageSmokes[4].SetActive(false);}
		}

		private void EnableDamageSmoke(Vector3 collision_position){

			// Picks the closest of the first four smokes that is not yet active; if all four are
			// active, k stays 0 and smoke 0 is enabled again.
			float dist = 1000.0f;
			int k = 0;
			for (int i=0; i < 4; i+=1) {
				float cur_dist = Vector3.Distance(collision_position, DamageSmokes[i].transform.position);
				if (cur_dist < dist && !DamageSmokes[i].activeSelf) {
					dist = cur_dist;
					k = i;
				}
			}
			DamageSmokes[k].SetActive(true);

		}

		/// <summary>
		/// Plays the start sound and sets engine_on only after one second, so the car stays
		/// unpowered until then; it returns at once if the engine is already on.
		/// </summary>
		public IEnumerator StartEngine(){
			if (engine_on) {
				yield break;
			}

			StartAudioSource.Play ();
			yield return new WaitForSeconds (1.0f);
			engine_on = true;

		}

		/// <summary>
		/// Walks the street list while the distance to the car keeps shrinking, treating the first
		/// street farther than its predecessor as the point past the car's position. It then steps
		/// back 11 pieces and further back to a GERADE piece, and faces the car along the street
		/// from the piece before it. If the search lands below index 2, or the distance never
		/// grows, the level start is used.
		/// </summary>
		private void FindRespawnPosition(){
			List<Street> streets =  Camera.main.GetComponent<ControlBuild>().streets;
			float dist1 = Vector3.Distance (streets [0].position, car.transform.position);

			for (int i = 0; i < streets.Count; i+=1) {
				float dist2 = Vector3.Distance (streets [i].position, car.transform.position);
				if (dist1 < dist2) {
					i -= 11;
					while (i > 0 && streets[i].street_type != Street.Type.GERADE){
						i--;
					}
					if (i > 1) {
						respawn_position = streets [i].position;
						respawn_rotation = Quaternion.LookRotation (streets [i].position - streets [i - 1].position);
					} else {
						respawn_position = init_position;
						respawn_rotation = init_rotation;
					}
					return;
				}
				dist1 = dist2;
			}
			respawn_position = init_position;
			respawn_rotation = init_rotation;

		}

		void OnTriggerStay(Collider other){
			if (exploded) {
				return;
		    }
			if (other.name == "TornadoTrigger") {
				// The tornado adds 0.02 damage per second of contact. Each frame it also goes
				// through DoCarDamage, which adds the speed-based amount while hit slots remain.
				damage += Time.deltaTime * 0.02f;
				DoCarDamage (transform.position, Vector3.up);
				Debug.Log (damage);
		    }
	    }


		private void DoCarDamage(Vector3 point, Vector3 normal){
			HandleDamageSmoke (point);
			// At most six hits count at a time; later hits only update the smokes until LateUpdate
			// frees a slot.
			if (num_explosions > 5) {
				return;
		    }
			num_explosions += 1;

			// Damage per hit depends on speed: above 10 adds 0.06, above 3 adds 0.03, otherwise
			// 0.01. For example, 17 hits at speed 12 reach 1.02 and destroy the car.
			float speed = Mathf.Abs (currentSpeed);
			if (speed > 10) {
				damage += 0.06f;
			} else if (speed > 3) {
				damage += 0.03f;
			} else {
				damage += 0.01f;
			}

			crashes++;

			if (damage >= 1) {
				Explode ();
				Die ();
			} else {
				// Spawns the hit effect aligned to the contact normal and plays one crash sound
				// for each hit in the current window.
				Quaternion normalRot = Quaternion.FromToRotation (Vector3.up, normal);
				Instantiate (explosionPrefab, point, normalRot);
				CrashAudioSource [num_explosions - 1].Play ();

			}
		}

		private void ShowWheels(bool b){
			WheelHubFrontLeft.gameObject.SetActive(b);
			WheelHubFrontRight.gameObject.SetActive(b);
			WheelHubRearLeft.gameObject.SetActive(b);
			WheelHubRearRight.gameObject.SetActive(b);
			Wheels.SetActive (b);
		}

		private void Explode(){
			exploded = true;

			Instantiate (CarExplodePrefab, transform.position + new Vector3(0,3,0), Quaternion.identity);
			ExplodeAudioSource.Play();

			SetMaterial.SetMaterialDestroyed ();
			ShowWheels (false);

		}

		private void Die(){
			// Sets 30 frames of force clearing and the handbrake so the wreck stays still, turns
			// off the engine and all smokes, and starts the 10-second respawn countdown.
			exploded = true;
			CarAudio.force_mute = true;

			clear_forces = 30;
			ClearForces ();
			car.handbreak = true;

			engine_on = false;
			for (int i=0; i < 5; i+=1) {
				smoke_active[i] = false;
				DamageSmokes[i].SetActive(false);
			}
			Smoke1.SetActive (false);

			wait_for_respawn = 10;

			ApplicationData.died = true;
		}
    }
}
