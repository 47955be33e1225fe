/*
 * Shows one of five UI canvases at a time and starts loading scene 1 in the background, holding
 * back its activation until StartNow releases it. Start picks the profile canvas or the name-entry
 * canvas from onFacebookCanvas, and in that mode it hides the "Jugar" button.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour {
	/// <summary>
	/// Set by StartGame or swapScene(4); StartNow uses it, so it must be called after one of them.
	/// </summary>
	AsyncOperation async;

	public GameObject MainMenuCanvas, LoadingScreenCanvas, TeclearNombreCanvas, ScoresCanvas, perfilCAnvas;

	public bool onFacebookCanvas;

	GameObject iniciarAnonimo, iniciarFB;

	// Use this for initialization
	void Start () {
		if(onFacebookCanvas)
		{
			swapScene(2);
		}else
			swapScene(1);


		iniciarAnonimo = MainMenuCanvas.transform.Find("Jugar").gameObject;
		iniciarFB = MainMenuCanvas.transform.Find("Registrar").gameObject;

		if(onFacebookCanvas)
		{
			iniciarAnonimo.SetActive(false);
			iniciarFB.SetActive(true);
		}else{
			iniciarAnonimo.SetActive(true);
			iniciarFB.SetActive(true);
		}
	}
	
	public void StartGame(){
		async = Application.LoadLevelAsync(1);
		// Keeps the loaded scene from switching in until StartNow sets this back to true.
		async.allowSceneActivation=false;
		MainMenuCanvas.GetComponent<Canvas>().enabled=false;
		LoadingScreenCanvas.GetComponent<Canvas>().enabled=true;
		TeclearNombreCanvas.GetComponent<Canvas>().enabled=false;
	}	
	
	public void StartNow(){
		LoadingScreenCanvas.GetComponent<Canvas>().enabled=false;
		async.allowSceneActivation=true;
	}

	public void swapScene(int index)
	{
		// Every case disables all canvases first, so only the chosen one stays on; indices outside
		// 0 to 4 change nothing.
		switch(index)
		{
			case 0://MainMenuCanvas
				desactivarTodo();
				MainMenuCanvas.GetComponent<Canvas>().enabled=true;
				break;
			case 1://TeclearNombreCanvas
				desactivarTodo();
				TeclearNombreCanvas.GetComponent<Canvas>().enabled=true;
				break;
			case 2://perfilCAnvas
				desactivarTodo();
				perfilCAnvas.GetComponent<Canvas>().enabled=true;
				break;
			case 3://ScoresCanvas
				desactivarTodo();
				ScoresCanvas.GetComponent<Canvas>().enabled=true;
				break;
			case 4://LoadingScreenCanvas y juega
				desactivarTodo();

				async = Application.LoadLevelAsync(1);
				async.allowSceneActivation=false;
				LoadingScreenCanvas.GetComponent<Canvas>().enabled=true;
				break;


		}
	}

	void desactivarTodo()
	{
		MainMenuCanvas.GetComponent<Canvas>().enabled=false;
		ScoresCanvas.GetComponent<Canvas>().enabled=false;
		LoadingScreenCanvas.GetComponent<Canvas>().enabled=false;
		TeclearNombreCanvas.GetComponent<Canvas>().enabled=false;
		perfilCAnvas.GetComponent<Canvas>().enabled=false;
	}

	public bool OnFacebookCanvasStatus()
	{
		return onFacebookCanvas;
	}
}
