/*
 * Introduces the timed level by flying a TimerUI prefab from above onto mid-screen, then onto the
 * score meter, then off screen, before ending the sequence. Start shows the banner and launches
 * ShowTimerAnimation by name. EndTutorial is reached either when that coroutine finishes or when
 * Update sees a tap after the first second. The _tutorialEnded flag limits it to a single run.
 */
using System.Collections;
using UnityEngine;

public class TimeBasedLevel : FTUESequenceBase {
	GenericFTUEBanner _genericBanner;
	float _cumulatedDeltaTimeBeforeClose = 0f;
	/// <summary>
	/// Static, so the measured score meter position carries over to later instances; Vector3.zero
	/// means it has not been measured yet.
	/// </summary>
	private static Vector3 _scoreMeterPosition = Vector3.zero;
	private TimerUI _timerUI;
	private UnityEngine.Transform _timerUICachedTransform;
	bool _tutorialEnded = false;

	void Start() {
		_genericBanner = ((GameObject)(BannerManager.Instance.ShowBanner("GenericFTUEBanner"))).GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_ThisLevelIsTimed");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_EarnTheScoreBeforeTimeRunsOut");

		_timerUI = ((GameObject)Instantiate(Resources.Load("TimerUI", typeof(GameObject)))).GetComponent<TimerUI>();
		_timerUI.TimerText.gameObject.SetActive(false);
		_timerUICachedTransform = _timerUI.transform;
		// Started by name because StopCoroutine with a string stops only coroutines started that
		// way.
		StartCoroutine("ShowTimerAnimation");
	}

	IEnumerator ShowTimerAnimation() {
		yield return null;
		// Briefly shows the top HUD and waits a frame, so the score meter has a real position to
		// read.
		if (_scoreMeterPosition == Vector3.zero) {
			GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal, true);
			yield return null;
			_scoreMeterPosition = GameHUD.Instance.ScoreMeter.transform.position;
			GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.None, true);
		}
		while (Loading.Instance.LoadingAnimationRatio != 0f) {
			yield return null;
		}

		Vector3 start;
		Vector3 end = LevelManager.Instance.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.6f, 0f));
		end = new Vector3(end.x, end.y, -50f);
		// The start point ends up at the meter's height, since end.y + (meter.y - end.y) =
		// meter.y, straight above the centre target.
		float offScreenOffset = _scoreMeterPosition.y - end.y;
		start = end + new Vector3(0f, offScreenOffset, 0f);

		float elapsedTime = 0f;
		float ratio = 0f;
		while (elapsedTime < 0.3f) {
			// Uses unscaled time capped by maximumDeltaTime, so one long frame cannot skip a leg;
			// Lerp clamps the small overshoot past ratio 1.
			elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
			ratio = elapsedTime / 0.3f;
			_timerUICachedTransform.position = Vector3.Lerp(start, end, ratio);
			// The text appears in the last 20% of the first leg, after about 0.24 s.
			if (ratio >= 0.8f) {
				_timerUI.TimerText.gameObject.SetActive(true);
				_timerUI.TextAnimator.EaseIn();
			}
			yield return null;
		}

		yield return new WaitForSecondsRealtime(0.8f);

		start = end;
		end = new Vector3 (_scoreMeterPosition.x, _scoreMeterPosition.y, -50f);

		elapsedTime = 0f;
		ratio = 0f;
		while (elapsedTime < 0.3f) {
			elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
			ratio = elapsedTime / 0.3f;
			_timerUICachedTransform.position = Vector3.Lerp(start, end, ratio);
			if (ratio >= 0.7f) {
				_timerUI.IconAnimator.EaseIn();
			}
			yield return null;
		}

		yield return new WaitForSecondsRealtime(1.5f);

		start = end;
		// The last leg rises from the meter by the same offset, moving the timer off the top of
		// the screen.
		end = start + new Vector3(0f, offScreenOffset, 0f);

		elapsedTime = 0f;
		ratio = 0f;
		while (elapsedTime < 0.3f) {
			elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
			ratio = elapsedTime / 0.3f;
			_timerUICachedTransform.position = Vector3.Lerp(start, end, ratio);
			yield return null;
		}

		EndTutorial();
	}

	private void EndTutorial()
	{
		if (_tutorialEnded) return;

		StopCoroutine("ShowTimerAnimation");
		_tutorialEnded = true;
		Destroy(_timerUI.gameObject);
		BannerManager.Instance.HideAllBanners();
		LevelManager.Instance.EndFTUESequence();
	}

	void Update() {
		// A tap skips the rest once more than one unscaled second of Updates has passed.
		if (Input.GetMouseButton(0) && _cumulatedDeltaTimeBeforeClose > 1f) {
			EndTutorial();
		}
		_cumulatedDeltaTimeBeforeClose += Time.unscaledDeltaTime;
	}
}
