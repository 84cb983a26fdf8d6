/*
 * The commands of the game's start: frames, UI sends, the input device, the physics engine's
 * events, scene loads, and views of the scene and of PlayerPrefs. Each returns what it prints.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
	/// <summary>
	/// Program's read loop checks this before every line.
	/// </summary>
	public static bool Finished { get { return EngineHost.QuitRequested; } }

	public static void Start()
	{
		// Scenes are registered by name first, because LoadScene looks up Menu among the
		// registered ones.
		Scenes.Register();
		EngineHost.LoadScene("Menu");
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse the same on any machine locale.
	/// </summary>
	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>An active object by name; A/B names B below A.</summary>
	public static GameObject Find(string path)
	{
		// The path is split at the first slash only. For example, "Canvas/HUD/HP" becomes "Canvas"
		// and "HUD/HP". GameObject.Find returns only active objects. Transform.Find also returns
		// inactive children, which is why the child's activeInHierarchy is checked explicitly.
		string[] parts = path.Split(new[] { '/' }, 2);
		GameObject g = GameObject.Find(parts[0]);
		if (g == null || parts.Length == 1) return g;
		Transform t = g.transform.Find(parts[1]);
		return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
	}

	static GameObject Need(string path)
	{
		GameObject g = Find(path);
		if (g == null) throw new ArgumentException("no active object " + path);
		return g;
	}

	static Collider ColliderOf(string path)
	{
		// GetComponent returns the first collider on the object. A car root with several colliders
		// is therefore represented by one of them.
		Collider c = Need(path).GetComponent<Collider>();
		if (c == null) throw new ArgumentException(path + " has no collider");
		return c;
	}

	// As a UI event or a physics event in a frame: scripts have had Start.
	static void Deliver(GameObject target, string method, object arg)
	{
		// The method name goes to every MonoBehaviour on the target object itself, not to its
		// children.
		EngineHost.StartPending();
		foreach (MonoBehaviour m in target.GetComponents<MonoBehaviour>()) EngineHost.Call(m, method, arg);
	}

	public static string Run(string line)
	{
		// A null separator splits on any whitespace, and empty entries are dropped. Blank lines
		// and lines starting with # give empty output, which Program does not print.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return "";
		try
		{
			switch (w[0])
			{
				case "frames":
					// "frames N L" runs N frames of length L. Missing values default to 1 frame of
					// 0.02. The length goes back to 0.02 whenever L is omitted, rather than
					// keeping its last value.
					EngineHost.FrameLength = w.Length > 2 ? Num(w[2]) : 0.02f;
					EngineHost.Frames(w.Length > 1 ? int.Parse(w[1]) : 1);
					return "time " + Time.time.ToString("0.###", CultureInfo.InvariantCulture) + ", scene " + Application.loadedLevelName + "\n";
				case "send":
				{
					GameObject target = Need(w[1]);
					object arg = null;
					if (w.Length > 3)
					{
						// Words after the method name are rejoined with spaces. If they name an
						// active object, that object is passed; otherwise the text itself is
						// passed.
						string text = string.Join(" ", w.Skip(3));
						GameObject named = Find(text);
						arg = named != null ? (object)named : text;
					}
					Deliver(target, w[2], arg);
					return "sent " + w[2] + " to " + w[1] + "\n";
				}
				case "key":
					// The key name is matched ignoring case. Only the word "down" presses the key;
					// any other third word releases it.
					EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), w[2] == "down");
					return "";
				case "axis":
					// Every word between the first and last forms the axis name, so "axis Mouse X
					// 0.5" sets "Mouse X" to 0.5.
					EngineHost.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), Num(w[w.Length - 1]));
					return "";
				case "mouse":
					// The button state is optional. When it is omitted, null is passed rather than
					// false.
					EngineHost.SetMouse(Num(w[1]), Num(w[2]), w.Length > 3 ? (bool?)(w[3] == "down") : null);
					return "";
				case "touch":
					// Numbers are read in x,y pairs and an odd trailing number is dropped. "touch"
					// alone passes an empty array.
					EngineHost.SetTouches(Enumerable.Range(0, (w.Length - 1) / 2).Select(i => new Vector2(Num(w[1 + 2 * i]), Num(w[2 + 2 * i]))).ToArray());
					return "";
				case "velocity":
					Need(w[1]).GetComponent<Rigidbody>().velocity = new Vector3(Num(w[2]), Num(w[3]), Num(w[4]));
					return "";
				case "rotate":
					Need(w[1]).transform.localEulerAngles = new Vector3(Num(w[2]), Num(w[3]), Num(w[4]));
					return "";
				case "enter":
				case "exit":
					Deliver(Need(w[1]), w[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", ColliderOf(w[2]));
					return w[0] + " " + w[1] + " by " + w[2] + "\n";
				case "hit":
				{
					GameObject target = Need(w[1]);
					Rigidbody body = target.GetComponent<Rigidbody>();
					// The collision's relativeVelocity is the target's own velocity, or zero when
					// it has no Rigidbody.
					Deliver(target, "OnCollisionEnter", new Collision { collider = ColliderOf(w[2]), relativeVelocity = body != null ? body.velocity : Vector3.zero });
					return "hit " + w[1] + " on " + w[2] + "\n";
				}
				case "load":
					Application.LoadLevel(w[1]);
					EngineHost.EndOfFrame();
					// The name is read after EndOfFrame, not straight after the load request.
					return "scene " + Application.loadedLevelName + "\n";
				case "show":
					return Show(w.Length > 1 ? Need(w[1]) : null);
				case "prefs":
					return string.Concat(PlayerPrefs.All().Select(p => p.Key + " = " + p.Value + "\n"));
				case "quit":
					Application.Quit();
					return "";
				default:
					return "unknown command " + w[0] + "\n";
			}
		}
		catch (Exception e)
		{
			// Any failing command becomes one "error:" line, and the run continues with the next
			// line.
			return "error: " + e.Message + "\n";
		}
	}

	public static string Show(GameObject root)
	{
		StringBuilder s = new StringBuilder();
		// With no root, a header line lists the scene and skybox, followed by every active root
		// object.
		if (root == null)
		{
			s.Append("scene " + Application.loadedLevelName);
			if (RenderSettings.skybox != null) s.Append(" skybox=" + RenderSettings.skybox.name);
			s.Append('\n');
			foreach (GameObject g in EngineHost.RootObjects()) if (g.activeInHierarchy) Show(g.transform, 0, s);
		}
		else Show(root.transform, 0, s);
		return s.ToString();
	}

	/// <summary>
	/// The test turns -0 into 0. Values are rounded to three decimals, so 0.12345 prints as 0.123.
	/// </summary>
	static string F(float v) { return (v == 0 ? 0 : v).ToString("0.###", CultureInfo.InvariantCulture); }

	static void Show(Transform t, int depth, StringBuilder s)
	{
		GameObject g = t.gameObject;
		// Each level of depth indents two spaces.
		s.Append(new string(' ', depth * 2)).Append(g.name);
		if (g.tag != "Untagged") s.Append(" #" + g.tag);
		// A non-zero local offset triggers the entry, but the value printed is the world position.
		if (t.localPosition != Vector3.zero) s.Append(" at " + t.position);
		if (t.localEulerAngles != Vector3.zero) s.Append(" rotation " + t.localEulerAngles);
		foreach (Component c in g.GetComponents<Component>())
		{
			Behaviour b = c as Behaviour;
			// A Renderer is not a Behaviour, so disabled renderers are reported separately below
			// as "(renderer off)".
			if (b != null && !b.enabled) s.Append(" (" + c.GetType().Name + " off)");
			if (c is Text) s.Append(" \"" + ((Text)c).text + "\"");
			if (c is Image)
			{
				Image i = (Image)c;
				// An override sprite, when set, is shown instead of the base sprite.
				Sprite sprite = i.overrideSprite ?? i.sprite;
				if (sprite != null) s.Append(" sprite=" + sprite.name);
			}
			if (c is Camera) s.Append(" fov=" + F(((Camera)c).fieldOfView));
			if (c is MeshFilter && ((MeshFilter)c).sharedMesh != null) s.Append(" vertices=" + ((MeshFilter)c).sharedMesh.vertices.Length);
			if (c is Slider) s.Append(" value=" + F(((Slider)c).value));
			if (c is Renderer)
			{
				Renderer r = (Renderer)c;
				if (!r.enabled) s.Append(" (renderer off)");
				if (r.sharedMaterial != null) s.Append(" material=" + r.sharedMaterial.name + " colour=" + r.sharedMaterial.color);
			}
			if (c is CarControl)
			{
				CarControl car = (CarControl)c;
				s.Append(" motor=" + F(car.motorInput) + " brake=" + F(car.brakeInput) + " steer=" + F(car.steerInput) + " gear=" + car.gearInput + " handbrake=" + F(car.handbrakeInput));
			}
			if (c is Rigidbody && ((Rigidbody)c).velocity != Vector3.zero) s.Append(" velocity=" + ((Rigidbody)c).velocity);
		}
		s.Append('\n');
		// Inactive children are skipped along with their whole subtree, such as the hidden overlay
		// screens.
		foreach (Transform child in t) if (child.gameObject.activeInHierarchy) Show(child, depth + 1, s);
	}
}
