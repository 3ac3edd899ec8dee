/*
 * Keeps three maps keyed by move id: unlocked, tutorial seen (the "f" map) and a float ratio.
 * Reads go through Get and GetBoovMoveRatio, which treat a missing id as false or 0. Writes go
 * through Set, or the same test in SetBoovMoveRatio. A write stores the value and calls Unsync
 * when the value differs or the id has no entry yet.
 */
using System.Collections.Generic;

namespace PlayerProfilePages
{
    /// <summary>
    /// Characters' special moves: unlocked, tutorial seen, and how full the move's meter is (0 to 1).
    /// </summary>
    public class PageBoovMoves : HomePlayerProfilePage
    {
        Dictionary<string, bool> _unlocked = new Dictionary<string, bool>();
        Dictionary<string, bool> _ftueDone = new Dictionary<string, bool>();
        Dictionary<string, float> _ratios = new Dictionary<string, float>();

        protected override void GrabData()
        {
            _unlocked = Data.GrabDictionary<bool>("u");
            _ftueDone = Data.GrabDictionary<bool>("f");
            _ratios = Data.GrabDictionary<float>("r");
        }

        protected override void PutData()
        {
            Data.Put("u", _unlocked);
            Data.Put("f", _ftueDone);
            Data.Put("r", _ratios);
        }

        static bool Get(Dictionary<string, bool> dictionary, string id)
        {
            bool value;
            return dictionary.TryGetValue(id, out value) && value;
        }

        void Set(Dictionary<string, bool> dictionary, string id, bool value)
        {
            // The ContainsKey test makes a first write of false store an explicit entry and call
            // Unsync, even though Get already read false. For example, Set(_unlocked, "x", false)
            // on an empty map adds "x"=false, and a second identical call does nothing.
            if (Get(dictionary, id) != value || !dictionary.ContainsKey(id))
            {
                dictionary[id] = value;
                Unsync();
            }
        }

        public bool IsBoovMoveUnlocked(string id)
        {
            return Get(_unlocked, id);
        }

        public void SetBoovMoveUnlocked(string id, bool value)
        {
            Set(_unlocked, id, value);
        }

        public bool IsBoovMoveFTUEDone(string id)
        {
            return Get(_ftueDone, id);
        }

        public void SetBoovMoveFTUEDone(string id, bool value)
        {
            Set(_ftueDone, id, value);
        }

        public float GetBoovMoveRatio(string id)
        {
            float value;
            return _ratios.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetBoovMoveRatio(string id, float ratio)
        {
            // This follows the same rule as Set, so a first ratio of 0 is still stored. The
            // comparison is exact float equality: 0.5f followed by 0.50001f counts as a change.
            if (GetBoovMoveRatio(id) != ratio || !_ratios.ContainsKey(id))
            {
                _ratios[id] = ratio;
                Unsync();
            }
        }
    }
}
