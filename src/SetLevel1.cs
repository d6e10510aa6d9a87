using UnityEngine;

public class SetLevel1 : MonoBehaviour {

	// Use this for initialization
	void Start () {
		ApplicationData.current_level = 1;	
	}
}
