// Stands in for UnityEngine.YieldInstruction and what a coroutine may yield: WaitForSeconds (scaled time),
// WaitForSecondsRealtime (unscaled time, run as a nested routine), WaitForEndOfFrame, Coroutine (a running coroutine), AsyncOperation (a level loading).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForSecondsRealtime : IEnumerator
	{
		readonly float m_WaitUntil;

		public WaitForSecondsRealtime(float time)
		{
			m_WaitUntil = Time.realtimeSinceStartup + time;
		}

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return Time.realtimeSinceStartup < m_WaitUntil;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal IEnumerator m_Routine;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;     // what the routine yielded last
		internal float m_ResumeTime;   // for WaitForSeconds
		internal int m_YieldFrame;     // frame of the last yield
		internal bool m_Done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0.9f; } }
	}
}
