namespace PlayerProfilePages
{
    /// <summary>
    /// The level the player has reached ("Level 12"), shown to friends and in the conflict popup.
    /// </summary>
    public class PageSocialMap : HomePlayerProfilePage
    {
        string _reachedLevel;

        public string ReachedLevel
        {
            get { return _reachedLevel; }
            set
            {
                if (_reachedLevel != value)
                {
                    Unsync();
                    _reachedLevel = value;
                }
            }
        }

        protected override void GrabData()
        {
            _reachedLevel = Data.GrabString("r", "Level 1");
        }

        protected override void PutData()
        {
            Data.Put("r", _reachedLevel);
        }
    }
}
