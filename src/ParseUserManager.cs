using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Facebook;
using Facebook.MiniJSON;
using Parse;

using UnityEngine.UI;
using System;

/// <summary>
/// Finds or creates the Parse account for this device, on the Facebook canvas or outside it. Parse
/// task continuations are not guaranteed to run on Unity's main thread, so they only set the flags
/// below and Update acts on them.
/// </summary>
public class ParseUserManager : MonoBehaviour {

	//CONFIGURACIONES BÁSICAS
	public MyFacebookLogIn facebookCanvasObject;
  public MyFacebookLogIn fbManager;
	private string fb_name;
	private string fb_email;
	private bool puttingFacebookNameOnParseUser = false;
	private string myDeviceId;
	private ParseUser thisActualUser;

	private bool activaLogInConParseFacebook;
	private bool activaLinkConParseFacebook;
	private bool isNewUserInFb = false;
	private bool activaLogInOnWeb;
	private bool activaPlayOnFbCanvas;

	private string userNameReceived;


	//TEXTOS DE DEBUGEO
	public Text text;
	/// <summary>
	/// Every account created by device id shares this password. RegistrarNuevoUsuario signs up with
	/// it and LogInOnWeb logs in with it, so both rely on the same value.
	/// </summary>
	private string universalPass = "UNIVERSAL_PASSWORD_PLACEHOLDER";

	//CANVASES
	public Canvas idleCanvas;
	public Canvas newUserCanvas;
	public Canvas playOnFbCanvas;
	public Canvas noInternetOnFBLogin;

	//Textos de sumideros
	public Text statusText;
	private Text newUserField;

	//MOSTRAR PANTALLA NUEVO USUARIO
	private bool encontrado = false; //Sirve para cambiar de escena después de ingresar registrarse del nuevo usuario
	private bool mostrarPantallaNuevoUsuario = false; //El Update() de este script mostrar pantalla nuevo usuario RegistrarNuevoUsuario()
	private bool lanzaRegistroNuevoUsuario = false;


	//VARIABLES LOCALES PARA GUARDAR SCORES
	private bool hasLocalScoreKey = false;
	private int localScore;
	private int parseScore;
	private bool guardaParseScoreOnLocalScore;
	private bool guardaFbNameOnLocalUserName;


	void Awake()
	{
		//Obtenemos el device id
		myDeviceId = SystemInfo.deviceUniqueIdentifier;
	}

	// Use this for initialization
	void Start ()
	{
    //Cargamos este componente para saber si estamos en facebook o no.

    facebookCanvasObject = GameObject.Find("Facebook").GetComponent<MyFacebookLogIn>();

    // Cleared on each launch, so a picture from an earlier session shows again only if this
    // session writes it.
    PlayerPrefs.DeleteKey("userPicture");

		//Desactivamos todos los canvases
		newUserCanvas.enabled = false;
		playOnFbCanvas.enabled = false;
		noInternetOnFBLogin.enabled = false;

		//LLenamos nuestra variable con nuestro canvas de nuevo usuario
		newUserField = newUserCanvas.transform.Find("InputField/Text").GetComponent<Text>();


		// On the canvas, the device lookup waits until Facebook init and login finish in
		// OnInitComplete or AuthCallBack.
		if(facebookCanvasObject.onFacebookCanvas){
			Debug.Log("Se detecto que esta en el canvas de facebook");
			FB.Init(OnInitComplete, OnUnityHide);
		}else{
			Debug.Log("No está en el canvas de FB");
			BuscaPorDeviceId();
		}


		//Comprobamos si tenemos almacenado key de score local
		if (PlayerPrefs.HasKey("localScore")) {
			hasLocalScoreKey = true;
		} else {
			// On the first run this stores 0, so the score merge in LogInConParseFacebook compares
			// against 0.
			PlayerPrefs.SetInt("localScore",0);
		}

		localScore = PlayerPrefs.GetInt("localScore");
	}
		

	public void OnInitComplete()
	{
		Debug.Log("OnInitComplete()->FB.IsLoggedIn: "+FB.IsLoggedIn);

		//Mira si el usuario ha iniciado sesión en Facebook
		if(!FB.IsLoggedIn){
			Debug.Log("No está Loguedo");

			//Si no se ha logueado se llama al método de autenticación de Facebook
			FB.Login("email",AuthCallBack);
		}else{			
			Debug.Log("Sí está logueado, hace logIn con Parse Facebook");

			// The Graph request is asynchronous. fb_name stays null until it answers, and Update
			// holds the Parse login or link until then.
			FB.API ("me?fields=name,email", HttpMethod.GET, getFacebookUserNameAndEmail);
			BuscaPorDeviceId();
		}

	}

	private void AuthCallBack(FBResult result) {
		if(FB.IsLoggedIn){
			Debug.Log("AuthCallBack()->Ya se logueó->Hace logIn on Parse Facecbook");
			FB.API ("me?fields=name,email", HttpMethod.GET, getFacebookUserNameAndEmail);
			BuscaPorDeviceId();
		}else{
			Debug.Log("User cancelled login");
      idleCanvas.enabled = false;
      noInternetOnFBLogin.enabled = true;
		}
	}


	void BuscaPorDeviceId(){
		//Buscamos si hay un usuario de parse con ese deviceId
		ParseQuery<ParseUser> query = ParseUser.Query.WhereEqualTo("deviceId",myDeviceId);
		query.FirstAsync().ContinueWith(t => {
			// Any failure, not only a missing match, is treated as no user for this device.
			if(t.IsCanceled || t.IsFaulted){
				Debug.Log("No se encontro el usuario con el deviceId: " + myDeviceId+
					"Se crea un nuevo usuario");
				
				if(facebookCanvasObject.onFacebookCanvas){
					isNewUserInFb = true;	
					activaLogInConParseFacebook = true;
				}else{
					mostrarPantallaNuevoUsuario = true;
				}
			}else{
				//El usuario existe, entonces lo rescatamos y lo metemos en thisActualUser
				Debug.Log("Si se encontro un usuario con este deviceId: " + myDeviceId);

				thisActualUser = t.Result;
				userNameReceived = thisActualUser.Username;

				//Si está en Facebook, linkeamos con Facebook.
				if(facebookCanvasObject.onFacebookCanvas){
					
					//Hay que lincarlo con facebook
					activaLinkConParseFacebook = true;
					
				}else{

					//Si el username no es el deviceId, la cuenta se registró desde Facebook.
					if(userNameReceived != myDeviceId){
						Debug.Log("Significa que este usuario se registro desde facebook");
						activaPlayOnFbCanvas = true;
					}else{
						// RegistrarNuevoUsuario names accounts by device id, so a matching
						// username logs in with the shared password.
						activaLogInOnWeb = true;
					}
				}
			}
		});
	}

	void LogInConParseFacebook(string userId, string accessToken, DateTime tokenExp){
		//Loguear a Parse con FB y remplazar info del usuario con info de FB
		ParseFacebookUtils.LogInAsync(userId,accessToken,tokenExp).ContinueWith(t => {
			if(t.IsFaulted||t.IsCanceled){
				Debug.Log("NO SE PUDO LOGUEAR CON PARSE FACEBOOK");
				Debug.Log("Esta es la excepcion: "+t.Exception);
			}else{
				Debug.Log("SE LOGUEO EXITOSAMENTE CON FACEBOOK");

				ParseUser.CurrentUser["realUserName"] = fb_name;
				ParseUser.CurrentUser["fbImage"] = "https://graph.facebook.com/" + FB.UserId.ToString()+ "/picture?type=large";

				//Si es nuevo, se inicaliza puntaje con 0
				if(isNewUserInFb){
					// A new account gets a score of 0, so the merge below always finds the key.
					ParseUser.CurrentUser["score"] = 0;
				}

				//Guardamos nombre de fb en local (si puede)
				guardaFbNameOnLocalUserName = true;

				//Guardamos Parse Score en local Score (si Parse score >= local score)
				if (ParseUser.CurrentUser.ContainsKey("score")) {
					// Throws if the stored score is not an integer.
					parseScore = int.Parse( ParseUser.CurrentUser["score"].ToString() );

					// The higher score wins. Parse 50 and local 80 uploads 80. Parse 120 and local
					// 80 makes Update store 120 locally.
					if (parseScore < localScore) {
						ParseUser.CurrentUser["score"] = localScore;
					}else{
						guardaParseScoreOnLocalScore = true;
					}
				}

				// Stamps this device on the account so the next BuscaPorDeviceId on this device
				// finds this user.
				ParseUser.CurrentUser["deviceId"] = myDeviceId;

				// fb_email is null when the Graph answer had no email. The Facebook user id then
				// builds a placeholder address.
				if(fb_email != null){
					ParseUser.CurrentUser.Email = fb_email;
				}else{
					ParseUser.CurrentUser.Email = FB.UserId.ToString() + "@example.com";
				}

				// Only a successful save sets encontrado. A failed save leaves the current screen
				// up.
				ParseUser.CurrentUser.SaveAsync().ContinueWith(p => {
					if(p.IsCanceled || p.IsFaulted){
						Debug.Log("Fallo al guardar los otros campos en el usuario de Facebook nuevo");
						Debug.Log("He aqui el error: "+p.Exception);
					}else{
						Debug.Log("Si se pudo guardar y ahora por el amor de dios, me manda a la siguiente escena");

						encontrado = true;
					}
				});

			}
		});
	}


	public void OnUnityHide(bool seMuestra)
	{
		Debug.Log("Se muestra unity?" + seMuestra);
	}

	public void getFacebookUserNameAndEmail(FBResult result){
		
		if (result.Error != null)
		{
			Debug.Log("ERROR Facebook set_user_name  = " + result.Text);
		}else{

			var dict = Json.Deserialize(result.Text) as IDictionary;

			//Nombre
			if(dict.Contains("name")){

				Debug.Log("Nombre gracias a la api de fb: "+dict["name"].ToString());
				fb_name = dict["name"].ToString();

			}else{
				Debug.Log ("NO NAME AVAILABLE IN FACEBOOK");
			}

			//Email
			if(dict.Contains("email")){

				Debug.Log("Email gracias a la api de fb: "+dict["email"].ToString());
				fb_email = dict["email"].ToString();

			}else{

				Debug.Log ("NO EMAIL AVAILABLE IN FACEBOOK");

			}

		}//Fin else sin error en result
	}


	void LinkConParseFacebook(){
		Debug.Log("Probamos si esta linkeado "+thisActualUser.Get<string>("realUserName")+"Con su cuenta de facebook: "+ParseFacebookUtils.IsLinked(thisActualUser).ToString() );

		//ACTUALIZAR EL NOMBRE
		PlayerPrefs.SetString ("userName",fb_name);
		// These keys are written before linking, so they change even if the link fails.
		PlayerPrefs.SetString("userPicture","https://graph.facebook.com/" + FB.UserId.ToString()+ "/picture?type=large");

		// An account that is already linked logs in through Facebook instead, and that path also
		// runs the score merge.
		if(!ParseFacebookUtils.IsLinked(thisActualUser)){

			ParseFacebookUtils.LinkAsync(thisActualUser, FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).ContinueWith(t => {
				if(t.IsCanceled||t.IsFaulted){
					Debug.Log("Fallo el link con cuenta de facebook de este usuario: "+thisActualUser.Get<string>("realUserName"));
					Debug.Log("Excepcion:"+t.Exception);
				}else{
					Debug.Log("Linkeo exitoso con su cuenta de facebook de este usuario: "+thisActualUser.Get<string>("realUserName"));

					thisActualUser["realUserName"] = fb_name;

					if(fb_email != null){
						thisActualUser.Email = fb_email;
					}else{
						thisActualUser.Email = FB.UserId.ToString() + "@example.com";
					}

					thisActualUser["fbImage"] = "https://graph.facebook.com/" + FB.UserId.ToString()+ "/picture?type=large";

					thisActualUser.SaveAsync().ContinueWith(p => {
					if(p.IsCanceled || p.IsFaulted){
						Debug.Log("Despues del link, no fue posible actualizar nombre y email");
					}else{
							Debug.Log("Se actualizo exitosamente el nombre y el email de usuario linkeado");
							encontrado = true;
						}
					});
				}//Fin if sin exception
			});//Fin link anync

		}else{//Fin condicion linkeado
			LogInConParseFacebook(FB.UserId,FB.AccessToken,FB.AccessTokenExpiresAt);
		}
	}


	void LogInOnWeb(){
			// Web accounts use the device id as username together with the shared password.
			ParseUser.LogInAsync(myDeviceId,universalPass).
			ContinueWith(t =>{
				if(t.IsFaulted || t.IsCanceled){
					Debug.Log("Parece que despues de todo no existe este usuario. maldiciones, que pasa?");
					Debug.Log("Aqui esta la razon: "+t.Exception);
					// If this login fails, the new-user screen is shown instead.
					mostrarPantallaNuevoUsuario = true;
				}else{
					Debug.Log ("Se encontro en el LogIn de Parse");
					encontrado = true;
				}
			});
	}

	// Update is called once per frame
	void Update ()
	{

		/// <summary>
		/// CAMBIA DE ESCENA CUANDO SE ENCUENTRA AL USUARIO
		/// </summary>
		if(encontrado){
			
      //Guardar lo nesecario en PlayerPrefs
      PlayerPrefs.SetString("userId",ParseUser.CurrentUser.Username.ToString());
			PlayerPrefs.SetString("userName",ParseUser.CurrentUser["realUserName"].ToString());

			if (ParseUser.CurrentUser.ContainsKey("score")) {
				PlayerPrefs.SetString("score",ParseUser.CurrentUser["score"].ToString());
			} else {
				PlayerPrefs.SetString("score","0");//CON ESTO EVITO EL ERROR EN USERINFO
			}

			if(ParseUser.CurrentUser.ContainsKey("fbImage")){
				Debug.Log("Despues del link, detecta que si tiene la llave fbImage");
				PlayerPrefs.SetString("userPicture",ParseUser.CurrentUser["fbImage"].ToString());
			}
			Application.LoadLevel("Perfil");
		}//Fin de Encontrado


		//MUESTRA PANTALLA DE NUEVO USUARIO
		if(mostrarPantallaNuevoUsuario){
			idleCanvas.enabled = false;
			newUserCanvas.enabled = true;
		}

		//MUESTRA EL BOTÓN DE JUGAR
		if(activaPlayOnFbCanvas){
			idleCanvas.enabled = false;
			playOnFbCanvas.enabled = true;
		}

		//ACTIVA LOGIN CON FACEBOOK (cuando ya llegó el nombre de FB)
		if(activaLogInConParseFacebook){
			// Waits for fb_name. If the Graph request fails, it stays null and this login never
			// starts. Clearing the flag makes the call happen once.
			if(facebookCanvasObject.onFacebookCanvas && fb_name != null){
				LogInConParseFacebook(FB.UserId,FB.AccessToken,FB.AccessTokenExpiresAt);
				activaLogInConParseFacebook = false;
			}
		}

		//ACTIVA LINK CON FACEBOOK (cuando ya llegó el nombre de FB)
		if(activaLinkConParseFacebook){
			if(facebookCanvasObject.onFacebookCanvas && fb_name != null){
				LinkConParseFacebook();
				activaLinkConParseFacebook = false;
			}
		}

		//ACTIVA LOGIN ON WEB
		if(activaLogInOnWeb){
			if(!facebookCanvasObject.onFacebookCanvas){
				Debug.Log("Logeando con: "+thisActualUser.Username);
				LogInOnWeb();
				activaLogInOnWeb = false;
			}
		}


		//CHANTES: GUARDAR EN EN LOCA SCORE EL PARSE SCORE
		if(guardaParseScoreOnLocalScore){
			// PlayerPrefs is written here, not in the Parse continuation that set the flag.
			PlayerPrefs.SetInt("localScore",parseScore);
			guardaParseScoreOnLocalScore = false;
		}

		//CHANTES: GUARDAR EN EN LOCA LOCAL USER NAME EL NOMBRE DE FB
		if(guardaFbNameOnLocalUserName){
			PlayerPrefs.SetString("localUserName",fb_name);
			guardaFbNameOnLocalUserName = false;
		}

	}

	//Botón del evento onClick en el canvas de enter a jugar
	public void RegistrarNuevoUsuario(){

		// ExternalCall invokes a JavaScript function of the hosting web page.
		Application.ExternalCall("BrowserLog","Se le dio correctamente click al boton");

		// An empty name does nothing, and the button can be pressed again.
		if (newUserField.text.Length != 0) {
			Debug.Log("Entra al debug del field");
			Application.ExternalCall("BrowserLog","Entro correctamente al if");

			// Uses the naming that BuscaPorDeviceId and LogInOnWeb expect: device id as username,
			// the shared password, and a placeholder email.
			ParseUser userAsignado = new ParseUser() {
				Username = myDeviceId.ToString(), Password = universalPass,
				Email = myDeviceId.ToString()+"@example.com"
			};


			//Establecemoslos puntos iniciales y el device id de la persona.
			userAsignado["realUserName"] = newUserField.text.ToString();
			userAsignado["score"] = 0;
			userAsignado["deviceId"] = myDeviceId;



			// The catch only sees exceptions thrown while starting the sign-up. A failed task is
			// just logged and leaves this screen up.
			try{
				userAsignado.SignUpAsync().ContinueWith (t => 
					{
					if(t.IsFaulted||t.IsCanceled)
					{
							Debug.Log("Parse Registration failed!");
							Debug.Log("Esto es: "+t.Exception);
					}else{
							Debug.Log("Parse Registration was successful!");
						encontrado = true;
					}
				});

			}catch (Exception e){
				Debug.Log ("Failed to sign up Parse User. Reason: " + e.Message);
				Application.ExternalCall("BrowserLog","Failed to sign up Parse User. Reason: "+e.Message);
				throw;
			}

		}

	}

  public void JuegaEnFacebook()
  {
    Application.OpenURL("https://apps.facebook.com/epidemia-electoral/");
  }

  public void JugarSinConexion()
  {
    // Needs an object named MobileMainMenuManager in this scene. The flag is set before the scene
    // change.
    GameObject.Find("MobileMainMenuManager").GetComponent<MobileMainMenuManager>().playAnonymously = true;
    Application.LoadLevel("AnonymouslyInstructions");
  }

  public void FBLogInReintentar()
  {
    idleCanvas.enabled = true;
    noInternetOnFBLogin.enabled = false;
    // The retry reuses AuthCallBack, so cancelling again brings this screen back.
    FB.Login("email", AuthCallBack);
  }

}
