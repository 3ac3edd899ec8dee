/// <summary>
/// When a life was last asked of, or sent to, a friend (DateTime ticks), in PageLifeGifting.
/// </summary>
public class LifeGiftingData : PlayerProfileData
{
    public long TimeStamp;

    protected override void GrabData()
    {
        TimeStamp = Data.GrabLong("t", 0);
    }

    protected override void PutData()
    {
        Data.Put("t", TimeStamp);
    }
}
