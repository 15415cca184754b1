/*
 * Turns one typed line into an action on the running farm scene and returns the text reply. Run
 * splits the line into words and picks the action from the first word. Driving, waiting and
 * clicking advance the game through PlayerLoop.RunFrames, so the scene's scripts run between
 * steps. Look and Describe build a text picture of the player's stats, the visible canvas and the
 * fields. The tractor and canvas passed to the constructor are shared by Drive and Look.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's input: one typed command a line, each answered in a line or a few. Driving moves
/// the tractor in small steps, a frame each, so that the triggers on its way fire.
/// </summary>
public class Commands
{
	public const string Help = "Commands: move X Z | goto NAME | click NAME | wait SECONDS | look | menu OBJECT ITEM | quit";
	/// <summary>
	/// Units per second of scaled time. At 60 frames a second and timeScale 1, one Drive step is 10
	/// × 1/60 ≈ 0.167 units.
	/// </summary>
	const float speed = 10f;

	readonly Transform tractor;
	readonly Transform canvas;

	public Commands(Transform tractor, Transform canvas)
	{
		this.tractor = tractor;
		this.canvas = canvas;
	}

	public string Run(string line)
	{
		// RemoveEmptyEntries drops the blanks that runs of spaces leave, so "move  3   4" still
		// gives the three words move, 3 and 4.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			// The words after the verb, joined again with single spaces, so a name typed with
			// extra spaces still matches an object name that has single spaces.
			string rest = string.Join(" ", words.Skip(1));
			switch (words.FirstOrDefault())
			{
				case "move":
					// "move 3 4" drives to (3, 0, 4). A missing coordinate throws
					// IndexOutOfRangeException, and a bad number throws FormatException; the
					// filter below catches both, and Run answers with Help.
					return Drive(new Vector3(Number(words[1]), 0, Number(words[2])));
				case "goto":
					var target = Find(rest);
					return target == null ? "There is no " + rest : Drive(target.position);
				case "click":
					return Click(rest);
				case "wait":
					// Seconds become a frame count at the current unscaled frame time. For
					// example, "wait 1" at 0.02 s a frame runs Math.Round(50) = 50 frames, whether
					// or not the game is paused.
					PlayerLoop.RunFrames((int)Math.Round(Number(words[1]) / Time.unscaledDeltaTime));
					return "Waited " + words[1] + " s";
				case "look":
					return Look();
				case "menu":
					return Menu(words[1], string.Join(" ", words.Skip(2)));
				case "quit":
					Application.Quit();
					return "Saved";
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
		{
		}
		// Reached for an unknown verb, for an empty line (FirstOrDefault gives null, which matches
		// no case) and for a caught parse or index error.
		return Help;
	}

	/// <summary>
	/// The invariant culture makes "1.5" parse the same on every machine locale.
	/// </summary>
	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	/// <summary>
	/// Returns the first found Transform whose name matches exactly, or null.
	/// </summary>
	static Transform Find(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name);

	string Drive(Vector3 target)
	{
		// Caps the drive: at 0.167 units a frame, 100000 frames cover about 16700 units before the
		// drive gives up.
		for (int frame = 0; frame < 100000; frame++)
		{
			var way = target - tractor.position;
			// Height is ignored, so a target above or below the tractor still counts as reached.
			way.y = 0;
			if (way.magnitude < 0.01f)
			{
				return "Arrived at " + tractor.position;
			}
			// With timeScale 0 the step below would be zero, and the loop would spin through every
			// frame without moving.
			if (Time.timeScale == 0)
			{
				return "The game is paused; the tractor stands at " + tractor.position;
			}
			// The yaw comes from Atan2(x, z), in degrees. For example, a way of (1, 0, 0) gives
			// 90°, facing +x.
			tractor.rotation = Quaternion.Euler(0, (float)(Math.Atan2(way.x, way.z) * 180 / Math.PI), 0);
			// The step is min(speed × unscaled delta × timeScale, distance left), so the tractor
			// never overshoots. With 0.1 units left and a 0.167 step, it moves exactly 0.1.
			tractor.position += way / way.magnitude * Math.Min(speed * Time.unscaledDeltaTime * Time.timeScale, way.magnitude);
			// One frame per step lets the colliders and triggers along the path react before the
			// next move.
			PlayerLoop.RunFrames(1);
		}
		return "Stopped at " + tractor.position;
	}

	/// <summary>The click comes a frame after what the player sees, as it does on a screen.</summary>
	static string Click(string name)
	{
		PlayerLoop.RunFrames(1);
		// Buttons are matched by their GameObject name, not by their label text.
		var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
		if (button == null)
		{
			return name + " is not shown";
		}
		if (!button.interactable)
		{
			return name + " is not interactable";
		}
		button.onClick.Invoke();
		// A frame after the click lets the scripts react to the handler's changes before the reply
		// is returned.
		PlayerLoop.RunFrames(1);
		return "Clicked " + name;
	}

	/// <summary>Runs a method marked [ContextMenu(item)], as the editor does.</summary>
	static string Menu(string objectName, string item)
	{
		var target = Find(objectName);
		// The search covers the public methods that GetMethods returns for each MonoBehaviour on
		// the object. It takes the first one whose ContextMenu menuItem equals the item text.
		var found = target?.GetComponents<MonoBehaviour>()
			.SelectMany(c => c.GetType().GetMethods().Select(m => (c, m)))
			.FirstOrDefault(p => p.m.GetCustomAttribute<ContextMenu>()?.menuItem == item);
		// found is null when the object is missing, because target?. gives null. It is the default
		// pair, with m null, when no method matches. Both cases give this reply.
		if (found?.m == null)
		{
			return "There is no menu item " + item + " on " + objectName;
		}
		// The method is invoked with no arguments on its own component, so it must take no
		// parameters.
		found.Value.m.Invoke(found.Value.c, null);
		return "Ran " + item;
	}

	string Look()
	{
		var text = new StringBuilder();
		// When the game is paused, ", paused" is appended. For example: "Gold 500, fuel 80/100,
		// durability 90/100, paused".
		text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Gold {0}, fuel {1}/{2}, durability {3}/{4}{5}", PlayerData.Gold,
			PlayerData.Fuel, PlayerData.MaxFuel, PlayerData.Durability, PlayerData.MaxDurability, Time.timeScale == 0 ? ", paused" : ""));
		Describe(canvas, 0, text);
		var game = GameManager.instance;
		// currentInstrument is tested through Unity's object truth test, so a missing implement
		// prints "nothing".
		text.AppendLine("Hitched: " + (game.fieldsController.currentInstrument ? game.fieldsController.currentInstrument.name : "nothing")
			+ ", grain " + game.currentPlayerCarInfo.Capacity + (game.taskController.arrow.gameObject.activeSelf ? ", arrow shown" : ""));
		foreach (var field in UnityEngine.Object.FindObjectsOfType<Field>())
		{
			// Finds the child named "activeMarker" that FarmScene.MakeField adds to each field.
			var marker = field.transform.Find("activeMarker");
			// Counts the cells in each state, for example "Raw 90, Plowed 10".
			var cells = field.fieldCells.Cast<FieldCell>().GroupBy(c => c.cellInfo.state).Select(g => g.Key + " " + g.Count());
			text.AppendLine(field.name + ": marker " + (marker.gameObject.activeSelf ? marker.GetComponent<SpriteRenderer>().sprite?.name : "hidden")
				+ ", needs " + field.fieldRequiresInstrument + ", cells " + string.Join(", ", cells));
		}
		// TrimEnd drops the newline left by the last AppendLine.
		return text.ToString().TrimEnd();
	}

	static void Describe(Transform parent, int depth, StringBuilder text)
	{
		// Only the children whose own active flag is set are listed or descended into.
		foreach (var child in Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(c => c.gameObject.activeSelf))
		{
			var button = child.GetComponent<Button>();
			var label = child.GetComponent<Text>();
			if (button != null)
			{
				// The button's label is its first Text below it. The continue that follows skips
				// that label, so it is not listed twice.
				text.AppendLine("Button " + child.name + ": " + child.GetComponentInChildren<Text>()?.text + (button.interactable ? "" : " (disabled)"));
				continue;
			}
			if (label != null && !string.IsNullOrEmpty(label.text))
			{
				text.AppendLine(child.name + ": " + label.text);
			}
			else if (depth < 2 && Enumerable.Range(0, child.childCount).Any(i => child.GetChild(i).gameObject.activeSelf))
			{
				// Only containers at depth 0 or 1 that have an active child are named, which keeps
				// deep layout objects out of the listing.
				text.AppendLine("Shown: " + child.name);
			}
			// The walk continues under labels and containers at any depth, so nested buttons and
			// texts are still found.
			Describe(child, depth + 1, text);
		}
	}
}
