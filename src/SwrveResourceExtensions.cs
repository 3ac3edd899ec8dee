/*
 * Adds helpers that read attributes from a Swrve resource, treating a blank value or the #DEFAULT#
 * marker as absent and returning the given default and false in that case. GetUid and
 * GetResourceClass return null in that case.
 */
using System;
using Swrve.ResourceManager;

public static class SwrveResourceExtensions {
	public static string GetUid (this SwrveResource res) {
		string uid;
		if (res.TryGetAttribute ("uid", (string)null, out uid)) {
			return uid;
		}
		return null;
	}
	
	public static string GetResourceClass (this SwrveResource res) {
		string itemClass;
		if (res.TryGetAttribute ("item_class", (string)null, out itemClass)) {
			return itemClass;
		}
		return null;
	}
		
	public static bool TryGetAttribute<T> (this SwrveResource res, string key, T defaultValue, out T value) {
		// The value is checked as text first, and only then read as T.
		string attribute = res.GetAttribute<string> (key, string.Empty).Trim ();
		if (string.IsNullOrEmpty (attribute) || attribute == BaseABTestingDataHandler.kDefaultValue) {
			value = defaultValue;
			return false;
		} else {
			value = res.GetAttribute<T> (key, defaultValue);
			return true;
		}
	}
}
