/// <summary>
/// Skills: name and icon.
/// </summary>
public class SpecialAttackConfiguration : Configuration
{
}
