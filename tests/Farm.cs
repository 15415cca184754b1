using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as a new process would, through example/'s scene: no object or static is left
/// from an earlier test, and each game has its own save folder unless one is given.
/// </summary>
static class Farm
{
	public static Commands Start(GameRegime regime = GameRegime.Free, int level = 0, string folder = null)
	{
		if (PlayerData.instance)
		{
			UnityEngine.Object.Destroy(PlayerData.instance.gameObject);
		}
		var statics = typeof(PlayerData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		foreach (var field in statics)
		{
			field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
		Time.timeScale = 1;
		Application.persistentDataPath = folder ?? Directory.CreateTempSubdirectory().FullName;
		return FarmScene.Load(regime, level);
	}

	public static GameObject Find(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.name == name).gameObject;

	public static T Find<T>(string name) => Find(name).GetComponent<T>();

	public static bool Shown(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);

	public static string Text(string name) => Find<Text>(name).text;

	public static Field Field => Find<Field>("Field");

	public static FieldState[] Cells(Field field) => field.fieldCells.Cast<FieldCell>().Select(c => c.cellInfo.state).Distinct().ToArray();

	public static int Count(FieldState state) => Field.fieldCells.Cast<FieldCell>().Count(c => c.cellInfo.state == state);

	/// <summary>Drives to an implement's hitch point, facing as it does, and hitches it.</summary>
	public static void Hitch(this Commands game, string implement)
	{
		var x = Find(implement).transform.position.x;
		game.Run($"move {x} -5");
		game.Run($"move {x} 3");
		game.Run("click PlugButton");
	}

	/// <summary>Drives into a service point from the lane north of their row; says what the last move answered.</summary>
	public static string Visit(this Commands game, string point)
	{
		var x = Find(point).transform.position.x;
		game.Run($"move {x} -20");
		return game.Run($"move {x} -40");
	}

	/// <summary>Drives into the worker's zone, from the south.</summary>
	public static void MeetWorker(this Commands game)
	{
		game.Run("move -20 30");
		game.Run("move -20 38");
	}

	/// <summary>Drives the hitched implement over the field named Field, along its length.</summary>
	public static void WorkField(this Commands game)
	{
		game.Run("move -1 25");
		game.Run("move -1 55");
	}
}
