/*
 * Keeps one scene-wide instance linking the Swrve SDK to registered A/B test data handlers. Init
 * subscribes to the SDK's resource update callback, and RegisterDataHandler hands each handler the
 * same SDK, so Init must come first. Resuming the app requests a refresh, each update marks every
 * handler invalid, and ProcessDataUsingHandler makes the handlers of one type apply the data.
 */
using UnityEngine;

using System.Diagnostics;
using System.Collections.Generic;

public class ABTestingService : MonoBehaviour {
	private SwrveSDK _swrveSDK = null;
	private List<BaseABTestingDataHandler> _dataHandlers = new List<BaseABTestingDataHandler>();

	// Singleton pattern.
	private static ABTestingService sInstance = null;

	public static ABTestingService Instance {
		get {
			return sInstance;
		}
	}

	public void Awake() {
		sInstance = this;
	}

	public void Init(SwrveSDK sdk) {
		_swrveSDK = sdk;

		_swrveSDK.ResourcesUpdatedCallback += OnABTestingDataRefreshed;
	}

	public void RegisterDataHandler(BaseABTestingDataHandler handler) {
		_dataHandlers.Add (handler);
		handler.Init (_swrveSDK);
	}

	public void ProcessDataUsingHandler<T>() where T : BaseABTestingDataHandler {
		for (int i = 0; i < _dataHandlers.Count; i++) {
			// The is check also matches subclasses of T.
			if (_dataHandlers[i] is T) {
				_dataHandlers[i].ProcessData();
			}
		}
	}
	
	void OnApplicationPause(bool pause) {
		if (!pause) {
			RefreshData();
		}
	}

	public void RefreshData() {
		if (_swrveSDK != null) {
			_swrveSDK.RefreshUserResourcesAndCampaigns();
		}
	}

	void OnABTestingDataRefreshed () {
		for (int i = 0; i < _dataHandlers.Count; i++) {
			_dataHandlers[i].OnDataInvalidated();
		}
	}

	[Conditional("SELLARIA_DEBUG_ON")]
	protected void LogABTesting(string message) {
	}

	[Conditional("SELLARIA_DEBUG_ON")]
	protected void LogABTestingWarning(string message) {
	}
}
