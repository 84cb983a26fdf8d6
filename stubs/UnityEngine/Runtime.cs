/*
 * Engine stand-in: the frame loop and the engine services that scripts call (Time, Input,
 * Application, PlayerPrefs, Debug, Resources). EngineHost is what a start drives: it registers
 * scene builders, runs frames of a set length and feeds the input device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<string> sceneNames = new List<string>();
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static int loadingDepth;
		static List<MonoBehaviour> pendingWake = new List<MonoBehaviour>();
		static List<Object> destroyQueue = new List<Object>();
		static string pendingLevel;
		static List<Coroutine> coroutines = new List<Coroutine>();
		class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }
		static List<Invocation> invocations = new List<Invocation>();

		/// <summary>Seconds that one frame lasts before the time scale.</summary>
		public static float FrameLength = 0.02f;
		public static bool QuitRequested;
		/// <summary>Exceptions that scripts threw; the engine logs them and goes on.</summary>
		public static List<Exception> Errors = new List<Exception>();

		public static void RegisterScene(string name, Action build)
		{
			if (!builders.ContainsKey(name)) sceneNames.Add(name);
			builders[name] = build;
		}

		/// <summary>Clears every object, the time, input and the registered scenes.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); pendingWake.Clear(); destroyQueue.Clear(); coroutines.Clear(); invocations.Clear();
			sceneNames.Clear(); builders.Clear(); pendingLevel = null; QuitRequested = false; Errors.Clear();
			Time.Reset(); Input.Reset(); Application.loadedLevel = -1; Application.loadedLevelName = null;
			RenderSettings.skybox = null; AudioListener.pause = false;
		}

		internal static void Register(GameObject g) { objects.Add(g); }
		public static List<GameObject> AllObjects() { return objects.Where(g => !g.destroyed).ToList(); }
		public static List<GameObject> RootObjects() { return AllObjects().Where(g => g.transform.parent == null).ToList(); }

		internal static void Loading(Action build)
		{
			loadingDepth++;
			try { build(); }
			finally { loadingDepth--; }
			if (loadingDepth == 0)
			{
				List<MonoBehaviour> wake = pendingWake.ToList();
				pendingWake.Clear();
				foreach (MonoBehaviour m in wake) Wake(m);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if (m == null || !c.gameObject.activeInHierarchy) return;
			if (loadingDepth > 0) pendingWake.Add(m); else Wake(m);
		}

		static void Wake(MonoBehaviour m)
		{
			if (m.destroyed || !m.gameObject.activeInHierarchy) return;
			if (!m.awoken) { m.awoken = true; Call(m, "Awake", null); }
			if (m.enabled && m.gameObject.activeInHierarchy && !m.destroyed) Call(m, "OnEnable", null);
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			foreach (Transform t in g.transform.SelfAndDescendants())
			{
				if (t.gameObject.activeInHierarchy != nowActive) continue;
				foreach (MonoBehaviour m in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
				{
					if (nowActive) { if (loadingDepth > 0) pendingWake.Add(m); else Wake(m); }
					else
					{
						if (m.enabled && m.awoken) Call(m, "OnDisable", null);
						StopCoroutines(m);
					}
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour m, bool on)
		{
			if (on) Wake(m); else if (m.awoken) Call(m, "OnDisable", null);
		}

		static MethodInfo Find(Type type, string method, int args)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				MethodInfo found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == method && mi.GetParameters().Length == args).FirstOrDefault();
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>Calls a script's method by name as the engine's messages do, converting the
		/// argument to the parameter's type. Returns what the method returns.</summary>
		public static object Call(Component target, string method, object arg)
		{
			MethodInfo mi = Find(target.GetType(), method, arg == null ? 0 : 1) ?? Find(target.GetType(), method, arg == null ? 1 : 0);
			if (mi == null) return null;
			object[] args = mi.GetParameters().Length == 0 ? new object[0] : new object[] { Convert(arg, mi.GetParameters()[0].ParameterType) };
			try { return mi.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Errors.Add(e.InnerException);
				Console.WriteLine("error: " + target.GetType().Name + "." + method + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
				return null;
			}
		}

		public static object Convert(object arg, Type type)
		{
			if (arg == null || type.IsInstanceOfType(arg)) return arg;
			GameObject g = arg as GameObject;
			if (g != null && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			string s = arg.ToString();
			if (type.IsEnum) return Enum.Parse(type, s);
			return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
		}

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				List<Transform> all = g.transform.SelfAndDescendants().ToList();
				foreach (Transform t in all)
					foreach (MonoBehaviour m in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
						if (m.awoken && m.enabled && t.gameObject.activeInHierarchy) Call(m, "OnDisable", null);
				foreach (Transform t in all)
					foreach (MonoBehaviour m in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
						if (m.awoken) Call(m, "OnDestroy", null);
				g.transform.SetParentRaw(null);
				foreach (Transform t in all)
				{
					t.gameObject.destroyed = true;
					foreach (Component c in t.gameObject.components) c.destroyed = true;
					objects.Remove(t.gameObject);
				}
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				MonoBehaviour m = comp as MonoBehaviour;
				if (m != null && m.awoken)
				{
					if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnDisable", null);
					Call(m, "OnDestroy", null);
				}
				comp.gameObject.components.Remove(comp);
			}
			o.destroyed = true;
		}

		internal static void LoadLevel(string name)
		{
			if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
			pendingLevel = name;
		}
		internal static string SceneName(int index) { return sceneNames[index]; }

		/// <summary>Loads a scene at once: all but the kept objects go, and its builder runs.</summary>
		public static void LoadScene(string name)
		{
			pendingLevel = null;
			foreach (GameObject g in RootObjects()) if (!g.keep) DestroyNow(g);
			coroutines.RemoveAll(c => c.owner.destroyed);
			invocations.RemoveAll(i => i.owner.destroyed);
			Application.loadedLevel = sceneNames.IndexOf(name);
			Application.loadedLevelName = name;
			Loading(builders[name]);
		}

		/// <summary>What the engine does at the end of a frame: objects given to Destroy go, and a
		/// level asked for loads.</summary>
		public static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingLevel != null) LoadScene(pendingLevel);
		}

		static IEnumerable<MonoBehaviour> LiveScripts()
		{
			return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray())
				.Where(m => m.awoken && m.enabled).ToList();
		}

		public static void Frame()
		{
			Time.Advance(FrameLength);
			StartPending();
			foreach (MonoBehaviour m in LiveScripts())
				if (m.started && !m.destroyed && m.isActiveAndEnabled) Call(m, "Update", null);
			foreach (Invocation i in invocations.ToArray())
			{
				if (i.owner.destroyed) { invocations.Remove(i); continue; }
				if (Time.time < i.due) continue;
				if (i.rate < 0) invocations.Remove(i); else i.due += Math.Max(i.rate, 1e-4f);
				Call(i.owner, i.method, null);
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
				if (Time.frameCount > c.waitFrame && Time.time >= c.waitUntil) Step(c);
			}
			foreach (MonoBehaviour m in LiveScripts())
				if (m.started && !m.destroyed && m.isActiveAndEnabled) Call(m, "LateUpdate", null);
			Input.EndFrame();
			EndOfFrame();
		}

		/// <summary>Start for each live script that has not had it, as before a frame's updates.</summary>
		public static void StartPending()
		{
			foreach (MonoBehaviour m in LiveScripts())
				if (!m.started && !m.destroyed && m.isActiveAndEnabled) { m.started = true; Call(m, "Start", null); }
		}

		public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				bool more;
				try { more = c.stack.Peek().MoveNext(); }
				catch (Exception e)
				{
					Errors.Add(e);
					Console.WriteLine("error: coroutine of " + c.owner.GetType().Name + ": " + e.GetType().Name + ": " + e.Message);
					more = false; c.stack.Clear();
				}
				if (!more) { if (c.stack.Count > 0) c.stack.Pop(); continue; }
				object y = c.stack.Peek().Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.waitFrame = Time.frameCount;
				// Any yielded value other than a nested enumerator or WaitForSeconds, a Coroutine
				// included, resumes the routine on the next frame, while Unity waits for a yielded
				// Coroutine to finish.
				c.waitUntil = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0;
				return;
			}
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour m) { foreach (Coroutine c in coroutines.Where(x => x.owner == m)) c.done = true; }

		internal static void Invoke(MonoBehaviour m, string method, float time, float rate)
		{
			invocations.Add(new Invocation { owner = m, method = method, due = Time.time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour m, string method) { invocations.RemoveAll(i => i.owner == m && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour m, string method) { return invocations.Any(i => i.owner == m && i.method == method); }

		// The input device, fed by the start between frames.
		public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetMouse(float x, float y, bool? button)
		{
			Input.mouse = new Vector3(x, y, 0);
			if (button == true && !Input.mouseHeld) { Input.mouseHeld = true; Input.mouseDown = true; }
			if (button == false && Input.mouseHeld) { Input.mouseHeld = false; Input.mouseUp = true; }
		}
		public static void SetTouches(params Vector2[] positions) { Input.SetTouches(positions); }
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// Returns the total scaled time and is not reset when a scene loads, unlike Unity, where
		/// it counts from the latest load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		internal static void Advance(float frame)
		{
			unscaledDeltaTime = frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
			// Real time advances by the set frame length, not by wall-clock time as it does in
			// Unity.
			realtimeSinceStartup += frame;
			frameCount++;
		}
		internal static void Reset() { deltaTime = time = realtimeSinceStartup = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow, Home, End, Menu,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftShift, RightShift, LeftControl, RightControl, Mouse0, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mouse, lastMouse;
		internal static bool mouseHeld, mouseDown, mouseUp;
		static Touch[] touchList = new Touch[0];
		static Vector2[] lastTouch = new Vector2[0];

		internal static void Set(KeyCode key, bool isDown)
		{
			if (isDown && held.Add(key)) down.Add(key);
			if (!isDown && held.Remove(key)) up.Add(key);
		}
		internal static void SetTouches(Vector2[] positions)
		{
			touchList = positions.Select((p, i) => new Touch
			{
				fingerId = i, position = p, phase = i < lastTouch.Length ? TouchPhase.Moved : TouchPhase.Began,
				deltaPosition = i < lastTouch.Length ? p - lastTouch[i] : Vector2.zero
			}).ToArray();
		}
		internal static void EndFrame()
		{
			down.Clear(); up.Clear(); mouseDown = mouseUp = false;
			lastMouse = mouse;
			lastTouch = touchList.Select(t => t.position).ToArray();
			for (int i = 0; i < touchList.Length; i++) { touchList[i].deltaPosition = Vector2.zero; touchList[i].phase = TouchPhase.Stationary; }
		}
		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear(); axes.Clear();
			mouse = lastMouse = Vector3.zero; mouseHeld = mouseDown = mouseUp = false;
			touchList = new Touch[0]; lastTouch = new Vector2[0];
		}

		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool anyKey { get { return held.Count > 0 || mouseHeld; } }
		public static bool anyKeyDown { get { return down.Count > 0 || mouseDown; } }

		/// <summary>An axis as the start set it; Mouse X and Mouse Y follow the mouse's movement
		/// this frame unless set.</summary>
		public static float GetAxis(string name)
		{
			float v;
			if (axes.TryGetValue(name, out v)) return v;
			if (name == "Mouse X") return (mouse.x - lastMouse.x) * 0.1f;
			if (name == "Mouse Y") return (mouse.y - lastMouse.y) * 0.1f;
			return 0;
		}
		/// <summary>
		/// Gives the same value as GetAxis, and neither smooths anything, while in Unity GetAxis
		/// smooths keyboard axes and GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always read false, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int b) { return b == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && mouseUp; }

		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int i) { return touchList[i]; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// The platform is fixed as a Linux player, and isEditor is always false, while Unity
		/// reports the platform the game actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Both data paths give the process's current directory, unlike Unity, which gives the
		/// game's data folder and a per-user persistent folder.
		/// </summary>
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
		public static string persistentDataPath { get { return Directory.GetCurrentDirectory(); } }
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
		public static void LoadLevel(int index) { EngineHost.LoadLevel(EngineHost.SceneName(index)); }
		public static void Quit() { EngineHost.QuitRequested = true; }
		/// <summary>
		/// Only logs the address, while Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("open url: " + url); }
	}

	/// <summary>Kept in a file (Path), one key a line, so values last from one launch to the next.</summary>
	public static class PlayerPrefs
	{
		static string path = "player.prefs";
		static Dictionary<string, object> values;

		public static string Path
		{
			get { return path; }
			set { path = value; values = null; }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] p = line.Split('\t');
						if (p.Length < 3) continue;
						string v = Uri.UnescapeDataString(p[2]);
						values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? (object)int.Parse(v, CultureInfo.InvariantCulture)
							: p[1] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
					}
				return values;
			}
		}

		/// <summary>
		/// Each change writes the whole file at once, while Unity keeps changes in memory until
		/// Save or a normal quit.
		/// </summary>
		static void Put(string key, object v) { Values[key] = v; Save(); }
		static T Get<T>(string key, T fallback) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

		public static void SetInt(string key, int v) { Put(key, v); }
		public static void SetFloat(string key, float v) { Put(key, v); }
		public static void SetString(string key, string v) { Put(key, v); }
		public static int GetInt(string key, int fallback = 0) { return Get(key, fallback); }
		public static float GetFloat(string key, float fallback = 0) { return Get(key, fallback); }
		public static string GetString(string key, string fallback = "") { return Get(key, fallback); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static IDictionary<string, object> All() { return new SortedDictionary<string, object>(Values); }

		public static void Save()
		{
			File.WriteAllLines(path, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("log: " + message); }
		public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("error: " + message); }
		/// <summary>
		/// Both drawing calls do nothing here; Unity draws the line or ray in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
	}

	/// <summary>There is no art: each path gives a blank placeholder of the asked type, named after
	/// the path, the same one each time.</summary>
	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		public static Object Load(string path, Type type)
		{
			Object o;
			string key = type.FullName + ":" + path;
			if (loaded.TryGetValue(key, out o) && o != null) return o;
			// A blank object is made for any path, where Unity gives null when no asset exists at
			// the path; a GameObject request always gives null here.
			o = type == typeof(GameObject) ? null : (Object)Activator.CreateInstance(type, true);
			if (o != null) o.name = path;
			loaded[key] = o;
			return o;
		}
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Does nothing here, while Unity frees the asset.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static bool fog;
		public static Color ambientLight;
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed numbers, while Unity reports the current window or display size.
		/// </summary>
		public static int width = 1280, height = 720;
	}
}
