/*
 * Spawns a single-stick or dual-stick touch control prefab under this object, picked from the
 * stored control mode. Enable builds it once, and Disable destroys it and re-arms Enable, as does
 * re-activating the object.
 */
using UnitySampleAssets.CrossPlatformInput;
using UnityEngine;

public class CarControllerControl : MonoBehaviour {

	public Transform SingleStick;
	public Transform DualStick;
	
	private GameObject prefab;
	/// <summary>
	/// Blocks repeated Enable calls from spawning another prefab until Disable or OnEnable resets
	/// it.
	/// </summary>
	private bool do_enable = true;
	
	void Awake () {		
	}

	public void OnEnable(){
		do_enable = true;
	}
	
	public void Enable(){
		if( !do_enable)
			return;
		gameObject.SetActive(true);
		// Any earlier prefab is destroyed first, so at most one stick set sits under this object.
		if( prefab){
			Object.Destroy( prefab);
		}
		if( ApplicationData.control_mode == ApplicationData.ControlMode.SINGLE_TOUCH){
			prefab = ((Transform) Instantiate(SingleStick)).gameObject;
			prefab.transform.SetParent(transform);
		}else{
			prefab = ((Transform) Instantiate(DualStick)).gameObject;
			prefab.transform.SetParent(transform);
		}
		do_enable = false;
	}
	
	public void Disable(){
		if( prefab){
			Object.Destroy( prefab);
			prefab = null;
		}
		do_enable = true;
	}
}
