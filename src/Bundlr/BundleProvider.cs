using UnityEngine;

namespace Bundlr
{
	/// <summary>
	/// Gives the bundles a Loader reads resources from.
	/// </summary>
	public abstract class BundleProvider
	{
		/// <summary>
		/// The loaded bundle, or null when it is not on hand.
		/// </summary>
		public abstract AssetBundle GetBundleSync(string bundleName);
	}
}
