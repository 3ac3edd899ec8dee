/*
 * Keeps the audio toggles and volumes as one page of the app profile, stored as JSON in Blob under
 * short keys. Setters call Unsync only on a real change. Deserialize restores each field, with
 * audio enabled at full volume as the default.
 */
using System.Collections.Generic;
using SellariaMiniJSON;

namespace AppPersistentDataPages
{
    public class PageSettings : PlayerProfilePage
    {
        public const string kPageName = "Settings";      
        
        bool _musicOn;
        bool _soundOn;
        float _musicVolume;
        float _soundVolume;
        
    
        public bool MusicOn 
        { 
            get { return _musicOn; }
            set
            {
                if(_musicOn != value)
                {
                    Unsync();
                }
                
                _musicOn = value;
            }
        }

        public bool SoundOn 
        { 
            get { return _soundOn; }
            set
            {
                if(_soundOn != value)
                {
                    Unsync();
                }
                
                _soundOn = value;
            }
        }

        public float MusicVolume 
        { 
            get { return _musicVolume; }
            set
            {
                // The float comparison is exact, so any difference, however small, counts as a
                // change.
                if (_musicVolume != value)
                {
                    Unsync(); 
                }
            
                _musicVolume = value; 
            }
        }

        public float SoundVolume 
        { 
            get { return _soundVolume; }
            set 
            {
                if (_soundVolume != value)
                {
                    Unsync(); 
                }
            
                _soundVolume = value; 
            }
        }
            

        public override void Deserialize()
        {
            // With no saved data, both toggles come back true and both volumes come back 1.0.
            string serializedData = string.IsNullOrEmpty(Blob) ? "{}" : Blob;
            Dictionary<string, object> data = Json.Deserialize(serializedData) as Dictionary<string, object>;

            _musicOn = PersistentDataHelper.GetBool(data, "m", true);
            _soundOn = PersistentDataHelper.GetBool(data, "s", true);
            // GetFloat accepts both integer and fractional JSON numbers, so a stored 1 and a
            // stored 1.0 both yield 1.0f.
            _musicVolume = PersistentDataHelper.GetFloat(data, "mv", 1.0f);                                    
            _soundVolume = PersistentDataHelper.GetFloat(data, "sv", 1.0f);                                        
        }
        
        
        public override void Serialize()
        {
            Dictionary<string, object> serializedData = new Dictionary<string, object>();
            // Key "m" means music on here and something else on the general page; this works
            // because each page keeps its own Blob.
            serializedData["m"] = _musicOn;
            serializedData["s"] = _soundOn;
            serializedData["mv"] = _musicVolume;
            serializedData["sv"] = _soundVolume;

            Blob = Json.Serialize(serializedData);
        }
    }
}
