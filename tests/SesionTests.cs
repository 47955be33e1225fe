/*
 * Exercises the alternative main menu's account flows on Parse: registering a name for a device, a
 * device account that plays on Facebook, a failed log-in, and linking Facebook to a new or
 * existing device account. Usuario looks up the first Parse user with a given deviceId, and each
 * test's DEVICE_ID decides which account the menu finds.
 */
using System;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SesionTests : Juego
{
	static ParseUser Usuario(string dispositivo) { return ParseUser.Query.WhereEqualTo("deviceId", dispositivo).FirstAsync().Result; }

	[Fact]
	public void RegistraUnNombreYAbrePerfil()
	{
		Environment.SetEnvironmentVariable("DEVICE_ID", "tel-1");
		H("load AlternativeMainMenu");
		H("wait 0.05");
		// A device with no Parse user gets the new-user canvas and not the idle one.
		Assert.True(Hasta(() => C<Canvas>("NewUserCanvas").enabled, 30));
		Assert.False(C<Canvas>("IdleCanvas").enabled);
		// Registering while the input is still empty creates no user.
		H("click ParseUserManager ParseUserManager.RegistrarNuevoUsuario");
		H("wait 0.5");
		Assert.Empty(ParseUser.Query.FindAsync().Result);
		H("set NewUserCanvas/InputField/Text Text.text Ana");
		H("click ParseUserManager ParseUserManager.RegistrarNuevoUsuario");
		Assert.True(Hasta(() => Application.loadedLevelName == "Perfil", 30));
		H("wait 0.05");
		Assert.Equal("Ana", C<Text>("UserName").text);
		Assert.Equal("0 votos", C<Text>("Score").text);
		ParseUser u = Usuario("tel-1");
		Assert.Equal("Ana", u["realUserName"]);
		// A new registration starts at score 0 and keeps the typed name in realUserName.
		Assert.Equal(0, u["score"]);
		// Loading the menu again on the same device goes straight to the profile and does not add
		// a second user.
		H("load AlternativeMainMenu");
		Assert.True(Hasta(() => Application.loadedLevelName == "Perfil", 30));
		Assert.Single(ParseUser.Query.FindAsync().Result);
	}

	[Fact]
	public void CuentaDeFacebookJuegaAllaOSinConexion()
	{
		// Device tel-2 belongs to user fb-77, and the test expects the play-on-Facebook canvas for
		// it; tel-3's user has a different password.
		new ParseUser { Username = "fb-77", Password = "x", ["deviceId"] = "tel-2" }.SignUpAsync().Wait();
		new ParseUser { Username = "tel-3", Password = "otra", ["deviceId"] = "tel-3" }.SignUpAsync().Wait();
		Environment.SetEnvironmentVariable("DEVICE_ID", "tel-2");
		H("load AlternativeMainMenu");
		H("wait 0.05");
		Assert.True(Hasta(() => C<Canvas>("PlayOnFbCanvas").enabled, 30));
		Assert.False(C<Canvas>("NewUserCanvas").enabled);
		H("click ParseUserManager ParseUserManager.JuegaEnFacebook");
		Assert.Contains(EngineHost.calls, c => c.StartsWith("OpenURL https://apps.facebook.com/"));
		// JugarSinConexion falls back to anonymous play in the instructions scene.
		H("click ParseUserManager ParseUserManager.JugarSinConexion");
		H("wait 0.05");
		Assert.Equal("AnonymouslyInstructions", Application.loadedLevelName);
		Assert.True(C<MobileMainMenuManager>("MobileMainMenuManager").playAnonymously);
		// The device's account has another password: its log-in fails and the new-user screen shows.
		Environment.SetEnvironmentVariable("DEVICE_ID", "tel-3");
		H("load AlternativeMainMenu");
		H("wait 0.05");
		Assert.True(Hasta(() => C<Canvas>("NewUserCanvas").enabled, 30));
	}

	[Fact]
	public void EnFacebookCanceladoReintentaYCreaUsuario()
	{
		Environment.SetEnvironmentVariable("DEVICE_ID", "tel-4");
		EnFacebook();
		// No FB_USER_ID is set, so the Facebook log-in fails and the menu shows the no-internet
		// canvas.
		Assert.True(Hasta(() => Application.loadedLevelName == "AlternativeMainMenu" && C<Canvas>("NoInternetOnFBLogin").enabled, 30));
		Assert.False(C<Canvas>("IdleCanvas").enabled);
		Environment.SetEnvironmentVariable("FB_USER_ID", "42");
		Environment.SetEnvironmentVariable("FB_USER_NAME", "Luz");
		// Retrying once an id is set creates a linked Parse user at score 0, and copies the name,
		// the score and a picture URL built from the id into PlayerPrefs.
		H("click ParseUserManager ParseUserManager.FBLogInReintentar");
		Assert.True(Hasta(() => Application.loadedLevelName == "Perfil", 30));
		ParseUser u = Usuario("tel-4");
		Assert.True(ParseFacebookUtils.IsLinked(u));
		Assert.Equal("Luz", u["realUserName"]);
		Assert.Equal(0, u["score"]);
		Assert.Equal("Luz", PlayerPrefs.GetString("userName"));
		Assert.Equal("0", PlayerPrefs.GetString("score"));
		Assert.Equal("https://graph.facebook.com/42/picture?type=large", PlayerPrefs.GetString("userPicture"));
	}

	[Fact]
	public void EnFacebookEnlazaLaCuentaDelDispositivoYGuardaElMejorScore()
	{
		new ParseUser { Username = "tel-5", Password = "x", ["deviceId"] = "tel-5", ["realUserName"] = "Ana", ["score"] = 7 }.SignUpAsync().Wait();
		Environment.SetEnvironmentVariable("DEVICE_ID", "tel-5");
		// When linked, the existing device account keeps its score of 7 while its name changes to
		// the Facebook name.
		LuzEnPerfil("43");
		ParseUser u = Usuario("tel-5");
		Assert.True(ParseFacebookUtils.IsLinked(u));
		Assert.Equal("Luz", u["realUserName"]);
		Assert.Equal(7, u["score"]);
		Assert.Equal("7", PlayerPrefs.GetString("score"));
		// Linked already: it logs in; a higher local score goes to Parse, a lower one takes Parse's.
		PlayerPrefs.SetInt("localScore", 9);
		H("load AlternativeMainMenu");
		Assert.True(Hasta(() => Application.loadedLevelName == "Perfil", 30));
		Assert.Equal(9, Usuario("tel-5")["score"]);
		// A local score of 2, below Parse's 9, is replaced by 9.
		PlayerPrefs.SetInt("localScore", 2);
		H("load AlternativeMainMenu");
		Assert.True(Hasta(() => Application.loadedLevelName == "Perfil", 30));
		Assert.Equal(9, PlayerPrefs.GetInt("localScore"));
	}
}
