// Stands in for the engine's player: the build output is the game's data folder; it loads a scene's root object and runs the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class UnityPlayer
{
	// The scene files are not here: a scene is its root object with its component; its other objects are blank placeholders.
	static readonly Dictionary<string, string> roots = new Dictionary<string, string>
	{
		{ "login", "Login.Login" },
		{ "mothership", "EditorContext" },
		{ "battle", "SimulationContext" },
		{ "custommap", "CustomMapStarter" },
		{ "damagesimulator", "DamageSimulatorRoot" },
	};

	static int escaped, errors;

	// player <scene | file.rc15replay> [-frames N] [game arguments...]: the game reads its own arguments from the command line.
	static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "login";
		if (scene.EndsWith(".rc15replay", StringComparison.OrdinalIgnoreCase))
			scene = "mothership";
		int at = Array.IndexOf(args, "-frames");
		int frames = at >= 0 && at + 1 < args.Length ? int.Parse(args[at + 1]) : 10;
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.GetDirectoryName(Path.GetDirectoryName(AppContext.BaseDirectory)));
		Application.logMessageReceived += OnLog;
		try
		{
			Component root = Load(scene);
			EngineLoop.LevelLoaded += level => Load(level == CustomMaps.VanillaMaps[0] ? "mothership" : CustomMaps.IsCustomMap(level) ? "custommap" : "battle");
			EngineLoop.RunFrames(frames);
			Console.WriteLine("scene " + scene + ": root " + root.GetType().FullName + ", " + frames + " frames, level " + Application.loadedLevelName);
			foreach (MonoBehaviour context in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
				for (Type t = context.GetType(); t != null; t = t.BaseType)
					if (t.IsGenericType && t.GetGenericTypeDefinition().Name == "UnityContext`1")
					{
						Type rootType = t.GetGenericArguments()[0];
						object built = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).First(f => f.FieldType == rootType).GetValue(context);
						object container = built?.GetType().GetProperty("container")?.GetValue(built);
						Console.WriteLine("context " + context.GetType().Name + ": " + rootType.Name + (built == null ? " not built" : " built, container " + (container?.GetType().Name ?? "null")));
					}
			MonoBehaviour[] live = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
			Console.WriteLine("behaviours " + live.Length + ": " + string.Join(", ", live.Select(b => b.GetType().Name).Distinct()));
			Console.WriteLine("escaped exceptions " + escaped + ", errors logged " + errors);
			return escaped == 0 ? 0 : 1;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			return 2;
		}
	}

	// Loads a scene: its root object is built inactive, its scene references are filled, then it wakes.
	static Component Load(string scene)
	{
		string typeName;
		if (!roots.TryGetValue(scene, out typeName))
			throw new ArgumentException("unknown scene " + scene + "; one of: " + string.Join(", ", roots.Keys) + ", or a .rc15replay file");
		Type type = Type.GetType(typeName + ", Assembly-CSharp", true);
		GameObject go = new GameObject(type.Name);
		go.SetActive(false);
		Component root = go.AddComponent(type);
		for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && f.GetValue(root) == null)
					f.SetValue(root, Placeholder(f));
		go.SetActive(true);
		return root;
	}

	static object Placeholder(FieldInfo f)
	{
		Type t = f.FieldType;
		if (t == typeof(GameObject))
			return new GameObject(f.Name);
		if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
			return new GameObject(f.Name).AddComponent(t);
		if (t.IsArray)
			return Array.CreateInstance(t.GetElementType(), 0);
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(t);
		return null;
	}

	// An exception the engine caught (it escaped a script message or coroutine) counts against the run; one the code logs itself does not.
	static void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error)
			errors++;
		if (type != LogType.Exception)
			return;
		Type caller = new StackTrace().GetFrames().Select(f => f.GetMethod()?.DeclaringType)
			.FirstOrDefault(t => t != null && t != typeof(UnityPlayer) && t != typeof(UnityEngine.Debug) && t != typeof(Application));
		if (caller != null && caller.Assembly == typeof(Application).Assembly)
		{
			escaped++;
			Console.Error.WriteLine("escaped a script: " + condition + "\n" + stackTrace);
		}
	}
}
