/*
 * Character selection screen built on a carousel whose selected index is used as an index into the
 * Characters name list. On show it resets the highscore banner, picks the highscore icon, slides
 * the screen in, selects the game's current character or the first one, and may play an unlock
 * animation for a forced character. The next button is shown only for unlocked characters.
 * Pressing play checks the unlock state and available lives, then opens a level, a
 * content-download view or the lives store. Close slides the screen out and calls the base close
 * when the slide ends.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SelectCharacter : View
{
    const string _kFacebookIconName = "Facebook2";
    const string _kTrophyIconName = "Trophy";

    public tk2dTextMesh LabelTitle;
    public Transform CharacterAnchor;
    public Transform NextButtonDot;
    public GameObject NextButton;
    public Carousel Carousel;
    public GameObject CharactersScreen;
    public GameObject HighscoreBanner;
    
    public GameObject HighscoreButton;
    public tk2dSprite HighscoresIcon;
    public GameObject HighscoresButtonDots;
    
    private bool _highscoresVisible = false;
    private Vector3 _highscoresInitialPosition;

    public string Title
    {
        get
        {
            return (LabelTitle.text);
        }
        set
        {
            LabelTitle.text = value;
        }
    }

    /// <summary>
    /// Indexed with Carousel.SelectedIndex, so every selectable carousel index must be in range for
    /// this list.
    /// </summary>
    public List<string> Characters = new List<string>();

    public int CurrentCharacterIndex
    {
        get
        {
            return Carousel.SelectedIndex;
        }
        set
        {
            // Assigns only on a real change, leaving the carousel untouched when the index is
            // already the same.
            if(Carousel.SelectedIndex != value)
            {
                Carousel.SelectedIndex = value;
            }
        }
    }

    private Vector3 _cachedZAxis = new Vector3(0, 0, 1);

    public override void Init(ViewManager viewManager)
    {
        base.Init(viewManager);
        Carousel.OnSelectedIndexChanged += OnCharacterSelectedIndexChange;
        // The banner's stored start position takes the slide-from-top transition's start Y, so
        // each OnShow puts it back where that slide begins.
        _highscoresInitialPosition = new Vector3(HighscoreBanner.transform.localPosition.x,
                                                    HighscoreBanner.GetComponent<TransitionSlideFromTop>().StartPositionY,
                                                    HighscoreBanner.transform.localPosition.z);
    }

    private void OnCharacterSelectedIndexChange(int newIndex)
    {
        bool isCharacterUnlocked = HomePlayerProfile.Characters.IsCharacterUnlocked(Characters[newIndex]);
        NextButton.SetActive(isCharacterUnlocked);
    }

    protected override void OnShow()
    {
        base.OnShow();

        HighscoreBanner.transform.localPosition = _highscoresInitialPosition;
        HighscoreBanner.SetActive(true);
        gameObject.SetActive(true);

        // Highscore UI is set up only for players not flagged as minors: the trophy icon when
        // logged into Facebook, otherwise the Facebook icon.
        if (!AppPersistentData.General.IsAgeMinor)
        {
            if (ServerCommandManager.Instance.IsLoggedInFacebook())
            {
                // Close always leaves _highscoresVisible false, so this toggle makes it true.
                ToggleHighScores();
                HighscoresIcon.SetSprite(_kTrophyIconName);
                HighscoreButton.SetActive(false);
            }
            else
            {
                HighscoresIcon.SetSprite(_kFacebookIconName);
                HighscoreButton.SetActive(false);
            }
        }
        else
        {
            HighscoreButton.SetActive(false);
        }

        CharactersScreen.GetComponent<TransitionSlideFromTop>().StartEffect(null);

        // IndexOf returns -1 when the current character is not in the list, and in that case the
        // first entry is selected.
        int characterIndex = Characters.IndexOf(GameFlowManager.Instance.SelectedCharacter);

        if (characterIndex != -1)
        {
            CurrentCharacterIndex = characterIndex;
        }
        else
        {
            CurrentCharacterIndex = 0;
        }

        // Jumps to the chosen index without animating, after the index has been set above.
        Carousel.MoveToSelectedIndexInstantly();

        PopupShown();
    }

    public override void Close()
    {
        if (_highscoresVisible)
        {
            HighscoreButton.SetActive(false);
            HighscoreBanner.GetComponent<TransitionSlideToTop>().StartEffect(null);
        }
        else
        {
            HighscoreButton.SetActive(false);
        }

        // base.Close is passed as the slide-out completion callback, so the view closes only after
        // the animation.
        CharactersScreen.GetComponent<TransitionSlideToTop>().StartEffect(base.Close);
        
        // Reset so that the toggle in the next OnShow starts from hidden.
        _highscoresVisible = false;
    }

    private void PopupShown()
    {
        Carousel.DragCollider.enabled = true;
        Carousel.WasMovedAutomatically = false;

        string characterToForce = HomePlayerProfile.Progression.CharacterToForce;
        if (!string.IsNullOrEmpty(characterToForce))
        {
            // A forced character stored in progression makes the carousel play its unlock
            // animation.
            Carousel.ShowCharacterUnlockAnimation(characterToForce);
        }
    }

    public void Update()
    {
        float currentFramePerSecond = 1 / Time.deltaTime;
        // Rotates by 180 * deltaTime degrees per frame, which is half a turn per second.
        NextButtonDot.Rotate(_cachedZAxis, -(360 / currentFramePerSecond / 2));
    }

    private void OnPlayClicked()
    {
		string selectedCharacter = Characters[Carousel.SelectedIndex];

		// A locked selection shows a generic popup and returns before SelectedCharacter is
		// changed.
		if (!HomePlayerProfile.Characters.IsCharacterUnlocked(selectedCharacter))
		{
			ViewManager.Instance.ShowGenericPopup(SellariaLocalization.Instance.GetValue("CharacterSelect_LockedCharacter_Title"), SellariaLocalization.Instance.GetValue("CharacterSelect_LockedCharacter_Body"));
			return;
		}
        GameFlowManager.Instance.SelectedCharacter = selectedCharacter;

        // One life is required. With it the screen closes and either a download view opens (for
        // one character whose master bundle is missing) or the level starts; without it the lives
        // store opens, while the selection stays stored.
        if (HomePlayerProfile.Player.HasEnoughLives(1))
        {
            Close();
            if (selectedCharacter == "Smek" && !BundleManager.IsMasterBundleDownloaded("WheelOfSmek"))
            {
                ViewManager.Instance.ShowView("CDN_MoreLevel");
            }
            else
            {
                GameFlowManager.Instance.EnterSelectedLevel();
            }
        }
        else
        {
            ViewManager.Instance.ShowView("BuyLivesMenu");
        }
    }

    private void OnHighscoresClicked()
    {
        if (ServerCommandManager.Instance.IsLoggedInFacebook())
        {
            HighscoreButton.SetActive(false);
            ToggleHighScores();
        }
        else
        {
            // When not logged in, the profile switch popup opens with a close callback that
            // re-reads the login status.
            ViewManager.Instance.ShowView("PlayerProfileSwitchPopup", OnPlayerProfileSwitchPopupClosed);
        }
    }

    private void OnPlayerProfileSwitchPopupClosed(View view)
    {
        // Unsubscribes first so the handler runs only once for this opening of the popup.
        view.OnClosed -= OnPlayerProfileSwitchPopupClosed;

        OnLoginStatusChange(ServerCommandManager.Instance.IsLoggedInFacebook());
    }

    private void ToggleHighScores()
    {
        _highscoresVisible = !_highscoresVisible;
        if (_highscoresVisible)
        {
            HighscoreButton.SetActive(false);
        }
        else
        {
            HighscoreButton.SetActive(false);
        }
    }

    private void OnLoginStatusChange(bool success)
    {
        // Unsubscribes from the login event before anything else. On success it swaps in the
        // trophy icon and repeats the highscores click, which now takes the logged-in path.
        ServerCommandManager.Instance.OnLoginFacebook -= OnLoginStatusChange;
        
        if (success)
        {
            HighscoresIcon.SetSprite(_kTrophyIconName);
            OnHighscoresClicked();
        }
    }
}
