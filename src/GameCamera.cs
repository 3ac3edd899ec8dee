/*
 * Drives the main camera's position and exposes its visible edges. Each frame, Update either
 * applies a decaying random shake around the position captured in Awake, or pins the camera's y so
 * that the top edge of the view sits at -0.48. The edge getters add or subtract half the screen
 * extents from the current position.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public static GameCamera Instance;

    private tk2dCamera _tk2dCamera;
    private Transform _cachedTransform;
    private Vector3 _shakingOriginalPosition;
    private float _shakingIntensity;
    private float _shakingDecay;

    public Transform CachedTransform { get { return _cachedTransform; } }

    public Vector3 Position { get { return _cachedTransform.position; } }

    private void Awake()
    {
        Instance = this;

        _tk2dCamera = GetComponent<tk2dCamera>();
        _cachedTransform = transform;
        _shakingOriginalPosition = _cachedTransform.position;

    }

    private void Update()
    {
        if (_shakingIntensity > 0)
        {
            _cachedTransform.position = _shakingOriginalPosition + Random.insideUnitSphere * _shakingIntensity;
            // Decay is subtracted once per frame, so a shake lasts intensity/decay frames; for
            // example, 0.5 and 0.05 give ten frames. With a decay of zero or less, the shake never
            // ends.
            _shakingIntensity -= _shakingDecay;
            if (_shakingIntensity <= 0)
            {
                _cachedTransform.position = _shakingOriginalPosition;
            }
        }
        else
        {
            _cachedTransform.position = new Vector3(_cachedTransform.position.x, -_tk2dCamera.ScreenExtents.height / 2 - 0.48f, _cachedTransform.position.z);
        }
    }

    public void Shake(float intensity, float decay)
    {
        _shakingIntensity = intensity;
        _shakingDecay = decay;
    }

    public float GetCameraLeft()
    {
        return _cachedTransform.position.x - (_tk2dCamera.ScreenExtents.width * 0.5f);
    }

    public float GetCameraRight()
    {
        return _cachedTransform.position.x + (_tk2dCamera.ScreenExtents.width * 0.5f);
    }

    public float GetCameraTop()
    {
        return _cachedTransform.position.y + (_tk2dCamera.ScreenExtents.height * 0.5f);
    }

    public float GetCameraBottom()
    {
        return _cachedTransform.position.y - (_tk2dCamera.ScreenExtents.height * 0.5f);
    }
}
