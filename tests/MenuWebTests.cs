/*
 * Drives the web main menu from start to finish: canvas switching, name registration, score
 * listing and record upload, the Facebook branch, and behaviour with the scores server stopped.
 * Visible reports which canvases are enabled, Db runs one DBConnection coroutine to its end by
 * stepping frames, and Lugares reads the first score rows as text. The server is started once for
 * the whole run, so rows left by earlier tests remain unless a test calls ClearTable first.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuWebTests : Juego
{
	/// <summary>
	/// The order matters: swapScene i is expected to show lienzos[i], so index 0 is the main canvas
	/// and index 4 the loading screen.
	/// </summary>
	static readonly string[] lienzos = { "MainMenuCanvas", "TeclearNombreCanvas", "perfilCAnvas", "ScoresCanvas", "LoadingScreenCanvas" };

	/// <summary>
	/// Joins the names of the enabled canvases with commas, so one visible canvas yields just its
	/// name and none yields an empty string.
	/// </summary>
	static string Visible() { return string.Join(",", lienzos.Where(n => C<Canvas>(n).enabled)); }

	// A call of a DBConnection of our own on the scores table, run to its end from a behaviour.
	static DBConnection Db(Func<DBConnection, IEnumerator> llamada)
	{
		var db = new DBConnection("http://scores.example/juego");
		db.SetParameters("localhost", "DB_USER", "DB_PASSWORD", "DB_NAME");
		// These four columns match the four caret-separated fields read back in queryResult: name,
		// score, device id and Facebook id.
		db.SetTable("usuarios", new[] { "nombre", "puntuacion", "deviceId", "facebookId" });
		// A bare MonoBehaviour on a new GameObject serves only to run coroutines; fin is set once
		// the inner call finishes, and Hasta stops stepping as soon as it is set, or after 60
		// seconds of game time (3600 frames).
		var mb = new GameObject("Db").AddComponent<MonoBehaviour>();
		bool fin = false;
		IEnumerator Corre() { yield return mb.StartCoroutine(llamada(db)); fin = true; }
		mb.StartCoroutine(Corre());
		Hasta(() => fin, 60);
		// The connection is returned so callers can read queryResult, imagen or errorDeConexion;
		// if Hasta timed out it is returned unfinished.
		return db;
	}

	static string Lugares(int n)
	{
		// For each of the first n score containers, joins the text of its first three children
		// with spaces, then joins the containers with "|". An empty container reads as two spaces,
		// and "#1", a name and "0" read as "#1 name 0".
		return string.Join("|", C<LogInManager>("LogInManager").ScoreContainers.Take(n).Select(c => string.Join(" ", Enumerable.Range(0, 3).Select(k => c.transform.GetChild(k).GetComponent<Text>().text))));
	}

	/// <summary>
	/// Juego's constructor runs first and clears these variables, so every test here starts with
	/// this Facebook name and email.
	/// </summary>
	public MenuWebTests()
	{
		Environment.SetEnvironmentVariable("FB_USER_NAME", "Ana Face");
		Environment.SetEnvironmentVariable("FB_USER_EMAIL", "ana@correo");
	}

	[Fact]
	public void MenuWebMuestraUnLienzoYAbreElJuego()
	{
		H("load MainMenu");
		H("wait 0.2");
		// With no stored registration the menu opens on the name-entry canvas.
		Assert.Equal("TeclearNombreCanvas", Visible());
		Assert.True(GameObject.Find("MainMenuCanvas/Jugar").activeSelf);
		// Steps through canvas indexes 0 to 4 and checks that exactly the matching canvas is
		// enabled each time.
		for (int i = 0; i < 5; i++)
		{
			H("click MainMenuManager MainMenuManager.swapScene " + i);
			Assert.Equal(lienzos[i], Visible());
		}
		H("wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		H("click MainMenuManager MainMenuManager.StartNow");
		Assert.True(Hasta(() => Application.loadedLevelName == "EnemyTest", 1));
	}

	[Fact]
	public void EnFacebookEmpiezaEnElPerfilSinJugarYStartGameCarga()
	{
		H("load MainMenu");
		// Setting the flag before any frames run makes the menu open on the profile and remove the
		// Jugar button.
		H("set MainMenuManager MainMenuManager.onFacebookCanvas true");
		H("wait 0.2");
		Assert.Equal("perfilCAnvas", Visible());
		Assert.Null(GameObject.Find("MainMenuCanvas/Jugar"));
		H("click MainMenuManager MainMenuManager.swapScene 0");
		// StartGame shows the loading canvas at once, but the scene stays MainMenu until StartNow
		// is clicked.
		H("click MainMenuManager MainMenuManager.StartGame");
		Assert.Equal("LoadingScreenCanvas", Visible());
		H("wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		H("click MainMenuManager MainMenuManager.StartNow");
		Assert.True(Hasta(() => Application.loadedLevelName == "EnemyTest", 1));
	}

	[Fact]
	public void RegistraUnNombreYAlVolverAbrePerfil()
	{
		// Emptying the shared table means the score list below holds only this registration.
		Db(d => d.ClearTable());
		Environment.SetEnvironmentVariable("DEVICE_ID", "disp-ana");
		H("load MainMenu");
		H("wait 0.5");
		H("set TeclearNombreCanvas/InputField/Text Text.text Ana");
		H("click LogInManager LogInManager.startRegistrarUsuario TeclearNombreCanvas/InputField/Text");
		Assert.True(Hasta(() => C<LogInManager>("LogInManager").hayRegistro, 60));
		Assert.Equal("0 votos", C<Text>("perfilCAnvas/Score").text);
		C<LogInManager>("LogInManager").startDownloadingScores();
		// The expected text has an empty first container, with the new player in the second one at
		// 0 votes.
		Assert.True(Hasta(() => Lugares(2) == "  |#1 Ana 0", 60));
		// A name-only registration stores "sinFace" in the Facebook id field.
		Assert.Equal("Ana^0^disp-ana^sinFace", Db(d => d.SelectRow("deviceId", "disp-ana")).queryResult);
		// A score of 5 beats the stored 0 and is accepted; the server update arrives later, so the
		// row is polled for it.
		Assert.True(C<LogInManager>("LogInManager").checarScore(5));
		Assert.True(Hasta(() => Db(d => d.SelectRow("deviceId", "disp-ana")).queryResult == "Ana^5^disp-ana^sinFace", 10));

		// Reset gives a fresh engine but leaves the server's table alone, so loading again with
		// the same DEVICE_ID finds the row and goes straight to the profile.
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("DEVICE_ID", "disp-ana");
		H("load MainMenu");
		Assert.True(Hasta(() => Visible() == "perfilCAnvas", 60));
		Assert.Equal("Ana", C<Text>("perfilCAnvas/Nombre").text);
		Assert.Equal("5 votos", C<Text>("perfilCAnvas/Score").text);
	}

	[Fact]
	public void PuntuacionesOrdenanAlJugadorYSoloSubeUnRecordMayor()
	{
		Db(d => d.ClearTable());
		// Five rows with distinct scores give a known ranking, with the player third at 10.
		foreach (var (n, p) in new[] { ("Uno", 30), ("Dos", 20), ("Ana", 10), ("Cuatro", 5), ("Cinco", 1) })
			Db(d => d.InsertQuery(n, p, "d-" + n, "sinFace"));
		Environment.SetEnvironmentVariable("DEVICE_ID", "d-Ana");
		H("load MainMenu");
		var login = C<LogInManager>("LogInManager");
		Assert.True(Hasta(() => login.hayRegistro, 60));
		login.startDownloadingScores();
		Assert.True(Hasta(() => Lugares(5) == "#1 Uno 30|#2 Dos 20|#3 Ana 10|#4 Cuatro 5|#5 Cinco 1", 60));
		// The player's own container is tinted half-transparent red, which is index 2 for third
		// place.
		Assert.Equal(new Color(1, 0, 0, 0.5f), login.ScoreContainers[2].GetComponent<Image>().color);

		// 25 beats the stored 10 and is accepted; 3 is then below 25 and rejected, so the profile
		// stays at 25.
		Assert.True(login.checarScore(25));
		Assert.False(login.checarScore(3));
		Assert.Equal("25 votos", C<Text>("perfilCAnvas/Score").text);
		Assert.True(Hasta(() => Db(d => d.SelectRow("deviceId", "d-Ana")).queryResult == "Ana^25^d-Ana^sinFace", 10));
		login.startDownloadingScores();
		// After the upload the player moves up to second, between 30 and 20, and the tint moves
		// with them to index 1.
		Assert.True(Hasta(() => Lugares(5) == "#1 Uno 30|#2 Ana 25|#3 Dos 20|#4 Cuatro 5|#5 Cinco 1", 60));
		Assert.Equal(new Color(1, 0, 0, 0.5f), login.ScoreContainers[1].GetComponent<Image>().color);
	}

	[Fact]
	public void SinServidorMarcaErrorYSigueEnElMenu()
	{
		// With the shared server stopped every request fails; finally restarts it on the same port
		// so the proxy variables still reach it in later tests.
		DetieneServidor();
		try
		{
			H("load MainMenu");
			var login = C<LogInManager>("LogInManager");
			Assert.True(Hasta(() => login.errorDeConexion, 60));
			H("set TeclearNombreCanvas/InputField/Text Text.text Ana");
			H("click LogInManager LogInManager.startRegistrarUsuario TeclearNombreCanvas/InputField/Text");
			login.startDownloadingScores();
			H("wait 1");
			// Neither the failed registration nor the failed download changes state: there is no
			// registration, the name canvas is still shown and the first row is empty.
			Assert.True(login.errorDeConexion);
			Assert.False(login.hayRegistro);
			Assert.Equal("TeclearNombreCanvas", Visible());
			Assert.Equal("  ", Lugares(1));
			// Each DBConnection operation must set errorDeConexion on its own while the server is
			// down.
			foreach (Func<DBConnection, IEnumerator> f in new Func<DBConnection, IEnumerator>[] { d => d.SelectRow("deviceId", "x"), d => d.UpdateQuery(new object[] { "A", 1, "x", "y" }, "deviceId", "x", "facebookId", "y"), d => d.DeleteRowQuery("deviceId", "x"), d => d.ClearTable() })
				Assert.True(Db(f).errorDeConexion);
		}
		finally { IniciaServidor(puerto); }
	}

	[Fact]
	public void DBConnectionBorraLimpiaSubeEnviaYDescarga()
	{
		// These rows are not cleared first; the assertions only read their own device ids until
		// ClearTable runs.
		Db(d => d.InsertQuery("Uno", 1, "db-1", "sinFace"));
		Db(d => d.InsertQuery("Dos", 2, "db-2", "sinFace"));
		Assert.Equal("Uno^1^db-1^sinFace", Db(d => d.SelectRow("deviceId", "db-1")).queryResult);
		Db(d => d.DeleteRowQuery("deviceId", "db-1"));
		Assert.Equal("", Db(d => d.SelectRow("deviceId", "db-1")).queryResult);
		Assert.Equal("Dos^2^db-2^sinFace", Db(d => d.SelectRow("deviceId", "db-2")).queryResult);
		Db(d => d.ClearTable());
		Assert.Equal("", Db(d => d.SelectAll()).queryResult);

		// The temp path loses its leading slash to serve as the upload name and gets it back for
		// local file access; the download's second argument is true for the local path and false
		// for the server name.
		string archivo = Path.GetTempFileName().TrimStart('/');
		File.WriteAllBytes("/" + archivo, new byte[] { 1, 2, 3 });
		Db(d => d.UploadFileCo(archivo));
		Assert.Equal(new byte[] { 1, 2, 3 }, Db(d => d.DownloadImageDontWrite("/" + archivo, true)).imagen.EncodeToPNG());
		// The local file is deleted before the next download, so the second read can only come
		// from the uploaded copy.
		File.Delete("/" + archivo);
		Texture2D imagen = Db(d => d.DownloadImageDontWrite(archivo, false)).imagen;
		Assert.Equal(new byte[] { 1, 2, 3 }, imagen.EncodeToPNG());
		// Uploads the downloaded texture again under a new name; the next download fetches it as
		// "copia.png".
		Db(d => d.UploadImageCo("copia", imagen, "http://scores.example/juego/upload.php"));
		Assert.Equal(new byte[] { 1, 2, 3 }, Db(d => d.DownloadImageDontWrite("copia.png", false)).imagen.EncodeToPNG());
		// A missing file is reported through errorDeConexion and not as a logged exception, which
		// Dispose would count as a failure.
		Assert.True(Db(d => d.DownloadImageDontWrite("nada.png", false)).errorDeConexion);

		// Console output is captured while the mail call runs so its printed line can be checked;
		// the original writer is put back before asserting.
		TextWriter consola = Console.Out;
		var salida = new StringWriter();
		Console.SetOut(salida);
		Db(d => d.enviarCorreo("ana@correo", "Hola", "Un mensaje"));
		Console.SetOut(consola);
		Assert.Contains("to: ana@correo | subject: Hola | Un mensaje", salida.ToString());
	}

	[Fact]
	public void EnFacebookEntraMuestraPerfilRegistraConFotoYSale()
	{
		Db(d => d.ClearTable());
		Environment.SetEnvironmentVariable("FB_USER_ID", "fb-ana");
		Environment.SetEnvironmentVariable("DEVICE_ID", "d-fb");
		H("load MainMenu");
		H("set MainMenuManager MainMenuManager.onFacebookCanvas true");
		var perfil = C<ChangeUserProfileInfo>("UserProfile");
		Assert.True(Hasta(() => C<LogInManager>("LogInManager").hayRegistro, 60));
		Assert.Equal("Ana Face", C<Text>("UserProfile/Info").text);
		Assert.Same(perfil.FBSprites[1], C<Image>("UserProfile/FBButton").sprite);
		Assert.Same(FacebookLogin.fbimage, C<Image>("UserProfile/Foto").sprite.texture);
		Assert.Equal("Ana Face^0^d-fb^fb-ana", Db(d => d.SelectRow("facebookId", "fb-ana")).queryResult);
		// The Facebook registration also stores a picture named after the device id with ".png"
		// twice.
		Assert.False(Db(d => d.DownloadImageDontWrite("d-fb.png.png", false)).errorDeConexion);
		C<LogInManager>("LogInManager").startDownloadingScores();
		Assert.True(Hasta(() => Lugares(2) == "  |#1 Ana Face 0", 60));

		// Clicking the button while logged in logs out and resets the info text, the button sprite
		// and the photo.
		H("click UserProfile ChangeUserProfileInfo.ChangeLogStatus");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("Usuario no registrado", C<Text>("UserProfile/Info").text);
		Assert.Same(perfil.FBSprites[0], C<Image>("UserProfile/FBButton").sprite);
		Assert.Same(perfil.FBDefaultPhoto, C<Image>("UserProfile/Foto").sprite);
	}

	[Fact]
	public void EnFacebookRechazaElSegundoClicYRegistraUnaVezPorCuenta()
	{
		Environment.SetEnvironmentVariable("DEVICE_ID", "d-fb1");
		H("load MainMenu");
		H("set MainMenuManager MainMenuManager.onFacebookCanvas true");
		H("wait 0.2");
		var perfil = C<ChangeUserProfileInfo>("UserProfile");
		Assert.False(FB.IsLoggedIn);
		Assert.Same(perfil.FBSprites[0], C<Image>("UserProfile/FBButton").sprite);
		Environment.SetEnvironmentVariable("FB_USER_ID", "fb-dos");
		// The second call comes while the first log-in is still pending; the test expects only one
		// registration for this Facebook id.
		perfil.ChangeLogStatus();
		perfil.ChangeLogStatus();
		Assert.True(Hasta(() => C<LogInManager>("LogInManager").hayRegistro, 60));
		H("wait 0.5");
		Assert.Equal("Ana Face^0^d-fb1^fb-dos", Db(d => d.SelectRow("facebookId", "fb-dos")).queryResult);

		// The same Facebook account on a new device: the later score update expects the existing
		// row to carry the new device id.
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("DEVICE_ID", "d-fb2");
		H("load MainMenu");
		H("set MainMenuManager MainMenuManager.onFacebookCanvas true");
		Assert.True(Hasta(() => C<Text>("UserProfile/Info").text == "Ana Face", 60));
		Assert.Equal("ana@correo", FacebookLogin.fbemail);
		H("click MainMenuManager MainMenuManager.swapScene 0");
		Assert.True(Hasta(() => Visible() == "perfilCAnvas", 60));
		Assert.True(C<LogInManager>("LogInManager").checarScore(7));
		Assert.True(Hasta(() => Db(d => d.SelectRow("facebookId", "fb-dos")).queryResult == "Ana Face^7^d-fb2^fb-dos", 10));
	}

	[Fact]
	public void FueraDeFacebookElBotonAbreLaPaginaDeLaApp()
	{
		Environment.SetEnvironmentVariable("FB_USER_ID", "fb-fuera");
		H("load MainMenu");
		H("wait 0.2");
		H("click UserProfile ChangeUserProfileInfo.ChangeLogStatus");
		H("wait 0.2");
		Assert.False(FB.IsLoggedIn);
		// Outside the Facebook canvas the button does not log in; EngineHost.calls records the
		// OpenURL the host received instead.
		Assert.Contains(EngineHost.calls, c => c.StartsWith("OpenURL https://apps.facebook.com/"));
	}
}
