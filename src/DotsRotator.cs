/*
 * Spins its object about the z axis at a steady rate and, optionally, snaps it back to the
 * rotation captured in Awake when it is switched off.
 */
using UnityEngine;

public class DotsRotator : MonoBehaviour
{

    public float SecondsForFullRotation;

    private Transform _cachedTransform;

    public bool ReturnToStartPositionOnDeactivation;

    private bool _active = true;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="DotsRotator"/> rotates or not.
    /// </summary>
    /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
    public bool Active
    {
        get
        {
            return _active;
        }

        set
        {
            _active = value;
            if (ReturnToStartPositionOnDeactivation && !_active)
            {
                _cachedTransform.rotation = _startRotation;
            }
        }
    }

    void Awake()
    {
        _cachedTransform = gameObject.transform;
        _startRotation = _cachedTransform.rotation;
    }

    private Quaternion _startRotation;

    void Update()
    {
        if (Active)
        {
            // Degrees per frame scale with frame time: with 2 seconds per turn and a 0.02 s frame,
            // each call rotates by -3.6 degrees.
            float angle = -360f * (Time.deltaTime / SecondsForFullRotation);
            _cachedTransform.Rotate(new Vector3(0f, 0f, angle));
        }
    }

}
