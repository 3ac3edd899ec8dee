/*
 * An asset holding score values: match scores by position within a match, defined as steps, and
 * created and triggered scores for each power index. The match steps are expanded once into a list
 * indexed by position, and the list is rebuilt after the asset is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoringTable : ScriptableObject
{
    [Serializable]
    public class MatchScoreStep
    {
        public int MaxPositionInMatch;
        public int Score;
    }

    [Serializable]
    public class PowerScore
    {
        public int CreatedScore;
        public int TriggeredScore;
    }

    public int MaxScore = 5000;
    public List<MatchScoreStep> MatchScoreSteps = new List<MatchScoreStep>();
    public List<PowerScore> PowerScores = new List<PowerScore>();
    private List<int> _cachedByPositionScores;

    private void OnEnable()
    {
        _cachedByPositionScores = null;
    }

    public int GetMatchScoreByIndexInMatch(int index)
    {
        PrecalculateScoresByPositionIfNeeded();

        // With no steps, or with every maximum at zero, every position scores 0.
        if (_cachedByPositionScores.Count == 0)
            return 0;

        //if this index is higher than the index defined by the elements of the scoring table, we just take the last score defined in the scoring table
        if (index >= _cachedByPositionScores.Count)
            return _cachedByPositionScores[_cachedByPositionScores.Count - 1];

        return _cachedByPositionScores[index];
    }

    public PowerScore GetPowerScoresByPowerIndex(int powerIndex)
    {
        // An index outside the list returns null, so callers must handle a missing entry.
        if (powerIndex >= 0 && powerIndex < PowerScores.Count)
        {
            return PowerScores[powerIndex];
        }

        return null;
    }

    private void PrecalculateScoresByPositionIfNeeded()
    {
        if (_cachedByPositionScores == null)
        {
            _cachedByPositionScores = new List<int>();

            // Sorts the serialized list in place by upper bound, and each step then fills
            // positions up to its bound. For example, steps (2, 10) and (4, 20) expand to [10, 10,
            // 20, 20], and position 7 falls back to 20. A step whose bound is not above the
            // previous one adds nothing.
            MatchScoreSteps.Sort((step1, step2) => step1.MaxPositionInMatch - step2.MaxPositionInMatch);

            int i = 0;
            for (int j = 0; j < MatchScoreSteps.Count; j++)
            {
                MatchScoreStep matchScoreStep = MatchScoreSteps[j];

                while (i < matchScoreStep.MaxPositionInMatch)
                {
                    _cachedByPositionScores.Add(matchScoreStep.Score);
                    i++;
                }
            }
        }
    }
}
