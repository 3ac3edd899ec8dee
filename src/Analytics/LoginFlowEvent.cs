/*
 * Records flags describing how a login attempt went and turns them into one event name.
 * GetEventString checks the guest flag first, then whether cloud data was retrieved, then the
 * profile and conflict flags, and appends a suffix at each step.
 */
using UnityEngine;

namespace Analytics
{
public class LoginFlowEvent : IAnalyticsEvent
{
	public bool LoggedAsGuest;
	public bool IsFBRelogin;
	public bool IsNetworkReachable = true;
	public bool FBLoginSucceeded;
	public bool MirrorsLoginSucceeded;
	public bool CloudDataRetrieved;
	public bool IsCloudDataEmpty;
	public bool FBProfileExisted;
	public bool LocalUserProfileExisted;
	public bool ConflictDetected;
	public bool FBProfileUpdatedWithCloudData;
	
	public HomePlayerProfile.ConflictResolution ConflictResolution;             // available only after conflict is resolved

	public string GetEventString()
	{
		string eventName = string.Empty;
		
		// Guest login takes precedence over every other flag and always yields
		// "Offline_LocalUser".
		if (LoggedAsGuest)
		{
			eventName += "Offline_LocalUser";
			return eventName;
		}

		if (CloudDataRetrieved)
		{
			eventName += "Online_";
			
			if (FBProfileExisted)
			{
				if (ConflictDetected)
				{					
					// Example: CloudDataRetrieved, FBProfileExisted and ConflictDetected set, with
					// resolution Local, give "Online_Conflict_KeepLocal". Any resolution other
					// than Undecided or Local reads as KeepOnline.
					eventName += (ConflictResolution == HomePlayerProfile.ConflictResolution.Undecided) ? 
						"UnresolvedConflict" : "Conflict_" + ((ConflictResolution == HomePlayerProfile.ConflictResolution.Local) ? "KeepLocal" : "KeepOnline");
				}
				else
				{
					eventName += "NoConflict";
					if (FBProfileUpdatedWithCloudData)
					{
						eventName += "_NewerCloudData";
					}
				}
			}
			else
			{
				// Local user data is considered only when the cloud data is empty; non-empty cloud
				// data always names the profile as built from cloud data.
				eventName += IsCloudDataEmpty ? (LocalUserProfileExisted ? "NewProfileFromLocalUserData" : "NewProfile") : "NewProfileFromCloudData";
			}
		}
		else
		{
			eventName += "Offline_";
						
			if (FBProfileExisted)
			{
				eventName += "ExistingProfile";
			}
			else
			{
				eventName += LocalUserProfileExisted?	"NewProfileFromLocalUserData" : "NewProfile";
			}
		}
		return eventName;
	}
	
	public LoginFlowEvent()
	{
	}
}
}
