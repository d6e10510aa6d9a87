/*
 * Drives a settings checkbox whose first child is the tick mark, with one behavior per BoxType. On
 * enable it shows the tick from the current ApplicationData setting, and Toggle changes that
 * setting. The FX box mutes and restores the effects volume. The camera and control boxes act as
 * pairs: each selects its mode, saves it and hides alternativeImage, the tick of the opposite
 * mode.
 */
using UnityEngine;

public class CheckBox : MonoBehaviour {

	public enum BoxType {NONE=0, MUTE_FX, CAMERA_STATIC, CAMERA_FOLLOW, CONTROL_DUAL, CONTROL_SINGLE};
	
	public BoxType type;
	public GameObject alternativeImage;
	
	private GameObject hacken;	
	/// <summary>
	/// Volume to restore when unmuting.
	/// </summary>
	private float fxold;


	void OnEnable() {
		hacken = transform.GetChild(0).gameObject;
		switch(type) {
			case BoxType.MUTE_FX:
				// fxold is still 0 only before it is first set, so it is captured once. If the
				// effects volume is already muted then, 0.8 is used so unmuting is not silent.
				if( fxold == 0){
					if( ApplicationData.volume_fx == 0)
						fxold = 0.8f;
					else
						fxold = ApplicationData.volume_fx;
				}
				// Ticked means muted.
				hacken.SetActive( ApplicationData.volume_fx == 0f);
				break;
			
			case BoxType.CAMERA_STATIC:
				hacken.SetActive( ApplicationData.camera_mode == ApplicationData.CameraMode.STATIC);
				break;
			
			case BoxType.CAMERA_FOLLOW:
				hacken.SetActive( ApplicationData.camera_mode == ApplicationData.CameraMode.FOLLOW);
				break;
			
			case BoxType.CONTROL_DUAL:
				hacken.SetActive( ApplicationData.control_mode == ApplicationData.ControlMode.DUAL_TOUCH);
				break;
			
			case BoxType.CONTROL_SINGLE:
				hacken.SetActive( ApplicationData.control_mode == ApplicationData.ControlMode.SINGLE_TOUCH);
				break;
		}
	}

	public void Toggle(){
		switch(type) {
			case BoxType.MUTE_FX:
				// The tick state, not the stored volume, picks the direction. Ticked unmutes back
				// to fxold, and unticked mutes.
				if( hacken.activeSelf){
					hacken.SetActive( false);		
					ApplicationData.volume_fx = fxold;
					ApplicationData.SetFXVolumes( fxold);
				}else{
					hacken.SetActive( true);
					ApplicationData.SetFXVolumes( 0);
					ApplicationData.volume_fx = 0f;
				}
				
				break;
			
			case BoxType.CAMERA_STATIC:
					// Selects this mode instead of flipping it, so tapping an already ticked box
					// keeps it ticked. alternativeImage ends up hidden because the other mode is
					// no longer set.
					ApplicationData.camera_mode = ApplicationData.CameraMode.STATIC;
					ApplicationData.SaveCameraMode();
					hacken.SetActive( ApplicationData.camera_mode == ApplicationData.CameraMode.STATIC);
					alternativeImage.SetActive( ApplicationData.camera_mode == ApplicationData.CameraMode.FOLLOW);
				break;
			
			case BoxType.CAMERA_FOLLOW:
					ApplicationData.camera_mode = ApplicationData.CameraMode.FOLLOW;
					ApplicationData.SaveCameraMode();
					hacken.SetActive( ApplicationData.camera_mode == ApplicationData.CameraMode.FOLLOW);
					alternativeImage.SetActive( ApplicationData.camera_mode == ApplicationData.CameraMode.STATIC);
				break;
			
			case BoxType.CONTROL_DUAL:
					// Same select-one pattern as the camera boxes, for the touch control mode that
					// decides which stick prefab is spawned.
					ApplicationData.control_mode = ApplicationData.ControlMode.DUAL_TOUCH;
					ApplicationData.SaveControlMode();
					hacken.SetActive( ApplicationData.control_mode == ApplicationData.ControlMode.DUAL_TOUCH);
					alternativeImage.SetActive( ApplicationData.control_mode == ApplicationData.ControlMode.SINGLE_TOUCH);
				break;
			
			case BoxType.CONTROL_SINGLE:
					ApplicationData.control_mode = ApplicationData.ControlMode.SINGLE_TOUCH;
					ApplicationData.SaveControlMode();
					hacken.SetActive( ApplicationData.control_mode == ApplicationData.ControlMode.SINGLE_TOUCH);
					alternativeImage.SetActive( ApplicationData.control_mode == ApplicationData.ControlMode.DUAL_TOUCH);
				break;
		}
	}
}
