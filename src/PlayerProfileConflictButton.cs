/*
 * Shows a pulsing button while the current profile has data or schema conflicts and no online sync
 * is running, and hides it otherwise. The map screen's special button is turned on and off with
 * it. The collider follows the body, so clicks only arrive while the button is shown.
 */
using UnityEngine;

public class PlayerProfileConflictButton : MonoBehaviour
{
	public GameObject Body;
	public AnimationCurve PulseScaleCurve;
	private Transform _cachedBodyTransform;
	private Collider _cachedCollider;
	private GameObject _cachedGameObject;
	private Vector3 _originalBodyScale;

	private void Awake()
	{
		this._cachedBodyTransform = this.Body.transform;
		this._cachedGameObject = base.gameObject;
		this._cachedCollider = base.GetComponent<Collider>();
		this._originalBodyScale = this._cachedBodyTransform.localScale;
	}

	private void Update()
	{
		if ((HomePlayerProfile.Instance.CurrentProfileHasConflicts || HomePlayerProfile.Instance.CurrentProfileHasSchemaConflicts) && !HomePlayerProfile.Instance.IsProfileOnlineSyncing)
		{
			// The curve is sampled at game time and scales only x and y of the original body
			// scale.
			float num = this.PulseScaleCurve.Evaluate(Time.time);
			if (!this.Body.activeSelf)
			{
				this.Body.SetActive(true);
				// Called once per state change: activated on show, deactivated on hide.
				MapScreen.Instance.ActivateSpecialButton(MapScreen.SpecialButtonsIndex.ProfileConflict);
			}
			this._cachedBodyTransform.localScale = Vector3.Scale(this._originalBodyScale, new Vector3(num, num, 1f));
		}
		else if (this.Body.activeSelf)
		{
			this.Body.SetActive(false);
			MapScreen.Instance.DeactivateSpecialButton(MapScreen.SpecialButtonsIndex.ProfileConflict);
		}
		this._cachedCollider.enabled = this.Body.activeSelf;
	}

	private void OnClick()
	{
		// Schema conflicts come first and open a forced update instead of the choice popup.
		if (HomePlayerProfile.Instance.CurrentProfileHasSchemaConflicts)
		{
			NewVersion newVersion = ViewManager.Instance.ShowView("NewVersion", null) as NewVersion;
			newVersion.ForceUpdate();
		}
		else
		{
			ViewManager.Instance.ShowView("PlayerProfileConflictPopup", null);
		}
	}
}
