/// <summary>
/// Dungeons keyed "1" to "N" in file order; the child "levelConfig" of each maps its stages "1"
/// to "M" to global level numbers.
/// </summary>
public class DungeonConfiguration : Configuration
{
	public int GetTotalDungeons()
	{
		return DefParser.GetTotalChildren();
	}
	
	public int GetTotalStages(int dungeon)
	{
		return GetLevelConfig(dungeon).AttributeMap.Count;
	}
	
	public Definition getDungeonSetting(int dungeon)
	{
		return GetDefinitionByInternalKey(dungeon.ToString());
	}
	
	public int GetStageLevel(int dungeon, int stage)
	{
		return int.Parse(GetLevelConfig(dungeon).GetAttributeValue(stage.ToString()));
	}
	
	private Definition GetLevelConfig(int dungeon)
	{
		return (Definition)getDungeonSetting(dungeon).ChildObjectMap["levelConfig"];
	}
}
