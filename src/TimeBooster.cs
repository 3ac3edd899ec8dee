/// <summary>
/// Booster tile with id "ExtraTimeBooster", the "BoosterTime" sprite and a "+30" label.
/// </summary>
public class TimeBooster : Booster
{
	public override string Id
	{
		get
		{
			return "ExtraTimeBooster";
		}
	}

	public override string SpriteName
	{
		get
		{
			return "BoosterTime";
		}
	}

	public override string QuantityText
	{
		get
		{
			return "+30";
		}
	}
}
