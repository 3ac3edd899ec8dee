// Stands in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaRunnable: there is no Java
// side, so calls do nothing and every Java object asked for is null. Each class asked for is logged.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		public void Call(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { Debug.Log("AndroidJavaClass: " + className); }
	}
}
