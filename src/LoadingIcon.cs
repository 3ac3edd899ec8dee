/*
 * Spins its transform about z at 90 degrees per second, whatever the frame rate.
 */
using UnityEngine;

public class LoadingIcon : MonoBehaviour
{
    private Transform _cachedTransform;
    
    private void Awake()
    {
        _cachedTransform = gameObject.transform;
    }

    private void Update()
    {
        _cachedTransform.Rotate(new Vector3(0, 0, 90) * Time.deltaTime);
    }
}
