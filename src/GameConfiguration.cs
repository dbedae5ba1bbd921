/// <summary>
/// The global "game" settings (replay factors of the drop limits).
/// </summary>
public class GameConfiguration : Configuration
{
}
