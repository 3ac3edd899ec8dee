// Stands in for UnityEngine.MonoBehaviour: the base of scripts. The engine calls its messages (Awake,
// OnEnable, Start, Update ...) found by reflection; coroutines and Invoke run in EngineHost.Frame.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine up to its first yield now, then on from the frame loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Call(this, methodName, value, false) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such coroutine on " + GetType().Name);
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		/// <summary>Stops every coroutine of this behaviour started by that method name.</summary>
		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(this, methodName, null);
		}

		/// <summary>Stops the coroutine running this very routine.</summary>
		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, null, routine);
		}

		/// <summary>Stops every coroutine of this behaviour.</summary>
		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.AddInvoke(this, methodName, time, repeatRate);
		}
	}
}
