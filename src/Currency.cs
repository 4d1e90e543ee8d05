
/// <summary>
/// Currency kinds as the analytics events number them (0 soft, 1 hard, as Menu logs them).
/// </summary>
public class Currency
{
	public enum CurrencyType
	{
		WARCASH = 0,
		BANK = 1
	}
}
