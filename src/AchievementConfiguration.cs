/// <summary>
/// Achievements.
/// </summary>
public class AchievementConfiguration : Configuration
{
}
