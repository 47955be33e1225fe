/*
 * Checks the splash logo's fade and hand-off, the mobile menu's anonymous, Facebook and quit
 * buttons, and the instructions screen's filling gauge and start button, all timed in game time.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenusTests : Juego
{
	[Fact]
	public void SplashAclaraYOscureceElLogoYAbreElMenu()
	{
		H("load Splash");
		SplashTimer s = C<SplashTimer>("SplashTimer");
		H("wait 0.05");
		// After 0.05 s (3 frames) the logo's alpha has only started rising from the start colour.
		Assert.InRange(s.logo.color.a, 0.01f, 0.1f);
		Assert.True(Hasta(() => s.logo.color == s.endColor, 2));
		Assert.True(Hasta(() => s.logo.color == s.startColor, 2));
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.True(Hasta(() => Application.loadedLevelName == "mobileMainMenu", 1));
		Assert.True(Time.time >= s.timer);
	}

	[Fact]
	public void MenuMovilAnonimoFacebookYSalir()
	{
		H("load mobileMainMenu");
		H("wait 0.05");
		var menu = C<MobileMainMenuManager>("MobileMainMenuManager");
		var fb = C<MyFacebookLogIn>("Facebook");
		H("click MobileMainMenuManager MobileMainMenuManager.StartAnonymously");
		H("wait 0.05");
		Assert.Equal("AnonymouslyInstructions", Application.loadedLevelName);
		Assert.True(menu.playAnonymously);
		Assert.False(fb.onFacebookCanvas);
		// The same components are still found after the scene change, so the menu and Facebook
		// objects outlive the load.
		Assert.Same(menu, C<MobileMainMenuManager>("MobileMainMenuManager"));
		Assert.Same(fb, C<MyFacebookLogIn>("Facebook"));
		H("click MobileMainMenuManager MobileMainMenuManager.StartWithFacebook");
		H("wait 0.05");
		Assert.Equal("AlternativeMainMenu", Application.loadedLevelName);
		Assert.True(fb.onFacebookCanvas);
		Assert.False(menu.playAnonymously);
		H("click MobileMainMenuManager MobileMainMenuManager.CloseApplication");
		// CloseApplication is seen through EngineHost.quit, and the test run itself does not end.
		Assert.True(EngineHost.quit);
	}

	[Fact]
	public void ElTomateSeLlenaYElBotonAbreElJuego()
	{
		H("load AnonymouslyInstructions");
		var ins = C<OnAnonymouslyInstructionsScript>("Instrucciones");
		H("wait 0.05");
		Assert.InRange(ins.tomateS.fillAmount, 0.05f, 0.5f);
		Assert.False(ins.startGame.activeSelf);
		Assert.True(Hasta(() => ins.startGame.activeSelf, 1));
		// The gauge stops at 0.9, not 1, once the start button has appeared.
		Assert.Equal(0.9f, ins.tomateS.fillAmount, 3);
		Assert.False(ins.tomateH.enabled);
		H("wait 0.5");
		// The button does not start the game by itself; the scene changes only on ActivateScene.
		Assert.Equal("AnonymouslyInstructions", Application.loadedLevelName);
		H("click Instrucciones OnAnonymouslyInstructionsScript.ActivateScene");
		H("wait 0.05");
		Assert.Equal("EnemyTest", Application.loadedLevelName);
	}
}
