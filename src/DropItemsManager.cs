/*
 * Decides, spawns and tallies loot when a character dies. Outside replays, DropItem first drops
 * every guaranteed item through ProcessForceDrop. Otherwise it rolls one basic item such as Coins,
 * Gems or MP against per-level quantity caps. If that fails, it rolls over the character's item
 * list, limited by a per-level item count and per-key thresholds. StartDropItem updates those
 * counters, loads a template prefab and runs the CloneItem coroutine, which releases the copies
 * one by one; each spawned Item reports pickup to ItemPicked, whose totals SavePickedItem and
 * SavePickedCoins write to the selected profile. Start must run first, as it builds every limit,
 * counter and list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Drop items management.
/// </summary>
public class DropItemsManager : MonoBehaviour {
	private const string RESOURCE_ITEM_DIR = "Prefabs/Item/";	
	private const string KEY_COINS_LIMIT = "coinsLimit";
	private const string KEY_GEMS_LIMIT = "gemsLimit";
	private const string KEY_MP_LIMIT = "mpLimit";
	private const string KEY_CI_ITEM_LIMIT = "dropItemLimit";
	private const string KEY_ITEM_PROB = "prob";
	private const string KEY_ITEM_QTY = "quantity";
    /// <summary>
    /// Base number of passes RandomItem makes over the item list; BonusRound is added to it.
    /// </summary>
    private const int DROP_ROUND = 1;
	
	[SerializeField]
	private Transform itemParent;
	[SerializeField]
	private Vector2 itemRandomRangeX = new Vector2(-1.6f,0.2f);
	
	private Hero hero;
	
	// 拿到設定檔
	private ItemConfiguration itemConfig;
	private LevelConfiguration levelConfig;
	

	// 用來判斷掉落物數量限制變數
	private EnvManager envManager;
	
	// 紀錄掉落物資訊用的 Dictionary，Key 是 Item DefinitionKey
	private LevelDefinition levelDef;
	/// <summary>
	/// Per-key count of random, non-basic drops this round, which ValidToDrop compares with the
	/// level's LimitedItem thresholds.
	/// </summary>
	private Dictionary<string, int> dropItemSummary;
	
	private List<string> pickedList;	
	private bool autoCollect;
	
	protected float bonusRate = 1f;
	/// <summary>
	/// Added to DROP_ROUND as the RandomItem pass count. The loop test compares floats, so 0.5
	/// gives two passes, just as 1 does.
	/// </summary>
	float bonusRound = 0f;
	
	/// <summary>
	/// Running totals checked against dropLimit: basic keys grow by their drop quantity, other
	/// items grow by one under KEY_CI_ITEM_LIMIT, and forced drops add nothing.
	/// </summary>
	Dictionary<string, int> dropCounter;
	Dictionary<string, int> dropLimit;
	private int collectedCoins = 0;
	private int collectedGems = 0;
	
	public List<string> PickedList{
		get{
			return pickedList;
		}
	}
	
	public int CollectedCoins {
		get {
			return collectedCoins;
		}
	}
	
	public int CollectedGems {
		get {
			return collectedGems;
		}
	}
	
	public float BonusRound {
		get {
			return bonusRound;
		}
		set {
			bonusRound = value;
		}
	}
	
	public bool AutoCollect{
		get{
			return autoCollect;
		}
		set{
			autoCollect= value;
		}
	}
		
	public void Start(){
		// 拿到設定檔資訊 
		itemConfig =		Manager.ItemConfig;
		levelConfig = Manager.LevelConfig;
		
		// 取得環境管理 (EnvManager) 元件
		envManager = gameObject.GetComponent<EnvManager>();
		
		LevelDefinition bonusLevelDef = Manager.LevelConfig.GetLevel(LevelManager.CurrentLevel);
		if (bonusLevelDef.LevelSetting.ContainsKey("bonusRate")) {
			// Parsed with the invariant culture so a value like 1.5 reads the same under any
			// locale; without the key the rate stays 1.
			bonusRate = float.Parse(bonusLevelDef.LevelSetting["bonusRate"], CultureInfo.InvariantCulture);
		}			
		
        // Taken from UnitManager's summoned hero only when not already set; CloneItem hands it to
        // auto-collect.
        if (hero == null) {
            UnitManager unitManager = gameObject.GetComponent<UnitManager>();
            hero = unitManager.SummonedHero;
        }

        levelDef = levelConfig.GetLevel(LevelManager.CurrentLevel);
		// 初始化掉落物數量限制
		
		dropLimit = new Dictionary<string, int>();
		
		// In a replay each limit is scaled by a factor from the game config; otherwise every
		// factor stays 1.
		float coinsLimitReplayFactor = 1f;
		float gemsLimitReplayFactor = 1f;
		float mpLimitReplayFactor = 1f;
		float itemsLimitReplayFactor = 1f;
		
		// 判斷是否為 Replay
		Definition defGameConfig = Manager.GameConfig.GetDefinitionByInternalKey("game");
		if (Manager.UserProfileManager.GetSelectedProfile().IsReplay()) {
			coinsLimitReplayFactor = float.Parse((string)defGameConfig.AttributeMap["coinsLimitReplayFactor"], CultureInfo.InvariantCulture);
			gemsLimitReplayFactor = float.Parse((string)defGameConfig.AttributeMap["gemsLimitReplayFactor"], CultureInfo.InvariantCulture);
			mpLimitReplayFactor = float.Parse((string)defGameConfig.AttributeMap["mpLimitReplayFactor"], CultureInfo.InvariantCulture);
			itemsLimitReplayFactor = float.Parse((string)defGameConfig.AttributeMap["itemsLimitReplayFactor"], CultureInfo.InvariantCulture);
		}
		
		// The product is truncated toward zero, e.g. a coins limit of 45 with factor 0.5 gives 22.
		// DropItem indexes these entries with the rolled basic key, so basic item keys are
		// expected to be Coins, Gems or MP.
		dropLimit.Add("Coins", (int)(int.Parse(levelDef.LevelSetting[KEY_COINS_LIMIT]) * coinsLimitReplayFactor));
		dropLimit.Add("Gems", (int)(int.Parse(levelDef.LevelSetting[KEY_GEMS_LIMIT]) * gemsLimitReplayFactor));
		dropLimit.Add("MP", (int)(int.Parse(levelDef.LevelSetting[KEY_MP_LIMIT]) * mpLimitReplayFactor));
		dropLimit.Add(KEY_CI_ITEM_LIMIT, (int)(int.Parse(levelDef.LevelSetting[KEY_CI_ITEM_LIMIT]) * itemsLimitReplayFactor));

		dropCounter = new Dictionary<string, int>();
		
		dropCounter.Add("Coins", 0);
		dropCounter.Add("Gems", 0);
		dropCounter.Add("MP", 0);
		dropCounter.Add(KEY_CI_ITEM_LIMIT, 0);
		
		// 初始化紀錄掉落物的 Dictionary
		dropItemSummary = new Dictionary<string, int>();

		// 初始化存放本回合拾獲之掉落物Array
		pickedList = new List<string>();
	}
		
		// 掉落物觸發方式
	public void DropItem(object sender){
        // The is-test is false for null, so any sender that is not a Character, null included, is
        // ignored.
        if (!(sender is Character) || sender == null) {
            return;
        }
		Character deadCharacter = (Character)sender;
		Dictionary<string, float> droppableItem = new Dictionary<string, float>();
		
		if (deadCharacter != null) {
            if (deadCharacter.ItemList != null) {
                droppableItem = deadCharacter.ItemList;	
            }
		}
		
		bool forceDrop = false;
		// Replays never force drops. Otherwise every guaranteed item drops at once, and if any
		// did, the random roll is skipped for this death.
		if (Manager.UserProfileManager.GetSelectedProfile().IsReplay()){
			forceDrop = false;
		}else{
			forceDrop = ProcessForceDrop(deadCharacter);
				
		}
		if (!forceDrop){
			string dropItemKey = RandomBasicItem(deadCharacter);
			// A basic roll is discarded when its quantity would push the counter past the limit:
			// with limit 30, counter 25 and quantity 10, the test 30 < 35 holds, so the item-list
			// roll is tried instead.
			if (dropItemKey != null 
				&& dropLimit[dropItemKey] < dropCounter[dropItemKey] + int.Parse(deadCharacter.BasicItemDict[dropItemKey][KEY_ITEM_QTY])){
				dropItemKey = null;
			}
			// The item-list roll happens only while fewer items than the level's item limit have
			// dropped.
			if (dropItemKey == null && dropLimit[KEY_CI_ITEM_LIMIT] > dropCounter[KEY_CI_ITEM_LIMIT]){
				dropItemKey = RandomItem(droppableItem);
			}
			if (dropItemKey == null) {
				return; 
			}
			
			// isBasicItem tells StartDropItem to read the quantity from BasicItemDict and to
			// charge the basic counter rather than the item limit.
			StartDropItem(deadCharacter, dropItemKey,deadCharacter.BasicItemDict != null && deadCharacter.BasicItemDict.ContainsKey(dropItemKey),false);
			
		}
			
	}
	
	
	// 開始掉落物掉落程序
	private void StartDropItem(Character deadChar, string dropItemKey, bool isBasicItem, bool isForceDrop){
		
		// Keys in this list are logged and never spawned; the return comes before any counting, so
		// they leave counters and summary untouched.
		string[] pvpItemArray = { 						
			"CI20_EPPotion",
			"CI21_FreezeMP",
			"CI22_SummonCoolDown",
			"CI23_SkillSpeedUp",
			"CI24_FreezeSkill",
			"CI25_SpeedPotion"};
			
			
		List<string> pvpItemList = new List<string>(pvpItemArray);
		if (pvpItemList.Contains(dropItemKey)){
			Debug.Log("!!!!!PVP ITEM DETECTED, NOT DROPPING!!!!!  dropItemKey: " + dropItemKey);
			return;
		}
		
		try {
			
			Definition itemDef = itemConfig.GetDefinitionByInternalKey(dropItemKey);
			
			if(dropItemKey == "Coins")
			{
				int coinValue = int.Parse(deadChar.BasicItemDict[dropItemKey][KEY_ITEM_QTY]);
				coinValue = Mathf.Min(Mathf.CeilToInt(coinValue / 200), 2) + 1;				
			}
			
			// A non-basic item spawns once. A basic item spawns its configured quantity and its
			// affectedValue is set to 1, so a drop of five coins becomes five pickups worth one
			// coin each.
			int dropItemCount = 1;
			if (isBasicItem) {
				dropItemCount = int.Parse(deadChar.BasicItemDict[itemDef.Key][KEY_ITEM_QTY]);
				// 將基本掉落物設為 1，Clone 時可單次生成多個
				itemDef.AttributeMap["affectedValue"] = 1.ToString();
				if (!isForceDrop){
					dropCounter[itemDef.Key] += dropItemCount;
				}
			} else {		// 非基本掉落物需判斷是否超過當回合掉落限制
				// Only random drops count toward the item limit and the per-key summary; forced
				// drops bypass both.
				if (!isForceDrop){
					dropCounter[KEY_CI_ITEM_LIMIT] += 1;
					if(dropItemSummary.ContainsKey(dropItemKey)){
						dropItemSummary[dropItemKey] += 1;
					}
					else{
						dropItemSummary.Add(dropItemKey, 1);
					}
				}
			}
			
			// 複製物件前先載入 (以判斷是 Coins，Gems，還是其他道具)
			GameObject itemInstance = LoadItemResource(null, itemDef);
			if (itemInstance != null){
				itemInstance.transform.position = deadChar.transform.position;	
				StartCoroutine(CloneItem(itemInstance, itemDef, deadChar.transform.position, dropItemCount));
				Debug.Log("drop item : " + itemDef.Key + " " + itemInstance.name);
			}
			else{
				UnityEngine.Debug.Log("Fail to load drop item resource, " + itemDef.Key);
			}
		}
		catch (System.Exception e)
		{
			// Any exception, such as a missing lookup key or a failed parse, is logged and the
			// drop is abandoned; counter changes made before it stay.
			Debug.Log("Fail to load drop item  " + e.Message);
		}
		
	}
	
	/// <summary>
	/// Releases times copies of the template, spaced so the burst lasts about half a second, e.g.
	/// times 5 waits 0.1 s before each. Copies take the template name plus 000, 001 and so on, sit
	/// at z -2 and use the drop height as their floor. Each is also clamped into the map's x range
	/// and, with autoCollect on, sent straight to the hero.
	/// </summary>
	private IEnumerator CloneItem(GameObject itemInstance, Definition itemDef, Vector3 startPos, int times)
	{	
		// !!! Clone 來的物件名稱也要帶入編號以利搜尋		
		string itemName = itemInstance.name;
		
		GameObject sourceItem = itemInstance;
		sourceItem.gameObject.transform.position = startPos;
		sourceItem.gameObject.SetActive(false);

		for (int i = 0; i < times; ++i)
		{	
			yield return new WaitForSeconds((0.5f / times)); // 連續掉落的速度

			//clone出來的item應該讓他自由射出
			GameObject cloneItem = LoadItemResource(sourceItem, itemDef);
			
			cloneItem.name = itemName + i.ToString("000");
			Vector3 randomPos = startPos;
			randomPos.z = -2f;
			cloneItem.transform.position = randomPos;
			cloneItem.gameObject.SetActive(true);
			cloneItem.GetComponent<Item>().FloorHeight = startPos.y;
			envManager.BoundInMap(cloneItem);
			if(autoCollect)cloneItem.GetComponent<Item>().SentAutoCollect(hero, autoCollect);
			
		}
		
		Destroy(sourceItem);
	}
	
	/*處理撿到道具後的行為*/
	private void ItemPicked(Item sender){
		// Exact type comparison: a subclass of Coins or Gems is not counted as money and goes to
		// pickedList instead.
		if(sender.GetType() == typeof(Coins)){
			collectedCoins += (int)sender.affectedValue;
			Debug.Log("Coins collected =  " + collectedCoins + "(" + (int)sender.affectedValue +")");
		}
		else if(sender.GetType() == typeof(Gems)){
			collectedGems += (int)sender.affectedValue;
			Debug.Log("Gems collected =  " + collectedGems + "(" + (int)sender.affectedValue +")");
		}
		else{
			string itemKey = sender.ItemDef.Key;		
			// Every pickup appends its key, duplicates included, and each entry adds one unit in
			// SavePickedItem.
			pickedList.Add(itemKey);
			Debug.Log("item Picked " + itemKey);
		}
	}
	
	// 載入道具资源
	public GameObject LoadItem(Definition itemDef)
	{
		return LoadItemResource(null, itemDef);
	}

	/// <summary>
	/// With no source, picks a prefab path from the definition, then loads and instantiates it;
	/// with a source, clones that object. Either way the copy is parented under itemParent, gets
	/// the definition attached and reports pickups to ItemPicked. If it has a Rigidbody, it is
	/// launched upward at 3 with a random sideways speed from itemRandomRangeX.
	/// </summary>
	public GameObject LoadItemResource(GameObject sourceObject, Definition itemDef)
    {		
		GameObject itemInstance = sourceObject;
		
		string resourcePath = null;

        try
        {
			if (itemInstance == null) { // 沒有指定 Prefab，從 Resource 內讀取

				// 載入 Prefab 之前先判斷是否設定 resourceName
				resourcePath = RESOURCE_ITEM_DIR + "/" + itemDef.Key;
				
				// A hidden value other than "0" loads the Present prefab. Otherwise resourceName
				// wins, and failing that the part of the key before the first underscore names the
				// prefab, e.g. CI09_LuckyPotion loads Prefabs/Item/CI09.
				if (itemDef.AttributeMap.ContainsKey("hidden") 
					&& ((string)itemDef.AttributeMap["hidden"]) != "0"){
					resourcePath = RESOURCE_ITEM_DIR + "Present";
				} else {
					if (itemDef.AttributeMap.ContainsKey("resourceName")){ // 掉落戰場的道具只看 resourceName
						resourcePath = RESOURCE_ITEM_DIR + itemDef.AttributeMap["resourceName"];
					}
					else{	// 海灘道具還是看物品代號格式
						string[] parts = itemDef.Key.Split('_');
						if (parts.Length > 1){
							resourcePath = RESOURCE_ITEM_DIR + parts[0];
						}
					}
				}
			 
				itemInstance = (GameObject)Instantiate(Resources.Load(resourcePath, typeof(GameObject)));
			}
			else{		// 由已存在的物件 clone

				itemInstance = Instantiate(sourceObject) as GameObject;
		
			}

			// 掉落物除了受 Event 機制觸發，以 RestKit 讀進來的值需作為 AttributeMap 放入物件
			// 之所以不直接覆寫 Prefab 與讀取值，是考量到若干 Item 有不同可變參數
			// ex : 不同顏色的蘋果，恢復的生命值不同，但皆為同一個 ItemDefinition.Key
			// 故直接掛載 Definition 到物件上
			itemInstance.transform.parent = itemParent;
			Item newItem = itemInstance.GetComponent<Item>();
			newItem.ItemDef = itemDef;
			
			string appearAttributeKey = "appearDuration";

			if (itemDef.AttributeMap.ContainsKey(appearAttributeKey)){

			}
			
			newItem.itemPickEvent +=  new ItemPickHandler(ItemPicked);

			if(itemInstance.GetComponent<Rigidbody>()){
				itemInstance.GetComponent<Rigidbody>().isKinematic = false;
				itemInstance.GetComponent<Rigidbody>().useGravity = true;
				itemInstance.GetComponent<Rigidbody>().WakeUp();
				itemInstance.GetComponent<Rigidbody>().velocity = new Vector3(Random.Range(itemRandomRangeX.x, itemRandomRangeX.y), 3f,0);	
			}

		}
		catch(System.Exception e)
        {
			Debug.Log(resourcePath);
            Debug.Log("** EXCEPTION " + e.Message);
        }
		return itemInstance;
    }
	
	
	/// <summary>
	/// Gathers keys whose probability is at least 1 from both BasicItemDict and ItemList and drops
	/// each at once with isForceDrop set, so no limit or counter applies. A key present in both
	/// collections drops twice. Returns whether anything dropped.
	/// </summary>
	private bool ProcessForceDrop(Character deadChar){
		
		List<string> forceDropItemList = new List<string>();
		
		if (deadChar.BasicItemDict != null) {
		foreach(KeyValuePair<string, Dictionary<string, string>> basicItem in deadChar.BasicItemDict){
			if (float.Parse(basicItem.Value[KEY_ITEM_PROB], CultureInfo.InvariantCulture) >= 1){
				forceDropItemList.Add(basicItem.Key);
			}
		}
		}
		if (deadChar.ItemList != null) {
		foreach(KeyValuePair<string, float> dropItem in deadChar.ItemList){
			if (dropItem.Value >= 1){
				forceDropItemList.Add(dropItem.Key);
			}
		}
		}
		
		for (int i=0; i<forceDropItemList.Count; i++){
			Debug.Log("forceDropItemList  " + forceDropItemList[i]);
			StartDropItem(deadChar,forceDropItemList[i], deadChar.BasicItemDict != null && deadChar.BasicItemDict.ContainsKey(forceDropItemList[i]),true);
		}
		
		return forceDropItemList.Count > 0;
	}
	
		/// <summary>
		/// Treats BasicItemDict as consecutive probability ranges and returns the key whose range
		/// holds the roll. With Coins 0.5 then Gems 0.2, a roll of 0.6 misses [0, 0.5) and hits
		/// [0.5, 0.7), giving Gems; a roll of 0.8 gives null. Dictionary enumeration order decides
		/// which key owns which range.
		/// </summary>
		private string RandomBasicItem(Character deadCharacter){
		Utils.SeedRandomizer();
		float diceRoll = UnityEngine.Random.Range(0.0f, 1.0f);
		float bottom = 0;
			
			if (deadCharacter.BasicItemDict == null) {
				return null;	
			}
		
		foreach(KeyValuePair<string, Dictionary<string, string>> dropBasicItem in deadCharacter.BasicItemDict){
			float ceiling = bottom + float.Parse(dropBasicItem.Value[KEY_ITEM_PROB], CultureInfo.InvariantCulture);
			if (diceRoll < ceiling) {
				return dropBasicItem.Key;
			}
			else {
				bottom += float.Parse(dropBasicItem.Value[KEY_ITEM_PROB], CultureInfo.InvariantCulture);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same range walk over the item list, with two differences. A hit that fails ValidToDrop does
	/// not advance bottom, so the next key's range also holds the roll: A 0.3, B 0.3, roll 0.1 with
	/// A invalid returns B. Also, bottom keeps growing across passes: with A 0.3, B 0.1 and roll
	/// 0.5, pass one misses, but pass two hits A at [0.4, 0.7).
	/// </summary>
	private string RandomItem (Dictionary<string, float> droppableItem)
	{		
		
		Utils.SeedRandomizer();
		float diceRoll = UnityEngine.Random.Range(0.0f,1.0f);
		float bottom = 0;
		for(int ii = 0; ii < DROP_ROUND + bonusRound; ii ++)
		{
			foreach (string key in droppableItem.Keys)			
			{
				float ceiling = bottom + droppableItem[key];
				
				if (diceRoll < ceiling)
				{
					if(ValidToDrop(key))	return key;
				}
				else
				{
					bottom += droppableItem[key];
				}
			}
		}
		
		return null;
				
	}
	
	/// <summary>
	/// An item may drop only if the level lists it with a positive threshold and fewer than that
	/// many have dropped: threshold 2 with two already recorded returns false.
	/// </summary>
	private bool ValidToDrop(string dropItemKey)
	{
		if(!levelDef.LimitedItem.ContainsKey(dropItemKey)) return false;
		int threshold = int.Parse(levelDef.LimitedItem[dropItemKey]);
		if(threshold <= 0)	return false;
		if(dropItemSummary.ContainsKey(dropItemKey) && threshold <= dropItemSummary[dropItemKey]) return false;
		return true;
	}
	
	/// <summary>
	/// Each picked key adds one to InGameItemQty if listed there, else to BeforeGameItemQty; keys
	/// in neither are ignored. Gems are added here and coins in SavePickedCoins. Nothing is cleared
	/// afterwards, so a second call adds the same amounts again.
	/// </summary>
	public void SavePickedItem()
	{
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		
		foreach(string key in pickedList){
			Debug.Log("SavePickedItem - " + key);
			if (userProfile.InGameItemQty.ContainsKey(key)){
				userProfile.InGameItemQty[key] += 1;
			}else if (userProfile.BeforeGameItemQty.ContainsKey(key)){
				userProfile.BeforeGameItemQty[key] += 1;
			}
		}
		userProfile.Gems += CollectedGems;
	}
	
	public void SavePickedCoins()
	{
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();

		userProfile.Coins += CollectedCoins;
	}
	
	/// <summary>
	/// Builds a comma-separated icon list: picked items with icons a and b plus three gems, with
	/// addGems set, give a,b,cookie_big,cookie_big,cookie_big. The comma between the two parts is
	/// added only when both are non-empty.
	/// </summary>
	public string GetPickedItemIcons(bool addGems)
	{
		string icons = string.Empty;
		
		for (int ii = 0; ii < pickedList.Count; ii++){

			Definition itemDef = itemConfig.GetDefinitionByInternalKey(pickedList[ii]);
			
			if (itemDef.AttributeMap["icon"] != null) {
				icons += itemDef.GetAttributeValue("icon");
				if (ii < pickedList.Count - 1){	// 加入逗點做為切換訊號
					icons += ",";
				}
			}
			
		}
		
		if (pickedList.Count > 0 && collectedGems > 0 && addGems){
			icons += ",";
		}
		
		if (addGems){
			for(int ii=0; ii<collectedGems; ii++){
				icons += "cookie_big";
				if (ii < collectedGems - 1){	// 加入逗點做為切換訊號
					icons += ",";
				}
			}
		}
		Debug.Log("GetPickedItemIcons - " + icons);
		return icons;
	}	
}
