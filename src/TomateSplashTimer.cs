/*
 * Plays a splat sound once when spawned, if the shared audio manager allows effects, then destroys
 * its own object after lifeTime seconds.
 */
using UnityEngine;
using System.Collections;

public class TomateSplashTimer : MonoBehaviour {
	public AudioSource jitomatazoSound;
	private GeneralAudioManager gAudio;

	public float lifeTime = 2f;
	// Use this for initialization
	void Start () {
		gAudio = GameObject.Find ("GeneralAudioManager").GetComponent<GeneralAudioManager> ();

		//Reproduce una sola vez
		if (gAudio.generalFXSoundEnabler) {
			jitomatazoSound.Play ();
		}

		// Started by name, so the string must match the LifeTimer method exactly.
		StartCoroutine ("LifeTimer");
	}

	IEnumerator LifeTimer(){
		yield return new WaitForSeconds(lifeTime);
		Debug.Log ("Aqui deberia destruirse");
		Destroy(gameObject);
	}
}
