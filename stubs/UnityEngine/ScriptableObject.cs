// Stands in for UnityEngine.ScriptableObject: a data asset (Resources.Load builds it from JSON).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal bool m_Enabled;

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Wake(so);
			return so;
		}

		/// <summary>Awake and OnEnable, as when the engine creates or loads the asset.</summary>
		internal static void Wake(ScriptableObject so)
		{
			Messages.Call(so, "Awake", null, false);
			so.m_Enabled = true;
			Messages.Call(so, "OnEnable", null, false);
		}
	}
}
