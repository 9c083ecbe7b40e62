// The start: does the Unity player's part. It builds the menu scene, steps frames at 60 a second
// of game time, feeds input, and reads commands on standard input (see README.md), answering on
// standard output; the game's log goes to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		string server = "http://127.0.0.1:5080";
		string data = "data";
		// The loop stops one short of the end, so a flag with no value after it is ignored; ++i
		// skips the value just used, e.g. "--data d" sets data to "d".
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--server") server = args[++i];
			else if (args[i] == "--data") data = args[++i];
		}

		// Start must run before any command so the scene exists when commands look objects up.
		Start(server, data);
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are skipped; "quit" or the end of input both
			// fall through to Quit.
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line == "quit") break;
			try
			{
				// Any exception from a command becomes a single "error: …" answer, so the loop
				// keeps reading.
				Console.Out.WriteLine(Command(line));
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("error: " + e.Message);
			}
			// Flushing after each answer lets a program reading the pipe see it before sending the
			// next command.
			Console.Out.Flush();
		}
		Quit();
		return 0;
	}

	/// <summary>Points the game at the server setting and loads the menu scene.</summary>
	public static void Start(string server, string data)
	{
		Engine.DataPath = Path.GetFullPath(data);
		Directory.CreateDirectory(Engine.DataPath);
		NetworkEngine.Instance.serverURL = server.TrimEnd('/');
		PhotonNetwork.ServerAddress = "ws" + server.TrimEnd('/').Substring(4) + "/photon";
		SceneBuilder.BuildMenuScene();
		Engine.Step();
	}

	public static void Quit()
	{
		Engine.SendMessageToAll("OnApplicationQuit", null);
		PlayerPrefs.Save();
	}

	/// <summary>Runs one command line and returns what it prints.</summary>
	public static string Command(string line)
	{
		// At most three parts, so the third keeps its inner spaces: "click Panel Open Shop" gives
		// ["click", "Panel", "Open Shop"]. A missing argument throws, and Main reports it as an
		// error.
		string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0])
		{
			case "wait":
				// The invariant culture makes "0.5" parse the same whatever the machine's locale.
				Engine.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
				return "ok";
			case "screen":
				return ScreenText();
			case "click":
				return Click(parts[1], parts[2].Split(new[] { ' ' }, 2));
			case "type":
				InputField field = FindActive(parts[1]).GetComponent<InputField>();
				// With no text after the name the field is cleared.
				field.text = parts.Length > 2 ? parts[2] : "";
				return "ok";
			case "throw":
				Throw(Parse(parts[1]), Parse(parts[2]));
				return "ok";
			case "key":
				// Any arguments are ignored; Escape is held for one frame and released on the
				// next, so the game sees a press and then a release.
				Input.SetKey(KeyCode.Escape, true);
				Engine.Step();
				Input.SetKey(KeyCode.Escape, false);
				Engine.Step();
				return "ok";
			case "notify":
				// The JSON is taken from the first '{' on the whole line, so it may contain
				// spaces.
				Notify(JObject.Parse(line.Substring(line.IndexOf('{'))));
				return "ok";
		}
		return "unknown command: " + parts[0];
	}

	static float Parse(string s)
	{
		return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>The touch gesture UserPlayer reads: press, then release over the aimed board point.</summary>
	public static void Throw(float x, float y)
	{
		// The board point is shifted by BoardOffset, the same offset SceneBuilder gives the main
		// camera, before it is projected to screen space.
		Vector3 target = Camera.main.WorldToScreenPoint(new Vector3(x, y + GameModeBase.BoardOffset, 0f));
		// The press is at the target's screen x but at y 0, the bottom edge. The release over the
		// target follows one frame later.
		Input.SetMouse(new Vector3(target.x, 0f, 0f), true);
		Engine.Step();
		Input.SetMouse(target, false);
		Engine.Step();
	}

	/// <summary>{"clicked":bool, "text":s, "gamedata":{guid, message, type, avatar, prize}}</summary>
	static void Notify(JObject json)
	{
		var userData = new Dictionary<string, string>();
		// gamedata is passed on as compact JSON text; a missing text becomes "".
		if (json["gamedata"] != null) userData["gamedata"] = json["gamedata"].ToString(Newtonsoft.Json.Formatting.None);
		var note = new UTNotifications.ReceivedNotification((string)json["text"] ?? "", userData);
		// Only an explicit true counts as clicked; false or a missing value delivers it as
		// received.
		if ((bool?)json["clicked"] == true) UTNotifications.Manager.Instance.DeliverClicked(note);
		else UTNotifications.Manager.Instance.DeliverReceived(new List<UTNotifications.ReceivedNotification> { note });
		Engine.Step();
	}

	/// <summary>The most recently made active object of that name; NAME#N is the N-th (from 1) of them, in the order made.</summary>
	public static GameObject FindActive(string name)
	{
		int hash = name.LastIndexOf('#'), nth = 0;
		// "Button#2" gives name "Button" and nth 2. A leading '#' or a non-numeric suffix leaves
		// the name whole with nth 0, and "#0" also means the last match.
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
		var all = UnityEngine.Object.FindObjectsOfType<Transform>()
			.Where(t => t.gameObject.activeInHierarchy && t.name == name)
			.Select(t => t.gameObject).ToList();
		GameObject found = nth > 0 ? all.ElementAtOrDefault(nth - 1) : all.LastOrDefault();
		// This also throws when N is larger than the number of matches.
		if (found == null) throw new InvalidOperationException("no active object " + name);
		return found;
	}

	/// <summary>Calls a public method on a component of the object, as a button's wiring would.</summary>
	public static string Click(string objectName, string[] call)
	{
		GameObject target = FindActive(objectName);
		string method = call[0];
		string arg = call.Length > 1 ? call[1] : null;
		foreach (Component c in target.GetComponents<Component>())
		{
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				ParameterInfo[] ps = m.GetParameters();
				// The first public method, across the components in GetComponents order, with that
				// name and zero or one parameters wins. A later overload is never tried, even if
				// converting the argument fails.
				if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
				// A GameObject argument may be a hidden child of the clicked object (a tab's screen), as the button's wiring names it.
				Transform hidden = arg == null || ps[0].ParameterType != typeof(GameObject) ? null : target.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == arg && !t.gameObject.activeInHierarchy);
				object[] values = arg == null ? new object[0] : new[] { hidden != null ? hidden.gameObject : Convert(arg, ps[0].ParameterType) };
				try { m.Invoke(c, values); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				Engine.Step();
				return "ok";
			}
		}
		throw new InvalidOperationException("no method " + method + " on " + objectName);
	}

	static object Convert(string arg, Type type)
	{
		if (type == typeof(string)) return arg;
		if (type.IsEnum) return Enum.Parse(type, arg);
		// A prefab of that name is preferred over an active scene object.
		if (type == typeof(GameObject)) return SceneBuilder.Prefabs.TryGetValue(arg, out GameObject p) ? p : FindActive(arg);
		if (typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = SceneBuilder.Prefabs.TryGetValue(arg, out GameObject p) ? p : FindActive(arg);
			// GetComponent may return null when the object lacks that component.
			return type == typeof(RectTransform) || type == typeof(Transform) ? go.transform : go.GetComponent(type);
		}
		// Anything else is converted from text, e.g. "3" to an int.
		return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>The open page, overlay and popup, and the active texts, inputs and toggles under them.</summary>
	public static string ScreenText()
	{
		var sb = new StringBuilder();
		MenuManager menu = UnityEngine.Object.FindObjectOfType<MenuManager>();
		if (menu != null)
		{
			foreach (string layer in new[] { "page", "overlay", "popup" })
			{
				// Reads MenuManager's private fields by built name: "page" gives "_currentPage".
				// If that field doesn't exist, GetField returns null and this line throws.
				var open = typeof(MenuManager).GetField("_current" + char.ToUpper(layer[0]) + layer.Substring(1), BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu) as RectTransform;
				if (open == null) continue;
				sb.AppendLine(layer + ": " + open.name);
				Describe(open, "  ", sb);
			}
			if (menu.Header != null && menu.Header.gameObject.activeInHierarchy)
			{
				sb.AppendLine("header:");
				Describe(menu.Header.transform, "  ", sb);
			}
			if (menu.DataLoading != null && menu.DataLoading.DataText.gameObject.activeInHierarchy)
			{
				sb.AppendLine("loading: " + menu.DataLoading.DataText.text);
			}
		}
		NotificationManager notes = UnityEngine.Object.FindObjectOfType<NotificationManager>();
		if (notes != null && notes.NotificationHolder != null && notes.NotificationHolder.childCount > 0)
		{
			sb.AppendLine("notification:");
			Describe(notes.NotificationHolder, "  ", sb);
		}
		GameObject gameUI = GameObject.FindGameObjectWithTag("GameUI");
		if (gameUI != null && gameUI.transform.childCount > 0)
		{
			sb.AppendLine("game:");
			Describe(gameUI.transform, "  ", sb);
		}
		// TrimEnd drops the last line break, so an empty screen answers "".
		return sb.ToString().TrimEnd();
	}

	static void Describe(Transform root, string indent, StringBuilder sb)
	{
		// This includes root itself, and only active objects.
		foreach (Transform t in root.GetComponentsInChildren<Transform>(false))
		{
			if (!t.gameObject.activeInHierarchy) continue;
			Text text = t.GetComponent<Text>();
			// A Text directly under an InputField is skipped because the input's own line shows
			// its value. Line breaks become " / " so each entry stays on one output line.
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text) && t.parent.GetComponent<InputField>() == null)
			{
				sb.AppendLine(indent + t.name + ": " + text.text.Replace("\n", " / "));
			}
			InputField input = t.GetComponent<InputField>();
			if (input != null) sb.AppendLine(indent + "[" + t.name + "] = " + input.text);
			Toggle toggle = t.GetComponent<Toggle>();
			if (toggle != null) sb.AppendLine(indent + "(" + t.name + ") " + (toggle.isOn ? "on" : "off"));
		}
	}
}
