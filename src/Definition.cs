using System.Collections;
using System.Collections.Specialized;

/// <summary>
/// A configuration record, also used as the attribute bag of every popup: string attributes by
/// name (a missing name reads null) and child definitions by key.
/// </summary>
public class Definition
{
	private string key;
	private int id;
	private Hashtable attributeMap = new Hashtable();
	private OrderedDictionary childObjectMap = new OrderedDictionary();
	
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
	
	public OrderedDictionary ChildObjectMap
	{
		get{return childObjectMap;}
	}
	
	public string GetAttributeValue(string attributeKey)
	{
		return (string)attributeMap[attributeKey];
	}
}
