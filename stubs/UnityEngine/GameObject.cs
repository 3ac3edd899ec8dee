// Stands in for UnityEngine.GameObject: a named holder of components in the transform hierarchy, with
// activation (Awake when first active, OnEnable/OnDisable), tags, layers and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Template;   // a loaded asset (prefab) or a clone being built: not in the scene, gets no messages
		internal bool m_Keep;       // DontDestroyOnLoad

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, EngineHost.s_BuildingTemplate)
		{
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			tag = "Untagged";
			m_Template = template;
			m_Transform = (Transform)AddComponentInternal(typeof(Transform));
			if (!template)
				EngineHost.s_Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any string is kept here, while Unity throws when the tag is not defined in the project's
		/// tag list.
		/// </summary>
		public string tag { get; set; }
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		/// <summary>Active itself and all its parents (ignoring whether it is in the scene).</summary>
		internal bool ActiveInTree
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				return true;
			}
		}

		public bool activeInHierarchy { get { return !m_Template && !m_Destroyed && ActiveInTree; } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			EngineHost.RefreshActivation(this);
		}


		// ---- components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type = EngineHost.FindType(className);
			if (type == null || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: no component class named '" + className + "'");
				return null;
			}
			return AddComponent(type);
		}

		public Component AddComponent(Type componentType)
		{
			List<Component> added = new List<Component>();
			Component c = AddWithRequired(componentType, added);
			foreach (Component a in added)
				EngineHost.Wake(a);
			return c;
		}

		/// <summary>Adds the component after the ones its [RequireComponent] asks for that are missing (no messages).</summary>
		internal Component AddWithRequired(Type type, List<Component> added)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (required != null && !required.IsAbstract && GetComponent(required) == null)
						AddWithRequired(required, added);
			Component c = AddComponentInternal(type);
			added.Add(c);
			return c;
		}

		internal Component AddComponentInternal(Type type)
		{
			Component.s_AttachTo = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				Component.s_AttachTo = null;
			}
			c.m_GameObject = this;
			c.m_Detached = false;
			m_Components.Add(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			Type t = EngineHost.FindType(type);
			return t == null ? null : GetComponent(t);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(list, true, true);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive, false);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.ActiveInTree)
					continue;
				Component c = t.m_GameObject.GetComponent(typeof(T));
				if (c != null)
					return (T)(object)c;
			}
			return default(T);
		}

		internal void Collect<T>(List<T> list, bool includeInactive, bool selfOnly)
		{
			if (!includeInactive && !ActiveInTree)
				return;
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed)
					list.Add((T)(object)c);
			if (selfOnly)
				return;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.Collect(list, includeInactive, false);
		}

		// ---- messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Send(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in GetComponentsInChildren<Transform>())
				received |= t.m_GameObject.Send(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		internal bool Send(string methodName, object value)
		{
			if (!activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_Destroyed)
					continue;
				if (Messages.Find(b.GetType(), methodName) == null)
					continue;
				received = true;
				Messages.Call(b, methodName, value);
			}
			return received;
		}

		// ---- finding

		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject go in EngineHost.s_Objects)
				if (go.tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>Finds an active object by name, or by path from a root ("Root/Child").</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.s_Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (name.IndexOf('/') < 0)
				{
					if (go.name == name)
						return go;
				}
				else if (go.m_Transform.m_Parent == null)
				{
					string rootName = name.TrimStart('/');
					int slash = rootName.IndexOf('/');
					if (go.name == rootName.Substring(0, slash))
					{
						Transform t = go.m_Transform.FindChild(rootName.Substring(slash + 1));
						if (t != null && t.m_GameObject.activeInHierarchy)
							return t.m_GameObject;
					}
				}
			}
			return null;
		}
	}
}
