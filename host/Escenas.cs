// The host example's scenes, built in code as Unity would load them from the project's scene files:
// the objects, names, tags, components and inspector values that the scripts look up or take.
// Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Escenas
{
	// The projectile prefab (Rotate, Bullet, BulletBehavior); nothing in the game fires it.
	public static GameObject bala;

	/// <summary>
	/// Maps each scene name to the method that builds it; the load command and Program pass these
	/// names to EngineHost.LoadNow.
	/// </summary>
	public static void Registrar()
	{
		EngineHost.AddScene("Splash", Splash);
		EngineHost.AddScene("EnemyTest", EnemyTest);
		EngineHost.AddScene("mobileMainMenu", MobileMainMenu);
		EngineHost.AddScene("AlternativeMainMenu", AlternativeMainMenu);
		EngineHost.AddScene("AnonymouslyInstructions", AnonymouslyInstructions);
		EngineHost.AddScene("Perfil", Perfil);
		EngineHost.AddScene("MainMenu", MainMenu);
	}

	/// <summary>
	/// A null parent leaves the object at the root of the scene.
	/// </summary>
	static GameObject Obj(string nombre, GameObject padre, params Type[] componentes)
	{
		var go = new GameObject(nombre, componentes);
		if (padre != null) go.transform.parent = padre.transform;
		return go;
	}

	static GameObject UI(string nombre, GameObject padre, params Type[] componentes)
	{
		// Putting RectTransform in first gives every UI element a rect, which code such as
		// TouchLogicV2 checks to tell a screen area from the whole screen.
		return Obj(nombre, padre, componentes.Prepend(typeof(RectTransform)).ToArray());
	}

	/// <summary>
	/// Returns the same object so that placing can be chained inside other calls, as in
	/// En(Obj(...), x, 0, 15).tag.
	/// </summary>
	static GameObject En(GameObject go, float x, float y, float z)
	{
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Used for any UI component, Image, Button and Canvas as well as Text: it makes one UI object
	/// holding that component and returns the component.
	/// </summary>
	static T Texto<T>(string nombre, GameObject padre) where T : Component { return UI(nombre, padre, typeof(T)).GetComponent<T>(); }
	static Canvas Lienzo(string nombre, GameObject padre = null) { return Texto<Canvas>(nombre, padre); }
	/// <summary>
	/// Placeholder assets carry only a name; Imagen's sprite covers its whole 256 by 256 texture,
	/// pivots at its centre and has 100 pixels per unit, so it is 2.56 units wide.
	/// </summary>
	static AudioClip Sonido(string nombre) { return new AudioClip { name = nombre }; }
	static Texture2D Textura(string nombre) { return new Texture2D(256, 256) { name = nombre }; }
	static Sprite Imagen(string nombre) { return Sprite.Create(Textura(nombre), new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f), 100); }

	// What mobileMainMenu leaves behind (DontDestroyOnLoad), for a scene loaded on its own.
	static void Persistentes()
	{
		// The Find checks keep a second copy from appearing when the scene is reached after
		// mobileMainMenu, whose objects are still there.
		if (GameObject.Find("Facebook") == null) Obj("Facebook", null, typeof(MyFacebookLogIn));
		if (GameObject.Find("MobileMainMenuManager") == null) Obj("MobileMainMenuManager", null, typeof(MobileMainMenuManager));
	}

	static void Splash()
	{
		// SplashTimer takes the logo Image under the Canvas, a timer of 3.5, colours from
		// transparent white to opaque white, and mobileMainMenu as the scene name to load.
		var splash = Obj("SplashTimer", null).AddComponent<SplashTimer>();
		splash.logo = Texto<Image>("Logo", Lienzo("Canvas").gameObject);
		splash.timer = 3.5f;
		splash.startColor = new Color(1, 1, 1, 0);
		splash.endColor = Color.white;
		splash.sceneToLoad = "mobileMainMenu";
		Obj("Reporter", null, typeof(Reporter), typeof(ReporterGUI));
	}

	static void MobileMainMenu()
	{
		// This scene makes the persistent objects itself, without the Find checks that
		// Persistentes uses.
		Obj("Facebook", null, typeof(MyFacebookLogIn));
		Obj("MobileMainMenuManager", null, typeof(MobileMainMenuManager));
	}

	static void AlternativeMainMenu()
	{
		Persistentes();
		// ParseUserManager gets four canvases; the InputField's Text under NewUserCanvas is made
		// only by name and assigned to no field.
		var pum = Obj("ParseUserManager", null).AddComponent<ParseUserManager>();
		pum.idleCanvas = Lienzo("IdleCanvas");
		pum.text = Texto<Text>("Text", pum.idleCanvas.gameObject);
		pum.statusText = Texto<Text>("StatusText", pum.idleCanvas.gameObject);
		pum.newUserCanvas = Lienzo("NewUserCanvas");
		Texto<Text>("Text", UI("InputField", pum.newUserCanvas.gameObject));
		pum.playOnFbCanvas = Lienzo("PlayOnFbCanvas");
		pum.noInternetOnFBLogin = Lienzo("NoInternetOnFBLogin");
		Texto<Text>("Mensaje", pum.noInternetOnFBLogin.gameObject).text = "No se pudo entrar a Facebook";
	}

	static void AnonymouslyInstructions()
	{
		Persistentes();
		GameObject canvas = Lienzo("Canvas").gameObject;
		var instrucciones = Obj("Instrucciones", null).AddComponent<OnAnonymouslyInstructionsScript>();
		// startGame is the Button's GameObject, while the two tomato fields hold the Image
		// components.
		instrucciones.startGame = UI("StartGame", canvas, typeof(Button));
		instrucciones.tomateH = Texto<Image>("TomateH", canvas);
		instrucciones.tomateS = Texto<Image>("TomateS", canvas);
	}

	static void Perfil()
	{
		Persistentes();
		var info = Obj("UserInfo", null).AddComponent<UserInfo>();
		// The id canvas holds name, score, picture, share and scores buttons and the general text;
		// only the AJugar button sits on the instructions canvas.
		info.idCanvas = Lienzo("IdCanvas");
		info.instructionsCanvas = Lienzo("InstructionsCanvas");
		info.scoresCanvas = Lienzo("ScoresCanvas");
		GameObject id = info.idCanvas.gameObject;
		info.userNameText = Texto<Text>("UserName", id);
		info.scoreText = Texto<Text>("Score", id);
		info.userPicture = Texto<Image>("UserPicture", id);
		info.aJugar = Texto<Button>("AJugar", info.instructionsCanvas.gameObject);
		info.buttonShare = UI("ButtonShare", id, typeof(Button));
		info.generalPurposeText = Texto<Text>("GeneralPurposeText", id);
		info.botonScores = UI("BotonScores", id, typeof(Button));
		info.rows = new List<GameObject>();
		// Twenty rows, Row1 to Row20, each with index, name and score Text children, are added in
		// order, so rows[0] is Row1.
		for (int i = 0; i < 20; i++)
		{
			GameObject row = UI("Row" + (i + 1), info.scoresCanvas.gameObject);
			foreach (string hijo in new[] { "index", "name", "score" }) Texto<Text>(hijo, row);
			info.rows.Add(row);
		}
	}

	static void EnemyTest()
	{
		Persistentes();
		// A flat 200 by 200 collider serves as the ground.
		Obj("Plane", null, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(200, 0.2f, 200);
		var player = Obj("Player", null).AddComponent<SwipeRotationPlayer>();
		player.tag = "Player";
		// The player's player field points at its own transform.
		player.player = player.transform;
		player.rotateSpeed = 0.1f;

		// HUD
		GameObject hud = En(UI("GeneralHUD", null, typeof(Canvas), typeof(GeneralHUD)), 640, 360, 0);
		Texto<Text>("Counter", hud).text = "0";
		Texto<Text>("Nivel", hud).text = "Nivel 1";
		GameObject fin = UI("EndGame", hud, typeof(Canvas));
		Texto<Text>("EndMessage", fin);
		GameObject pausa = UI("PauseMenu", hud, typeof(Canvas));
		foreach (string c in new[] { "PauseButtonsCanvas", "ExitConf", "RestartConf" }) Lienzo(c, pausa);
		// Joystick is an Image inside joystickbase, which has an Image of its own.
		Texto<Image>("Joystick", UI("joystickbase", hud, typeof(Image)));
		UI("Button", hud, typeof(Button));
		GameObject arriba = UI("TopScreenButtons", hud);
		foreach (string c in new[] { "MusicToggle", "AudioToggle", "PauseToggle" }) UI(c, arriba, typeof(Toggle));
		UI("TargetImage", hud, typeof(Image)).transform.localPosition = Vector3.zero;
		GameObject barras = UI("Barras", hud);
		GameObject tomates = UI("Tomates", hud);

		// Audio
		var audio = Obj("GeneralAudioManager", null, typeof(AudioSource)).AddComponent<GeneralAudioManager>();
		audio.clickSound = Sonido("click");
		audio.lostSound = Sonido("perdiste");
		audio.newRecordSound = Sonido("nuevoRecord");
		// LevelMusic is a child of the audio manager and is marked as already playing.
		var musica = Obj("LevelMusic", audio.gameObject, typeof(AudioSource)).GetComponent<AudioSource>();
		musica.clip = Sonido("musica");
		musica.isPlaying = true;

		// Parse
		var parse = Obj("ParseManager", null).AddComponent<OnGameParseManager>();
		// All of OnGameParseManager's end-game controls sit under the EndGame canvas.
		parse.salirButton = Texto<Button>("Salir", fin);
		parse.reanudarButton = Texto<Button>("Reanudar", fin);
		parse.leyendText = Texto<Text>("Leyenda", fin);
		parse.onShareText = Texto<Text>("OnShare", fin);
		parse.userNameText = Texto<Text>("UserName", fin);
		parse.scoreText = Texto<Text>("Score", fin);
		parse.newRecordImage = UI("NewRecord", fin, typeof(Image));
		parse.shareButton = UI("Compartir", fin, typeof(Button));

		// Ballot boxes
		var gameplay = Obj("Gameplay", null).AddComponent<Gameplay>();
		gameplay.urnasObjects = new List<GameObject>();
		gameplay.urnasImages = new List<Image>();
		// Gameplay and the Parse manager share the same NewRecord object.
		gameplay.newRecordImage = parse.newRecordImage;
		gameplay.votosMalosMinimos = 5;
		// Four ballot boxes, Urna1 to Urna4, stand at x = -15, -5, 5 and 15 with z = 30 and tag
		// urna; Barra1 to Barra4 are added in the same loop, so urnasObjects[i] and urnasImages[i]
		// belong together.
		for (int i = 0; i < 4; i++)
		{
			GameObject urna = En(Obj("Urna" + (i + 1), null), -15 + 10 * i, 0, 30);
			urna.tag = "urna";
			var u = urna.AddComponent<Urna>();
			u.medioQuemada = Textura("UrnaMedioQuemada");
			u.MuyQuemada = Textura("UrnaMuyQuemada");
			GameObject modelo = Obj("Modelo", urna);
			Obj("Base", modelo);
			// Only Caja gets a renderer, holding the Urna texture; Base and CasillaVotacion are
			// empty objects.
			Obj("Caja", modelo, typeof(MeshRenderer)).renderer.material.mainTexture = Textura("Urna");
			Obj("CasillaVotacion", urna);
			gameplay.urnasObjects.Add(urna);
			gameplay.urnasImages.Add(Texto<Image>("Barra" + (i + 1), barras));
		}
		// One Salida at z = 0 and one MicroPoint at z = 15 on each side, x = -30 and x = 30,
		// tagged salida and micropoint.
		foreach (int x in new[] { -30, 30 })
		{
			En(Obj("Salida", null), x, 0, 0).tag = "salida";
			En(Obj("MicroPoint", null), x, 0, 15).tag = "micropoint";
		}

		// Voters, their entrances and the buses
		Transform votante = Votante().transform;
		// The NormalGuy prefab's transform goes to the two ground entrances at x = -20 and 20, z =
		// -5, and to every bus entrance made in Pesero.
		foreach (int x in new[] { -20, 20 }) En(Obj("Entrada", null), x, 0, -5).AddComponent<Entrada>().votante = votante;
		var peseros = Obj("PeserosManager", null).AddComponent<PeserosManager>();
		peseros.pesero1 = Pesero("Pesero1", -25, votante);
		peseros.pesero2 = Pesero("Pesero2", 25, votante);
		// Each bus's own AudioSource becomes its entry sound.
		peseros.entradaPesero1Sound = peseros.pesero1.GetComponent<AudioSource>();
		peseros.entradaPesero2Sound = peseros.pesero2.GetComponent<AudioSource>();

		// The camera and the bazooka
		GameObject camara = En(Obj("FPSCamera", null, typeof(Camera)), 0, 2, -10);
		var fps = camara.AddComponent<FPSCamera>();
		fps.speedRotationX = fps.speedRotationY = 100;
		camara.AddComponent<MouseLocker>();
		camara.AddComponent<SwipeRotation>().rotateSpeed = 0.1f;
		// The bazooka is a child of the camera at local zero, so it moves with it; its AudioSource
		// is also BazookaShoot's shootAudio.
		GameObject bazooka = Obj("Bazooka", camara, typeof(AudioSource), typeof(BazookaBehavior));
		bazooka.transform.localPosition = Vector3.zero;
		var tiro = bazooka.AddComponent<BazookaShoot>();
		tiro.shootForce = 5000;
		tiro.timeBetweenShoots = 0.2f;
		tiro.timeReload = 2;
		tiro.shootAudio = bazooka.GetComponent<AudioSource>();
		tiro.shootSourceAudio = Sonido("disparo");
		tiro.reloadSound = Sonido("recarga");
		tiro.tomatesRojos = new List<Image>();
		// Five tomato images, Tomate1 to Tomate5, go into the Tomates container in order.
		for (int i = 0; i < 5; i++) tiro.tomatesRojos.Add(Texto<Image>("Tomate" + (i + 1), tomates));
		tiro.bulletPrefab = Proyectil("Tomate", typeof(TomatoBehavior));
		// The splash decal's sound is its own AudioSource, which Mancha always adds.
		tiro.bulletPrefab.GetComponent<TomatoBehavior>().decal = Mancha("TomateSplash", typeof(TomateSplashTimer));
		tiro.bulletPrefab.GetComponent<TomatoBehavior>().decal.GetComponent<TomateSplashTimer>().jitomatazoSound = tiro.bulletPrefab.GetComponent<TomatoBehavior>().decal.GetComponent<AudioSource>();

		bala = Proyectil("Bala", typeof(Rotate), typeof(Bullet), typeof(BulletBehavior));
		// The Bala prefab flies without gravity and leaves the Marca decal; it is kept in the
		// static field bala.
		bala.GetComponent<Rigidbody>().useGravity = false;
		bala.GetComponent<Bullet>().decal = Mancha("Marca");
	}

	static GameObject Proyectil(string nombre, params Type[] scripts)
	{
		// Every projectile gets a Rigidbody and a 0.3 cube BoxCollider ahead of its scripts, and
		// what EngineHost.Prefab gives back is returned.
		GameObject p = Obj(nombre, null, new[] { typeof(Rigidbody), typeof(BoxCollider) }.Concat(scripts).ToArray());
		p.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		return EngineHost.Prefab(p);
	}

	static GameObject Mancha(string nombre, params Type[] scripts)
	{
		// Every decal gets an AudioSource and a MeshRenderer ahead of its scripts.
		return EngineHost.Prefab(Obj(nombre, null, new[] { typeof(AudioSource), typeof(MeshRenderer) }.Concat(scripts).ToArray()));
	}

	static GameObject Votante()
	{
		GameObject v = Obj("NormalGuy", null, typeof(NavMeshAgent), typeof(Animator), typeof(AudioSource), typeof(BoxCollider));
		v.tag = "votante";
		var box = v.GetComponent<BoxCollider>();
		box.center = new Vector3(0, 1, 0);
		// A 2 by 2 by 2 box centred at y = 1 spans y 0 to 2, so the collider stands on the ground.
		box.size = new Vector3(2, 2, 2);
		GameObject cabeza = v;
		// Each bone is made a child of the previous one, giving an eight-level chain; the three
		// head objects hang off the last bone, Base HeadNub.
		foreach (string hueso in new[] { "HeroBase_01", "Base", "Base Pelvis", "Base Spine", "Base Spine1", "Base Neck", "Base Head", "Base HeadNub" })
			cabeza = Obj(hueso, cabeza);
		foreach (string c in new[] { "pejecabello", "Uknown", "PenaBot" }) Obj(c, cabeza);
		Obj("FootIndicator", v, typeof(MeshRenderer));
		GameObject indicador = UI("IndicatorCanvas", v, typeof(Canvas));
		UI("goodIndicatorImage", indicador, typeof(Image));
		UI("badIndicatorImage", indicador, typeof(Image));
		GameObject malla = Obj("Mesh", v, typeof(MeshRenderer), typeof(MagicaRopa));
		var guy = v.AddComponent<NormalGuy>();
		guy.meshDePersonaje = malla.transform;
		// Textura runs once per name, so Peñabot_UV, found in both lists, is two separate
		// textures.
		guy.ropas = new[] { "TrajeAzul", "TrajeGris", "TrajeCafe", "Vestido", "Peñabot_UV" }.Select(Textura).ToList();
		guy.ropasMalas = new[] { "ZombieSuit04", "ZombieSuit01", "Peñabot_UV" }.Select(Textura).ToList();
		guy.goodVoteSound = Sonido("votoBueno");
		guy.badVoteSound = Sonido("votoMalo");
		guy.impactSound = Sonido("impacto");
		guy.impactGoodGuySound = Sonido("impactoBueno");
		// The fireworks are a prefab of their own, and NormalGuy keeps only its transform.
		guy.fireworks = EngineHost.Prefab(Obj("Fireworks", null, typeof(AudioSource), typeof(FireworksBehavior))).transform;
		return EngineHost.Prefab(v);
	}

	static GameObject Pesero(string nombre, float x, Transform votante)
	{
		// A bus stands at (x, 0, 15) with two entrances at the same x and z = 12 and z = 18, both
		// with spawning turned off.
		GameObject pesero = En(Obj(nombre, null, typeof(MeshRenderer), typeof(Animator), typeof(AudioSource)), x, 0, 15);
		for (int i = 0; i < 2; i++)
		{
			var entrada = En(Obj("Entrada" + (i + 1), pesero), x, 0, 12 + 6 * i).AddComponent<Entrada>();
			entrada.votante = votante;
			entrada.spawnEnabled = false;
		}
		return pesero;
	}

	static void MainMenu()
	{
		var menu = Obj("MainMenuManager", null).AddComponent<MainMenuManager>();
		menu.MainMenuCanvas = Lienzo("MainMenuCanvas").gameObject;
		UI("Jugar", menu.MainMenuCanvas, typeof(Button));
		UI("Registrar", menu.MainMenuCanvas, typeof(Button));
		menu.LoadingScreenCanvas = Lienzo("LoadingScreenCanvas").gameObject;
		menu.TeclearNombreCanvas = Lienzo("TeclearNombreCanvas").gameObject;
		Texto<Text>("Text", UI("InputField", menu.TeclearNombreCanvas));
		menu.ScoresCanvas = Lienzo("ScoresCanvas").gameObject;
		menu.perfilCAnvas = Lienzo("perfilCAnvas").gameObject;

		var login = Obj("LogInManager", null).AddComponent<LogInManager>();
		login.nombreFbPerfil = Texto<Text>("Nombre", menu.perfilCAnvas);
		login.fotoFbPerfil = Texto<Image>("Foto", menu.perfilCAnvas);
		login.scoreFbPerfil = Texto<Text>("Score", menu.perfilCAnvas);
		login.ScoreContainers = new GameObject[16];
		// Sixteen score places, Lugar1 to Lugar16, each an Image with Lugar, Nombre and Puntos
		// Text children, fill ScoreContainers in order.
		for (int i = 0; i < 16; i++)
		{
			login.ScoreContainers[i] = UI("Lugar" + (i + 1), menu.ScoresCanvas, typeof(Image));
			foreach (string hijo in new[] { "Lugar", "Nombre", "Puntos" }) Texto<Text>(hijo, login.ScoreContainers[i]);
		}

		// In this scene the Facebook object also carries FacebookLogin and is made without a Find
		// check.
		Obj("Facebook", null, typeof(FacebookLogin), typeof(MyFacebookLogIn));
		var perfil = Obj("UserProfile", null).AddComponent<ChangeUserProfileInfo>();
		perfil.profilePicture = UI("Foto", perfil.gameObject, typeof(Image));
		perfil.userInfo = UI("Info", perfil.gameObject, typeof(Text));
		perfil.FBButton = UI("FBButton", perfil.gameObject, typeof(Image));
		// Index 0 holds the FBEntrar sprite and index 1 the FBSalir sprite.
		perfil.FBSprites = new[] { Imagen("FBEntrar"), Imagen("FBSalir") };
		perfil.FBDefaultPhoto = Imagen("FotoDefault");
		// These two canvases are made only by name.
		Lienzo("2_MenuCanvas");
		Lienzo("1_FB");
		Obj("MainMenuAudioManager", null, typeof(AudioSource), typeof(MainMenuAudioManager), typeof(dontDestroy)).GetComponent<MainMenuAudioManager>().clickSound = Sonido("click");
		Obj("MobileMainMenuManager", null, typeof(MobileMainMenuManager));
	}
}
