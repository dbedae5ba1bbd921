using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One level's settings (bonusRate, coinsLimit, gemsLimit, mpLimit, dropItemLimit, ...) and its
/// limited items (item key to the most drops of it in one play).
/// </summary>
public class LevelDefinition
{
	private Dictionary<string, string> levelSetting = new Dictionary<string, string>();
	private Dictionary<string, string> limitedItem = new Dictionary<string, string>();
	
	public LevelDefinition(Definition levelDef)
	{
		Copy(levelDef, levelSetting);
		Copy((Definition)levelDef.ChildObjectMap["LimitedItem"], limitedItem);
	}
	
	public Dictionary<string, string> LevelSetting
	{
		get{return levelSetting;}
	}
	
	public Dictionary<string, string> LimitedItem
	{
		get{return limitedItem;}
	}
	
	private static void Copy(Definition def, Dictionary<string, string> map)
	{
		foreach (DictionaryEntry entry in def.AttributeMap)
		{
			map[(string)entry.Key] = (string)entry.Value;
		}
	}
}
