/*
 * Base component for objects placed in a level: it caches its own Unity components and counts
 * damage in progress so callers can ask whether the object has settled. Awake fills every cache
 * and subscribes OnDamageBegin and OnDamageEnd to the Damageable, so the counter rises and falls
 * with each damage process, and IsStable is true only while that counter is zero. OnDestroy
 * removes those subscriptions and reports the object to LevelManager. Reset zeroes the counter,
 * stops the body and resets the Damageable so a recycled object starts over.
 */
using UnityEngine;

public class LevelObject : MonoBehaviour
{
    public float Radius = 0.5f;

    protected Transform     _cachedTransform;       // Cached for performance
    protected GameObject    _cachedGameObject;      // Cached for performance
    protected Rigidbody2D   _cachedRigidBody;       // Cached for performance
    protected Collider2D    _cachedCollider2D;      // Cached for performance
    protected Damageable    _cachedDamageable;      // Cached for performance
    
    /// <summary>
    /// Number of damage processes begun but not yet ended; each OnDamageBegin adds one and each
    /// OnDamageEnd takes one away, so two overlapping hits read 1, 2, 1, then 0.
    /// </summary>
    protected int _damageProcessCount = 0;
    protected bool _isRecyclable = true;
    /// <summary>
    /// Kept apart from the field because a null Damageable is a valid lookup result; without this
    /// flag the getter would call GetComponent again on every access for objects that have none.
    /// </summary>
    private bool _damageableComponentCached = false;

    public virtual bool IsStable
    {
        get
        {
            return this._damageProcessCount == 0;
        }
    }


    void OnDrawGizmos()
    {
        if (this._cachedRigidBody != null)
        {
            // Yellow marks a body the physics engine has awake, gray a sleeping one; nothing is
            // drawn while the body field is still unset.
            Gizmos.color = this._cachedRigidBody.IsAwake() ? Color.yellow : Color.gray;
            Gizmos.DrawWireSphere(this.transform.position, this.GetRadius());
        }
    }

    #region Public accessors (for cached things)

    /// <summary>
    /// These getters fall back to the component lookup when the field is still null, so they also
    /// work before Awake has run.
    /// </summary>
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

    public GameObject CachedGameObject
    {
        get
        {
            if (_cachedGameObject == null)
            {
                _cachedGameObject = gameObject;
            }

            return _cachedGameObject;
        }
    }

    public Rigidbody2D CachedRigidBody
    {
        get
        {
            if (_cachedRigidBody == null)
            {
                _cachedRigidBody = rigidbody2D;
            }

            return _cachedRigidBody;
        }
    }

    public Collider2D CachedCollider
    {
        get
        {
            if (_cachedCollider2D == null)
            {
                _cachedCollider2D = collider2D;
            }

            return _cachedCollider2D;
        }
    }

    public Damageable CachedDamageable
    {
        get
        {
            if (_damageableComponentCached == false)
            {
                _cachedDamageable = gameObject.GetComponent<Damageable>();
                _damageableComponentCached = true;
            }

            return _cachedDamageable;
        }
    }
    
    public bool IsRecyclable                            // Indicates whether or not the level object should be recycled or destroyed
    {
        get { return this._isRecyclable; }
        set { this._isRecyclable = value; }
    }

    public int IndexInOtherObjectList { get; set; }     // When a powerup is spawned from another powerup, it remembers its position in the current level 'Other Object' array
    
    public bool IsSpawnedAsOtherObject { get; set; }    // Indicates whether or not the level object was spawned as a Level Object (from a shroom most often) or was placed as part of the original Game Data
    #endregion


    protected virtual void Awake()
    {
        // Cache these:
        this._cachedTransform = transform;
        this._cachedGameObject = gameObject;
        this._cachedRigidBody = rigidbody2D;
        this._cachedCollider2D = collider2D;
        this._cachedDamageable = gameObject.GetComponent<Damageable>();
        // Marked as looked up even when the result is null, so CachedDamageable will not search
        // again.
        this._damageableComponentCached = true;

        // Reset
        this.IsSpawnedAsOtherObject = false;
        
        // Connect to damageable's Begin/End
        if (this._cachedDamageable != null)
        {
            // Routes the Damageable's begin and end events into the counter that IsStable reads.
            this._cachedDamageable.OnDamageBegin += new System.Action<Damageable.DamageContext>(OnDamageBegin);
            this._cachedDamageable.OnDamageEnd += new System.Action<Damageable.DamageContext>(OnDamageEnd);
        }
    }

    public void OnDamageBegin(Damageable.DamageContext context)
    {
        this._damageProcessCount++;
    }

    public void OnDamageEnd(Damageable.DamageContext context)
    {
        this._damageProcessCount--;
    }

    public virtual void OnDestroy()
    {
        if (this._cachedDamageable != null)
        {
            // Removing the same handlers stops the Damageable from calling back into a destroyed
            // object.
            this._cachedDamageable.OnDamageBegin -= OnDamageBegin;
            this._cachedDamageable.OnDamageEnd -= OnDamageEnd;
        }

        // The manager instance can be null here, so it is checked before being told this object
        // was removed.
        if (LevelManager.Instance != null)
            LevelManager.Instance.ObjectDestroyed(this);
    }

    public virtual void Reset()
    {
        // Clears any count left by damage processes that never ended, so IsStable is true again
        // after a reset.
        this._damageProcessCount = 0;

        if(this._cachedRigidBody != null)
            this._cachedRigidBody.velocity = Vector3.zero;

        // Uses the lazy getter, so the Damageable is found even if Awake has not filled the field.
        if (this.CachedDamageable != null)
            this.CachedDamageable.Reset();
    }


    /// <summary>
    /// Virtual so subclasses can report a different size; the gizmo drawing uses this value.
    /// </summary>
    public virtual float GetRadius()
    {
        return this.Radius;
    }
}
