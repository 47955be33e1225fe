/*
 * Stores the chosen play mode on this persistent object and on the "Facebook" object's
 * MyFacebookLogIn, then loads that mode's scene; OnGameParseManager reads both flags later.
 */
using UnityEngine;

public class MobileMainMenuManager : MonoBehaviour {

	[HideInInspector]
	public bool playAnonymously;

	MyFacebookLogIn myFBLogin;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this.gameObject);
		myFBLogin = GameObject.Find("Facebook").GetComponent<MyFacebookLogIn>();
	}

	public void StartWithFacebook(){
		playAnonymously = false;
		myFBLogin.onFacebookCanvas = true;
		Application.LoadLevel("AlternativeMainMenu");
	}
	
	public void StartAnonymously(){
		playAnonymously = true;
		myFBLogin.onFacebookCanvas = false;
		Application.LoadLevel("AnonymouslyInstructions");
	}

	public void CloseApplication(){
		Application.Quit();
	}
}
