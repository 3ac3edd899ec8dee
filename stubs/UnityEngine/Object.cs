// Stands in for UnityEngine.Object: the base of everything the engine owns. A destroyed object (or a
// component made with `new`, which has no engine object behind it) compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		internal bool m_Detached;
		string m_Name = string.Empty;

		public Object()
		{
			EngineHost.Track(this);
		}

		public string name { get { return GetName(); } set { SetName(value); } }

		public HideFlags hideFlags { get; set; }

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		internal bool IsAlive { get { return !m_Destroyed && !m_Detached; } }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || !o.IsAlive;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}

		/// <summary>Destroys the object at the end of the frame (OnDisable, OnDestroy; a GameObject's children too).</summary>
		public static void Destroy(Object obj)
		{
			EngineHost.QueueDestroy(obj);
		}

		/// <summary>Destroys the object at the end of the first frame at least t seconds from now.</summary>
		public static void Destroy(Object obj, float t)
		{
			EngineHost.QueueDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			EngineHost.QueueDestroy(obj);
		}

		/// <summary>Keeps the object's GameObject when a level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.m_Keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindLive(type, false).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return EngineHost.FindLive(typeof(T), false).ConvertAll(o => (T)o).ToArray();
		}
	}
}
