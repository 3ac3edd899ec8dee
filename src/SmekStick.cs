/*
 * A spinning stick flies to a series of Boovs in turn and gives each one a power from a list. It
 * then returns to its start point and recycles itself. The FlyToBoovs coroutine hands the next
 * target to Update whenever _targetReached is set. After the last target it sets _returnStick.
 * Update does the SmoothDamp movement and starts a pause on arrival. On return it raises
 * OnStickReturned. OnTriggerEnter2D applies PowersToGive in order, one entry per contact with the
 * targeted Boov, using _powerIndex as the cursor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmekStick : LevelObject
{
    public Transform StickSprite;

    private Vector3 _originalPos;

    private Transform _targetPosition;

    /// <summary>
    /// A single SmoothDamp velocity shared by the outbound and return movement.
    /// </summary>
    public Vector3 Velocity;

    private float _waitForSeconds = 1f;

    private bool _isPausing = false;

    private GameObject _targetBoov;

    private Vector3 _tempTar;

    private bool _movingToPosition = false;

    /// <summary>
    /// Starts true so the coroutine can hand out the first target immediately.
    /// </summary>
    private bool _targetReached = true;

    private bool _returnStick = false;

    public GameObject ParticleFX;

    private GameObject _fx;

    private ParticleSystem _ps;

    private List<string> _powersToGive;

    private int _powerIndex;

    public event System.Action OnStickReturned;

    public List<string> PowersToGive
    {
        get
        {
            return this._powersToGive;
        }
        set
        {
            this._powersToGive = value;
        }
    }

    void Start()
    {
        // The return target is the position the stick had at Start.
        this._originalPos = this.CachedTransform.position;
    }

    public override void Reset()
    {
        base.Reset();
        this.CachedRigidBody.velocity = Vector3.zero;
    }

    void Update()
    {
        // Spins at 400 degrees per second around z.
        this.CachedTransform.Rotate(new Vector3(0, 0, 400) * Time.deltaTime);

        if (this._targetPosition != null && this._movingToPosition)
        {
            this._targetReached = false;
            // Keeps the stick's own z, so only x and y are chased.
            this._tempTar = new Vector3(this._targetPosition.position.x, this._targetPosition.position.y, this.CachedTransform.position.z);
            this.CachedTransform.position = Vector3.SmoothDamp(CachedTransform.position, this._tempTar, ref this.Velocity, 0.4f);
            float distance = Vector2.Distance(this._targetPosition.position, this.CachedTransform.position);
            // Counts as arrived within 0.2 units in x and y; a pause coroutine is started unless
            // one is already running.
            if (distance <= 0.2f)
            {
                this._movingToPosition = false;
                if (!this._isPausing)
                {
                    StartCoroutine(Wait());
                }
                this._targetReached = true;
            }
        }
        if (this._returnStick)
        {
            this.CachedTransform.position = Vector3.SmoothDamp(CachedTransform.position, this._originalPos, ref this.Velocity, 0.5f);
            float distance = Vector2.Distance(this._originalPos, this.CachedTransform.position);
            // The return ends within 0.1 units; the power cursor resets so a reused stick starts
            // from the first power.
            if (distance <= 0.1f)
            {
                this._returnStick = false;
                this._powerIndex = 0;
                if(this.OnStickReturned != null)
                    this.OnStickReturned();
                LevelManager.Instance.RecycleObject(this);
            }
        }
    }

    IEnumerator FlyToBoovs(List<Boov> boovs)
    {
        int i = 0;
        // Waits for each arrival before assigning the next Boov, so targets are visited in list
        // order.
        while(i < boovs.Count)
        {
            while (!this._targetReached)
            {
                yield return null;
            }

            this._targetPosition = boovs[i].gameObject.transform;
            this._targetBoov = boovs[i].gameObject;
            this._movingToPosition = true;
            this._targetReached = false;
            i++;
        }
        while (!this._targetReached)
        {
            yield return null;
        }
        // The return begins only once the last Boov has been reached; an empty list sends the
        // stick straight back, since _targetReached starts true.
        this._returnStick = true;
    }

    IEnumerator Wait()
    {
        this._isPausing = true;
        yield return new WaitForSeconds(this._waitForSeconds);
        this._isPausing = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Boov b = other.GetComponent<Boov>();
        // Only the Boov currently targeted counts; passing through other Boovs does nothing.
        if (b != null && b.gameObject == _targetBoov)
        {
            this._fx = Instantiate(this.ParticleFX) as GameObject;
            this._fx.transform.parent = b.CachedTransform;
            this._fx.transform.localPosition = new Vector3(0, 0, -3);
            this._ps = _fx.GetComponent<ParticleSystem>();
            this._ps.startColor = GetRGB(b.GetOriginalColor());
            this._ps.Stop();
            this._ps.Play();
            // Enum.Parse throws for a name that is not a Boov.Powers member, and indexing throws
            // once contacts outnumber the list entries.
            b.Power = (Boov.Powers)System.Enum.Parse(typeof(Boov.Powers), this._powersToGive[this._powerIndex]);
            this._powerIndex++;
            // The effect object is destroyed after the particle system's duration.
            Destroy(this._fx.gameObject, this._ps.duration);
        }
    }

    /// <summary>
    /// Maps each Boov colour to a fixed particle tint; colours without a case get new Color(),
    /// which is transparent black.
    /// </summary>
    Color GetRGB (Boov.Colors color)
    {
        switch (color)
        {
            case Boov.Colors.Purple:
                return new Color32(182, 27, 244, 255);
            case Boov.Colors.Red:
                return new Color32(245, 48, 43, 255);
            case Boov.Colors.Green:
                return new Color32(79, 207, 0, 255);
            case Boov.Colors.Yellow:
                return new Color32(246, 205, 14, 255);
            case Boov.Colors.Blue:
                return new Color32(0, 188, 255, 255);
            case Boov.Colors.Orange:
                return new Color32(255, 158, 30, 255);
            case Boov.Colors.Pink:
                return new Color32(255, 117, 198, 255);
            case Boov.Colors.DarkBlue:
                return new Color32(0, 92, 196, 255);
        }
        return new Color();
    }
}
