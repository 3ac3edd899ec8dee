using System.Reflection;
using UnityEngine;

// Base class for sections.
public class DebugSection : MonoBehaviour
{
	public string SectionName;
	
	/// <summary>
	/// Called after a field of this section changes or one of its buttons is clicked.
	/// </summary>
	public virtual void OnValueChanged(FieldInfo fieldInfo)
	{
	}
}
