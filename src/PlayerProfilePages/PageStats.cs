/*
 * Keeps session, game and purchase counters plus the UTC ticks of the first and latest session,
 * each loaded in GrabData and saved in PutData under a short key. StartSession sets the
 * first-session tick once and the latest-session tick on every call. IsDay0 compares the current
 * UTC time with that first tick, and IncrementPurchaseCount uses IsDay0 to bump the day-0 counter
 * as well. Every mutator changes its counter unconditionally and then calls Unsync.
 */
using System;

namespace PlayerProfilePages
{
    /// <summary>
    /// Play and purchase counters for analytics and the rating prompt. A session starts each time a
    /// profile becomes the current one; day 0 is the first 24 hours after the first session.
    /// </summary>
    public class PageStats : HomePlayerProfilePage
    {
        int _sessionCount;
        long _firstSessionStartedTicks;
        long _lastSessionStartedTicks;
        int _gamesStarted;
        int _gamesCompleted;
        int _moneySpent;
        int _purchaseCount;
        int _day0PurchaseCount;
        int _powerUpPurchaseCount;

        public int SessionCount
        {
            get { return _sessionCount; }
        }

        public long LastSessionStartedTicks
        {
            get { return _lastSessionStartedTicks; }
        }

        public bool IsDay0
        {
            // A first-session tick of 0 means no session has started, so IsDay0 stays false until
            // StartSession runs. Example: a first session at 10:00 UTC gives true until 10:00 the
            // next day. DateTime comparison uses ticks only, so the Unspecified kind of new
            // DateTime(ticks) does not matter against UtcNow.
            get { return _firstSessionStartedTicks != 0 && DateTime.UtcNow < new DateTime(_firstSessionStartedTicks).AddDays(1); }
        }

        public int GamesStarted
        {
            get { return _gamesStarted; }
        }

        public int GamesCompleted
        {
            get { return _gamesCompleted; }
        }

        public int Day0PurchaseCount
        {
            get { return _day0PurchaseCount; }
        }

        public int PowerUpPurchaseCount
        {
            get { return _powerUpPurchaseCount; }
        }

        protected override void GrabData()
        {
            _sessionCount = Data.GrabInt("s", 0);
            _firstSessionStartedTicks = Data.GrabLong("fs", 0);
            _lastSessionStartedTicks = Data.GrabLong("ls", 0);
            _gamesStarted = Data.GrabInt("gs", 0);
            _gamesCompleted = Data.GrabInt("gc", 0);
            _moneySpent = Data.GrabInt("ms", 0);
            _purchaseCount = Data.GrabInt("pc", 0);
            _day0PurchaseCount = Data.GrabInt("d0", 0);
            _powerUpPurchaseCount = Data.GrabInt("pu", 0);
        }

        protected override void PutData()
        {
            Data.Put("s", _sessionCount);
            Data.Put("fs", _firstSessionStartedTicks);
            Data.Put("ls", _lastSessionStartedTicks);
            Data.Put("gs", _gamesStarted);
            Data.Put("gc", _gamesCompleted);
            Data.Put("ms", _moneySpent);
            Data.Put("pc", _purchaseCount);
            Data.Put("d0", _day0PurchaseCount);
            Data.Put("pu", _powerUpPurchaseCount);
        }

        public void StartSession()
        {
            long now = DateTime.UtcNow.Ticks;
            // Only the first call ever sets this tick, which keeps day 0 anchored to the very
            // first session.
            if (_firstSessionStartedTicks == 0)
            {
                _firstSessionStartedTicks = now;
            }
            _lastSessionStartedTicks = now;
            _sessionCount++;
            Unsync();
        }

        public void IncrementGamesStarted()
        {
            _gamesStarted++;
            Unsync();
        }

        public void IncrementGamesCompleted()
        {
            _gamesCompleted++;
            Unsync();
        }

        public void DecrementGamesCompleted()
        {
            // There is no floor at zero: calling this more often than IncrementGamesCompleted
            // makes the count negative.
            _gamesCompleted--;
            Unsync();
        }

        /// <summary>Money spent in real currency, in cents.</summary>
        public void IncrementMoneySpent(int cents)
        {
            _moneySpent += cents;
            Unsync();
        }

        public void IncrementPurchaseCount()
        {
            _purchaseCount++;
            // Day-0 status is checked at purchase time. A purchase 25 hours after the first
            // session raises only _purchaseCount.
            if (IsDay0)
            {
                _day0PurchaseCount++;
            }
            Unsync();
        }

        public void IncrementPowerUpPurchaseCount()
        {
            _powerUpPurchaseCount++;
            Unsync();
        }
    }
}
