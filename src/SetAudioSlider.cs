using UnityEngine;
using UnityEngine.UI;

public class SetAudioSlider : MonoBehaviour {
		
	public bool soundFX;
	public bool music;

	private Slider slider;
	private float shown;
	
	void Start () 
	{
		slider = GetComponent<Slider>();
		if (soundFX)
			slider.value = ApplicationData.volume_fx;
		if (music)
			slider.value = ApplicationData.volume_music;
		shown = slider.value;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (soundFX && ApplicationData.volume_fx != slider.value)
		{
			// A volume changed elsewhere (the mute box) moves the slider instead of being undone.
			if (slider.value == shown)
				slider.value = ApplicationData.volume_fx;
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
		shown = slider.value;
	}
}
