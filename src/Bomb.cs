/*
 * A bomb piece counts down over turns, shakes harder as its counter nears zero, and pushes the
 * other movable pieces away when detonated before it is recycled. Decrement lowers the counter,
 * and UpdateDetonationCounter then refreshes the text and the particles and raises the explosion
 * event. Update reads the same counter every frame to jitter the ToShake child. Foomping hides the
 * counter, which stops further shaking.
 */
using UnityEngine;

public class Bomb : Boov {
	public int DetonationCounter = 0;
	public bool RandomColor = false;
	public GameObject Counter;
	public GameObject ToShake;
	public ParticleSystem ShakeVFX;
	public tk2dSprite CounterSprite;
	private tk2dTextMesh _counterTextMesh;
	private Transform _toShakeTransform;

	public static event BombCleared OnBombCleared = (BombCleared)delegate {};
	public delegate void BombCleared (Bomb bomb);
	public static event BombExplosion OnBombExplosion;
	public delegate void BombExplosion ();

	protected override void Awake () {
		base.Awake ();
		if (RandomColor && LevelManager.Instance != null) {
			// The integer overload of Random.Range excludes the upper bound, so the index runs
			// from 0 to DifferentBoovTypeCount minus one.
			var randomColor = Random.Range(0, LevelManager.Instance.Level.DifferentBoovTypeCount);
			Color = LevelManager.Instance.Level.GetColors()[randomColor];
		}
		_cachedTransform.position = new Vector3(_cachedTransform.position.x,_cachedTransform.position.y,200);
		_counterTextMesh = _cachedGameObject.GetComponentInChildren<tk2dTextMesh>();
		_counterTextMesh.text = DetonationCounter.ToString();
		_counterTextMesh.Commit();
		_toShakeTransform = ToShake.transform;
	}

	protected override void Update () {
		base.Update ();
		if (IsBomb() && Application.isPlaying && Time.timeScale > 0) {
			var intensity = GetShakeIntensity();
			if(intensity > 0)
			{
				// The intensity is the radius of the jitter, so a counter of 1 moves the child up
				// to 4 units from its centre.
				_toShakeTransform.localPosition = Random.insideUnitCircle*intensity;
			}
		}
	}
	private float GetShakeIntensity()
	{
		// A hidden counter means no shake. Counters above 3 also fall through to 0.
		if(!Counter.activeSelf) return 0;
		if( DetonationCounter == 3) return 0.5f;
		if( DetonationCounter == 2) return 1.5f;
		if( DetonationCounter == 1) return 4f;
		if( DetonationCounter == 0) return 10f;
		return 0;
	}
	public void UpdateDetonationCounter() {
		_counterTextMesh.text = DetonationCounter.ToString();
		// The particles run only while three or fewer turns remain.
		if(DetonationCounter <= 3)
		{
			ShakeVFX.gameObject.SetActive(true);
			ShakeVFX.Play();
		}
		else{
			ShakeVFX.Stop();
			ShakeVFX.gameObject.SetActive(false);
		}
		// The counter is clamped at 0, so every further decrement at zero raises this event again.
		if (DetonationCounter == 0 && OnBombExplosion != null) {
			OnBombExplosion();
		}
	}
	
	#region Level interaction
	
	public override bool IsObstacle() {
		return false;
	}
	
	public override bool IsBomb () {
		return true;
	}
	
	public override void Foomp() {
		// Only state 0 can be foomped, so repeated calls are ignored.
		if (_currentState != 0) {
			return;
		}
		base.Foomp ();
		HideCounter ();	
	}
	
	public void BombFoomped () {
		BoovFoomped();
	}
	
	protected override void BoovFoomped () {
		if (OnBombCleared != null) {
			OnBombCleared(this);
		}
	}
	
	public void Decrement()
	{
		if (!IsBomb()) { return; }
		
		DetonationCounter--;
		
		// For example, 0 becomes -1 and is set back to 0.
		if (DetonationCounter < 0)
		{
			DetonationCounter = 0;
		}
		
		UpdateDetonationCounter();
	}

	public void Detonate()
	{
		AudioController.Play("sfx_bomb_explode");

		FXHelper.Effect explosion = FXHelper.Instance.GetOrCreateEffect("Bomb", false);
		FXHelper.Instance.PlayInstantEffect(explosion, _cachedTransform.position+new Vector3(0f,0f,-10), Quaternion.identity, null);


		for (int i=0; i<LevelManager.Instance.Objects.Count; i++) {
			var boov = LevelManager.Instance.Objects[i] as Boov;
			
			if (boov != null && boov != this) {
				var distance = (Vector2)(boov.CachedTransform.position - _cachedTransform.position);
				// Scaling the offset by 9 over its length always adds a velocity of length 9. For
				// example, an offset of (3,4) has length 5, which gives a force of 1.8 and an
				// added velocity of (5.4,7.2).
				var forceAmount = (1.0f/distance.magnitude) * 9;


				if (!boov.IsObstacle() && !boov.CachedRigidBody.isKinematic) {
					boov.CachedRigidBody.velocity += forceAmount*distance;
				}
			}
		}
		
		LevelManager.Instance.RecycleObject(this);
	}

	#endregion
	
	#region Boov implementation
	
	/// <summary>
	/// A reused bomb shows its counter again, stops its particles and recentres the shaking child.
	/// </summary>
	public override void Reset() {
		base.Reset ();
		ShowCounter ();
		
		ShakeVFX.Stop();
		ShakeVFX.gameObject.SetActive(false);
		_toShakeTransform.localPosition = Vector3.zero;
	}
	
	protected void HideCounter() {
		Counter.SetActive(false);
	}
	
	protected void ShowCounter() {
		Counter.SetActive(true);
	}
	
	public override void OnLevelNewTurn() {
		if (!CachedGameObject.activeSelf) { return; }
		
		if (!IsBomb()) {
			base.OnLevelNewTurn();
			return;
		}
		
		// With a power pending, the bomb swaps itself for a plain Boov that carries its colour,
		// scale and power. It then clears its own power and state before it is recycled.
		if (NextPower != Powers.None) {
			var boov = LevelManager.Instance.GetOrCreateLevelObject("Boov", false) as Boov;
			boov.CachedTransform.position = CachedTransform.position;
			boov.SetOriginalColor (_originalColor);
			boov.SpawnScale = SpawnScale;
			boov.NextPower = NextPower;
			boov.OnLevelNewTurn();
			boov.CachedRigidBody.isKinematic = LevelManager.Instance.InTutorial;
			
			NextPower = Powers.None;
			SetState(0);
			
			LevelManager.Instance.RecycleObject (this);
		}
	}
	
	#endregion
	
	protected override void UpdateSprite () {
		base.UpdateSprite();		
	
		// The lit counter sprite is used while the bomb is highlighted or in state 1.
		if (_highlight || _currentState == 1) {
            CounterSprite.SetSprite("Boov_Counting_down_On");
		} else {
            CounterSprite.SetSprite("Boov_Counting_down");
		}
	}
}
