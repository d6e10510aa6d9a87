/*
 * Marks which touch control mode is active by enabling one of two markers, refreshed whenever the
 * panel opens. The setters store the new mode in ApplicationData, save it and redraw the markers.
 */
using UnityEngine;

public class OptionsSetupControl : MonoBehaviour {

	public GameObject SelectedSingle;
	public GameObject SelectedDual;

	void OnEnable()
	{
		ShowSelected();
	}
	
	void ShowSelected()
	{
		// Both markers are cleared first, so any mode other than these two shows neither.
		SelectedDual.SetActive(false);
		SelectedSingle.SetActive(false);
		switch (ApplicationData.control_mode)
		{
			case ApplicationData.ControlMode.DUAL_TOUCH:
				SelectedDual.SetActive(true);
				break;
			case ApplicationData.ControlMode.SINGLE_TOUCH:
				SelectedSingle.SetActive(true);
				break;
		}
	}

	public void SetDualTouch()
	{
		ApplicationData.control_mode = ApplicationData.ControlMode.DUAL_TOUCH;
		ApplicationData.SaveControlMode();
		ShowSelected();
	}

	public void SetSingleTouch()
	{
		ApplicationData.control_mode = ApplicationData.ControlMode.SINGLE_TOUCH;
		ApplicationData.SaveControlMode();
		ShowSelected();
	}
}
