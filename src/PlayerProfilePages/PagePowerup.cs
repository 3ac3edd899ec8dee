/*
 * Stores per-power-up records keyed by id under "p", each with an unlocked flag, an item count and
 * a separate FTUE count. Readers return 0 or false for ids with no record and never create one.
 * Every writer first adds a default record through AddNewPowerUpDataIfNeeded, so indexing by id
 * afterwards cannot throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace PlayerProfilePages
{
    public class PagePowerup : HomePlayerProfilePage
    {
        private Dictionary<string, PowerUpData> _powerUps = new Dictionary<string, PowerUpData>();

        public PagePowerup()
        {
        }

        protected override void GrabData()
        {
            _powerUps = Data.GrabPlayerProfileDataDictionary<PowerUpData>("p");
        }


        protected override void PutData()
        {
            Data.PutPlayerProfileDataDictionary<PowerUpData>("p", _powerUps);
        }


        public int GetPowerUpCount(string id)
        {
            PowerUpData data;
            if (_powerUps.TryGetValue(id, out data))
            {
                return data.Count;
            }
            return 0;
        }

        public int GetPowerUpFTUECount(string id)
        {
            PowerUpData data;
            if (_powerUps.TryGetValue(id, out data))
            {
                return data.FTUE_Count;
            }
            return 0;
        }

        public bool IsPowerUpUnlocked(string id)
        {
            PowerUpData data;
            if (_powerUps.TryGetValue(id, out data))
            {
                return data.Unlocked;
            }
            return false;
        }


        public void SetPowerUpUnlocked(string id, bool value)
        {
            AddNewPowerUpDataIfNeeded(id);

            if (_powerUps[id].Unlocked != value)
            {
                _powerUps[id].Unlocked = value;
                // This runs whenever the flag changes, including when locking, so a power-up with
                // no items is raised to 1 either way.
                if (_powerUps[id].Count <= 0)
                {
                    _powerUps[id].Count = 1; //any unlocked power up should have at least 1 item
                }
                Unsync();
            }
        }

        public void IncrementPowerUpCount(string id, int value = 1)
        {
            AddNewPowerUpDataIfNeeded(id);
            // No bounds are applied: the count accepts any value, and the decrement methods below
            // can take it below zero.
            _powerUps[id].Count += value;
            Unsync();
        }

        public void DecrementPowerUpCount(string id, int value = 1)
        {
            AddNewPowerUpDataIfNeeded(id);
            _powerUps[id].Count -= value;
            // Unsync is called even when value is 0 and the count is unchanged.
            Unsync();
        }

        public void IncrementPowerUpFTUECount(string id, int value = 1)
        {
            AddNewPowerUpDataIfNeeded(id);
            _powerUps[id].FTUE_Count += value;
            Unsync();
        }

        public void DecrementPowerUpFTUECount(string id, int value = 1)
        {
            AddNewPowerUpDataIfNeeded(id);
            _powerUps[id].FTUE_Count -= value;
            Unsync();
        }

        #region PRIVATE_METHODS
        private void AddNewPowerUpDataIfNeeded(string id)
        {
            if (!_powerUps.ContainsKey(id))
            {
                _powerUps.Add(id, new PowerUpData());
            }
        }
        #endregion
    }
}
