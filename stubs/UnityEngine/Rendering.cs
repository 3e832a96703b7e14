// Stands in for Unity's rendering types (materials, shaders, renderers, meshes, cameras, lights, sprites, animators, curves, particles): state only, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		Shader(string name) { this.name = name; }
		/// <summary>
		/// Any name yields a Shader here, created and cached on first request, unlike Unity, which
		/// returns null when no shader of that name can be found.
		/// </summary>
		public static Shader Find(string name)
		{
			lock (shaders) { if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader(name); return s; }
		}
		public static int PropertyToID(string name)
		{
			lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
		}
	}

	public class Material : Object
	{
		[NonSerialized] internal Renderer owner;
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly HashSet<string> keywords = new HashSet<string>();
		public Shader shader;
		public int renderQueue = -1;

		public Material(Shader shader) { this.shader = shader; name = ""; colors[Shader.PropertyToID("_Color")] = Color.white; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			colors = new Dictionary<int, Color>(source.colors); floats = new Dictionary<int, float>(source.floats);
			keywords = new HashSet<string>(source.keywords);
		}
		internal override Object InstantiateAsset() => new Material(this);

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int id) => colors.TryGetValue(id, out var c) ? c : default;
		public void SetColor(string name, Color c) => SetColor(Shader.PropertyToID(name), c);
		public void SetColor(int id, Color c) => colors[id] = c;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => floats.TryGetValue(id, out var f) ? f : 0f;
		public void SetFloat(string name, float f) => SetFloat(Shader.PropertyToID(name), f);
		public void SetFloat(int id, float f) => floats[id] = f;
		public void SetInt(string name, int i) => SetFloat(name, i);
		public void EnableKeyword(string k) => keywords.Add(k);
		public void DisableKeyword(string k) => keywords.Remove(k);
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		public Material material
		{
			get { if (m_Materials.Length == 0) return null; return m_Materials[0] = Own(m_Materials[0]); }
			set => SetFirst(value);
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Own(m_Materials[i]); return (Material[])m_Materials.Clone(); }
			set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
		}
		Material Own(Material m)
		{
			if (m == null || m.owner == this) return m;
			var copy = new Material(m) { owner = this };
			copy.name = m.name + " (Instance)";
			return copy;
		}
		void SetFirst(Material m)
		{
			if (m_Materials.Length == 0) m_Materials = new Material[1];
			m_Materials[0] = m;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { set => sharedMesh = value; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		float FocalLength => Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = FocalLength, k = c.z != 0f ? f / c.z : 0f;
			return new Vector3(Screen.width * 0.5f + c.x * k, Screen.height * 0.5f + c.y * k, c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float f = FocalLength;
			var c = new Vector3((position.x - Screen.width * 0.5f) * position.z / f, (position.y - Screen.height * 0.5f) * position.z / f, position.z);
			return transform.position + transform.rotation * c;
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		Sprite() { }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetTrigger(string name) => parameters[name] = true;
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys
		{
			set { m_Keys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
		}
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float s = t1 != t0 ? (v1 - v0) / (t1 - t0) : 0f;
			return new AnimationCurve(new Keyframe(t0, v0, 0f, s), new Keyframe(t1, v1, s, 0f));
		}
		public float Evaluate(float time)
		{
			var k = m_Keys ?? new Keyframe[0];
			if (k.Length == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < time) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying => playing;
		public void Play() => playing = true;
	}
}
