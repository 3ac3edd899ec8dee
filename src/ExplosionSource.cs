/*
 * Pushes nearby Boov rigidbodies away with a 2D explosion whose radius and force grow when Explode
 * is called in quick succession. Each call adds IntensityStep to an intensity ratio that Update
 * lets decay by one unit per second back to a floor of 1. Radius and force are the minimum values
 * times that ratio, each capped at its maximum.
 */
using UnityEngine;

public class ExplosionSource : MonoBehaviour
{
    public float MinExplosionForce;
    public float MinExplosionRadius;
    public float MaxExplosionForce;
    public float MaxExplosionRadius;
    public float IntensityStep;

    private Transform _cachedTransform;
    /// <summary>
    /// Starts at 0 and is raised to 1 on the first Update, so an Explode before any Update scales
    /// from 0.
    /// </summary>
    private float _intensityRatio;
    private float _proportionalRadius;
    private float _proportionalForce;


    public void Awake()
    {
        this._cachedTransform = this.transform;
    }

    public void Update()
    {
        // The ratio never decays below 1 and snaps to 1 once it gets there.
        if (this._intensityRatio <= 1)
        {
            this._intensityRatio = 1;
        } 
        else
        {
            this._intensityRatio -= Time.deltaTime;
        }
    }

    public void Explode ()
    {
        // Example: ratio 1, step 0.5, minimum radius 2 and maximum 5 give ratio 1.5 and radius 3;
        // repeated calls cap the radius at 5.
        this._intensityRatio += this.IntensityStep;

        // Compute proportional radius and force
        this._proportionalRadius = this.MinExplosionRadius * this._intensityRatio;
        this._proportionalForce = this.MinExplosionForce * this._intensityRatio;

        if (this._proportionalRadius >= this.MaxExplosionRadius)
        {
            this._proportionalRadius = this.MaxExplosionRadius;
        }

        if (this._proportionalForce >= this.MaxExplosionForce)
        {
            this._proportionalForce = this.MaxExplosionForce;
        }
        const float upwardBias = 10f;
        // Every 2D collider whose shape overlaps the circle is returned, including non-Boov
        // objects, which are filtered below.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(_cachedTransform.position, _proportionalRadius);
        foreach (Collider2D collider in colliders) 
        {
            // Exclude colliders that are not Boovs
            if (collider.gameObject.GetComponent<Boov>() == null)
            {
                // Only objects with a Boov component receive force; each needs a 2D rigidbody.
                continue;
            }
            // Apply explosive force
            collider.gameObject.rigidbody2D.AddExplosionForce(_proportionalForce, _cachedTransform.position, upwardBias);
        }
    }
}
