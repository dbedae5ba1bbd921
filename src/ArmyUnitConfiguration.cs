/// <summary>
/// Heroes and summon units: name, Description, icon, hpStatus, attackStatus, rangeStatus.
/// </summary>
public class ArmyUnitConfiguration : Configuration
{
}
