// Stand-in for the Unity engine (UnityEngine): the object model, components and the player loop.
// A plain stand-in: nothing is rendered. The host (example/ or a test) registers scene builders,
// loads scenes and runs frames through Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		private string objectName = string.Empty;
		internal bool destroyed;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original is Component ? ((Component)(Object)original).gameObject : original as GameObject;
			var map = new Dictionary<object, object>();
			GameObject clone = CloneTree(source, map);
			foreach (var pair in map)
			{
				if (pair.Value is Component) Repoint((Component)pair.Value, map);
			}
			if (!Engine.loading) Engine.AwakeTree(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			// The clone keeps the source's name; Unity's Instantiate names it with "(Clone)"
			// added.
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.activeSelfValue = source.activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.eulerAngles = source.transform.eulerAngles;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				// MemberwiseClone copies every field, private and non-serialized ones too, and
				// leaves lists and other non-Object references shared with the source; Unity's
				// Instantiate copies only serialized fields and gives the clone its own copies of
				// them.
				var cc = (Component)c.MemberwiseClone();
				cc.ResetForClone(copy);
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToArray())
			{
				CloneTree(child.gameObject, map).transform.SetParentLocal(copy.transform);
			}
			return copy;
		}

		// References inside the cloned hierarchy point at the clone's own objects, as in Unity.
		static void Repoint(Component c, Dictionary<object, object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
			{
				// Only fields holding an Object or an array of Objects are repointed; a List of
				// Objects still points at the source's objects, whereas Unity remaps serialized
				// lists as well.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object && map.TryGetValue(v, out object mapped)) f.SetValue(c, mapped);
					else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
					{
						var arr = (Array)((Array)v).Clone();
						for (int i = 0; i < arr.Length; i++)
						{
							object e = arr.GetValue(i);
							if (e != null && map.TryGetValue(e, out object me)) arr.SetValue(me, i);
						}
						f.SetValue(c, arr);
					}
				}
			}
		}

		public static void Destroy(Object obj) { Engine.destroyQueue.Add(obj); }

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") {}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			var before = Engine.LiveBehaviours(this);
			activeSelfValue = value;
			Engine.UpdateLiveness(this, before);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour && activeInHierarchy && !Engine.loading) Engine.Wake((Behaviour)(Component)c);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components) if (c is T) return c as T;
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			return this.GetComponentsInChildrenAll().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// Calls the named method, public or private, on every script of this object; with no
		/// receiver and RequireReceiver it logs an error as Unity does.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (!(c is MonoBehaviour)) continue;
					MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
					if (m == null) continue;
					received = true;
					object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
					Engine.Call(c, m, args);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			// Matches the name only; Unity's Find also takes a path with "/" through the
			// hierarchy.
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object has gives an empty array here; Unity throws when the tag is not
			// defined in its tag list.
			return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Animation animation { get { return gameObject.animation; } }
		public Camera camera { get { return gameObject.GetComponent<Camera>(); } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
		public bool CompareTag(string tag) { return gameObject.tag == tag; }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		internal virtual void ResetForClone(GameObject owner) { gameObject = owner; }
	}

	public class Behaviour : Component
	{
		private bool enabledValue = true;
		internal bool awoken, started;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				bool wasLive = Live;
				enabledValue = value;
				if (wasLive != Live) Engine.Notify(this, Live ? "OnEnable" : "OnDisable");
			}
		}

		internal bool Live { get { return enabledValue && !destroyed && gameObject.activeInHierarchy; } }

		internal override void ResetForClone(GameObject owner) { base.ResetForClone(owner); awoken = false; started = false; }
	}

	public class MonoBehaviour : Behaviour {}

	/// The host side of the stand-in: scenes, frames, the main thread's task queue.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static bool loading;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLevel;
		static readonly MainThreadScheduler scheduler = new MainThreadScheduler();

		/// Exceptions thrown by scripts: logged as Unity would, and kept for the host to read.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		/// Ends everything, kept-on-load objects too, and clears time and input: a fresh start.
		public static void Reset()
		{
			Invoke(() => { foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go); });
			objects.Clear();
			destroyQueue.Clear();
			Exceptions.Clear();
			Time.timeScale = 1f;
			Input.Reset();
		}

		/// Runs the action as the main thread does: task continuations it starts are queued and
		/// run on this thread after it, as Unity's main thread would.
		public static void Invoke(Action action)
		{
			var task = new Task(action);
			task.RunSynchronously(scheduler);
			if (task.IsFaulted) Record(task.Exception.InnerException);
			scheduler.Drain();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Invoke(() => LoadNow(level));
			}
		}

		public static void LoadScene(string name) { Invoke(() => LoadNow(name)); }

		internal static void RequestLoad(string name) { pendingLevel = name; }

		static void LoadNow(string name)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			loading = true;
			try { scenes[name](); }
			finally { loading = false; }
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) AwakeTree(go);
		}

		/// A prefab is an asset: kept out of the scene, so it is neither updated nor found.
		public static GameObject Prefab(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildrenAll()) objects.Remove(t.gameObject);
			return go;
		}

		public static void Frame(int count = 1)
		{
			for (int i = 0; i < count; i++) Invoke(RunFrame);
		}

		static void RunFrame()
		{
			Time.BeginFrame();
			foreach (Behaviour b in Behaviours()) if (b.Live && !b.started) { b.started = true; Notify(b, "Start"); }
			// Only Start, Update and OnGUI run each frame here; Unity's frame also calls
			// FixedUpdate and LateUpdate and steps coroutines.
			foreach (Behaviour b in Behaviours()) if (b.Live && b.started) Notify(b, "Update");
			// OnGUI runs once a frame here; Unity calls it once per GUI event, usually more than
			// once a frame.
			foreach (Behaviour b in Behaviours()) if (b.Live && b.started) Notify(b, "OnGUI");
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			Input.EndFrame();
		}

		static List<Behaviour> Behaviours()
		{
			var list = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray()) foreach (Component c in go.components.ToArray()) if (c is Behaviour) list.Add((Behaviour)c);
			return list;
		}

		internal static void AwakeTree(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildrenAll())
			{
				foreach (Component c in t.gameObject.components.ToArray())
				{
					var b = c as Behaviour;
					if (b != null && !b.awoken && t.gameObject.activeInHierarchy) Wake(b);
				}
			}
		}

		internal static void Wake(Behaviour b)
		{
			b.awoken = true;
			Notify(b, "Awake");
			if (b.Live) Notify(b, "OnEnable");
		}

		internal static List<Behaviour> LiveBehaviours(GameObject root)
		{
			var list = new List<Behaviour>();
			foreach (Transform t in root.GetComponentsInChildrenAll())
				foreach (Component c in t.gameObject.components) if (c is Behaviour && ((Behaviour)c).Live) list.Add((Behaviour)c);
			return list;
		}

		internal static void UpdateLiveness(GameObject root, List<Behaviour> before)
		{
			if (loading) return;
			foreach (Behaviour b in before) if (!b.Live) Notify(b, "OnDisable");
			foreach (Transform t in root.GetComponentsInChildrenAll())
			{
				foreach (Component c in t.gameObject.components.ToArray())
				{
					var b = c as Behaviour;
					if (b == null || !t.gameObject.activeInHierarchy || before.Contains(b)) continue;
					if (!b.awoken) Wake(b);
					else if (b.Live) Notify(b, "OnEnable");
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || obj.destroyed) return;
			var go = obj as GameObject;
			if (go == null)
			{
				var c = (Component)obj;
				if (c is Behaviour && ((Behaviour)c).Live) Notify((Behaviour)c, "OnDisable");
				if (c is Behaviour && ((Behaviour)c).awoken) Notify((Behaviour)c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			var all = go.GetComponentsInChildrenAll();
			foreach (Behaviour b in LiveBehaviours(go)) Notify(b, "OnDisable");
			foreach (Transform t in all)
			{
				foreach (Component c in t.gameObject.components.ToArray())
				{
					if (c is Behaviour && ((Behaviour)c).awoken) Notify((Behaviour)c, "OnDestroy");
					c.destroyed = true;
				}
				t.gameObject.destroyed = true;
				objects.Remove(t.gameObject);
			}
			go.transform.SetParentLocal(null);
		}

		internal static void Notify(Behaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			// A Start returning IEnumerator is called once here and its enumerator dropped,
			// whereas Unity runs such a Start as a coroutine.
			if (m != null && m.GetParameters().Length == 0) Call(b, m, null);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		internal static void Call(object target, MethodInfo m, object[] args)
		{
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Record(e.InnerException); }
		}

		internal static void Record(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message);
		}

		/// Continuations started on the main thread run there, in order, when the current step ends.
		class MainThreadScheduler : TaskScheduler
		{
			readonly Queue<Task> queue = new Queue<Task>();
			protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
			protected override bool TryExecuteTaskInline(Task task, bool queued) { return TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }

			public void Drain()
			{
				while (true)
				{
					Task next;
					lock (queue) { if (queue.Count == 0) return; next = queue.Dequeue(); }
					TryExecuteTask(next);
					if (next.IsFaulted) Record(next.Exception.InnerException);
				}
			}
		}
	}
}
