/*
 * A delivery item falls through the level until it crosses a delivery line, then floats in a
 * bubble up to the delivery goal icon on the UI. Awake spawns a character-specific model as a
 * child, hides the bubble and listens for the Damageable's destruction event. That event moves the
 * state machine from Normal to Lifting. Lifting grows the object for a fixed time, then
 * GoingToGoal moves and scales it toward the goal until it arrives, registers the match, recycles
 * it and returns to Normal. IsStable follows falling speed in Normal and is false from Lifting
 * until arrival.
 */
using UnityEngine;

public class ObjectDelivery : LevelObject
{
    public enum State { Normal, Lifting, GoingToGoal }

    public bool Preplaced = false;

    public GameObject Bubble;

    private State _currentState = State.Normal;

    /// <summary>
    /// Replaces the base damage counter as the source of IsStable for this type.
    /// </summary>
    private bool _isStable = true;

    /// <summary>
    /// Interpolation factor shared by Lifting and GoingToGoal; it is reset to 0 when Lifting ends.
    /// </summary>
    private float _scalingRate = 0f;

    private Vector3 _goalPosition;

    private Transform _bubbleCachedTransform;

    private GameObject _customObject;

    private Transform _customObjectCachedTransform;

    private FXHelper.Effect _bubbleFX;

    private Vector3 _goalStartScale;

    /// <summary>
    /// Scale that GoingToGoal heads toward; entering Lifting overwrites it with a smaller value
    /// before it is used.
    /// </summary>
    private Vector3 _targetScaleSize = new Vector3(60f, 60f, 60f);

    private Character _cachedCharacter;

    public override bool IsStable
    {
        get
        {
            return this._isStable;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Reads LevelManager.Instance in Awake, so the manager must exist before this object
        // wakes.
        this._cachedCharacter = LevelManager.Instance.CurrentCharacter;

        // Subscribed once; GoInBubble unsubscribes itself, so a later destruction event does not
        // restart the lift.
        this.CachedDamageable.OnDestruction += GoInBubble;

        if (this._cachedCharacter != null)
        {
            // Character names not listed fall back to the same model as the first case; when there
            // is no current character, no model is created.
            switch (this._cachedCharacter.name)
            {
                case "Oh":
                    this._customObject = Instantiate(Resources.Load<GameObject>("FromModels/LevelObjects/Delivery/OilBottle")) as GameObject;
                    SetCustomObject("OilBottle");
                    break;
                case "Tip":
                    this._customObject = Instantiate(Resources.Load<GameObject>("FromModels/LevelObjects/Delivery/Butterfly")) as GameObject;
                    SetCustomObject("Butterfly");
                    break;
                case "Smek":
                    this._customObject = Instantiate(Resources.Load<GameObject>("FromModels/LevelObjects/Delivery/Football")) as GameObject;
                    SetCustomObject("Football");
                    break;
                default:
                    this._customObject = Instantiate(Resources.Load<GameObject>("FromModels/LevelObjects/Delivery/OilBottle")) as GameObject;
                    SetCustomObject("OilBottle");
                    break;
            }
        }

        // The bubble stays hidden until entering Lifting enables it.
        this._bubbleCachedTransform = this.Bubble.transform;
        this.Bubble.SetActive(false);
    }

    private void SetCustomObject(string name)
    {
        this._customObject.name = name;
        this._customObjectCachedTransform = this._customObject.transform;
        // Parenting to this transform makes the model move, scale and recycle together with the
        // delivery object.
        this._customObjectCachedTransform.parent = this._cachedTransform;
        this._customObjectCachedTransform.localPosition = Vector3.zero;
    }

	// Update is called once per frame
	void Update()
    {
        switch(this._currentState)
        {
            case State.Normal:
                // Stable while vertical speed stays under the manager's threshold; horizontal
                // motion is ignored.
                this._isStable = Mathf.Abs(this.CachedRigidBody.velocity.y) < LevelManager.Instance.DeliveryStabilityThreshold;
                break;
            case State.Lifting:
                // Rises by one per second, so reaching 0.6 takes about 0.6 seconds, and the
                // growing Lerp factor closes the gap faster each frame.
                this._scalingRate += Time.deltaTime * (1f);
                this._cachedTransform.localScale = Vector3.Lerp(this._cachedTransform.localScale, 1.25f * this._goalStartScale, this._scalingRate);

                // Time scaling and then go to goal
                if (this._scalingRate >= 0.6f)
                {
                    this._scalingRate = 0f;
                    this.SetState(State.GoingToGoal);
                    // Keeps the object 100 units in front of the goal on z, the same offset used
                    // when Lifting began.
                    this._cachedTransform.position = new Vector3(this._cachedTransform.position.x, this._cachedTransform.position.y, this._goalPosition.z - 100f);
                }

                break;
            case State.GoingToGoal:
                // Rises by 0.6 per second, so the Lerp factor reaches 1, landing exactly on the
                // goal, within about 1.7 seconds at most.
                this._scalingRate += Time.deltaTime * (0.6f);
                this._cachedTransform.position = Vector3.Lerp(this._cachedTransform.position, this._goalPosition, this._scalingRate);
                this._cachedTransform.localScale = Vector3.Lerp(this._cachedTransform.localScale, this._targetScaleSize, this._scalingRate);

                // If close enough to the goal, disappear
                if (VectorsApproximatelyEqual(this._cachedTransform.position, this._goalPosition))
                {
                    // On arrival the object is marked stable before the match is registered and
                    // the object is recycled.
                    this._isStable = true;

                    // The runtime type name is the key passed to the match registration.
                    LevelManager.Instance.RegisterObstacleMatch(this.GetType().ToString());
                    LevelManager.Instance.RecycleObject(this);

                    if (this._cachedCharacter != null)
                    {
                        this._cachedCharacter.PlayExcited();
                    }

                    // Returning to Normal leaves the object ready for reuse; the Normal branch of
                    // OnStateChange does nothing.
                    this.SetState(State.Normal);
                }
                break;
        }

	}

    private bool VectorsApproximatelyEqual(Vector3 vectorOne, Vector3 vectorTwo)
    {
        float threshold = 0.001f;
        // The tolerance is relative to the first vector's length: the squared gap must be at most
        // 0.001 squared times its squared length. At (100,0,0) the vectors must be within 0.1
        // units; near the origin the tolerance shrinks toward zero.
        return (vectorOne - vectorTwo).sqrMagnitude <= (vectorOne * threshold).sqrMagnitude;
    }

    private void SetState(State newState)
    {
        State oldState = this._currentState;
        this._currentState = newState;

        // The handler runs after the field is updated, so it sees the new state.
        this.OnStateChange(oldState, this._currentState);
    }

    private void OnStateChange(State oldState, State newState)
    {
        switch(newState)
        {
            case State.Normal:
                break;
            case State.Lifting:
                this._bubbleFX = FXHelper.Instance.GetOrCreateEffect("FX_ObjectAppearInBubble", false);
                // Plays the bubble effect 10 units lower on z than the bubble itself.
                FXHelper.Instance.PlayInstantEffect(this._bubbleFX, new Vector3(this._bubbleCachedTransform.position.x, this._bubbleCachedTransform.position.y, this._bubbleCachedTransform.position.z - 10f), Quaternion.identity, null);
                
                this._isStable = false;

				this.Bubble.SetActive(true);
				this._bubbleCachedTransform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
                this._targetScaleSize = new Vector3(15f, 15f, 15f);
                // Made kinematic so physics stops moving it while Update drives its position.
                this._cachedRigidBody.isKinematic = true;

                Vector3 screenPosition = LevelManager.Instance.GameCamera.WorldToScreenPoint(this._cachedTransform.position);
                Vector3 worldPosition = LevelManager.Instance.UICamera.ScreenToWorldPoint(screenPosition);

                // Same conversion as in MysteryBox: local scale over world x scale, e.g. (2,2,1)
                // with world x 4 gives (0.5,0.5,0.25).
                this._goalStartScale = (this._cachedTransform.localScale) / this._cachedTransform.lossyScale.x;
                this._cachedTransform.localScale = this._goalStartScale;

                Vector3 goalUIPosition = LevelManager.Instance.GoalContainer.GetGoalUIForObjectDelivery().GetIconPosition();
                Vector3 goalCompletionText = LevelManager.Instance.GoalContainer.GetGoalUIForObjectDelivery().CompletionTextMesh.transform.position;
                // Places the object where it appeared on screen as seen by the UI camera, 100
                // units in front of the goal icon on z.
                this._cachedTransform.position = new Vector3(worldPosition.x, worldPosition.y, goalUIPosition.z - 100); // This formula is to simulate the _goalParent.position's Z when in the UI camera's perspective
                // Moving the object and all its children to the UI layer lets the UI camera render
                // the whole object.
                this.SetObjectLayer(LayerMask.NameToLayer("UI"));

                // The goal z is moved back from the icon by half the icon-to-text z gap; e.g. icon
                // z 10 and text z 4 give 10 - 3 = 7.
                this._goalPosition = new Vector3(goalUIPosition.x, goalUIPosition.y, goalUIPosition.z - (0.5f * (goalUIPosition - goalCompletionText)).z); // This formula is to simulate the _goalParent.position's Z when in the UI camera's perspective

                break;
        }
    }

    private void SetObjectLayer(int layer)
    {
        this._cachedGameObject.layer = layer;

        // The true argument includes inactive children, and the result also contains this object's
        // own transform.
        Transform[] objects = this._cachedGameObject.GetComponentsInChildren<Transform>(true);

        foreach (Transform obj in objects)
        {
            obj.gameObject.layer = layer;
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Only colliders tagged DeliveryLine matter. A reset line resets the object; any other
        // line takes it only when CanReceiveObject allows.
        if (coll.gameObject.tag == "DeliveryLine")
        {
            DeliveryLine line = coll.GetComponent<DeliveryLine>();

            if(line.IsResetLine)
            {
                this.Reset();
            }
            else if (line.CanReceiveObject())
            {
                // Deals 1 damage tagged with the line; if the Damageable raises its destruction
                // event, GoInBubble starts the lift.
                this.CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.DeliveryLine, coll.gameObject), 1f);

                line.ObjectReceived();
            }
        }
    }

    void GoInBubble(Damageable.DamageContext context)
    {
        this.CachedDamageable.OnDestruction -= GoInBubble;

        this.SetState(State.Lifting);
    }

    public override void Reset()
    {
        base.Reset();
        // After the base reset has stopped the body, the object is moved to a fixed world
        // position.
        this.CachedTransform.position = new Vector3(3.25f, -13f, 201f);
    }
}
