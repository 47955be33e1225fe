/*
 * Plays the EnemyTest scene to check how voters behave and how the level logic works: walking to
 * boxes and voting, waiting for a free box, bad votes burning a box, the vote counter, level
 * changes that show the Pesero objects, and the end of the game. Votante sets the single suit
 * every spawned voter takes and can place one voter at a box; Urnas reads the boxes from Gameplay.
 * Random.seed fixes the spawn sequence that the timing ranges depend on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Estado = NormalGuy.EstadoEnemigo;

public class VotantesTests : Juego
{
	// Dresses the voter prefab in one suit; with a box number, places a voter there and sends it to that box.
	static NormalGuy Votante(string ropa, int urna = 0)
	{
		Transform p = C<Entrada>("Entrada").votante;
		// Setting ropas on the prefab and not on an instance makes every later spawn wear this
		// suit; in these tests TrajeAzul votes good and the ZombieSuit names vote bad.
		p.GetComponent<NormalGuy>().ropas = new List<Texture2D> { new Texture2D(1, 1) { name = ropa } };
		// With urna 0 only the prefab is changed, and null is returned.
		if (urna == 0) return null;
		Transform u = GameObject.Find("Urna" + urna).transform;
		var v = ((Transform)Object.Instantiate(p, u.position, Quaternion.identity)).GetComponent<NormalGuy>();
		EngineHost.Frame();
		v.urnaObjetivoScript = u.GetComponent<Urna>();
		v.GetComponent<NavMeshAgent>().destination = u.position;
		return v;
	}

	static Urna[] Urnas() { return C<Gameplay>("Gameplay").urnasObjects.Select(o => o.GetComponent<Urna>()).ToArray(); }

	[Fact]
	public void UnVotanteLlegaAUnaUrnaVotaYSeVa()
	{
		H("load EnemyTest");
		Random.seed = 3;
		Votante("TrajeAzul");
		// With seed 3 the first spawn is expected between 8 and 13 seconds of game time.
		Assert.True(Hasta(() => GameObject.Find("NormalGuy(Clone)") != null, 13));
		Assert.InRange(Time.time, 8, 13);
		var v = C<NormalGuy>("NormalGuy(Clone)");
		H("wait 0.02");
		Urna u = v.urnaObjetivoScript;
		Assert.True(Hasta(() => v.estado == Estado.verificarDisponible, 9));
		// The checking state begins about 14 to 15 units from the box.
		Assert.InRange(Vector3.Distance(v.transform.position, u.transform.position), 14, 15);
		Assert.True(Hasta(() => v.estado == Estado.votando, 9));
		Assert.False(u.disponible);
		float t = Time.time;
		Assert.True(Hasta(() => u.votosBuenos == 1, 4));
		// About 3 seconds pass between the votando state and the counted good vote; the box is
		// busy during that time and free afterwards.
		Assert.Equal(3, Time.time - t, 1);
		Assert.Same(v.goodVoteSound, v.GetComponent<AudioSource>().lastPlayed);
		Assert.True(u.disponible);
		// Afterwards the voter heads to x = ±30, on the same side as the box's x, and is destroyed
		// within 9 seconds.
		Assert.Equal(30 * System.Math.Sign(u.transform.position.x), v.GetComponent<NavMeshAgent>().destination.x);
		Assert.True(Hasta(() => v == null, 9));
	}

	[Fact]
	public void ConMasNivelLasEntradasSueltanVotantesCadaSegundo()
	{
		H("load EnemyTest");
		Random.seed = 2;
		H("wait 0.1");
		// 130 good votes raise the level; after about 13 seconds at least four voters are expected
		// to exist.
		Urnas()[0].votosBuenos = 130;
		C<Gameplay>("Gameplay").actualizaGP();
		H("wait 13.3");
		Assert.True(EngineHost.Roots.Count(g => g.name == "NormalGuy(Clone)") >= 4);
	}

	[Fact]
	public void UnVotanteBuenoBuscaUrnaLibreCada5SegundosYSeVaALos10()
	{
		H("load EnemyTest");
		Random.seed = 1;
		Urna[] urnas = Urnas();
		// With every box busy, the voter placed at box 1 switches to searching.
		foreach (Urna u in urnas) u.disponible = false;
		NormalGuy v = Votante("TrajeAzul", 1);
		H("wait 1");
		Assert.Equal(Estado.buscarOtraUrna, v.estado);
		urnas[3].disponible = true;
		// The search repeats every 5 seconds: at 4.8 s after placement the voter is still
		// searching, and within the next 0.4 s it finds index 3 and returns to inicial with that
		// box as its destination.
		H("wait 3.8");
		Assert.Equal(Estado.buscarOtraUrna, v.estado);
		Assert.True(Hasta(() => v.estado == Estado.inicial, 0.4f));
		Assert.Equal(urnas[3].transform.position, v.GetComponent<NavMeshAgent>().destination);
		urnas[3].disponible = false;
		Assert.True(Hasta(() => v.estado == Estado.buscarOtraUrna, 10));
		// After re-entering the search it stays there on the following frames and does not bounce
		// back.
		for (int i = 0; i < 5; i++) { EngineHost.Frame(); Assert.Equal(Estado.buscarOtraUrna, v.estado); }
		Object.Destroy(v.gameObject);
		v = Votante("TrajeAzul", 2);
		// A new voter with no free box gives up at 10 seconds: it is still searching at 9.8 and
		// fleeing by 10.2.
		H("wait 9.8");
		Assert.Equal(Estado.buscarOtraUrna, v.estado);
		H("wait 0.4");
		Assert.Equal(Estado.huir, v.estado);
	}

	[Fact]
	public void LosVotosMalosQuemanLaUrnaYConTresSeDeshabilita()
	{
		H("load EnemyTest");
		Urna u = C<Urna>("Urna1");
		Material caja = GameObject.Find("Urna1/Modelo/Caja").renderer.material;
		NormalGuy v = Votante("ZombieSuit04", 1);
		Assert.True(Hasta(() => v.estado == Estado.votando, 1));
		float t = Time.time;
		// A bad vote takes about 1 second and half-burns the box, and the box's bar drops to 2/3.
		Assert.True(Hasta(() => u.votosMalos == 1, 2));
		Assert.Equal(1, Time.time - t, 1);
		Assert.Same(u.medioQuemada, caja.mainTexture);
		Assert.Equal(2 / 3f, C<Image>("Barra1").fillAmount, 3);
		Votante("ZombieSuit01", 1);
		// The third bad vote burns the box fully, tags it podrida, removes CasillaVotacion and
		// empties the bar.
		Assert.True(Hasta(() => u.votosMalos == 3, 2));
		Assert.Same(u.MuyQuemada, caja.mainTexture);
		Assert.Equal("podrida", u.tag);
		Assert.Null(GameObject.Find("Urna1/CasillaVotacion"));
		Assert.Equal(0, C<Image>("Barra1").fillAmount);
		v = Votante("TrajeAzul", 1);
		H("wait 1");
		// A good voter sent to the rotten box picks another one, so the rotten box's good count
		// stays 0.
		Assert.NotSame(u, v.urnaObjetivoScript);
		Assert.Equal(0, u.votosBuenos);
	}

	[Fact]
	public void LosVotosLlevanElContadorYConTodasLasUrnasPodridasTerminaElJuego()
	{
		H("load EnemyTest");
		Votante("TrajeAzul", 1);
		Votante("TrajeAzul", 2);
		Assert.True(Hasta(() => C<Text>("GeneralHUD/Counter").text == "2", 4));
		Assert.Equal("Nivel 1", C<Text>("GeneralHUD/Nivel").text);
		// Key A shows Pesero1 and enables its second entrance.
		H("key A");
		H("wait 0.02");
		Assert.True(GameObject.Find("Pesero1").renderer.enabled);
		Assert.True(C<Entrada>("Pesero1/Entrada2").spawnEnabled);
		// Two bad voters go to each of the four boxes; once the game ends, the end message shows
		// the counter's 2, time stops, the music stops and the score is saved as localScore.
		for (int i = 1; i <= 4; i++) { Votante("ZombieSuit01", i); Votante("ZombieSuit04", i); }
		Assert.True(Hasta(() => C<Canvas>("GeneralHUD/EndGame").enabled, 2));
		H("wait 0.1");
		Assert.Equal("2", C<Text>("EndGame/EndMessage").text);
		Assert.Equal(0, Time.timeScale);
		Assert.False(C<AudioSource>("LevelMusic").isPlaying);
		Assert.Equal(2, PlayerPrefs.GetInt("localScore"));
	}

	[Fact]
	public void ElNivelTraeLosPeserosYSoloUrnasPodridasTerminan()
	{
		H("load EnemyTest");
		H("wait 0.1");
		var gp = C<Gameplay>("Gameplay");
		Urna[] u = Urnas();
		// 21 good votes give level 3, but Pesero1 appears only on the next actualizaGP call, one
		// call behind the level.
		u[0].votosBuenos = 21;
		gp.actualizaGP();
		Assert.Equal("Nivel 3", C<Text>("GeneralHUD/Nivel").text);
		Assert.False(GameObject.Find("Pesero1").renderer.enabled);
		gp.actualizaGP();
		Assert.True(GameObject.Find("Pesero1").renderer.enabled);
		Assert.True(C<Entrada>("Pesero1/Entrada1").spawnEnabled);
		// 39 more votes, 60 in total, give level 6 after two calls, with Pesero2 shown and
		// getMicrosEnEscena returning 3.
		u[1].votosBuenos = 39;
		gp.actualizaGP();
		gp.actualizaGP();
		Assert.Equal("Nivel 6", C<Text>("GeneralHUD/Nivel").text);
		Assert.True(GameObject.Find("Pesero2").renderer.enabled);
		Assert.Equal(3, gp.getMicrosEnEscena());
		// The level follows good votes only: with none left it drops to 1, and 12 bad votes on one
		// box do not end the game.
		u[0].votosBuenos = u[1].votosBuenos = 0;
		u[0].votosMalos = 12;
		gp.actualizaGP();
		Assert.Equal("Nivel 1", C<Text>("GeneralHUD/Nivel").text);
		Assert.False(C<Canvas>("GeneralHUD/EndGame").enabled);
		// The game ends once every box has 3 bad votes, and the end message shows the 0 good
		// votes.
		foreach (Urna x in u) x.votosMalos = 3;
		gp.actualizaGP();
		Assert.True(C<Canvas>("GeneralHUD/EndGame").enabled);
		H("wait 0.1");
		Assert.Equal("0", C<Text>("EndGame/EndMessage").text);
	}
}
