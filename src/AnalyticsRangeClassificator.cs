/*
 * Sorts numbers into labelled intervals for analytics, such as "[7, 12[". Limits are either given
 * explicitly and sorted, or built from a start, step and end. GetClassification binary searches
 * the limits and formats the interval around the found position, open-ended below the first limit
 * and above the last.
 */
using UnityEngine;
using System;

public class AnalyticsRangeClassificator {
	int[] _rangeLimits;

	protected AnalyticsRangeClassificator (int[] rangeLimits) {
		_rangeLimits = rangeLimits;
	}

	public static AnalyticsRangeClassificator FromSpecificLimits (int limit0, int limit1, params int[] otherRangeLimits) {
		int[] rangeLimits = new int[otherRangeLimits.Length + 2];
		rangeLimits[0] = limit0;
		rangeLimits[1] = limit1;
		otherRangeLimits.CopyTo(rangeLimits, 2);
		
		Array.Sort (rangeLimits);
		
		return new AnalyticsRangeClassificator (rangeLimits);
	}
	
	/// <summary>
	/// Example: min 2, step 5, max 14 gives a length of ceil(12/5)+1 = 4. The loop fills 2, 7 and
	/// 12, then stops at 17 with i at 3, so the last slot becomes 14.
	/// </summary>
	public static AnalyticsRangeClassificator FromStep (int minLimit, int step, int maxLimit) {
		int[] rangeLimits = new int[Mathf.CeilToInt((float)(maxLimit - minLimit) / (float)step) + 1];

		int insertValue = minLimit;
		int i = 0;
		for (; i < rangeLimits.Length && insertValue <= maxLimit; insertValue += step, ++i) {
			rangeLimits[i] = insertValue;
		}

		// make sure it will not break at limits (e.g. min = 2 , step = 5, value = 12 => it would break at the second to last limit ~ 7. We want it to smoothly continue with giving the max limit)
		if (i == (rangeLimits.Length - 1)){
			rangeLimits[i] = maxLimit;
		}

		return new AnalyticsRangeClassificator (rangeLimits);
	}
	
	public string GetClassification (float value) {
		int insertIndex = GetValueInsertIndex (value);
		if (insertIndex == 0) {
			return string.Format ("]-inf, {0}[", _rangeLimits [0]);
		} else if (insertIndex >= _rangeLimits.Length) {
			return string.Format ("[{0}, +inf[", _rangeLimits [_rangeLimits.Length - 1]);
		} else {
			return string.Format ("[{0}, {1}[", _rangeLimits [insertIndex - 1], _rangeLimits [insertIndex]);
		}
	}

	public string GetClassification (int value) {
		return GetClassification ((float)value);
	}

	/// <summary>
	/// Returns the index of the first limit greater than the value, so a value equal to a limit
	/// lands in the interval that starts there: 7 in [2, 7, 12] returns 2, labelled [7, 12[.
	/// </summary>
	int GetValueInsertIndex (float value) {
		int minIndex = 0;
		int maxIndex = _rangeLimits.Length - 1;
		while (minIndex <= maxIndex) {
			int midIndex = (minIndex + maxIndex) / 2;
			if (_rangeLimits[midIndex] == value) {
				return midIndex + 1;
			} else if (_rangeLimits[midIndex] > value) {
				maxIndex = midIndex - 1;
			} else {
				minIndex = midIndex + 1;
			}
		}
		return minIndex;
	}
}
