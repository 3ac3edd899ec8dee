/*
 * Keeps the wheel's unlock flag, cooldown start time, next-spin reward list, target slot and two
 * first-time flags, loaded in GrabData and saved in PutData. The unlock flag and cooldown start
 * change only through SetAsUnlocked, SetAsAvailable and SetAsUnavailable.
 * InvalidateRewardSelection resets the reward list and slot together. The cooldown start is saved
 * as raw ticks, so only its tick count is part of the stored value.
 */
using System;
using System.Collections.Generic;

namespace PlayerProfilePages
{
    /// <summary>
    /// The reward wheel: unlocked or not, the cooldown start (DateTime.MinValue when the wheel can
    /// be spun), the rewards drawn for the next spin and the slot it will stop on (-1 before it is
    /// drawn), and the first-time flags for analytics.
    /// </summary>
    public class PageWheelOfSmek : HomePlayerProfilePage
    {
        bool _isWheelUnlocked;
        DateTime _availabilityTimerStart;
        List<string> _rewardSelection = new List<string>();
        int _targetSlot;
        bool _firstTimeEntered;
        bool _firstTimeStarted;

        public bool IsWheelUnlocked
        {
            get { return _isWheelUnlocked; }
        }

        public DateTime AvailabilityTimerStart
        {
            get { return _availabilityTimerStart; }
        }

        public List<string> RewardSelection
        {
            // The getter returns the stored list itself. Editing that list in place changes the
            // page without calling Unsync; assigning a list through the setter flags the change.
            get { return _rewardSelection; }
            set
            {
                // null is replaced with an empty list, so the property is not null after a set.
                // Unsync runs on every assignment, even of the same list.
                _rewardSelection = value ?? new List<string>();
                Unsync();
            }
        }

        public int TargetSlot
        {
            get { return _targetSlot; }
            set
            {
                if (_targetSlot != value)
                {
                    Unsync();
                    _targetSlot = value;
                }
            }
        }

        public bool FirstTimeEntered
        {
            get { return _firstTimeEntered; }
            set
            {
                if (_firstTimeEntered != value)
                {
                    Unsync();
                    _firstTimeEntered = value;
                }
            }
        }

        public bool FirstTimeStarted
        {
            get { return _firstTimeStarted; }
            set
            {
                if (_firstTimeStarted != value)
                {
                    Unsync();
                    _firstTimeStarted = value;
                }
            }
        }

        protected override void GrabData()
        {
            _isWheelUnlocked = Data.GrabBool("u", false);
            _availabilityTimerStart = Data.GrabDateTime("at", DateTime.MinValue);
            _rewardSelection = Data.GrabList<string>("rs");
            // The default of -1 matches what InvalidateRewardSelection writes: no slot drawn yet.
            _targetSlot = Data.GrabInt("ts", -1);
            _firstTimeEntered = Data.GrabBool("fe", true);
            _firstTimeStarted = Data.GrabBool("fs", true);
        }

        protected override void PutData()
        {
            Data.Put("u", _isWheelUnlocked);
            // Only the tick count is written, so the Utc kind set by SetAsUnavailable is not
            // stored.
            Data.Put("at", _availabilityTimerStart.Ticks);
            Data.Put("rs", _rewardSelection);
            Data.Put("ts", _targetSlot);
            Data.Put("fe", _firstTimeEntered);
            Data.Put("fs", _firstTimeStarted);
        }

        public void SetAsUnlocked()
        {
            if (!_isWheelUnlocked)
            {
                _isWheelUnlocked = true;
                Unsync();
            }
        }

        /// <summary>The wheel can be spun at once.</summary>
        public void SetAsAvailable()
        {
            // MinValue stands for "available". The check skips Unsync when the wheel is already
            // available.
            if (_availabilityTimerStart != DateTime.MinValue)
            {
                _availabilityTimerStart = DateTime.MinValue;
                Unsync();
            }
        }

        /// <summary>The cooldown starts now.</summary>
        public void SetAsUnavailable()
        {
            // The cooldown always restarts from now and Unsync is called, even if a cooldown is
            // already running.
            _availabilityTimerStart = DateTime.UtcNow;
            Unsync();
        }

        /// <summary>The next spin draws new rewards and a new slot.</summary>
        public void InvalidateRewardSelection()
        {
            // A new list is assigned instead of calling Clear, so a list obtained earlier from
            // RewardSelection keeps its old contents.
            _rewardSelection = new List<string>();
            _targetSlot = -1;
            Unsync();
        }
    }
}
