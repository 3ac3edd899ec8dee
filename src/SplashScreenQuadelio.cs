/// <summary>
/// The regional splash GameFlowManager shows first when the device is set to it. After
/// DisplayTime seconds, or a tap, it gives way to the disclaimer until that has been seen, else to
/// the main menu. Back is ignored while it shows.
/// </summary>
public class SplashScreenQuadelio : View
{
    public float DisplayTime = 2f;

    protected override void OnShow()
    {
        Invoke("ShowNext", DisplayTime);
    }

    public override void OnBack()
    {
    }

    // A tap before the time is up leaves the timed call nothing to do.
    void ShowNext()
    {
        if (ViewManager.Instance.CurrentView == this)
        {
            ViewManager.Instance.ShowView(AppPersistentData.General.IAPDisclaimerHasBeenSeen ? "MainMenu" : "IAPDisclaimer");
        }
    }
}
