using UnityEngine;

public class ArrowRotate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate (new Vector3 (0, (1 / 0.125f) * Time.deltaTime, 0));
	}
}
