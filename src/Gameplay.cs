/*
 * Keeps the score and end state for the vote-box game. actualizaGP recomputes good and bad totals
 * over the boxes, drains each box image by its bad votes, and disables full boxes. It also sets
 * the level from good votes, activates extra buses at level thresholds, and ends the game once the
 * boxes hold their allowed bad votes. goodGuyBeaten takes one good vote from the fullest box and
 * turns the counter red. Update fades the counter back to green and, after the game ends, counts
 * the final tally up one vote per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI ;
using Parse;


public class Gameplay : MonoBehaviour {

	/// <summary>
	/// Good votes per level: with 10, 25 good votes give level ceil(2.5) = 3.
	/// </summary>
	public float votosPorNivel = 10.0f;
	public int votosMalosPermitidosPorUrna = 3;
    public int microMultiplicator = 3;

    private int microsOnScene = 1;

	public List<Image> urnasImages;
	public List<GameObject> urnasObjects;

    public GameObject microbus;
    private GameObject[] microPoints;

    private bool instancia_micro_1 = false;
    private bool instancia_micro_2 = false;

    [Range (0.0f, .5f)]
	public float badVotesPercent;
	[Range (5,10)]
	public int votosMalosMinimos;
	 
	private float  votosMalosPermitidos;
	private float  votosMalosPermitidosReales;
	
	private Text totalVotosBuenosText;
	private Text totalVotosMalosText;
	
	private int votosBuenosTotales;
	private int tempBuenos = 0;
	private int votosMalosTotales;
	private int votosNegativosPorGolpe = 0;
	private Text endGameText;

    private bool scoreUpdated = false;
    private bool comenzarConteo = false;

    OnGameParseManager pM;

    public GameObject newRecordImage;

    private Text nivelText;
    private GeneralHUD ghud;

    private int nivel;
    private int supuesto_nivel;
    private float colorDuracion = 3;

    private bool statusviewer;

    [HideInInspector]
    public int entradasOnScene;

    private float startColorTime;
    private Color startColor;
    private Color endColor;
    private bool interpolaContador = false;

    private PeserosManager PMInstance;

    private GeneralAudioManager gAM;

    void Start() {

        pM = GameObject.Find("ParseManager").GetComponent<OnGameParseManager>();

        tempBuenos = 0;
		votosBuenosTotales = 0;
		votosMalosTotales = 0;
		votosNegativosPorGolpe = 0;

		totalVotosBuenosText = GameObject.Find("GeneralHUD/Counter").GetComponent<Text>();
		nivelText = GameObject.Find("GeneralHUD/Nivel").GetComponent<Text>();

        endGameText = GameObject.Find("GeneralHUD/EndGame/EndMessage").GetComponent<Text>();

        ghud = GameObject.Find("GeneralHUD").GetComponent<GeneralHUD>();


        totalVotosBuenosText.color = Color.green;

        statusviewer = true;
		
		microPoints = GameObject.FindGameObjectsWithTag("micropoint");

        instancia_micro_1 = instancia_micro_2 = false;

        endColor = Color.green;
        startColor = Color.red;
        nivel = 1;

        PMInstance = GameObject.Find("PeserosManager").GetComponent<PeserosManager>();

        gAM = GameObject.Find("GeneralAudioManager").GetComponent<GeneralAudioManager>();

        newRecordImage.GetComponent<Image>().enabled = false;
		
		Screen.lockCursor = true;
	}

	void Update() {
		
		if(comenzarConteo)
		{
			
			Debug.Log("buenos " + votosBuenosTotales + " temp "+ tempBuenos);
			endGameText.text = tempBuenos.ToString();
			
			// The tally moves votosBuenosTotales into tempBuenos one per frame, so 50 votes take
			// 50 frames. Update keeps running while Time.timeScale is 0, so the count proceeds on
			// the end screen.
			if(votosBuenosTotales > 0){
				tempBuenos += 1 ;
				votosBuenosTotales -= 1;
			}
			
			if(votosBuenosTotales <= 0)
			{
				Debug.Log("Termino de contar " + votosBuenosTotales + " temp "+ tempBuenos);
				endGameText.text = tempBuenos.ToString();
				
				comenzarConteo = false;
			}
			
		}




        if (interpolaContador)
        {
            // The fade start time is stamped here rather than in goodGuyBeaten, so the fade
            // measures from the next frame after the hit.
            startColorTime = Time.time;
            interpolaContador = false;
        }

        // Color.Lerp clamps t at 1, so after colorDuracion seconds the colour equals green and
        // this branch stops.
        if (totalVotosBuenosText.color != endColor)
        {
            totalVotosBuenosText.color = Color.Lerp(startColor, endColor, (Time.time - startColorTime) / colorDuracion);
            Debug.Log("En este momento está interpolando");
        }
	}

    public int getNivel()
    {
        return nivel;
    }

    public int getMicrosEnEscena()
    {
        return microsOnScene;
    }

	//Cuando golpeas al bueno
	public void goodGuyBeaten()
	{
        totalVotosBuenosText.color = startColor;

        interpolaContador = true;

        // Nothing is taken when the fullest box already has zero good votes.
        if (UrnaConMasVotos().votosBuenos > 0)
        {
            UrnaConMasVotos().votosBuenos -= 1;
        }
    }
	

    /// <summary>
    /// Ties go to the later box because of &lt;=, so with good votes 4, 7, 7, 2 the third box is
    /// returned. Index 0 is read first, so the list must not be empty.
    /// </summary>
    private Urna UrnaConMasVotos()
    {
        Urna urnaMasVotos = urnasObjects[0].GetComponent<Urna>();

        for(int i = 0; i < urnasObjects.Count; i += 1)
        {
            if(urnaMasVotos.votosBuenos <= urnasObjects[i].GetComponent<Urna>().votosBuenos)
            {
                urnaMasVotos = urnasObjects[i].GetComponent<Urna>();
            }
        }

        return urnaMasVotos;
    }

    public void locker()
    {
        Screen.lockCursor = true;
    }

	//Actualiza Game Play
	public void actualizaGP()
	{ 
		//Chequeamos si las urnas no superan los votos malos permitidos
		Debug.Log("Actualizando GP");
		votosBuenosTotales = 0;
		votosMalosTotales = 0;

		for(int i = 0; i < urnasObjects.Count; i += 1)
		{
			Urna tempUrna = urnasObjects[i].GetComponent<Urna>();
			
			// Images pair with boxes by index. With 3 allowed and 2 bad votes the fill is 1 - 2/3
			// ≈ 0.33; without the float cast, 2/3 would be 0 and the fill would stay 1.
			urnasImages[i].fillAmount = 1 - (( (float) tempUrna.votosMalos) / votosMalosPermitidosPorUrna ) ;
			
			//Contador general
			votosBuenosTotales += tempUrna.votosBuenos;
			
			//Contador general
			votosMalosTotales += tempUrna.votosMalos;
			
			if(tempUrna.votosMalos >= votosMalosPermitidosPorUrna)
			{
				tempUrna.DisableUrna();
			}
			
			
			
		}

        //Chequeamos el estado actual
        votosMalosPermitidosReales = votosMalosPermitidosPorUrna * urnasObjects.Count;

        //Actualizamos el HUD
        totalVotosBuenosText.text = votosBuenosTotales.ToString();
        // From 100 good votes up the font shrinks to 23, and nothing here sets it back.
        if(votosBuenosTotales.ToString().Length >= 3)
        {
            totalVotosBuenosText.fontSize = 23;
        }

        // Zero good votes would give level 0, so the result is floored at 1; with 10 per level, 10
        // votes stay at level 1 and 11 give level 2.
        supuesto_nivel = (int) System.Math.Ceiling(votosBuenosTotales/ votosPorNivel);
        if (supuesto_nivel == 0)
            supuesto_nivel = 1;


		// These checks use the level from the previous call, because nivel is reassigned below.
		// With microMultiplicator 3, the second bus comes at level 3 and the third at 6, each
		// once.
		if(nivel == microMultiplicator && instancia_micro_1 == false)
		{
            PMInstance.activarPesero1();
            instancia_micro_1 = true;
            microsOnScene = 2;
		}

        if (nivel == microMultiplicator*2 && instancia_micro_2 == false)
        {
            PMInstance.activarPesero2();
            instancia_micro_2 = true;
            microsOnScene = 3;
        }
        

        if(supuesto_nivel > nivel)
        {
			Debug.Log("Detectó cambio de nivel");
        }
        nivel = supuesto_nivel;
        //Actualizamos el Nivel
        nivelText.text = "Nivel " + nivel.ToString();

        //Chequeamos si los votos malos son los más altos para terminar el juego
        if (votosMalosTotales >= votosMalosPermitidosReales && statusviewer == true)
        {
            // The end test also requires each of the first four boxes to hold the allowed bad
            // votes, so it assumes four boxes.
            if(urnasObjects[0].GetComponent<Urna>().votosMalos >= votosMalosPermitidosPorUrna && urnasObjects[1].GetComponent<Urna>().votosMalos >= votosMalosPermitidosPorUrna && urnasObjects[2].GetComponent<Urna>().votosMalos >= votosMalosPermitidosPorUrna && urnasObjects[3].GetComponent<Urna>().votosMalos >= votosMalosPermitidosPorUrna)
            {
                //Guardamos el nuevo score en Parse
                pM.GuardaNewScore(votosBuenosTotales);

                // The score is saved before the tally starts because Update counts
                // votosBuenosTotales down to zero.
                Debug.Log("Comenzando conteo");

                //Activamos el conteo de los votos buenos
                Screen.lockCursor = false;
                comenzarConteo = true;

                gAM.levelMusic.Stop();
                //Desactivamos todos los controles del player
                ghud.playerStatus = false;
                ghud.EndScreen();

                // Clearing statusviewer keeps the end sequence from running again on later calls.
                statusviewer = false;
            }
            



        }
        
        
    }

}
