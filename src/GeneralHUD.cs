/*
 * Drives the in-game pause and end screens. Start enables the joystick, button and top toggles and
 * hides the pause, confirmation and end canvases. While playerStatus is true, Update flips pause
 * on Escape and sets time scale, pause menu and mouse locker from the paused flag every frame.
 * After EndScreen it disables the locker and freezes time every frame. The confirmation methods
 * swap the pause buttons for exit or restart prompts, and exiting loads a menu scene chosen by the
 * anonymous-play flag.
 */
using UnityEngine;
using UnityEngine.UI ;

public class GeneralHUD : MonoBehaviour {
	
	
	//Touch Panel
	private Canvas pauseButtonsCanvas;


    //Campos necesarios para obtener los toggles
    GameObject musicToggleGameObject;
    GameObject audioToggleGameObject;
    GameObject pauseToggleGameObject;

    Toggle musicToggle;
    Toggle audioToggle;
	
	//El menu de Pausa Completo
	private Canvas pauseMenuCanvas;
	
	//Confirmacion Exit
	private Canvas exitConf;
	
	//confirmacion reinicio
	private Canvas restartConf;
	
	//Mouse locker
	private MouseLocker mLocker;
	
	private bool pausado = false;
	
	//EndGame Canvas
	private Canvas endGameCanvas;
	
	private bool gameover = false;
	
	
	[HideInInspector]
	public bool playerStatus = false;

    private MobileMainMenuManager mMMManager;

	// Use this for initialization
	void Start () {

        mMMManager = GameObject.Find("MobileMainMenuManager").GetComponent<MobileMainMenuManager>();
		
		//Activamos el joystick
		transform.Find("joystickbase/Joystick").gameObject.SetActive(true);
		transform.Find("Button").gameObject.SetActive(true);
		
		//Pause Menu
		pauseMenuCanvas = transform.Find("PauseMenu").GetComponent<Canvas>();
		
		pauseButtonsCanvas = transform.Find("PauseMenu/PauseButtonsCanvas").GetComponent<Canvas>();
		
		//EndGame
		endGameCanvas = transform.Find("EndGame").GetComponent<Canvas>();
		
		//Exit Confirm
		exitConf = transform.Find("PauseMenu/ExitConf").GetComponent<Canvas>();
		
		//Reinicio
		restartConf = transform.Find("PauseMenu/RestartConf").GetComponent<Canvas>();
		
		endGameCanvas.enabled = false;
		
		pauseButtonsCanvas.enabled = true ;
		exitConf.enabled = false;
		restartConf.enabled = false;
		
		mLocker = GameObject.Find("FPSCamera").GetComponent<MouseLocker>();
		
		
		pauseMenuCanvas.enabled = false;
		mLocker.enabled = true;
		
		playerStatus = true;
		gameover = false;


        //Obertura de los toggles generales
        musicToggleGameObject = transform.Find("TopScreenButtons/MusicToggle").gameObject;
        audioToggleGameObject = transform.Find("TopScreenButtons/AudioToggle").gameObject;
        pauseToggleGameObject = transform.Find("TopScreenButtons/PauseToggle").gameObject;

        musicToggle = musicToggleGameObject.GetComponent<Toggle>();
        audioToggle = audioToggleGameObject.GetComponent<Toggle>();

        musicToggleGameObject.SetActive(true);
        audioToggleGameObject.SetActive(true);

        pauseToggleGameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(playerStatus)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				SwitchPause();
			}
			
			//Cambio entre estatus de escape y no
			
			
			if(pausado)
			{
				// A time scale of 0 stops time-scaled motion, but Update still runs, so Escape can
				// still unpause.
				Time.timeScale = 0;
				pauseMenuCanvas.enabled = true;
				mLocker.enabled = false;
				
			} else {
				
				Time.timeScale = 1; 
				pauseMenuCanvas.enabled = false;
				mLocker.enabled = true;
			}
		}
		
		// This runs after the pause block, so on a frame where both apply, the game-over values
		// win.
		if(gameover == true)
		{
			Debug.Log("Aqui deberia desabilitar el maldito locker");
			mLocker.enabled = false;
			Time.timeScale = 0;
		}
	}
	
	public void EndScreen()
	{
		endGameCanvas.enabled = true;
		gameover = true;
	}
	
	public bool GetPauseStatus()
	{
		return pausado;
	}
	
	public void SwitchPause()
	{
		pausado = !pausado;
	}
	
	//Confirmar salida
	public void ExitConfirmation()
	{
		pauseButtonsCanvas.enabled = false;
		exitConf.enabled = true;
	}
	
	//Confirmar reinicio
	public void RestartConfirmation()
	{
		pauseButtonsCanvas.enabled = false;
		restartConf.enabled = true;
	}
	
	//Pausa Exit No
	public void ExitConfNo()
	{
		// Cancel hides both prompts, so it serves the restart prompt as well as the exit one.
		pauseButtonsCanvas.enabled = true;
		exitConf.enabled = false;
		restartConf.enabled = false;
	}
	
	//Pausa Exit Si
	public void ExitConfYes()
	{
        if(mMMManager.playAnonymously)
        {
            Application.LoadLevel("mobileMainMenu");
        }
        else
        {
            Application.LoadLevel("Perfil"); 
        }


		
	}
	
	//Reiniciar Juego
	public void ReloadLevel()
	{
		Application.LoadLevel("EnemyTest");
	}
	
	
}
