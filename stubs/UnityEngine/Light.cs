// Stands in for UnityEngine.Light: keeps its settings; lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public LightShadows shadows;
		public Color color = Color.white;
		public float intensity = 1f;
	}
}
