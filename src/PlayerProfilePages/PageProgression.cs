/*
 * Holds per-level maps (completion, stars, best scores, entered, played) and a list of levels
 * whose best score is marked dirty. It also holds the progression-gate state with friends' answers
 * and bonus challenges, first-time flags and special-offer purchase counts. GrabData and PutData
 * load and save each field under a short key, and each challenge is saved through its own nested
 * GrabData and PutData. Reads go through GetValue, which gives the type's default for a missing
 * key. Most writes go through SetValue, which calls Unsync only when the key is new or its value
 * differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayerProfilePages
{
    /// <summary>
    /// Level progress (completion, stars, best scores and those not yet posted to the leaderboard),
    /// the progression gate with its friends' answers and bonus challenges, and a few first-time
    /// flags. Levels are keyed by their asset name ("Level 12").
    /// </summary>
    public class PageProgression : HomePlayerProfilePage
    {
        /// <summary>
        /// A bonus challenge of the progression gate.
        /// </summary>
        public class SlushiousChallengeData : PlayerProfileData
        {
            public bool Unlocked;
            public long UnlockDateTick;
            public bool Completed;
            public bool AdViewed;

            protected override void GrabData()
            {
                Unlocked = Data.GrabBool("u", false);
                UnlockDateTick = Data.GrabLong("d", 0);
                Completed = Data.GrabBool("c", false);
                AdViewed = Data.GrabBool("a", false);
            }

            protected override void PutData()
            {
                Data.Put("u", Unlocked);
                Data.Put("d", UnlockDateTick);
                Data.Put("c", Completed);
                Data.Put("a", AdViewed);
            }
        }

        Dictionary<string, bool> _completed = new Dictionary<string, bool>();
        Dictionary<string, int> _starRatings = new Dictionary<string, int>();
        Dictionary<string, int> _bestScores = new Dictionary<string, int>();
        /// <summary>
        /// Level names whose best score is still marked dirty. SetLevelBestScore checks Contains
        /// before adding, so each name is added once.
        /// </summary>
        List<string> _dirtyScores = new List<string>();
        Dictionary<string, bool> _entered = new Dictionary<string, bool>();
        Dictionary<string, bool> _played = new Dictionary<string, bool>();
        /// <summary>
        /// Running star total raised by SetLevelStarRating and AddCollectedStars. It is saved on
        /// its own under "cs" and never recomputed from _starRatings, so the total can differ from
        /// the sum of the ratings.
        /// </summary>
        int _collectedStars;
        string _characterToForce;
        bool _firstTimeEver;
        bool _progressionGate;
        string _progressionGateId;
        long _progressionGateAutoUnlockTick;
        List<string> _triggeredGates = new List<string>();
        /// <summary>
        /// Maps an answer key to a friend id. IsAnswerReceived and GetFromWhoIsAnswer read it by
        /// position in Values, not by key.
        /// </summary>
        Dictionary<string, string> _gateAnswers = new Dictionary<string, string>();
        Dictionary<string, SlushiousChallengeData> _challenges = new Dictionary<string, SlushiousChallengeData>();
        Dictionary<string, int> _specialOfferPurchases = new Dictionary<string, int>();

        /// <summary>Debug only, never saved: every level counts as completed.</summary>
        public bool DebugAllLevelsUnlocked { get; set; }

        public int CollectedStars
        {
            get { return _collectedStars; }
        }

        public string CharacterToForce
        {
            get { return _characterToForce; }
            set
            {
                // This setter, like the others below, calls Unsync only when the value differs.
                // null and string.Empty are different values here, so switching between them
                // counts as a change.
                if (_characterToForce != value)
                {
                    Unsync();
                    _characterToForce = value;
                }
            }
        }

        public bool FirstTimeEver
        {
            get { return _firstTimeEver; }
            set
            {
                if (_firstTimeEver != value)
                {
                    Unsync();
                    _firstTimeEver = value;
                }
            }
        }

        public bool ProgressionGate
        {
            get { return _progressionGate; }
            set
            {
                if (_progressionGate != value)
                {
                    Unsync();
                    _progressionGate = value;
                }
            }
        }

        public string ProgressionGateId
        {
            get { return _progressionGateId; }
            set
            {
                if (_progressionGateId != value)
                {
                    Unsync();
                    _progressionGateId = value;
                }
            }
        }

        public long ProgressionGateAutoUnlockTick
        {
            get { return _progressionGateAutoUnlockTick; }
            set
            {
                if (_progressionGateAutoUnlockTick != value)
                {
                    Unsync();
                    _progressionGateAutoUnlockTick = value;
                }
            }
        }

        protected override void GrabData()
        {
            _completed = Data.GrabDictionary<bool>("lc");
            _starRatings = Data.GrabDictionary<int>("ls");
            _bestScores = Data.GrabDictionary<int>("lb");
            _dirtyScores = Data.GrabList<string>("ld");
            _entered = Data.GrabDictionary<bool>("le");
            _played = Data.GrabDictionary<bool>("lp");
            _collectedStars = Data.GrabInt("cs", 0);
            _characterToForce = Data.GrabString("cf", string.Empty);
            // A profile without "fte" starts with FirstTimeEver true. The string fields fall back
            // to string.Empty rather than null.
            _firstTimeEver = Data.GrabBool("fte", true);
            _progressionGate = Data.GrabBool("pg", false);
            _progressionGateId = Data.GrabString("pgi", string.Empty);
            _progressionGateAutoUnlockTick = Data.GrabLong("pgu", 0);
            _triggeredGates = Data.GrabList<string>("pgt");
            _gateAnswers = Data.GrabDictionary<string>("pga");
            // Each challenge entry carries its own u/d/c/a keys, read by
            // SlushiousChallengeData.GrabData and written back by PutPlayerProfileDataDictionary
            // in PutData.
            _challenges = Data.GrabPlayerProfileDataDictionary<SlushiousChallengeData>("sc");
            _specialOfferPurchases = Data.GrabDictionary<int>("so");
        }

        protected override void PutData()
        {
            Data.Put("lc", _completed);
            Data.Put("ls", _starRatings);
            Data.Put("lb", _bestScores);
            Data.Put("ld", _dirtyScores);
            Data.Put("le", _entered);
            Data.Put("lp", _played);
            Data.Put("cs", _collectedStars);
            Data.Put("cf", _characterToForce);
            Data.Put("fte", _firstTimeEver);
            Data.Put("pg", _progressionGate);
            Data.Put("pgi", _progressionGateId);
            Data.Put("pgu", _progressionGateAutoUnlockTick);
            Data.Put("pgt", _triggeredGates);
            Data.Put("pga", _gateAnswers);
            Data.PutPlayerProfileDataDictionary<SlushiousChallengeData>("sc", _challenges);
            Data.Put("so", _specialOfferPurchases);
        }

        /// <summary>
        /// A missing key yields default(TValue): false, 0 or null. Every caller treats that as "not
        /// set"; for example, GetLevelStarRating on an unrated level returns 0.
        /// </summary>
        static TValue GetValue<TValue>(Dictionary<string, TValue> dictionary, string key)
        {
            TValue value;
            dictionary.TryGetValue(key, out value);
            return value;
        }

        void SetValue<TValue>(Dictionary<string, TValue> dictionary, string key, TValue value)
        {
            // ContainsKey is tested first so that a first write of a default value (false, 0,
            // null) still creates an entry and calls Unsync. EqualityComparer.Default compares
            // null values without throwing.
            if (!dictionary.ContainsKey(key) || !EqualityComparer<TValue>.Default.Equals(dictionary[key], value))
            {
                dictionary[key] = value;
                Unsync();
            }
        }

        #region LEVELS
        public bool GetLevelIsCompleted(string levelName, bool ignoreDebugFlag)
        {
            // The debug flag wins unless ignoreDebugFlag is true. For example, with
            // DebugAllLevelsUnlocked set, ("Level 5", false) returns true, while ("Level 5", true)
            // returns only what is stored.
            return (DebugAllLevelsUnlocked && !ignoreDebugFlag) || GetValue(_completed, levelName);
        }

        public void SetLevelIsCompleted(string levelName, bool value)
        {
            SetValue(_completed, levelName, value);
        }

        public int GetLevelStarRating(string levelName)
        {
            return GetValue(_starRatings, levelName);
        }

        /// <summary>
        /// Stars gained over the level's previous rating are added to the collected stars.
        /// </summary>
        public void SetLevelStarRating(string levelName, int rating)
        {
            // Example: a rating of 3 on a level stored at 1 gives gained = 2, so collected stars
            // rise by 2. Lowering the rating back to 1 gives -2, and the total is left as it is.
            int gained = rating - GetLevelStarRating(levelName);
            if (gained > 0)
            {
                _collectedStars += gained;
            }
            // Whenever gained is positive the rating differs, so SetValue calls Unsync, which also
            // covers the star total changed above.
            SetValue(_starRatings, levelName, rating);
        }

        public void AddCollectedStars(int stars)
        {
            // Negative values lower the total, and 0 is skipped so the page stays synced.
            if (stars != 0)
            {
                _collectedStars += stars;
                Unsync();
            }
        }

        public bool GetLevelAlreadyEntered(string levelName)
        {
            return GetValue(_entered, levelName);
        }

        public void SetLevelAsAlreadyEntered(string levelName, bool value)
        {
            SetValue(_entered, levelName, value);
        }

        public bool GetLevelAlreadyPlayed(string levelName)
        {
            return GetValue(_played, levelName);
        }

        public void SetLevelAsAlreadyPlayed(string levelName, bool value)
        {
            SetValue(_played, levelName, value);
        }
        #endregion

        #region SCORES
        public int GetLevelBestScore(string levelName)
        {
            return GetValue(_bestScores, levelName);
        }

        /// <summary>
        /// A new best score is dirty until the leaderboard has it (SetLevelClearDirtyScore).
        /// </summary>
        public void SetLevelBestScore(string levelName, int score)
        {
            // The stored best is not compared here: any score passed replaces it and marks the
            // level dirty.
            SetValue(_bestScores, levelName, score);
            // A second best score before the level is cleared only updates _bestScores, because
            // the level is already in the list once.
            if (!_dirtyScores.Contains(levelName))
            {
                _dirtyScores.Add(levelName);
                Unsync();
            }
        }

        public bool GetLevelDirtyScore(string levelName)
        {
            return _dirtyScores.Contains(levelName);
        }

        public void SetLevelClearDirtyScore(string levelName)
        {
            // List.Remove returns false when the level was not dirty, so in that case nothing is
            // flagged.
            if (_dirtyScores.Remove(levelName))
            {
                Unsync();
            }
        }

        public void GetDirtyScoreList(out string[] levels, out int[] scores)
        {
            levels = _dirtyScores.ToArray();
            // Scores are looked up at call time, and the two arrays share indices. For example,
            // dirty ["Level 3"] with a best of 1200 yields levels ["Level 3"] and scores [1200].
            scores = levels.Select(level => GetLevelBestScore(level)).ToArray();
        }

        public void ClearAllDirtyScore()
        {
            if (_dirtyScores.Count > 0)
            {
                _dirtyScores.Clear();
                Unsync();
            }
        }
        #endregion

        #region PROGRESSION GATE
        public void AddTriggeredProgressionGate(string gateId)
        {
            if (!_triggeredGates.Contains(gateId))
            {
                _triggeredGates.Add(gateId);
                Unsync();
            }
        }

        public bool ProgressionGateWasAlreadyTriggered(string gateId)
        {
            return _triggeredGates.Contains(gateId);
        }

        /// <summary>
        /// Keeps a friend's answer to the gate request; one answer per key, in the order they came.
        /// </summary>
        public void SetProgressionGateAnswer(string key, string fromId)
        {
            // A repeated key overwrites the earlier friend id and leaves the answer count
            // unchanged, so the count grows only with new keys.
            SetValue(_gateAnswers, key, fromId);
        }

        /// <summary>
        /// Answers are numbered from "1" in the order they came: answer "n" is received once n
        /// friends have answered.
        /// </summary>
        public bool IsAnswerReceived(string answerNumber)
        {
            int number;
            // Example: with two answers stored, "2" is received and "3" is not. "0", "-1" and
            // non-numbers such as "abc" all return false.
            return int.TryParse(answerNumber, out number) && number >= 1 && _gateAnswers.Count >= number;
        }

        public string GetFromWhoIsAnswer(string answerNumber)
        {
            // IsAnswerReceived has already checked that 1 ≤ n ≤ Count, so ElementAt(n-1) stays in
            // range. Unreceived or invalid numbers give string.Empty.
            return IsAnswerReceived(answerNumber) ? _gateAnswers.Values.ElementAt(int.Parse(answerNumber) - 1) : string.Empty;
        }

        public void ClearProgressionGateAnswers()
        {
            if (_gateAnswers.Count > 0)
            {
                _gateAnswers.Clear();
                Unsync();
            }
        }
        #endregion

        #region SLUSHIOUS CHALLENGES
        public void SetSlushiousChallenge(string challengeId, bool unlocked, long unlockDateTick, bool completed, bool adViewed)
        {
            // A new object replaces any existing entry whole, so all four fields must be passed
            // each time. Unsync is called even when nothing differs.
            SlushiousChallengeData data = new SlushiousChallengeData();
            data.Unlocked = unlocked;
            data.UnlockDateTick = unlockDateTick;
            data.Completed = completed;
            data.AdViewed = adViewed;
            _challenges[challengeId] = data;
            Unsync();
        }

        public bool IsSlushiousChallengeUnlocked(string challengeId)
        {
            SlushiousChallengeData data = GetValue(_challenges, challengeId);
            // A challenge with no entry reads as locked, not completed and ad not viewed in all
            // three queries.
            return data != null && data.Unlocked;
        }

        public bool IsSlushiousChallengeCompleted(string challengeId)
        {
            SlushiousChallengeData data = GetValue(_challenges, challengeId);
            return data != null && data.Completed;
        }

        public bool IsSlushiousChallengeAdViewd(string challengeId)
        {
            SlushiousChallengeData data = GetValue(_challenges, challengeId);
            return data != null && data.AdViewed;
        }

        /// <summary>
        /// When the challenge unlocks (UTC ticks); a challenge never set unlocks at DateTime.MaxValue.
        /// </summary>
        public long GetSlushiousChallengeUnlockDateTick(string challengeId)
        {
            SlushiousChallengeData data = GetValue(_challenges, challengeId);
            return data != null ? data.UnlockDateTick : DateTime.MaxValue.Ticks;
        }

        public void ClearSlushiousChallengesData()
        {
            if (_challenges.Count > 0)
            {
                _challenges.Clear();
                Unsync();
            }
        }
        #endregion

        public int GetPurchaseCountForSpecialOffer(string offerId)
        {
            return GetValue(_specialOfferPurchases, offerId);
        }

        public void IncrementPurchaseCountForSpecialOffer(string offerId)
        {
            // A new offer reads 0, so its first purchase stores 1. The value written always
            // differs from the stored one, so SetValue calls Unsync on every call.
            SetValue(_specialOfferPurchases, offerId, GetValue(_specialOfferPurchases, offerId) + 1);
        }
    }
}
