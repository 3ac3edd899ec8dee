/// <summary>
/// Booster tile with id "SpawnRainbowsBooster", the "Powerup01" sprite and a "+3" label.
/// </summary>
public class RainbowBooster : Booster
{
	public override string Id
	{
		get
		{
			return "SpawnRainbowsBooster";
		}
	}

	public override string SpriteName
	{
		get
		{
			return "Powerup01";
		}
	}

	public override string QuantityText
	{
		get
		{
			return "+3";
		}
	}
}
