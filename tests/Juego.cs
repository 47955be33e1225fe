// What every test shares: the host's scenes, the scores server replacement on a free loopback port
// (http_proxy points the code's host names there), a clean engine, and the exceptions logged.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Parse;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Juego : IDisposable
{
	static WebApplication servidor;
	protected static string puerto;
	protected readonly List<string> excepciones = new List<string>();

	static Juego()
	{
		Escenas.Registrar();
		IniciaServidor("0");
		puerto = new Uri(servidor.Urls.First()).Port.ToString();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + puerto);
		Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + puerto);
	}

	protected static void IniciaServidor(string enPuerto)
	{
		servidor = ScoresServer.Program.Create(new[] { "--urls", "http://127.0.0.1:" + enPuerto });
		servidor.StartAsync().Wait();
	}

	protected static void DetieneServidor() { servidor.StopAsync().Wait(); }

	protected Juego()
	{
		foreach (string v in new[] { "DEVICE_ID", "FB_USER_ID", "FB_USER_NAME", "FB_USER_EMAIL", "FB_CANCEL_DIALOGS" })
			Environment.SetEnvironmentVariable(v, null);
		EngineHost.Reset();
		ParseUser.ResetForTests();
		FB.ResetForTests();
		Application.logMessageReceived += Anota;
	}

	void Anota(string mensaje, string pila, LogType tipo)
	{
		if (tipo == LogType.Exception) lock (excepciones) excepciones.Add(mensaje + "\n" + pila);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Anota;
		Assert.Empty(excepciones);
	}

	// A typed command of the host.
	protected static string H(string linea) { return Consola.Ejecutar(linea); }

	// The mobile menu's Facebook button, as a person starts a Facebook session.
	protected static void EnFacebook()
	{
		H("load mobileMainMenu");
		H("wait 0.05");
		H("click MobileMainMenuManager MobileMainMenuManager.StartWithFacebook");
		H("wait 0.05");
	}

	// Luz, with that Facebook id, signs in from the mobile menu and reaches her profile.
	protected static void LuzEnPerfil(string fbId)
	{
		Environment.SetEnvironmentVariable("FB_USER_ID", fbId);
		Environment.SetEnvironmentVariable("FB_USER_NAME", "Luz");
		EnFacebook();
		Assert.True(Hasta(() => Application.loadedLevelName == "Perfil", 30));
	}

	protected static T C<T>(string ruta) { return GameObject.Find(ruta).GetComponent<T>(); }

	// Runs frames until the condition holds, for at most that much game time.
	protected static bool Hasta(Func<bool> condicion, float segundos)
	{
		for (int i = 0; i < segundos * 60 && !condicion(); i++) EngineHost.Frame();
		return condicion();
	}
}
