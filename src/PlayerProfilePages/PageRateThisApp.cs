/*
 * Keeps the rating-prompt flag and count, loaded in GrabData with defaults false and 0 and saved
 * in PutData under "d" and "l". Each property setter calls Unsync only when the new value differs,
 * so writing the same value again leaves the page unchanged.
 */
namespace PlayerProfilePages
{
    /// <summary>
    /// The rating prompt: whether the player rated the app, and the completed-games count when the
    /// prompt was last shown (0 for never).
    /// </summary>
    public class PageRateThisApp : HomePlayerProfilePage
    {
        bool _rateThisAppDone;
        int _lastRateThisApp;

        public bool RateThisAppDone
        {
            get { return _rateThisAppDone; }
            set
            {
                if (_rateThisAppDone != value)
                {
                    Unsync();
                    _rateThisAppDone = value;
                }
            }
        }

        public int LastRateThisApp
        {
            get { return _lastRateThisApp; }
            set
            {
                // Any int is accepted. Setting it back to 0 makes the page read like a profile
                // that never saw the prompt.
                if (_lastRateThisApp != value)
                {
                    Unsync();
                    _lastRateThisApp = value;
                }
            }
        }

        protected override void GrabData()
        {
            _rateThisAppDone = Data.GrabBool("d", false);
            _lastRateThisApp = Data.GrabInt("l", 0);
        }

        protected override void PutData()
        {
            Data.Put("d", _rateThisAppDone);
            Data.Put("l", _lastRateThisApp);
        }
    }
}
