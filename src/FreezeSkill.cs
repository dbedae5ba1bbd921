/// <summary>
/// Freezes the opponent's skills. The opponent's side runs in the other player's game and no
/// message carries item effects there, so it never applies here and spends no stock.
/// </summary>
public class FreezeSkill : Item
{
}
