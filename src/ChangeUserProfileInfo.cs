/*
 * Drives a profile panel made of the user name text, the picture and the Facebook login button.
 * When the manager reports the Facebook canvas, ChangeLogStatus toggles login through the Facebook
 * SDK; otherwise it opens the canvas page. AuthCallback then updates the button and asks a
 * FacebookLogin component for the name and picture. onLogginProcess stays set while a login
 * request is pending and is cleared by the callback.
 */
using UnityEngine;
using UnityEngine.UI;



public class ChangeUserProfileInfo : MonoBehaviour
{

	public GameObject profilePicture;
    public GameObject userInfo;
    public Sprite userPicture;
    public GameObject FBButton;
	public Sprite[] FBSprites;
	public Sprite FBDefaultPhoto;

    private FacebookLogin facebookLogin;


    public bool onLogginProcess;
    public bool comesFromUser;

    private MainMenuManager mainMenuManager;

    public string UserText = "Usuario no registrado";


    void Update()
    {
		if(Input.GetKeyDown(KeyCode.A)){

			profilePicture.GetComponent<Image>().sprite = FBDefaultPhoto;
		}



		//Función que responderá el window.url en juego
		Application.ExternalEval("UnityObject2.instances[0].getUnity().SendMessage('GameObject', '_OnReferrerUrl', document.referrer);");

    }

    void Start()
    {
        onLogginProcess = false;
        ChangeUserText(UserText);
        facebookLogin = GameObject.Find("Facebook").GetComponent<FacebookLogin>();
        mainMenuManager = GameObject.Find("MainMenuManager").GetComponent<MainMenuManager>();
    }


    public void ChangeUserText(string info)
    {
        userInfo.GetComponent<Text>().text = info;
    }
    
	public void ChangeUserID(string id)
	{

	}

    public void ChangeUserPicture(Texture2D photo)
    {
        Debug.Log("ChangeUserProfileInfo [ChangeUserPicture]-------------");
        // Takes the 200×200 region at the texture's bottom-left corner, pivoted at its centre at
        // 10 pixels per unit, so the photo must be at least that size.
        userPicture = Sprite.Create(photo, new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f), 10);
        profilePicture.GetComponent<Image>().sprite = userPicture;
    }

    public void ChangeFBButton(bool isLogged)
    {
        Debug.Log("ChangeUserProfileInfo [ChangeFBButton] " + isLogged);

        // FBSprites needs two entries: index 1 shows the logged-in state and index 0 the
        // logged-out one.
        if (isLogged)
            FBButton.GetComponent<Image>().sprite = FBSprites[1];
        else
            FBButton.GetComponent<Image>().sprite = FBSprites[0];
    }

    public void ChangeLogStatus()
    {

        if (mainMenuManager.OnFacebookCanvasStatus()){

		  // Blocks a second login request while one is still waiting for AuthCallback.
		  if(!onLogginProcess)
		  {
			  
			  Debug.Log("ChangeUserProfileInfo [ChangeLogStatus] FB.IsLoggedIn = " + FB.IsLoggedIn);

			  if (!FB.IsLoggedIn)
			  {
				  Debug.Log("ChangeUserProfileInfo [ChangeLogStatus] LOGIN");
				  
				  onLogginProcess = true;
				  comesFromUser = true;
				  FB.Login("public_profile", AuthCallback);
			  }
			  else
			  {
				  Debug.Log("ChangeUserProfileInfo [ChangeLogStatus] LOGOUT");
				  
				  onLogginProcess = false;
				  FB.Logout();
				  ChangeUserText(UserText);
				  ChangeFBButton(false);
				  profilePicture.GetComponent<Image>().sprite = FBDefaultPhoto;
			  }
		  }
		  else
		    Debug.Log("ChangeUserProfileInfo [ChangeLogStatus] FACEBOOK CALLED TWISE");
        }else
			// Se llama el CANVAS donde está la parte de log in HTML y JS.
		 Application.OpenURL("https://apps.facebook.com/epidemia-electoral");

    }


    private void AuthCallback(FBResult result)
    {
        Debug.Log("[AuthCallback]--------------------  /n" + result.Text);


        
        // Cleared whether or not login succeeded, so the user can try again.
        onLogginProcess = false;
		
		ChangeFBButton(FB.IsLoggedIn);

        if (FB.IsLoggedIn)
        {
            // The name arrives asynchronously through facebookLogin.get_facebook_name, and the
            // image coroutine runs on facebookLogin, so it is tied to that component.
            FB.API("me?fields=name", Facebook.HttpMethod.GET, facebookLogin.get_facebook_name);
            PlayerPrefs.SetInt("IsLogged", 1);
            facebookLogin.StartCoroutine(facebookLogin.get_facebook_image());
        }
    }
    
}
