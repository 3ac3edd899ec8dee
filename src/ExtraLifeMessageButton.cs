/// <summary>
/// Inbox button of a gifted life that did not fit when it was given; a tap takes it once there is
/// room.
/// </summary>
public class ExtraLifeMessageButton : MessageButton
{
	protected override void OnClick()
	{
		base.OnClick();
		CollectLife();
	}
}
