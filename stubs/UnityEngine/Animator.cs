// Stands in for UnityEngine.Animator: there are no controllers or clips, so it remembers what the code asks:
// the triggers set (until reset), the bools, the speed, and the state last played (a one-second state on the
// base layer, its normalized time running with game time and speed).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;
		private readonly HashSet<string> _triggers = new HashSet<string>();
		private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		private string _state;
		private float _stateStart;

		public static int StringToHash(string name) { return AnimatorStateInfo.Hash(name); }

		public void SetTrigger(string name) { _triggers.Add(name); }
		public void ResetTrigger(string name) { _triggers.Remove(name); }

		// A trigger reads as a bool that is true while it is set, as in the engine.
		public bool GetBool(string name)
		{
			bool b;
			return _triggers.Contains(name) || (_bools.TryGetValue(name, out b) && b);
		}

		public void SetBool(string name, bool value) { _bools[name] = value; }

		public void Play(string stateName)
		{
			_state = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
			_stateStart = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (_state == null)
				return new AnimatorStateInfo();
			return new AnimatorStateInfo(_state, (Time.time - _stateStart) * speed, 1f);
		}
	}
}
