using UnityEngine;

public class MyFacebookLogIn : MonoBehaviour {

	public bool onFacebookCanvas;

	// Use this for initialization
	void Start () {
		// Survives scene loads so the onFacebookCanvas value set in the menu reaches later scenes.
		DontDestroyOnLoad(gameObject);
	}
}
