// Stand-in for the Unity 4 engine (namespace UnityEngine): only the members that src/ and example/
// call, doing their work plainly. Engine is the host's side of it: the frame loop and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;
		// if(obj): not null and not destroyed by a scene load
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() where T : Component {
			foreach (Component c in components)
				if (c is T) return (T)c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (GameObject o in Engine.scene)
				for (Transform t = o.transform; t != null; t = t.parent)
					if (t == transform && o.activeInHierarchy && o.GetComponent<T>() != null) { found.Add(o.GetComponent<T>()); break; }
			return found.ToArray();
		}
		// Calls the method, private or public, on every MonoBehaviour of the object.
		public void SendMessage(string methodName, object value) {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) ((MonoBehaviour)c).Call(methodName, value);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return Engine.scene.FindAll(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public static void print(object message) { Console.WriteLine(message); }
		public void StartCoroutine(IEnumerator routine) { Engine.Run(routine); }
		public void StartCoroutine(string methodName) { StartCoroutine((IEnumerator)Call(methodName, null)); }
		public void Invoke(string methodName, float time) { StartCoroutine(Later(methodName, time)); }
		IEnumerator Later(string methodName, float time) {
			yield return new WaitForSeconds(time);
			Call(methodName, null);
		}
		internal object Call(string methodName, object value) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return null;
			return m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// The engine's loop, driven by the host one frame at a time.
	public static class Engine {
		public static List<GameObject> scene = new List<GameObject>();
		public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		public static List<KeyCode> keys = new List<KeyCode>();
		public static bool quit;
		internal static string pending;
		static List<Routine> routines = new List<Routine>();
		static int frame;

		class Routine { public IEnumerator body; public float wait; public int frame; }

		internal static void Run(IEnumerator body) {
			Routine r = new Routine();
			r.body = body;
			routines.Add(r);
			Step(r);
		}
		static void Step(Routine r) {
			r.frame = frame;
			if (!r.body.MoveNext()) { routines.Remove(r); return; }
			WaitForSeconds w = r.body.Current as WaitForSeconds;
			r.wait = w != null ? w.seconds : 0;
		}

		public static void Frame(float seconds) {
			frame++;
			Time.deltaTime = seconds * Time.timeScale;
			// Only Start is called here; this stub never calls Awake or OnEnable, unlike Unity.
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && b.gameObject.activeInHierarchy) {
					b.started = true;
					IEnumerator start = b.Call("Start", null) as IEnumerator;
					if (start != null) b.StartCoroutine(start);
				}
			// FixedUpdate runs exactly once per frame, however long the frame is; Unity runs it on
			// a fixed timestep, which can be zero or several times per frame.
			if (Time.timeScale > 0) {
				Send("FixedUpdate");
				foreach (GameObject o in scene)
					if (o.GetComponent<Rigidbody>() != null && o.activeInHierarchy) o.transform.position += o.GetComponent<Rigidbody>().velocity * Time.deltaTime;
			}
			Send("Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.frame == frame || !routines.Contains(r)) continue;
				r.wait -= Time.deltaTime;
				if (r.wait <= 0) Step(r);
			}
			foreach (GameObject o in scene)
				if (o.GetComponent<Animation>() != null) o.GetComponent<Animation>().Advance(Time.deltaTime);
			GUI.drawn.Clear();
			Send("OnGUI");
			keys.Clear();
			if (pending != null) Load();
		}
		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject o in scene)
				foreach (Component c in o.components)
					if (c is MonoBehaviour) all.Add((MonoBehaviour)c);
			return all;
		}
		static void Send(string methodName) {
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) b.Call(methodName, null);
		}
		// Destroys the scene and builds the pending one (no builder: an empty scene).
		public static void Load() {
			foreach (GameObject o in scene) {
				o.destroyed = true;
				foreach (Component c in o.components) c.destroyed = true;
			}
			scene.Clear();
			routines.Clear();
			string level = pending;
			pending = null;
			Application.loadedLevelName = level;
			if (levels.ContainsKey(level)) levels[level]();
		}
	}

	public static class Application {
		public static string loadedLevelName;
		public static void LoadLevel(string name) { Engine.pending = name; }
		public static void Quit() { Engine.quit = true; }
	}

	public static class Time {
		public static float deltaTime;
		public static float timeScale = 1f;
	}

	public static class Screen {
		public static int width = 800, height = 480;
		/// <summary>
		/// The size changes at once here; Unity applies it when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum KeyCode { UpArrow, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6 }

	// Keys are held by the host for one frame.
	public static class Input {
		public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) { return ints.ContainsKey(key) ? ints[key] : 0; }
		/// <summary>
		/// Values are kept in memory for this process only, unlike Unity, which stores them on
		/// disk.
		/// </summary>
		public static void SetInt(string key, int value) { ints[key] = value; }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
		public Vector3 normalized { get { float m = magnitude; return m > 0 ? this * (1 / m) : this; } }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	// No parent-relative transforms: position and rotation are the world's.
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Transform parent;
		public Quaternion localRotation { get { return rotation; } set { rotation = value; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 TransformDirection(float x, float y, float z) { return rotation * new Vector3(x, y, z); }
		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void RotateAroundLocal(Vector3 axis, float angle) {
			Vector3 a = axis.normalized * (float)Math.Sin(angle / 2);
			rotation = rotation * new Quaternion(a.x, a.y, a.z, (float)Math.Cos(angle / 2));
		}
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, width, height); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color Lerp(Color a, Color b, float t) {
			t = Math.Max(0, Math.Min(1, t));
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public static class Mathf {
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	}

	public enum WrapMode { Loop, Once }

	public class AnimationClip : Object {
		/// <summary>
		/// Every clip lasts one second here; in Unity the length comes from the clip's content and
		/// is read-only.
		/// </summary>
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState {
		public float speed = 1f;
		internal AnimationClip clip;
		internal float time;
		internal bool playing;
	}

	public class Animation : Component {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		/// <summary>
		/// An unknown name throws KeyNotFoundException here and in IsPlaying; Unity gives null from
		/// the indexer and false from IsPlaying.
		/// </summary>
		public AnimationState this[string name] { get { return states[name]; } }
		public void AddClip(AnimationClip clip, string newName) {
			states[newName] = new AnimationState();
			states[newName].clip = clip;
		}
		public AnimationClip GetClip(string name) { return states[name].clip; }
		public bool IsPlaying(string name) { return states[name].playing; }
		// Stops the others; a clip already playing goes on.
		public void Play(string name) {
			foreach (KeyValuePair<string, AnimationState> s in states)
				if (s.Key != name) s.Value.playing = false;
			if (!states[name].playing) states[name].time = 0;
			states[name].playing = true;
		}
		/// <summary>
		/// Switches at once, unlike Unity's CrossFade, which blends over time.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		internal void Advance(float deltaTime) {
			foreach (AnimationState s in states.Values) {
				if (!s.playing) continue;
				s.time += deltaTime * s.speed;
				if (s.clip.wrapMode == WrapMode.Once && s.time >= s.clip.length) s.playing = false;
			}
		}
	}

	// Art and sound are blank: a clip is a name, a texture a size.
	public class AudioClip : Object { }

	public class AudioSource : Component {
		public AudioClip clip;
		public void Play() { Console.WriteLine("sound: " + clip.name); }
		public void Stop() { Console.WriteLine("sound stopped: " + name); }
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name); }
	}

	public static class AudioListener {
		public static float volume {
			set { Console.WriteLine("volume: " + value); }
		}
	}

	public class ParticleSystem : Component {
		public void Play() { Console.WriteLine("particles: " + name); }
	}

	public class Texture2D : Object {
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material { public Color color; }
	public class Renderer : Component { public Material material = new Material(); }
	public class Rigidbody : Component { public Vector3 velocity; public bool freezeRotation; }
	public class Collider : Component { }
	public class CharacterController : Collider { }
	public class Collision { public GameObject gameObject; }
	public struct RaycastHit { public Collider collider; }
	public class GUITexture : Component { public Rect pixelInset; }
	public class GUIText : Component { public Vector2 pixelOffset; public int fontSize; }

	public static class Physics {
		// The nearest active collider whose position lies on the ray (within half a unit of it).
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			foreach (GameObject o in Engine.scene) {
				Vector3 p = o.transform.position - origin;
				float along = Vector3.Dot(p, d);
				if (o.GetComponent<Collider>() != null && o.activeInHierarchy && along > 0 && along <= distance && (p - d * along).magnitude <= 0.5f) {
					distance = along;
					hitInfo.collider = o.GetComponent<Collider>();
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Camera : Component {
		public static Camera main {
			get {
				foreach (GameObject o in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (o.GetComponent<Camera>() != null) return o.GetComponent<Camera>();
				return null;
			}
		}
		// A plain pinhole with a focal length of one screen height; z is the depth.
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(Screen.width / 2f + v.x / v.z * Screen.height, Screen.height / 2f + v.y / v.z * Screen.height, v.z);
		}
	}

	public static class GUI {
		public static List<Rect> drawn = new List<Rect>();	// the rects drawn this frame
		public static void DrawTexture(Rect position, Texture2D image) { drawn.Add(position); }
	}
}
