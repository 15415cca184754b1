// Stand-in for the Unity engine (not Unity itself): the built-in components the scripts use. No
// physics, renderer or audio device: colliders are tested for overlap only, and renderers, sounds
// and particles only hold their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
		public bool isTrigger;

		internal bool Overlaps(Collider other)
		{
			if (this is SphereCollider s && other is SphereCollider o)
			{
				return Vector3.Distance(s.Center, o.Center) < s.Radius + o.Radius;
			}
			if (this is BoxCollider a && other is BoxCollider b)
			{
				Vector3 d = a.Center - b.Center, h = a.HalfSize + b.HalfSize;
				return Math.Abs(d.x) < h.x && Math.Abs(d.y) < h.y && Math.Abs(d.z) < h.z;
			}
			var box = this as BoxCollider ?? (BoxCollider)other;
			var sphere = this as SphereCollider ?? (SphereCollider)other;
			Vector3 c = sphere.Center, min = box.Center - box.HalfSize, max = box.Center + box.HalfSize;
			var closest = new Vector3(Math.Clamp(c.x, min.x, max.x), Math.Clamp(c.y, min.y, max.y), Math.Clamp(c.z, min.z, max.z));
			return Vector3.Distance(closest, c) < sphere.Radius;
		}
	}

	/// <summary>A world-axis box from center and size times scale.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal Vector3 Center => transform.TransformPoint(center);

		internal Vector3 HalfSize
		{
			get
			{
				var s = Vector3.Scale(size, transform.lossyScale) / 2;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal Vector3 Center => transform.position;

		internal float Radius
		{
			get
			{
				var s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	/// <summary>Keeps its object where it was relative to the connected body when that was connected.</summary>
	public class ConfigurableJoint : Behaviour
	{
		Rigidbody body;
		Vector3 offset;
		Quaternion turn;

		public bool autoConfigureConnectedAnchor = true;
		public Vector3 connectedAnchor;

		public Rigidbody connectedBody
		{
			get => body;
			set
			{
				body = value;
				if (value)
				{
					var inverse = Quaternion.Inverse(value.transform.rotation);
					offset = inverse * (transform.position - value.transform.position);
					turn = inverse * transform.rotation;
				}
			}
		}

		internal void Follow()
		{
			if (body)
			{
				transform.position = body.transform.position + body.transform.rotation * offset;
				transform.rotation = body.transform.rotation * turn;
			}
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;

		public void SetBool(string name, bool value) => bools[name] = value;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;

		public void Stop() => isPlaying = false;
	}

	public class Renderer : Behaviour
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions;
		public float width;

		public void SetPositions(Vector3[] positions) => this.positions = positions;

		public void SetWidth(float start, float end) => width = start;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class MeshRenderer : Renderer
	{
		public Material material;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	/// <summary>A flat terrain.</summary>
	public class Terrain : Component
	{
		public float SampleHeight(Vector3 worldPosition) => 0f;
	}

	public class Camera : Behaviour
	{
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;

		/// <summary>There is no audio device: the clip and loop flag only say what would play.</summary>
		public void Play()
		{
		}
	}

	/// <summary>Art is a named blank placeholder.</summary>
	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public class Material : Object
	{
		public Material(string name)
		{
			this.name = name;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}
}
