/*
 * Shows a floating BONUS or NO BONUS label whenever the bonus state actually flips, then drifts it
 * upward for two seconds and hides it. Enable is called directly or, when carTrigger is set, by a
 * trigger collision.
 */
using UnityEngine;

public class BonusfieldController : MonoBehaviour {

	public TextMesh BonusText;
	public bool on;
	public bool carTrigger;
	/// <summary>
	/// Seconds the label has left to show. Zero or below means it is hidden.
	/// </summary>
	private float show_info = 0f;

	// Use this for initialization
	void Start () {
		on = false;
		BonusText.gameObject.SetActive( false);
	}
	
	// Update is called once per frame
	void Update () {
		if( show_info > 0){
			show_info -= Time.deltaTime;
			if( show_info < 0){
				BonusText.gameObject.SetActive( false);
			}else{
				// The y position is 2.2 minus the remaining time, so it rises from 0.2 at the
				// start to 2.2 as the two seconds run out.
				BonusText.transform.localPosition = new Vector3(0, 2.2f - show_info, 0);
			}
		}
	}
	
	public void Enable(){
		// A call in the state already set is ignored, so the label only restarts on a real change.
		if( on)
			return;
		Debug.Log("bonus on");
		on = true;
		StartTextInfo();
	}
	
	public void Disable(){
		if( !on)
			return;
		on = false;
		StartTextInfo();
		Debug.Log("bonus off");
	}
			
	private void StartTextInfo(){
		if( on){
			BonusText.text = "BONUS";
			BonusText.color = Color.yellow;
		}else{
			BonusText.text = "NO BONUS";
			BonusText.color = Color.red;
		}
		BonusText.gameObject.SetActive( true);
		BonusText.transform.localPosition = new Vector3(0, 0.2f, 0);
		show_info = 2;
	}
	
	public void OnTriggerEnter( Collider other){
		if( !carTrigger)
			return;
		
		// Only colliders tagged PlayerZiel turn the bonus on. Nothing here turns it off when the
		// collider leaves.
		if( other.tag == "PlayerZiel"){
			Enable();
		}
	}
}
