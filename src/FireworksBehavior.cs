/*
 * Plays the attached AudioSource once at start, and only when the audio manager's effects flag is
 * on; toggling the flag later does not affect this object.
 */
using UnityEngine;

public class FireworksBehavior : MonoBehaviour {

    GeneralAudioManager gAudio;

	// Use this for initialization
	void Start ()
    {
        
        gAudio = GameObject.Find("GeneralAudioManager").GetComponent<GeneralAudioManager>();
        
        if(gAudio.generalFXSoundEnabler == true)
        {
            Debug.Log("El fireworks detectta positivo el sonido");
            GetComponent<AudioSource>().Play();
        }
        else
        {
            Debug.Log("Aqui no deberia escucharse el explotido");
        }
    }
	

}
