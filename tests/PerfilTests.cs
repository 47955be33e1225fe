/*
 * Tests the profile scene: fields filled from PlayerPrefs, loading of the picture, the score table
 * built from Parse users, canvas switching, and the Facebook invite message. Users are created
 * directly through ParseUser sign-up, so the table's contents are known in advance.
 */
using System;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PerfilTests : Juego
{
	static Text Celda(UserInfo info, int fila, string columna) { return info.rows[fila].transform.Find(columna).GetComponent<Text>(); }

	[Fact]
	public void PerfilMuestraDatosScoresYAbreElJuego()
	{
		// Users with scores 12, 5 and 8 are expected to list in the order 12, 8, 5, which puts the
		// current player second.
		foreach (var (n, p) in new[] { ("Beto", 12), ("Ana", 5), ("Caro", 8) })
			new ParseUser { Username = n, Password = "x", ["realUserName"] = n, ["score"] = p }.SignUpAsync().Wait();
		string foto = Path.GetTempFileName();
		File.WriteAllBytes(foto, new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 200, 0, 0, 0, 200 });
		PlayerPrefs.SetString("userName", "Caro");
		PlayerPrefs.SetString("score", "8");
		PlayerPrefs.SetString("userPicture", "file://" + foto);
		H("load Perfil");
		H("wait 0.05");
		var info = C<UserInfo>("UserInfo");
		Assert.Equal("Caro", info.userNameText.text);
		Assert.Equal("8 votos", info.scoreText.text);
		Assert.False(info.buttonShare.activeSelf);
		Assert.True(Hasta(() => info.botonScores.activeSelf && info.userPicture.sprite != null, 30));
		Assert.Equal(200, info.userPicture.sprite.texture.width);
		File.Delete(foto);
		H("click UserInfo UserInfo.muestraScores");
		Assert.True(info.scoresCanvas.enabled);
		// Four rows are checked; the fourth, beyond the three users, has an empty name.
		Assert.Equal(new[] { "Beto", "Caro", "Ana", "" }, Enumerable.Range(0, 4).Select(i => Celda(info, i, "name").text));
		Assert.Equal("2", Celda(info, 1, "index").text);
		Assert.Equal("8", Celda(info, 1, "score").text);
		// Only the row matching the stored userName is bold.
		Assert.Equal(FontStyle.Bold, Celda(info, 1, "name").fontStyle);
		Assert.Equal(FontStyle.Normal, Celda(info, 0, "name").fontStyle);
		H("click UserInfo UserInfo.backToId");
		Assert.False(info.scoresCanvas.enabled);
		H("click UserInfo UserInfo.SwitchCanvas");
		Assert.False(info.idCanvas.enabled);
		Assert.True(info.instructionsCanvas.enabled);
		H("click UserInfo UserInfo.IniciaJuego");
		Assert.True(Hasta(() => Application.loadedLevelName == "EnemyTest", 1));
	}

	[Fact]
	public void EnFacebookInvitaAmigosYElMensajeSeDesvanece()
	{
		LuzEnPerfil("45");
		H("wait 0.05");
		var info = C<UserInfo>("UserInfo");
		Assert.Equal("Luz", info.userNameText.text);
		Assert.True(info.buttonShare.activeSelf);
		H("click UserInfo UserInfo.InvitaAmigos");
		H("wait 0.05");
		Assert.Equal("Invitaciones enviadas exitosamente.", info.generalPurposeText.text);
		// The message first appears in a non-white colour and fades to white within 6 seconds.
		Assert.NotEqual(Color.white, info.generalPurposeText.color);
		Assert.True(Hasta(() => info.generalPurposeText.color == Color.white, 6));
		// This variable makes the invite dialog cancel, which shows the failure text.
		Environment.SetEnvironmentVariable("FB_CANCEL_DIALOGS", "1");
		H("click UserInfo UserInfo.InvitaAmigos");
		H("wait 0.05");
		Assert.Equal("No se enviaron las invitaciones.", info.generalPurposeText.text);
		Assert.NotEqual(Color.white, info.generalPurposeText.color);
	}
}
