using UnityEngine;
using UnityEngine.UI;

public class SetAudioSlider : MonoBehaviour {
		
	public bool soundFX;
	public bool music;

	private Slider slider;
	
	void Start () 
	{
		slider = GetComponent<Slider>();
		if (soundFX)
			slider.value = ApplicationData.volume_fx;
		if (music)
			slider.value = ApplicationData.volume_music;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (soundFX && ApplicationData.volume_fx != slider.value)
		{
			Debug.Log("play sound");
			ApplicationData.volume_fx = slider.value;
			ApplicationData.SetFXVolumes(slider.value);
			PlayerPrefs.SetFloat("VolumeFX", slider.value);
		}
		if (music && ApplicationData.volume_music != slider.value)
		{
			ApplicationData.volume_music = slider.value;
			ApplicationData.Music.volume = slider.value;
			PlayerPrefs.SetFloat("VolumeMusic", slider.value);
		}
	}
}
