// Part of the engine stand-in: runs coroutines. A routine may yield null (next frame), WaitForSeconds (scaled
// time), WaitForEndOfFrame, an IEnumerator (run nested), a Coroutine, or anything with an isDone property
// (AsyncOperation, WWW); other values count as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Coroutines
	{
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (owner.gameObject != null ? owner.gameObject.name : "") + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_MethodName = methodName;
			c.m_Routine = routine;
			c.m_Stack.Push(routine);
			s_Running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == owner && ((methodName != null && c.m_MethodName == methodName) || (routine != null && c.m_Routine == routine)))
					Finish(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (ReferenceEquals(c.m_Owner, owner))
					Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Running.Remove(c);
		}

		/// <summary>Moves the routine on to its next yield (running nested routines), or ends it.</summary>
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
						Finish(c);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Waiting = y;
				c.m_YieldFrame = Time.frameCount;
				if (y is WaitForSeconds)
					c.m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c.m_Waiting;
			if (y is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (y is Coroutine)
				return ((Coroutine)y).m_Done;
			if (y != null)
			{
				PropertyInfo isDone = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (isDone != null && isDone.PropertyType == typeof(bool))
					return (bool)isDone.GetValue(y, null);
			}
			if (Time.frameCount <= c.m_YieldFrame)
				return false;
			if (y is WaitForSeconds)
				return Time.time >= c.m_ResumeTime;
			return true;
		}

		/// <summary>Resumes the routines whose wait is over (endOfFrame: those waiting for the end of the frame).</summary>
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done)
					continue;
				if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy)
				{
					Finish(c);
					continue;
				}
				if (Ready(c, endOfFrame))
					Step(c);
			}
		}
	}
}
