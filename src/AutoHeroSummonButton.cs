/// <summary>
/// The hero's summon button under "AutoHeroControl".
/// </summary>
public class AutoHeroSummonButton : SummonButton
{
}
