/// <summary>
/// Coins pickup; DropItemsManager adds its affectedValue to the collected coins.
/// </summary>
public class Coins : Item
{
}
