/*
 * Stores whether the booster menu is unlocked and a list of unlocked booster ids, loaded in
 * GrabData and saved in PutData under "m" and "u". Both setters compare with the current state
 * first and call Unsync only on a real change, so repeated calls with the same value do nothing.
 */
using System.Collections.Generic;

namespace PlayerProfilePages
{
    /// <summary>
    /// Which pre-level boosters are unlocked, and whether the booster menu is.
    /// </summary>
    public class PageBoosters : HomePlayerProfilePage
    {
        bool _menuUnlocked;
        List<string> _unlocked = new List<string>();

        protected override void GrabData()
        {
            _menuUnlocked = Data.GrabBool("m", false);
            _unlocked = Data.GrabList<string>("u");
        }

        protected override void PutData()
        {
            Data.Put("m", _menuUnlocked);
            Data.Put("u", _unlocked);
        }

        public bool IsBoosterMenuUnlocked()
        {
            return _menuUnlocked;
        }

        public void SetBoosterMenuUnlocked(bool value)
        {
            if (_menuUnlocked != value)
            {
                _menuUnlocked = value;
                Unsync();
            }
        }

        public bool IsBoosterUnlocked(string id)
        {
            return _unlocked.Contains(id);
        }

        public void SetBoosterUnlocked(string id, bool value)
        {
            // An id is added only when it is absent, so ids added here appear once and a single
            // Remove takes them out. Removing an id that is not in the list is a no-op.
            if (IsBoosterUnlocked(id) != value)
            {
                if (value)
                {
                    _unlocked.Add(id);
                }
                else
                {
                    _unlocked.Remove(id);
                }
                Unsync();
            }
        }
    }
}
