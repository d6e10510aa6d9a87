/*
 * Slides two full-width pages sideways. page1 is centred at x = width/2 minus page times width,
 * and page2 sits one screen width to its right, so page 0 shows page1 and page 1 shows page2.
 * SetPage jumps there at once, GotoPage only changes the target, and Update eases both pages
 * toward it. Entering page 1 fills the race results.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPageController : MonoBehaviour {

	ScorePage2Controller page2Controller;

	Vector3 move_to;
	
	public Transform page1;
	public Transform page2;


	void Awake () {
	
		page2Controller = page2.GetComponent<ScorePage2Controller>();
	}

	// Use this for initialization
	void Start () {

		Button g = GameObject.Find("/Level/GameControl/Canvas/Score/ScorePage1/ImageBuildResultBG/ImageNextPage").GetComponent<Button>();
		
		g.onClick.AddListener( () => {
			
			GotoPage(1);
			
		});	

	}
	
	// Update is called once per frame
	void Update () {
	
		// Movement stops once page1 is within 0.05 of the target x, and page2 keeps following one
		// width to the right.
		if ( Mathf.Abs(move_to.x - page1.position.x) > 0.05f ) {
			page1.position = Vector3.Lerp(page1.position, move_to, Time.deltaTime*10.0f);
			page2.position = Vector3.Lerp(page2.position, move_to + new Vector3(Camera.main.pixelWidth,0,0), Time.deltaTime*10.0f);	
		}
	}

	public void SetPage (int page) {

		Vector3 position;

		// For example, with a width of 800 and page 1, page1 is placed at -400 off screen and
		// page2 at 400, centred.
		position.x = Camera.main.pixelWidth*-page + Camera.main.pixelWidth/2;
		position.y = Camera.main.pixelHeight/2;
		position.z = 0;

		page1.transform.position = position;
		move_to = position;

		position.x = Camera.main.pixelWidth*-page + Camera.main.pixelWidth + (Camera.main.pixelWidth/2);
		position.y = Camera.main.pixelHeight/2;
		position.z = 0;
		
		page2.transform.position = position;

		EnablePage(page);
	}

	public void GotoPage (int page) {
		EnablePage(page);
	}
	
	private void EnablePage (int page) {

		move_to.x = Camera.main.pixelWidth*-page + Camera.main.pixelWidth/2;

		if ( page == 1 ){
			page2Controller.EnableControl();
		}
	}

	public void Disable() {
		page2Controller.Disable();
		gameObject.SetActive(false);
	}
}
