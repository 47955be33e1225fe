using UnityEngine;

/// <summary>
/// Both vehicles start hidden. Activating one plays its sound, shows it, starts spawning on its two
/// Entrada children and fires its Animator trigger. Keys A and B activate them from the keyboard.
/// </summary>
public class PeserosManager : MonoBehaviour {
	public GameObject pesero1;
	public GameObject pesero2;

	Entrada entrada1Pes1;
	Entrada entrada2Pes1;
	Entrada entrada1Pes2;
	Entrada entrada2Pes2;

  public AudioSource entradaPesero1Sound;
  public AudioSource entradaPesero2Sound;

  Animator animPesero1;
  Animator animPesero2;
  /// <summary>
  /// The hashes are computed once. The names must match trigger parameters in each Animator.
  /// </summary>
  int pesero1Hash = Animator.StringToHash("entrada1");
  int pesero2Hash = Animator.StringToHash("entrada2");

  // Use this for initialization
  void Start () {
		//Pesero 1
		entrada1Pes1 = pesero1.transform.GetChild(0).GetComponent<Entrada> ();
		// Each vehicle needs an Entrada on children 0 and 1.
		entrada2Pes1 = pesero1.transform.GetChild(1).GetComponent<Entrada> ();

		//Pesero 2
		entrada1Pes2 = pesero2.transform.GetChild(0).GetComponent<Entrada> ();
		entrada2Pes2 = pesero2.transform.GetChild(1).GetComponent<Entrada> ();

    //desactivar MeshRenderer
    pesero1.renderer.enabled = false;
    pesero2.renderer.enabled = false;

    //Toma el componente Animator de cada pesero
    animPesero1 = pesero1.GetComponent<Animator>();
    animPesero2 = pesero2.GetComponent<Animator>();
  }
	
	// Update is called once per frame
	void Update () {
    if(Input.GetKeyDown(KeyCode.A))
    {
      activarPesero1();
    }

    if (Input.GetKeyDown(KeyCode.B))
    {
      activarPesero2();
    }
  }

  /// <summary>
  /// Calling this again replays the sound and fires the trigger again.
  /// </summary>
  public void activarPesero1()
  {
    //Prender MeshRenderer
    entradaPesero1Sound.Play();
    pesero1.renderer.enabled = true;

    /*
     * El spawn sale de un bucle desde script de entrada, al ser iniciado y se mantiene
     * con una condicion del ciclo.
     */
    pesero1.transform.GetChild(0).GetComponent<Entrada>().spawnEnabled = true;
    pesero1.transform.GetChild(1).GetComponent<Entrada>().spawnEnabled = true;

    //Setea el trigger que comienza la animación
    animPesero1.SetTrigger(pesero1Hash);
  }

  public void activarPesero2()
  {
    //Prender MeshRenderer
    entradaPesero2Sound.Play();
    pesero2.renderer.enabled = true;

    /*
     * El spawn sale de un bucle desde script de entrada, al ser iniciado y se mantiene
     * con una condicion del ciclo.
     */
    pesero2.transform.GetChild(0).GetComponent<Entrada>().spawnEnabled = true;
    pesero2.transform.GetChild(1).GetComponent<Entrada>().spawnEnabled = true;

    //Setea el trigger que comienza la animación
    animPesero2.SetTrigger(pesero2Hash);
  }
}
