using System.Collections;

/// <summary>
/// A configuration record, also used as the attribute bag of every popup: string attributes by
/// name (a missing name reads null) and child definitions by key.
/// </summary>
public class Definition
{
	private string key;
	private int id;
	private Hashtable attributeMap = new Hashtable();
	private Hashtable childObjectMap = new Hashtable();
	
	public Definition(string key)
	{
		this.key = key;
	}
	
	public string Key
	{
		get{return key;}
	}
	
	public int Id
	{
		get{return id;}
		set{id = value;}
	}
	
	public Hashtable AttributeMap
	{
		get{return attributeMap;}
		set{attributeMap = value;}
	}
	
	public Hashtable ChildObjectMap
	{
		get{return childObjectMap;}
	}
	
	public string GetAttributeValue(string attributeKey)
	{
		return (string)attributeMap[attributeKey];
	}
}
