/*
 * Marks which camera mode is active by enabling one of two markers, refreshed whenever the panel
 * opens. The setters store the new mode in ApplicationData, save it and redraw the markers.
 */
using UnityEngine;

public class OptionsSetupView : MonoBehaviour {
	
	public GameObject SelectedStatic;
	public GameObject SelectedFollow;
	
	void OnEnable()
	{
		ShowSelected();
	}

	void ShowSelected()
	{
		// Both markers are cleared first, so any mode other than these two shows neither.
		SelectedStatic.SetActive(false);
		SelectedFollow.SetActive(false);
		switch (ApplicationData.camera_mode)
		{
			case ApplicationData.CameraMode.STATIC:
				SelectedStatic.SetActive(true);
				break;
			case ApplicationData.CameraMode.FOLLOW:
				SelectedFollow.SetActive(true);
				break;
		}
	}
	
	public void SetStatic()
	{
		ApplicationData.camera_mode = ApplicationData.CameraMode.STATIC;
		ApplicationData.SaveCameraMode();
		ShowSelected();
	}
	
	public void SetFollow()
	{
		ApplicationData.camera_mode = ApplicationData.CameraMode.FOLLOW;
		ApplicationData.SaveCameraMode();
		ShowSelected();
	}
}
