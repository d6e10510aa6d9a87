/*
 * Holds per-level settings that the score pages read (price thresholds, bonus points and car
 * health points) and enables the listed objects on Awake. ResetLevel finds every GameObject in the
 * scene. It calls Reset on each Action component only at depth 0, and on each CarControl at any
 * depth. The InvalidQuadCollision objects are switched on or off as one group.
 */
using UnityEngine;
using System.Collections.Generic;
using UnitySampleAssets.Vehicles.Car;

public class LevelController : MonoBehaviour {

	public Transform ArrowTarget1;

	public int priceExcelent;
	public int priceGood;
	public int bonusPoints;
	public int carHealthPoints;

	public GameObject[] EnableOnStart;

	public GameObject[] InvalidQuadCollision;

	 private List<GameObject> objects;
	
	private int score;
		
	void Awake () {

		// Null entries in EnableOnStart are skipped, so gaps in the inspector array don't cause
		// SetActive to throw.
		foreach ( GameObject g in EnableOnStart) {
			if ( g != null ) {
				g.SetActive(true);
			}
		}
		
		objects = new List<GameObject>();
	}

	void Start () {
	
		score = ApplicationData.level_score;
	}

	public void Add ( GameObject o ) {
		objects.Add(o);
	}
	
	public void ResetLevel (int depth) {
			
			// This scans the whole scene on every call. Depth 1, which Score.DriveAgain uses,
			// leaves Action components untouched and resets only the cars.
			GameObject[] gameObjects  = (GameObject[])FindObjectsOfType(typeof(GameObject));
		
			for (var i = 0; i < gameObjects.Length; i++){

				if ( depth == 0 ) {
					Action action = gameObjects[i].GetComponent<Action>();
				
					if ( action != null ) {
						action.Reset();
					}
				}

				CarControl carControl = gameObjects[i].GetComponent<CarControl>();

				if ( carControl != null ) {
						    carControl.Reset();
				}
		 }
	}

	public void EnableInvalidQuadCollision () {
		foreach ( GameObject o in InvalidQuadCollision) {
				o.SetActive(true);
		}
	}

	public void DisableInvalidQuadCollision () {
		foreach ( GameObject o in InvalidQuadCollision) {
			o.SetActive(false);
		}
	}
}
