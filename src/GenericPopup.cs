/*
 * A popup view with a title and body text whose OK and cancel buttons close it and then run either
 * OnAccept or OnCancel. Init records the layout's original bounds, which lets FitText shrink the
 * layout vertically around shorter text. Update spins the OK button's dot every frame.
 */
using System;
using UnityEngine;

public class GenericPopup : View
{
	public tk2dTextMesh LabelTitle;
	public tk2dTextMesh LabelText;
	public Transform OkButtonDot;
	public tk2dUILayout Layout;

	private Transform _cachedTransform;
	
	private AutoTextResizer _cachedAutoTextResizer;
	private Vector3 _originalMinLayout;
	private Vector3 _originalMaxLayout;

	public Action OnAccept = () => {};
	public Action OnCancel = () => {};
	
	protected bool _wasAccepted;
	
	private Vector3 _cachedZAxis = new Vector3(0.0f, 0.0f, 1.0f);
	
	
	
    public string Title
    {
        get
        {
            return LabelTitle.text;
        }
        set
        {
            LabelTitle.text = value;
        }
    }

    public string Text
    {
        get
        {
            return LabelText.text;
        }
        set
        {
            if (LabelText.text != value)
            {
                LabelText.text = value;
            }
        }
    }
	
	public override void Init(ViewManager menuManager)
	{
		base.Init(menuManager);
		// Not cached, so a finished close destroys the popup instead of deactivating it.
		Cached = false;
		
		_originalMinLayout = Layout.GetMinBounds();
		_originalMaxLayout = Layout.GetMaxBounds();
		_cachedAutoTextResizer = LabelText.GetComponent<AutoTextResizer>();
	}
	
	public void FitText()
	{
		// Half the spare height is taken off each side: a resizer height of 4 with text 3 tall
		// gives 0.5, so min.y rises by 0.5 and max.y drops by 0.5. Taller text leaves the bounds
		// as they are.
		float height = _cachedAutoTextResizer.Height;
		float estimateHeight = LabelText.GetEstimatedMeshBoundsForString(LabelText.text).size.y;
		
		float diferenceHeight = (height - estimateHeight) / 2.0f;
		
		if(diferenceHeight > 0.0f)
		{
			Vector3 minLayout = _originalMinLayout;
			Vector3 maxLayout = _originalMaxLayout;
			
			minLayout.y += diferenceHeight;
			maxLayout.y -= diferenceHeight;
			
			Layout.SetBounds(minLayout, maxLayout);
		}
	}
	
    public Transform CachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    public void OnOkClicked()
    {
		_wasAccepted = true;
        
        Close();
    }

    public void OnCancelClicked()
    {
        Close();
    }

    public override void Close()
    {
		base.Close();
		
        if(_wasAccepted && OnAccept != null)
        {
            OnAccept();
        }
        else if(!_wasAccepted && OnCancel != null)
        {
            OnCancel();
        }
    }
	
	public void Update()
	{
		float frameRate = 1.0f / Time.unscaledDeltaTime;
		
		// The angle is 180 times the frame time, which is half a turn per second; at 60 fps that
		// is 3 degrees a frame.
		OkButtonDot.Rotate(_cachedZAxis, -(360.0f / frameRate / 2.0f));
	}
}
