using System.Collections.Generic;

namespace Bundlr
{
	/// <summary>
	/// A bundle file named in the dictionary, with its size in bytes.
	/// </summary>
	public interface BundleDescription
	{
		string Name { get; }
		long Size { get; }
	}

	/// <summary>
	/// An asset or a level named in the dictionary, with the bundles that hold it.
	/// </summary>
	public interface ResourceDescription
	{
		string Name { get; }
		bool IsLevel { get; }
		IEnumerable<BundleDescription> Bundles { get; }
	}
}
