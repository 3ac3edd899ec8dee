/*
 * Keeps general app flags and the last profile name as one page of the app profile, stored as a
 * compact JSON object in Blob. Setters call Unsync only when the value actually changes.
 * Deserialize rebuilds every field from Blob and Serialize writes them all back under the same
 * short keys, so both methods must be edited together when a field is added.
 */
using System.Collections.Generic;
using SellariaMiniJSON;

namespace AppPersistentDataPages
{
    public class PageGeneral : PlayerProfilePage
    {
        public const string kPageName = "General";


        string _latestProfile;
        bool _loggedFacebook;
        bool _IAPDisclaimerHasBeenSeen;
        bool _isAgeMinor;
        bool _loggedToFacebookOnce;
        bool _loggedToGamePlatformOnce;
        bool _knowShouldShowSplash;
        bool _shouldShowSplash;


        public string LatestProfile
        {
            get { return _latestProfile; }
            // The assignment runs even when the value is equal, which changes nothing; only a real
            // change calls Unsync, so setting the same profile again never marks the page changed.
            set
            {
                if(_latestProfile != value)
                {
                    Unsync();
                }
                
                _latestProfile = value;
            }
        }

        public bool LoggedFacebook
        {
            get { return _loggedFacebook; }
            set
            {
                if(_loggedFacebook != value)
                {
                    Unsync();
                }
                
                _loggedFacebook = value;
            }
        }

        public bool IAPDisclaimerHasBeenSeen
        {
            get { return _IAPDisclaimerHasBeenSeen; }
            // Unlike LatestProfile, the field is written only inside the check; the effect is the
            // same, because an equal value needs no write.
            set
            {
                if(_IAPDisclaimerHasBeenSeen != value)
                {
                    Unsync();

                    _IAPDisclaimerHasBeenSeen = value;
                }            
            }
        }

        public bool IsAgeMinor
        {
            get { return _isAgeMinor; }
            set
            {
                if(_isAgeMinor != value)
                {
                    Unsync();

                    _isAgeMinor = value;
                }            
            }
        }

        public bool LoggedToFacebookOnce
        {
            get { return _loggedToFacebookOnce; }
            set
            {
                if(_loggedToFacebookOnce != value)
                {
                    Unsync();

                    _loggedToFacebookOnce = value;
                }            
            }
        }

        public bool LoggedToGamePlatformOnce
        {
            get { return _loggedToGamePlatformOnce; }
            set
            {
                if(_loggedToGamePlatformOnce != value)
                {
                    Unsync();

                    _loggedToGamePlatformOnce = value;
                }
            }
        }

        public bool KnowQuadelioSplash
        {
            get { return _knowShouldShowSplash; }
            set
            {
                if(_knowShouldShowSplash != value)
                {
                    Unsync();

                    _knowShouldShowSplash = value;
                }
            }
        }

        public bool IsQuadelioSplash
        {
            get { return _shouldShowSplash; }
            set
            {
                if(_shouldShowSplash != value)
                {
                    Unsync();

                    _shouldShowSplash = value;
                }
            }
        }



        public override void Deserialize()
        {
            // An empty or missing Blob becomes "{}", so a fresh install gets every default below:
            // an empty profile and all flags false.
            string serializedData = string.IsNullOrEmpty(Blob) ? "{}" : Blob;
            Dictionary<string, object> data = Json.Deserialize(serializedData) as Dictionary<string, object>;

            // Each getter falls back to its default when the key is missing or holds null, and
            // flags stored as 0/1 numbers are also read as booleans.
            _latestProfile = PersistentDataHelper.GetString(data, "lp", string.Empty);

            _IAPDisclaimerHasBeenSeen = PersistentDataHelper.GetBool(data, "pds", false);

            _isAgeMinor = PersistentDataHelper.GetBool(data, "m", false);

            _loggedFacebook = PersistentDataHelper.GetBool(data, "lfb", false);

            _loggedToFacebookOnce = PersistentDataHelper.GetBool(data, "lfbo", false);

            _loggedToGamePlatformOnce = PersistentDataHelper.GetBool(data, "lgpo", false);

            // Key "ksss" feeds KnowQuadelioSplash and "sss" feeds IsQuadelioSplash; the keys
            // follow the field names, not the property names.
            _knowShouldShowSplash = PersistentDataHelper.GetBool(data, "ksss", false);

            _shouldShowSplash = PersistentDataHelper.GetBool(data, "sss", false);
        }


        /// <summary>
        /// Writes all eight fields, so the blob always carries every key. It assigns Blob but does
        /// not call Unsync itself.
        /// </summary>
        public override void Serialize()
        {
            Dictionary<string, object> serializedData = new Dictionary<string, object>();
            // These key names must match the ones read in Deserialize exactly; a mismatch silently
            // resets that field to its default on the next load.
            serializedData["lp"] = _latestProfile;
            serializedData["pds"] = _IAPDisclaimerHasBeenSeen;
            serializedData["m"] = _isAgeMinor;
            serializedData["lfb"] = _loggedFacebook;
            serializedData["lfbo"] = _loggedToFacebookOnce;
            serializedData["lgpo"] = _loggedToGamePlatformOnce;
            serializedData["ksss"] = _knowShouldShowSplash;
            serializedData["sss"] = _shouldShowSplash;

            Blob = Json.Serialize(serializedData);
        }
    }
}
