/*
 * Renders the attached camera into a 256 by 256 texture, encodes it as JPG and writes it under the
 * persistent data path. Track images go to TrackImages/track plus track_id, and level images to
 * LevelImages/level plus current_level. Capturing works only while
 * ApplicationData.allow_screenshot is set. Level cameras capture on the O key after hiding the
 * info quad and the car, and track cameras deactivate themselves after each capture.
 */
using UnityEngine;
using System.IO;

public class TakeScreenshot : MonoBehaviour {

	public bool levelImage;

	// Use this for initialization
	void Start () {
		// The camera stays disabled so it never draws to the screen; Screenshot renders it
		// manually into the texture.
		GetComponent<Camera>().enabled = false;

		if ( !ApplicationData.allow_screenshot ) {
			gameObject.SetActive(false);
		}
	}
	
	void LateUpdate () {
		if ( ApplicationData.allow_screenshot ) {
			if ( levelImage == true ) {
				if (Input.GetKeyDown(KeyCode.O)) {
				   Debug.Log("Screenshot");
					
					GetComponent<Camera>().enabled = true;
					GameObject.Find("/Level/GameControl/QuadInfo").SetActive(false);
					GameObject.Find("/Level/GameControl/Car").SetActive(false);
					
					Screenshot();
				}
			}
		}
	}

	public void Screenshot () {

		int res = 256;
		
		RenderTexture screenTexture = new RenderTexture(res, res, 24);
		
		camera.targetTexture = screenTexture;
		camera.Render();
		
		RenderTexture.active = screenTexture;
		Texture2D renderedTexture = new Texture2D(res, res, TextureFormat.RGB24, false);
		renderedTexture.ReadPixels(new Rect(0, 0, res, res), 0, 0);
		RenderTexture.active = null;
	
		camera.targetTexture = null;
		
		byte[] bytes = renderedTexture.EncodeToJPG();
		Destroy(renderedTexture);
		Destroy(screenTexture);
		
		string filename;
		string directory;

		if ( !levelImage ) {

			directory = Application.persistentDataPath + "/TrackImages"; 
			

			filename = directory + "/track" + ApplicationData.track_id + ".jpg";
		} else {
			directory = Application.persistentDataPath + "/LevelImages"; 
			filename = directory + "/level" + ApplicationData.current_level + ".jpg";

			Debug.Log(filename);
		}

			// CreateDirectory does nothing when the folder already exists, so repeated captures
			// simply overwrite the file.
			System.IO.Directory.CreateDirectory( directory );
			File.WriteAllBytes(filename, bytes);

		if ( !levelImage ) {
			gameObject.SetActive(false);
		}
	}
}
