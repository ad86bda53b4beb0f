// Stand-in for the Unity engine, the host that loads the game's scripts. It cannot run here, so
// this plain replacement keeps only what the scripts and the example host call: objects and
// components, Instantiate and destroy, SendMessage, coroutines, the frame loop, PlayerPrefs and a
// few value types. There is no rendering, physics, input or scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		public string name { get; set; }

		// A destroyed object equals null and is false, as in the engine.
		public static bool operator ==(Object a, Object b){
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b){
			return !(a == b);
		}

		public static implicit operator bool(Object o){
			return o != null;
		}

		public override bool Equals(object other){
			return other is Object o && this == o;
		}

		public override int GetHashCode(){
			return base.GetHashCode();
		}

		// Clones the object's GameObject with its components; references to the original or its
		// components point at the clone's. The clones' Awake runs at once.
		public static Object Instantiate(Object original){
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = source.transform.position;
			copy.transform.localScale = source.transform.localScale;
			var map = new Dictionary<Object, Object> { { source, copy }, { source.transform, copy.transform } };
			foreach(Component c in source.components.Where(c => !(c is Transform))){
				Component clone = (Component)Activator.CreateInstance(c.GetType());
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[c] = clone;
			}
			foreach(var pair in map.Where(p => p.Key is Component && !(p.Key is Transform))){
				foreach(FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)){
					object value = f.GetValue(pair.Key);
					f.SetValue(pair.Value, value is Object o && map.ContainsKey(o) ? map[o] : value);
				}
			}
			foreach(Component c in copy.components.ToList()){
				Engine.Send(c, "Awake");
			}
			return map[original];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation){
			Object copy = Instantiate(original);
			((copy as GameObject) ?? ((Component)copy).gameObject).transform.position = position;
			return copy;
		}

		public static void DestroyImmediate(Object obj){
			if(obj is GameObject go){
				go.destroyed = true;
				Engine.scene.Remove(go);
				go.transform.parent = null;
				foreach(Transform child in go.transform.Cast<Transform>().ToList()){
					DestroyImmediate(child.gameObject);
				}
				foreach(Component c in go.components){
					Engine.Send(c, "OnDestroy");
					c.destroyed = true;
				}
			}else if(obj is Component c){
				Engine.Send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		// The live scene objects with a component of this type.
		public static Object[] FindObjectsOfType(Type type){
			return Engine.scene.ToList().SelectMany(go => go.components).Where(c => type.IsInstanceOfType(c) && c).ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool inScene;
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true){
		}

		GameObject(string name, bool inScene){
			this.name = name;
			this.inScene = inScene;
			transform = AddComponent<Transform>();
			if(inScene){
				Engine.scene.Add(this);
			}
		}

		// A prefab stands outside the scene: its components do not run until it is instantiated.
		public static GameObject CreatePrefab(string name){
			return new GameObject(name, false);
		}

		public T AddComponent<T>() where T : Component, new(){
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if(inScene){
				Engine.Send(c, "Awake");
			}
			return c;
		}

		public T GetComponent<T>(){
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>(){
			return components.OfType<T>().ToArray();
		}

		// Calls the method on each component that has it, with the value if it takes one.
		public void SendMessage(string methodName, object value, SendMessageOptions options){
			bool received = false;
			foreach(Component c in components.ToList()){
				received |= Engine.Send(c, methodName, value);
			}
			if(!received && options == SendMessageOptions.RequireReceiver){
				Debug.LogWarning("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name){
			return Engine.scene.FirstOrDefault(go => go.name == name);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T>(){
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component, IEnumerable {
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		public Vector3 forward = new Vector3(0, 0, 1);
		Transform _parent;
		readonly List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return _parent; }
			set {
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
			}
		}

		public IEnumerator GetEnumerator(){
			return children.ToList().GetEnumerator();
		}

		public void LookAt(Transform target, Vector3 worldUp){
			Vector3 to = target.position - position;
			if(to.magnitude > 0){
				forward = to * (1 / to.magnitude);
			}
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine(IEnumerator routine){
			Engine.Step(new Engine.Coroutine { owner = this, routine = routine });
		}
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[32];
	}

	// The host's side of the engine: the scene and the frame loop.
	public static class Engine {
		internal class Coroutine {
			public MonoBehaviour owner;
			public IEnumerator routine;
			public int frame;
			public float until;
		}

		internal static List<GameObject> scene = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static int frameCount;

		// Calls the named method of a component if it has one, with the value if it takes one.
		internal static bool Send(Component c, string method, object value = null){
			foreach(MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(m => m.Name == method)){
				int count = m.GetParameters().Length;
				if(count <= 1 && !c.destroyed){
					m.Invoke(c, count == 0 ? null : new[] { value });
					return true;
				}
			}
			return false;
		}

		// Runs a coroutine to its next yield and says when it resumes.
		internal static void Step(Coroutine co){
			if(!co.routine.MoveNext()){
				coroutines.Remove(co);
				return;
			}
			co.frame = frameCount;
			co.until = co.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time;
			if(!coroutines.Contains(co)){
				coroutines.Add(co);
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours(){
			return Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>();
		}

		static void Each(string method){
			foreach(MonoBehaviour b in Behaviours().Where(b => b.started)){
				if(b && b.enabled){
					Send(b, method);
				}
			}
		}

		// One frame: Start for new behaviours, then FixedUpdate, Update, coroutines and LateUpdate.
		public static void Frame(){
			foreach(MonoBehaviour b in Behaviours().Where(b => !b.started)){
				if(b && b.enabled){
					b.started = true;
					Send(b, "Start");
				}
			}
			Each("FixedUpdate");
			Each("Update");
			foreach(Coroutine co in coroutines.ToList()){
				if(!co.owner){
					coroutines.Remove(co);
				}else if(co.frame < frameCount && Time.time >= co.until){
					Step(co);
				}
			}
			Each("LateUpdate");
			frameCount++;
			Time.time += Time.deltaTime;
		}

		public static void Run(float seconds){
			for(float end = Time.time + seconds; Time.time < end - Time.deltaTime / 2;){
				Frame();
			}
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion {
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; } = 0.02f;
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Mathf {
		public static int RoundToInt(float f){ return (int)Math.Round(f); }
		public static int FloorToInt(float f){ return (int)Math.Floor(f); }
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }
		public static void LogWarning(object message){ Console.WriteLine("Warning: " + message); }
	}

	public static class LayerMask {
		// The game's own layers sit at the first user layers.
		public static int NameToLayer(string layerName){
			return layerName == "bases" ? 8 : layerName == "bases_Lower" ? 9 : -1;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds){
			this.seconds = seconds;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum SystemLanguage { English }

	public class HideInInspector : Attribute {
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	// Kept in memory; Save writes them to a file in the working folder, read again at the next start.
	public static class PlayerPrefs {
		public const string path = "PlayerPrefs.json";
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values {
			get {
				if(values == null){
					values = new Dictionary<string, object>();
					if(File.Exists(path)){
						foreach(var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))){
							values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : pair.Value.GetString();
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key){ return Values.ContainsKey(key); }
		public static int GetInt(string key){ return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static string GetString(string key){ return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
		public static void SetInt(string key, int value){ Values[key] = value; }
		public static void SetString(string key, string value){ Values[key] = value; }
		public static void Save(){ File.WriteAllText(path, JsonSerializer.Serialize(Values)); }
	}

	public static class Screen {
		public static int width, height, sleepTimeout;
		public static float dpi;
	}

	public static class Application {
		public static SystemLanguage systemLanguage;
		public static string loadedLevelName;

		// No scenes are written: the level's objects are the host's, so this only records the name.
		public static void LoadLevel(string levelName){
			loadedLevelName = levelName;
			Debug.Log("Level loaded: " + levelName);
		}
	}

	public class WWW {
		public static string EscapeURL(string s){
			return WebUtility.UrlEncode(s);
		}

		// This machine has no network: the request is printed instead of sent.
		public WWW(string url){
			Debug.Log("WWW request: " + url);
		}
	}
}
