/*
 * Scrolls the main texture of the attached renderer continuously, by m_SpeedU and m_SpeedV per
 * second, and keeps each offset wrapped into the 0 to 1 range.
 */
using UnityEngine;

public class WaterFlowMod : MonoBehaviour {
	
	public float m_SpeedU = 0.1f;
	public float m_SpeedV = -0.1f;
	private int offsetV;
	
	// Use this for initialization
	void Start () {
	       offsetV = Shader.PropertyToID("offsetV");
	}
	
	// Update is called once per frame
	void Update () {
    	float offsetU = Time.time * m_SpeedU;
    	float offsetV = Time.time * m_SpeedV;

		if (renderer) {
    		// Modulo 0..1
    		offsetU = offsetU - Mathf.Floor(offsetU);
    		offsetV = offsetV - Mathf.Floor(offsetV);

        	renderer.material.mainTextureOffset = new Vector2(offsetU, offsetV);
    		}
	}
}
