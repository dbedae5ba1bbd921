/// <summary>
/// Daily rewards keyed "1" to "7": Cookies and Gems.
/// </summary>
public class GiftConfiguration : Configuration
{
}
