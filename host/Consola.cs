// The host's typed commands: load, wait, click, set, get, key, touch, drag and ls (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Consola
{
	public static string Ejecutar(string linea)
	{
		// Splitting into at most four fields leaves the rest of the line, spaces included, in
		// p[3], so set can take text with spaces; touch splits the whole line again because it
		// needs five fields.
		string[] p = linea.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (p[0])
			{
				case "load":
					EngineHost.LoadNow(p[1]);
					return "escena " + Application.loadedLevelName;
				case "wait":
					EngineHost.Wait(Numero(p[1]));
					return "escena " + Application.loadedLevelName + ", t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture);
				case "click":
					MethodInfo m = Miembro(p[1], p[2], out Component c) as MethodInfo;
					// Every parameter gets a value parsed from the same text, the fourth field of
					// the untrimmed line; for a method without parameters the lambda never runs,
					// so no fourth field is needed.
					object[] args = m.GetParameters().Select(a => Valor(linea.Split(' ', 4)[3], a.ParameterType)).ToArray();
					return "ok " + m.Invoke(c, args);
				case "set":
					MemberInfo s = Miembro(p[1], p[2], out Component d);
					if (s is FieldInfo f) f.SetValue(d, Valor(p[3], f.FieldType));
					else ((PropertyInfo)s).SetValue(d, Valor(p[3], ((PropertyInfo)s).PropertyType));
					return "ok";
				case "get":
					MemberInfo g = Miembro(p[1], p[2], out Component e);
					// Concatenating with the empty string turns a null value into empty text
					// instead of throwing.
					return "" + (g is FieldInfo fi ? fi.GetValue(e) : ((PropertyInfo)g).GetValue(e));
				case "key":
					Input.PressKey(Enum.Parse<KeyCode>(p[1]));
					return "ok";
				case "touch":
					string[] t = linea.Trim().Split(' ');
					// Reads x and y, then the delta x and y, as one moved touch lasting one frame
					// at 60 frames per second.
					Input.AddTouch(new Touch { position = new Vector2(Numero(t[1]), Numero(t[2])), deltaPosition = new Vector2(Numero(t[3]), Numero(t[4])), deltaTime = 1 / 60f, phase = TouchPhase.Moved });
					return "ok";
				case "drag":
					// Only the first word of the rest is read as the y offset, and z is kept.
					Objeto(p[1]).transform.position += new Vector3(Numero(p[2]), Numero(p[3].Split(' ')[0]), 0);
					return "ok";
				case "ls":
					var hijos = p.Length > 1 ? Enumerable.Range(0, Objeto(p[1]).transform.childCount).Select(i => Objeto(p[1]).transform.GetChild(i).gameObject) : EngineHost.Roots;
					return string.Join("\n", hijos.Select(h => h.name + " [" + string.Join(", ", h.GetComponents<Component>().Select(k => k.GetType().Name)) + "]" + (h.activeSelf ? "" : " (inactivo)")));
			}
			return "error: no conozco " + p[0];
		}
		catch (Exception ex)
		{
			// Reflection wraps an exception thrown by the invoked member in another one, so the
			// inner message is reported; any failure, such as a missing field in the line, becomes
			// an error line.
			return "error: " + (ex.InnerException ?? ex).Message;
		}
	}

	static float Numero(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static GameObject Objeto(string ruta)
	{
		return GameObject.Find(ruta) ?? throw new ArgumentException("no hay objeto " + ruta);
	}

	// "<Component>.<member>" on the object at the path.
	static MemberInfo Miembro(string ruta, string nombre, out Component componente)
	{
		string[] partes = nombre.Split('.');
		componente = Objeto(ruta).GetComponents<Component>().FirstOrDefault(k => k.GetType().Name == partes[0]) ?? throw new ArgumentException("no hay " + partes[0] + " en " + ruta);
		// Overloads are not told apart: the first public instance member with that name is taken,
		// and using it as the wrong kind fails into the catch in Ejecutar.
		return componente.GetType().GetMember(partes[1], BindingFlags.Public | BindingFlags.Instance).FirstOrDefault() ?? throw new ArgumentException("no hay " + nombre);
	}

	static object Valor(string texto, Type tipo)
	{
		if (tipo == typeof(string)) return texto;
		if (tipo == typeof(bool)) return bool.Parse(texto);
		if (tipo == typeof(int)) return int.Parse(texto);
		if (tipo == typeof(float)) return Numero(texto);
		if (tipo == typeof(GameObject)) return Objeto(texto);
		// Any other type is looked up as a component on the object at that path.
		return Objeto(texto).GetComponent(tipo);
	}
}
