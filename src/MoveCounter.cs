/*
 * Shows the moves left on levels limited by moves, and deactivates itself on other levels. Each
 * frame it reads the count, taken from a manual override when one is set. Only when the count
 * changes does it pulse, update the number, play a countdown sound for the last moves and switch
 * between singular and plural wording.
 */
using UnityEngine;

public class MoveCounter : MonoBehaviour 
{
    //******************************************************************************** Public members
    public tk2dTextMesh CountLabel;
    public tk2dTextMesh DescriptionLabel;
    public PulseAnimator Pulser;

    //******************************************************************************** Private members
    LimitedMoves _cachedMoveRestriction;

    /// <summary>
    /// Starts at int.MinValue so that the first Update always counts as a change and fills in the
    /// labels.
    /// </summary>
    int _oldRemainingMoves = int.MinValue;
    /// <summary>
    /// Starts as plural, so the description text is only replaced once the count first becomes
    /// exactly 1.
    /// </summary>
    bool _oldPlural = true;


    private void Start()
    {
        if (LevelManager.Instance.Level.Restriction is LimitedMoves)
        {
            _cachedMoveRestriction = LevelManager.Instance.Level.Restriction as LimitedMoves;
        }

        if (_cachedMoveRestriction == null)
        {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        int newMovesLeft;
        if (LevelManager.Instance.TimeOrMovesLeftComponent != null && LevelManager.Instance.TimeOrMovesLeftComponent.SetTimerOrMoveCounterManually)
        {
            newMovesLeft = LevelManager.Instance.TimeOrMovesLeftComponent.MovesLeftManualOverride;
        }
        else
        {
            newMovesLeft = _cachedMoveRestriction.MovesLeft;
        }

        if (_oldRemainingMoves != newMovesLeft)
        {
            if (GameHUD.Instance.PlayRestrictionSounds)
            {
                // Sounds mark 3, 2, 1 and 0 moves left, and play only when the HUD allows
                // restriction sounds.
                if (newMovesLeft == 3)
                {
                    AudioController.Play("sfx_ui_last_shot4");
                }
                else if (newMovesLeft == 2)
                {
                    AudioController.Play("sfx_ui_last_shot3");
                }
                else if (newMovesLeft == 1)
                {
                    AudioController.Play("sfx_ui_last_shot2");
                }
                else if (newMovesLeft == 0)
                {
                    AudioController.Play("sfx_ui_last_shot1");
                }
            }

            Pulser.Pulse();
            CountLabel.text = newMovesLeft.ToString();
            bool newPlural = newMovesLeft != 1;
            if (_oldPlural != newPlural)
            {
                DescriptionLabel.text = SellariaLocalization.Instance.GetValue(newPlural ? "HUD_Moves" : "HUD_Move");
                _oldPlural = newPlural;
            }
            _oldRemainingMoves = newMovesLeft;
        }
    }
}
