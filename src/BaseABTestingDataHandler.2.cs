/*
 * Base for handlers that apply Swrve user resources to game data. Subclasses register a callback
 * per resource class in Init. ProcessData needs Init to have set the SDK; it runs the pre hook,
 * sends every user resource whose item_class is mapped to its callback, clears the invalid flag,
 * then runs the post hook. It does nothing while resources are missing or the data is still valid.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Swrve.ResourceManager;

public abstract class BaseABTestingDataHandler {
	public const string kDefaultValue = "#DEFAULT#";
	
	private SwrveSDK _swrveSDK;
	private Dictionary<string, Action<SwrveResource>> _resourceClassToDelegateMap = new Dictionary<string, Action<SwrveResource>>();
	/// <summary>
	/// Starts true so the first ProcessData with resources present applies them; it stays true
	/// while resources are missing, so later calls retry.
	/// </summary>
	private bool _dataInvalidated = true;

	protected BaseABTestingDataHandler () {
		// do nothing
	}

	public virtual void Init (SwrveSDK swrveSDK) {
		_swrveSDK = swrveSDK;
	}

	public virtual void OnPreDataProcess () {
		// do nothing
	}

	public virtual void OnPostDataProcess () {
		// do nothing
	}
	
	public void ProcessData() {
		if (_dataInvalidated && _swrveSDK.ResourceManager != null && _swrveSDK.ResourceManager.UserResources != null) {
			OnPreDataProcess ();
			OnDataProcess ();
			_dataInvalidated = false;
			OnPostDataProcess ();
		} else {
			// No ab testing data is present yet, use default values
		}
	}

	public virtual void OnDataInvalidated () {
		_dataInvalidated = true;
	}

	protected void MapResourceClass (string resourceClass, Action<SwrveResource> action) {
		// Mapping the same class again replaces the earlier callback.
		_resourceClassToDelegateMap [resourceClass] = action;
	}

	void OnDataProcess () {
		SwrveResourceManager resourceManager = _swrveSDK.ResourceManager;
		
		foreach (KeyValuePair<string, SwrveResource> pair in resourceManager.UserResources) {
			string itemClass = pair.Value.GetResourceClass ();
			if (itemClass == null) {
				continue;
			}

			Action<SwrveResource> action;
			if (_resourceClassToDelegateMap.TryGetValue (itemClass, out action)) {
				action (pair.Value);
			}
		}
	}

	/// <summary>
	/// Splits, trims and drops empty pieces: " a, ,b " with ',' gives ["a", "b"].
	/// </summary>
	protected List<string> ExtractParts (char separator, string attribute) {
		string[] parts = attribute.Split (separator);
		List<string> extractedParts = new List<string> ();
		for (int i = 0; i < parts.Length; ++i) {
			parts [i] = parts [i].Trim ();
			if (!string.IsNullOrEmpty (parts [i])) {
				extractedParts.Add (parts [i]);
			}
		}
		return extractedParts;
	}

	[Conditional("SELLARIA_DEBUG_ON")]
	protected void LogABTesting(string message) {
	}
	
	[Conditional("SELLARIA_DEBUG_ON")]
	protected void LogABTestingWarning(string message) {
	}
}
