/// <summary>
/// Environment units of the stages.
/// </summary>
public class EnvUnitConfiguration : Configuration
{
}
