/*
 * Keeps this device's player row in a remote "usuarios" table in step with the game. Every query
 * goes through one DBConnection whose queryResult is split into rows on '|' and into columns on
 * '^', in the column order set in Start: id, nombre, puntuacion, deviceId, facebookId. The
 * registration coroutines insert a row and then re-read the table to pick up its id. checarScore
 * pushes only higher scores, and DownloadScores places the player among the other rows and writes
 * them into ScoreContainers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class LogInManager : MonoBehaviour {

	/// <summary>
	/// Shared by every coroutine here; each one reads db.errorDeConexion and db.queryResult right
	/// after its yield, before another query overwrites them.
	/// </summary>
	DBConnection db;

	int userId;
	public bool hayRegistro;
	public bool errorDeConexion;

	string deviceId = string.Empty;
	string facebookId = string.Empty;

	public int score;

	public Texture2D fotoPerfil;
	public Text nombreFbPerfil;
	public Image fotoFbPerfil;
	public Text scoreFbPerfil;

	string scoresGeneralTop = string.Empty;
	string scoresGeneralBot = string.Empty;
	string scoresGeneral = string.Empty;

	public GameObject[] ScoreContainers;

	public string nombre = string.Empty;

	void Start () {
		db = new DBConnection("http://scores.example/juego");
		db.SetParameters("localhost", "DB_USER", "DB_PASSWORD", "DB_NAME");
		// The parsing code reads indices 0 to 4 of each row in this column order.
		db.SetTable("usuarios", new string [] {"id", "nombre", "puntuacion","deviceId","facebookId"});
		
		deviceId = SystemInfo.deviceUniqueIdentifier;
		Debug.Log("DEVICE ID= "+deviceId);
		StartCoroutine(checarRegistro());
		DontDestroyOnLoad(this);
	}

	void Update () {
	}

	/// <summary>
	/// Scans all rows for one with this device id and "sinFace" in the social-id column, then loads
	/// its fields and labels and switches to canvas 2. Each match overwrites the previous one, so
	/// the last matching row wins. Example: row "7^Ana^120^abc^sinFace" with deviceId "abc" gives
	/// userId 7, nombre "Ana" and the label "120 votos".
	/// </summary>
	public IEnumerator checarRegistro ()
	{
		Debug.Log("Checando Registro");
		yield return StartCoroutine(db.SelectAll());
		errorDeConexion = db.errorDeConexion;

		if(!errorDeConexion){
			Debug.Log("Resultado del query "+db.queryResult);
			string[] datos = db.queryResult.Split('|');

			if(datos!=null){
				foreach(string fila in datos){
					
					if(fila!=null && fila != string.Empty){
						Debug.Log("Comparando "+deviceId+" con "+ fila.Split('^')[3]);
						if(deviceId == fila.Split('^')[3] && fila.Split('^')[4] == "sinFace")
						{
							hayRegistro=true;
							userId = int.Parse(fila.Split('^')[0]);
							nombre = fila.Split('^')[1];
							score = int.Parse(fila.Split('^')[2]);
							facebookId = fila.Split('^')[4];
							nombreFbPerfil.text = nombre;
							scoreFbPerfil.text = score.ToString() + " votos";
							GameObject.Find("MainMenuManager").GetComponent<MainMenuManager>().swapScene(2); //Activa canvas de Score
						}
					}
				}
			}
		}else{
			Debug.Log("Error de conexion para cehcar registro: ");
		}
	}

	/// <summary>
	/// Matches on the social-id column alone and sets only userId and score; when no row matches,
	/// hayRegistro keeps whatever value it had.
	/// </summary>
	public IEnumerator checarRegistroFB (string FBid)
	{
		yield return StartCoroutine(db.SelectAll());
		errorDeConexion = db.errorDeConexion;

		if(!errorDeConexion){
			string[] datos = db.queryResult.Split('|');

			if(datos!=null){
				foreach(string fila in datos){
					
					if(fila!=null && fila != string.Empty){
						if(FBid == fila.Split('^')[4])
						{
							hayRegistro=true;
							userId = int.Parse(fila.Split('^')[0]);
							score = int.Parse(fila.Split('^')[2]);
						}
					}
				}
			}
		}
	}

	public void startRegistrarUsuario(Text n)
	{
		StartCoroutine(registrarUsuario(n.text));
	}

	public IEnumerator registrarUsuario(string name)
	{
		nombre = name;
		score = 0;
		facebookId = "sinFace";
		nombreFbPerfil.text = nombre;
		scoreFbPerfil.text = "0 votos";
		yield return StartCoroutine(db.InsertQuery("#NOT",name,0,deviceId,"sinFace"));

		errorDeConexion = db.errorDeConexion;

		if(!errorDeConexion){
			Debug.Log("Registrado con exito");
			// Besides loading userId, this re-read switches to canvas 2 once it finds the new
			// "sinFace" row for this device.
			yield return StartCoroutine(checarRegistro()); //Rescata el id de la fila nueva
			hayRegistro = true;
		}else{
			Debug.Log("Error de conexion no se pudo registrar");
		}
	}

	public IEnumerator registrarUsuarioPorFacebook(string name, Texture2D fotoPerfil, string facebookId)
	{
		nombre = name;
		score = 0;
		this.fotoPerfil = fotoPerfil;
		this.facebookId = facebookId;
		
		yield return StartCoroutine(checarRegistroFB(facebookId));

		// The upload and the insert run only when no row carries this social id; the photo file is
		// named after the device id.
		if(!hayRegistro){
			//Upload foto a server
			yield return StartCoroutine(db.UploadImageCo(deviceId+".png",fotoPerfil,"http://scores.example/juego/upload.php"));
			errorDeConexion = db.errorDeConexion;
			
			yield return StartCoroutine(db.InsertQuery("#NOT",name,0,deviceId,facebookId));

			errorDeConexion = db.errorDeConexion;

			if(!errorDeConexion){
				yield return StartCoroutine(checarRegistroFB(facebookId)); //Rescata el id de la fila nueva
				hayRegistro = true;
				Debug.Log("Registrado con exito");
			}else{
				Debug.Log("Error de conexion no se pudo registrar");
			}
		}

		GameObject.Find("MainMenuManager").GetComponent<MainMenuManager>().swapScene(2); //Activa canvas de los scores
	}

	//Solo lo hace si encuentra un nuevo score mayor al que tiene el usuario
	public bool checarScore(int newScore)
	{
		// Example: score 50 and newScore 80 set score to 80, show "80 votos", start the upload and
		// return true; newScore 50 returns false. True comes back before the upload finishes.
		if(newScore > score)
		{
			score = newScore;
			scoreFbPerfil.text = score + " votos";
			StartCoroutine(uploadScore(score));
			return true;
		}

		return false;
	}

	/// <summary>
	/// The score parameter hides the field of the same name. The row is updated by device id, then
	/// also by social id for non-"sinFace" users; the closing check reads db.errorDeConexion after
	/// the last update.
	/// </summary>
	public IEnumerator uploadScore(int score)
	{
		//Carga el score al deviceID
		yield return StartCoroutine(db.UpdateQuery(new object[] {"#NOT",nombre,score,deviceId,facebookId},"deviceId",deviceId));
		//Carga el score al  facebookID en caso de que el usuario sea de fb
		if(facebookId != "sinFace")
			yield return StartCoroutine(db.UpdateQuery(new object[] {"#NOT",nombre,score,deviceId,facebookId},"facebookId",facebookId));

		if(!db.errorDeConexion){
			Debug.Log("Score eegistrado con exito");
		}else{
			Debug.Log("Error de conexion no se pudo registrar Score");
		}
	}

	public void startDownloadingScores()
	{
		StartCoroutine(DownloadScores());
	}

	/// <summary>
	/// Walks rows in the order received, numbering them from 1. Rows before the one whose id equals
	/// userId go to scoresGeneralTop, that row goes to scoresGeneral, and later rows go to
	/// scoresGeneralBot, each as place^name^score.
	/// </summary>
	public IEnumerator DownloadScores()
	{
		db.SetTable("usuarios", new string [] {"id", "nombre", "puntuacion","deviceId","facebookId"});
		yield return StartCoroutine(db.SelectAll());
		errorDeConexion = db.errorDeConexion;
		scoresGeneralTop = scoresGeneral = scoresGeneralBot = string.Empty;

		int lugar=1;
		bool found = false;

		if(!errorDeConexion){
			string[] datos = db.queryResult.Split('|');
			
			if(datos!=null){
				foreach(string fila in datos){
					if(fila!=null && fila != string.Empty){
						if (found==false){
							if(userId.ToString() != fila.Split('^')[0])
							{
								scoresGeneralTop += lugar.ToString() + "^" +fila.Split('^')[1] + "^" + fila.Split('^')[2] + "|" ;
							}else{
								scoresGeneral = lugar.ToString() +"^"+ fila.Split('^')[1] + "^" + fila.Split('^')[2];
								found = true;
							}
						}else{
							scoresGeneralBot += lugar.ToString() +"^"+ fila.Split('^')[1] + "^" + fila.Split('^')[2] + "|";
						}
					}
					lugar++;
				}
			}

			if(scoresGeneralTop!=null && scoresGeneralTop!=string.Empty)
				scoresGeneralTop = scoresGeneralTop.Substring(0,scoresGeneralTop.Length-1);
			string[] topScoresArray = scoresGeneralTop.Split('|');
			int lugaresRestantes;
			
			// lugaresRestantes is the smaller of 13 and the number of top entries. With 20 entries
			// it is 13, and containers 12 to 0 get entries 19 to 7, the rows just above the
			// player; with 5 entries, containers 4 to 0 get entries 4 to 0.
			if(topScoresArray.Length - 13 >= 0)
				lugaresRestantes = 13;
			else
				lugaresRestantes = 13 + (topScoresArray.Length - 13);
			
			int childIndex = lugaresRestantes - 1;
			
			for(int w = topScoresArray.Length-1;  w >= topScoresArray.Length-lugaresRestantes; w--)
			{
				if(topScoresArray.Length > w && topScoresArray[w] != null && topScoresArray[w] != string.Empty)
				{
					ScoreContainers[childIndex].transform.GetChild(0).gameObject.GetComponent<Text>().text = "#"+topScoresArray[w].Split('^')[0];
					ScoreContainers[childIndex].transform.GetChild(1).gameObject.GetComponent<Text>().text = topScoresArray[w].Split('^')[1];
					ScoreContainers[childIndex].transform.GetChild(2).gameObject.GetComponent<Text>().text = topScoresArray[w].Split('^')[2];
				}
				childIndex--;
			}
			
			// The container right after the top block is tinted half-transparent red and receives
			// the player's own row.
			ScoreContainers[lugaresRestantes].GetComponent<Image>().color = new Vector4(1,0,0,0.5f);
			
			// When the player's row was not found, scoresGeneral is empty, its split has one
			// element, and the container keeps its old text.
			if(scoresGeneral.Split('^').Length > 1){
				ScoreContainers[lugaresRestantes].transform.GetChild(0).gameObject.GetComponent<Text>().text = "#"+scoresGeneral.Split('^')[0];
				ScoreContainers[lugaresRestantes].transform.GetChild(1).gameObject.GetComponent<Text>().text = scoresGeneral.Split('^')[1];
				ScoreContainers[lugaresRestantes].transform.GetChild(2).gameObject.GetComponent<Text>().text = scoresGeneral.Split('^')[2];
			}

			if(scoresGeneralBot != null && scoresGeneralBot != string.Empty)
				scoresGeneralBot = scoresGeneralBot.Substring(0,scoresGeneralBot.Length-1);

			
			int scoreBotIndex = 0;
			
			// The remaining containers take the later rows in order; containers beyond the last
			// row keep their previous text.
			for(int w = lugaresRestantes +1;w<ScoreContainers.Length; w++)
			{
				if(scoresGeneralBot.Split('|').Length > scoreBotIndex && scoresGeneralBot != null && scoresGeneralBot != string.Empty)
				{
					Debug.Log("Ciclo de llenado "+ scoresGeneralBot.Split('|')[scoreBotIndex] + "panelIndex="+w);
					ScoreContainers[w].transform.GetChild(0).gameObject.GetComponent<Text>().text = "#" +scoresGeneralBot.Split('|')[scoreBotIndex].Split('^')[0];
					ScoreContainers[w].transform.GetChild(1).gameObject.GetComponent<Text>().text = scoresGeneralBot.Split('|')[scoreBotIndex].Split('^')[1];
					ScoreContainers[w].transform.GetChild(2).gameObject.GetComponent<Text>().text = scoresGeneralBot.Split('|')[scoreBotIndex].Split('^')[2];
				}
				scoreBotIndex++;
			}
		}

		Debug.Log("top "+scoresGeneralTop);
		Debug.Log("yo "+scoresGeneral);
		Debug.Log("bot "+scoresGeneralBot);
	}
}
