/*
 * Stores per-character unlock state keyed by id under "c" and forces the "Oh" character unlocked
 * after each load. SetCharacterUnlocked creates a missing entry before writing and calls Unsync
 * only on a real change. IsCharacterUnlocked answers false for unknown ids unless
 * DebugCharactersUnlocked overrides every lookup.
 */
using System.Collections.Generic;

namespace PlayerProfilePages
{
    public class PageCharacters : HomePlayerProfilePage
    {
        private Dictionary<string, CharacterData> _characters = new Dictionary<string, CharacterData>();

        public PageCharacters()
        {
        }

        public bool DebugCharactersUnlocked { get; set; }

        protected override void GrabData()
        {
            _characters = Data.GrabPlayerProfileDataDictionary<CharacterData>("c");
            // Runs after the load so stored data cannot undo this unlock; through
            // SetCharacterUnlocked it calls Unsync only when the stored value was not already
            // true.
            SetCharacterUnlocked("Oh", true);
        }


        protected override void PutData()
        {
            Data.PutPlayerProfileDataDictionary<CharacterData>("c", _characters);
        }


        private void AddNewCharacterIfNeeded(string id)
        {
            if (!_characters.ContainsKey(id))
            {
                _characters.Add(id, new CharacterData());
            }
        }

        public void SetCharacterUnlocked(string id, bool value)
        {
            AddNewCharacterIfNeeded(id);
            
            if (_characters[id].Unlocked != value)
            {
                _characters[id].Unlocked = value;
                Unsync();
            }
        }

        public bool IsCharacterUnlocked(string id)
        {
            // When set, every id reports unlocked, including ids with no entry, and stored data is
            // not changed.
            if (DebugCharactersUnlocked)
            {
                return true;
            }

            CharacterData data;
            if (_characters.TryGetValue(id, out data))
            {
                return data.Unlocked;
            }
            return false;
        }
    }
}
