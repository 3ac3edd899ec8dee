/// <summary>
/// A character's entry in PageCharacters.
/// </summary>
public class CharacterData : PlayerProfileData
{
    public bool Unlocked;

    protected override void GrabData()
    {
        Unlocked = Data.GrabBool("u", false);
    }

    protected override void PutData()
    {
        Data.Put("u", Unlocked);
    }
}
