/*
 * Stores whether push permission was asked and a per-kind notification permission state, and
 * answers whether notifications may be sent or the player must be asked. Permission states are
 * kept as int-to-int pairs so they serialize as plain JSON, and reads convert them back to the
 * enums. Both queries first consult an A/B test flag. When it is off, they fold every kind's state
 * into one combined answer, so setting any single kind affects all kinds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SellariaMiniJSON;

namespace AppPersistentDataPages
{
    public class PagePermissions : PlayerProfilePage
    {
        /// <summary>
        /// Values are stored as ints in the map and in the saved data, so existing numbers must not
        /// be renumbered.
        /// </summary>
        public enum NotificationPermission
        {
            None = 0,
            LifeRefill = 1,
            ProgressionGate = 2,
            HighScore = 3,
            Helpshift = 4,
        };

        public enum NotificationPermissionState
        {   
            Unknown = 0,
            Given = 1,
            Denied = 2,
            Postponed = 3, 
        };

        public const string kPageName = "Permissions";


        bool _pushNotificationsPermissionAsked;
        /// <summary>
        /// Keyed by (int)NotificationPermission and valued by (int)NotificationPermissionState.
        /// Kinds never set are absent and read as Unknown.
        /// </summary>
        Dictionary<int, int> _notificationPermissions = new Dictionary<int, int>();


        public bool PushNotificationsPermissionAsked
        {
            get { return _pushNotificationsPermissionAsked; }
            set
            {
                if(_pushNotificationsPermissionAsked != value)
                {
                    Unsync();

                    _pushNotificationsPermissionAsked = value;
                }                
            }
        }


        public override void Deserialize()
        {
            string serializedData = string.IsNullOrEmpty(Blob) ? "{}" : Blob;
            Dictionary<string, object> data = Json.Deserialize(serializedData) as Dictionary<string, object>;

            _pushNotificationsPermissionAsked = PersistentDataHelper.GetBool(data, "pna", false);
            // Cleared before refilling, so a reload drops any state set in memory since the last
            // save.
            _notificationPermissions.Clear();

            // The map is stored as a JSON string nested inside the page JSON, so it is parsed a
            // second time here.
            string npString = PersistentDataHelper.GetString(data, "np", string.Empty);
            if(string.IsNullOrEmpty(npString) == false)
            {
                Dictionary<string, object> np = Json.Deserialize(npString) as Dictionary<string, object>;
                if(np != null)
                {
                    foreach(KeyValuePair<string, object> entry in np)
                    {
                        // Values must arrive boxed as long, since unboxing to long fails on any
                        // other type; they are then narrowed to int.
                        _notificationPermissions[entry.Key.ToInt()] = (int)((long)entry.Value);
                    }
                }
            }
        }
        
        
        public override void Serialize()
        {
            Dictionary<string, object> serializedData = new Dictionary<string, object>();
            serializedData["pna"] = _pushNotificationsPermissionAsked;       
            serializedData["np"] = Json.Serialize(_notificationPermissions);            

            Blob = Json.Serialize(serializedData);
        }

        public NotificationPermissionState GetNotificationPermissionsState(NotificationPermission permission)
        {
            int permissionValue;
            if(_notificationPermissions.TryGetValue((int)permission, out permissionValue))
            {
                return (NotificationPermissionState)permissionValue;
            }

            return NotificationPermissionState.Unknown;
        }

        /// <summary>
        /// The permission argument is not consulted. With the OS-controlled test on, every kind is
        /// allowed; otherwise the answer is the combined state of all kinds, and it is true only
        /// when that state is Given.
        /// </summary>
        public bool IsNotificationAllowed(NotificationPermission permission)
        {
            if(Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.OSControlledNotifications))
            {
                return true;
            }
            else
            {                
                NotificationPermissionState combinedPermissions = GetCombinedNotificationPermissionState();
                return combinedPermissions == NotificationPermissionState.Given;
            }
        }

        /// <summary>
        /// Mirrors IsNotificationAllowed. It never asks under the OS-controlled test; otherwise it
        /// asks while the combined state is Unknown or Postponed, so one Denied or Given kind stops
        /// all prompts.
        /// </summary>
        public bool MustAskNotificationPermission(NotificationPermission permission)
        {
            if(Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.OSControlledNotifications))
            {
                return false;
            }
            else
            {                
                NotificationPermissionState combinedPermissions = GetCombinedNotificationPermissionState();
                return combinedPermissions == NotificationPermissionState.Unknown || combinedPermissions == NotificationPermissionState.Postponed;
            }
        }

        public void SetNotificationPermissionsState(NotificationPermission permission, NotificationPermissionState state)
        {
            _notificationPermissions[(int)permission] = (int)state;
            // Unsync is called on every set, even when the stored state is unchanged.
            Unsync();
        }

        /// <summary>
        /// Any Given wins at once; otherwise Denied beats Postponed, and Postponed beats Unknown.
        /// Example: LifeRefill Postponed and HighScore Denied give Denied, and adding
        /// ProgressionGate Given returns Given as soon as it is reached. None is enumerated too.
        /// </summary>
        private NotificationPermissionState GetCombinedNotificationPermissionState()
        {
            NotificationPermissionState combinedResult = NotificationPermissionState.Unknown;

            NotificationPermission[] notificationPermissions = (NotificationPermission[])Enum.GetValues(typeof(NotificationPermission));
            for(int i = 0; i < notificationPermissions.Length; ++i)
            {
                NotificationPermissionState permissionState = GetNotificationPermissionsState(notificationPermissions[i]);
                if(permissionState == NotificationPermissionState.Given)
                {
                    return NotificationPermissionState.Given;
                }
                else if(permissionState == NotificationPermissionState.Denied)
                {
                    combinedResult = NotificationPermissionState.Denied;
                }
                else if(permissionState == NotificationPermissionState.Postponed && combinedResult != NotificationPermissionState.Denied)
                {
                    combinedResult = NotificationPermissionState.Postponed;
                }
            }

            return combinedResult;
        }
    }
}
