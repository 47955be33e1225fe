// Stand-in for the Reporter log-viewer asset (not in the project). It gathers what reaches the
// log and, with no screen here, OnGUIDraw writes what arrived since its last draw.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	readonly List<string> nuevos = new List<string>();

	void Awake()
	{
		Application.logMessageReceived += Recibe;
	}

	void Recibe(string condition, string stackTrace, LogType type)
	{
		if (this == null) { Application.logMessageReceived -= Recibe; return; }
		lock (nuevos) nuevos.Add(condition);
	}

	public void OnGUIDraw()
	{
		lock (nuevos)
		{
			foreach (string m in nuevos) System.Console.WriteLine("[Reporter] " + m);
			nuevos.Clear();
		}
	}
}
