/*
 * Asks the player about push notifications and records the answer. Each button routes to
 * OnPermissionUpdated, which stores the state as given, denied or postponed for the configured
 * permission kind, then closes the popup.
 */
using UnityEngine;


public class NotificationConfirmationPopup : View
{
    /// <summary>
    /// Which permission the answer is stored under; with None the answer is not saved, but the
    /// popup still closes.
    /// </summary>
    public AppPersistentDataPages.PagePermissions.NotificationPermission NotificationPermission { get; set; }

    /// <summary>
    /// Write-only; it assigns the label only when the text differs.
    /// </summary>
    public string Description
    {
        set
        {
            if(DescriptionLabel.text != value)
            {
                DescriptionLabel.text = value;
            }
        }
    }

    public tk2dTextMesh DescriptionLabel;

    void OnPermissionGiven()
    {
        if(!AppPersistentData.Permissions.PushNotificationsPermissionAsked)
        {
            // Only a given answer marks the push permission as asked.
            AppPersistentData.Permissions.PushNotificationsPermissionAsked = true;
        }
        OnPermissionUpdated(AppPersistentDataPages.PagePermissions.NotificationPermissionState.Given);
    }

    void OnPermissionDenied()
    {
        OnPermissionUpdated(AppPersistentDataPages.PagePermissions.NotificationPermissionState.Denied);
    }

    void OnPermissionPostponed()
    {
        OnPermissionUpdated(AppPersistentDataPages.PagePermissions.NotificationPermissionState.Postponed);
    }

    void OnPermissionUpdated(AppPersistentDataPages.PagePermissions.NotificationPermissionState state)
    {
        if (NotificationPermission != AppPersistentDataPages.PagePermissions.NotificationPermission.None)
        {
            AppPersistentData.Permissions.SetNotificationPermissionsState(NotificationPermission, state);
        }
        Close();
    }
}
