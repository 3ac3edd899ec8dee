/// <summary>
/// The in-app purchase disclaimer GameFlowManager and the regional splash show until it has been
/// seen. OK does what GameFlowManager does for a known country without an age check: not a minor,
/// disclaimer seen, main menu. Back is ignored while it shows.
/// </summary>
public class IAPDisclaimer : View
{
    public override void OnBack()
    {
    }

    void OnOkClick()
    {
        AppPersistentData.General.IsAgeMinor = false;
        AppPersistentData.General.IAPDisclaimerHasBeenSeen = true;
        ViewManager.Instance.ShowView("MainMenu");
    }
}
