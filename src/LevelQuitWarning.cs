using UnityEngine;

/// <summary>
/// LevelQuitWarning
/// 
/// Handles user input that would end the current level
/// Warns user that level will be lost
/// </summary>
public class LevelQuitWarning : View
{
    public tk2dTextMesh Verify1;
    public tk2dTextMesh Verify2;
    public tk2dTextMesh Warn1;
    public tk2dTextMesh Warn2;
    public tk2dTextMesh Warn3;

    public bool IsRestartWarning { get; set; }

	void Awake()
	{
		Verify1.text = SellariaLocalization.Instance.GetValue("LevelQuit_Verify1");
        Verify2.text = SellariaLocalization.Instance.GetValue("LevelQuit_Verify2");
        Warn1.text = SellariaLocalization.Instance.GetValue("LevelQuit_Warn1");
        Warn2.text = SellariaLocalization.Instance.GetValue("LevelQuit_Warn2");
        Warn3.text = SellariaLocalization.Instance.GetValue("LevelQuit_Warn3");
        Verify1.Commit();
        Verify2.Commit();
        Warn1.Commit();
        Warn2.Commit();
        Warn3.Commit();

        // Closing the dialog any way, including Yes, restart or X, resumes the paused level.
        OnClosed += ResumeGame;
    }

    void ResumeGame(View view)
    {
        LevelManager.Instance.Resume();
    }

    /// <summary>
    /// When 'Yes' clicked during gameplay
    /// It will remove live and auto-submit result and return to start page
    /// Confirm level quit
    /// </summary>
    void OnQuitClicked()
    {
        // Subscribed before Close so the map exit runs in the same close event, after ResumeGame.
        OnClosed += GoBackToMap;
        LevelManager.Instance.ForceLevelEnd();
        Close();
    }

    /// <summary>
    /// One confirm button serves both dialogs; IsRestartWarning picks restart or quit.
    /// </summary>
    void OnLifeRemoveConfirmed()
    {
        if (IsRestartWarning)
        {
            OnRestartConfirmed();
        }
        else
        {
            OnQuitClicked();
        }
    }

    /// <summary>
    /// When 'Restart' clicked during gameplay
    /// It will remove live and restart level
    /// Confirm level restart
    /// </summary>
    void OnRestartConfirmed()
    {
        // A restart needs at least 2 lives; with fewer, the buy-lives menu opens and the restart
        // is retried when that menu closes.
        if (HomePlayerProfile.Player.HasEnoughLives(2))
        {
            ActivateRestart();
        }
        else
        {
            Debug.Log("doesn't have enough life...");
            View buyLifeMenu = ViewManager.Instance.ShowView("BuyLivesMenu");
            buyLifeMenu.OnClosed += OnBuyLivesMenuClose;
        }
    }
    private void OnBuyLivesMenuClose(View view)
    {
        // Unsubscribes first so a later close of the same menu cannot trigger a second restart.
        view.OnClosed -= OnBuyLivesMenuClose;

        if (HomePlayerProfile.Player.HasEnoughLives(2))
            ActivateRestart();
    }
    private void ActivateRestart()
    {
        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal, false);

        // The restart runs from the close event, so the dialog is already closing when the level
        // restarts.
        OnClosed += RestartLevel;
        Close();
    }
    void RestartLevel(View view)
    {
        LevelManager.Instance.RestartLevel();
        // Removed after use so a later Close on this view does not restart again.
        view.OnClosed -= RestartLevel;
    }

    void GoBackToMap(View view)
    {
        GameFlowManager.Instance.ExitCurrentLevel(false);
        // Detached so a reused dialog does not exit to the map on its next close.
        OnClosed -= GoBackToMap;
    }

    /// <summary>
    /// LevelQuitWarning X
    /// cancel level restart
    /// </summary>
    void CloseX()
    {
        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal, false);
        Close();
    }

    /// <summary>
    /// Adds nothing beyond the base close.
    /// </summary>
    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// The back key acts like the X: it cancels without costing lives.
    /// </summary>
    public override void OnBack()
    {
        CloseX();
    }
}
