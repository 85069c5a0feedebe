// The start: plays the engine's part. It loads the MainMenu scene, then reads commands from
// standard input, one a line, and runs frames, input, clicks and messages as Unity would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program
{
	const string Help = @"commands:
  frames [N]              run N frames (1)
  key NAME                press and release a key (Escape, W, Alpha1, 1..4, ...), then a frame
  hold NAME | release NAME  hold or let go of a key, a button or a mouse button (Mouse0..2)
  button NAME             press and release a button (FireBlaster, SwapMissile, FireMissile), then a frame
  axis NAME VALUE         set an axis (Horizontal, Vertical, Rotate, Zoom, Mouse ScrollWheel, Mouse X)
  finger I X Y | lift I   put finger I down or move it to screen X Y; lift it
  tap X Y                 a finger taps the screen at X Y
  drag X1 Y1 X2 Y2 [hold] a finger drags from one point to another (and rests there before lifting)
  click OBJECT            click a named object, then a frame
  type OBJECT TEXT        type text into a named input field (Username, Password), as the keyboard would
  send OBJECT METHOD [ARG]  send a message to a named object, as a button would, then a frame
  load SCENE              load a scene (MainMenu, InfantryMission, SpaceShipMission)
  offline on|off          take the device off or on the network
  show                    print what is on screen
  help | quit";

	/// <summary>
	/// Scenes are registered first so the name MainMenu has a builder when it is loaded; one frame
	/// runs before the first command is read.
	/// </summary>
	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene("MainMenu");
		Engine.Frame();
		Console.WriteLine("MainMenu loaded; type help for commands");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// A word is either a double-quoted run, kept without its quotes, or a run of non-space
			// characters: type Username "a b" gives type, Username and a b, and "" gives an empty
			// word.
			List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
			// Blank lines and lines whose first word starts with # are skipped without echo, which
			// also makes sure words[0] exists for Run.
			if (words.Count == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "quit") break;
			// A missing word raises ArgumentOutOfRangeException, which is an ArgumentException,
			// and bad numbers raise FormatException, so both are reported and the loop goes on;
			// any other exception leaves Main.
			try { Run(words); }
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { Console.WriteLine("? " + e.Message + " (help lists the commands)"); }
		}
	}

	public static void Run(List<string> w)
	{
		switch (w[0])
		{
			case "help": Console.WriteLine(Help); break;
			case "frames": Engine.Frame(w.Count > 1 ? int.Parse(w[1]) : 1); break;
			case "key":
			case "button":
				// A lone digit becomes its Alpha key name, so key 1 presses Alpha1, while key 12
				// or W is used as typed. Both the press and the release are set before the single
				// frame runs.
				string key = w[1].Length == 1 && char.IsDigit(w[1][0]) ? "Alpha" + w[1] : w[1];
				Input.SetHeld(key, true);
				Input.SetHeld(key, false);
				Engine.Frame();
				break;
			case "hold": Input.SetHeld(w[1], true); break;
			case "release": Input.SetHeld(w[1], false); break;
			// All words between the command and the last are joined with spaces into the axis
			// name: axis Mouse ScrollWheel -1 sets "Mouse ScrollWheel" to -1.
			case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Count - 2)), float.Parse(w[w.Count - 1])); break;
			case "finger": Input.fingers[int.Parse(w[1])] = new Vector2(float.Parse(w[2]), float.Parse(w[3])); break;
			case "lift": Input.fingers.Remove(int.Parse(w[1])); break;
			case "tap": Tap(float.Parse(w[1]), float.Parse(w[2])); break;
			// Any sixth word, whatever its text, turns the hold on.
			case "drag": Drag(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]), w.Count > 5); break;
			case "click": Send(w[1], "OnClick", null); break;
			case "type": Type(w[1], w.Count > 2 ? w[2] : string.Empty); break;
			case "send": Send(w[1], w[2], w.Count > 3 ? Argument(w[3]) : null); break;
			case "load": Engine.LoadScene(w[1]); Engine.Frame(); break;
			// Only the word on takes the device off the network; off or any other word makes it
			// reachable.
			case "offline": Application.internetReachability = w[1] == "on" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
			case "show": Show(); break;
			default: Console.WriteLine("? unknown command " + w[0] + " (help lists the commands)"); break;
		}
	}

	/// <summary>
	/// Tries int, then bool (case ignored), else keeps the text: 5 gives the int 5, True gives
	/// true, 1.5 stays the string "1.5".
	/// </summary>
	static object Argument(string text)
	{
		if (int.TryParse(text, out int i)) return i;
		if (bool.TryParse(text, out bool b)) return b;
		return text;
	}

	public static void Tap(float x, float y)
	{
		Input.fingers[0] = new Vector2(x, y);
		Engine.Frame();
		Input.fingers.Remove(0);
		Engine.Frame();
	}

	/// Moves a finger in ten steps, a frame each; with hold it rests at the end for a second.
	public static void Drag(float x1, float y1, float x2, float y2, bool hold)
	{
		Input.fingers[0] = new Vector2(x1, y1);
		Engine.Frame();
		for (int i = 1; i <= 10; i++)
		{
			// Step i of 10 lies i tenths of the way: drag 0 0 100 50 puts step 3 at (30, 15) and
			// step 10 on the end point.
			Input.fingers[0] = new Vector2(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10);
			Engine.Frame();
		}
		if (hold) Engine.Frame(60);
		// After the last move or the hold the finger lifts and one more frame runs, so a drag
		// takes 12 frames, or 72 with hold.
		Input.fingers.Remove(0);
		Engine.Frame();
	}

	public static void Send(string objectName, string method, object argument)
	{
		// The lookup and the message are handed to Engine.Invoke. GameObject.Find finds only
		// active objects, and DontRequireReceiver makes a missing method no error.
		Engine.Invoke(() => {
			GameObject go = GameObject.Find(objectName);
			if (go == null) Console.WriteLine("? no active object named " + objectName);
			else go.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
		});
		Engine.Frame();
	}

	static void Type(string objectName, string text)
	{
		GameObject go = GameObject.Find(objectName);
		UIInput input = go != null ? go.GetComponent<UIInput>() : null;
		if (input == null) Console.WriteLine("? no active input named " + objectName);
		else input.text = text;
	}

	static void Show()
	{
		Console.WriteLine("scene " + Application.loadedLevelName + "  timeScale " + Time.timeScale);
		// The menu's UI root is tried first, then the mission HUD, so each scene built by Scenes
		// has one of them.
		GameObject root = GameObject.Find("UI Root (3D)") ?? GameObject.Find("HUDManager");
		if (root != null)
		{
			TCTUIController ui = root.GetComponent<TCTUIController>();
			if (ui != null) Console.WriteLine("currentUI " + ui.currentUI + "  back button " + (ui.BackButtonEnabled ? "on" : "off"));
			var windows = new List<string>();
			for (int i = 0; i < root.transform.childCount; i++) if (root.transform.GetChild(i).gameObject.activeSelf) windows.Add(root.transform.GetChild(i).name);
			Console.WriteLine("windows: " + string.Join(", ", windows));
			// GetComponentsInChildren without arguments skips inactive objects, so labels in
			// hidden windows are not printed; newlines become spaces to keep one label per line.
			foreach (UILabel label in root.GetComponentsInChildren<UILabel>().Where(l => l.enabled && !string.IsNullOrEmpty(l.text)))
				Console.WriteLine("  " + label.name + ": " + label.text.Replace("\n", " "));
		}
		Camera cam = Camera.main;
		if (cam != null) Console.WriteLine("camera at " + cam.transform.position + " yaw " + cam.transform.eulerAngles.y.ToString("0") + " zoom " + cam.orthographicSize.ToString("0.0"));
		foreach (GameObject unit in GameObject.FindGameObjectsWithTag("unit"))
		{
			BaseManager m = unit.GetComponent<BaseManager>();
			Console.WriteLine("  unit " + unit.name + ": " + m.currentOrder + (m.currentTarget != null ? " " + m.currentTarget.name : "") + "  goal " + m.goalOrder + (m.selected ? "  selected" : ""));
		}
		if (Globals.myPlayerStats != null) Console.WriteLine("player CEP " + Globals.myPlayerStats.playerCEP + "  id '" + Globals.playerID + "'");
	}
}
