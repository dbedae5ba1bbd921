/*
 * Applies the items a player activated before a battle and routes game events to them. Awake turns
 * each BeforeGame key in the profile's activated list into an Item component on a shared holder
 * object, deducts one from its stock and saves. It then calls RefreshItemDict, which groups every
 * Item component on the holder by its eventTime attribute. ItemEventListener hands each event to
 * the items registered for it. UseSlotItem and TriggerItemEffect add an item component on demand
 * and fire it with PlayerPressItem, but only UseSlotItem checks and spends stock.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Item manager.
/// </summary>
public class ItemManager : MonoBehaviour {
	
	private ItemConfiguration itemConfig;
	private Dictionary<GameEventType, List<Item>> activitedItemDict;
	/// <summary>
	/// Refers to the profile's own InGameItemQty dictionary, so decrements here change the
	/// profile's counts.
	/// </summary>
	private Dictionary<string, int> slotItemQty;
	private GameObject itemParentObject;
	private int collectedCoin;
	private UserProfile userProfile;
	/// <summary>
	/// Keys of items active this battle; RefreshItemDict appends on every call, so repeated calls
	/// add duplicates.
	/// </summary>
	private List<string> activitedBuffKeys;
	
	public bool tutorialMode;
	
	public int CollectedCoin{
		get{
			return collectedCoin;
		}
		
		set{
			collectedCoin = value;
		}
	}
	
	public List<string> ActivitedBuffKeys{
		get{
			return activitedBuffKeys;
		}	
	}
	
	// Use this for initialization
	public void Awake () {
		itemConfig = Manager.ItemConfig;
		collectedCoin = 0;
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		activitedBuffKeys = new List<string>();
		if(tutorialMode == true)
			activitedBuffKeys.Add("CI09_LuckyPotion");
		
		// The holder is found by name or created under this object, and every item component is
		// added to it.
		if (itemParentObject == null) {
			itemParentObject = GameObject.Find("ActivitedItem");
			
			if (itemParentObject == null) {			
				itemParentObject = new GameObject("ActivitedItem");
				itemParentObject.transform.parent = transform;				
			}
		}		
		
		slotItemQty = userProfile.InGameItemQty;
		
			List<string> activitedItemList = userProfile.ActivatedItem;
			
			// A failing item is skipped alone; the others still act and the stock is saved.
			for (int ii=0; ii<activitedItemList.Count; ii++) {
				try {
				Definition itemDef = itemConfig.GetDefinitionByInternalKey(activitedItemList[ii]);
				string itemType = itemDef.GetAttributeValue("itemType");
				ItemType activitedItemType = (ItemType)Enum.Parse(typeof(ItemType),itemType);
				if (activitedItemType == ItemType.BeforeGame){
					
					string[] parts = activitedItemList[ii].Split('_');				

					// The component type is named by the key's second underscore-separated part,
					// e.g. CI09_LuckyPotion gives LuckyPotion, unless itemClass overrides it. A
					// key without an underscore throws and is skipped.
					string itemClass = parts[1];
					
					if (itemDef.AttributeMap.ContainsKey("itemClass")){
						itemClass = (string)itemDef.AttributeMap["itemClass"];
					}
						
					// Type.GetType resolves the name as given, and AddComponent attaches a new
					// instance each time, so two activations of one key yield two components.
					Item item = (Item)itemParentObject.AddComponent(System.Type.GetType(itemClass));

					item.ItemDef = itemDef;

					// Stock is deducted once per applied item and saved a single time after the
					// loop.
					userProfile.BeforeGameItemQty[itemDef.Key] -= 1;
				}				
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.Log("** EXCEPTION " + e.Message);
				}
			}
			
			userProfile.SaveBeforeGameItemQty();
        RefreshItemDict();
	}
	
	public void RefreshItemDict () {
		activitedItemDict = new Dictionary<GameEventType, List<Item>>();
		// The dictionary is reset first, so in tutorial and both PVP modes it stays empty and
		// ItemEventListener does nothing.
		if(tutorialMode == true || userProfile.GameMode == GamePlayMode.PVP || userProfile.GameMode == GamePlayMode.FakePVP) return;
		Item[] items = itemParentObject.GetComponents<Item>();
		
		for (int ii=0; ii<items.Length; ii++) {
			// eventTime must name a GameEventType member, otherwise Enum.Parse throws and the
			// refresh stops.
			GameEventType gameEventType = (GameEventType)Enum.Parse(typeof(GameEventType),items[ii].ItemDef.GetAttributeValue("eventTime"));
			
			List<Item> targetList = null;
			
			if (!activitedItemDict.TryGetValue(gameEventType, out targetList)) {
				targetList = new List<Item>();
				targetList.Add(items[ii]);	
				activitedItemDict.Add(gameEventType, targetList);
			}
			else {
				targetList.Add(items[ii]);
				activitedItemDict[gameEventType] = targetList;
			}
			
			activitedBuffKeys.Add(items[ii].ItemDef.Key);
			//Remove activated item
			userProfile.ActivatedItem.Remove(items[ii].ItemDef.Key);
		}
	}

	public void ItemEventListener(GameEventType eventType, System.Object sender, Hashtable args) {
		
			List<Item> targetList = null;
			
			// Events with no registered items are ignored.
			if (activitedItemDict.TryGetValue(eventType, out targetList))
			{
				// A failing item is skipped alone; the others still act on the event.
				foreach (Item item in targetList)
				{
					try {
					item.TriggerEffect(eventType, args);
					}
					catch (System.Exception e)
					{
						UnityEngine.Debug.Log("** EXCEPTION " + e.Message +", eventType : "+eventType);
					}
				}
			}
	}
	
	public bool UseSlotItem(string key){
		return UseSlotItem(key, new Hashtable(){
		                                  
		                                        });
	}
	
	public bool UseSlotItem(string key, Hashtable hashTable)
	{
		Definition itemDef = itemConfig.GetDefinitionByInternalKey(key);		
				
		Item item = null;
		
		// Needs at least one in stock; a key absent from slotItemQty makes the indexer throw
		// rather than return false.
		if (slotItemQty[itemDef.Key] - 1 < 0) {
			return false;
		}
		
		string[] parts = key.Split('_');				

		string itemClass = parts[1];
		
		// 如果有設定 itemClass，則以此為主
		if (itemDef.AttributeMap.ContainsKey("itemClass")){
			itemClass = (string)itemDef.AttributeMap["itemClass"];
		}
		
		// The component is added before the effect is known to succeed and stays on the holder
		// either way, so a later RefreshItemDict would register it too.
		item = (Item)itemParentObject.AddComponent(System.Type.GetType(itemClass));	
		item.ItemDef = itemDef;
		
		if(item.TriggerEffect(GameEventType.PlayerPressItem, hashTable))	{
			// Stock is spent only when TriggerEffect reports success.
			slotItemQty[itemDef.Key] -= 1;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same flow as UseSlotItem, but with no stock check and no deduction.
	/// </summary>
	public bool TriggerItemEffect(string key){
		Debug.Log("TriggerItemEffect:"+key);
		Definition itemDef = itemConfig.GetDefinitionByInternalKey(key);		
				
		Item item = null;
		string[] parts = key.Split('_');

		string itemClass = parts[1];
		
		// 如果有設定 itemClass，則以此為主
		if (itemDef.AttributeMap.ContainsKey("itemClass")){
			itemClass = (string)itemDef.AttributeMap["itemClass"];
		}
		
		item = (Item)itemParentObject.AddComponent(System.Type.GetType(itemClass));	
		item.ItemDef = itemDef;
	
		if(item.TriggerEffect(GameEventType.PlayerPressItem, new Hashtable()))	{
			return true;
		}
		
		return false;
	}
}
