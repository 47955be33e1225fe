/*
 * Runs one scripted scenario across the Splash, MainMenu and EnemyTest scenes. It captures console
 * output to check that a Debug.Log line comes out with a "[Reporter]" prefix, and checks that
 * MainMenuAudioManager still exists once EnemyTest is loaded. It then instantiates bullets and
 * checks that a bullet turns while it flies and which hits leave a Marca clone: on the ground and
 * on a voter, but not on the player. Finally it checks that the voter gets the Die trigger and
 * that its clothing texture is unchanged after MagicaRopa.OnTriggerStay runs with the player's
 * collider.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ComportamientosTests : Juego
{
	static GameObject Bala(Vector3 donde) { return (GameObject)Object.Instantiate(Escenas.bala, donde, Quaternion.identity); }

	[Fact]
	public void LaBalaGiraDejaMarcaYDerribaYLoGuardadoSobrevive()
	{
		TextWriter consola = System.Console.Out;
		var escrito = new StringWriter();
		System.Console.SetOut(escrito);
		H("load Splash");
		Debug.Log("para el reporte");
		H("wait 0.02");
		System.Console.SetOut(consola);
		Assert.Contains("[Reporter] para el reporte", escrito.ToString());
		H("load MainMenu");
		H("wait 0.1");
		H("load EnemyTest");
		Assert.NotNull(GameObject.Find("MainMenuAudioManager"));
		Transform p = C<Entrada>("Entrada").votante;
		p.GetComponent<NormalGuy>().ropas.RemoveAt(4);
		var v = ((Transform)Object.Instantiate(p, new Vector3(0, 0, 40), Quaternion.identity)).GetComponent<NormalGuy>();
		GameObject jugador = GameObject.Find("Player");
		jugador.AddComponent<BoxCollider>();
		jugador.transform.position = new Vector3(0, 10, 0);
		GameObject girando = Bala(new Vector3(0, 50, 0));
		H("wait 0.5");
		// The bullet spawned at height 50 is expected to have turned to a yaw of 50 degrees after
		// half a second, compared to one decimal place.
		Assert.Equal(50, girando.transform.eulerAngles.y, 1);
		Bala(new Vector3(0, 0, -50));
		Bala(jugador.transform.position);
		Bala(v.transform.position + Vector3.up);
		H("wait 0.02");
		Assert.NotNull(GameObject.Find("Plane/Marca(Clone)"));
		Assert.NotNull(GameObject.Find("NormalGuy(Clone)/Marca(Clone)"));
		Assert.Null(GameObject.Find("Player/Marca(Clone)"));
		Assert.Contains(Animator.StringToHash("Die"), v.GetComponent<Animator>().triggers);
		Texture ropa = GameObject.Find("NormalGuy(Clone)/Mesh").renderer.material.mainTexture;
		GameObject.Find("NormalGuy(Clone)/Mesh").GetComponent<MagicaRopa>().OnTriggerStay(jugador.GetComponent<BoxCollider>());
		Assert.Same(ropa, GameObject.Find("NormalGuy(Clone)/Mesh").renderer.material.mainTexture);
	}
}
