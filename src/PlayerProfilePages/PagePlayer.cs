/*
 * Holds the player's coin balance, three platform-specific balances, lives and the max-lives
 * extension, all persisted through short keys in GrabData and PutData. AddLives, RemoveLives and
 * RefillLives write through the Lives setter and then raise OnLivesChanged. Coin methods adjust
 * _virtualCurrency directly, call Unsync and raise OnVirtualCurrencyChanged. MaxLives is computed
 * on each read from the extension state, the ABTestingData override and the profile default.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace PlayerProfilePages
{
    public class PagePlayer : HomePlayerProfilePage
    {      
        #region EVENTS
        /// <summary>
        /// Initialised with an empty delegate so the events can be raised without a null check when
        /// nothing has subscribed.
        /// </summary>
        public event Action<int> OnVirtualCurrencyChanged = delegate { };

        public event Action<int> OnLivesChanged = delegate { };
        public event Action<int> OnMaxLivesChanged = delegate { };        
        #endregion

        #region FIELDS
        int _virtualCurrency;
        /// <summary>
        /// Platform balances are loaded and saved, and RemoveVirtualCurrency can draw from one
        /// passed by ref; the add and use methods here change only _virtualCurrency.
        /// </summary>
        int _iosVirtualCurrency;
        int _googleVirtualCurrency;
        int _amazonVirtualCurrency;

        int _lives;
        bool _livesLostFTUESeen;
        DateTime _newLifeTimerStart;
        bool _maxLivesExtended;
        int _maxLivesExtensionBought;
        #endregion
     
        public PagePlayer()
        {
        }
       
        #region PROPERTIES
        public int Lives
        {
            get
            {
                return _lives;
            }
            set
            {
                // Unsync runs only on a real change. This setter does not raise OnLivesChanged, so
                // callers that need the event use AddLives or RemoveLives.
                if (_lives != value)
                {
                    Unsync();
                    _lives = value;
                }
            }
        }


        public bool LivesLostFTUESeen
        {
            get
            {
                return _livesLostFTUESeen;
            }
            set
            {
                if (_livesLostFTUESeen != value)
                {                    
                    Unsync();
                    _livesLostFTUESeen = value;
                }
            }
        }


        public DateTime NewLifeTimerStart
        {
            get
            {
                return _newLifeTimerStart;
            }
            set
            {
                if (_newLifeTimerStart != value)
                {
                    Unsync();
                    _newLifeTimerStart = value;
                }
            }
        }

        public bool MaxLivesExtended
        {
            get
            {
                return _maxLivesExtended;
            }
        }

        /// <summary>
        /// Precedence: a bought extension wins, then the ABTestingData override unless it is -1,
        /// then DefaultMaxLives. Example: not extended, override -1 and default 5 gives 5; override
        /// 7 gives 7.
        /// </summary>
        public int MaxLives
        {
            get
            {
                if (_maxLivesExtended)
                    return _maxLivesExtensionBought;
                else
                    return (Database.Instance.ABTestingData.MaxLivesOverride == -1) ? HomePlayerProfile.Instance.DefaultMaxLives : Database.Instance.ABTestingData.MaxLivesOverride;
            }
        }
        #endregion

        protected override void GrabData()
        {            
            _virtualCurrency = Data.GrabInt("c", HomePlayerProfile.Instance.StartingCoins);            
            _iosVirtualCurrency = Data.GrabInt("iv", 0);
            _googleVirtualCurrency = Data.GrabInt("gv", 0);
            _amazonVirtualCurrency = Data.GrabInt("av", 0);                        
            // A first load starts with DefaultMaxLives lives and StartingCoins coins.
            _lives = Data.GrabInt("l", HomePlayerProfile.Instance.DefaultMaxLives);
            _livesLostFTUESeen = Data.GrabBool("llfs", false);
            _newLifeTimerStart = Data.GrabDateTime("lt", DateTime.UtcNow);
            _maxLivesExtended = Data.GrabBool("le", false);
            _maxLivesExtensionBought = Data.GrabInt("leb", -1);
            // An extended profile with no stored extension size (read as -1) falls back to 8,
            // which MaxLives then returns.
            if (_maxLivesExtended && _maxLivesExtensionBought < 0)
                _maxLivesExtensionBought = 8;
        }


        protected override void PutData()
        {            
            Data.Put("c", _virtualCurrency);            
            Data.Put("iv", _iosVirtualCurrency);
            Data.Put("gv", _googleVirtualCurrency);
            Data.Put("av", _amazonVirtualCurrency);            
            Data.Put("l", _lives);
            Data.Put("llfs", _livesLostFTUESeen);
            Data.Put("lt", _newLifeTimerStart.Ticks);
            Data.Put("le", _maxLivesExtended);
            Data.Put("leb", _maxLivesExtensionBought);
        }

        #region LIFE    
        public void AddLives(int amount, bool canBeOverMax = false)
        {
            // Without canBeOverMax the result is clamped to MaxLives, which also lowers lives
            // already above it: with MaxLives 5, lives 3 plus 4 gives 5 and lives 7 plus 1 gives
            // 5. With canBeOverMax, 3 plus 4 gives 7. The event fires only if the value moves.
            int addvalue = canBeOverMax ? _lives + amount : Math.Min(MaxLives, _lives + amount);
            if (addvalue != this._lives)
            {
                Lives = addvalue;
                OnLivesChanged(addvalue);
            }
        }

        public bool RemoveLives(int amount)
        {
            // Fails without change when lives are short; otherwise returns true, even when amount
            // is 0 and nothing changes.
            if (HasEnoughLives(amount))
            {
                int addvalue = Math.Max(0, _lives - amount);    
                if (addvalue != _lives)
                {
                    Lives = addvalue;
                    OnLivesChanged(addvalue);
                }
                return true;
            }
            return false;
        }

        public void RefillLives()
        {
            // Adds exactly the shortfall, so no clamping is needed; lives at or above MaxLives add
            // 0 and stay as they are. Example: lives 2 and MaxLives 5 add 3.
            AddLives(Math.Max(0, MaxLives - Lives), true);
        }

        public bool HasEnoughLives(int amount)
        {
            return _lives >= amount;
        }

        /// <summary>
        /// One-time: once extended, later calls return false. The new size comes from the
        /// ABTestingData override unless it is -1, else ExtendedMaxLives; current lives are not
        /// changed, only OnMaxLivesChanged is raised.
        /// </summary>
        public bool ExtendMaxLives()
        {
            if (!MaxLivesExtended)
            {
                Unsync();
                _maxLivesExtensionBought = Database.Instance.ABTestingData.ExtendedMaxLivesOverride == -1 ? HomePlayerProfile.Instance.ExtendedMaxLives : Database.Instance.ABTestingData.ExtendedMaxLivesOverride;
                _maxLivesExtended = true;
                this.OnMaxLivesChanged(_maxLivesExtensionBought);
                return true;
            }
            return false;
        }

        #endregion


        #region VIRTUAL CURRENCY
        public int VirtualCurrency
        {
            get
            {
                return _virtualCurrency;
            }
        }

        public void AddVirtualCurrency(int amount, bool platformSpecific = false)
        {
            if (amount <= 0)
                return;

            // Both branches add to the shared balance, so platformSpecific does not change the
            // result.
            if (platformSpecific)
            {
                _virtualCurrency += amount;
            }
            else
            {
                _virtualCurrency += amount;
            }

            Unsync();

            OnVirtualCurrencyChanged(this.VirtualCurrency);
        }

        public bool UseVirtualCurrency(int amount)
        {
            // Negative amounts are rejected; an amount of 0 returns true without Unsync or event.
            if (amount < 0)
                return false;

            if (HasEnoughCurrency(amount))
            {
                if (amount > 0)
                {
                    _virtualCurrency -= amount;

                    Unsync();

                    OnVirtualCurrencyChanged(this.VirtualCurrency);
                }
                return true;
            }
            return false;
        }

        public bool HasEnoughCurrency(int amount)
        {
            return this.VirtualCurrency >= amount;
        }

        /// <summary>
        /// Draws from the given platform balance first and takes any remainder from the shared
        /// balance. Example: platform 3 and amount 5 leave platform 0 and lower _virtualCurrency by
        /// 2. It does not check for enough funds, call Unsync or raise an event.
        /// </summary>
        protected void RemoveVirtualCurrency(ref int platformVirtualCurrency, int amount)
        {
            if (amount <= platformVirtualCurrency)
            {
                platformVirtualCurrency = platformVirtualCurrency - amount;
            }
            else
            {
                _virtualCurrency -= (amount - platformVirtualCurrency);
                platformVirtualCurrency = 0;
            }
        }

        /// <summary>
        /// The Conditional attribute drops calls to this method unless SELLARIA_DEBUG_ON is defined
        /// where they are compiled; the body is empty.
        /// </summary>
        [Conditional("SELLARIA_DEBUG_ON")]
        public void DebugLogVirtualCurrency()
        {

        }
        #endregion
    }
}
