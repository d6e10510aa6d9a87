/*
 * Guide arrow placed near the top-right of its parent camera's view. Each frame it turns smoothly
 * toward a target that other code sets. It can also fade its material in or out over successive
 * frames, using a transparent shader during the fade and returning to the mobile shader once fully
 * visible.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {
	private Vector3 m_target=Vector3.zero;
	private Vector3 m_target_smooth=Vector3.zero;
	private float speed = 2f;
	private Material material;
	private bool fadein, fadeout;

	private Shader shaderMobile;
	private Shader shaderAlpha;

	void Awake(){
		material = transform.GetChild (0).renderer.material;
		fadein = false;
		fadeout = false;

		shaderMobile = Shader.Find ("Mobile/Diffuse");
		shaderAlpha = Shader.Find ("Transparent/Diffuse");
	}

	// Use this for initialization
	void Start () {
		float x,y;
		Camera cam = transform.parent.GetComponent<Camera> ();
		// Offsets are scaled from a 1280x800 layout, so at 1280 wide the arrow sits 140 pixels
		// from the right edge and at 640 wide 70 pixels.
		x = cam.pixelWidth - (140*cam.pixelWidth/1280);
		y = cam.pixelHeight - (100*cam.pixelHeight/800);


		Vector3 point = new Vector3(x,y,0);
		Ray ray = cam.ScreenPointToRay (point);

		transform.position = ray.GetPoint (9);
	}
	
	// Update is called once per frame
	void Update () {
		// Lerping by deltaTime*speed eases the look point toward the real target instead of
		// snapping to it.
		m_target_smooth = Vector3.Lerp (m_target_smooth, m_target, Time.deltaTime * speed);
		transform.LookAt (m_target_smooth);

		if(fadein){
			FadeIn();
		}

		if(fadeout){
			FadeOut();
		}
	}

	public void SetTarget(Vector3 target){
		m_target = target;
	}

	public void SetTargetAbove(Vector3 target){
		m_target = target + new Vector3 (0, 2, 0);
	}

	public void SetTargetAbove(Vector3 target, bool set_smooth){
		if (set_smooth) {
			m_target_smooth = target + new Vector3 (0, 2, 0);
		}
		m_target = target + new Vector3 (0, 2, 0);
	}

	/// <summary>
	/// Each call lowers alpha by one frame's deltaTime, so a full fade from 1 takes about one
	/// second; Update keeps calling it while fadeout is set.
	/// </summary>
	public void FadeOut(){
		fadeout = true;
		material.shader = shaderAlpha;
		Color col;
		col = material.color;
		col.a -= Time.deltaTime;
		if (col.a <= 0) {
			fadeout = false;
			gameObject.SetActive (false);
		}
		material.color = col;
	}

	public void FadeIn(){
		fadein = true;
		fadeout = false;
		material.shader = shaderAlpha;
		gameObject.SetActive (true);
		Color col;
		col = material.color;
		col.a += Time.deltaTime;
		if (col.a >= 1) {
			fadein = false;
			material.shader = shaderMobile;
		}
		material.color = col;
	}
}
