/// <summary>
/// A friend's entry in PageFriends; UploadedToMirror tells whether the server knows the friend.
/// </summary>
public class FriendData : PlayerProfileData
{
    public string Id;
    public string Name;
    public string AvatarImageUrl;
    public bool UploadedToMirror;

    protected override void GrabData()
    {
        Id = Data.GrabString("i", null);
        Name = Data.GrabString("n", null);
        AvatarImageUrl = Data.GrabString("a", null);
        UploadedToMirror = Data.GrabBool("um", false);
    }

    protected override void PutData()
    {
        Data.Put("i", Id);
        Data.Put("n", Name);
        Data.Put("a", AvatarImageUrl);
        Data.Put("um", UploadedToMirror);
    }
}
