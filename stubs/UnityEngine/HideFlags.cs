// Stands in for UnityEngine.HideFlags (kept on the object; nothing is shown anyway).
namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 13
	}
}
