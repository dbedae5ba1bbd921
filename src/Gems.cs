/// <summary>
/// Gems pickup; DropItemsManager adds its affectedValue to the collected gems.
/// </summary>
public class Gems : Item
{
}
