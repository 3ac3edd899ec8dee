/*
 * Base map element: by default it has no player icon and ignores clicks.
 */
using UnityEngine;

public class MapElement : MonoBehaviour
{
    public virtual Transform GetPlayerIconTransform()
    {
        return null;
    }

    public virtual void PerformClick()
    {
    }
}
