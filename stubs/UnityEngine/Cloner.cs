// Part of the engine stand-in: Object.Instantiate. A GameObject is cloned with its children and components;
// their fields are copied (lists, arrays and [Serializable] classes as new copies, delegates not at all),
// and references to objects of the original's hierarchy point into the clone. A component clones its
// GameObject and answers its counterpart. A ScriptableObject gets its fields copied the same way (Awake,
// OnEnable); a Material gets its own property tables; any other object is copied as is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (component != null)
				go = component.m_GameObject;
			if (go != null)
			{
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				GameObject clone = CloneTree(go, null, map);
				CopyComponents(map);
				Transform t = clone.m_Transform;
				t.localPosition = position ?? go.m_Transform.position;
				t.localRotation = rotation ?? go.m_Transform.rotation;
				clone.name = go.name + "(Clone)";
				Bring(clone);
				return component != null ? (Object)map[component] : clone;
			}
			ScriptableObject so = original as ScriptableObject;
			if (so != null)
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				CopyFields(so, copy, typeof(ScriptableObject), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
				copy.name = so.name + "(Clone)";
				ScriptableObject.Wake(copy);
				return copy;
			}
			Material material = original as Material;
			if (material != null)
				return new Material(material) { name = material.name + "(Clone)" };
			Object other = original.ShallowCopy();
			EngineHost.Track(other);
			other.name = original.name + "(Clone)";
			return other;
		}

		/// <summary>Builds the clone's objects and components, not yet in the scene (no messages).</summary>
		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name, true);
			go.tag = source.tag;
			go.layer = source.layer;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			map[source.m_Transform] = go.m_Transform;
			Transform t = go.m_Transform;
			t.localPosition = source.m_Transform.localPosition;
			t.localRotation = source.m_Transform.localRotation;
			t.localScale = source.m_Transform.localScale;
			t.SetParentLocal(parent);
			foreach (Component c in source.m_Components)
				if (!(c is Transform) && !c.m_Destroyed)
					map[c] = go.AddComponentInternal(c.GetType());
			foreach (Transform child in source.m_Transform.m_Children)
				CloneTree(child.m_GameObject, t, map);
			return go;
		}

		static void CopyComponents(Dictionary<object, object> map)
		{
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if (from == null || from is Transform)
					continue;
				Component to = (Component)pair.Value;
				Behaviour b = from as Behaviour;
				if (b != null)
					((Behaviour)to).m_Enabled = b.m_Enabled;
				CopyFields(from, to, typeof(Component), map);
			}
		}

		/// <summary>Copies the fields declared below stopAt (the engine's own bookkeeping is not copied).</summary>
		static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(kFields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Object)
				return value;
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				map[value] = copy;
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, typeof(object), map);
				return copy;
			}
			return value;
		}

		/// <summary>Puts a built hierarchy into the scene and wakes what is active.</summary>
		internal static void Bring(GameObject root)
		{
			List<GameObject> tree = EngineHost.Tree(root);
			foreach (GameObject go in tree)
			{
				go.m_Template = false;
				EngineHost.s_Objects.Add(go);
			}
			foreach (GameObject go in tree)
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray())
						EngineHost.Wake(c);
		}
	}
}
