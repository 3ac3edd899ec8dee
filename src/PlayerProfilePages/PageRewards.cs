/*
 * Keeps a list of unlocked coin reward ids, loaded and saved under "c". SetCoinUnlocked checks
 * IsCoinUnlocked first, so ids added here stay unique and Unsync runs only on a real change.
 * Clearing an id that is not in the list does nothing.
 */
using System.Collections.Generic;

namespace PlayerProfilePages
{
    /// <summary>
    /// Coin rewards already unlocked, so each is given once.
    /// </summary>
    public class PageRewards : HomePlayerProfilePage
    {
        List<string> _coinsUnlocked = new List<string>();

        protected override void GrabData()
        {
            _coinsUnlocked = Data.GrabList<string>("c");
        }

        protected override void PutData()
        {
            Data.Put("c", _coinsUnlocked);
        }

        public bool IsCoinUnlocked(string id)
        {
            return _coinsUnlocked.Contains(id);
        }

        public void SetCoinUnlocked(string id, bool value)
        {
            if (IsCoinUnlocked(id) != value)
            {
                if (value)
                {
                    _coinsUnlocked.Add(id);
                }
                else
                {
                    _coinsUnlocked.Remove(id);
                }
                Unsync();
            }
        }
    }
}
