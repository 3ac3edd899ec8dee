/*
 * Stores a Level reference on a scene object and does nothing else.
 */
using UnityEngine;

public class ForcedLevel : MonoBehaviour
{
    public Level Level;
}
