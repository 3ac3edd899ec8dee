/*
 * Holds scene references for one map path and its parallax component.
 */
using UnityEngine;

public class MapPath : MonoBehaviour
{
    public MapParallax MapParallax;
    public Transform Transform;
    public GameObject GameObject;
}
