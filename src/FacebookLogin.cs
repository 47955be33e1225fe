/*
 * Logs in with Facebook and shares the user's details through public static fields. The SDK is
 * initialised only when the main menu manager reports the Facebook canvas. Its completion callback
 * marks the profile logged out, or for a logged-in user sends name and email Graph requests and
 * starts a coroutine that downloads the large profile picture. The name callback fills the name
 * and id, the email callback fills the email, and the coroutine passes name, picture and id to the
 * login manager's Facebook registration once the id is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

public class FacebookLogin : MonoBehaviour {
	
	public static string fbname;
	public static string fbemail;
	public static string fbid;
	public static Texture2D fbimage;
	
	private GameObject Menu;
	private GameObject FBScreen;
	
	private ChangeUserProfileInfo User;


	void Start () {
		
		Debug.Log ("FacebookLogin [Start]-------------");
		// Clearing the statics avoids carrying an earlier user into this scene; the empty id is
		// also the value the picture coroutine waits on.
		fbname = string.Empty;
		fbemail = string.Empty;
		fbid = string.Empty;
		fbimage = null;

		User = GameObject.Find ("UserProfile").GetComponent<ChangeUserProfileInfo>();

		Menu = GameObject.Find ("2_MenuCanvas");
		FBScreen = GameObject.Find ("1_FB");

		if(GameObject.Find("MainMenuManager").GetComponent<MainMenuManager>().onFacebookCanvas)
		{
			// Off the Facebook canvas FB.Init is not called from here, so OnInitComplete does not
			// run and the statics stay empty.
			FB.Init(this.OnInitComplete, this.OnHideUnity, null);
		}

		Debug.Log ("FacebookLogin [Start] ends ..............");
	}

	//Autenticacion en Facebook -- Existe y se Loggeo
	public void OnInitComplete() {

		Debug.Log ("FacebookLogin [OnInitComplete]------------- v3");
		Debug.Log("FacebookLogin [OnInitComplete] FB.Init completed: Is user logged in? " + FB.IsLoggedIn);

		//Cambiar el FBButton.png 
		User.ChangeFBButton(FB.IsLoggedIn);


		if(FB.IsLoggedIn)
		{
			Debug.Log("FacebookLogin [OnInitComplete] SET DATA");

			//---------------------------------------------------------
			FB.API("me?fields=name", HttpMethod.GET, get_facebook_name );
			FB.API("me?fields=email", HttpMethod.GET, get_facebook_email );
			//---------------------------------------------------------

			
			GameObject.Find("MainMenuManager").GetComponent<MainMenuManager>().swapScene(2);

			// Registration inside this coroutine waits for the name request to fill fbname and fbid.
			StartCoroutine(get_facebook_image());

		} else {

			GameObject.Find("UserProfile").GetComponent<ChangeUserProfileInfo>().ChangeLogStatus();

		}

		// The login-in-progress flag is cleared on both branches, before the Graph requests or the
		// picture have answered.
		User.onLogginProcess = false;
		Debug.Log ("FacebookLogin [OnInitComplete] ends ..........");

	}
	
	private void OnHideUnity(bool isGameShown) {
		Debug.Log("Is game shown? " + isGameShown);
	}

		
	public void get_facebook_name ( FBResult result )
	{

		if (result.Error != null)
		{
			Debug.Log ("ERROR Facebook set_user_name  = " + result.Text );
		} else {

			string fbdatos = result.Text;

			IDictionary dictPublico = Json.Deserialize( fbdatos ) as IDictionary;

			// The Graph API returns the user id alongside requested fields, which is why "id" is
			// read though only name was asked for; an error reply skips this and fbid stays empty.
			if ( dictPublico.Contains("name") )
			{
				fbname = dictPublico["name"].ToString();
				User.ChangeUserText(fbname);

				fbid = dictPublico["id"].ToString();
				User.ChangeUserID(fbid);

				Debug.Log ("FACEBOOK NAME = " + fbname);
			} else {
				Debug.Log ("NO NAME AVAILABLE IN FACEBOOK");
			}

		}

	}
	
	
	public void get_facebook_email ( FBResult result )
	{
		
		if (result.Error != null)
		{
			Debug.Log ("ERROR Facebook set_user_mail  = " + result.Text ); 
		} else {
			
			Debug.Log ("set_user_mail = " 	+ result.Text );

			string fbdatos = result.Text;

			
			IDictionary dictPublico = Json.Deserialize( fbdatos ) as IDictionary;

			if ( dictPublico.Contains("email"))
			{
				fbemail = dictPublico["email"].ToString();
				Debug.Log ("FACEBOOK EMAIL = " + fbemail);
			} else {
				Debug.Log ("NO EMAIL AVAILABLE IN FACEBOOK");
			}

		}
		
	}
	
	//otener imagen de facebook
	public IEnumerator get_facebook_image ( )
	{


		Debug.Log ("FacebookLogin [get_facebook_image]-------------");

		string url = "https://graph.facebook.com/" + FB.UserId.ToString () + "/picture?type=large";
		WWW image = new WWW(url);
		yield return image;
		// The 512x512 size is only a starting point: LoadImageIntoTexture resizes the texture to
		// the downloaded image.
		fbimage = new Texture2D(512, 512, TextureFormat.RGB24, false);
		image.LoadImageIntoTexture(fbimage);

		User.ChangeUserPicture(fbimage);

		// Registration starts only after the picture has loaded and the name has answered, so it
		// always receives a non-null texture, the name and the id.
		while(fbid == string.Empty)
			yield return null;
		StartCoroutine(GameObject.Find("LogInManager").GetComponent<LogInManager>().registrarUsuarioPorFacebook(fbname, fbimage, fbid));


	}
}
