// Stands in for the standard image effects Blur and BlurEffect: components that keep their fields; nothing is drawn.
using UnityEngine;

public class Blur : MonoBehaviour
{
}

public class BlurEffect : MonoBehaviour
{
	public Shader blurShader;
}
