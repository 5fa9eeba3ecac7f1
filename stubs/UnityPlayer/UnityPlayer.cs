// Stands in for the engine's player: the build output is the game's data folder; it loads a scene's root object and runs the frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class UnityPlayer
{
	// The scene files are not here: a scene is its root object and the objects that nothing in code adds (the scene holds them); what they reference is a blank placeholder.
	// A name after "-" lies hidden in the scene until the code shows it.
	static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>
	{
		{ "login", new[] { "Login.Login", "CheckGameVersion", "EasyAntiCheatClient" } },
		{ "mothership", new[] { "EditorContext", "PauseMenuWidget", "Mothership.TechTree", "CubeSelector", "CubeDepot", "RobotShopView", "Mothership.GarageView", "HUDChatWidget", "Social",
			"-Mothership.LevelRewardsWidget", "-HeroBonusesRewardsWidget", "Mothership.BattleCountdownScreen", "GalaxyCashATMView", "RankedBattleTimerView", "Mothership.EnterPlanetDialogue" } },
		{ "battle", new[] { "SimulationContext", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData" } },
		{ "custommap", new[] { "CustomMapStarter", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData" } },
		{ "damagesimulator", new[] { "DamageSimulatorRoot", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData" } },
	};

	static int escaped;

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
			GameServers.GameServer.Start();
			if (scene != "login")
				StartSession();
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
			Console.WriteLine("escaped exceptions " + escaped);
			return escaped == 0 ? 0 : 1;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			return 2;
		}
	}

	// A later scene starts as the login and loading scenes leave the game: their local steps have run (data and assets folders, Config.xml,
	// cube tag and description files); no server is reached.
	static void StartSession()
	{
		Assembly game = Assembly.Load("Assembly-CSharp");
		game.GetType("CustomClasses.PersistentDataFolder", true).GetMethod("Start", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		game.GetType("CustomClasses.AssetsFolder", true).GetMethod("Start", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		var localData = (Svelto.Tasks.SerialTaskCollection)game.GetType("InitialiseAndLoadLevel", true)
			.GetMethod("LoadLocalData", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		bool loaded = false;
		localData.onComplete += () => loaded = true;
		TaskRunner.Instance.Run(localData);
		for (int i = 0; i < 30 && !loaded; i++)
			EngineLoop.RunFrames(1);
	}

	// The scene's first object is its root; the others lie below it, so a context finds them.
	static Component Load(string scene)
	{
		string[] typeNames;
		if (!scenes.TryGetValue(scene, out typeNames))
			throw new ArgumentException("unknown scene " + scene + "; one of: " + string.Join(", ", scenes.Keys) + ", or a .rc15replay file");
		Component root = null;
		foreach (string typeName in typeNames)
		{
			Type type = Type.GetType(typeName.TrimStart('-') + ", Assembly-CSharp", true);
			Component built = Build(type.Name, type, 2);
			if (root == null)
				root = built;
			else
			{
				built.transform.SetParent(root.transform);
				built.gameObject.SetActive(!typeName.StartsWith("-"));
			}
		}
		root.gameObject.SetActive(true);
		return root;
	}

	// A scene object is built inactive and its scene references are filled (placeholders, a few levels deep); like a placeholder, it holds any script asked of it.
	static Component Build(string name, Type type, int depth)
	{
		GameObject go = new GameObject(name) { placeholder = true };
		go.SetActive(false);
		Component built = go.AddComponent(type);
		for (Type t = type; depth > 0 && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && f.GetValue(built) == null)
					f.SetValue(built, Placeholder(f, depth - 1));
		return built;
	}

	// A dialog lies hidden in the scene until it is shown.
	static object Placeholder(FieldInfo f, int depth)
	{
		Type t = f.FieldType;
		bool shown = !f.Name.EndsWith("Dialog", StringComparison.OrdinalIgnoreCase);
		if (t == typeof(GameObject))
		{
			GameObject go = new GameObject(f.Name) { placeholder = true };
			go.SetActive(shown);
			return go;
		}
		if (t == typeof(AnimationCurve))
			return new AnimationCurve();
		if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
			return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t) : null;
		Component placeholder = Build(f.Name, t, depth);
		placeholder.gameObject.SetActive(shown);
		return placeholder;
	}

	// An exception the engine caught (it escaped a script message or coroutine) counts against the run; one the code logs itself does not.
	static void OnLog(string condition, string stackTrace, LogType type)
	{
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
