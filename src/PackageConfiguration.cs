using System.Collections;

/// <summary>
/// Shop packages keyed by product id: unitType (a BuyUnit name), quantity or qtyCoins/qtyGems,
/// price, icon; LimitedTime ones also give packageType and retentionPeriod (hours after install).
/// </summary>
public class PackageConfiguration : Configuration
{
	public enum PackageType
	{
		LimitedTime
	}
	
	/// <summary>
	/// The packages whose packageType attribute names the type, in file order.
	/// </summary>
	public ArrayList GetPackageListByType(PackageType packageType)
	{
		ArrayList list = new ArrayList();
		foreach (Definition def in DefParser.Definitions)
		{
			if (def.GetAttributeValue("packageType") == packageType.ToString())
			{
				list.Add(def);
			}
		}
		return list;
	}
}
