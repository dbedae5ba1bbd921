using System.Collections;
using System.Xml;

/// <summary>
/// Reads a configuration file. Each &lt;d key="..." id="..."&gt; element under the root is a
/// Definition: its other XML attributes are its attributes, an &lt;a k="name"&gt;value&lt;/a&gt;
/// child adds an attribute whose name is not a valid XML name (such as "1"), and a nested
/// &lt;d&gt; is a child definition stored by its key.
/// </summary>
public class DefinitionParser
{
	private ArrayList definitions = new ArrayList();
	private Hashtable definitionMap = new Hashtable();
	
	public DefinitionParser(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			if (node.Name == "d")
			{
				Definition def = Parse((XmlElement)node);
				definitions.Add(def);
				definitionMap[def.Key] = def;
			}
		}
	}
	
	/// <summary>
	/// The top-level definitions in file order.
	/// </summary>
	public ArrayList Definitions
	{
		get{return definitions;}
	}
	
	public Definition GetDefinition(string key)
	{
		return (Definition)definitionMap[key];
	}
	
	public int GetTotalChildren()
	{
		return definitions.Count;
	}
	
	private static Definition Parse(XmlElement element)
	{
		Definition def = new Definition(element.GetAttribute("key"));
		if (element.HasAttribute("id"))
		{
			def.Id = int.Parse(element.GetAttribute("id"));
		}
		foreach (XmlAttribute attribute in element.Attributes)
		{
			if (attribute.Name != "key" && attribute.Name != "id")
			{
				def.AttributeMap[attribute.Name] = attribute.Value;
			}
		}
		foreach (XmlNode node in element.ChildNodes)
		{
			if (node.Name == "a")
			{
				def.AttributeMap[((XmlElement)node).GetAttribute("k")] = node.InnerText;
			}
			else if (node.Name == "d")
			{
				Definition child = Parse((XmlElement)node);
				def.ChildObjectMap[child.Key] = child;
			}
		}
		return def;
	}
}
