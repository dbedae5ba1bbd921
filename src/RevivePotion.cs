/// <summary>
/// Revive potion: spent by the ReviveManager's offer; pressing it in its slot applies nothing.
/// </summary>
public class RevivePotion : Item
{
}
