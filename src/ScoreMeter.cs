/*
 * Animates the displayed score toward the latest value and fills three star icons according to
 * where the score sits between the level's star thresholds. Setting Score records a target; after
 * an optional delay, Update raises the shown number each frame, refreshes the stars and pulses the
 * label. Separately, the backgrounds pulse between the normal and critical colors while the level
 * restriction reports critical. Init must run first. Levels without exactly three thresholds hide
 * the label and stars and keep the target at zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreMeter : MonoBehaviour
{
    public enum ScoreState
    {
        Hidden,
        EasingIn,
        Shown,
        EasingOut
    }

    //******************************************************************************** Public members
    public List<InGameStarUI> Stars;
    public tk2dTextMesh ScoreLabel;

    public tk2dBaseSprite Background1;
    public tk2dBaseSprite Background2;
    public tk2dBaseSprite Background3;
    public tk2dBaseSprite Background4;

    public EaseInEaseOutAnimator ScoreAnimator;
    public PulseAnimator ScorePulseAnimator;

    public float ReachScoreSpeed = 5;
    public float ReachScoreDelay = 1f;

    public Color BackgroundColorNormal = new Color32(9, 28, 46, 255);
    public Color BackgroundColorCritical = new Color(0.96862745f, 0.0f, 0.99607843f);
    public float CriticalPulseSpeed = 1.0f;

    //******************************************************************************** Private members
    private Level _level;
    /// <summary>
    /// Starts at -1, below any target, so the first Update after Init runs a refresh even for a
    /// score of zero.
    /// </summary>
    private int _currentScore = -1;
    private int _scoreToReach;
    private float _currentDelay;
    private float _elapsedTimeCriticalPulse;

    //******************************************************************************** Public channels
    public void Init(Level level)
    {
        _level = level;
        _elapsedTimeCriticalPulse = 0.0f;

        //if there are no stars, we hide the score meter
        if (_level.StarRatingRequirements.Count != 3)
        {
            ScoreLabel.gameObject.SetActive(false);
            foreach (InGameStarUI star in Stars)
            {
                star.gameObject.SetActive(false);
            }
        }
    }

    public int Score
    {
        set
        {
            // A delay starts only when the meter is idle, meaning no delay is running and the
            // shown score has caught up, and the new score is higher. A burst of increases
            // therefore waits only once.
            if (_currentDelay <= 0 &&
                _scoreToReach == _currentScore &&
                value > _currentScore)
            {
                _currentDelay = ReachScoreDelay;
            }
            else if (value < _currentScore) //need to go faster to justify next star explosion
            {
                _currentDelay = 0;
            }

            if (_level.StarRatingRequirements.Count == 3)
            {
                _scoreToReach = value;
            }
            else
            {
                _scoreToReach = 0;
            }
        }
    }

    //******************************************************************************** Monobehaviour channels
    private void Update()
    {
        UpdateBackgroundColor();
        if (_scoreToReach == _currentScore)
        {
            return;
        }

        if (_currentDelay > 0)
        {
            _currentDelay -= Time.deltaTime;
        }
        else
        {
            UpdateScoreAndStars();
        }
    }

    void UpdateBackgroundColor()
    {
        Color backgroundColor = BackgroundColorNormal;

        //change the background color when we know the player has no other possibility than to throw the current Boov
        if (LevelManager.Instance.Level.Restriction.IsCritical())
        {
            // PingPong makes the blend factor rise from 0 to 1 and fall back, so at a
            // CriticalPulseSpeed of 1 one full cycle takes two seconds.
            float sinusValue = Mathf.PingPong(_elapsedTimeCriticalPulse, 1.0f);
            backgroundColor = Color.Lerp(BackgroundColorNormal, BackgroundColorCritical, sinusValue);

            _elapsedTimeCriticalPulse += Time.deltaTime * CriticalPulseSpeed;
        }
        else
        {
            _elapsedTimeCriticalPulse = 0;
        }

        // All four backgrounds share one color, so comparing the first one skips reassigning them
        // on frames where nothing changed.
        if (Background1.color != backgroundColor)
        {
            Background1.color = backgroundColor;
            Background2.color = backgroundColor;
            Background3.color = backgroundColor;
            Background4.color = backgroundColor;
        }
    }

    void UpdateScoreAndStars()
    {
        int oldCurrentScore = _currentScore;

        // For example, going from 100 toward 200 with speed 5 and 0.02 s frames, Lerp gives 110.
        // Near the end, Ceil rounds any fraction up, so the target is reached exactly.
        if (_scoreToReach > _currentScore)
        {
            //Always add at least one point
            _currentScore = (int)(Mathf.Ceil(Mathf.Lerp(_currentScore, _scoreToReach, ReachScoreSpeed * Time.deltaTime)));
        }
        else
        {
            // A lower target makes the shown score drop straight to it.
            _currentScore = _scoreToReach;
        }

        if (_level.StarRatingRequirements.Count == 3)
        {
            //Update stars (with the good ratio)
            for (int i = 0; i < Stars.Count; i++)
            {
                float ratio = 0;

                // Each star fills over its own band. With thresholds 1000, 2500 and 4000 and a
                // score of 1750, star 1 is full, star 2 gets InverseLerp(1000, 2500, 1750) = 0.5
                // and star 3 gets 0. This expects no more stars than thresholds.
                if (_currentScore >= _level.StarRatingRequirements[i])
                {
                    ratio = 1;
                }
                else
                {
                    //we need to know the previous limit to know the ratio
                    int previousBound = i == 0 ? 0 : _level.StarRatingRequirements[i - 1];
                    int newBound = _level.StarRatingRequirements[i];

                    ratio = Mathf.InverseLerp((float)previousBound, (float)newBound, _currentScore);
                }

                Stars[i].SetRatio(ratio);
            }

            if (_currentScore != oldCurrentScore)
            {
                ScoreAnimator.EaseIn();
                ScorePulseAnimator.Pulse();
                ScoreLabel.text = string.Format(SellariaLocalization.Instance.GetValue("Points_Short"), _currentScore);
                ScoreLabel.Commit();
            }
        }
    }
}
