using UnityEngine;
using UnityEngine.UI;
using Parse;
using System.Collections.Generic;


/// <summary>
/// Shows the best score and saves a new record locally and, on the Facebook canvas, to the current
/// Parse user. Also handles feed sharing.
/// </summary>
public class OnGameParseManager : MonoBehaviour {

	string user_id;

	public bool guardaNuevoScore, logedIn;
	public Button salirButton, reanudarButton;
	public Text leyendText, onShareText, userNameText, scoreText;

	bool activaBotonesNormales, falloGuardarScore;

	int oldScore;
	string userName;

	GeneralAudioManager gAM;
	public GameObject newRecordImage;

	ParseUser userResult;

	bool publish_permissions;

	public GameObject shareButton;

	MyFacebookLogIn fbCanvas;
	MobileMainMenuManager mMMManager;

	//Fade out de texto de anuncio
	bool activaFadeOut;
	float startFadeOutTime, FadeOutDuracion=5f;
	Color startAlfa, endAlfa;
	float tmpAlfa;

	string deepLink = string.Empty;

	// Use this for initialization
	void Start () {

		// Needs the persistent "Facebook" and "MobileMainMenuManager" objects from the menu
		// scenes, plus "GeneralAudioManager".
		fbCanvas = GameObject.Find("Facebook").GetComponent<MyFacebookLogIn>();
		mMMManager = GameObject.Find("MobileMainMenuManager").GetComponent<MobileMainMenuManager>();


		newRecordImage.GetComponent<Image>().enabled=false;
		
		gAM = GameObject.Find("GeneralAudioManager").GetComponent<GeneralAudioManager>();

		salirButton.enabled=false;
		reanudarButton.enabled=false;
		activaBotonesNormales=false;

		leyendText.enabled=false;

		guardaNuevoScore=false;


		//Código para cambiar el score cuando está en Facebook
		if(fbCanvas.onFacebookCanvas && ParseUser.CurrentUser !=null)
		{
			if(ParseUser.CurrentUser.ContainsKey("score"))
			{
				// Parse returns score as an object, so it is read through ToString and parsed.
				oldScore = int.Parse(ParseUser.CurrentUser["score"].ToString());
			}else{
				oldScore = 0;
			}
			
			userName = ParseUser.CurrentUser["realUserName"].ToString(); //"realUserName" is how Parse has my Unity "userName" info
			
			scoreText.text = "Record: " + oldScore.ToString() + " votos";
			userNameText.text = userName; //El nombre de usuario	
		}


		//Código para cambiar los datos cuando está jugando en Anónimo
		if(mMMManager.playAnonymously)
		{
			Debug.Log("Detecto que esta jugando anonimamente");
			// In anonymous play, the local PlayerPrefs record replaces any value read from Parse
			// above.
			if(PlayerPrefs.HasKey("localScore")){
				
				Debug.Log("Si encontro el key localScore");
				oldScore = PlayerPrefs.GetInt("localScore");

			}else{

				Debug.Log("No encontro localScore y por eso lo setea a cero");
				oldScore = 0;
			}
			
			scoreText.text = "Record: " + oldScore.ToString() + " votos";

			if(PlayerPrefs.HasKey("localUserName"))
				userNameText.text = PlayerPrefs.GetString("localUserName");

		}

		shareButton.SetActive(false);

		if(fbCanvas.onFacebookCanvas)
		{
			shareButton.SetActive(true);
			//Busca si el usuario ya le dio permiso de publicar
			FB.API("me?fields=permissions", Facebook.HttpMethod.GET, BuscaPermiso, null);
		}

		startAlfa = new Color(1f, 1f, 1f, 1f);
		// The text starts fully transparent. Update fades it only while its color differs from
		// endAlfa.
		endAlfa = new Color(1f, 1f, 1f, 0);

		onShareText.color = endAlfa;

	}
	
	// Update is called once per frame
	void Update () {
	
		if(activaBotonesNormales){
			leyendText.enabled=false;
			salirButton.enabled=true;
			reanudarButton.enabled=true;
		}

		// The flag is never cleared, so the buttons are re-enabled every frame after a failed
		// save.
		if(falloGuardarScore){
			leyendText.text = "Algo falló =/";
			salirButton.enabled=true;
			reanudarButton.enabled=true;
		}

		if(activaFadeOut)
		{
			// The start time is taken here in Update because the flag is set from Facebook
			// callbacks.
			startFadeOutTime = Time.time;
			
			activaFadeOut=false;
			Debug.Log("Se activa el Fade Out");
		}
		
		// Lerp clamps t at 1, so after FadeOutDuracion (5 s) the color equals endAlfa and the fade
		// stops.
		if(onShareText.color != endAlfa)
		{
			onShareText.color = Color.Lerp(startAlfa, endAlfa, (Time.time-startFadeOutTime)/FadeOutDuracion);
			Debug.Log("Esta haciendo el fadeout");
		}

	}



	public void GuardaNewScore(int newScore){


		leyendText.enabled = true;
		salirButton.enabled=false;
		reanudarButton.enabled=false;

		// Only a strictly higher score is a record. A tie takes the lost branch.
		if(oldScore < newScore){
			gAM.newRecord();

			newRecordImage.GetComponent<Image>().enabled=true;
			// "score" is a string holding this run's result or the old record. "localScore" is a
			// separate int key holding the best.
			PlayerPrefs.SetString("score", newScore.ToString());


			if(Application.internetReachability != NetworkReachability.NotReachable && fbCanvas.onFacebookCanvas)
			{
				// The continuation may run off the main thread, so it only sets flags that Update
				// turns into UI changes.
				ParseUser.CurrentUser["score"]=newScore;
				ParseUser.CurrentUser.SaveAsync().ContinueWith(t=>{
					if(t.IsCanceled || t.IsFaulted)
						falloGuardarScore=true;
					else
						activaBotonesNormales=true;
				});
				

			}
			else
				activaBotonesNormales=true;


			// The local record is written even when the Parse save fails or is skipped.
			PlayerPrefs.SetInt("localScore",newScore);
			PlayerPrefs.Save();


		}else{
			gAM.LostSound();
			salirButton.enabled=true;
			reanudarButton.enabled=true;
			leyendText.enabled=false;
			PlayerPrefs.SetString("score", oldScore.ToString());
		}
	}

	//Se llama en MenuPausa.cs, Drag el boton Sahre
	//Si ya tiene permisos, entonces todo perfecto Sino, pedir permisos
	public void ChecaPermisoPublish()
	{
		if(fbCanvas.onFacebookCanvas){
			Debug.Log("Se apreto el boton");
			// publish_permissions is filled asynchronously by BuscaPermiso. Pressing before that
			// reply arrives asks for permission again.
			if(publish_permissions)
			{
				Debug.Log("Entro aqui porque ya se habian aceptado los permisos");
				RealizaComparticion();
			}else{
				Debug.Log("Va a perdir permisos ahora mismo");
				FB.Login("publish_actions", AceptoPublicarCallback);
			}
		}
	}

	//Callback de aceptar publicar
	void AceptoPublicarCallback(FBResult result)
	{
		// On a login error nothing is shared and no message is shown to the player.
		if(result.Error != null){
			Debug.Log("Ocurrio un error despues de pedir permiso y aqui esta: "+result.Error);
		}else{
			RealizaComparticion();
		}
	}



	//Realiza la comparticion de la cuenta si ya tiene permisos de publicar
	void RealizaComparticion()
	{
		// The message reads the score from the current Parse user, which is only updated when a
		// new record is saved.
		FB.Feed(string.Empty,
		        "https://apps.facebook.com/epidemia-electoral",
		        "Superen mi record de " + ParseUser.CurrentUser["score"].ToString()+ " votos en Epidemia Electoral",
		        "Epidemia Electoral de Noticias Ejemplo desarrollado por Estudio Ejemplo",
		        "En Epidemia Electoral debes evitar que los enemigos de la democracia ejerzan votos malos",
		        "http://static.news.example/epidemia-electoral/principal.jpg",
		        string.Empty,
		        string.Empty,
		        string.Empty,
		        string.Empty,
		        null, 
		        DespuesDeCompartirCallback);
	}

	//Al terminar de comparitr entra al callback
	void DespuesDeCompartirCallback(FBResult result)
	{
		if(result.Error != null){
			Debug.Log("Ocurrio un error y aqui lo tienes: "+result.Error);
			onShareText.text = "No fue posible compartir tu publicacion";
			onShareText.color = startAlfa;
			activaFadeOut=true;
		}else{
			Debug.Log("Supuestamente se compartio todo bien =)");
			onShareText.text = "Se realizo tu publicacion exitosamente";
			onShareText.color = startAlfa;
			activaFadeOut=true;
		}
	}

	//Busca si el usuario tiene permisos de publicar y guarda la respuesta
	void BuscaPermiso(FBResult result)
	{
		Debug.Log("Se llamo al callback de buscaPermiso");
		//Checa si el query tuvo algún error
		if(result.Error != null){
			Debug.Log("No fue posible obtener los permisos");
			Debug.Log(result.Error);
		}else{
			Debug.Log("Aparentemente no hubo error y obtuvo los permisos");
			Debug.Log(result.Text);

			//Lee el json regresado
			var dictio = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
			object obj;

			List<object> permisos= new List<object>();

			//Obtiene los permisos y checa si el de "publish_actions" está dado y lo guarda en la var global
			if(dictio.TryGetValue("permissions", out obj)){
				Debug.Log("Si paso el TryGetValue");
				// Expects {"permissions":{"data":[{"permission":...,"status":...}]}}. Any other
				// shape throws on these casts.
				permisos=(List<object>)((Dictionary<string, object>) obj)["data"];

				if(permisos.Count>0){
					Debug.Log("Obtuvo mas de cero permisos");
					foreach(Dictionary<string, object> dat1 in permisos){
						Debug.Log("Permiso: "+dat1["permission"]);
						Debug.Log("status: "+dat1["status"]);


						// The flag is only ever set to true. A permission that is not granted
						// leaves the earlier value in place.
						if("publish_actions"== (string) dat1["permission"] && "granted"== (string) dat1["status"]){
							publish_permissions=true;
						}
					}
				}
			}
		}
	}
}
