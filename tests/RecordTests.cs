/*
 * Covers record handling at the end of an EnemyTest game: anonymous records kept in PlayerPrefs,
 * Facebook records saved to a Parse user, and sharing with and without publish permission.
 * GuardaNewScore is clicked with a score; a higher score plays the record sound and shows the
 * record image, while a lower one plays the losing sound. Juega and JuegaEnFacebookConRecord4 load
 * the scene and return its ParseManager.
 */
using System;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordTests : Juego
{
	static OnGameParseManager Juega()
	{
		H("load EnemyTest");
		H("wait 0.05");
		return C<OnGameParseManager>("ParseManager");
	}

	// EnemyTest on Facebook for a Parse user whose record is 4.
	static OnGameParseManager JuegaEnFacebookConRecord4()
	{
		// This is the only user, so the later ParseUser.Query.FirstAsync reads it back.
		new ParseUser { Username = "u1", Password = "x", ["realUserName"] = "Luz", ["score"] = 4 }.SignUpAsync().Wait();
		H("load EnemyTest");
		// The flag is set after the load but before any frame runs, so the manager starts in
		// Facebook mode and shows this user's record of 4.
		H("set Facebook MyFacebookLogIn.onFacebookCanvas true");
		H("wait 0.05");
		return C<OnGameParseManager>("ParseManager");
	}

	[Fact]
	public void NuevoRecordSuenaMuestraImagenYSeGuarda()
	{
		PlayerPrefs.SetInt("localScore", 5);
		PlayerPrefs.SetString("localUserName", "Ana");
		H("load EnemyTest");
		// In anonymous play the record and name come from the localScore and localUserName prefs
		// set above.
		H("set MobileMainMenuManager MobileMainMenuManager.playAnonymously true");
		H("wait 0.05");
		var pm = C<OnGameParseManager>("ParseManager");
		Assert.Equal("Record: 5 votos", pm.scoreText.text);
		Assert.Equal("Ana", pm.userNameText.text);
		Assert.False(pm.shareButton.activeSelf);
		// 8 beats 5, so the record path runs and localScore is already 8 when the click returns;
		// the exit and resume buttons appear after a short wait.
		H("click ParseManager OnGameParseManager.GuardaNewScore 8");
		Assert.Equal("nuevoRecord", C<AudioSource>("GeneralAudioManager").lastPlayed.name);
		Assert.True(pm.newRecordImage.GetComponent<Image>().enabled);
		Assert.Equal(8, PlayerPrefs.GetInt("localScore"));
		H("wait 0.05");
		Assert.True(pm.salirButton.enabled && pm.reanudarButton.enabled);
	}

	[Fact]
	public void EnFacebookElRecordVaAParseYUnoMenorPierde()
	{
		var pm = JuegaEnFacebookConRecord4();
		Assert.Equal("Record: 4 votos", pm.scoreText.text);
		Assert.Equal("Luz", pm.userNameText.text);
		H("click ParseManager OnGameParseManager.GuardaNewScore 6");
		// On Facebook the save does not finish at once: the exit button stays disabled until Parse
		// answers.
		Assert.False(pm.salirButton.enabled);
		Assert.True(Hasta(() => pm.salirButton.enabled, 30));
		Assert.Equal(6, ParseUser.Query.FirstAsync().Result["score"]);
		// The reloaded scene shows the new record of 6.
		pm = Juega();
		Assert.Equal("Record: 6 votos", pm.scoreText.text);
		// 2 is below 6, so the losing sound plays, no record image shows, and the stored score
		// string stays "6".
		H("click ParseManager OnGameParseManager.GuardaNewScore 2");
		Assert.Equal("perdiste", C<AudioSource>("GeneralAudioManager").lastPlayed.name);
		Assert.False(pm.newRecordImage.GetComponent<Image>().enabled);
		Assert.True(pm.salirButton.enabled && pm.reanudarButton.enabled);
		Assert.Equal("6", PlayerPrefs.GetString("score"));
	}

	[Fact]
	public void CompartePidiendoPermisoYDespuesDeUnaVez()
	{
		LuzEnPerfil("46");
		OnGameParseManager pm = Juega();
		Assert.True(pm.shareButton.activeSelf);
		// Each log-in signs in the account FB_USER_ID names: the first share asks, the second does not.
		Environment.SetEnvironmentVariable("FB_USER_ID", "47");
		H("click ParseManager OnGameParseManager.ChecaPermisoPublish");
		H("wait 0.05");
		Assert.Equal("47", FB.UserId);
		Assert.Equal("Se realizo tu publicacion exitosamente", pm.onShareText.text);
		Assert.True(pm.onShareText.color.a > 0.9f);
		// The confirmation starts nearly opaque and fades to transparent within 6 seconds.
		Assert.True(Hasta(() => pm.onShareText.color.a < 0.001f, 6));
		Environment.SetEnvironmentVariable("FB_USER_ID", "48");
		pm = Juega();
		H("click ParseManager OnGameParseManager.ChecaPermisoPublish");
		H("wait 0.05");
		Assert.Equal("Se realizo tu publicacion exitosamente", pm.onShareText.text);
		// The second share needs no new log-in, so the user id stays 47 even though FB_USER_ID now
		// names 48.
		Assert.Equal("47", FB.UserId);
	}

	[Fact]
	public void SinSesionDeFacebookNoSeComparte()
	{
		var pm = JuegaEnFacebookConRecord4();
		H("click ParseManager OnGameParseManager.ChecaPermisoPublish");
		H("wait 0.05");
		// Without a Facebook session the share fails with its own message, which fades the same
		// way.
		Assert.Equal("No fue posible compartir tu publicacion", pm.onShareText.text);
		Assert.True(Hasta(() => pm.onShareText.color.a < 0.001f, 6));
	}
}
