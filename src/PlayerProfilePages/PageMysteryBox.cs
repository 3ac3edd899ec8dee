/*
 * Holds two persisted flags: whether the mystery box is unlocked ("u") and whether it still needs
 * to be forced ("nf"). SetAsUnlocked raises both together and SetWasForced clears only the second,
 * so after both calls the box stays unlocked with nothing pending.
 */
namespace PlayerProfilePages
{
    public class PageMysteryBox : HomePlayerProfilePage
    {
        private bool _mysteryBoxUnlocked;
        private bool _mysteryBoxNeedsToBeForced;

        public PageMysteryBox()
        {
        }

        #region PROPERTIES
        public bool IsMysteryBoxUnlocked
        {
            get
            {
                return _mysteryBoxUnlocked;
            }            
        }

        public bool MysteryBoxNeedsToBeForced
        {
            get
            {
                return _mysteryBoxNeedsToBeForced;
            }
        }
        #endregion

        protected override void GrabData()
        {            
            _mysteryBoxUnlocked = Data.GrabBool("u", false);
            _mysteryBoxNeedsToBeForced = Data.GrabBool("nf", false);
        }


        protected override void PutData()
        {            
            Data.Put("u", _mysteryBoxUnlocked);
            Data.Put("nf", _mysteryBoxNeedsToBeForced);
        }

        public void SetAsUnlocked()
        {
            // Unsync is skipped only when both flags are already true; calling this again after
            // SetWasForced sets the force flag back to true.
            if (!_mysteryBoxUnlocked || !_mysteryBoxNeedsToBeForced)
            {
                _mysteryBoxUnlocked = true;
                _mysteryBoxNeedsToBeForced = true;
                Unsync();
            }
        }

        public void SetWasForced()
        {
            // Does nothing unless the force flag is set, and never touches the unlocked flag.
            if (_mysteryBoxNeedsToBeForced == true)
            {
                _mysteryBoxNeedsToBeForced = false;
                Unsync();
            }
        }
    }
}
