// Stand-in for the engine's modules: camera, plain physics, rendering, immediate GUI, audio and particles (state only).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A perspective camera looking along +z; rotation is not applied.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				return Host.s_Modules.OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
			}
		}

		Vector3 Direction(Vector3 screen)
		{
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float aspect = Screen.width / (float)Screen.height;
			return new Vector3((screen.x / Screen.width * 2 - 1) * tan * aspect, (screen.y / Screen.height * 2 - 1) * tan, 1);
		}

		public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, Direction(position)); }

		/// <summary>position.z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.position + Direction(position) * position.z; }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		internal abstract void Bounds(out Vector3 min, out Vector3 max);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			Vector3 c = transform.position + Vector3.Scale(center, s);
			min = c - half;
			max = c + half;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(int, int)> s_Overlaps = new HashSet<(int, int)>();

		static IEnumerable<Collider> Live()
		{
			return Host.s_Modules.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float best = maxDistance;
			foreach (Collider c in Live()) {
				Vector3 min, max;
				c.Bounds(out min, out max);
				float near = 0, far = best;
				// Unity's Raycast skips colliders that contain the ray's origin. Here near starts
				// at 0, so a box around the origin is hit at distance 0, and bounds stay
				// axis-aligned, ignoring rotation.
				if (Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref near, ref far) &&
					Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref near, ref far) &&
					Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref near, ref far)) {
					best = near;
					hitInfo.collider = c;
					hitInfo.distance = near;
					hitInfo.point = ray.origin + ray.direction * near;
				}
			}
			return hitInfo.collider != null;
		}

		static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far)
		{
			if (Math.Abs(dir) < 1e-8f) return origin >= min && origin <= max;
			float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}

		/// <summary>
		/// Integrates gravity into each rigidbody, then sends OnTriggerEnter to both objects when a body
		/// starts to overlap another enabled collider. There is no collision response.
		/// </summary>
		internal static void Simulate(float dt)
		{
			Rigidbody[] bodies = Host.s_Modules.OfType<Rigidbody>().Where(r => r.gameObject.activeInHierarchy).ToArray();
			foreach (Rigidbody rb in bodies) {
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
			}
			Collider[] colliders = Live().ToArray();
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			foreach (Rigidbody rb in bodies) {
				Collider own = rb.gameObject.collider;
				if (own == null || !own.enabled) continue;
				Vector3 amin, amax;
				own.Bounds(out amin, out amax);
				foreach (Collider other in colliders) {
					if (other.gameObject == rb.gameObject) continue;
					Vector3 bmin, bmax;
					other.Bounds(out bmin, out bmax);
					if (amax.x < bmin.x || bmax.x < amin.x || amax.y < bmin.y || bmax.y < amin.y || amax.z < bmin.z || bmax.z < amin.z) continue;
					var key = (Math.Min(own.m_InstanceId, other.m_InstanceId), Math.Max(own.m_InstanceId, other.m_InstanceId));
					if (!now.Add(key) || s_Overlaps.Contains(key)) continue;
					// Unity sends OnTriggerEnter only when one of the two colliders is a trigger.
					// This stub sends it for every new overlap of a rigidbody's collider with any
					// other enabled collider, and sends no OnTriggerExit.
					rb.gameObject.SendMessage("OnTriggerEnter", other);
					other.gameObject.SendMessage("OnTriggerEnter", own);
				}
			}
			s_Overlaps.Clear();
			s_Overlaps.UnionWith(now);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material m_Instance;

		/// <summary>The first read makes this renderer's own copy of the shared material, which sharedMaterial then returns too.</summary>
		public Material material
		{
			get
			{
				if (m_Instance == null) sharedMaterial = m_Instance = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
				return m_Instance;
			}
			set { m_Instance = value; sharedMaterial = value; }
		}
	}

	public class Shader : Object
	{
		public Shader(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		public Color color = Color.white;
		public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "Default-Material" : shader.name; }

		public Material(Material source)
		{
			name = source.name + " (Instance)";
			shader = source.shader;
			renderQueue = source.renderQueue;
			color = source.color;
			foreach (KeyValuePair<string, Texture> t in source.textures) textures[t.Key] = t.Value;
		}

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; name = "Texture2D"; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; name = "RenderTexture"; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			string textures = string.Join(", ", mat.textures.Select(t => t.Key + "=" + (t.Value == null ? "null" : t.Value.name)));
			Host.Drawn.Add("Blit " + source.name + " -> " + dest.name + " with " + mat.name + " [" + textures + "]");
		}
	}

	public static class GUILayout
	{
		public static void Label(string text) { Host.Drawn.Add("Label: " + text); }
		public static string TextArea(string text) { Host.Drawn.Add("TextArea: " + text); return text; }
		/// <summary>
		/// This stub always returns false, so no click is ever reported, unlike Unity, which
		/// returns true when the button is clicked.
		/// </summary>
		public static bool Button(string text) { Host.Drawn.Add("Button: " + text); return false; }
		public static void BeginHorizontal() { Host.Drawn.Add("BeginHorizontal"); }
		public static void EndHorizontal() { Host.Drawn.Add("EndHorizontal"); }
	}

	public class AudioClip : Object
	{
		public readonly float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioListener : Behaviour { }

	/// <summary>Keeps state only: plays, pauses, stops and advances time while playing; one-shots run for their clip's length.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute, loop;
		public float time;
		bool m_Playing, m_Paused;
		internal readonly List<KeyValuePair<AudioClip, float>> m_OneShots = new List<KeyValuePair<AudioClip, float>>();

		public bool isPlaying { get { return m_Playing; } }
		/// <summary>
		/// This stub uses a fixed 44100 samples per second, unlike Unity, which uses the clip's own
		/// frequency.
		/// </summary>
		public int timeSamples { get { return (int)(time * 44100); } set { time = value / 44100f; } }
		public IEnumerable<AudioClip> oneShotsPlaying { get { return m_OneShots.Select(s => s.Key); } }

		/// <summary>A paused source resumes where it stopped.</summary>
		public void Play() { m_Playing = clip != null; if (!m_Paused) time = 0; m_Paused = false; }
		public void Pause() { m_Paused = m_Playing; m_Playing = false; }
		public void Stop() { m_Playing = false; m_Paused = false; time = 0; m_OneShots.Clear(); }
		public void PlayOneShot(AudioClip clip) { if (clip != null) m_OneShots.Add(new KeyValuePair<AudioClip, float>(clip, clip.length)); }

		internal void Advance(float dt)
		{
			for (int i = m_OneShots.Count - 1; i >= 0; i--) {
				float left = m_OneShots[i].Value - dt;
				if (left <= 0) m_OneShots.RemoveAt(i);
				else m_OneShots[i] = new KeyValuePair<AudioClip, float>(m_OneShots[i].Key, left);
			}
			if (!m_Playing) return;
			time += dt;
			if (clip.length > 0 && time >= clip.length) {
				if (loop) time %= clip.length;
				else { m_Playing = false; time = 0; }
			}
		}
	}

	/// <summary>Keeps state only.</summary>
	public class ParticleSystem : Component
	{
		bool m_Playing;
		public int particleCount;

		public bool isPlaying { get { return m_Playing; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.m_Playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.m_Playing = false; }
		public void Clear() { particleCount = 0; }
		public void Emit(int count) { particleCount += count; }

		IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}
	}
}
