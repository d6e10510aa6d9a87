/*
 * Animates the build-result page. EnableControl sets the slider target from the build price
 * relative to the level's good price and places the excellent marker. It also writes build and
 * bonus points to ApplicationData and arms the page. Update then raises the slider by 0.1 per
 * second until it reaches the target, labelling it Excellent, Good or Ohh nooo by marker heights.
 * After that it shows the points, waits five seconds and asks the page controller for page 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScorePage1Controller : MonoBehaviour {

	public Slider slider;
	public Text textInfoSuccess;
	public Text textPrice;


	public Transform borderBase;
	public Transform borderMax;
	public Transform borderGood;
	public Transform borderPerfect;
	public Transform borderExcellent;

	
	 public float up_to;
	 
	 private float slider_excellent;
	 private float slider_good;
	
	 private float value;
	 private Vector3 init_textInfoSuccess_position;
	 
	 private Pulse pulse_price_info;
	 
	 public Pulse BuildCosts;
	 public Text BuildScore;
	public Text BonusScore;

	 private bool control_active;

	 private UIPageController pageController;
	private LevelController levelController;

	private float wait_on_screen;

	private bool page_done;

	GameObject[] BonusFields;

	public float zoom = 1.0f;

	void Awake () {

		pageController = transform.parent.GetComponent<UIPageController>();
		levelController = GameObject.Find("/Level/LevelController").GetComponent<LevelController>();
	}

	void Start () {
			init_textInfoSuccess_position = textInfoSuccess.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
	
		if ( !control_active ) {
			return;
		}
		
		// At 0.1 per second, a target of 0.5 takes five seconds to fill before the result is
		// shown.
		if (value < up_to) {
			 
			value += Time.deltaTime * 0.1f;
			
		} else {
				if ( !page_done ) {
					BuildCosts.StopPulse();
					BuildScore.text = "+" + ApplicationData.level_build_points + " Points";
				// The bonus line stays hidden during the animation and appears only when the level
				// has bonus fields.
				if ( BonusFields.Length > 0 ) {
					BonusScore.gameObject.SetActive(true);
				}
				
					page_done = true;
				}

				if ( wait_on_screen > 0.0f ) {
					wait_on_screen -= Time.deltaTime;
				} else {
					// Once wait_on_screen has run down, the view switches to the race results.
					pageController.GotoPage (1);
				}
		}
		
		if (value > 1.0f) {
			value = up_to;
		}
		
		
		slider.value = value;
		UpdateText(value);


		
	}
	
	 public void EnableControl (float set_good, float set_perfect, float set_excellent) {
			 
			control_active = true;
		page_done = false;
			 
			 value = 0.0f;

			// red_value is the good marker's height as a fraction of the max marker, so a price
			// equal to priceGood fills exactly to the good marker. For example, heights 200 and
			// 400 give 0.5, and a price of 6000 with priceGood 8000 gives up_to 0.375.
			float red_value = borderGood.localPosition.y / borderMax.localPosition.y;

		float ex = (float) levelController.priceExcelent / (float) levelController.priceGood;

		
		
		up_to = (float) ApplicationData.level_build_price / (float) levelController.priceGood * red_value;

		// The excellent marker sits at the good marker's height scaled by priceExcelent/priceGood,
		// e.g. 5000/7000 of it.
		borderExcellent.localPosition = new Vector3(0, borderGood.localPosition.y * ex, 0);
		
		slider_excellent = (borderExcellent.localPosition.y / borderMax.localPosition.y);
		slider_good = (borderGood.localPosition.y / borderMax.localPosition.y);

			 textPrice.text = "Price: " + string.Format("{0:0}", ApplicationData.level_build_price );
			 
			 CalculateLevelPoints();
			  
			 BuildScore.text = string.Empty;
			BonusScore.text = string.Empty;
			
			wait_on_screen = 5.0f;

		ApplicationData.level_build_bonus_points = 0;
		// Only fields whose BonusfieldController reports on are counted. For example, 2 of 3
		// fields with bonusPoints 100 give 200 bonus points.
		BonusFields = GameObject.FindGameObjectsWithTag("BonusField");

		if ( BonusFields.Length > 0 ) {
			int c = 0;
			foreach (GameObject f in BonusFields) {
					if ( f.GetComponent<BonusfieldController>().on ) {
						c++;
					}
			}
			ApplicationData.level_build_bonus_points = c * levelController.bonusPoints;
			BonusScore.text = "Bonus " + c.ToString() + "/" + BonusFields.Length + "\n" + "+" + ApplicationData.level_build_bonus_points + " Points";
		}

		
		BonusScore.gameObject.SetActive(false);
	}
	
	void DisableControl () {
		control_active = false;
	}
	
	private void CalculateLevelPoints () {
		int price = ApplicationData.level_build_price;

		// Thresholds are inclusive. A price exactly at priceExcelent earns 1000, anything above it
		// up to priceGood earns 500, and a higher price earns 0.
		if ( price <= levelController.priceExcelent) {
			ApplicationData.level_build_points = 1000;
		} else if ( price <= levelController.priceGood ) {
			ApplicationData.level_build_points = 500;
		} else {
			ApplicationData.level_build_points = 0;
		}
	}
	
	private void UpdateText (float val) {
		if ( val <= slider_excellent ) {
			textInfoSuccess.text = "Excellent";
		} else if ( val <= slider_good ) {
			textInfoSuccess.text = "Good";
		} else{
			textInfoSuccess.text = "Ohh nooo";
		}
		
			// The label follows the top of the slider at 90% of the max marker's height.
			textInfoSuccess.transform.localPosition = new Vector3 (textInfoSuccess.transform.localPosition.x, (borderMax.localPosition.y * slider.value)*0.9f);
	}
}
