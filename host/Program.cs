// The host example: it does the engine's part that Unity would. It registers the scenes, loads the
// one named on the command line (default build index 0) and runs the typed commands.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Escenas.Registrar();
		EngineHost.LoadNow(args.Length > 0 ? args[0] : "0");
		string linea;
		while (!EngineHost.quit && (linea = Console.ReadLine()) != null && linea.Trim() != "quit")
			if (linea.Trim() != "") Console.WriteLine(Consola.Ejecutar(linea));
	}
}
