/*
 * Base for a playable character. Each boov foomp fills a special-move meter. When the meter is
 * full and the move is unlocked, a special-move button appears, and a click activates the move
 * through LevelManager. Awake applies a character override to the foomp count. Start subscribes to
 * Boov.OnBoovFoomped and registers as LevelManager's current character, and OnDestroy
 * unsubscribes. Subclasses override the activation hooks and the empty animation methods.
 */
using UnityEngine;

public abstract class Character : MonoBehaviour
{
	public const string kOh = "Oh";

	public const string kTip = "Tip";

	public const string kSmek = "Smek";

	public const string kLucy = "Lucy";

	public const string kPig = "Pig";

	public const string kKyle = "Kyle";

	public const string kOhSpecialAbility = "GravityGizmo";

	public const string kTipSpecialAbility = "MusicalMixUp";

	public const string kSmekSpecialAbility = "ShushStick";

	/// <summary>
	/// Index-aligned with kAvailableSpecialMoves: move i belongs to character i, matching the two
	/// switch lookups below.
	/// </summary>
	public static readonly string[] kAvailableCharacters = new string[3] { "Oh", "Tip", "Smek" };

	public static readonly string[] kAvailableSpecialMoves = new string[3] { "GravityGizmo", "MusicalMixUp", "ShushStick" };

	public SpecialMoveMeter SpecialMoveMeter;

	/// <summary>
	/// Foomps needed to fill the meter; each adds 1/SpecialMoveBoovCount. A count of zero makes the
	/// step infinite, which clamps to a full meter.
	/// </summary>
	public int SpecialMoveBoovCount;

	public GameObject ButtonSpecialMove;

	public GameObject ButtonIdleHead;

	public GameObject ButtonIdleBody;

	public SkinnedMeshRenderer SkinnedMeshRenderer;

	public BlobShadowComponent BlobShadow;

	public Transform HeadTransform;

	protected bool _specialMoveUnlocked = true;

	protected bool _specialMoveActivated;

	private float _specialMoveRatio;

	private bool _paused;

	private GameObject _gameObject;

	private Transform _transform;

	private Animator _animator;

	public abstract string Id { get; }

	public abstract string SpecialMovePurchasableId { get; }

	public bool IsSpecialActivated { get; private set; }

	public bool SpecialMoveActivationDisabled { get; set; }

	public float SpecialMoveRatio
	{
		get
		{
			return _specialMoveRatio;
		}
		protected set
		{
			// Once the ratio is exactly 1, values of 1 or more are ignored. Any other value is
			// clamped to 0..1, so 0.9 + 0.25 stores 1.
			if (!((double)_specialMoveRatio == 1.0) || !((double)value >= 1.0))
			{
				_specialMoveRatio = Mathf.Clamp01(value);
			}
		}
	}

	public bool SpecialMoveActivated
	{
		get
		{
			return _specialMoveActivated;
		}
	}

	public GameObject GameObject
	{
		get
		{
			if (_gameObject == null)
			{
				return _gameObject = base.gameObject;
			}
			return _gameObject;
		}
	}

	public Transform Transform
	{
		get
		{
			if (_transform == null)
			{
				// Reuses the cached game object if GameObject was read first; either way the
				// transform is cached.
				if (_gameObject == null)
				{
					_transform = base.gameObject.transform;
				}
				else
				{
					_transform = _gameObject.transform;
				}
			}
			return _transform;
		}
	}

	public Animator Animator
	{
		get
		{
			return _animator;
		}
		set
		{
			_animator = value;
		}
	}

	public static string GetSpecialAbilityIdForCharacter(string characterId)
	{
		switch (characterId)
		{
		case "Oh":
			return "GravityGizmo";
		case "Tip":
			return "MusicalMixUp";
		case "Smek":
			return "ShushStick";
		default:
			// Unknown ids, including characters like Lucy that have no ability, map to an empty
			// string.
			return string.Empty;
		}
	}

	public static string GetCharacterIdForSpecialAbility(string boovMoveId)
	{
		switch (boovMoveId)
		{
		case "GravityGizmo":
			return "Oh";
		case "MusicalMixUp":
			return "Tip";
		case "ShushStick":
			return "Smek";
		default:
			return string.Empty;
		}
	}

	protected virtual void Awake()
	{
		SpecialMoveActivationDisabled = false;
		ABTestingData.CharacterOverride characterOverride = Database.Instance.ABTestingData.GetCharacterOverride(Id);
		// A negative override count means no override, keeping the serialized value.
		if (characterOverride != null && characterOverride.SpecialMoveBoovCount >= 0)
		{
			SpecialMoveBoovCount = characterOverride.SpecialMoveBoovCount;
		}
	}

	protected virtual void Start()
	{
		Boov.OnBoovFoomped += OnBoovFoomped;
		LevelManager.Instance.CurrentCharacter = this;
		// The parent must carry a CharacterAnchor, which is repositioned once this character
		// registers.
		base.gameObject.transform.parent.GetComponent<CharacterAnchor>().UpdatePosition();
	}

	public virtual void Reset()
	{
		ButtonSpecialMove.SetActive(value: false);
	}

	public virtual void OnClick()
	{
		if (CanActivateSpecialMove())
		{
			ActivateSpecialMove();
		}
	}

	public void Paused()
	{
		_paused = true;
		ButtonSpecialMove.SetActive(value: false);
	}

	public void Resume()
	{
		_paused = false;
		// The button returns only if the meter is exactly full, the move is unlocked and
		// activation is not disabled, as in UpdateSpecialMoveUI.
		ButtonSpecialMove.SetActive(!SpecialMoveActivationDisabled && (double)_specialMoveRatio == 1.0 && _specialMoveUnlocked);
	}

	protected virtual void SpecialAbilityUsed()
	{
		HomePlayerProfile.Achievements.IncrementUseACharacterAbilityCounter();
		// Lifts the matching block that ActivateSpecialMove set.
		LevelManager.Instance.PreventMatching = false;
	}

	private void OnBoovFoomped(Boov boov)
	{
		// Foomps during the Ending or Ended states do not charge the meter.
		if (LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ending && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended && _specialMoveUnlocked)
		{
			SpecialMoveRatio += 1f / (float)SpecialMoveBoovCount;
		}
	}

	public void RefillSpecialMove()
	{
		if (_specialMoveUnlocked)
		{
			SpecialMoveRatio = 1f;
			AudioController.Play("sfx_ui_powerup_character_refill");
		}
	}

	protected virtual void Update()
	{
		// While paused the UI is not refreshed, so the button hidden by Paused stays hidden until
		// Resume.
		if (!_paused)
		{
			UpdateSpecialMoveUI();
		}
	}

	protected void UpdateSpecialMoveUI()
	{
		if (!(SpecialMoveMeter == null))
		{
			ButtonSpecialMove.SetActive(!SpecialMoveActivationDisabled && (double)_specialMoveRatio == 1.0 && _specialMoveUnlocked);
			SpecialMoveMeter.SetRatio(_specialMoveRatio);
			SpecialMoveMeter.SetUnlocked(_specialMoveUnlocked);
			if (ButtonIdleHead != null && ButtonIdleBody != null)
			{
				// The idle head and body buttons show only while the meter is not full.
				ButtonIdleHead.gameObject.SetActive((double)_specialMoveRatio != 1.0);
				ButtonIdleBody.gameObject.SetActive((double)_specialMoveRatio != 1.0);
			}
			if (_specialMoveUnlocked && Input.GetMouseButtonDown(0))
			{
				// A click through the character camera that hits any collider opens the meter
				// display, not only a hit on this character.
				Ray ray = LevelManager.Instance.CharacterCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hitInfo;
				if (Physics.Raycast(ray, out hitInfo) && hitInfo.collider != null)
				{
					SpecialMoveMeter.Show();
				}
			}
		}
	}

	protected virtual bool CanActivateSpecialMove()
	{
		if (LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Ending || LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Ended)
		{
			return false;
		}
		// Activation is also refused while LevelManager still has to spawn boovs.
		if (LevelManager.Instance.MustSpawnMoreBoovs())
		{
			return false;
		}
		return true;
	}

	protected virtual void ActivateSpecialMove()
	{
		IsSpecialActivated = true;
		// Matching stays blocked from here until SpecialAbilityUsed clears it.
		LevelManager.Instance.PreventMatching = true;
		LevelManager.Instance.ClearSelectedObjects();
		SellariaAudioManager.PlayEvent("AudioObjectEvent_PowerUp_Select_On", null);
		AudioController.Play("sfx_ui_powerup_character_select");
	}

	protected virtual void ReactivateSpecialMove()
	{
		IsSpecialActivated = false;
	}

	public virtual bool MustHideSpecialMove()
	{
		return SpecialMoveActivationDisabled;
	}

	protected virtual void DeactivateSpecialMove()
	{
		// Emptying works even from full, since the setter blocks only values of 1 or more.
		SpecialMoveRatio = 0f;
		IsSpecialActivated = false;
		SellariaAudioManager.PlayEvent("AudioObjectEvent_PowerUp_Select_Off", null);
	}

	public virtual void OnDestroy()
	{
		Boov.OnBoovFoomped -= OnBoovFoomped;
	}

	protected virtual void PlayExit()
	{
	}

	protected virtual void PlayFail()
	{
	}

	protected virtual void UpdateNervous()
	{
	}

	public virtual void PlayMoveAway()
	{
	}

	public virtual void PlayMoveBack()
	{
	}

	public virtual bool IsMovedOut()
	{
		return false;
	}

	protected virtual void PokeHead()
	{
	}

	protected virtual void PokeBelly()
	{
		// Only the belly poke counts toward an achievement; most other animation hooks do nothing
		// here.
		HomePlayerProfile.Achievements.IncrementTapOnCharacterBelly();
	}

	public virtual void PlayCheering()
	{
	}

	public virtual void PlayExcited()
	{
	}

	public virtual void PlayHappy()
	{
	}

	public virtual void PlayLookUp()
	{
	}

	public virtual void PlayFacebookIdle()
	{
	}

	public virtual bool IsStandingStill()
	{
		return true;
	}

	protected virtual void PlayRestart()
	{
	}
}
