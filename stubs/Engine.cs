// Stand-in for the Unity engine (not Unity itself): logging, time, colours, layers, gizmos,
// PlayerPrefs, the application's folder and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => false;

		public static void Log(object message) => Console.WriteLine(message);

		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

		internal static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class Time
	{
		public static float timeScale = 1f;

		/// <summary>The fixed step of one frame.</summary>
		public static float unscaledDeltaTime => 0.05f;

		public static float deltaTime { get; internal set; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1, 1, 1, 1);
	}

	public struct LayerMask
	{
		int value;

		/// <summary>One layer has a name: Player.</summary>
		public static int NameToLayer(string layerName) => layerName == "Player" ? 8 : -1;

		public static implicit operator int(LayerMask mask) => mask.value;

		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	/// <summary>Draws nothing.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}

	public static class Application
	{
		static string folder = Path.Combine(Path.GetTempPath(), "farm-save");

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(folder);
				return folder;
			}
			set => folder = value;
		}

		/// <summary>Sends OnApplicationQuit to every behaviour, as Unity does when the game quits.</summary>
		public static void Quit()
		{
			foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
			{
				PlayerLoop.Send(mb, "OnApplicationQuit");
			}
		}
	}

	/// <summary>Kept in memory; Save writes them to a file in the persistent data folder, read on first use.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

		static Dictionary<string, int> Values
		{
			get
			{
				if (loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
						: new Dictionary<string, int>();
				}
				return values;
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static int GetInt(string key) => Values.TryGetValue(key, out var v) ? v : 0;

		public static void SetInt(string key, int value) => Values[key] = value;

		public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));

		public static void DeleteAll() => Values.Clear();
	}

	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public class TextArea : Attribute
	{
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height)
		{
		}
	}

	/// <summary>Marks a method the editor can run from the component's menu.</summary>
	public class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}
}
