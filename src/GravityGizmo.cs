/*
 * GravityGizmo is a ball that jumps in an arc from where it stands to Destination while spinning
 * and growing near the top of its arc. On arrival it recycles itself and damages every Boov of
 * ColorToFoomp. It raises the static OnGravityGizmoEnd once the last damaged Boov is recycled.
 */
using UnityEngine;

public class GravityGizmo : LevelObject
{
	public Transform BallModelTransform;
	public SkinnedMeshRenderer BallRenderer;
	public ParticleSystem FXGlow;

	public float Speed;

    public static event System.Action OnGravityGizmoEnd;
	
	private Material _copyMaterial;
	private Vector3 _start;
	private Vector3 _destination;
	private float _destinationPhase;
	private float _phaseSpeed;
	
	public Vector3 Destination
	{
		get
		{
			return _destination;
		}
		set
		{
			// Destination must be set after the ball is positioned, because it records the start
			// point here; z stays at the start depth.
			_start = CachedTransform.position;
			_destination = value;
            _destination.z = _start.z;
			_destinationPhase = 0;
			// Phase speed is Speed over distance, capped at 1; Speed 10 over 20 units gives 0.5
			// per second, a two-second flight.
			_phaseSpeed = Mathf.Min(1, Speed / (_destination - _start).magnitude);
		}
	}
	public Boov.Colors ColorToFoomp
	{
		get;
		set;
	}
	public Color TileColor
	{
		set
		{
			// Reading Renderer.material gives this renderer its own material instance, so the tint
			// does not affect other balls.
			_copyMaterial = BallRenderer.material;
			_copyMaterial.SetColor("_Color", value);
			BallRenderer.material = _copyMaterial;
			FXGlow.startColor = value;
		}
	}
	
	public override void Reset()
	{
		base.Reset();
		
		_destination = Vector3.zero;
		_destinationPhase = 0f;
		CachedTransform.localScale = Vector3.one;
	}

	
	void Update()
	{
		_destinationPhase += Mathf.Clamp01(_phaseSpeed * Time.deltaTime);

		// Add some jump height
		Vector3 jumpOffset = new Vector3(0f, 2.5f, 0f) * Mathf.Sin(_destinationPhase * Mathf.PI);
		// The sine peaks at mid-flight, lifting the ball 2.5 units above the straight line.
		CachedTransform.position = _start * (1 - _destinationPhase) + _destination * _destinationPhase + jumpOffset;			
		
		CachedTransform.Rotate(new Vector3(0f, 0f, 700f) * Time.deltaTime);

		// Scale grows from 200 to about 200.83 at the top of the jump.
		float baseScale = 200f + jumpOffset.y / 3f;
		CachedTransform.localScale = new Vector3(baseScale, baseScale, baseScale);
		
		if (_destinationPhase >= 1f)
		{
			LevelManager.Instance.RecycleObject(this);
			
			Damageable.DamageContext context = Damageable.DamageContext.Initial(Damageable.DamageTypes.BoovMove, this);
			
			var colorObjectsToFoomp = LevelManager.Instance.GetBoovListForColor(ColorToFoomp);
			for (int i = 0 ; i < colorObjectsToFoomp.Count ; ++ i)
			{
				colorObjectsToFoomp[i].CachedDamageable.Damage(context, 1f);
				// Only the last Boov in the list is watched; if the list is empty,
				// OnGravityGizmoEnd is never raised.
				if (i == colorObjectsToFoomp.Count - 1)
				{
					colorObjectsToFoomp[i].OnBoovRecycled += LastAffectedBoovRecycled;
				}
			}
		}
	}

	void LastAffectedBoovRecycled(Boov boov)
	{
		boov.OnBoovRecycled -= LastAffectedBoovRecycled;
        if (OnGravityGizmoEnd != null)
        {
            OnGravityGizmoEnd();
        }
	}
}
