/*
 * Plays a finish celebration. Run spawns the explosion prefab at two marker transforms and plays
 * both registered clips. A coroutine then replays the firework sound three more times, one second
 * apart. Run needs Start to have created the audio sources first.
 */
using UnityEngine;
using System.Collections;

public class NotifyFinish : MonoBehaviour
{
	public Transform position1;
	public Transform position2;
	public GameObject explosion;

	public AudioClip FireworkClip;
	public AudioClip GewonnenClip;
	private AudioSource FireworkAudioSource;
	private AudioSource GewonnenAudioSource;

	void Start()
	{
		FireworkAudioSource = gameObject.AddComponent<AudioSource>();
		FireworkAudioSource.playOnAwake = false;
		FireworkAudioSource.clip = FireworkClip;
		ApplicationData.RegisterFXAudioSource(FireworkAudioSource);

		GewonnenAudioSource = gameObject.AddComponent<AudioSource>();
		GewonnenAudioSource.playOnAwake = false;
		GewonnenAudioSource.clip = GewonnenClip;
		ApplicationData.RegisterFXAudioSource(GewonnenAudioSource, 0.5f);
	}

	public void Run()
	{	
		Instantiate(explosion, position1.position, Quaternion.identity);
		Instantiate(explosion, position2.position, Quaternion.identity);
		FireworkAudioSource.Play();
		GewonnenAudioSource.Play();
		StartCoroutine(PlayAgain());
	}

	IEnumerator PlayAgain()
	{
		// The firework plays at 0, 1, 2 and 3 seconds after Run, four times in all. The other clip
		// plays once.
		yield return new WaitForSeconds(1.0f);
		FireworkAudioSource.Play();
		yield return new WaitForSeconds(1.0f);
		FireworkAudioSource.Play();
		yield return new WaitForSeconds(1.0f);
		FireworkAudioSource.Play();
	}
}
