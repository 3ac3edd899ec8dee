/// <summary>
/// One named section of a PlayerProfile. Its saved form is the string Blob, which Serialize writes
/// from the page's values and Deserialize reads back. Unsync marks the page outdated for every
/// provider; a successful save to a provider makes it current there again.
/// </summary>
public abstract class PlayerProfilePage
{
    public string Name;
    public string Blob = string.Empty;

    bool[] _synced = new bool[2];
    int _changeCount;

    /// <summary>How many times the page was unsynced; a save compares it to know the page did not change meanwhile.</summary>
    public int ChangeCount
    {
        get { return _changeCount; }
    }

    public abstract void Serialize();

    public abstract void Deserialize();

    public void Unsync()
    {
        _changeCount++;
        for (int i = 0; i < _synced.Length; ++i)
        {
            _synced[i] = false;
        }
    }

    public bool IsOutdated(PlayerProfile.ProviderTypes provider)
    {
        return !_synced[(int)provider];
    }

    public void MarkSynced(PlayerProfile.ProviderTypes provider)
    {
        _synced[(int)provider] = true;
    }
}
