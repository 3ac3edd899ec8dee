using System.Collections.Generic;

/// <summary>
/// A profile made of named pages (see PlayerProfilePage), kept by two providers: Local (a file on
/// the device) and Online (the game server). A profile built from its id reads its pages from the
/// Local provider; pages missing there start from their defaults.
/// </summary>
public class PlayerProfile
{
    public enum ProviderTypes
    {
        Local,
        Online
    }

    public delegate void SaveCallback(bool success);

    /// <summary>Version of the page layout this build writes; a profile written by a newer build has a higher one.</summary>
    public const int kSchemaVersion = 1;

    public static PlayerProfileProvider LocalProvider = new PlayerProfileLocalProvider();
    public static PlayerProfileProvider OnlineProvider = new PlayerProfileOnlineProvider();

    public string Id;
    public List<PlayerProfilePage> Pages = new List<PlayerProfilePage>();
    public int SchemaVersion = kSchemaVersion;
    public bool ExistsLocally;

    Dictionary<string, string> _sourceBlobs;
    ProviderTypes _source;
    Dictionary<string, string>[] _providerBlobs = { new Dictionary<string, string>(), new Dictionary<string, string>() };

    public PlayerProfile(string id)
    {
        Id = id;
        _source = ProviderTypes.Local;
        ExistsLocally = PlayerProfileLocalProvider.Read(id, out SchemaVersion, out _sourceBlobs);
        if (!ExistsLocally)
        {
            SchemaVersion = kSchemaVersion;
            _sourceBlobs = new Dictionary<string, string>();
        }
        _providerBlobs[(int)ProviderTypes.Local] = new Dictionary<string, string>(_sourceBlobs);
    }

    /// <summary>
    /// A profile whose pages come from the given blobs, as last read from that provider.
    /// </summary>
    public PlayerProfile(string id, int schemaVersion, Dictionary<string, string> blobs, ProviderTypes source)
    {
        Id = id;
        SchemaVersion = schemaVersion;
        _source = source;
        _sourceBlobs = blobs;
        _providerBlobs[(int)source] = new Dictionary<string, string>(blobs);
    }

    public T AddPage<T>(string name) where T : PlayerProfilePage, new()
    {
        T page = new T();
        page.Name = name;

        string blob;
        bool found = _sourceBlobs.TryGetValue(name, out blob);
        page.Blob = found ? blob : string.Empty;
        page.Deserialize();
        // A page read from a provider is current there, unless reading it changed it.
        if (found && page.IsOutdated(_source))
        {
            page.Serialize();
            if (page.Blob == blob)
            {
                page.MarkSynced(_source);
            }
        }

        Pages.Add(page);
        return page;
    }

    public T GetPage<T>(string name) where T : PlayerProfilePage
    {
        return GetPage(name) as T;
    }

    public PlayerProfilePage GetPage(string name)
    {
        for (int i = 0; i < Pages.Count; ++i)
        {
            if (Pages[i].Name == name)
            {
                return Pages[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The saved form of every page, as it is now.
    /// </summary>
    public Dictionary<string, string> GetBlobs()
    {
        Dictionary<string, string> blobs = new Dictionary<string, string>();
        for (int i = 0; i < Pages.Count; ++i)
        {
            Pages[i].Serialize();
            blobs[Pages[i].Name] = Pages[i].Blob;
        }
        return blobs;
    }

    public void SavePage(PlayerProfilePage page, ProviderTypes provider, SaveCallback callback)
    {
        SavePages(new List<PlayerProfilePage> { page }, provider, callback);
    }

    /// <summary>
    /// Writes the pages to the provider along with what it already holds of the other pages. Each
    /// page becomes current there on success, unless it changed again while the save was under way.
    /// </summary>
    public void SavePages(List<PlayerProfilePage> pages, ProviderTypes provider, SaveCallback callback)
    {
        Dictionary<string, string> blobs = _providerBlobs[(int)provider];
        int[] changes = new int[pages.Count];
        for (int i = 0; i < pages.Count; ++i)
        {
            pages[i].Serialize();
            blobs[pages[i].Name] = pages[i].Blob;
            changes[i] = pages[i].ChangeCount;
        }

        PlayerProfileProvider target = provider == ProviderTypes.Local ? LocalProvider : OnlineProvider;
        target.Save(Id, kSchemaVersion, new Dictionary<string, string>(blobs), delegate(bool success)
        {
            if (success)
            {
                if (provider == ProviderTypes.Local)
                {
                    ExistsLocally = true;
                }
                for (int i = 0; i < pages.Count; ++i)
                {
                    if (pages[i].ChangeCount == changes[i])
                    {
                        pages[i].MarkSynced(provider);
                    }
                }
            }

            if (callback != null)
            {
                callback(success);
            }
        });
    }
}
