/*
 * Tracks a daily-reward streak and a reward timestamp, persisted under "_consecutiveDays" and
 * "_lastDailyRewardTime" (as ticks). Both public setters call Unsync only when the value changes.
 * CheckDailyReward advances or resets the streak from the current time.
 */
using System;

namespace PlayerProfilePages
{
    public class PageDailyRewards : HomePlayerProfilePage
    {
        private int _consecutiveDays;
        private DateTime _lastDailyRewardTime;
        
        public PageDailyRewards()
        {
        }          

        public int ConsecutiveDays
        {
            get
            {
                return _consecutiveDays;
            }
            set
            {
                if (_consecutiveDays != value)
                {
                    Unsync();
                }
                _consecutiveDays = value;
            }
        }

        public DateTime LastDailyRewardTime
        {
            get
            {
                return _lastDailyRewardTime;
            }
            set
            {
                if (_lastDailyRewardTime != value)
                {
                    Unsync();
                }
                _lastDailyRewardTime = value;
            }
        }

        protected override void GrabData()
        {
            _consecutiveDays = Data.GrabInt("_consecutiveDays", 0);
            // When nothing is stored, the timestamp starts at the current UTC time.
            _lastDailyRewardTime = Data.GrabDateTime("_lastDailyRewardTime", DateTime.UtcNow);
        }


        protected override void PutData()
        {
            Data.Put("_consecutiveDays", _consecutiveDays);
            Data.Put("_lastDailyRewardTime", _lastDailyRewardTime.Ticks);
        }

        /// <summary>
        /// Compares local DateTime.Now with the stored time T. If now lies between T and T plus one
        /// day, T moves forward one day and the streak grows, capped at MaxConsecutiveDays; e.g. T
        /// at 10:00 and now 15:00 gives T at 10:00 the next day. If now is a day or more past T,
        /// the streak resets to 0 and T becomes the local midnight after now. If now is not after T
        /// nothing changes, but Unsync is still called.
        /// </summary>
        private void CheckDailyReward()
        {
            DateTime dateTimeNow = DateTime.Now;
            DateTime lastDayPlus1 = _lastDailyRewardTime.AddDays(1.0);
            
            if (dateTimeNow > _lastDailyRewardTime)
            {
                if (dateTimeNow < lastDayPlus1)
                {
                    _lastDailyRewardTime = lastDayPlus1;
                    if (_consecutiveDays < HomePlayerProfile.Instance.MaxConsecutiveDays)
                    {
                        _consecutiveDays++;
                    }
                }
                else
                {
                    _consecutiveDays = 0;
                    _lastDailyRewardTime = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day, 0, 0, 0, 0).AddDays(1.0);
                }
            }
            Unsync();
        }

    }
}
