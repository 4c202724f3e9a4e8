// Stand-in for the Unity engine, not Unity itself: what src/ and the example call, in Unity's conventions
// (y up, z forward, left-handed, degrees), and in Engine its work: frames, box physics, scenes.
global using Quaternion = System.Numerics.Quaternion;
global using Vector3 = System.Numerics.Vector3;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class MathExtensions
{
	// Unity's lower-case names, read and set on a variable: so Transform.forward and Rigidbody.position are refs.
	extension(ref Vector3 v)
	{
		public float x { get => v.X; set => v.X = value; }
		public float y { get => v.Y; set => v.Y = value; }
		public float z { get => v.Z; set => v.Z = value; }

		// A near-zero vector stays at zero.
		public void Normalize() => v = v.Length() > 1e-5f ? v / v.Length() : default;
	}

	extension(Vector3 v)
	{
		public float magnitude => v.Length();
		public static Vector3 up => Vector3.UnitY;
		public static Vector3 down => -Vector3.UnitY;
	}

	extension(Quaternion)
	{
		public static Quaternion AngleAxis(float angle, Vector3 axis) => Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), angle * MathF.PI / 180);

		// Faces forward with y up.
		public static Quaternion LookRotation(Vector3 forward) => Quaternion.CreateFromYawPitchRoll(
			MathF.Atan2(forward.X, forward.Z), MathF.Atan2(-forward.Y, MathF.Sqrt(forward.X * forward.X + forward.Z * forward.Z)), 0);

		// Turns by at most maxDegreesDelta: that part of the angle between them.
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) => Quaternion.Slerp(from, to,
			MathF.Min(1, maxDegreesDelta / (MathF.Acos(MathF.Min(MathF.Abs(Quaternion.Dot(from, to)), 1)) * 360 / MathF.PI)));

		public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.Transform(point, rotation);
	}
}

public static class Mathf
{
	public static float Sin(float f) => MathF.Sin(f);
	public static float Cos(float f) => MathF.Cos(f);
	public const float Infinity = float.PositiveInfinity;
}

public enum KeyCode { Space, Escape, A, D, UpArrow, DownArrow, RightArrow, LeftArrow }

public static class Input
{
	internal static readonly HashSet<KeyCode> held = new();

	public static bool GetKey(KeyCode key) => held.Contains(key);

	// -1, 0 or 1, with no smoothing.
	public static float GetAxis(string axisName) => axisName == "Vertical"
		? Axis(KeyCode.UpArrow, KeyCode.DownArrow) : Axis(KeyCode.RightArrow, KeyCode.LeftArrow);

	static float Axis(KeyCode positive, KeyCode negative) => (GetKey(positive) ? 1 : 0) - (GetKey(negative) ? 1 : 0);
}

public static class Time
{
	public static float time { get; internal set; }
	public static float deltaTime => 0.02f;
}

public static class Application
{
	public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
	public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
	public static void Quit() => Engine.quitting = true;
}

public class GameObject
{
	public string name, tag;
	public readonly Transform transform;
	readonly List<Component> components = new();

	// A new object belongs to the scene that plays.
	public GameObject(string name)
	{
		this.name = name;
		transform = AddComponent<Transform>();
		Engine.objects.Add(this);
	}

	public T AddComponent<T>() where T : Component, new()
	{
		var component = new T { gameObject = this };
		components.Add(component);
		return component;
	}

	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	internal IEnumerable<MonoBehaviour> behaviours => components.OfType<MonoBehaviour>();

	public static GameObject FindWithTag(string tag) => Engine.objects.Find(o => o.tag == tag);
}

public class Component
{
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
	public Vector3 position;
	public Quaternion rotation = Quaternion.Identity;
	Vector3 facing;

	public ref Vector3 forward
	{
		get
		{
			facing = rotation * Vector3.UnitZ;
			return ref facing;
		}
	}

	public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
}

public class MonoBehaviour : Component
{
	public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
}

public class WaitForSeconds
{
	internal readonly float seconds;
	public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public enum ForceMode { VelocityChange }

public class Rigidbody : Component
{
	public Vector3 velocity;
	public bool useGravity = true;
	public ref Vector3 position => ref transform.position;
	public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
}

// A box of this size around its object, not turned with it.
public class Collider : Component
{
	public Vector3 size = Vector3.One;
	public bool isTrigger;
	public float bounciness;
}

public class Collision { public Vector3 relativeVelocity; }

public struct LayerMask { }

public struct Ray
{
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, Vector3.Normalize(direction));
}

public struct RaycastHit
{
	public float distance;
	public Transform transform;
}

public static class Physics
{
	// The nearest solid box that the ray enters; one that it starts in is not hit. On a miss hitInfo is empty.
	public static bool Raycast(Ray ray, out RaycastHit hitInfo)
	{
		hitInfo = default;
		float nearest = float.PositiveInfinity;
		foreach (var box in Engine.Colliders().Where(c => !c.isTrigger))
		{
			// Slab test: a zero in the direction gives the infinities that it needs.
			var t1 = (box.transform.position - box.size / 2 - ray.origin) / ray.direction;
			var t2 = (box.transform.position + box.size / 2 - ray.origin) / ray.direction;
			var (near, far) = (Vector3.Min(t1, t2), Vector3.Max(t1, t2));
			float enter = MathF.Max(near.X, MathF.Max(near.Y, near.Z)), exit = MathF.Min(far.X, MathF.Min(far.Y, far.Z));
			if (enter >= 0 && enter <= exit && enter < nearest)
				hitInfo = new RaycastHit { distance = nearest = enter, transform = box.transform };
		}
		return nearest < float.PositiveInfinity;
	}
}

public class Animator : Component
{
	static readonly Dictionary<int, string> names = new();
	readonly Dictionary<string, float> floats = new();

	public static int StringToHash(string name)
	{
		names[name.GetHashCode()] = name;
		return name.GetHashCode();
	}

	public void SetFloat(string name, float value) => floats[name] = value;
	public float GetFloat(string name) => floats.GetValueOrDefault(name);

	// Nothing is animated: a trigger is printed.
	public void SetTrigger(int id) => Console.WriteLine($"{gameObject.name}: {names[id]}");
}

public class AudioSource : Component
{
	float level = 1;
	public float volume { get => level; set => level = Math.Clamp(value, 0, 1); }

	// Nothing is heard: playing prints the volume.
	public void Play() => Console.WriteLine($"{gameObject.name}: sound {volume:F2}");
}

public static class Engine
{
	public static readonly List<GameObject> objects = new();
	public static bool quitting;
	internal static int activeScene;
	internal static int? pendingScene;
	static Action[] scenes;
	static readonly List<(IEnumerator routine, float resumeAt)> coroutines = new();
	static readonly HashSet<MonoBehaviour> started = new();
	// Pairs of a Rigidbody's box and a box within contactOffset of it in the last step.
	static HashSet<(Collider, Collider)> contacts = new();
	const float contactOffset = 0.01f;

	// Plays scene index of the host's builders, listed by build index.
	public static void Start(int index, params Action[] builders)
	{
		(scenes, Time.time, quitting) = (builders, 0, false);
		Load(index);
	}

	static void Load(int index)
	{
		objects.Clear();
		coroutines.Clear();
		started.Clear();
		contacts.Clear();
		scenes[activeScene = index]();
		Console.WriteLine($"Scene {index} loaded");
	}

	// Holds the keys for that many frames, or until the game quits.
	public static void Run(int frames, params KeyCode[] keys)
	{
		Input.held.Clear();
		Input.held.UnionWith(keys);
		for (int i = 0; i < frames && !quitting; i++) Frame();
	}

	static void Frame()
	{
		Time.time += Time.deltaTime;
		var behaviours = objects.SelectMany(o => o.behaviours).ToList();
		Send(behaviours.Where(started.Add).ToList(), "Start");
		Send(behaviours, "FixedUpdate");
		Step();
		Send(behaviours, "Update");
		Send(behaviours, "LateUpdate");
		foreach (var coroutine in coroutines.Where(c => Time.time >= c.resumeAt).ToList())
		{
			coroutines.Remove(coroutine);
			Resume(coroutine.routine);
		}
		if (pendingScene is int index) Load(index);
		pendingScene = null;
	}

	// Runs the routine to its next yield; the WaitForSeconds yielded says when to go on.
	internal static void Resume(IEnumerator routine)
	{
		if (routine.MoveNext()) coroutines.Add((routine, Time.time + ((WaitForSeconds)routine.Current).seconds));
	}

	// A message is found by name, private or not, and given the argument if it takes one.
	static void Send(IEnumerable<MonoBehaviour> behaviours, string message, object argument = null)
	{
		foreach (var behaviour in behaviours)
		{
			var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length > 0 ? new[] { argument } : null, null);
		}
	}

	internal static IEnumerable<Collider> Colliders() => objects.Select(o => o.GetComponent<Collider>()).Where(c => c != null);

	// A Rigidbody falls, moves, and is pushed out of a solid box without a Rigidbody along the axis of least
	// overlap, its speed there turned back times its bounciness.
	static void Step()
	{
		var touching = new HashSet<(Collider, Collider)>();
		var boxes = Colliders().Where(c => c.GetComponent<Rigidbody>() == null).ToList();
		foreach (var body in objects.Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList())
		{
			if (body.useGravity) body.velocity.Y -= 9.81f * Time.deltaTime;
			body.position += body.velocity * Time.deltaTime;
			var own = body.GetComponent<Collider>();
			if (own == null) continue;
			foreach (var box in boxes)
			{
				var overlap = (own.size + box.size) / 2 - Vector3.Abs(body.position - box.transform.position);
				int axis = Enumerable.Range(0, 3).MinBy(i => overlap[i]);
				float depth = overlap[axis], side = body.position[axis] < box.transform.position[axis] ? -1 : 1;
				if (depth <= -contactOffset) continue;
				touching.Add((own, box));
				bool entered = !contacts.Contains((own, box));
				if (box.isTrigger && entered)
				{
					Send(box.gameObject.behaviours, "OnTriggerEnter", own);
					Send(body.gameObject.behaviours, "OnTriggerEnter", box);
				}
				if (box.isTrigger) continue;
				var collision = new Collision { relativeVelocity = body.velocity };
				if (depth > 0)
				{
					body.position[axis] += side * depth;
					if (body.velocity[axis] * side < 0) body.velocity[axis] *= -own.bounciness;
				}
				Send(body.gameObject.behaviours, entered ? "OnCollisionEnter" : "OnCollisionStay", collision);
			}
		}
		contacts = touching;
	}
}
