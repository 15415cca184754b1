// Stand-in for Unity's UI, events and scene manager (not Unity itself).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);

		public void RemoveListener(UnityAction call) => listeners.Remove(call);

		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (var call in listeners.ToList())
			{
				call?.Invoke();
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Sprite overrideSprite;
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
		public bool interactable = true;

		/// <summary>The Image on the button's own object.</summary>
		public Image image => GetComponent<Image>();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		static string active;

		/// <summary>Makes the named scene the active one; the host builds its objects before the next frame.</summary>
		public static void LoadScene(string sceneName)
		{
			PlayerLoop.LoadScene();
			active = sceneName;
		}

		public static Scene GetActiveScene() => new Scene { name = active };
	}
}
