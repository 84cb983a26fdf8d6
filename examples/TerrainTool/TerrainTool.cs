/*
 * The commands of the terrain tool's start: set and get fields of the tool by path, call its
 * public methods (or those of a part at a path, PATH.METHOD), generate as the editor window's
 * update loop does, and write raw bytes to a file. new fills constructor arguments with the tool
 * or defaults, result is what the last call returned, a type is given by its name and x,y,..
 * fills an array of numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TerrainTool
{
	/// <summary>
	/// Every path not starting with result is read from this object. Start must run before Run.
	/// </summary>
	public static terraincomposer_save Tool;
	/// <summary>
	/// Every call overwrites this, with null after a void method. Paths starting with result read
	/// from it.
	/// </summary>
	static object Result;
	public static bool Finished { get { return EngineHost.QuitRequested; } }
	/// <summary>
	/// Reaches public and non-public instance members, so set and get can touch private fields.
	/// Static members are left out.
	/// </summary>
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static void Start()
	{
		Tool = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
	}

	static List<string> Tokens(string path)
	{
		// "terrains[0].size" becomes terrains, [0] and size. Dots and any other characters only
		// separate tokens. A leading @ is dropped, so @class reads the member class.
		return Regex.Matches(path, @"\[\d+\]|[A-Za-z_@][A-Za-z0-9_]*").Cast<Match>().Select(m => m.Value.TrimStart('@')).ToList();
	}

	static object Read(object target, string token)
	{
		// Index tokens go through IList, so they work on arrays and lists alike. Fields are tried
		// before properties of the same name.
		if (token.StartsWith("[")) return ((IList)target)[int.Parse(token.Trim('[', ']'))];
		Type t = target.GetType();
		FieldInfo f = t.GetField(token, Members);
		if (f != null) return f.GetValue(target);
		PropertyInfo p = t.GetProperty(token, Members);
		if (p == null) throw new ArgumentException(t.Name + " has no member " + token);
		return p.GetValue(target);
	}

	static Type TypeOf(object target, string token)
	{
		Type t = target.GetType();
		// For an index token, this is the element type of an array or the first generic argument
		// of a list.
		if (token.StartsWith("[")) return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
		FieldInfo f = t.GetField(token, Members);
		return f != null ? f.FieldType : t.GetProperty(token, Members).PropertyType;
	}

	static void Put(object target, string token, object value)
	{
		// An index equal to Count appends: on a list of 3 items, [3] adds an item and [2] replaces
		// one. Arrays cannot grow, so IList.Add on one throws NotSupportedException.
		if (token.StartsWith("[") && int.Parse(token.Trim('[', ']')) == ((IList)target).Count) { ((IList)target).Add(value); return; }
		if (token.StartsWith("[")) { ((IList)target)[int.Parse(token.Trim('[', ']'))] = value; return; }
		FieldInfo f = target.GetType().GetField(token, Members);
		if (f != null) f.SetValue(target, value); else target.GetType().GetProperty(token, Members).SetValue(target, value);
	}

	/// <summary>The value at a path below the tool, such as terrains[0].size.</summary>
	public static object Eval(string path)
	{
		List<string> tokens = Tokens(path);
		// A leading result token starts from the last call's return value instead of the tool, as
		// in result[0].name.
		object o = tokens[0] == "result" ? Result : Tool;
		foreach (string token in tokens.Skip(tokens[0] == "result" ? 1 : 0))
		{
			// Stops with the path and the failing token, instead of a bare null reference.
			if (o == null) throw new ArgumentException(path + ": null before " + token);
			o = Read(o, token);
		}
		return o;
	}

	static object SetPath(object target, List<string> tokens, int i, string text)
	{
		// Walks down to the last token, then parses the text into that member's declared type.
		if (i == tokens.Count - 1) Put(target, tokens[i], Parse(text, TypeOf(target, tokens[i])));
		else
		{
			object child = Read(target, tokens[i]);
			object updated = SetPath(child, tokens, i + 1, text);
			// Read hands back a boxed copy of a struct, so the changed copy is written back up the
			// chain. For terrains[0].size.x, x is set on the boxed Vector3 and then stored into
			// size. Reference-type children change in place and are not written back.
			if (updated != null && updated.GetType().IsValueType) Put(target, tokens[i], updated);
		}
		return target;
	}

	/// <summary>
	/// "1,2.5,3" becomes 1, 2.5 and 3.
	/// </summary>
	static float[] Floats(string text) { return text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray(); }

	/// <summary>A literal of the given type: numbers, true/false, enum members, x,y[,z[,w]] for
	/// vectors, colours, rects and curve keys (time,value[,in,out]), "text", null, new, new(W,H) (a
	/// constructor's whole numbers); anything else is a path. Setting the element one past a list's
	/// end appends it.</summary>
	public static object Parse(string text, Type type)
	{
		if (text == "null") return null;
		if (text == "new") return New(type);
		// For new(W,H), every argument is an int: new(512,512) calls a two-int constructor.
		if (text.StartsWith("new(")) return Activator.CreateInstance(type, text.Substring(4).TrimEnd(')').Split(',').Select(a => (object)int.Parse(a)).ToArray());
		// Words keeps a quoted run as one word, quotes included, and the quotes are stripped here.
		if (type == typeof(string)) return text.Trim('"');
		// Type names are looked up only in the assembly holding terraincomposer_save. An unknown
		// name gives null.
		if (type == typeof(Type)) return typeof(terraincomposer_save).Assembly.GetType(text);
		// Only text containing a comma is read as a list here. Each number is converted to the
		// element type.
		if (type.IsArray && type.GetElementType().IsPrimitive && text.Contains(","))
		{
			Array a = Array.CreateInstance(type.GetElementType(), Floats(text).Length);
			for (int i = 0; i < a.Length; i++) a.SetValue(Convert.ChangeType(Floats(text)[i], type.GetElementType(), CultureInfo.InvariantCulture), i);
			return a;
		}
		// Enum member names must match case exactly.
		if (type.IsEnum) return Enum.Parse(type, text);
		float[] v;
		if (type == typeof(Vector2)) { v = Floats(text); return new Vector2(v[0], v[1]); }
		// A missing z defaults to 0, a missing colour alpha to 1, and missing keyframe tangents to
		// 0. For example, "0,1" is a keyframe at time 0 with value 1 and flat tangents.
		if (type == typeof(Vector3)) { v = Floats(text); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0); }
		if (type == typeof(Vector4)) { v = Floats(text); return new Vector4(v[0], v[1], v.Length > 2 ? v[2] : 0, v.Length > 3 ? v[3] : 0); }
		if (type == typeof(Color)) { v = Floats(text); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1); }
		if (type == typeof(Rect)) { v = Floats(text); return new Rect(v[0], v[1], v[2], v[3]); }
		if (type == typeof(Keyframe)) { v = Floats(text); return new Keyframe(v[0], v[1], v.Length > 2 ? v[2] : 0, v.Length > 3 ? v[3] : 0); }
		// The first character decides, so text starting with a letter other than true or false
		// falls through to a path.
		if (type.IsPrimitive && (char.IsDigit(text[0]) || text[0] == '-' || text[0] == '.' || text == "true" || text == "false"))
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		// For object-typed targets, numbers always become float, so "3" gives 3f.
		if (type == typeof(object) && text.Length > 0 && (char.IsDigit(text[0]) || text[0] == '-'))
			return float.Parse(text, CultureInfo.InvariantCulture);
		if (type == typeof(object) && (text == "true" || text == "false")) return text == "true";
		object o = Eval(text);
		// A path's value that is not already the target type is converted with ChangeType, such as
		// an int read from a path into a float field.
		return o == null || type.IsInstanceOfType(o) ? o : Convert.ChangeType(o, type, CultureInfo.InvariantCulture);
	}

	// a class without a parameterless constructor (tree_class) gets the tool and defaults
	static object New(Type type)
	{
		// Otherwise the constructor with the fewest parameters is used. Parameters of the tool's
		// type get Tool, value types get their default, and all others get null.
		if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
		ConstructorInfo c = type.GetConstructors().OrderBy(x => x.GetParameters().Length).First();
		return c.Invoke(c.GetParameters().Select(p => p.ParameterType == typeof(terraincomposer_save) ? Tool : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
	}

	static List<string> Words(string line)
	{
		// A quoted run such as "my terrain" stays one word, quotes included.
		return Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value).ToList();
	}

	public static string Run(string line)
	{
		List<string> words = Words(line.Trim());
		if (words.Count == 0 || words[0].StartsWith("#")) return "";
		try
		{
			switch (words[0])
			{
				case "set":
					// Only the path and the value are read. Any further words are ignored.
					SetPath(Tool, Tokens(words[1]), 0, words[2]);
					return "";
				case "get":
					return words[1] + " = " + Format(Eval(words[1]), 0) + "\n";
				case "call":
					return Call(words[1], words.Skip(2).ToList());
				case "generate":
					return Generate();
				case "write":
					// The path must lead to a byte array. The size reported is read back from the
					// written file.
					File.WriteAllBytes(words[2].Trim('"'), (byte[])Eval(words[1]));
					return "wrote " + new FileInfo(words[2].Trim('"')).Length + " bytes to " + words[2] + "\n";
				case "quit":
					Application.Quit();
					return "";
				default:
					return "unknown command " + words[0] + "\n";
			}
		}
		catch (Exception e)
		{
			// Exceptions thrown inside an invoked method arrive wrapped, so the inner one is
			// reported under its own type and message.
			if (e is TargetInvocationException) e = e.InnerException;
			return "error: " + e.GetType().Name + ": " + e.Message + "\n";
		}
	}

	/// <summary>A public method of the tool, or of the object at a path (PATH.METHOD), as the
	/// window called them on the tool's lists and classes.</summary>
	static string Call(string name, List<string> args)
	{
		// The last dot splits the target path from the method name: terrains[0].reset evaluates
		// terrains[0] and calls reset. With no dot, the call goes to the tool.
		int dot = name.LastIndexOf('.');
		object target = dot < 0 ? Tool : Eval(name.Substring(0, dot));
		name = name.Substring(dot + 1);
		// Takes the first public method in reflection order whose name fits and whose parameters
		// beyond the given count are all optional. Argument types play no part in choosing between
		// overloads.
		MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.FirstOrDefault(x => x.Name == name && x.GetParameters().Length >= args.Count && x.GetParameters().Skip(args.Count).All(p => p.IsOptional));
		if (m == null) throw new ArgumentException("no public method " + name + " with " + args.Count + " arguments");
		// Omitted optional parameters get their declared default values.
		object[] values = m.GetParameters().Select((p, i) => i < args.Count ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		// Result is updated before EndOfFrame runs.
		object result = Result = m.Invoke(target, values);
		EngineHost.EndOfFrame();
		return m.ReturnType == typeof(void) ? "called " + name + "\n" : name + " = " + Format(result, 0) + "\n";
	}

	/// <summary>What the editor window does: the tool generates on a copy of itself that points
	/// back at it, generate_begin first (generate_begin_mesh when it works on meshes, not terrains),
	/// then generate_output until generation ends.</summary>
	static string Generate()
	{
		terraincomposer_save copy = (terraincomposer_save)UnityEngine.Object.Instantiate(Tool);
		// The copy's script_base points at the tool itself.
		copy.script_base = Tool;
		StringBuilder s = new StringBuilder();
		copy.generate = true;
		// showTerrains selects terrain generation; otherwise mesh generation is used.
		int code = copy.settings.showTerrains ? copy.generate_begin() : copy.generate_begin_mesh();
		s.Append((copy.settings.showTerrains ? "generate_begin = " : "generate_begin_mesh = ") + code + "\n");
		int steps = 0;
		// The loop ends when the code drops to 0 or below, when generate turns false, or after
		// 100001 calls, since steps can reach 100001 before the check fails.
		while (code > 0 && copy.generate && steps <= 100000)
		{
			code = copy.generate_output(copy.prelayer);
			steps++;
		}
		// The step line appears only if generate_output ran at least once. A begin code of 0
		// prints just the first line.
		if (steps > 0) s.Append("generate_output = " + code + " after " + steps + " steps\n");
		// The copy's whole GameObject is destroyed once the loop ends.
		UnityEngine.Object.DestroyImmediate(copy.gameObject);
		return s.ToString();
	}

	/// <summary>
	/// Turns -0 into 0 and rounds to four decimals, so 0.123456 prints as 0.1235.
	/// </summary>
	static string FormatFloat(float v) { return (v == 0 ? 0 : v).ToString("0.####", CultureInfo.InvariantCulture); }

	public static string Format(object v, int depth)
	{
		// Nested lines are indented two spaces per depth, one level deeper than the caller.
		string pad = "\n" + new string(' ', 2 * (depth + 1));
		if (v == null) return "null";
		if (v is float) return FormatFloat((float)v);
		if (v is double) return FormatFloat((float)(double)v);
		if (v is string) return "\"" + v + "\"";
		if (v is float[,])
		{
			float[,] a = (float[,])v;
			// Prints the dimensions, such as 3x4, then one line per first index holding the
			// second-index values.
			return a.GetLength(0) + "x" + a.GetLength(1) + string.Concat(Enumerable.Range(0, a.GetLength(0))
				.Select(y => pad + string.Join(" ", Enumerable.Range(0, a.GetLength(1)).Select(x => FormatFloat(a[y, x])))));
		}
		if (v is int[,])
		{
			int[,] a = (int[,])v;
			return a.GetLength(0) + "x" + a.GetLength(1) + string.Concat(Enumerable.Range(0, a.GetLength(0))
				.Select(y => pad + string.Join(" ", Enumerable.Range(0, a.GetLength(1)).Select(x => a[y, x]))));
		}
		if (v is float[,,])
		{
			float[,,] a = (float[,,])v;
			// Prints one block per last index, labelled layer 0, layer 1 and so on, each laid out
			// as a 2D grid.
			return string.Concat(Enumerable.Range(0, a.GetLength(2)).Select(l => pad + "layer " + l + ":" + string.Concat(Enumerable.Range(0, a.GetLength(0))
				.Select(y => pad + "  " + string.Join(" ", Enumerable.Range(0, a.GetLength(1)).Select(x => FormatFloat(a[y, x, l])))))));
		}
		if (v is byte[]) return ((byte[])v).Length + " bytes";
		if (v is TerrainData)
		{
			TerrainData d = (TerrainData)v;
			StringBuilder s = new StringBuilder(d.name + " size " + d.size + " heightmap " + d.heightmapResolution + " alphamap " + d.alphamapResolution + " detail " + d.detailResolution);
			s.Append(pad + "heights " + Format(d.GetHeights(0, 0, d.heightmapResolution, d.heightmapResolution), depth + 1));
			// Alphamaps are printed only when there are splat prototypes. Heights, each detail
			// layer and the tree list are printed in full.
			if (d.splatPrototypes.Length > 0) s.Append(pad + "alphamaps" + Format(d.GetAlphamaps(0, 0, d.alphamapResolution, d.alphamapResolution), depth + 1));
			for (int i = 0; i < d.detailPrototypes.Length; i++) s.Append(pad + "detail layer " + i + " " + Format(d.GetDetailLayer(0, 0, d.detailResolution, d.detailResolution, i), depth + 1));
			s.Append(pad + "trees " + d.treeInstances.Length + string.Concat(d.treeInstances.Select(t => pad + "  prototype " + t.prototypeIndex + " at " + t.position)));
			return s.ToString();
		}
		if (v is Texture2D)
		{
			Texture2D t = (Texture2D)v;
			string head = "Texture2D " + t.width + "x" + t.height;
			// Textures over 4096 pixels print the header only: 64x64 is still listed in full,
			// 65x64 is not. Only the red channel is printed, one line per row from y = 0.
			if (t.width * t.height > 4096) return head;
			return head + string.Concat(Enumerable.Range(0, t.height).Select(y => pad + string.Join(" ", Enumerable.Range(0, t.width).Select(x => FormatFloat(t.GetPixel(x, y).r)))));
		}
		// Other Unity objects print their name and type only.
		if (v is UnityEngine.Object) return ((UnityEngine.Object)v).name + " (" + v.GetType().Name + ")";
		if (v is IList)
		{
			IList l = (IList)v;
			return l.Count + " items" + string.Concat(Enumerable.Range(0, l.Count).Select(i => pad + "[" + i + "] " + Format(l[i], depth + 1)));
		}
		Type type = v.GetType();
		// Structs print through ToString.
		if (type.IsPrimitive || type.IsEnum || type.IsValueType) return v.ToString();
		// Below the top level, plain class objects print only their type name.
		if (depth > 0) return type.Name;
		// At the top level, only public fields of primitive, enum, string or UnityEngine struct
		// type are listed.
		return type.Name + string.Concat(type.GetFields(BindingFlags.Instance | BindingFlags.Public)
			.Where(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || f.FieldType.Namespace == "UnityEngine" && f.FieldType.IsValueType)
			.Select(f => pad + f.Name + " = " + Format(f.GetValue(v), depth + 1)));
	}
}
