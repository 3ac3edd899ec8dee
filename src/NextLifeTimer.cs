/*
 * Writes the time left before the next life into this object's text mesh every frame.
 */
using System;
using UnityEngine;

public class NextLifeTimer : MonoBehaviour
{
    private tk2dTextMesh _timerLabel;

    void Awake()
    {
        _timerLabel = GetComponent<tk2dTextMesh>();
    }


    private void Update()
    {
        TimeSpan remaining = LifeSystem.Instance.TimeLeftBeforeNextLife;
        // TotalMinutes folds hours into the minutes, so 1:05:30 shows as 65:30.
        _timerLabel.text = string.Format("{0:00}:{1:00}", (int)remaining.TotalMinutes, remaining.Seconds);

    }
}
