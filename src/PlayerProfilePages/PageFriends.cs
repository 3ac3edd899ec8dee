/*
 * Keeps friend records keyed by id under "f" and tracks which have been uploaded through the
 * UploadedToMirror flag. AddNewFriendIfNeeded inserts or refreshes a record, GetUnsyncedFriendList
 * returns those not yet uploaded, and SetFriendUploaded or SetSyncedFriendList set the flag.
 * AddNewFriendIfNeeded and SetSyncedFriendList call Unsync only when something changed.
 */
using System.Collections.Generic;

namespace PlayerProfilePages
{
    public class PageFriends : HomePlayerProfilePage
    {
        private Dictionary<string, FriendData> _friendData = new Dictionary<string, FriendData>();

        public PageFriends()
        {
        }

        protected override void GrabData()
        {
            _friendData = Data.GrabPlayerProfileDataDictionary<FriendData>("f");            
        }


        protected override void PutData()
        {
            Data.PutPlayerProfileDataDictionary<FriendData>("f", _friendData);            
        }

        public void SetFriendUploaded(string id)
        {
            // Unknown ids are ignored, so this never creates a record.
            if (_friendData.ContainsKey(id))
            {
                _friendData[id].UploadedToMirror = true;
                Unsync();
            }
        }

        public void AddNewFriendIfNeeded(string id, string name, string imageLink)
        {
            FriendData data = null;
            bool isChanged = false;

            if (!_friendData.ContainsKey(id))
            {
                data = new FriendData();
                _friendData.Add(id, data);
            }
            else
            {
                data = _friendData[id];
            }

            // Fields are compared before writing so an unchanged friend causes no Unsync. Changing
            // a name or avatar does not reset UploadedToMirror, so an uploaded friend is not
            // listed again by GetUnsyncedFriendList.
            if (data.Id != id)
            {
                data.Id = id;
                isChanged = true;
            }

            if (data.Name != name)
            {
                data.Name = name;
                isChanged = true;
            }

            if (data.AvatarImageUrl != imageLink)
            {
                data.AvatarImageUrl = imageLink;
                isChanged = true;
            }

            if (isChanged)
                Unsync();
        }

        public FriendData[] GetUnsyncedFriendList()
        {
            // Two passes: the first counts matches to size the array exactly, and the second fills
            // it in dictionary enumeration order.
            int count = 0;

            foreach (KeyValuePair<string, FriendData> keyValuePair in _friendData)
            {
                if (keyValuePair.Value.UploadedToMirror == false)
                    count++;
            }

            FriendData[] data = new FriendData[count];
            count = 0;

            foreach (KeyValuePair<string, FriendData> keyValuePair in _friendData)
            {
                if (keyValuePair.Value.UploadedToMirror == false)
                    data[count++] = keyValuePair.Value;
            }

            return data;
        }

        public void SetSyncedFriendList()
        {
            int count = 0;

            // Flags every friend not yet uploaded at the time of this call, including any added
            // after GetUnsyncedFriendList built its array.
            foreach (KeyValuePair<string, FriendData> keyValuePair in _friendData)
            {
                if (keyValuePair.Value.UploadedToMirror == false)
                {
                    keyValuePair.Value.UploadedToMirror = true;
                    count++;
                }
            }

            if (count > 0)
                Unsync();
        }
    }
}
