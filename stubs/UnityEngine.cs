// Stand-in for the Unity engine, which no registry serves: the members that src/ calls, with no physics
// and no rendering, and the hooks marked "host" with which the host program runs frames and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
	}

	public struct Quaternion { public static Quaternion identity; }
	public struct JointSpring { public float spring; }
	public struct RaycastHit { public Vector3 point; public Transform transform; }
	public enum KeyCode { None, Escape }
	public enum Space { World }
	public enum SendMessageOptions { DontRequireReceiver }

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction * (1 / direction.magnitude); }
	}

	public struct LayerMask
	{
		int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { LayerMask mask; mask.value = value; return mask; }
	}

	public static class Mathf
	{
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Debug { public static void Log(object message) { Console.WriteLine(message); } }
	/// <summary>
	/// deltaTime is fixed at 1/64 s, where Unity measures each frame.
	/// </summary>
	public static class Time { public static float deltaTime = 1f / 64; internal static float time; }
	public static class Screen { public static int width, height; }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// Unity's Instantiate takes any Object and applies the rotation; this one casts to
		/// GameObject and ignores the rotation.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = ((GameObject)original).copy();
			copy.transform.position = position;
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public string tag;
		public int layer;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() { return (T)attach(new T()); }

		Component attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>(components.OfType<T>());
			foreach (Transform child in transform.children)
				found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component c in components.ToArray())
				c.call(methodName, value);
		}

		internal GameObject copy()
		{
			GameObject copy = new GameObject(name);
			copy.tag = tag;
			copy.layer = layer;
			copy.transform.position = transform.position;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components)
				if (c != transform) copy.attach(c.copy());
			foreach (Transform child in transform.children)
				child.gameObject.copy().transform.parent = copy.transform;
			return copy;
		}

		// host: keeps a prefab out of the scene, as Unity keeps it as an asset
		public void keepOut()
		{
			scene.Remove(this);
			foreach (Transform child in transform.children)
				child.gameObject.keepOut();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
		/// <summary>
		/// Fields are copied as they are, so a reference into the original hierarchy still points
		/// there, whereas Unity redirects such references to the copies.
		/// </summary>
		internal virtual Component copy() { return (Component)MemberwiseClone(); }

		internal void call(string methodName, object value)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		Dictionary<IEnumerator, float> routines = new Dictionary<IEnumerator, float>();

		/// <summary>
		/// A yield of null or of another IEnumerator counts as no wait here, and resume() can
		/// advance a routine started in Update again that same frame; Unity waits a frame for null
		/// and runs a nested IEnumerator to its end.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			routines.Remove(routine);
			if (!routine.MoveNext()) return;
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			routines[routine] = Time.time + (wait == null ? 0 : wait.seconds);
		}

		public void StopAllCoroutines() { routines.Clear(); }

		internal override Component copy()
		{
			MonoBehaviour copy = (MonoBehaviour)base.copy();
			copy.started = false;
			copy.routines = new Dictionary<IEnumerator, float>();
			return copy;
		}

		internal void resume()
		{
			foreach (IEnumerator routine in new List<IEnumerator>(routines.Keys))
				if (routines[routine] <= Time.time) StartCoroutine(routine);
		}
	}

	public class Transform : Component
	{
		Vector3 local;
		Transform up;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			// Parent rotation and scale are ignored, unlike Unity: world position is only the
			// parent's plus the local offset.
			get { return up == null ? local : up.position + local; }
			set { local = up == null ? value : value - up.position; }
		}

		public Transform parent
		{
			get { return up; }
			set
			{
				Vector3 world = position;
				if (up != null) up.children.Remove(this);
				up = value;
				if (up != null) up.children.Add(this);
				position = world;
			}
		}

		public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }
		public void Translate(Vector3 translation, Space relativeTo) { position += translation; }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity, freezeRotation;
		public Vector3 velocity;
		public Vector3 position { get { return transform.position; } }
	}

	public class HingeJoint : Component { public JointSpring spring; }
	public class Renderer : Component { public Material material; }
	public class Material : Object { }

	public class BoxCollider : Component
	{
		// How far along the ray it enters the box, or -1 where it misses.
		internal float hit(Ray r)
		{
			Vector3 lo = transform.position - transform.localScale * .5f - r.origin, hi = lo + transform.localScale;
			float[] a = { lo.x / r.direction.x, lo.y / r.direction.y, lo.z / r.direction.z };
			float[] b = { hi.x / r.direction.x, hi.y / r.direction.y, hi.z / r.direction.z };
			// Near starts at 0, so a ray starting inside a box hits it at distance 0, while
			// Unity's Raycast does not detect colliders containing the origin.
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				near = Math.Max(near, Math.Min(a[i], b[i]));
				far = Math.Min(far, Math.Max(a[i], b[i]));
			}
			return near <= far ? near : -1;
		}
	}

	public class Camera : Component
	{
		public static Camera main
		{
			// Unity picks the first enabled camera tagged MainCamera; here any Camera serves.
			get { return GameObject.scene.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}

		// A 60 degree field of view, up and down.
		public Ray ScreenPointToRay(Vector3 p)
		{
			// The ray ignores the camera's rotation and always faces +z, unlike Unity.
			float k = .57735f / (Screen.height / 2f);
			return new Ray(transform.position, new Vector3((p.x - Screen.width / 2f) * k, (p.y - Screen.height / 2f) * k, 1));
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			foreach (GameObject go in GameObject.scene)
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				float d = box == null || (layerMask >> go.layer & 1) == 0 ? -1 : box.hit(ray);
				if (d < 0 || d > distance) continue;
				distance = d;
				hitInfo.point = ray.origin + ray.direction * d;
				hitInfo.transform = go.transform;
			}
			return hitInfo.transform != null;
		}
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool button;	// host: the left button is held
		public static KeyCode key;	// host: the key held
		static bool was, down, up;

		public static bool GetMouseButton(int b) { return b == 0 && button; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && down; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && up; }
		public static bool GetKey(KeyCode k) { return key == k; }

		internal static void edges()
		{
			down = button && !was;
			up = was && !button;
			was = button;
		}
	}

	public static class PlayerPrefs
	{
		static string path(string key) { return AppContext.BaseDirectory + key + ".pref"; }
		public static int GetInt(string key) { return File.Exists(path(key)) ? int.Parse(File.ReadAllText(path(key))) : 0; }
		public static void SetInt(string key, int value) { File.WriteAllText(path(key), value.ToString()); }
	}

	public static class Application
	{
		public static bool quitting;	// host: Quit was called
		public static Action builder;	// host: builds level 0

		public static void Quit() { quitting = true; }

		public static void LoadLevel(int level)
		{
			GameObject.scene.Clear();
			builder();
		}

		// host: one frame
		public static void step()
		{
			Input.edges();
			foreach (GameObject go in GameObject.scene.ToArray())
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (!b.started) { b.started = true; b.call("Start", null); }
					b.call("Update", null);
					b.resume();
				}
			Time.time += Time.deltaTime;
		}
	}
}
