using UnityEngine;

/// <summary>
/// Sizes a sliced bar sprite between MinSize and MaxSize from Ratio and moves an optional cursor to
/// the bar's end, also while editing. The last applied ratio is cached so the visual is redrawn
/// only when Ratio changes. Example: MinSize 0, MaxSize 100, Ratio 0.5 give width 50.
/// </summary>
[ExecuteInEditMode()]
public class ProgressBar : MonoBehaviour {
    public float MinSize;
    public float MaxSize = 100;
    [Range(0f, 1f)]
    public float Ratio = 0.5f;

    public GameObject Bar;
    public GameObject Cursor;

    private float _ratio;

    private tk2dSlicedSprite _barSlicedSprite;
    private Transform _barTransform;
    private Transform _cursorTransform;

    void Awake()
    {
        if (Bar != null)
        {
            _barTransform = Bar.transform;
            tk2dBaseSprite baseSprite = Bar.GetComponent<tk2dBaseSprite>();
            // If Bar's sprite is not a sliced sprite, the cast yields null and only the cursor is
            // moved.
            _barSlicedSprite = baseSprite as tk2dSlicedSprite;
        }

        if (Cursor != null)
        {
            _cursorTransform = Cursor.transform;
        }
    }

	// Use this for initialization
	void Start () {
        UpdateVisual();
	}
	
	// Update is called once per frame
	void Update () {
        bool needsUpdate = false;

        if (_ratio != Ratio)
        {
            needsUpdate = true;
        }
        
        if (needsUpdate)
        {
            UpdateVisual();
        }
	}

    void UpdateVisual()
    {
        // The cached value is clamped, so a Ratio outside 0 to 1 still draws as the nearest end.
        _ratio = Mathf.Clamp01(Ratio);

        if (_barSlicedSprite != null)
        {
            _barSlicedSprite.dimensions = new Vector2(MinSize + (_ratio * (MaxSize - MinSize)), _barSlicedSprite.dimensions.y);
        }

        if (_cursorTransform != null && _barTransform != null)
        {
            // The cursor is offset along x from the bar's position by the same width given to the
            // bar; y and z stay unchanged.
            _cursorTransform.position = new Vector3(_barTransform.position.x + (MinSize + (_ratio * (MaxSize - MinSize))), _cursorTransform.position.y, _cursorTransform.position.z);
        }
    }
}
