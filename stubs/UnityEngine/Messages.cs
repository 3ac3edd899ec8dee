// Part of the engine stand-in: finds and calls Unity messages (Awake, Update, OnDestroy ...) by reflection,
// at any access level and inherited, as the engine does. An exception in a message is logged, not thrown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName))
				s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				List<MethodInfo> list = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(kFlags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
				if (list.Count > 0)
				{
					found = list.ToArray();
					break;
				}
			}
			byName[name] = found;
			return found;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
				|| t == typeof(ScriptableObject) || t == typeof(Object) || t == typeof(object);
		}

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo[] c = Candidates(type, name);
			return c.Length > 0 ? c[0] : null;
		}

		/// <summary>Calls the message if the object has it and returns what it returned. One that returns an
		/// IEnumerator runs as a coroutine when startCoroutine (as Start, OnTrigger... may).</summary>
		internal static object Call(Object target, string name, object arg, bool startCoroutine = true)
		{
			MethodInfo[] c = Candidates(target.GetType(), name);
			if (c.Length == 0)
				return null;
			MethodInfo m = c[0];
			foreach (MethodInfo candidate in c)
				if (candidate.GetParameters().Length == (arg != null ? 1 : 0))
					m = candidate;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
				return null;
			}
			MonoBehaviour b = target as MonoBehaviour;
			if (startCoroutine && b != null && result is IEnumerator)
				Coroutines.Start(b, (IEnumerator)result, null);
			return result;
		}
	}
}
