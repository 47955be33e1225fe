/*
 * Spawns a votante instance at this object's position at random intervals, which get shorter as
 * the Gameplay level rises relative to the count it returns from getMicrosEnEscena.
 */
using UnityEngine;

public class Entrada : MonoBehaviour {
	
	public Transform votante;
	public bool spawnEnabled=true;
	private int vel=6;
	private Gameplay gpi;
	private NormalGuy votanteScript;
	private int nivel;
	private float freqDeAparicion;
	private float contador=0;
	private int miNivel;
	
	// Use this for initialization
	void Start () {
		gpi=GameObject.Find("Gameplay").GetComponent<Gameplay>();
		calcularDificultad();
	}

	void Update(){
		if(spawnEnabled){
			contador+=Time.deltaTime;
			if(contador>=freqDeAparicion){
				contador=0;
				calcularDificultad();
				
				Instantiate(votante,transform.position,Quaternion.identity);
			}
		}	
	}

	private void calcularDificultad(){
		nivel=gpi.getNivel();
		miNivel=Mathf.RoundToInt(nivel/gpi.getMicrosEnEscena());
		
		// Random.Range is given ints here, so the max is exclusive. With miNivel 3, for example,
		// the interval is 6 to 10 seconds, and anything under 2 is raised to 1.
		freqDeAparicion= Random.Range(9-miNivel,14-miNivel);
		if(freqDeAparicion<2)
			freqDeAparicion=1;
		
	}
}
