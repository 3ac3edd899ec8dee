/*
 * A mystery box Boov that, when foomped, marks the level's box as grabbed and hands its visual to
 * a pooled FreeMysteryBox object that flies toward the goal display. Start clears the grabbed
 * flag. Foomp recycles this box and converts its game-camera position into UI-camera space. It
 * then sets up the free object's path and scales. BoovFoomped is deferred until the free object
 * invokes its OnRecycle callback.
 */
using UnityEngine;

public class MysteryBox : Boov
{
    public GameObject BoxSpriteObject;
	public float OverHudDistance = 150f;

    protected override void Start()
    {
        base.Start();
        // Each box's Start resets the level-wide flag, so it only becomes true once a box is
        // foomped.
        LevelManager.Instance.MysteryBoxGrabbed = false;
    }

    public override void Foomp()
    {
        LevelManager.Instance.MysteryBoxGrabbed = true;
        LevelManager.Instance.RecycleObject(this);

        FXHelper.Instance.PlayInstantEffect("BabyBoovRelease", CachedTransform.position, CachedTransform.rotation, null);

        FreeObject freeObject = LevelManager.Instance.GetOrCreateLevelObject("FreeMysteryBox", false) as FreeObject;

        // Projects through the game camera to screen space and back through the UI camera, so the
        // flight starts where the box appeared on screen.
        Vector3 screenPosition = LevelManager.Instance.GameCamera.WorldToScreenPoint(this._cachedTransform.position);
        Vector3 worldPosition = LevelManager.Instance.UICamera.ScreenToWorldPoint(screenPosition);

        Vector3 goalsPosition = LevelManager.Instance.GoalContainer.GoalsParent.transform.position;
        this._goalPosition = new Vector3(goalsPosition.x, goalsPosition.y + this.OverHudDistance, goalsPosition.z - (0.5f * goalsPosition).z); // This formula is to simulate the _goalParent.position's Z when in the UI camera's perspective

        // Local scale divided by the world x scale; e.g. a local scale of (2,2,1) with a world x
        // scale of 4 gives (0.5,0.5,0.25).
        this._goalStartScale = (this._cachedTransform.localScale) / this._cachedTransform.lossyScale.x;
        this._goalFinalScale = new Vector3(40, 40, 1);

        this._cachedTransform.localScale = this._goalStartScale;
        freeObject.CachedTransform.localScale = this._goalStartScale;
        this._cachedTransform.position = new Vector3(worldPosition.x, worldPosition.y, goalsPosition.z - 100f);

        freeObject.ShouldGoToGoal = true;
        freeObject.GoalPosition = this._goalPosition;
        freeObject.GoalStartScale = this._goalStartScale;
        freeObject.GoalFinalScale = this._goalFinalScale;

        freeObject.CachedTransform.position = this._cachedTransform.position + new Vector3(0f, 0f, -2f);

        Transform temp = BoxSpriteObject.transform;
        freeObject.TransformFreeLevelObject.localPosition = temp.localPosition;
        freeObject.TransformFreeLevelObject.rotation = temp.rotation;

        // The Boov's own foomp completion is deferred to this callback, which runs when the free
        // object invokes OnRecycle.
        freeObject.OnRecycle = delegate { 
            this.BoovFoomped(); 
        };
    }

    /// <summary>
    /// Left empty so the Boov sprite update never changes this box's sprite.
    /// </summary>
    protected override void UpdateSprite()
    {
    }

	public override bool IsObstacle ()
	{
		return true;
	}
}
