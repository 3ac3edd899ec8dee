/*
 * Records, per friend id, when a life was last asked for and when one was last sent, each as a
 * tick timestamp in its own dictionary ("la" and "ls"), plus a counter of give-lives popup
 * showings ("lpw"). SetLifeAsked and SetLifeSent create or overwrite entries.
 * GetAlreadyAskedForIds and IsAlreadySendToId test whether an entry is still inside a window of
 * days, and ClearAskedFor and ClearSent drop entries outside it. The queries take nowTicks from
 * the caller while the clear methods read DateTime.UtcNow, so the two agree only when timestamps
 * and nowTicks are UTC ticks.
 */
using System;
using System.Collections.Generic;

namespace PlayerProfilePages
{
    public class PageLifeGifting : HomePlayerProfilePage
    {
        private Dictionary<string, LifeGiftingData> _livesAsked = new Dictionary<string, LifeGiftingData>();
        private Dictionary<string, LifeGiftingData> _livesSent = new Dictionary<string, LifeGiftingData>();

        private int _giveLivesPopupShownThisWeekCounter = 0;

        public PageLifeGifting()
        {
        }

        protected override void GrabData()
        {
            _livesAsked = Data.GrabPlayerProfileDataDictionary<LifeGiftingData>("la");
            _livesSent = Data.GrabPlayerProfileDataDictionary<LifeGiftingData>("ls");

            _giveLivesPopupShownThisWeekCounter = Data.GrabInt("lpw", 0);
        }


        protected override void PutData()
        {
            Data.PutPlayerProfileDataDictionary<LifeGiftingData>("la", _livesAsked);
            Data.PutPlayerProfileDataDictionary<LifeGiftingData>("ls", _livesSent);
            Data.Put("lpw", _giveLivesPopupShownThisWeekCounter);
        }

        #region LIFE GIFTING
        #region ANNOUNCEMENT

        public int GiveLivesPopupShownThisWeekCounter
        {
            get
            {
                return _giveLivesPopupShownThisWeekCounter;
            }
        }

        public void IncrementGiveLivesPopupShownThisWeekCounter()
        {
            // Always calls Unsync, unlike the reset below, which skips it when the counter is
            // already 0.
            _giveLivesPopupShownThisWeekCounter++;
            Unsync();
        }

        public void ResetGiveLivesPopupShownThisWeekCounter()
        {
            if (_giveLivesPopupShownThisWeekCounter != 0)
            {
                _giveLivesPopupShownThisWeekCounter = 0;
                Unsync();
            }
        }
        #endregion

        #region GRID

        #region ASK_FOR_LIVES
        public void SetLifeAsked(string userFBId, long timeStamp)
        {
            AddNewLifeAskedIfNeeded(userFBId);
            // Overwrites any earlier timestamp, so only the latest ask per id is kept.
            _livesAsked[userFBId].TimeStamp = timeStamp;
            Unsync();
        }

        public string[] GetAlreadyAskedForIds(long nowTicks, double withinNumberOfDays = 1)
        {
            List<string> ids = new List<string>();

            foreach (KeyValuePair<string, LifeGiftingData> keyValuePair in _livesAsked)
            {
                // Inclusive bound: with TimeStamp T and withinNumberOfDays 1, an id is still
                // returned when nowTicks equals T plus one day. A TimeStamp outside DateTime's
                // tick range makes the DateTime constructor throw.
                if (nowTicks <= (new DateTime(keyValuePair.Value.TimeStamp).AddDays(withinNumberOfDays)).Ticks)
                {
                    ids.Add(keyValuePair.Key);
                }
            }

            return ids.ToArray();
        }
        #endregion

        #region GIVE_LIVES

        public void SetLifeSent(string userFBId, long timeStamp)
        {
            AddNewLifeSentIfNeeded(userFBId);
            _livesSent[userFBId].TimeStamp = timeStamp;
            Unsync();
        }

        public bool IsAlreadySendToId(string id, long nowTicks, double withinNumberOfDays)
        {
            LifeGiftingData data;
            if (this._livesSent.TryGetValue(id, out data))
            {
                // Strict bound, unlike GetAlreadyAskedForIds: at exactly TimeStamp plus the window
                // the id no longer counts as sent. Ids never sent return false.
                return nowTicks < (new DateTime(data.TimeStamp).AddDays(withinNumberOfDays)).Ticks;
            }
            return false;
        }
        #endregion
        #endregion
        #endregion

        #region CLEAR
        public void ClearAskedFor(double withinNumberOfDays)
        {
            List<string> idsToRemove = new List<string>();

            // Ids are collected first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            foreach (KeyValuePair<string, LifeGiftingData> keyValuePair in _livesAsked)
            {
                // Removes entries strictly older than the window, the exact complement of the
                // inclusive test in GetAlreadyAskedForIds when both use the same now.
                if (DateTime.UtcNow.Ticks > (new DateTime(keyValuePair.Value.TimeStamp).AddDays(withinNumberOfDays)).Ticks)
                {
                    idsToRemove.Add(keyValuePair.Key);
                }
            }

            for (int i = 0; i < idsToRemove.Count; i++)
            {
                _livesAsked.Remove(idsToRemove[i]);
                // Called once per removed id; if nothing expired, Unsync is not called at all.
                Unsync();
            }
        }

        /// <summary>
        /// Same expiry rule as ClearAskedFor applied to sent entries, with the window defaulting to
        /// one day.
        /// </summary>
        public void ClearSent(double withinNumberOfDays = 1)
        {
            List<string> idsToRemove = new List<string>();

            foreach (KeyValuePair<string, LifeGiftingData> keyValuePair in _livesSent)
            {
                if (DateTime.UtcNow.Ticks > (new DateTime(keyValuePair.Value.TimeStamp).AddDays(withinNumberOfDays)).Ticks)
                {
                    idsToRemove.Add(keyValuePair.Key);
                }
            }

            for (int i = 0; i < idsToRemove.Count; i++)
            {
                _livesSent.Remove(idsToRemove[i]);
                Unsync();
            }
        }
        #endregion

        #region PRIVATE_METHODS

        // PRIVATE
        private void AddNewLifeAskedIfNeeded(string id)
        {
            if (!_livesAsked.ContainsKey(id))
            {
                _livesAsked.Add(id, new LifeGiftingData());
            }
        }

        // PRIVATE
        private void AddNewLifeSentIfNeeded(string id)
        {
            if (!_livesSent.ContainsKey(id))
            {
                _livesSent.Add(id, new LifeGiftingData());
            }
        }
        #endregion
    }
}
