/*
 * Credits animator runs only while this view is open: hidden at wake, activated on show,
 * deactivated on close.
 */
using UnityEngine;

public class AboutMenu : View {

    public Credits CreditAnimator;

    private void Awake()
    {
        CreditAnimator.gameObject.SetActive(false);

        OnShown = (view) =>
            {
                CreditAnimator.gameObject.SetActive(true);
            };

        OnClosed = (view) =>
            {
                CreditAnimator.gameObject.SetActive(false);
            };
    }
}
