using System;
using System.Collections;
using UnityEngine;

namespace Async
{
    /// <summary>
    /// Provides an interface for starting routines that are tied to this mono behaviour.
    /// </summary>
	public sealed class RoutineExecutor : MonoBehaviour
	{
        /// <summary>
        /// Created lazily on the first StartRoutine. It is shared by all callers, including every
        /// Worker.
        /// </summary>
        private static RoutineExecutor _instance = null;

		private static void Init()
		{
            // create hidden GameObject with RoutineExecutor component
			_instance = new GameObject()
			{
				name = Guid.NewGuid().ToString(),
				hideFlags = HideFlags.HideAndDontSave
			}.AddComponent<RoutineExecutor>();

            // preserve instance between scenes to continue routines
			DontDestroyOnLoad(_instance);
		}

        /// <summary>
        /// Starts the execution of a routine.
        /// </summary>
        /// <param name="routine">The routine to execute.</param>
        /// <returns>An object representing the underlying Unity coroutine.</returns>
        public static YieldInstruction StartRoutine(IEnumerator routine)
        {
            // The Unity null check is also true after the object is destroyed, so a new host is
            // created in that case.
            if (_instance == null)
                Init();

            return _instance.StartCoroutine(routine);
        }

        private void OnDisable()
        {
            // be sure that we are enabled always
            gameObject.SetActive(true);
        }
	}
}
