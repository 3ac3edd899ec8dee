using System;

namespace PlayerProfilePages
{
    /// <summary>
    /// When the profile was last saved (UTC), shown for each side of a save conflict.
    /// </summary>
    public class PageSaveInfo : HomePlayerProfilePage
    {
        DateTime _lastSave;

        public DateTime LastSave
        {
            get { return _lastSave; }
            set
            {
                if (_lastSave != value)
                {
                    Unsync();
                    _lastSave = value;
                }
            }
        }

        protected override void GrabData()
        {
            _lastSave = DateTime.SpecifyKind(Data.GrabDateTime("ls", DateTime.MinValue), DateTimeKind.Utc);
        }

        protected override void PutData()
        {
            Data.Put("ls", _lastSave.Ticks);
        }
    }
}
