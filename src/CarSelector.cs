/*
 * Shows one car of Cars by a 1-based number, cycling with wraparound. The choice goes to
 * ApplicationData and PlayerPrefs only when SelectCar is called.
 */
using UnityEngine;

public class CarSelector : MonoBehaviour {

	public GameObject[] Cars;
	public Transform CurrentCar;
	
	private int car_number = 0;

	// Use this for initialization
	void Awake () {
		// Zero means no car was chosen yet this session, so the saved choice (default 1) is
		// loaded. Values outside 1..Cars.Length fall back to 1.
		if( ApplicationData.car_number == 0)
			ApplicationData.car_number = PlayerPrefs.GetInt("CarNumber", 1);
		
		if( ApplicationData.car_number < 1)
			ApplicationData.car_number = 1;
		if( ApplicationData.car_number > Cars.Length)
			ApplicationData.car_number = 1;
		
		car_number = ApplicationData.car_number;
		ChangeCar();
	}
	
	/// <summary>
	/// Re-syncs with the shared number on each activation, dropping any browsing that was not
	/// confirmed.
	/// </summary>
	void OnEnable(){
		car_number = ApplicationData.car_number;
		ChangeCar();
	}
	
	private void ChangeCar(){
		// count is 1-based to match car_number. For example, car_number 2 of three activates
		// Cars[1] and hides the other two.
		int count = 1;
		foreach( GameObject car in Cars){
			if( count == car_number){
				car.SetActive( true);
				CurrentCar = car.transform;
			}else{
				car.SetActive( false);
			}
			count++;
		}
	}
	public void NextCar(){
		car_number++;
		if( car_number > Cars.Length)
			car_number = 1;
		
		ChangeCar();
	}
	public void PreviousCar(){
		car_number--;
		if( car_number < 1)
			car_number = Cars.Length;
		
		ChangeCar();
	}
	public void SelectCar(){
		ApplicationData.car_number = car_number;
		PlayerPrefs.SetInt("CarNumber", ApplicationData.car_number);
		PlayerPrefs.Save();
	}
}
