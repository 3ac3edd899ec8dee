/*
 * Base class for screens and popups driven by a ViewManager. Init wires camera anchors, makes sure
 * a collider exists and fills the four transition slots from attached TransitionEffect components,
 * adding defaults for any empty slot; it must run before Show, Close or IsAnimating. Show and
 * Close start the matching transition and raise OnShown or OnClosed when it calls back, and Close
 * first asks the view manager for permission. Focus changes call the overridable hook and then the
 * focus transition.
 */
using System;
using UnityEngine;

public class View : MonoBehaviour
{
    public string Name;
    public ViewTypes Type;
    public Action<View> OnClosing = (View _) => {};
    public Action<View> OnClosed = (View _) => {};
    public Action<View> OnShown = (View _) => {};
    /// <summary>
    /// When true, a finished close only deactivates the object; when false, the object is
    /// destroyed.
    /// </summary>
    public bool Cached = true;

    protected ViewManager _viewManager;

    private GameObject _viewGameObject;
	private Transform _viewTransform;
	private Collider _collider;

    /// <summary>
    /// Filled by Init; these are the transitions that Show, Close, LoseFocus and RecoverFocus
    /// start.
    /// </summary>
    protected TransitionEffect _showTransition;
    protected TransitionEffect _closeTransition;
    protected TransitionEffect _recoverFocusTransition;
    protected TransitionEffect _lostFocusTransition;
    
    public GameObject ViewGameObject
    {
        get
        {
            if (_viewGameObject == null)
            {
                _viewGameObject = this.gameObject;
            }
            return _viewGameObject;
        }
    }
    public Transform ViewTransform
    {
        get
        {
            if (_viewTransform == null)
            {
                _viewTransform = ViewGameObject.transform;
            }
            return _viewTransform;
        }
    }

    
    public virtual void Init(ViewManager viewManager)
    {
        _viewManager = viewManager;
        
        // Inactive anchors are included; only those without a camera get the manager's camera.
        tk2dCameraAnchor[] cameraAnchors = gameObject.GetComponentsInChildren<tk2dCameraAnchor>(true);
        for (int i = 0; i < cameraAnchors.Length; ++i)
        {
            if (cameraAnchors[i].AnchorCamera == null)
            {
                cameraAnchors[i].AnchorCamera = _viewManager.Camera;
            }
        }
        
        CreateColliderIfNecessary();
        
        // Components are matched by their TransitionEffectType; if two share a type, the later one
        // in the list wins.
        TransitionEffect[] transEffects = GetComponents<TransitionEffect>();

        for (int i = 0; i < transEffects.Length; i++)
        {
            TransitionEffect transEffect = transEffects[i];
            switch (transEffect.TransitionEffectType)
            {
                case TransitionEffect.TransitionType.Show:
                    _showTransition = transEffect;
                    break;

                case TransitionEffect.TransitionType.Close:
                    _closeTransition = transEffect;
                    break;

                case TransitionEffect.TransitionType.RecoverFocus:
                    _recoverFocusTransition = transEffect;
                    break;

                case TransitionEffect.TransitionType.LostFocus:
                    _lostFocusTransition = transEffect;
                    break;
            }
        }

        if (_showTransition == null)
        {
            _showTransition = gameObject.AddComponent<TransitionShow>();
            _showTransition.TransitionEffectType = TransitionEffect.TransitionType.Show;
        }

        if (_closeTransition == null)
        {
            _closeTransition = gameObject.AddComponent<TransitionHide>();
            _closeTransition.TransitionEffectType = TransitionEffect.TransitionType.Close;
        }

        // Screens keep their active state when covered or uncovered, while popups are reactivated
        // on recovering focus and deactivated on losing it.
        if (_recoverFocusTransition == null)
        {
            if (Type == ViewTypes.Screen)
            {
                _recoverFocusTransition = gameObject.AddComponent<TransitionNone>();
            }
            else
            {
                _recoverFocusTransition = gameObject.AddComponent<TransitionShow>();
                _recoverFocusTransition.TransitionEffectType = TransitionEffect.TransitionType.RecoverFocus;
            }
        }

        if (_lostFocusTransition == null)
        {
            if (Type == ViewTypes.Screen)
            {
                _lostFocusTransition = gameObject.AddComponent<TransitionNone>();
            }
            else
            {
                _lostFocusTransition = gameObject.AddComponent<TransitionHide>();
                _lostFocusTransition.TransitionEffectType = TransitionEffect.TransitionType.LostFocus;
            }
        }
    }

    public void LoseFocus()
    {
        // The hook runs before the transition starts, and the transition gets no callback.
        OnLostFocus();

        if (_lostFocusTransition != null)
        {
            _lostFocusTransition.StartEffect();
        }
    }

    public void RecoverFocus()
    {
        OnRecoverFocus();

        if (_recoverFocusTransition != null)
        {
            _recoverFocusTransition.StartEffect();
        }
    }

    public bool IsAnimating
    {
        get
        {
            // Every slot is read without a null check; Init fills all four.
            return 
                _showTransition.IsAnimating ||
                _closeTransition.IsAnimating ||
                _recoverFocusTransition.IsAnimating ||
                _lostFocusTransition.IsAnimating;
        }
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnLostFocus()
    {
    }

    protected virtual void OnRecoverFocus()
    {
    }

    public enum ViewTypes
    {
        Screen,
        Popup
    }

    /// <summary>
    /// Back closes the view by default; subclasses can override this.
    /// </summary>
    public virtual void OnBack()
    {
        Close();
    }

    public void Show()
    {
        if (_showTransition != null)
        {
            // With the default TransitionShow the callback runs synchronously, so OnShown fires
            // before OnShow below; animated transitions fire it later.
            _showTransition.StartEffect(ShowEnd);
        }
        else
        {
            ShowEnd();
        }

        OnShow();
    }

    private void ShowEnd()
    {
        if (OnShown != null)
        {
            OnShown(this);
        }
    }

    public virtual void Close()
    {
        // Nothing happens when the view manager refuses; otherwise OnClosing fires before the
        // close transition starts.
        if (_viewManager.RequestClose(this))
        {
            OnClosing(this);
            if (_closeTransition != null)
            {
                _closeTransition.StartEffect(CloseEnd);
            }
            else
            {
                CloseEnd();
            }
        }
    }

    private void CloseEnd()
    {
        // OnClosed runs before the object is deactivated or destroyed.
        if (OnClosed != null)
        {
            OnClosed(this);
        }
        if (Cached)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(ViewGameObject);
        }
    }

    protected void CreateColliderIfNecessary()
    {
        if (_collider == null)
        {
            _collider = GetComponent<Collider>();
            if (_collider == null)
            {
                // The bounds start as a zero-size box at the view's position, so that point is
                // always inside; each sprite renderer's world bounds are then added.
                Bounds bounds = new Bounds(transform.position, Vector3.zero);
                tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>();
                foreach(tk2dBaseSprite sprite in sprites)
                {
                    bounds.Encapsulate(sprite.renderer.bounds);
                }
                BoxCollider boxCollider = ViewGameObject.AddComponent<BoxCollider>();
                // The collider is flat in Z: for a view at the origin, sprites spanning X -2 to 2
                // and Y -1 to 1 give a 4 by 2 box.
                boxCollider.size = new Vector3(bounds.size.x, bounds.size.y, 0);
                // The center is the bounds' offset from the view's position, pushed to the far Z
                // face of the bounds by adding the Z extent.
                Vector3 center = new Vector3(
                    bounds.center.x - this.ViewTransform.position.x,
                    bounds.center.y - this.ViewTransform.position.y,
                    bounds.center.z - this.ViewTransform.position.z + bounds.extents.z);
                boxCollider.center = center;
                _collider = boxCollider;
            }
        }
    }
}
