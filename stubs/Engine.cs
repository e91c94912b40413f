// Stand-in for Unity 4's engine (UnityEngine): only the members that the mod calls, plus Engine,
// which plays the engine's frame loop and level loads for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
public class Object {
	internal bool destroyed;
	public virtual string name { get; set; }

	/// <summary>
	/// This stub destroys at once: the object compares equal to null and leaves the scene
	/// immediately. Unity defers the actual destruction until after the current frame's update
	/// loop.
	/// </summary>
	public static void Destroy(Object o) {
		if (!o) return;
		o.destroyed = true;
		if (o is GameObject g) {
			GameObject.scene.Remove(g);
			foreach (Component c in g.components) c.destroyed = true;
		} else {
			((Component)o).gameObject.components.Remove((Component)o);
		}
	}

	/// <summary>
	/// Only a GameObject is accepted here, and a component throws InvalidCastException. Unity also
	/// accepts a component and keeps its GameObject.
	/// </summary>
	public static void DontDestroyOnLoad(Object o) { ((GameObject)o).kept = true; }

	/// <summary>
	/// The rotation argument is ignored, and only GameObjects can be copied. Unity applies the
	/// rotation to the clone.
	/// </summary>
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		GameObject from = (GameObject)original, copy = new GameObject(from.name + "(Clone)");
		copy.components.Clear();
		foreach (Component c in from.components) copy.Add((Component)c.MemberwiseClone());
		copy.transform.position = position;
		return copy;
	}

	public static T[] FindObjectsOfType<T>() where T : Object {
		return GameObject.scene.SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public static bool operator ==(Object a, Object b) {
		bool aGone = (object)a == null || a.destroyed, bGone = (object)b == null || b.destroyed;
		return aGone || bGone ? aGone && bGone : (object)a == b;
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public static implicit operator bool(Object o) { return o != null; }
}

public class GameObject : Object {
	internal static List<GameObject> scene = new List<GameObject>();
	internal List<Component> components = new List<Component>();
	internal bool kept;
	public string tag = "Untagged";

	public GameObject() : this("New Game Object") {}
	public GameObject(string name) {
		this.name = name;
		scene.Add(this);
		AddComponent<Transform>();
	}

	public Transform transform { get { return GetComponent<Transform>(); } }
	public Collider collider { get { return GetComponent<Collider>(); } }
	public T AddComponent<T>() where T : Component, new() { return (T)Add(new T()); }
	internal Component Add(Component c) {
		c.gameObject = this;
		components.Add(c);
		return c;
	}
	public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
	/// <summary>
	/// The stub has no hierarchy, so only the object's own components are searched. Unity also
	/// searches its children.
	/// </summary>
	public T[] GetComponentsInChildren<T>() where T : Component { return components.OfType<T>().ToArray(); }
	public static GameObject Find(string name) { return scene.FirstOrDefault(g => g.name == name); }
}

public class Component : Object {
	public GameObject gameObject;
	public override string name { get { return gameObject.name; } }
	public string tag { get { return gameObject.tag; } }
	public Transform transform { get { return gameObject.transform; } }
	public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
}

public class MonoBehaviour : Component {
	internal bool started;

	internal void Send(string message, params object[] args) {
		MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		try {
			if (m != null) m.Invoke(this, args);
		} catch (TargetInvocationException e) {
			Debug.Log(e.InnerException);
		}
	}

	public void StartCoroutine(IEnumerator routine) { Engine.Resume(new Engine.Routine { owner = this, body = routine }); }
}

public class Transform : Component {
	public Vector3 position, localScale = new Vector3(1, 1, 1);
}

public class Rigidbody : Component {
	public float drag, angularDrag = 0.05f, mass = 1;
	public Vector3 velocity, angularVelocity;
	public bool isKinematic;
	Vector3 force;

	public void AddForce(Vector3 f, ForceMode mode) { force += f; }

	internal void Step(float dt) {
		if (!isKinematic) {
			velocity = (velocity + (Physics.gravity + force) * dt) / (1 + drag * dt);
			angularVelocity /= 1 + angularDrag * dt;
			transform.position += velocity * dt;
		}
		force = new Vector3();
	}
}

public class Collider : Component {
	public bool isTrigger;
}

public class Camera : Component {
	/// <summary>
	/// The stub returns any camera, whatever its tag. Unity returns the first enabled camera tagged
	/// MainCamera.
	/// </summary>
	public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(); } }
}

public class ParticleSystem : Component {
	public bool isPlaying = true;
	public void Stop() { isPlaying = false; }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 up { get { return new Vector3(0, 1, 0); } }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return a + -b; }
	public static Vector3 operator -(Vector3 a) { return a * -1; }
	public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
	public static Vector3 operator *(float f, Vector3 a) { return a * f; }
	public static Vector3 operator /(Vector3 a, float f) { return a * (1 / f); }
	public override string ToString() { return $"({x:0.00}, {y:0.00}, {z:0.00})"; }
}

public struct Quaternion {}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color blue { get { return new Color(0, 0, 1, 1); } }
	public static Color black { get { return new Color(0, 0, 0, 1); } }
	public static Color Lerp(Color a, Color b, float t) {
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}

public enum FogMode { ExponentialSquared }
public enum ForceMode { Acceleration }

public static class RenderSettings {
	public static bool fog;
	public static Color fogColor;
	public static FogMode fogMode;
	public static float fogDensity, fogStartDistance, fogEndDistance;
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);
}

public static class Time {
	public static float time, fixedDeltaTime = 0.02f;
}

public static class Debug {
	public static void Log(object message) { Console.WriteLine(message); }
}

public static class Application {
	public static string dataPath;
}

public static class Random {}

public class WaitForSeconds {
	public float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WWW {
	public string url;
	internal static HashSet<string> loaded = new HashSet<string>();
	public WWW(string url) { this.url = url; }
	// A bundle's files load once; loading them again before Unload gives null.
	public AssetBundle assetBundle {
		get { return url.StartsWith("file:///") && File.Exists(url.Substring(8)) && loaded.Add(url) ? new AssetBundle { url = url } : null; }
	}
}

// The bundle's art is not rebuilt: every asset loads as a placeholder object with a Collider.
public class AssetBundle {
	public string url;
	public void Unload(bool all) { WWW.loaded.Remove(url); }
	public Object Load(string name) {
		GameObject asset = new GameObject(name);
		asset.AddComponent<Collider>();
		GameObject.scene.Remove(asset);
		return asset;
	}
}

// A frame: Start where due, FixedUpdate, one physics step, Update, then coroutines in game time.
public static class Engine {
	internal class Routine {
		public MonoBehaviour owner;
		public IEnumerator body;
		public float at;
	}
	static List<Routine> routines = new List<Routine>();

	internal static void Resume(Routine r) {
		routines.Remove(r);
		if (!r.owner || !r.body.MoveNext()) return;
		WaitForSeconds wait = r.body.Current as WaitForSeconds;
		r.at = Time.time + (wait == null ? 0 : wait.seconds);
		routines.Add(r);
	}

	static void Send(string message, params object[] args) {
		foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) {
			if (b && !b.started) {
				b.started = true;
				b.Send("Start");
			}
			if (b) b.Send(message, args);
		}
	}

	public static void Frame() {
		Send("FixedUpdate");
		foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(Time.fixedDeltaTime);
		Send("Update");
		Time.time += Time.fixedDeltaTime;
		foreach (Routine r in routines.ToArray()) if (Time.time >= r.at) Resume(r);
	}

	public static void LoadLevel(int level, Action build) {
		foreach (GameObject g in GameObject.scene.ToArray()) if (!g.kept) Object.Destroy(g);
		build();
		Send("OnLevelWasLoaded", level);
	}
}
}
