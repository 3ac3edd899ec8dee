/// <summary>
/// Booster tile with id "ExtraMovesBooster", the "BoosterMove" sprite and a "+5" label.
/// </summary>
public class MoveBooster : Booster
{
	public override string Id
	{
		get
		{
			return "ExtraMovesBooster";
		}
	}

	public override string SpriteName
	{
		get
		{
			return "BoosterMove";
		}
	}

	public override string QuantityText
	{
		get
		{
			return "+5";
		}
	}
}
