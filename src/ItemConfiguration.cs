/// <summary>
/// Items: itemType, itemClass, eventTime, icon, name, affectedValue, affectedDuration, upgradePrice.
/// </summary>
public class ItemConfiguration : Configuration
{
}
