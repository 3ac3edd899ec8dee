/*
 * Caches its own transform and game object in Awake and exposes them; both are null until Awake
 * has run.
 */
using UnityEngine;

public class ScoreTally : MonoBehaviour
{
    //******************************************************************************** Private members
    private Transform _cachedTransform;
    public Transform CachedTransform
    {
        get { return _cachedTransform; }
    }

    private GameObject _cachedGameObject;
    public GameObject CachedGameObject
    {
        get { return _cachedGameObject; }
    }

    private void Awake()
    {
        _cachedTransform = transform;
        _cachedGameObject = gameObject;
    }
}
