/// <summary>
/// Side of a unit.
/// </summary>
public enum UnitOwner
{
	Player,
	Enemy
}
