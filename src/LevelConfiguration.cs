/// <summary>
/// Levels keyed "1" to "N": the settings are the level's attributes, its child "LimitedItem"
/// holds the limited drops.
/// </summary>
public class LevelConfiguration : Configuration
{
	public LevelDefinition GetLevel(int level)
	{
		return new LevelDefinition(GetLevelSetting(level));
	}
	
	public Definition GetLevelSetting(int level)
	{
		return GetDefinitionByInternalKey(level.ToString());
	}
}
