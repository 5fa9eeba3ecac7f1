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
			"-Mothership.LevelRewardsWidget", "-HeroBonusesRewardsWidget", "Mothership.BattleCountdownScreen", "GalaxyCashATMView", "EnterCodeScreen", "RankedBattleTimerView", "Mothership.EnterPlanetDialogue", "Mothership.GridSizeData", "HintSystemData" } },
		{ "battle", new[] { "SimulationContext", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData" } },
		{ "custommap", new[] { "CustomMapStarter", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData" } },
		{ "damagesimulator", new[] { "DamageSimulatorRoot", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData" } },
	};

	// The UI events that a scene wires to its root's methods (NGUI's event lists): object, component.list, method; an object that no field
	// of the root references lies below the root.
	static readonly Dictionary<string, string[]> wiring = new Dictionary<string, string[]>
	{
		{ "login", new[] { "LoginButton UIButton.onClick OnClickLoginButton", "ForgotPassword UIButton.onClick OnClickRecoverPassword",
			"username UIInput.onSubmit OnSubmitUsername", "password UIInput.onSubmit OnSubmitPassword" } },
	};

	static int escaped;

	// player <scene | file.rc15replay> [-frames N] [-click <object>[@<frame>]]... [-type <input> <text>[@<frame>]]... [-key <key or button>[@<frame>]]... [game arguments...]:
	// the game reads its own arguments from the command line; a person's input runs at the end of its frame (default: half the run), in the order given.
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
			var inputs = new List<(int frame, string option, string target, string text)>();
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "-click" || args[i] == "-key" || args[i] == "-type" && i + 2 < args.Length)
				{
					string option = args[i], target = args[++i], text = option == "-type" ? args[++i] : null;
					inputs.Add((option == "-type" ? AtFrame(ref text, frames / 2) : AtFrame(ref target, frames / 2), option, target, text));
				}
			int ran = 0;
			foreach (var input in inputs.OrderBy(input => input.frame))
			{
				EngineLoop.RunFrames(input.frame - ran);
				ran = Math.Max(ran, input.frame);
				if (!Press(input.option, input.target, input.text))
					return 3;
			}
			EngineLoop.RunFrames(frames - ran);
			frames = Math.Max(frames, ran);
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
		string[] wires;
		if (wiring.TryGetValue(scene, out wires))
			foreach (string[] wire in wires.Select(w => w.Split(' ', '.')))
			{
				GameObject go = GameObject.Find(wire[0]);
				if (go == null)
				{
					go = new GameObject(wire[0]);
					go.transform.SetParent(root.transform);
				}
				Type uiType = Type.GetType(wire[1] + ", Assembly-CSharp", true);
				Component ui = go.transform.GetComponents(uiType).FirstOrDefault() ?? go.AddComponent(uiType);
				var handlers = (List<EventDelegate>)ui.GetType().GetField(wire[2]).GetValue(ui);
				handlers.Add(new EventDelegate((EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), root, wire[3])));
			}
		return root;
	}

	// Takes a value's "@<frame>" suffix off; without one, the frame given.
	static int AtFrame(ref string value, int frame)
	{
		int at = value.LastIndexOf('@');
		if (at < 0 || !int.TryParse(value.Substring(at + 1), out int parsed))
			return frame;
		value = value.Substring(0, at);
		return parsed;
	}

	// A click is what UICamera sends for a mouse click on the first active object of that name (or path a/b); typing fills an input and
	// submits it, as Enter does; a key is pressed for one frame.
	static bool Press(string option, string target, string text)
	{
		if (option == "-key")
		{
			Input.Press(target);
			return true;
		}
		GameObject go = GameObject.Find(target);
		UIInput input = go?.GetComponents<UIInput>().FirstOrDefault();
		if (go == null || option == "-type" && input == null)
		{
			IEnumerable<MonoBehaviour> takers = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
				.Where(b => option == "-type" ? b is UIInput : b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
			Console.Error.WriteLine(option + " " + target + ": no active " + (option == "-type" ? "input" : "object") + " of that name at frame " + Time.frameCount
				+ "; active ones taking it: " + string.Join(", ", takers.Select(b => b.name).Distinct()));
			return false;
		}
		if (option == "-type")
		{
			input.isSelected = true;
			input.value = text;
			input.Submit();
			return true;
		}
		UICamera.Notify(go, "OnPress", true);
		UICamera.Notify(go, "OnPress", false);
		UICamera.Notify(go, "OnClick", null);
		return true;
	}

	// A scene object is built inactive and its scene references are filled (placeholders, a few levels deep, an unset text empty as the engine's
	// serializer leaves it); like a placeholder, it holds any script asked of it.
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
		if (t == typeof(string))
			return string.Empty;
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
