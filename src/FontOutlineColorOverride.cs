/*
 * Sets this renderer's outline colour; reading renderer.material gives the object its own material
 * copy.
 */
using UnityEngine;

public class FontOutlineColorOverride : MonoBehaviour
{
    public Color ColorOverride;
	
    // Use this for initialization
    void Start()
    {
        Material mat = renderer.material;
        mat.SetColor("_OutlineColor", ColorOverride);
    }
}
