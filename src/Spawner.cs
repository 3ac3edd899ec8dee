/*
 * A spawn point launches a Boov, plus any extra level objects, from its own position, alternating
 * between two launch angles. Spawn succeeds only when more than SpawnRate seconds have passed
 * since the last success. The direction toggle persists across calls, so objects launched one
 * after another alternate between Angle1 and Angle2.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : LevelObject
{
    [Range(0, 360)]
    public float Angle1;

    [Range(0, 360)]
    public float Angle2;

    public float SpawnVelocity = 10.0f;

    public float SpawnRate;

    private float _lastSpawnTime;

    private Vector2 _direction1;

    private Vector2 _direction2;

    private bool _toggleDirection = true;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        // Both here and in Spawn, the direction is (cos(-a), sin(a)) with a in degrees; e.g. an
        // angle of 90 gives (0,1) and an angle of 0 gives (1,0).
        this._direction1.x = Mathf.Cos((-Angle1) * Mathf.Deg2Rad);
        this._direction1.y = Mathf.Sin((Angle1) * Mathf.Deg2Rad);
        this._direction2.x = Mathf.Cos((-Angle2) * Mathf.Deg2Rad);
        this._direction2.y = Mathf.Sin((Angle2) * Mathf.Deg2Rad);
        Gizmos.DrawRay(this.transform.position, this._direction1);
        Gizmos.DrawRay(this.transform.position, this._direction2);
    }

    public bool Spawn (Boov boov, List<LevelObject> otherObjectsToSpawn)
    {
        // Rate limit: with SpawnRate 2, a call 1.5 seconds after the last spawn returns false and
        // does nothing.
        if(Time.time - this._lastSpawnTime > this.SpawnRate)
        {
            boov.CachedTransform.position = this.CachedTransform.position;

            this._direction1.x = Mathf.Cos((-Angle1) * Mathf.Deg2Rad);
            this._direction1.y = Mathf.Sin((Angle1) * Mathf.Deg2Rad);
            this._direction2.x = Mathf.Cos((-Angle2) * Mathf.Deg2Rad);
            this._direction2.y = Mathf.Sin((Angle2) * Mathf.Deg2Rad);

            if (this._toggleDirection)
            {
                // Velocity is added, not set, so any speed the Boov already had is kept.
                boov.CachedRigidBody.velocity += this._direction1.normalized * this.SpawnVelocity;
                this._toggleDirection = false;
            }
            else
            {
                boov.CachedRigidBody.velocity += this._direction2.normalized * this.SpawnVelocity;
                this._toggleDirection = true;
            }

            // Extra objects continue the alternation; e.g. starting on Angle1, the Boov and two
            // extras get Angle1, Angle2, Angle1.
            foreach(LevelObject obj in otherObjectsToSpawn)
            {
                obj.CachedTransform.position = this.CachedTransform.position;

                if (this._toggleDirection)
                {
                    obj.CachedRigidBody.velocity += this._direction1.normalized * this.SpawnVelocity;
                    this._toggleDirection = false;
                }
                else
                {
                    obj.CachedRigidBody.velocity += this._direction2.normalized * this.SpawnVelocity;
                    this._toggleDirection = true;
                }
            }

            // The time is recorded only on success, so failed calls do not delay the next spawn.
            this._lastSpawnTime = Time.time;
            return true;
        }

        return false;
    }

}
