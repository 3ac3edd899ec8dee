/// <summary>
/// Moves a profile saved by an older version of the game into the current profile storage. Answers
/// whether anything was migrated.
/// </summary>
public static class PersistentDataMigrator
{
    public static bool MigratePreWWRProfile()
    {
        // No save layout older than PlayerProfileLocalProvider's is known here, so there is
        // nothing to migrate.
        return false;
    }
}
