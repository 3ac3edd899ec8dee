/*
 * Plays a press animation on a button. Its stroke sprites and plus sign turn pink, it rotates a
 * quarter turn, and the parent container shrinks and regrows over 0.4 s. Start caches the resting
 * colors, scales and rotation and hooks the click event. OnEnable restores that resting state,
 * which matters when the object was disabled partway through the animation.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// These PlusButtons are attactched in TrophyRoomPage,
/// StarterPackPopups, etc. The main functionality is for make the button "spin"
/// when it is pressed.
/// </summary>
public class PlusButton : MonoBehaviour {
    public GameObject ButtonStroke;
    public tk2dSprite Plus;
    public Transform ParentContainerTransform;
    
    private Transform _cachedTransform;
    
    private tk2dBaseSprite[] _Sprites;
    private Color32 _originalColor, _pressedColor;

    private Vector3 _parentContainerInitialScale, _parentContainerFinalScale;
    private Vector3 _originalRotation;

    /// <summary>
    /// OnEnable runs before Start on the first activation, so this flag skips restoring values that
    /// aren't cached yet.
    /// </summary>
    private bool _startDone;
    
    public void Start()
    {
        _cachedTransform = transform;
        _Sprites = ButtonStroke.GetComponentsInChildren<tk2dBaseSprite>();
        // The first stroke sprite's color becomes the resting color for all of them, so
        // ButtonStroke needs at least one tk2dBaseSprite child.
        _originalColor = (Color32)_Sprites[0].color;
        
        _pressedColor = new Color32(233, 90, 228, 255); // Pink: #e95ae4ff
        
        tk2dUIItem button = GetComponent<tk2dUIItem>();
        if (button != null)
            button.OnClick += OnClickAnimation;

        _parentContainerInitialScale = ParentContainerTransform.localScale;
        // For example, a container at scale 1 dips to 0.9 at the midpoint of the press.
        _parentContainerFinalScale = _parentContainerInitialScale - new Vector3(0.1f, 0.1f, 0.1f);

        _originalRotation = _cachedTransform.localEulerAngles;

        _startDone = true;
    }


    public void OnEnable()
    {
        if (!_startDone)
            return;

        ParentContainerTransform.localScale = _parentContainerInitialScale;
        collider.enabled = true;
        _cachedTransform.localEulerAngles = _originalRotation;
        ChangeColor(_originalColor);
    }
    
    private void OnClickAnimation()
    {
        StartCoroutine(ClickCoroutine());
    }
    
    
    private IEnumerator ClickCoroutine()
    {
        // The collider stays off during the animation so that clicks can't start a second
        // coroutine.
        collider.enabled = false;
        
        ChangeColor(_pressedColor);
        
        float fraction = 0.0f;
        Vector3 endRotation = new Vector3(0.0f, 0.0f, _originalRotation.z - 90.0f);
        while (fraction < 1.0f)
        {
            yield return null;
            fraction += Time.deltaTime / 0.4f;

            // Fractions below 0.5 drive the shrink and the rest drive the regrow, each remapped to
            // 0..1; at fraction 0.25 the scale is halfway down.
            if (fraction < 0.5f)
                ParentContainerTransform.localScale = Vector3.Lerp(_parentContainerInitialScale, _parentContainerFinalScale, fraction * 2);
            else
                ParentContainerTransform.localScale = Vector3.Lerp(_parentContainerFinalScale, _parentContainerInitialScale, (fraction - 0.5f) * 2);

            _cachedTransform.localEulerAngles = Vector3.Lerp(_originalRotation, endRotation, fraction);
        }
        
        // The rotation then snaps back to its start value, so quarter turns don't build up across
        // clicks.
        _cachedTransform.localEulerAngles = _originalRotation;
        ChangeColor(_originalColor);
        collider.enabled = true;
    }


    
    private void ChangeColor(Color color)
    {
        foreach (tk2dBaseSprite sprite in _Sprites)
            sprite.color = color;
        
		Plus.color = color;
    }
}
