/*
 * Checks the bazooka and the voters it hits in EnemyTest. The tests cover where a tomato is fired
 * from and how fast, a voter that gets the Die trigger and is gone about five seconds later, and a
 * miss that leaves a splash on the ground. They also check that five shots empty the tomato icons,
 * which then refill, and how knocking voters down changes the vote counts and the counter colour.
 * Votante gives the prefab a one-suit clothing list before each clone is made.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DisparosTests : Juego
{
	// A voter in one suit, placed on the camera's line of sight.
	static NormalGuy Votante(string ropa, float z = 0)
	{
		Transform p = C<Entrada>("Entrada").votante;
		p.GetComponent<NormalGuy>().ropas = new List<Texture2D> { new Texture2D(1, 1) { name = ropa } };
		return ((Transform)Object.Instantiate(p, new Vector3(0, 0, z), Quaternion.identity)).GetComponent<NormalGuy>();
	}

	static GameObject Hay(string nombre) { return GameObject.Find(nombre + "(Clone)"); }

	/// <summary>
	/// A voter counts as down once its Animator holds the Die trigger, whether or not the object
	/// has been removed yet.
	/// </summary>
	static bool Muerto(NormalGuy v) { return v.GetComponent<Animator>().triggers.Contains(Animator.StringToHash("Die")); }

	[Fact]
	public void UnTomateDerribaAlVotanteYOtroSeEmbarraEnElSuelo()
	{
		H("load EnemyTest");
		H("wait 0.5");
		NormalGuy v = Votante("ZombieSuit04");
		var bazooka = C<BazookaShoot>("Bazooka");
		H("click Bazooka BazookaShoot.Shoot");
		Assert.Same(bazooka.shootSourceAudio, bazooka.shootAudio.lastPlayed);
		Assert.Equal(0, bazooka.transform.eulerAngles.x, 2);
		Assert.Equal(new Vector3(0, 2, -10), Hay("Tomate").transform.position);
		Assert.Equal(new Vector3(0, 0, 100), Hay("Tomate").GetComponent<Rigidbody>().velocity);
		Assert.True(Hasta(() => Muerto(v), 1));
		Assert.Same(v.impactSound, v.GetComponent<AudioSource>().lastPlayed);
		float t = Time.time;
		Assert.True(Hasta(() => v == null, 6));
		Assert.Equal(5, Time.time - t, 1);
		H("wait 0.02");
		Assert.Equal(1, Hay("Fireworks").GetComponent<AudioSource>().plays);
		H("click Bazooka BazookaShoot.Shoot");
		Assert.True(Hasta(() => Hay("TomateSplash") != null, 1));
		Assert.InRange(Hay("TomateSplash").transform.position.y, 0.3f, 0.41f);
		Assert.Null(Hay("Tomate"));
		H("wait 0.02");
		Assert.Equal(1, Hay("TomateSplash").GetComponent<AudioSource>().plays);
		Assert.True(Hasta(() => Hay("TomateSplash") == null, 2.1f));
	}

	[Fact]
	public void TrasCincoTirosLosTomatesSeRellenanUnoAUno()
	{
		H("load EnemyTest");
		var bazooka = C<BazookaShoot>("Bazooka");
		List<Image> tomates = bazooka.tomatesRojos;
		int tiros = 0;
		for (int i = 0; i < 7; i++)
		{
			// Six shots half a second apart, then one after 1.9 s; counting new Tomate clones per
			// call shows that the sixth shot fires nothing and the seventh does.
			H(i < 6 ? "wait 0.5" : "wait 1.9");
			if (i == 6) Assert.All(tomates, t => Assert.True(t.fillAmount >= 1));
			int antes = EngineHost.Roots.Count(g => g.name == "Tomate(Clone)");
			bazooka.Shoot();
			tiros += EngineHost.Roots.Count(g => g.name == "Tomate(Clone)") - antes;
			// After the sixth attempt the first icon has refilled, the second is still filling and
			// the fifth is empty, so refilling runs one icon at a time.
			if (i == 5) Assert.True(tiros == 5 && tomates[0].fillAmount >= 1 && tomates[1].fillAmount < 1 && tomates[4].fillAmount == 0);
		}
		Assert.Equal(6, tiros);
		var alto = (GameObject)Object.Instantiate(bazooka.bulletPrefab, new Vector3(0, 200, 0), Quaternion.identity);
		H("wait 4.9");
		Assert.NotNull(alto);
		H("wait 0.2");
		Assert.True(alto == null);
	}

	[Fact]
	public void UnGolpeDerribaSalvoAlPriYQuitaUnVotoBuenoSiEsBueno()
	{
		H("load EnemyTest");
		C<Urna>("Urna2").votosBuenos = 2;
		C<Urna>("Urna3").votosBuenos = 1;
		NormalGuy pri = Votante("Peñabot_UV"), malo = Votante("ZombieSuit04", 30), bueno = Votante("TrajeAzul", -5);
		H("wait 0.1");
		float vel = pri.GetComponent<NavMeshAgent>().speed;
		// The voter in the Peñabot_UV suit survives the first hit, losing PenaBot and gaining half
		// again its agent speed; only the second hit gives Die.
		pri.matarMonito();
		Assert.Null(GameObject.Find("PenaBot"));
		Assert.Equal(vel * 1.5f, pri.GetComponent<NavMeshAgent>().speed);
		Assert.False(Muerto(pri));
		pri.matarMonito();
		Assert.True(Muerto(pri));
		// Hitting the TrajeAzul voter takes Urna2 from 2 good votes to 1 while Urna3 keeps its 1,
		// and the counter turns red.
		bueno.matarMonito();
		Assert.Equal(1, C<Urna>("Urna2").votosBuenos);
		Assert.Equal(1, C<Urna>("Urna3").votosBuenos);
		H("wait 0.02");
		Assert.Equal(Color.red, C<Text>("GeneralHUD/Counter").color);
		Assert.True(Hasta(() => malo.estado == NormalGuy.EstadoEnemigo.votando, 5));
		malo.matarMonito();
		H("wait 3");
		Assert.Equal(Color.green, C<Text>("GeneralHUD/Counter").color);
		Assert.Equal(0, malo.urnaObjetivoScript.votosMalos);
	}

	[Fact]
	public void SinEfectosNoSuenaNingunoPeroElGolpeAlBuenoCuesta()
	{
		H("load EnemyTest");
		// With the seed fixed at 1 and effects muted, none of the collected audio sources may have
		// played, yet removing the good voter still takes Urna2 from 1 good vote to 0.
		Random.seed = 1;
		H("wait 0.5");
		H("click GeneralAudioManager GeneralAudioManager.SwitchFXMute");
		C<Urna>("Urna2").votosBuenos = 1;
		NormalGuy malo = Votante("ZombieSuit04", 30), bueno = Votante("TrajeAzul");
		var sonidos = new List<AudioSource> { C<AudioSource>("Bazooka"), malo.GetComponent<AudioSource>(), bueno.GetComponent<AudioSource>() };
		H("click Bazooka BazookaShoot.Shoot");
		H("wait 0.5");
		H("click Bazooka BazookaShoot.Shoot");
		Assert.True(Hasta(() => Hay("TomateSplash") != null, 1));
		H("wait 0.02");
		sonidos.Add(Hay("TomateSplash").GetComponent<AudioSource>());
		Assert.True(Hasta(() => malo.estado == NormalGuy.EstadoEnemigo.huir && bueno == null, 6));
		H("wait 0.02");
		sonidos.Add(Hay("Fireworks").GetComponent<AudioSource>());
		Assert.Equal(1, malo.urnaObjetivoScript.votosMalos);
		Assert.Equal(0, C<Urna>("Urna2").votosBuenos);
		Assert.All(sonidos, s => Assert.Equal(0, s.plays));
	}
}
