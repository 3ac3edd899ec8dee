// The engine's frame loop for the host (a stand-in only; Unity has no such class). The host (a console
// program or a test) calls Frame to run one frame, sets PlaceScene to place a level's objects when a level
// loads, sets the input and the screen size, and calls Reset between tests.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static bool s_BuildingTemplate;
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_TimedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<WeakReference> s_Tracked = new List<WeakReference>();
		static int s_TrackedPruneAt = 1024;
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		internal static string s_PendingLevel;
		internal static readonly List<AsyncOperation> s_PendingLoads = new List<AsyncOperation>();

		class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
			public float Repeat;
		}

		/// <summary>Called at the end of a frame with a pending Application.LoadLevel(Async), after the old
		/// level's objects are destroyed: places the named level's objects.</summary>
		public static Action<string> PlaceScene;

		/// <summary>True once the game called Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs one frame: Time advances by deltaTime (scaled by Time.timeScale), then Start,
		/// FixedUpdate, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, the pending
		/// destroys and a pending level load.</summary>
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			RunStarts();
			Time.s_FixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && Time.s_FixedAccumulator >= Time.fixedDeltaTime)
			{
				Time.s_FixedAccumulator -= Time.fixedDeltaTime;
				Time.s_InFixedUpdate = true;
				try
				{
					CallAll("FixedUpdate");
				}
				finally
				{
					Time.s_InFixedUpdate = false;
				}
			}
			CallAll("Update");
			Coroutines.Run(false);
			RunInvokes();
			CallAll("LateUpdate");
			Coroutines.Run(true);
			DestroyPending();
			LoadPendingLevel();
			Input.EndFrame();
		}

		/// <summary>Sends a message (OnApplicationPause, OnApplicationFocus ...) to every script of every active object.</summary>
		public static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour b in LiveBehaviours(false))
				if (b.m_Awoken && !b.m_Destroyed)
					Messages.Call(b, message, value);
		}

		/// <summary>Destroys every object and resets Time, Input, Screen, the level name, the reachability, the log
		/// callback, PlayerPrefs in memory (the next use reads the file) and the loaded assets; for tests.</summary>
		public static void Reset()
		{
			for (int pass = 0; pass < 5 && s_Objects.Count > 0; pass++)
				foreach (GameObject go in s_Objects.ToArray())
					if (go.m_Transform.m_Parent == null)
						DestroyNow(go);
			s_Objects.Clear();
			s_PendingDestroy.Clear();
			s_TimedDestroy.Clear();
			Coroutines.s_Running.Clear();
			s_Invokes.Clear();
			s_PendingLevel = null;
			s_PendingLoads.Clear();
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
		}

		// ---- input and screen (the host's)

		public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }

		/// <summary>The button goes down: GetMouseButtonDown is true for the next frame, GetMouseButton until released.</summary>
		public static void PressMouseButton(int button) { Input.s_Down[button] = true; Input.s_Held[button] = true; }

		/// <summary>The button goes up: GetMouseButtonUp is true for the next frame.</summary>
		public static void ReleaseMouseButton(int button) { Input.s_Up[button] = true; Input.s_Held[button] = false; }

		/// <summary>GetKeyDown(key) is true for the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.s_KeysDown.Add(key); }

		public static void SetTouches(params Touch[] touches) { Input.s_Touches = touches ?? new Touch[0]; }

		public static void SetAcceleration(Vector3 acceleration) { Input.s_Acceleration = acceleration; }

		public static void SetScreenSize(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }

		/// <summary>What Application.internetReachability answers (ReachableViaLocalAreaNetwork until set).</summary>
		public static void SetInternetReachability(NetworkReachability reachability) { Application.s_Reachability = reachability; }

		// ---- object bookkeeping

		internal static void Track(Object o)
		{
			if (s_Tracked.Count >= s_TrackedPruneAt)
			{
				s_Tracked.RemoveAll(w => !w.IsAlive);
				s_TrackedPruneAt = Math.Max(1024, s_Tracked.Count * 2);
			}
			s_Tracked.Add(new WeakReference(o));
		}

		/// <summary>Live objects of a type: objects in the scene and loaded assets (all: also prefab templates).</summary>
		internal static List<Object> FindLive(Type type, bool all)
		{
			List<Object> found = new List<Object>();
			bool sceneType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (sceneType && !all)
			{
				foreach (GameObject go in s_Objects)
				{
					if (!go.activeInHierarchy)
						continue;
					if (type.IsInstanceOfType(go))
						found.Add(go);
					foreach (Component c in go.m_Components)
						if (type.IsInstanceOfType(c) && !c.m_Destroyed)
							found.Add(c);
				}
				return found;
			}
			foreach (WeakReference w in s_Tracked.ToArray())
			{
				Object o = w.Target as Object;
				if (o != null && o.IsAlive && type.IsInstanceOfType(o) && (all || !(o is GameObject || o is Component)))
					found.Add(o);
			}
			return found;
		}

		/// <summary>A type by name (full or short) from any loaded assembly; the game's own first.</summary>
		internal static Type FindType(string name)
		{
			Type found;
			if (s_Types.TryGetValue(name, out found))
				return found;
			found = SearchType(name);
			if (found == null)
			{
				try
				{
					Assembly.Load(new AssemblyName("Game"));
				}
				catch (Exception)
				{
				}
				found = SearchType(name);
			}
			s_Types[name] = found;
			return found;
		}

		static Type SearchType(string name)
		{
			Type best = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t == null || (t.FullName != name && t.Name != name))
						continue;
					if (a.GetName().Name == "Game")
						return t;
					if (best == null || a.GetName().Name == "Stubs")
						best = t;
				}
			}
			return best;
		}

		// ---- activation and messages

		/// <summary>Awake (once) and OnEnable for a new component whose object is active.</summary>
		internal static void Wake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.m_Destroyed || !c.m_GameObject.activeInHierarchy)
				return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				if (b is MonoBehaviour)
					Messages.Call(b, "Awake", null);
			}
			UpdateRunning(b);
		}

		/// <summary>OnEnable or OnDisable when the behaviour's enabled-and-active state changed.</summary>
		internal static void UpdateRunning(Behaviour b)
		{
			bool run = b.m_Enabled && b.m_Awoken && !b.m_Destroyed && b.m_GameObject != null && b.m_GameObject.activeInHierarchy;
			if (run == b.m_Running)
				return;
			b.m_Running = run;
			if (b is MonoBehaviour)
				Messages.Call(b, run ? "OnEnable" : "OnDisable", null);
		}

		/// <summary>After an object's active state (or parent) changed: Awake/OnEnable on what became active,
		/// OnDisable (and the end of its coroutines) on what became inactive.</summary>
		internal static void RefreshActivation(GameObject root)
		{
			if (root == null || root.m_Template)
				return;
			foreach (GameObject go in Tree(root))
			{
				bool active = go.activeInHierarchy;
				foreach (Component c in go.m_Components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null)
						continue;
					if (active)
						Wake(b);
					else
					{
						UpdateRunning(b);
						if (b is MonoBehaviour)
							Coroutines.StopAll((MonoBehaviour)b);
					}
				}
			}
		}

		/// <summary>The object and all its descendants, parents first.</summary>
		internal static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(root);
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].m_Transform.m_Children)
					list.Add(child.m_GameObject);
			return list;
		}

		static List<MonoBehaviour> LiveBehaviours(bool runningOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && (!runningOnly || b.m_Running))
						list.Add(b);
				}
			}
			return list;
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				List<MonoBehaviour> toStart = LiveBehaviours(true).FindAll(b => !b.m_Started);
				if (toStart.Count == 0)
					return;
				foreach (MonoBehaviour b in toStart)
				{
					if (b.m_Started || !b.m_Running || b.m_Destroyed)
						continue;
					b.m_Started = true;
					Messages.Call(b, "Start", null);
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in LiveBehaviours(true))
				if (b.m_Running && b.m_Started && !b.m_Destroyed)
					Messages.Call(b, message, null);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			s_Invokes.Add(new Invocation { Owner = owner, Method = method, Time = Time.time + delay, Repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (!i.Owner)
				{
					s_Invokes.Remove(i);
					continue;
				}
				if (Time.time < i.Time || !i.Owner.gameObject.activeInHierarchy)
					continue;
				if (i.Repeat > 0f)
					i.Time += i.Repeat;
				else
					s_Invokes.Remove(i);
				Messages.Call(i.Owner, i.Method, null);
			}
		}

		// ---- destroying and loading levels

		internal static void QueueDestroy(Object o)
		{
			if (!ReferenceEquals(o, null) && !o.m_Destroyed && !s_PendingDestroy.Contains(o))
				s_PendingDestroy.Add(o);
		}

		internal static void QueueDestroy(Object o, float delay)
		{
			s_TimedDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		static void DestroyPending()
		{
			foreach (KeyValuePair<Object, float> timed in s_TimedDestroy.ToArray())
				if (Time.time >= timed.Value)
				{
					s_TimedDestroy.Remove(timed);
					QueueDestroy(timed.Key);
				}
			while (s_PendingDestroy.Count > 0)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_Destroyed)
				return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			ScriptableObject so = o as ScriptableObject;
			if (go != null)
			{
				List<GameObject> tree = Tree(go);
				foreach (GameObject g in tree)
					foreach (Component gc in g.m_Components.ToArray())
						Disable(gc);
				foreach (GameObject g in tree)
					foreach (Component gc in g.m_Components.ToArray())
						SendDestroy(gc);
				foreach (GameObject g in tree)
				{
					foreach (Component gc in g.m_Components)
						gc.m_Destroyed = true;
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
				go.m_Transform.SetParentLocal(null);
			}
			else if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the Transform component of '" + c.name + "' is not allowed; destroy the GameObject instead.");
					return;
				}
				Disable(c);
				SendDestroy(c);
				c.m_Destroyed = true;
				if (c.m_GameObject != null)
					c.m_GameObject.m_Components.Remove(c);
			}
			else if (so != null)
			{
				if (so.m_Enabled)
					Messages.Call(so, "OnDisable", null);
				Messages.Call(so, "OnDestroy", null);
				so.m_Destroyed = true;
			}
			else
				o.m_Destroyed = true;
		}

		static void Disable(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.m_Running)
			{
				b.m_Running = false;
				if (b is MonoBehaviour)
					Messages.Call(b, "OnDisable", null);
			}
		}

		static void SendDestroy(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null)
				return;
			Coroutines.StopAll(b);
			if (b.m_Awoken && !b.m_Destroyed)
				Messages.Call(b, "OnDestroy", null, false);
		}

		static void LoadPendingLevel()
		{
			if (s_PendingLevel == null)
				return;
			string level = s_PendingLevel;
			s_PendingLevel = null;
			foreach (GameObject go in s_Objects.ToArray())
				if (go.m_Transform.m_Parent == null && !go.m_Keep)
					DestroyNow(go);
			Application.s_LoadedLevelName = level;
			if (PlaceScene != null)
				PlaceScene(level);
			SendToAll("OnLevelWasLoaded", 0);
			foreach (AsyncOperation op in s_PendingLoads)
				op.m_Done = true;
			s_PendingLoads.Clear();
		}
	}
}
