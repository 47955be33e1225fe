/*
 * Checks that each listed scene loads through the host console and runs one second of game time,
 * and that a box built by hand changes its burn texture and disables itself as bad votes are
 * counted.
 */
using UnityEngine;
using Xunit;

public class InicioTests : Juego
{
	[Theory]
	[InlineData("Splash"), InlineData("EnemyTest"), InlineData("mobileMainMenu"), InlineData("AlternativeMainMenu"), InlineData("AnonymouslyInstructions"), InlineData("Perfil"), InlineData("MainMenu")]
	public void CadaEscenaCargaYCorreUnSegundo(string escena)
	{
		// The console answers a load with "escena " plus the scene name; any exception logged
		// during the run fails the test in the shared Dispose.
		Assert.Equal("escena " + escena, H("load " + escena));
		H("wait 1");
		Assert.Equal(escena, Application.loadedLevelName);
	}

	[Fact]
	public void UrnaSeQuemaYSeDeshabilitaConTresVotosMalos()
	{
		var urna = new GameObject("Urna", typeof(Urna)).GetComponent<Urna>();
		urna.tag = "urna";
		var modelo = new GameObject("Modelo");
		modelo.transform.parent = urna.transform;
		new GameObject("Base").transform.parent = modelo.transform;
		new GameObject("Caja", typeof(MeshRenderer)).transform.parent = modelo.transform;
		new GameObject("CasillaVotacion").transform.parent = urna.transform;
		urna.medioQuemada = new Texture2D(1, 1);
		urna.MuyQuemada = new Texture2D(1, 1);
		// The box finds its parts by position, so Caja must be Modelo's second child (index 1) for
		// this material to receive the textures.
		Material caja = modelo.transform.GetChild(1).renderer.material;

		// One bad vote selects the half-burnt texture and two select the fully burnt one.
		urna.votosMalos = 1;
		urna.setTexture();
		Assert.Same(urna.medioQuemada, caja.mainTexture);
		urna.votosMalos = 2;
		urna.setTexture();
		Assert.Same(urna.MuyQuemada, caja.mainTexture);
		urna.DisableUrna();
		Assert.False(urna.disponible);
		Assert.Equal("podrida", urna.tag);
		Assert.Null(GameObject.Find("Urna/CasillaVotacion"));
	}
}
