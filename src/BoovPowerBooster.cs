/// <summary>
/// Booster tile with id "BoovPowerBooster", the "BoosterPowerMove" sprite and a " 100%" label.
/// </summary>
public class BoovPowerBooster : Booster
{
	public override string Id
	{
		get
		{
			return "BoovPowerBooster";
		}
	}

	public override string SpriteName
	{
		get
		{
			return "BoosterPowerMove";
		}
	}

	public override string QuantityText
	{
		get
		{
			return " 100%";
		}
	}
}
