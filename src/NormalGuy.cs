/*
 * Drives one voter through a state machine run from Update. The voter walks to a ballot box picked
 * at random in Start. It then casts a vote after a countdown, walks to the nearest exit and is
 * destroyed. Start draws a clothing texture, and the texture's name decides whether the voter
 * votes bad, its enemy type, its speed and which head prop it shows. Good voters share each box's
 * disponible flag with other voters: they set it false when they claim a box and true when they
 * finish or die. The public matarMonito either kills the voter or, for a pri voter still wearing
 * its prop, only strips the prop.
 */
using UnityEngine;
using System.Collections.Generic;

public class NormalGuy : MonoBehaviour {
	public List<Texture2D> ropas; //Lista de texturas para elegir al alzar
	public List<Texture2D> ropasMalas; //Lista de texturas para elegir al alzar
	private Texture2D selectedRopa; //Textura seleccionada final
	public enum TipoVoto {bueno, malo};
	public Transform meshDePersonaje; //Mesh de la persona
	public Transform fireworks; //Para spawnear los fuegos artificiales.
	//pars contrarrestar a los polìticos
	private GameObject cabelloPeje; //pa los prd
	private GameObject cabezaChente; //pa los pan
	private GameObject cabezaPena; //pa los pri
	public AudioClip goodVoteSound;
	public AudioClip badVoteSound;
	public AudioClip impactSound;
	public AudioClip impactGoodGuySound;
	private AudioSource audioPlayer;
	private GeneralAudioManager gAudioManager;
	public EnemyType enemyType;
	
	//Variables del navmesh 
	private float speed = 0;
	private Gameplay gpInstance;
	private Canvas indicatorCanvas;
	private UnityEngine.UI.Image goodIndicatorImage; //Imagen de votar de bueno
	private UnityEngine.UI.Image badIndicatorImage; //Imagen de votar de malo
	private Transform fpscam;
	private float tiempoDeVotacion = 3f; //En cuantos segundos vota la persona
	
	public TipoVoto tipoVoto; //El EnemyNMS tendrá este valor.
	private NavMeshAgent navMesh;
	public enum EstadoEnemigo {inicial,votando, huir, verificarDisponible, entrarCasilla, buscarOtraUrna};
	public EstadoEnemigo estado;
	private GameObject[] urnas;
	private GameObject[] salidas;
	public Urna urnaObjetivoScript;
	private Vector3 urnaNueva = new Vector3(0,0,0);
	private float contador = 0;
	private bool muerto = false;
	/// <summary>
	/// Voting starts within this many units of the box; good voters must get closer (2) than bad
	/// ones (4).
	/// </summary>
	public int distMaxVotMalo = 4;
	public int distMaxVotBueno = 2;
	
	/// <summary>
	/// Seconds a dead voter stays before fireworks spawn and the object is destroyed.
	/// </summary>
	private float tiempoParaDesaparecer = 5f;
	
	private Animator anim;
	private int speedHash = Animator.StringToHash("Speed");
	private int hurtHash = Animator.StringToHash("Hurt");
	private int dieHash = Animator.StringToHash("Die");
	private int idleHash = Animator.StringToHash("Idle");
	
	private bool shouldDie = false;
	private BoxCollider myCollider;
	private float tiempoEsperando;
	private Gameplay gp;
	
	/// <summary>
	/// Set only on pri voters' first hit. While it stays true, a pri voter survives a hit and loses
	/// its prop; the next hit kills it.
	/// </summary>
	private bool copete = true;
	// Use this for initialization
	void Start () {
		gp = GameObject.Find("Gameplay").GetComponent<Gameplay>();
		// The integer overload excludes the maximum, so the base speed is 5, 6 or 7.
		speed = Random.Range(5,8);
		anim = GetComponent<Animator>();
		navMesh = GetComponent<NavMeshAgent>();
		navMesh.speed = speed;
		audioPlayer = GetComponent<AudioSource>();
		fpscam = GameObject.Find("FPSCamera").transform;
		
		estado = EstadoEnemigo.inicial;
		urnas = GameObject.FindGameObjectsWithTag("urna");
		navMesh.destination = obtenerUrnaAlAzar(urnas);
		
		gpInstance = GameObject.Find("Gameplay").GetComponent<Gameplay>();
		cabelloPeje = transform.Find ("HeroBase_01/Base/Base Pelvis/Base Spine/Base Spine1/Base Neck/Base Head/Base HeadNub/pejecabello").gameObject;
		cabezaChente = transform.Find ("HeroBase_01/Base/Base Pelvis/Base Spine/Base Spine1/Base Neck/Base Head/Base HeadNub/Uknown").gameObject;
		cabezaPena =  transform.Find ("HeroBase_01/Base/Base Pelvis/Base Spine/Base Spine1/Base Neck/Base Head/Base HeadNub/PenaBot").gameObject;
		//Cálculo de número de monitos políticos acorde al nivel y número de micros en escena
		int limiteExterno = gpInstance.getNivel() - (gpInstance.getMicrosEnEscena() - 1) * 2;
		// With level 5 and 2 micros in the scene, limiteExterno = 5 - 1*2 = 3, so two bad textures
		// are added. Any value of 1 or less adds none. Random.Range(0, 2) only draws index 0 or 1
		// of ropasMalas.
		for(int i=0; i<limiteExterno - 1; i++){
			ropas.Add(ropasMalas[Random.Range(0, 2)]);
		}
		// Each bad texture added above raises the bad share of this draw.
		selectedRopa = ropas[Random.Range(0,ropas.Count)];
		cabelloPeje.SetActive(false);
		cabezaChente.SetActive(false);
		cabezaPena.SetActive(false);
		// Only these three texture names make a bad voter, who also votes after 1 second instead
		// of 3. For any other texture, tipoVoto keeps the value it already had.
		if(selectedRopa.name == "ZombieSuit04" || selectedRopa.name =="Peñabot_UV" || selectedRopa.name == "ZombieSuit01"){
			tiempoDeVotacion = 1f;
			tipoVoto = TipoVoto.malo;
			if(selectedRopa.name =="ZombieSuit04"){
				enemyType = EnemyType.prd;
				cabelloPeje.SetActive(true);
				// With a base speed of 6, prd moves at 4.2, pan at 3 and pri at 1.8.
				speed = speed*0.7f;
				navMesh.speed = speed;
			}
			if(selectedRopa.name == "ZombieSuit01"){
				enemyType = EnemyType.pan;
				cabezaChente.SetActive(true);
				speed = speed*0.5f;
				navMesh.speed = speed;
			}
			if(selectedRopa.name == "Peñabot_UV"){
				//Pa los pri, la lengua cuenta 2 pasos
				enemyType = EnemyType.pri;
				cabezaPena.SetActive(true);
				speed = speed*0.3f;
				navMesh.speed = speed;
			}
			
		}else{
			// Only voters with a bad texture keep the foot indicator visible.
			transform.Find ("FootIndicator").GetComponent<MeshRenderer>().enabled = false;
		}		
		meshDePersonaje.renderer.material.mainTexture = selectedRopa;
		anim.SetFloat(speedHash, speed);
		anim.SetFloat(idleHash, speed);
		
		gAudioManager = GameObject.Find("GeneralAudioManager").GetComponent<GeneralAudioManager>();
		
		indicatorCanvas = transform.Find("IndicatorCanvas").GetComponent<Canvas>();
		goodIndicatorImage = transform.Find("IndicatorCanvas/goodIndicatorImage").GetComponent<UnityEngine.UI.Image>();
		badIndicatorImage =  transform.Find("IndicatorCanvas/badIndicatorImage").GetComponent<UnityEngine.UI.Image>();
		badIndicatorImage.enabled = false;
		goodIndicatorImage.enabled = false;
		myCollider = GetComponent<BoxCollider>();
		tiempoEsperando = 0f;
	}
	
	// Update is called once per frame
	void Update () {
	
		// Keeps the vote indicator facing the player camera every frame.
		indicatorCanvas.transform.LookAt(fpscam.position);
	
		switch(estado){
		case EstadoEnemigo.inicial:

			// Within 15 units of the box the voter stops and checks whether it can use it.
			if(Vector3.Distance(transform.position, navMesh.destination) < 15) {
				navMesh.speed = 0;
				anim.SetFloat(speedHash, 0);
				estado = EstadoEnemigo.verificarDisponible;
			}
			break;
		case EstadoEnemigo.verificarDisponible:
			if(tipoVoto == TipoVoto.bueno){
				// If no Urna was found on the target, the voter stays stopped in this state.
				if(urnaObjetivoScript != null){
					if(urnaObjetivoScript.disponible){
					// Claims the box so other good voters see it as taken and look for another
					// one.
					urnaObjetivoScript.disponible = false;
					estado = EstadoEnemigo.entrarCasilla;
					navMesh.speed = speed*0.4f;
					anim.SetFloat(speedHash, navMesh.speed);
				}else if(urnaObjetivoScript.disponible == false){
					estado = EstadoEnemigo.buscarOtraUrna;
				}}
			}else{
				// Bad voters skip the availability check and never claim a box.
				estado = EstadoEnemigo.entrarCasilla;
				navMesh.speed = speed*0.9f;
				anim.SetFloat(speedHash, navMesh.speed);
			}
			break;
		case EstadoEnemigo.entrarCasilla:
			if(tipoVoto == TipoVoto.bueno){
				if(Vector3.Distance(transform.position, navMesh.destination) <= distMaxVotBueno && urnaObjetivoScript!= null){
					// If the target no longer carries the "urna" tag, the voter heads for the
					// nearest exit instead of voting.
					if(urnaObjetivoScript.transform.tag == "urna"){
						navMesh.speed = 0;
						anim.SetFloat(speedHash, 0);
						estado = EstadoEnemigo.votando;
					}else{ 
						salidas = GameObject.FindGameObjectsWithTag("salida");
						navMesh.destination = obtenerSalidaMasCercana(salidas);
						estado = EstadoEnemigo.huir;
					}
				}
			}else{
				if(Vector3.Distance(transform.position, navMesh.destination) <= distMaxVotMalo && urnaObjetivoScript!= null){
					if(urnaObjetivoScript.transform.tag == "urna"){
						navMesh.speed = 0;
						anim.SetFloat(speedHash, 0);
						estado = EstadoEnemigo.votando;
					}else{ 
						salidas = GameObject.FindGameObjectsWithTag("salida");
						navMesh.destination = obtenerSalidaMasCercana(salidas);
						estado = EstadoEnemigo.huir;
					}
				}
			}
			break;
		case EstadoEnemigo.votando:
			// For a voter hit while voting, matarMonito zeroes this timer and sets muerto, so the
			// check below fails and no vote is cast.
			tiempoDeVotacion -= Time.deltaTime;
			if(tiempoDeVotacion <= 0 && !muerto){
				if(shouldDie == false){
					if(tipoVoto == TipoVoto.bueno){
						urnaObjetivoScript.votosBuenos++;//El enmigo vota bueno incsrementando un voto bueno al objeto que es casilla
						gp.actualizaGP();
						if(gAudioManager.generalFXSoundEnabler){
							audioPlayer.PlayOneShot(goodVoteSound);
						}
					}
					if(tipoVoto == TipoVoto.malo){
						urnaObjetivoScript.votosMalos++;
						urnaObjetivoScript.setTexture();
						gp.actualizaGP();
						// A pan voter adds a second bad vote; votosMalos goes from 3 to 5, and the
						// texture and gameplay are refreshed each time.
						switch(enemyType){
							case EnemyType.pan: 
							urnaObjetivoScript.votosMalos++;
							urnaObjetivoScript.setTexture();
							gp.actualizaGP();
							break;
							default: break;
						}
						if(gAudioManager.generalFXSoundEnabler){
							audioPlayer.PlayOneShot(badVoteSound);
						}
					}
					// A good voter frees the box it claimed once the vote is done so that another
					// good voter can claim it; a bad voter never claims one.
					if(tipoVoto == TipoVoto.bueno)
						urnaObjetivoScript.disponible = true;
					// After voting, the voter leaves at its full stored speed toward the closest
					// exit.
					estado = EstadoEnemigo.huir;
					salidas = GameObject.FindGameObjectsWithTag("salida");
					navMesh.destination = obtenerSalidaMasCercana(salidas);
					navMesh.speed = speed;
					anim.SetFloat(speedHash, speed);
				}
			}else if((tipoVoto == TipoVoto.bueno) && !muerto){
				goodIndicatorImage.enabled = true;
			}else if((tipoVoto == TipoVoto.malo) && !muerto){
				badIndicatorImage.enabled = true;
			}
			break;
		case EstadoEnemigo.huir:
			badIndicatorImage.enabled = false;
			goodIndicatorImage.enabled = false;
			// The object is removed once it is within 5 units of the exit.
			if(Vector3.Distance(transform.position, navMesh.destination) <= 5){
				Destroy(gameObject);
			}
			break;
		// contador allows at most one search every 5 seconds. A zero vector means no free box was
		// found. tiempoEsperando is only reset in Start, so the 10 second limit counts time from
		// every visit to this state.
		case EstadoEnemigo.buscarOtraUrna :
			tiempoEsperando += Time.deltaTime;
			if(contador <= 0){
				urnas = GameObject.FindGameObjectsWithTag("urna");
				urnaNueva = obtenerUrnaDisponibleMasCercana(urnas);
				contador = 5;
			}
			if(urnaNueva != new Vector3(0,0,0)){
				navMesh.destination = urnaNueva;
				// Resetting contador makes the next visit to this state search at once.
				contador = 0; //Si la encuentra ocupada al llegar, busca de nuevo
				estado = EstadoEnemigo.inicial;
				navMesh.speed = speed;
				anim.SetFloat(speedHash, speed);
			}else{
				contador -= Time.deltaTime;
			}
			if(tiempoEsperando >= 10f){  
				estado = EstadoEnemigo.huir;
				salidas = GameObject.FindGameObjectsWithTag("salida");
				navMesh.destination = obtenerSalidaMasCercana(salidas);
				navMesh.speed = speed;
				anim.SetFloat(speedHash, speed);
			}
			break;
		}	
		// Runs in every state. Disabling the collider keeps a dead voter from being hit again
		// during the delay.
		if(muerto){
			myCollider.enabled = false;
			tiempoParaDesaparecer-= Time.deltaTime;
			if(tiempoParaDesaparecer <= 0){
				Instantiate(fireworks, transform.position, Quaternion.identity);
				Destroy(gameObject);
			}
		}
	}
	
	/// <summary>
	/// Also sets urnaObjetivoScript as a side effect. With no tagged boxes, ur[0] throws.
	/// </summary>
	private Vector3 obtenerUrnaAlAzar(GameObject[] ur){
		Vector3 posicionDevuelta = new Vector3(0,0,0);
		int index = Random.Range(0,ur.Length); //Índice al alzar
		posicionDevuelta = ur[index].transform.position;
		urnaObjetivoScript = ur[index].GetComponent<Urna>();
		return posicionDevuelta;
	}
	
	/// <summary>
	/// Strict less-than keeps the first of equally distant boxes. With an empty array it returns
	/// the zero vector and leaves urnaObjetivoScript unchanged.
	/// </summary>
	private Vector3 obtenerUrnaMasCercana(GameObject[] ur){
		float distMin = 1000000000;
		float distNueva = 0;
		Vector3 posicionDevuelta = new Vector3(0,0,0);
		foreach (GameObject urna in ur) {
			distNueva = Vector3.Distance(transform.position, urna.transform.position);
			if(distNueva < distMin){
				distMin = distNueva;
				posicionDevuelta = urna.transform.position;
				urnaObjetivoScript = urna.GetComponent<Urna>();
			}
        }
		return posicionDevuelta;
	}
	
	/// <summary>
	/// Skips taken boxes. If none is free, it returns the zero vector that buscarOtraUrna treats as
	/// "none found" and keeps the old urnaObjetivoScript.
	/// </summary>
	private Vector3 obtenerUrnaDisponibleMasCercana(GameObject[] ur){
		float distMin = 1000000000;
		float distNueva = 0;
		Vector3 posicionDevuelta = new Vector3(0,0,0);
		foreach (GameObject urna in ur) {
			distNueva = Vector3.Distance(transform.position, urna.transform.position);
			if(urna.GetComponent<Urna>().disponible ){
				if(distNueva < distMin){
					distMin = distNueva;
					posicionDevuelta = urna.transform.position;
					urnaObjetivoScript = urna.GetComponent<Urna>();
				}
			}
        }
		return posicionDevuelta;
	}
	
	/// <summary>
	/// Returns the zero vector when no exit is tagged.
	/// </summary>
	private Vector3 obtenerSalidaMasCercana(GameObject[] sal){
		float distMin = 1000000000;
		float distNueva = 0;
		Vector3 posicionDevuelta = new Vector3(0,0,0);
		foreach (GameObject salida in sal) {
			distNueva = Vector3.Distance(transform.position, salida.transform.position);
			if(distNueva < distMin){
				distMin = distNueva;
				posicionDevuelta = salida.transform.position;
			}
        }
		return posicionDevuelta;
	}
	
	/// <summary>
	/// Changes only the agent's speed and not the speed field. Later state changes that assign
	/// navMesh.speed from speed override this value.
	/// </summary>
	public void set_speed(int nspeed){ // accede a la variable speed de la clase NavMeshAgent
		navMesh.speed = nspeed;
	}
	
	/// <summary>
	/// Plays the hit sound for the vote type, and a good voter is reported to gameplay even when it
	/// only gets hurt.
	/// </summary>
	public void matarMonito(){
		if(gAudioManager.generalFXSoundEnabler){
			if(tipoVoto == TipoVoto.malo){
				audioPlayer.PlayOneShot(impactSound);
			}else{
				audioPlayer.PlayOneShot(impactGoodGuySound);
			}
		}
		if(tipoVoto == TipoVoto.bueno){
			gp.goodGuyBeaten();
		}
		// Every voter dies on a hit except a pri voter whose copete is still true.
		if(enemyType != EnemyType.pri || !copete){
			if(estado == EstadoEnemigo.votando){
				shouldDie = true;
				tiempoDeVotacion = 0f;
				badIndicatorImage.enabled = false;
				goodIndicatorImage.enabled = false;
			}
			speed = 0;
			navMesh.Stop();
			// Frees the box a good voter claimed so another good voter can take it.
			if(tipoVoto == TipoVoto.bueno)
				urnaObjetivoScript.disponible = true;
		
			anim.SetTrigger(dieHash);
			badIndicatorImage.enabled = false;
			goodIndicatorImage.enabled = false;
			muerto = true;
		}else{
			//pa los del pri, la lengua cuenta 2 pasos
			anim.SetTrigger(hurtHash);
			// A hurt pri voter speeds up by half; at an agent speed of 1.8 it moves at 2.7.
			navMesh.speed = navMesh.speed*1.5f;
			anim.SetFloat(speedHash, navMesh.speed);
			cabezaPena.SetActive(false);
			copete = false;
		}
		
	}
}
