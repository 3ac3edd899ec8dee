/*
 * Persists a single flag, ShouldLoseLifeAtLaunch, under key "l", read as false when absent.
 */
namespace PlayerProfilePages
{
    public class PageGame : HomePlayerProfilePage
    {
        private bool _shouldLoseLifeAtLaunch;

        public PageGame()
        {
        }

        #region PROPERTIES
        public bool ShouldLoseLifeAtLaunch
        {
            get
            {
                return _shouldLoseLifeAtLaunch;
            }
            set
            {
                // Unsync is called only when the value actually changes; assigning the current
                // value does nothing.
                if (_shouldLoseLifeAtLaunch != value)
                {
                    Unsync();
                }
                _shouldLoseLifeAtLaunch = value;
            }
        }
        #endregion

        protected override void GrabData()
        {
            _shouldLoseLifeAtLaunch = Data.GrabBool("l", false);                      
        }


        protected override void PutData()
        {
            Data.Put("l", _shouldLoseLifeAtLaunch);            
        }
    }
}
