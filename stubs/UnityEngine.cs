// Stand-in for the Unity engine (UnityEngine), plain: the members the game's scripts call, and what the
// example host needs to run them: the frame loop, coroutines, Instantiate's clone, transforms, clip events
// and the PlayerPrefs file. No rendering and no physics; the camera maps screen pixels to world units 1:1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object obj) => (object)obj != null && !obj.destroyed;

		/// <summary>
		/// Clones the prefab's objects and components with their field values; references inside the prefab
		/// point at the clones.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = Clone(original, map);
			foreach (var clone in map.Values.ToList())
			{
				Remap(clone, map);
			}
			copy.name = original.name + "(Clone)";
			copy.transform.Attach(parent);
			return copy;
		}

		static GameObject Clone(GameObject original, Dictionary<object, object> map)
		{
			var copy = (GameObject)original.MemberwiseClone();
			map[original] = copy;
			copy.components = original.components.Select(c => (Component)(map[c] = c.MemberwiseClone())).ToList();
			foreach (var child in original.transform.children)
			{
				Clone(child.gameObject, map);
			}
			return copy;
		}

		static void Remap(object clone, Dictionary<object, object> map)
		{
			for (var type = clone.GetType(); type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var value = field.GetValue(clone);
					if (value != null && map.TryGetValue(value, out var mapped))
					{
						field.SetValue(clone, mapped);
					}
					else if (value is IList list && field.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
					{
						var copy = (IList)Activator.CreateInstance(field.FieldType);
						foreach (var item in list)
						{
							copy.Add(item != null && map.TryGetValue(item, out var m) ? m : item);
						}
						field.SetValue(clone, copy);
					}
				}
			}
		}

		public static void Destroy(Object obj)
		{
			if (obj is not GameObject go || go.destroyed)
			{
				return;
			}
			foreach (var child in go.transform.children.ToList())
			{
				Destroy(child.gameObject);
			}
			foreach (var component in go.components)
			{
				if (component is MonoBehaviour { awoken: true } script)
				{
					script.Call("OnDestroy");
				}
				component.destroyed = true;
			}
			go.destroyed = true;
			go.transform.Attach(null);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null ? Engine.roots.Contains(this) : transform.parent.gameObject.activeInHierarchy);
		public Transform transform => (Transform)components[0];

		/// <summary>
		/// A new object is in the scene, as in Unity; a RectTransform in the types replaces its Transform.
		/// </summary>
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Add(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			foreach (var type in types.Where(t => t != typeof(RectTransform)))
			{
				Add((Component)Activator.CreateInstance(type));
			}
			Engine.roots.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

		Component Add(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Calls the named method on every script of this object, as an animation event does.
		/// </summary>
		internal void Send(string method)
		{
			foreach (var script in components.OfType<MonoBehaviour>().ToList())
			{
				script.Call(method);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var found = t.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default;
		}

		/// <summary>
		/// What the engine does for this component at the end of each frame.
		/// </summary>
		internal virtual void Frame()
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		List<Routine> routines;

		public void StartCoroutine(IEnumerator routine)
		{
			var started = new Routine(routine);
			if (started.Next())
			{
				(routines ??= new List<Routine>()).Add(started);
			}
		}

		internal override void Frame()
		{
			if (routines == null)
			{
				return;
			}
			foreach (var routine in routines.ToList())
			{
				if (routine.Ready && !routine.Next())
				{
					routines.Remove(routine);
				}
			}
		}

		/// <summary>
		/// Calls one of the script's own messages (Awake, Start, Update...) if it has it; an exception is
		/// logged, as Unity does, and the game goes on.
		/// </summary>
		internal void Call(string method)
		{
			try
			{
				GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}

	class Routine
	{
		readonly IEnumerator body;
		int yieldFrame;
		double resumeAt;

		public Routine(IEnumerator body) => this.body = body;

		public bool Ready => body.Current is WaitForSeconds ? Time.now >= resumeAt - 1e-4 : body.Current is WaitForEndOfFrame || yieldFrame < Engine.frame;

		/// <summary>
		/// Runs the coroutine to its next yield; false once it has ended.
		/// </summary>
		public bool Next()
		{
			try
			{
				if (!body.MoveNext())
				{
					return false;
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return false;
			}
			yieldFrame = Engine.frame;
			resumeAt = Time.now + ((body.Current as WaitForSeconds)?.seconds ?? 0);
			return true;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WaitForEndOfFrame
	{
	}

	/// <summary>
	/// The player loop: the host builds the scene, then calls Frame once per fixed time step.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> roots = new List<GameObject>();
		internal static int frame;

		public static void Frame()
		{
			frame++;
			Time.now += Time.deltaTime;
			var all = Active().SelectMany(g => g.components).OfType<Behaviour>().ToList();
			var scripts = all.OfType<MonoBehaviour>().ToList();
			foreach (var script in scripts.Where(s => !s.awoken).ToList())
			{
				script.awoken = true;
				script.Call("Awake");
				script.Call("OnEnable");
			}
			foreach (var script in scripts.Where(s => !s.started && s.enabled).ToList())
			{
				script.started = true;
				script.Call("Start");
			}
			foreach (var script in scripts.Where(s => s.started && s.enabled))
			{
				if (script.gameObject.activeInHierarchy)
				{
					script.Call("Update");
				}
			}
			foreach (var behaviour in all.Where(b => b.gameObject.activeInHierarchy))
			{
				behaviour.Frame();
			}
		}

		/// <summary>
		/// The scene's active objects in drawing order, parents before their children.
		/// </summary>
		public static IEnumerable<GameObject> Active() => roots.ToList().SelectMany(Active);

		static IEnumerable<GameObject> Active(GameObject go) => go.activeSelf ? go.transform.children.ToList().SelectMany(c => Active(c.gameObject)).Prepend(go) : Enumerable.Empty<GameObject>();

		/// <summary>
		/// Destroys the scene and restarts the clock, as loading a new scene does.
		/// </summary>
		public static void Reset()
		{
			foreach (var root in roots.ToList())
			{
				Object.Destroy(root);
			}
			frame = 0;
			Time.now = 0;
			Input.touches.Clear();
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Transform parent { get; private set; }
		internal List<Transform> children = new List<Transform>();

		public Vector3 lossyScale => parent == null ? localScale : Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + Scale(parent.lossyScale, localPosition);
			set => localPosition = parent == null ? value : Scale(value - parent.position, Inverse(parent.lossyScale));
		}

		/// <summary>
		/// Keeps the world position and scale, as Unity's SetParent does.
		/// </summary>
		public void SetParent(Transform newParent)
		{
			var worldPosition = position;
			var worldScale = lossyScale;
			Attach(newParent);
			localScale = newParent == null ? worldScale : Scale(worldScale, Inverse(newParent.lossyScale));
			position = worldPosition;
		}

		/// <summary>
		/// Moves this object under the new parent, or to the scene's roots, keeping its local values.
		/// </summary>
		internal void Attach(Transform newParent)
		{
			if (parent != null)
			{
				parent.children.Remove(this);
			}
			Engine.roots.Remove(gameObject);
			parent = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			else if (!gameObject.destroyed)
			{
				Engine.roots.Add(gameObject);
			}
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Inverse(Vector3 v) => new Vector3(1 / v.x, 1 / v.y, 1 / v.z);
	}

	public class RectTransform : Transform
	{
		public Rect rect;

		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		internal bool Contains(Vector2 point)
		{
			var min = (Vector2)position + rect.min * lossyScale;
			var max = (Vector2)position + rect.max * lossyScale;
			return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Vector2 min => new Vector2(x, y);
		public Vector2 max => new Vector2(x + width, y + height);
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public override string ToString() => FormattableString.Invariant($"({x:0.#}, {y:0.#})");
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1, 1, 1);
		public static Color green => new Color(0, 1, 0);
		public override string ToString() => FormattableString.Invariant($"({r}, {g}, {b})");
	}

	public static class Mathf
	{
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);

		/// <summary>
		/// Gives min when min is above max, and never throws.
		/// </summary>
		public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(value, max));
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace,
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
	}

	/// <summary>
	/// The last camera made is the main one; screen pixels and world units are the same.
	/// </summary>
	public class Camera : Behaviour
	{
		public static Camera main;

		public Camera() => main = this;

		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = cam == null ? screenPoint : cam.ScreenToWorldPoint(screenPoint);
			worldPoint.z = rect.position.z;
			return true;
		}
	}

	/// <summary>
	/// Prints each clip it plays; a clip's event calls its method on this object's scripts when the
	/// clip's time is up.
	/// </summary>
	public class Animator : Behaviour
	{
		public readonly Dictionary<string, (float time, string method)> clipEvents = new Dictionary<string, (float, string)>();
		public string state;
		string pendingMethod;
		double pendingAt;

		public void SetTrigger(string name) => Play(name);

		public void Play(string name)
		{
			state = name;
			Debug.Log($"[anim] {gameObject.name}: {name}");
			if (clipEvents.TryGetValue(name, out var clipEvent))
			{
				pendingMethod = clipEvent.method;
				pendingAt = Time.now + clipEvent.time;
			}
		}

		internal override void Frame()
		{
			if (pendingMethod != null && Time.now >= pendingAt - 1e-4)
			{
				var method = pendingMethod;
				pendingMethod = null;
				gameObject.Send(method);
			}
		}
	}

	public class ParticleSystem : Component
	{
		public void Play() => Debug.Log($"[fx] {gameObject.name} plays at {(Vector2)transform.position}");
	}

	public class AudioClip : Object
	{
	}

	public class Sprite : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public void Play() => Debug.Log($"[sound] {clip.name}");
	}

	public class ScriptableObject : Object
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName, menuName;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	/// <summary>
	/// What the project's Resources folders hold; the host registers the level prefabs here.
	/// </summary>
	public static class Resources
	{
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var asset) ? asset as T : null;
	}

	/// <summary>
	/// Saved values, kept in a file so that the next start reads them.
	/// </summary>
	public static class PlayerPrefs
	{
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrainMaster", "PlayerPrefs.txt");

		static Dictionary<string, int> Load() => File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out var value) ? value : defaultValue;

		public static void SetInt(string key, int value)
		{
			var values = Load();
			values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Time
	{
		public static float deltaTime = 0.02f;
		internal static double now;
		public static float timeSinceLevelLoad => (float)now;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Ended,
	}

	public class Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>
	/// The touches of the current frame, set by the host.
	/// </summary>
	public static class Input
	{
		public static List<Touch> touches = new List<Touch>();
		public static int touchCount => touches.Count;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
	}
}
