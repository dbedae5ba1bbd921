/// <summary>
/// A hero unit; its key is its army unit key (Hero1..Hero3).
/// </summary>
public class Hero : Character
{
	public string HeroKey { get { return SummonKey; } }
}
