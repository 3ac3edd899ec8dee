/*
 * Turns a birth date picked from three snapping scroll lists into an age and records whether it is
 * valid and under 13. Awake caches the three button labels, subscribes UpdateButton to each list's
 * snap event and builds the month-name lookup. Each snap copies the snapped item's label onto the
 * matching button, then recomputes the age.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AgeCheckCOPPA : MonoBehaviour
{
    public tk2dUISnappableScrollableArea Days;
    public tk2dUISnappableScrollableArea Months;
    public tk2dUISnappableScrollableArea Years;

    public GameObject DayButton;
    public GameObject MonthButton;
    public GameObject YearButton;

    private tk2dTextMesh dayText;
    private tk2dTextMesh monthText;
    private tk2dTextMesh yearText;
    
    private bool _isMinor = false;
    private bool _ageValid = false;

    /// <summary>
    /// Stays 0 until a month label matches the lookup, then holds 1–12.
    /// </summary>
    private int _chosenMonth = 0;

    private Dictionary<string, int> _monthsToInt = new Dictionary<string, int>();

    /// <summary>
    /// Each Awake overwrites this, so the last instance to wake is the one exposed.
    /// </summary>
    private static AgeCheckCOPPA sInstance = null;
    public static AgeCheckCOPPA Instance { get { return sInstance; } }

    public bool AgeValid { get { return _ageValid; } }
    public bool IsMinor { get { return _isMinor; } }


    void Awake()
    {
        sInstance = this;
        dayText = DayButton.GetComponentInChildren<tk2dTextMesh>();
        monthText = MonthButton.GetComponentInChildren<tk2dTextMesh>();
        yearText = YearButton.GetComponentInChildren<tk2dTextMesh>();

        Days.OnSnappedUIItem += UpdateButton;
        Months.OnSnappedUIItem += UpdateButton;
        Years.OnSnappedUIItem += UpdateButton;

        GetMonthTexts();

    }

    public void UpdateButton(tk2dUILayoutItem item)
    {
        GameObject itemObject = item.gameObj;

        // Items with any other name change no label but still trigger a recompute.
        switch (itemObject.name)
        {
            case "Day":
                dayText.text = itemObject.GetComponentInChildren<tk2dTextMesh>().text;
                break;
            case "Month":
                monthText.text = itemObject.GetComponentInChildren<tk2dTextMesh>().text;
                _chosenMonth = VerifyMonth(monthText.text);
                break;
            case "Year":
                yearText.text = itemObject.GetComponentInChildren<tk2dTextMesh>().text;
                break;
        }
        CalculateAge();
    }

    /*
 * Compares the current date to the date entered and returns the age in years.
 */
    public int CalculateAge()
    {
        // Unset placeholders return -1 and clear AgeValid; IsMinor keeps its previous value.
        if (dayText.text == "DD" || monthText.text == "MM" || yearText.text == "YYYY")
        {
            _ageValid = false;
            return -1;
        }
        
        if (dayText.text == SellariaLocalization.Instance.GetValue("AgeDate") || monthText.text == SellariaLocalization.Instance.GetValue("AgeMonth") || yearText.text == SellariaLocalization.Instance.GetValue("AgeYear"))
        {
            _ageValid = false;
            return -1;
        }

        
        
        DateTime now = DateTime.Today;

        int age = now.Year - yearText.text.ToInt();
        
        // Since && binds tighter than ||, this subtracts a year when the birthday is still ahead
        // this year; e.g. today 10 March 2024, born 15 March 2011: 2024-2011=13, same month,
        // 10<15, so age 12 and IsMinor becomes true.
        if (now.Month < _chosenMonth || now.Month == _chosenMonth && now.Day < dayText.text.ToInt())
            age--;

        // A birth year later than the current year gives a negative age.
        if (age < 0)
        {
            _ageValid = false;
            return -1;
        }
        else
        {
            _ageValid = true;

            if (age < 13)
            {
                _isMinor = true;
            }
            else
                _isMinor = false;
        }
            return age;
    }
    
    private int VerifyMonth(string monthText)
    {
        int month;
        // On a miss, month is left at 0.
        _monthsToInt.TryGetValue(monthText, out month);

        return month;
    }

    private void GetMonthTexts()
    {
        // Reads keys AgeMonth01 to AgeMonth12; Add throws if two localized names are equal.
        for (int i = 1; i <= 12; i++)
        {
            if (i < 10)
                _monthsToInt.Add(SellariaLocalization.Instance.GetValue("AgeMonth0" + i), i);
            else
                _monthsToInt.Add(SellariaLocalization.Instance.GetValue("AgeMonth" + i), i);
        }
    }

}
