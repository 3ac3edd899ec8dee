/*
 * Shows a score multiplier badge such as "x2" after the score meter's delay, drawn larger for
 * higher multipliers. Only a value above the current one triggers the badge. The stored value
 * resets to 1 when the badge eases out, so a lower multiplier can show again after that.
 */
using UnityEngine;
using System.Collections;

public class ScoreMultiplier : MonoBehaviour 
{
	//******************************************************************************** Public members
    public EaseInEaseOutAnimator EaseInEaseOut;
    public PulseAnimator Pulse;
    public tk2dTextMesh Text;

    //******************************************************************************** Private members
    private int _multiplier = 1;

	//******************************************************************************** MonoBehaviour channels
	private void Awake()
	{
        EaseInEaseOut.OnEasingOut = OnEasingOut;
	}
	
	
	//******************************************************************************** Public channels
    private void OnEasingOut()
    {
        _multiplier = 1;
    }

    public void SetMultiplier(int multiplier)
    {
        // A multiplier of 1 never shows a badge, and neither does any multiplier on a Slushious
        // challenge level.
        if (multiplier == 1)
            return;

        if(LevelManager.Instance.Level.IsSlushiousChallenge)
        {
            return;
        }

        //Only if multiplier is bigger you can increase it from 2x to 3x, not vice-versa
        if (multiplier > _multiplier)
        {
            _multiplier = multiplier;
            StopCoroutine("ChangeMultiplier");
            StartCoroutine(ChangeMultiplier(multiplier));
        }
    }

    private IEnumerator ChangeMultiplier(int multiplier)
    {
        // Waits the same delay the score meter uses before it starts counting up.
        yield return new WaitForSeconds(GameHUD.Instance.ScoreMeter.ReachScoreDelay);

        Text.text = "x" + multiplier;

        EaseInEaseOut.SetOriginalLocalScale(GetLocalScale(multiplier));
        EaseInEaseOut.EaseIn();
    }

    public Vector3 GetLocalScale(int multiplier)
    {
        // A multiplier of 2 gives scale 1.2, 3 or more gives 1.4, and anything else keeps 1.
        float scale = 1;
        if (multiplier == 2)
        {
            scale = 1.2f;
        }
        else if (multiplier >= 3)
        {
            scale = 1.4f;
        }

        return new Vector3(scale, scale, scale);
    }
}
