/*
 * Loader holds each bundle's size and, for each asset and level, the names of the bundles holding
 * it, with the provider that gives them. LoaderBuilder gathers these through chained calls, and
 * Build hands over its own dictionaries, so later adds to the builder also change that Loader.
 */
using System.Collections.Generic;

namespace Bundlr
{
	/// <summary>
	/// Knows which bundles hold each asset and level, and the provider that gives those bundles.
	/// </summary>
	public class Loader
	{
		private readonly BundleProvider _provider;
		private readonly Dictionary<string, long> _bundles;
		private readonly Dictionary<string, string[]> _assets;
		private readonly Dictionary<string, string[]> _levels;

		internal Loader(BundleProvider provider, Dictionary<string, long> bundles, Dictionary<string, string[]> assets, Dictionary<string, string[]> levels)
		{
			_provider = provider;
			_bundles = bundles;
			_assets = assets;
			_levels = levels;
		}

		public static LoaderBuilder CreateBuilder()
		{
			return new LoaderBuilder();
		}
	}

	public class LoaderBuilder
	{
		private BundleProvider _provider;
		private readonly Dictionary<string, long> _bundles = new Dictionary<string, long>();
		private readonly Dictionary<string, string[]> _assets = new Dictionary<string, string[]>();
		private readonly Dictionary<string, string[]> _levels = new Dictionary<string, string[]>();

		public LoaderBuilder SetBundleProvider(BundleProvider provider)
		{
			// Not checked for null; Build passes whatever was set last.
			_provider = provider;
			return this;
		}

		public LoaderBuilder AddBundle(string name, long size)
		{
			// Assigning through the indexer means a repeated name replaces its earlier entry
			// instead of throwing. AddAsset and AddLevel behave the same way.
			_bundles[name] = size;
			return this;
		}

		public LoaderBuilder AddAsset(string name, string[] bundles)
		{
			_assets[name] = bundles;
			return this;
		}

		public LoaderBuilder AddLevel(string name, string[] bundles)
		{
			_levels[name] = bundles;
			return this;
		}

		public Loader Build()
		{
			return new Loader(_provider, _bundles, _assets, _levels);
		}
	}
}
