/*
 * Keeps the stack of open views: it resolves names, instantiates views or reuses cached ones, and
 * tracks a current view, a current screen and a history of earlier views. Showing a screen pushes
 * the current view and hides history down to the last screen. Showing a popup pushes the current
 * view, sets the popup's z 100 below the manager's and puts a shared input blocker behind it.
 * RequestClose on the current view pops one history entry and restores what was hidden. A click
 * whose first hit is the blocker calls Back on the current view, and clearing the blocker waits
 * for the next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ViewManager : MonoBehaviour
{
    [Serializable]
    public class AliasEntry
    {
        public string Alias;
        public string MapToViewName;
    }

    public Camera Camera;
    public List<View> ViewList = new List<View>();
    public GameObject ScreenInputBlocker;
    public List<AliasEntry> Aliases = new List<AliasEntry>();

    public GenericPopup GenericPopup;
    public GameObject GenericPopupButton;

    public bool EnableBlur = true;

    /// <summary>
    /// Shown records whether the entry's object is reactivated when a screen opened above it
    /// closes: true for screens and for popups covered by a screen, false for popups covered by
    /// another popup.
    /// </summary>
    private class HistoryItem
    {
        public View View;
        public bool Shown;

        public HistoryItem(View view, bool shown)
        {
            View = view;
            Shown = shown;
        }
    }

    private List<HistoryItem> _history = new List<HistoryItem>();
    private View _currentView;
    private View _currentScreen;
    /// <summary>
    /// Keyed by view name; filled only for views whose Cached flag is set, after their first
    /// showing.
    /// </summary>
    private Dictionary<string, View> _cachedViews = new Dictionary<string, View>();
    private Dictionary<string, string> _cachedAliases = new Dictionary<string, string>();

    private Transform _managerTransform;

    private GameObject _inputBlocker;
    /// <summary>
    /// Pending clear, run in the next Update; SetInputBlocker cancels it, so a popup shown in the
    /// same frame keeps the blocker.
    /// </summary>
    private bool _clearInputBlocker;

    public View CurrentView { get { return _currentView; } }
    public View CurrentScreen { get { return _currentScreen; } }

    public GameObject InputBlocker { get { return _inputBlocker; } }

    private static ViewManager sInstance;
    public static ViewManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new ViewManager();
            }

            return sInstance;
        }
    }

    private void Awake()
    {
        sInstance = this;
        _managerTransform = transform;

        foreach (AliasEntry a in Aliases)
        {
            _cachedAliases[a.Alias] = a.MapToViewName;
        }
    }

    private void Update()
    {
        if (_clearInputBlocker)
        {
            _clearInputBlocker = false;
            if (_inputBlocker != null && _inputBlocker.gameObject != null)
            {
                _inputBlocker.gameObject.SetActive(false);
            }
        }

        // Taps are ignored while the current view is animating.
        if (_currentView != null && !_currentView.IsAnimating)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 mousepos = Input.mousePosition;

                Ray ray = Camera.ScreenPointToRay(mousepos);
                RaycastHit hit;

                // Only the nearest hit within the far clip plane counts, so clicks that land first
                // on another collider do not call Back.
                if (Physics.Raycast(ray, out hit, Camera.farClipPlane))
                {
                    if (hit.collider.gameObject == _inputBlocker)
                    {
                        Back();
                    }
                }
            }
        }
    }

    public View ShowView(string name, Action<View> onClosedCallback = null)
    {
        string viewName = LookupViewName(name);

        View view = GetView(viewName);
        ShowPreparedView(view);

        if (onClosedCallback != null)
        {
            // The callback serves this showing only: a cached view is shown again later.
            Action<View> onClosedOnce = null;
            onClosedOnce = (View closedView) => { closedView.OnClosed -= onClosedOnce; onClosedCallback(closedView); };
            view.OnClosed += onClosedOnce;
        }

        return view;
    }

    public GenericPopup ShowGenericPopup(string title, string body = "", Action okCallback = null, Action cancelCallback = null)
    {
        // Each call makes a fresh popup instance, which is parented under the manager and
        // initialised before it is shown.
        GenericPopup popup = Instantiate(GenericPopup, _managerTransform.position, Quaternion.identity) as GenericPopup;
        popup.transform.parent = _managerTransform;
        popup.Init(Instance);
        popup.Text = body;
        popup.Title = title;
        popup.FitText();
        ShowPreparedView(popup);

        // Handlers are attached after showing; a null callback adds nothing to the event.
        popup.OnAccept += okCallback;
        popup.OnCancel += cancelCallback;
        return popup;
    }

    public bool Back()
    {
        if (_currentView != null)
        {
            // Back is delegated to the view, which may ignore it; true means only that a view was
            // current.
            _currentView.OnBack();
            return true;
        }

        return false;
    }

    public void Clear(string downToViewName = null)
    {
        // Each RequestClose on the current view pops one history entry, so this ends when the
        // history is empty or the named view is on top; each cleared view is hidden.
        while (_currentView != null && (downToViewName == null || _currentView.Name != downToViewName))
        {
            View clearedView = CurrentView;
            RequestClose(clearedView);
            // RequestClose does not deactivate the view it closes, hence the explicit hide here.
            clearedView.ViewGameObject.SetActive(false);
        }
    }

    public void ClearCache()
    {
        // Each cached view's whole game object is destroyed, not only its View component.
        foreach(KeyValuePair<string, View> e in _cachedViews)
        {
            Destroy(e.Value.ViewGameObject);
        }

        _cachedViews.Clear();
    }

    private string LookupViewName(string name)
    {
        // An A/B override takes precedence over the alias table, and neither result is looked up
        // again; for example, an alias from Store to BoosterMenu applies only if Store has no
        // override.
        string viewOverride = Database.Instance.ABTestingData.GetViewOverride(name);
        if (viewOverride != null)
        {
            return viewOverride;
        }

        if (_cachedAliases.TryGetValue(name, out viewOverride))
        {
            return viewOverride;
        }

        return name;
    }

    private void ShowPreparedView(View viewToShow)
    {
        if (_currentView != null)
        {
            // The outgoing view loses focus before the history changes.
            _currentView.LoseFocus();
        }

        if (viewToShow.Type == View.ViewTypes.Screen)
        {
            //add to history
            if (_currentView != null)
            {
                // The covered view is stored as shown so it returns when this screen closes; then
                // entries are deactivated from the top down to and including the nearest screen.
                // For example, with history [A screen] and popup B current, showing screen C
                // stores B and then hides B and A.
                _history.Add(new HistoryItem(_currentView, true));

                int i = _history.Count - 1;
                HistoryItem hi;
                do
                {
                    hi = _history[i];

                    //force close
                    hi.View.ViewGameObject.SetActive(false);
                    --i;
                }
                while (hi.View.Type != View.ViewTypes.Screen && i >= 0);
            }

            _currentScreen = viewToShow;
            // A screen takes the taps: the blocker of a popup below it goes.
            ClearInputBlocker();
        }
        else
        {
            if (_currentView != null)
            {
                if (_currentView.Type == View.ViewTypes.Screen)
                {
                    _history.Add(new HistoryItem(_currentView, true));
                }
                else
                {
                    _history.Add(new HistoryItem(_currentView, false));
                }
            }

            // The popup's z becomes the manager's z minus 100, and the blocker is then placed 10
            // units past the popup's z.
            viewToShow.ViewTransform.position = new Vector3(viewToShow.ViewTransform.position.x, viewToShow.ViewTransform.position.y, _managerTransform.position.z - 100);
            SetInputBlocker(viewToShow.ViewTransform);
        }

        viewToShow.Show();
        _currentView = viewToShow;

        // Caching after showing means the next ShowView of this name reuses this instance, along
        // with its state.
        if (_currentView.Cached)
        {
            AddViewToCache(_currentView);
        }
    }

    public bool RequestClose(View viewToClose)
    {
        // Only the current view can close; other requests return false and change nothing.
        if (CurrentView != viewToClose)
        {
            return false;
        }

        // Closing a screen reactivates history entries by their Shown flags, walking down to and
        // including the previous screen; for example, [A screen, B popup stored as shown]
        // reactivates B and A.
        if (_currentView.Type == View.ViewTypes.Screen && _history.Count > 0)
        {
            int i = _history.Count - 1;
            HistoryItem hi;
            do
            {
                hi = _history[i];

                hi.View.ViewGameObject.SetActive(hi.Shown);

                --i;
            }
            while (hi.View.Type != View.ViewTypes.Screen && i >= 0);
        }

        if (_history.Count > 0)
        {
            // The previous view becomes current; a popup being revealed gets the blocker behind
            // it again (a screen opened over it cleared it), returning to a screen clears it.
            _currentView = _history[_history.Count - 1].View;

            if (_currentView.Type == View.ViewTypes.Screen)
            {
                _currentScreen = _currentView;
                ClearInputBlocker();
            }
            else
            {
                SetInputBlocker(_currentView.ViewTransform);
            }

            _history.RemoveAt(_history.Count - 1);
        }
        else
        {
            // With an empty history nothing is current, and the blocker is cleared.
            ClearInputBlocker();
            _currentView = null;
            _currentScreen = null;
        }

        if (_currentView != null)
        {
            // The revealed view recovers focus after the stack is updated.
            _currentView.RecoverFocus();
        }

        return true;
    }

    private View GetView(string viewName)
    {
        //search in cache first
        View newView = GetViewFromCache(viewName);

        if (newView == null)
        {
            //regular search in list
            newView = Instantiate(ViewList.Find((View view) => view != null && view.Name == viewName), _managerTransform.position, Quaternion.identity) as View;
            newView.transform.parent = _managerTransform;
            newView.Init(Instance);
        }

        return newView;
    }

    private void AddViewToCache(View view)
    {
        _cachedViews[view.Name] = view;
    }

    private View GetViewFromCache(string viewName)
    {
        View ret = null;
        _cachedViews.TryGetValue(viewName, out ret);
        return ret;
    }

    private void SetInputBlocker(Transform popupPosition)
    {
        // Centred on the manager in x and y, and 10 units past the popup in z.
        Vector3 v = new Vector3(_managerTransform.position.x, _managerTransform.position.y, popupPosition.position.z + 10);

        // Created once from the prefab and reused for every popup afterwards.
        if (_inputBlocker == null)
        {
            _inputBlocker = Instantiate(ScreenInputBlocker, v, Quaternion.identity) as GameObject;
            _inputBlocker.transform.parent = _managerTransform;
        }

        _inputBlocker.transform.position = v;
        _clearInputBlocker = false;
        _inputBlocker.SetActive(true);
    }

    private void ClearInputBlocker()
    {
        _clearInputBlocker = true;
    }
}
