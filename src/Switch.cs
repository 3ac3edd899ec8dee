/*
 * A colour-switching variant of Bomb takes its next colour on each move played, and can also act
 * as a bomb when its Bomb flag is set. OnEnable subscribes SwitchColor to the manager's move event
 * and borrows a pooled particle effect. OnDisable unsubscribes, then stops and returns that
 * effect. SetOriginalColor picks a next colour that is different and not Rainbow; SwitchColor
 * applies it and previews the one after through the effect. Update replays the effect at intervals
 * and shows or hides the counter when Bomb changes.
 */
using UnityEngine;

public class Switch : Bomb
{
    public bool Bomb;

    public float SecondsBetweenEffect;

    private Boov.Colors _nextColor;

    private FXHelper.Effect _switchEffect;
    private Transform _switchEffectTransform;
    private ParticleSystem[] _childrenEffects;

    private float _timeSinceLastEffect;
    private bool _lastBomb;

    public override void Reset()
    {
        base.Reset();
        // Clearing both the flag and its last-seen copy keeps Update from toggling the counter
        // again after the reset.
        this.Bomb = false;
        this._lastBomb = false;
        this.HideCounter();
    }

    private void OnEnable()
    {
        // Skipped outside play mode or without a manager, so nothing is subscribed or borrowed
        // then.
        if(!Application.isPlaying || LevelManager.Instance == null)
        {
            return;
        }

        LevelManager.Instance.OnMovePlayed += this.SwitchColor;

        // The effect is requested only when none is held; OnDisable releases it, so each enable
        // cycle borrows one.
        if (this._switchEffect == null)
        {
            this._switchEffect = FXHelper.Instance.GetOrCreateEffect("ColorSwitchTile", false);
            this._switchEffectTransform = this._switchEffect.Fx.transform;
            this._childrenEffects = this._switchEffect.Fx.GetComponentsInChildren<ParticleSystem>();
        }

        // The timer starts partway so switches are staggered; with SecondsBetweenEffect 12 and a
        // start of 7, the first replay comes after 5 seconds.
        this._timeSinceLastEffect = Random.Range(5f, 10f);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (!Application.isPlaying || LevelManager.Instance == null)
        {
            return;
        }

        LevelManager.Instance.OnMovePlayed -= this.SwitchColor;

        this.StopSwitchEffect();
        this.RecycleSwitchEffect();
    }

    protected override void Update()
    {
        base.Update();

        // Reacts only when Bomb differs from its last-seen value, so the counter is shown or
        // hidden once per change.
        if(this.Bomb != this._lastBomb)
        {
            this._lastBomb = this.Bomb;
            if(this.Bomb)
            {
                this.ShowCounter();
            }
            else
            {
                this.HideCounter();
            }
        }

        // The pooled effect follows this switch's position every frame.
        this.UpdateSwitchEffect();

        this._timeSinceLastEffect += Time.deltaTime;
        if(this._timeSinceLastEffect >= SecondsBetweenEffect)
        {
            this.StartSwitchEffect();
        }
    }

    public override void SetOriginalColor(Boov.Colors color)
    {
        base.SetOriginalColor(color);

        Boov.Colors nextColor = color;
        // Draws from the manager until the result differs from the colour just set and is not
        // Rainbow.
        while(nextColor == color || nextColor == Boov.Colors.Rainbow)
        {
            nextColor = LevelManager.Instance.GetNextColor();
        }
        this._nextColor = nextColor;
    }

    public void SwitchColor()
    {
        // Only a switch at rest on the board changes colour on a move.
        if(this._currentState != StateNormal)
        {
            return;
        }

        this.SetOriginalColor(this._nextColor);
        this.StartSwitchEffect();
        // After a switch, the next idle replay gets a random head start of 0 to 5 seconds.
        this._timeSinceLastEffect = Random.Range(0f, 5f);
    }

    public override bool IsBomb()
    {
        return this.Bomb;
    }

    private void StartSwitchEffect()
    {
        this.StopSwitchEffect();
        this._timeSinceLastEffect = 0f;
        
        // The effect previews the upcoming colour, not the current one.
        Color color = Boov.GetColorFromBoovColors(this._nextColor);

        this._switchEffect.Fx.startColor = color;
        foreach (ParticleSystem effect in this._childrenEffects)
        {
            effect.startColor = color;
        }

        this._switchEffect.Fx.Play();
        // The effect's scale copies the switch's local scale.
        this._switchEffect.CachedTransform.localScale = this.CachedTransform.localScale;
    }

    private void UpdateSwitchEffect()
    {
        if(this._switchEffectTransform != null)
        {
            this._switchEffectTransform.position = new Vector3(this.CachedTransform.position.x, this.CachedTransform.position.y, this.CachedTransform.position.z);
        }
    }

    private void StopSwitchEffect()
    {
        if (this._switchEffect != null)
        {
            this._switchEffect.Fx.Stop(true);
            // Passing true to Stop and Clear also affects child particle systems and removes
            // particles already emitted.
            this._switchEffect.Fx.Clear(true);
        }
    }

    private void RecycleSwitchEffect()
    {
        if(this._switchEffect != null)
        {
            FXHelper.Instance.RecycleEffect(this._switchEffect);
            // Nulling the references lets the next OnEnable borrow a fresh effect.
            this._switchEffect = null;
            this._switchEffectTransform = null;
            this._childrenEffects = null;
        }
    }

    public override void OnLevelNewTurn ()
	{
		// A non-bomb switch runs the base turn logic. A bomb switch with a pending power is
		// replaced by a fresh Switch at the same spot, carrying its colour, spawn scale and power,
		// and is then recycled. A bomb switch with no pending power does nothing this turn.
		if(!this.IsBomb())
		{
			base.OnLevelNewTurn();
		}
		else if(this.NextPower != Boov.Powers.None)
		{
			Switch switchObject = LevelManager.Instance.GetOrCreateLevelObject("Switch", false) as Switch;
			switchObject.CachedTransform.position = this.CachedTransform.position;
			switchObject.SetOriginalColor(this._originalColor);
			switchObject.SpawnScale = this.SpawnScale;
			switchObject.NextPower = this.NextPower;
			// The turn is run on the replacement immediately, before this switch is recycled.
			switchObject.OnLevelNewTurn();
			
			LevelManager.Instance.RecycleObject(this);
		}

	}
}
