// Stand-in for the Unity engine (not Unity itself): objects, components and behaviours, with the
// lifetime rules the game's scripts rely on. See PlayerLoop.cs for the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;

		[field: NonSerialized] public virtual string name { get; set; }

		internal virtual bool IsDestroyed => destroyed;

		static bool IsNull(Object o) => o is null || o.IsDestroyed;

		public static implicit operator bool(Object o) => !IsNull(o);

		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Destroys a game object with its children (the scripts destroy no single component).</summary>
		public static void Destroy(Object obj) => PlayerLoop.Destroy((GameObject)obj);

		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).transform.root.gameObject.keepOnLoad = true;

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object =>
			PlayerLoop.objects.Where(go => !go.destroyed && go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

		/// <summary>
		/// A deep copy of the object and its children; references inside the copied tree point at
		/// the copies, serializable plain classes are copied, other references are shared.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			var copy = CopyTree(original, map);
			foreach (var pair in map.Where(p => p.Key is Component).ToList())
			{
				for (var t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
				{
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsNotSerialized)
						{
							f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
						}
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			PlayerLoop.Activate(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
			copy.activeSelf = original.activeSelf;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var c in original.components.Skip(1))
			{
				map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
			}
			foreach (var child in original.transform.children)
			{
				CopyTree(child.gameObject, map).transform.Attach(copy.transform);
			}
			return copy;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null:
				case Delegate:
					return null;
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case Array a when a.Rank == 1:
					var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
					{
						array.SetValue(CopyValue(a.GetValue(i), map), i);
					}
					return array;
				case Array a:
					return a.Clone();
			}
			var type = value.GetType();
			if (type.IsValueType || type == typeof(string) || (type.Attributes & TypeAttributes.Serializable) == 0)
			{
				return value;
			}
			var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			for (var t = type; t != null; t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(copy, CopyValue(f.GetValue(value), map));
				}
			}
			return copy;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject => owner;

		public Transform transform => owner.transform;

		public override string name { get => owner.name; set => owner.name = value; }

		public string tag { get => owner.tag; set => owner.tag = value; }

		internal override bool IsDestroyed => owner.destroyed;

		public bool CompareTag(string tag) => owner.CompareTag(tag);

		public T GetComponent<T>() => owner.GetComponent<T>();

		public T[] GetComponents<T>() => owner.components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, enabledCalled;
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)PlayerLoop.Method(GetType(), methodName).Invoke(this, null));

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.done = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (var c in coroutines)
			{
				c.done = true;
			}
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((this, methodName, PlayerLoop.now + time));
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool keepOnLoad;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			PlayerLoop.objects.Add(this);
		}

		public bool activeSelf { get; internal set; } = true;

		public bool activeInHierarchy => activeSelf && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

		public Transform transform => (Transform)components[0];

		public GameObject gameObject => this;

		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value)
		{
			if (activeSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was && !value)
			{
				PlayerLoop.Deactivate(this);
			}
			else if (activeInHierarchy)
			{
				PlayerLoop.Activate(this);
			}
		}

		internal Component Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = (T)Attach(new T());
			if (c is MonoBehaviour mb && activeInHierarchy)
			{
				PlayerLoop.Activate(mb);
			}
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return default;
			}
			var own = GetComponent<T>();
			return own != null ? own : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>(includeInactive)).FirstOrDefault(c => c != null);
		}

		public static GameObject FindGameObjectWithTag(string tag) =>
			PlayerLoop.objects.FirstOrDefault(go => !go.destroyed && go.activeInHierarchy && go.tag == tag);
	}
}
