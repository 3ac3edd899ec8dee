/*
 * Keeps two first-time flags, one for rewarded videos in a level and one for the theater, saved
 * under "l" and "t". GrabData defaults both to true, so a fresh profile starts with both flags
 * set. Each setter calls Unsync only when the value actually changes.
 */
namespace PlayerProfilePages
{
    /// <summary>
    /// Whether the next rewarded video claimed in a level, or in the map's theater, is the first.
    /// </summary>
    public class PageVideoAd : HomePlayerProfilePage
    {
        bool _firstTimeLevelVideoRewardClaimed;
        bool _firstTimeTheaterVideoRewardClaimed;

        public bool FirstTimeLevelVideoRewardClaimed
        {
            get { return _firstTimeLevelVideoRewardClaimed; }
            set
            {
                // Writing false to a flag that is already false changes nothing and leaves the
                // page synced.
                if (_firstTimeLevelVideoRewardClaimed != value)
                {
                    Unsync();
                    _firstTimeLevelVideoRewardClaimed = value;
                }
            }
        }

        public bool FirstTimeTheaterVideoRewardClaimed
        {
            get { return _firstTimeTheaterVideoRewardClaimed; }
            set
            {
                if (_firstTimeTheaterVideoRewardClaimed != value)
                {
                    Unsync();
                    _firstTimeTheaterVideoRewardClaimed = value;
                }
            }
        }

        protected override void GrabData()
        {
            _firstTimeLevelVideoRewardClaimed = Data.GrabBool("l", true);
            _firstTimeTheaterVideoRewardClaimed = Data.GrabBool("t", true);
        }

        protected override void PutData()
        {
            Data.Put("l", _firstTimeLevelVideoRewardClaimed);
            Data.Put("t", _firstTimeTheaterVideoRewardClaimed);
        }
    }
}
