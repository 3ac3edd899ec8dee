// Stands in for UnityEngine.QualitySettings: keeps the level asked for (nothing is drawn).
namespace UnityEngine
{
	public static class QualitySettings
	{
		internal static int s_Level;

		public static void SetQualityLevel(int index)
		{
			s_Level = index;
		}
	}
}
