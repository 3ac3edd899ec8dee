/*
 * Pushes a 2D body away from a point, with force falling off linearly with distance; the second
 * overload adds an upward push.
 */
using UnityEngine;

public static class Rigidbody2DExtension
{
    public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        var dir = body.transform.position - explosionPosition;
        // Wearoff is 1 at the centre, 0 at the radius and negative beyond it; radius 10 and
        // distance 4 give 0.6. The distance includes z, but the force drops it.
        float wearoff = 1 - dir.magnitude / explosionRadius;
        body.AddForce((Vector2)(dir.normalized * explosionForce * wearoff));
    }

    public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius, float upliftModifier)
    {
        var dir = body.transform.position - explosionPosition;
        float wearoff = 1 - dir.magnitude / explosionRadius;
        Vector3 baseForce = dir.normalized * explosionForce * wearoff;
        body.AddForce((Vector2)baseForce);

        // Uplift ignores distance: upliftModifier 2 with radius 10 scales the upward force by 0.8.
        float upliftWearoff = 1 - upliftModifier / explosionRadius;
        Vector3 upliftForce = (Vector3)(Vector2.up * explosionForce * upliftWearoff);
        body.AddForce((Vector2)upliftForce);
    }
}
