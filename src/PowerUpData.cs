/// <summary>
/// A power-up's entry in PagePowerup: the stock, the first-time-use count and the unlock flag.
/// </summary>
public class PowerUpData : PlayerProfileData
{
    public int Count;
    public int FTUE_Count;
    public bool Unlocked;

    protected override void GrabData()
    {
        Count = Data.GrabInt("c", 0);
        FTUE_Count = Data.GrabInt("f", 0);
        Unlocked = Data.GrabBool("u", false);
    }

    protected override void PutData()
    {
        Data.Put("c", Count);
        Data.Put("f", FTUE_Count);
        Data.Put("u", Unlocked);
    }
}
