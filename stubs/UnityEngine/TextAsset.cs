// Stands in for UnityEngine.TextAsset: a text file under Resources/, read as it is (Resources.Load<TextAsset>).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}
}
