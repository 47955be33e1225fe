/*
 * Exercises the level's input and menus: joystick drags and touches that turn the camera and
 * player, the pause menu with its exit and restart confirmations, the end screen, and the music
 * and click sounds. Each test starts from EnemyTest and after each step checks enabled canvases,
 * Time.timeScale, cursor lock, the loaded level name or audio sources.
 */
using UnityEngine;
using Xunit;

public class ControlesTests : Juego
{
	static bool Visible(string lienzo) { return C<Canvas>(lienzo).enabled; }

	[Fact]
	public void ElJoystickYLosToquesGiranDentroDeSusLimites()
	{
		H("load EnemyTest");
		H("wait 0.1");
		Transform camara = GameObject.Find("FPSCamera").transform, jugador = GameObject.Find("Player").transform;
		H("drag GeneralHUD/joystickbase/Joystick 50 0");
		H("wait 0.3");
		// The yaw grows over time while the drag holds, 15 degrees after 0.3 s and 60 after
		// another second, and is then expected to stay at 60.
		Assert.Equal(15, camara.localEulerAngles.y, 1);
		H("wait 1");
		Assert.Equal(60, camara.localEulerAngles.y, 1);
		// A drag left and down still leaves yaw at 60 and brings pitch to 60, the two values this
		// test treats as the bounds.
		H("drag GeneralHUD/joystickbase/Joystick -50 -100");
		H("wait 1");
		Assert.Equal(60, camara.localEulerAngles.y, 1);
		Assert.Equal(60, camara.localEulerAngles.x, 1);
		H("set FPSCamera FPSCamera.enabled false");
		// With the FPSCamera component off, a touch with deltas of 1000 and -1000 is expected to
		// leave both camera and player at yaw 330 and pitch 40 after one 0.02 s step.
		H("touch 100 300 1000 -1000");
		H("wait 0.02");
		Assert.Equal(330, camara.eulerAngles.y, 1);
		Assert.Equal(40, camara.eulerAngles.x, 1);
		Assert.Equal(330, jugador.eulerAngles.y, 1);
		Assert.Equal(40, jugador.eulerAngles.x, 1);
		// A touch at x 900 turns only the player: the camera keeps yaw 330 while the player goes
		// to 320, and one more moved touch added straight to Input takes it to 310 with pitch
		// unchanged.
		H("touch 900 300 -100 0");
		H("wait 0.02");
		Assert.Equal(330, camara.eulerAngles.y, 1);
		Assert.Equal(320, jugador.eulerAngles.y, 1);
		Input.AddTouch(new Touch { position = new Vector2(900, 300), deltaPosition = new Vector2(-100, 0), phase = TouchPhase.Moved });
		H("wait 0.02");
		Assert.Equal(40, jugador.eulerAngles.x, 1);
		Assert.Equal(310, jugador.eulerAngles.y, 1);
	}

	[Fact]
	public void EscapePausaYLasConfirmacionesVuelvenSalenOReinician()
	{
		H("load EnemyTest");
		H("wait 0.1");
		H("key Escape");
		H("wait 0.02");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Visible("PauseMenu"));
		Assert.False(C<MouseLocker>("FPSCamera").enabled);
		Assert.True(Screen.lockCursor);
		H("click GeneralHUD GeneralHUD.SwitchPause");
		H("wait 0.02");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Visible("PauseMenu"));
		Assert.True(C<MouseLocker>("FPSCamera").enabled);
		H("click GeneralHUD GeneralHUD.ExitConfirmation");
		Assert.True(Visible("ExitConf") && !Visible("PauseButtonsCanvas"));
		H("click GeneralHUD GeneralHUD.ExitConfNo");
		Assert.True(!Visible("ExitConf") && Visible("PauseButtonsCanvas"));
		H("key Escape");
		H("wait 0.02");
		H("click GeneralHUD GeneralHUD.RestartConfirmation");
		Assert.True(Visible("RestartConf") && !Visible("PauseButtonsCanvas"));
		GameObject hud = GameObject.Find("GeneralHUD");
		H("click GeneralHUD GeneralHUD.ReloadLevel");
		H("wait 0.05");
		// The HUD fetched before the reload is expected to compare equal to null afterwards, as a
		// destroyed Unity object does, even though the local reference is still held.
		Assert.True(hud == null);
		Assert.Equal("EnemyTest", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
		H("set MobileMainMenuManager MobileMainMenuManager.playAnonymously true");
		// With playAnonymously set, ExitConfYes is expected to lead to mobileMainMenu; in the next
		// test, after EndScreen, the same call leads to Perfil.
		H("click GeneralHUD GeneralHUD.ExitConfYes");
		H("wait 0.02");
		Assert.Equal("mobileMainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void AlTerminarNoHayPausaYConSesionSalirAbrePerfil()
	{
		H("load EnemyTest");
		H("wait 0.1");
		H("click GeneralHUD GeneralHUD.RestartConfirmation");
		H("click GeneralHUD GeneralHUD.ExitConfNo");
		Assert.True(!Visible("RestartConf") && Visible("PauseButtonsCanvas"));
		H("set GeneralHUD GeneralHUD.playerStatus false");
		H("click GeneralHUD GeneralHUD.EndScreen");
		H("key Escape");
		H("wait 0.02");
		Assert.True(Visible("EndGame") && !Visible("PauseMenu"));
		Assert.Equal(0, Time.timeScale);
		Assert.False(C<MouseLocker>("FPSCamera").enabled);
		H("click GeneralHUD GeneralHUD.ExitConfYes");
		H("wait 0.02");
		Assert.Equal("Perfil", Application.loadedLevelName);
	}

	[Fact]
	public void LaMusicaSeCallaYVuelvePerderLaCallaYElClicSuenaUnaVez()
	{
		H("load EnemyTest");
		H("wait 0.1");
		var musica = C<AudioSource>("LevelMusic");
		H("click GeneralAudioManager GeneralAudioManager.SwitchMusicMute");
		H("wait 0.02");
		Assert.True(musica.mute);
		H("click GeneralAudioManager GeneralAudioManager.SwitchMusicMute");
		H("wait 0.02");
		Assert.False(musica.mute);
		H("click GeneralAudioManager GeneralAudioManager.LostSound");
		H("wait 0.02");
		Assert.True(musica.mute);
		Assert.Same(C<GeneralAudioManager>("GeneralAudioManager").lostSound, C<AudioSource>("GeneralAudioManager").lastPlayed);
		H("load MainMenu");
		H("wait 0.1");
		var clic = C<AudioSource>("MainMenuAudioManager");
		H("click MainMenuAudioManager MainMenuAudioManager.Click");
		// The click sound is not played at once: plays is 0 right after the click and 1 after 0.1
		// s.
		Assert.Equal(0, clic.plays);
		H("wait 0.1");
		Assert.Equal(1, clic.plays);
		Assert.Same(C<MainMenuAudioManager>("MainMenuAudioManager").clickSound, clic.lastPlayed);
	}
}
