/*
 * Moves a camera target each frame to a local offset picked from the car's heading band and speed.
 */
using UnityEngine;
using UnitySampleAssets.Vehicles.Car;

public class CarCameraTargetController : MonoBehaviour 
{

	public CarControl car;

	void Start() {
	}

	// Update is called once per frame
	void Update ()
	{
		// Bands are 40–140 and 220–320 degrees (sideways) and 140–220 (forward). Any other yaw,
		// including the exact boundaries, leaves the target at the origin. Below speed 6 every
		// band uses (0, 0, 10). Example: yaw 90 at speed 20 gives (30, 0, 30).
		float roty = car.transform.rotation.eulerAngles.y;
		float x_pos = 0;
		float y_pos = 0;
		//left
		if( roty > 40 && roty < 140){
			if( car.currentSpeed < 6){
				x_pos = 0;
				y_pos = 10;
			}else{
				x_pos = 30;
				y_pos = 30;
			}
		}
		//right
		if( roty > 220 && roty < 320){
			if( car.currentSpeed < 6){
				x_pos = 0;
				y_pos = 10;
			}else{
				x_pos = -30;
				y_pos = 30;
			}
		}
		
		//foreword
		if( roty > 140 && roty < 220){
			if( car.currentSpeed < 6){
				x_pos = 0;
				y_pos = 10;
			}else{
				x_pos = 0;
				y_pos = 50;
			}
		}

		transform.localPosition = new Vector3(x_pos, 0, y_pos);
	}
}
