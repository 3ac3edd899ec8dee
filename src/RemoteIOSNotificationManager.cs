/*
 * Holds a singleton reference assigned in Awake, which also sets the private pollIOSToken flag to
 * false. Any code can read IOSToken, but only this class can assign it. Each component creates its
 * own DeviceTokenConverter instance.
 */
using UnityEngine;
using System.Timers;
using Analytics;

public class RemoteIOSNotificationManager : MonoBehaviour {

	private static RemoteIOSNotificationManager sInstance = null;
	public static RemoteIOSNotificationManager Instance {
		get { return sInstance; }
	}

	public string IOSToken { get; private set; }
	
	private DeviceTokenConverter _tokenConverter = new DeviceTokenConverter();

	// local variables
	private bool pollIOSToken { get; set; }

	void Awake() {
		sInstance = this;
		this.pollIOSToken = false;
	}

	void Update() {
	}

	public void GetIOSDeviceToken() {

	}

	private void RegisterIOSDevice() {
	
	}
	
	private void UnregisterIOSDevice() {
	
	}

	private void HandleRemoteNotifications() {
	
	}
}
