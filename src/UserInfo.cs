using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Parse;
using Facebook;
using Facebook.MiniJSON;

/// <summary>
/// Screen controller for the profile, instructions and scores canvases; it also preloads the game
/// scene and drives the fade of the status message.
/// </summary>
public class UserInfo : MonoBehaviour {
	
	public Text userNameText; //texto del id del usuario
	public Text scoreText; // texto del score del usuario
	
	public Canvas idCanvas; // canvas donde está el id del usuario
	public Canvas instructionsCanvas; // canvas donde están las instrucciones
	public Canvas scoresCanvas; //canvas donde están los scores
	
	public Button aJugar; // botón que manda a a jugar
	
	public List<GameObject> rows; //lista de columnas del score
	
	//este objeto maneja la foto del usuario
	public Image userPicture;
	
	private Sprite fb_sprite; // un sprite donde se almacena la foto del usuario
	private IEnumerable<ParseUser> topUsers; // usuarios que quedaron en el top de parse
	private bool valoresObtenidos; // conditión que determina si ya se obtuvieron los valores de parse
	
	public static Texture2D fb_image_text; // una textura de la foto de facebook

	private string profilePicture; // URL de la foto del usuario
	private string permisoABuscar;//aquí se almacenaron los tipos de permisos que hay que pedirle a facebook
	private MyFacebookLogIn fbCanvas; //objeto GameObject que tiene dentro el script de facebook login
	
	public GameObject buttonShare;
	
	//objeto que se usa para realizar el FadeOut
	public Text generalPurposeText;
	private AsyncOperation gameScene; // guarda una ejecución en background de la escena del juego
	
	private bool activaFadeOut; // condición que vale true cuando se quiere activar el FadeOut
	private float FadeOutDuracion = 5f; // duración en segundos que dura el FadeOut
	private float startFadeOutTime; // tiempo en que inicia el FadeOut
	private Color startAlfa; // inicio del color de la letra
	private Color endAlfa; // final del color de la letra
	private float tmpAlfa; // aquí se almacena el valor cambiable del color durante el FadeOut
	
	public GameObject botonScores;

	void Start () {
		fbCanvas = GameObject.Find("Facebook").GetComponent<MyFacebookLogIn>();
		instructionsCanvas.enabled = false; //desactiva el canvas de instrucciones
		scoresCanvas.enabled = false; // desactiva el canvas de los scores
		
		if (PlayerPrefs.HasKey("userName")) { // si ya login, obtiene los datos guardados
			userNameText.text = PlayerPrefs.GetString ("userName");
			scoreText.text = PlayerPrefs.GetString ("score") + " votos";
		}
		
		fb_image_text = null;
		
		if (PlayerPrefs.HasKey("userPicture")) { //si ya hubo login, obtiene la foto
			profilePicture = PlayerPrefs.GetString ("userPicture");
			StartCoroutine (PutFbImage ());
		}
		
		// The game scene loads in the background from the start, and activation is held back so
		// that IniciaJuego can switch to it without waiting.
		gameScene = Application.LoadLevelAsync("EnemyTest");
		gameScene.allowSceneActivation = false; // no realiza la operación hasta que se active la condición

		// The query finishes on a worker thread, so this callback only stores the result and sets
		// a flag. Update reads that flag on the main thread to show the scores button, since UI
		// objects must not be touched from here.
		ParseUser.Query.OrderByDescending("score").Limit(20).FindAsync().ContinueWith(t => {
			// If the query faults, t.Result throws here, so valoresObtenidos stays false and the
			// scores button never appears.
			topUsers = t.Result;
			valoresObtenidos = true;
			Debug.Log("Valores obtenidos " + valoresObtenidos);
		});
		
		if (!fbCanvas.onFacebookCanvas) {buttonShare.SetActive(false);}
		
		startAlfa = new Color(0.17f, 0.36f, 0.49f, 1f); // color inicial de la letra
		endAlfa = new Color(1f, 1f, 1f, 1f); // color del objeto al terminar la animación
		// The text starts at endAlfa so that Update does no fading until a callback resets the
		// color to startAlfa.
		generalPurposeText.color = endAlfa;
	}
	
	IEnumerator PutFbImage() {
		WWW image = new WWW(PlayerPrefs.GetString("userPicture"));
		yield return image; // espera a que sea cargada la imagen
		if (image.error != null) yield break; // sin imagen se queda la foto por defecto
		// The texture size passed here is replaced by LoadImageIntoTexture with the size of the
		// downloaded image.
		fb_image_text = new Texture2D(512, 512, TextureFormat.RGB24, false); // convierte la imagen del usuario de facebook en una textura
		image.LoadImageIntoTexture(fb_image_text); // mete la imagen en una textura
		// The sprite uses only the lower-left 190x190 pixels, so the image must be at least that
		// large or Sprite.Create fails.
		fb_sprite = Sprite.Create(fb_image_text, new Rect(0,0,190,190), new Vector2(0.5f, 0.5f), 10f); // IMPORTANTE mete la imagen en un sprite
		userPicture.sprite = fb_sprite; // pone como imagen del objeto UI userPicture a la textura que tiene el sprite
	}	
	
	void Update () {
		botonScores.SetActive(valoresObtenidos);
		
		// The start time is taken here, one frame after the request, so the fade always begins
		// from the frame where Update first sees the flag.
		if (activaFadeOut == true) { // si la condición es activada el tiempo tiene que cambiar acorde a la variable startFadeOutTime
			startFadeOutTime = Time.time;
			activaFadeOut = false;
			Debug.Log("Se activa el Fade Out");
		}
	
		if (generalPurposeText.color != endAlfa) {
			// The ratio reaches 1 after 5 seconds, for example 2.5 seconds in gives 0.5, halfway
			// between the two colors. Once the color equals endAlfa the branch stops running.
			generalPurposeText.color = Color.Lerp (startAlfa, endAlfa, (Time.time - startFadeOutTime) / FadeOutDuracion); // pasa de 0 a 1 sirve para cambiar el color del objeto dependiendo del tiempo
			Debug.Log("Esta haciendo el fadeout");
		}
	}
	
	public void SwitchCanvas () { // de un canvas al siguiente
		idCanvas.enabled = false; //desactiva el canvas de login con fb
		instructionsCanvas.enabled = true; // activa el canvas de las instrucciones
	}
	
	public void backToId () { // regresa del canvas de scores a la pantalla de login
		scoresCanvas.enabled = false;
	}
	
	public void IniciaJuego () { // Inicia el juego
		gameScene.allowSceneActivation = true; // se permite la activación de la escena , osea inicia el juego
	}
	
	/// <summary>
	/// Fills one row per user returned, in descending score order, with the position shown as r+1.
	/// It needs at least as many rows as topUsers holds, up to 20.
	/// </summary>
	public void muestraScores () {
		scoresCanvas.enabled = true; // sumuestran los scores
		int r=0;
		foreach (ParseUser user in topUsers) { // busca en la tabla de parse los scores
			// Rows that were highlighted are never reset, so opening this screen again keeps the
			// bold and colored style on them.
			if (user.Username == ParseUser.CurrentUser.Username) { // si encuentra al usuario que hace login en la lista para cambiarles el color a los datos del usuario en cuestión
				rows[r].transform.Find("index").GetComponent<Text>().fontStyle = FontStyle.Bold;
				rows[r].transform.Find("name").GetComponent<Text>().fontStyle = FontStyle.Bold;
				rows[r].transform.Find("score").GetComponent<Text>().fontStyle = FontStyle.Bold;
				rows[r].transform.Find("index").GetComponent<Text>().color = new Color(0.023f, 0.176f, 0.439f);
				rows[r].transform.Find("name").GetComponent<Text>().color = new Color(0.023f, 0.176f, 0.439f);
				rows[r].transform.Find("score").GetComponent<Text>().color = new Color(0.023f, 0.176f, 0.439f);
				rows[r].transform.Find("index").GetComponent<Text>().fontSize = 16;
				rows[r].transform.Find("name").GetComponent<Text>().fontSize = 16;
				rows[r].transform.Find("score").GetComponent<Text>().fontSize = 16;
			}
			rows[r].transform.Find("index").GetComponent<Text>().text = (r+1).ToString(); // se pone la información obtenida en cada objeto de la tabla
			rows[r].transform.Find("name").GetComponent<Text>().text = user["realUserName"].ToString();
			rows[r].transform.Find("score").GetComponent<Text>().text = user["score"].ToString();
			r++;
		}
	}
	
	public void InvitaAmigos () {
		if (fbCanvas.onFacebookCanvas) {FB.AppRequest("Defiende la democracia en Epidemia Electoral", null, null, null, null, ParseUser.CurrentUser["score"].ToString(), "Juega Epidemia Electoral", appRequestCallback); } //si esta en facebook canvas muestra el recuadro de invitar amigos
	}
	
	/// <summary>
	/// The invite dialog answer is JSON; a "cancelled" key (or an answer that is not JSON) or a
	/// "request" key each shows its own message and restarts the fade.
	/// </summary>
	private void appRequestCallback(FBResult result) { // cuando se cierra el recuadro de invitar amigos se toman los resultados para ver si es necesario realizar el FadeOut
			if (result != null) {
				Dictionary<string, object> responseObject =
					Json.Deserialize(result.Text) as Dictionary<string, object>;
				
				object obj= 0;
				if (responseObject == null || responseObject.TryGetValue ("cancelled", out obj))
			{	
					Debug.Log ("Cancelado");
					generalPurposeText.text = "No se enviaron las invitaciones.";
					// Setting startAlfa makes the color differ from endAlfa, and that difference
					// is what lets Update run the fade.
					generalPurposeText.color = startAlfa;
					activaFadeOut = true; // se activa el FadeOut
				}
				else if (responseObject.TryGetValue ("request", out obj))
				{
					Debug.Log (result.Text);
					generalPurposeText.text = "Invitaciones enviadas exitosamente.";
					generalPurposeText.color = startAlfa; // pone inicialmente el color de inicio del FadeOut
					activaFadeOut = true; // se activa el FadeOut
				}	
			}
	}
	
	public void CloseApplication () { //cierra la aplicación
		Application.Quit();
	}
}
