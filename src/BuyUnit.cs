/// <summary>
/// Currency of a price or package; Both is a gems and coins bundle.
/// </summary>
public enum BuyUnit
{
	Coins,
	Gems,
	Cookies,
	Both
}
