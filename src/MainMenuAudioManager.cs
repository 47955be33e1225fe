using UnityEngine;

public class MainMenuAudioManager : MonoBehaviour {

	public AudioClip clickSound;
	AudioSource audioPlayer;
	bool playClickSound;

	// Use this for initialization
	void Start () {
		audioPlayer=GetComponent<AudioSource>();
		playClickSound=false;
	}
	
	// Update is called once per frame
	void Update () {
		// The click plays on the next Update, and several clicks in one frame play once.
		if(playClickSound==true){
			audioPlayer.PlayOneShot(clickSound);
			playClickSound=false;
		}
	}

	public void Click(){
		playClickSound=true;
	}
}
