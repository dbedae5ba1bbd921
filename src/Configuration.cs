using UnityEngine;

/// <summary>
/// Base of the configuration components on the Manager object. Awake reads the XML file named
/// after the component's class from Resources/Config (e.g. Config/ItemConfiguration.xml).
/// </summary>
public class Configuration : MonoBehaviour
{
	private DefinitionParser defParser;
	
	public DefinitionParser DefParser
	{
		get{return defParser;}
	}
	
	public void Awake()
	{
		TextAsset data = (TextAsset)Resources.Load("Config/" + GetType().Name);
		defParser = new DefinitionParser(data.text);
	}
	
	/// <summary>
	/// Null when no definition has that key.
	/// </summary>
	public Definition GetDefinitionByInternalKey(string internalKey)
	{
		return defParser.GetDefinition(internalKey);
	}
}
