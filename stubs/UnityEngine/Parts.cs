// Stand-in for Unity's engine (UnityEngine): time, input, screen, application, prefs, log and the
// components that the scripts use. No renderer and no sound output: what would be drawn or heard
// is kept as state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime, time, timeScale = 1;
		public static int frameCount;
		public const float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { A, B, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	// Keys and touches fed by the host count for the next frame only.
	public static class Input
	{
		static readonly List<KeyCode> nextKeys = new List<KeyCode>(), keys = new List<KeyCode>();
		static readonly List<Touch> nextTouches = new List<Touch>(), touches = new List<Touch>();

		public static void PressKey(KeyCode key) { nextKeys.Add(key); }
		public static void AddTouch(Touch touch) { nextTouches.Add(touch); }

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		internal static void BeginFrame()
		{
			keys.AddRange(nextKeys);
			touches.AddRange(nextTouches);
			nextKeys.Clear();
			nextTouches.Clear();
		}

		internal static void EndFrame() { keys.Clear(); touches.Clear(); }
		internal static void Clear() { EndFrame(); nextKeys.Clear(); nextTouches.Clear(); }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static bool lockCursor;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static int loadedLevel;
		public static string loadedLevelName;
		static readonly HashSet<string> evaluated = new HashSet<string>();

		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void LoadLevel(string name) { EngineHost.pendingLoad = EngineHost.SceneIndex(name); }
		public static void LoadLevel(int index) { EngineHost.pendingLoad = index; }
		public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(EngineHost.SceneIndex(name)); }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			var op = new AsyncOperation { scene = index };
			EngineHost.loads.Add(op);
			return op;
		}

		public static void Quit() { Record("Quit"); EngineHost.quit = true; }
		public static void OpenURL(string url) { Record("OpenURL " + url); }

		public static void ExternalEval(string script)
		{
			if (evaluated.Add(script)) Record("ExternalEval " + script);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Record("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
		}

		static void Record(string call)
		{
			lock (EngineHost.calls) EngineHost.calls.Add(call);
			Debug.Log(call);
		}

		internal static void Logged(string message, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(message, stackTrace, type);
		}
	}

	public class AsyncOperation
	{
		internal int scene;
		public float progress;
		public bool isDone, allowSceneActivation = true;
	}

	public class Coroutine { internal bool done; }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static int GetInt(string key) { return prefs.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static string GetString(string key) { return prefs.TryGetValue(key, out object v) && v is string s ? s : ""; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
		public static void Save() { }
	}

	// Writes to standard error; tasks on other threads log too.
	public static class Debug
	{
		public static void Log(object message) { Write(message + "", "", LogType.Log); }
		public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		static void Write(string message, string stackTrace, LogType type)
		{
			lock (typeof(Debug))
			{
				Console.Error.WriteLine(type == LogType.Log ? message : type + ": " + message + "\n" + stackTrace);
				Application.Logged(message, stackTrace, type);
			}
		}
	}

	public static class SystemInfo
	{
		// From the setting DEVICE_ID, else a stable id of this machine.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("DEVICE_ID");
				if (!string.IsNullOrEmpty(id)) return id;
				return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
			}
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<int, float> floats = new Dictionary<int, float>();
		public List<int> triggers = new List<int>();

		internal override void Cloned() { floats = new Dictionary<int, float>(floats); triggers = new List<int>(triggers); }

		public static int StringToHash(string name)
		{
			int h = 17;
			foreach (char c in name) h = h * 31 + c;
			return h;
		}

		public void SetTrigger(int id) { triggers.Add(id); }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0; }
	}

	public class AudioClip : Object { }

	// Nothing is heard: the last clip played and the count of plays are kept.
	public class AudioSource : Behaviour
	{
		public AudioClip clip, lastPlayed;
		public bool mute, isPlaying;
		public int plays;

		public void Play() { PlayOneShot(clip); isPlaying = true; }
		public void PlayOneShot(AudioClip c) { lastPlayed = c; plays++; }
		public void Stop() { isPlaying = false; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Texture
	{
		internal byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// A PNG's own size replaces the texture's, as in Unity.
		internal void Load(byte[] bytes)
		{
			data = bytes;
			if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
				height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			}
		}

		public byte[] EncodeToPNG() { return data ?? new byte[0]; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material own;
		public Material material { get { return own ?? (own = new Material()); } set { own = value; } }
		internal override void Cloned() { if (own != null) own = new Material { mainTexture = own.mainTexture }; }
	}

	public class MeshRenderer : Renderer { }

	public class Canvas : Behaviour { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		// The ray from the camera through a point of the screen, in pixels.
		public Ray ScreenPointToRay(Vector3 p)
		{
			float k = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) / (Screen.height / 2f);
			var d = new Vector3((p.x - Screen.width / 2f) * k, (p.y - Screen.height / 2f) * k, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	// Mass 1; AddForce in the default mode acts over one fixed step.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		internal abstract Box Bounds();
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		// An axis-aligned box, scaled by the object.
		internal override Box Bounds()
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Vector3.Scale(transform.lossyScale, size) / 2;
			s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			return new Box(c - s, c + s);
		}
	}

	internal struct Box
	{
		public Vector3 min, max;
		public Box(Vector3 min, Vector3 max) { this.min = min; this.max = max; }

		// The point is the middle of the overlap; the normal points from the other box to this
		// one along the axis of least depth.
		public bool Overlaps(Box o, out Vector3 point, out Vector3 normal)
		{
			var lo = new Vector3(Math.Max(min.x, o.min.x), Math.Max(min.y, o.min.y), Math.Max(min.z, o.min.z));
			var hi = new Vector3(Math.Min(max.x, o.max.x), Math.Min(max.y, o.max.y), Math.Min(max.z, o.max.z));
			point = (lo + hi) / 2;
			Vector3 depth = hi - lo;
			Vector3 away = (min + max - o.min - o.max) / 2;
			if (depth.x <= depth.y && depth.x <= depth.z) normal = new Vector3(away.x < 0 ? -1 : 1, 0, 0);
			else if (depth.y <= depth.z) normal = new Vector3(0, away.y < 0 ? -1 : 1, 0);
			else normal = new Vector3(0, 0, away.z < 0 ? -1 : 1);
			return depth.x >= 0 && depth.y >= 0 && depth.z >= 0;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }

		internal Collision(Collider other, Vector3 point, Vector3 normal)
		{
			collider = other;
			contacts = new[] { new ContactPoint { point = point, normal = normal } };
		}
	}

	// Walks straight toward its destination.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public Vector3 destination;
		internal bool stopped;
		public void Stop() { stopped = true; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	public enum FontStyle { Normal, Bold }
}
