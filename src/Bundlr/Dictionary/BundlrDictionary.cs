/*
 * Keeps a catalogue of bundles (name and size) and resources (assets or levels, each linked to the
 * bundles it needs), and converts it to and from a line-based text format. Serialize writes the
 * bundle lines, a "-" line, the asset lines, another "-" line, then the level lines. In these
 * lines, a resource refers to its bundles by their position in the bundle list. Load parses that
 * text back, AddBundle and AddResource grow the catalogue with name checks, and LoadInto passes
 * everything to a LoaderBuilder.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace Bundlr.Dictionary
{
	public class BundlrDictionary
	{
		private class BundleDescriptionImpl : BundleDescription
		{
			public BundleDescriptionImpl ( string name, long size ) 
			{ 
				_name = name; 
				_size = size; 
			}
			
			private string _name;
			private long _size;
			
			#region BundleDescription implementation
			public string Name { get { return _name; } }
			public long Size { get { return _size; } }
			#endregion
		}
		
		private class ResourceDescriptionImpl : ResourceDescription 
		{
			
			public ResourceDescriptionImpl( string name, bool isLevel, BundleDescriptionImpl[] bundles ) 
			{ 
				_name = name;
				_isLevel = isLevel;
				_bundles = bundles; 
			}

			private string _name;
			private bool _isLevel;
			private BundleDescriptionImpl[] _bundles;
			
			#region ResourceDescription implementation
			public string Name { get { return _name; } }
			public bool IsLevel { get { return _isLevel; } }
			public IEnumerable<BundleDescription> Bundles { get { foreach ( var bundle in _bundles ) yield return bundle; } }
			#endregion
		}
		
		private readonly List<ResourceDescriptionImpl> _resources = new List<ResourceDescriptionImpl>();
		/// <summary>
		/// The order of this list is the on-disk identity of each bundle: PackResource writes
		/// positions from it and UnpackResource reads them back, so bundles must keep their order.
		/// </summary>
		private readonly List<BundleDescriptionImpl> _bundles = new List<BundleDescriptionImpl>();
		
		#region Public API
		// Access
		public IEnumerable<BundleDescription> Bundles { get { foreach ( var bundle in _bundles ) yield return bundle; } }
		public IEnumerable<ResourceDescription> Resources { get { foreach ( var resource in _resources ) yield return resource; } }
		
		// Loading
		public void Load( string content )
		{
			// Example: "ui|2048\n-\nicon|0\n-\nmain|0\n" gives bundle ui of size 2048, asset icon
			// in bundle 0, and level main in bundle 0; the trailing newline leaves an empty last
			// element.
			string[] lines = content.Split('\n');
			int lineNumber = 0;
			string line = lines[lineNumber];
			
			// extract bundles
			{
				while ( line != "-" )
				{
					BundleDescriptionImpl bundle = UnpackBundle(line);
					_bundles.Add(bundle);
					++lineNumber;
					// Stops at the end of input if no "-" line follows the bundles.
					if ( lineNumber == lines.Length ) break;
					line = lines[lineNumber];
				}
			}
			
			// extract assets
			{
				// Skips the "-" separator, which requires one to exist; if the bundles ran to the
				// end of the input, the index is past the array and the next read throws.
				++lineNumber; 
				line = lines[lineNumber];
				while ( line != "-" )
				{
					ResourceDescriptionImpl resource = UnpackAsset(lines[lineNumber]);
					_resources.Add(resource);
					++lineNumber;
					if ( lineNumber == lines.Length ) break;
					line = lines[lineNumber];
				}
			}
			
			// extract levels
			{
				++lineNumber;
				while ( lineNumber < lines.Length ) 
				{
					// Skips empty lines, such as the one left by the final newline that Serialize
					// writes.
					if ( lines[lineNumber].Length > 0 )
					{
						ResourceDescriptionImpl resource = UnpackLevel(lines[lineNumber]);
						_resources.Add(resource);
					}
					++lineNumber;
					if ( lineNumber == lines.Length ) break;
					line = lines[lineNumber];
				}
			}
		}
		
		// Serialization
		public string Serialize()
		{
			var sb = new StringBuilder();
			// Assets are always written before levels, so reloading groups them that way, whatever
			// order they were added in.
			foreach ( var bundle in _bundles ) PackBundle(sb, bundle);
			sb.Append("-\n");
			foreach ( var resource in _resources )
				if ( !resource.IsLevel )
					PackResource(sb, resource);
			sb.Append("-\n");
			foreach ( var resource in _resources )
				if ( resource.IsLevel )
					PackResource(sb, resource);
			return sb.ToString();
		}
		
		// Setting up
		public void LoadInto(LoaderBuilder builder)
		{
			foreach (var bundle in _bundles) builder.AddBundle(bundle.Name, bundle.Size);
			foreach (var resource in _resources)
			{
				List<string> names = new List<string>();
				foreach ( var bundle in resource.Bundles ) names.Add(bundle.Name);
				if ( resource.IsLevel ) builder.AddLevel(resource.Name, names.ToArray());
				else builder.AddAsset(resource.Name, names.ToArray());
			}
		}
		
		// Modification
		public BundleDescription AddBundle( string name, long size )
		{
			BundleDescription bundle = GetBundle(name);
			// Names are unique by exact string match, found by a linear search.
			if ( bundle != null ) throw new Exception( string.Format("Bundle {0} already exists", name) );
			
			bundle = new BundleDescriptionImpl(name, size);
			_bundles.Add(bundle as BundleDescriptionImpl);
			return bundle;
		}
		
		public ResourceDescription AddResource( string name, bool isLevel, string[] bundlenames )
		{
			ResourceDescription resource = GetResource(name);
			if ( resource != null ) throw new Exception ( string.Format("Resource {0} already exists", name) );
			
			// get required bundles
			var bundles = new BundleDescriptionImpl[bundlenames.Length];
			for ( int i = 0 ; i < bundlenames.Length ; ++i ) 
			{
				string bundlename = bundlenames[i];
				BundleDescription bundle = GetBundle(bundlename);
				// Every listed bundle must already be added; on the first missing one this throws,
				// and nothing is added.
				if ( bundle == null ) throw new Exception ( string.Format("Bundle {0} doesn't exist", bundlename) );
				bundles[i] = bundle as BundleDescriptionImpl;
			}
			
			resource = new ResourceDescriptionImpl(name, isLevel, bundles);
			_resources.Add(resource as ResourceDescriptionImpl);
			return resource;
		}
		
		#endregion
		
		private BundleDescription GetBundle(string name)
		{
			foreach ( var bundle in _bundles ) if ( bundle.Name == name ) return bundle;
			return null;
		}
		
		private ResourceDescription GetResource(string name)
		{
			foreach ( var resource in _resources ) if ( resource.Name == name ) return resource;
			return null;
		}
		
		private void PackBundle( StringBuilder sb, BundleDescriptionImpl bundle )
		{
			sb.Append(bundle.Name).Append('|').Append(bundle.Size).Append('\n');
		}
		
		private void PackResource( StringBuilder sb, ResourceDescriptionImpl resource )
		{
			sb.Append(resource.Name);
			foreach ( var bundle in resource.Bundles )
			{
				// Writes the bundle's position in _bundles, which is why Load must read bundles
				// before resources.
				int index = _bundles.IndexOf(bundle as BundleDescriptionImpl);
				sb.Append('|').Append(index);
			}
			sb.Append('\n');
		}
		
		private BundleDescriptionImpl UnpackBundle( string serialized )
		{
			string[] parameters = serialized.Split('|');
			
			string name = parameters[0];
			// A missing field or a non-numeric size makes this throw, so a bundle line must be
			// "name|size".
			long size = Int64.Parse(parameters[1]);
			var bundle = new BundleDescriptionImpl(name, size);
			return bundle;
		}
		
		private ResourceDescriptionImpl UnpackResource( string serialized, bool isLevel )
		{
			string[] parameters = serialized.Split('|');
			
			string name = parameters[0];
			var bundles = new BundleDescriptionImpl[parameters.Length-1];
			
			for ( int i = 1 ; i < parameters.Length ; ++i )
			{
				int bundleIndex = Int32.Parse(parameters[i]);
				// The index is resolved against the bundles already loaded, so an out-of-range
				// index throws.
				var bundle = _bundles[bundleIndex];
				bundles[i-1] = bundle;
			}
			
			var resource = new ResourceDescriptionImpl(name, isLevel, bundles);
			return resource;
		}
		
		private ResourceDescriptionImpl UnpackLevel( string serialized ) { return UnpackResource(serialized, true); }
		private ResourceDescriptionImpl UnpackAsset( string serialized ) { return UnpackResource(serialized, false); }
	}
}
