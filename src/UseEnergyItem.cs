/*
 * Shows a button for the energy item keyed by KEY_ENERGY and lets the player spend one to raise
 * PvpPoint. Start loads the item definition and may hide the button. Update then re-checks every
 * frame and hides it while the selected profile holds fewer than one of the item or PvpPoint
 * equals exactly 90. OnClick builds a confirmation popup, and PressUserEnergyPopup applies the
 * item on Confirm.
 */
using UnityEngine;
using System.Collections;


public class UseEnergyItem : MonoBehaviour
{
	public const string KEY_ENERGY = "CI20_EPPotion"; 
	
	[SerializeField]
	private UISprite backgoundImage;
	
	[SerializeField]
	private UISprite arrow;
	
	
	
	private Definition itemDef;
	
	/// <summary>
	/// 控制按钮的可见性
	/// </summary>
	private bool isVisible = true;
	public bool Visible 
	{
		get{return isVisible;}
		// Only the background sprite follows the value; callers switch the arrow separately.
		// OnClick checks the stored flag.
		set
		{
			if(gameObject != null)
			{
			}
			if(backgoundImage != null)
				backgoundImage.enabled = value;
			isVisible = value;
		}
	}
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	public void Start ()
	{
		// itemDef must be set here before OnClick or the popup callback read its Key and
		// attributes.
		itemDef = Manager.ItemConfig.GetDefinitionByInternalKey(KEY_ENERGY);
		if(Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[KEY_ENERGY] < 1 || Manager.UserProfileManager.PvpPoint == 90f)
		{
			Visible = false;
			arrow.enabled = false;
			arrow.gameObject.SetActive(false);
				
		}
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	public void Update () 
	{
		// Same test as Start, repeated each frame so the button comes back once the item count
		// rises or PvpPoint moves off 90.
		if(Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[KEY_ENERGY] < 1 || Manager.UserProfileManager.PvpPoint == 90f)
		{
			Visible = false;
			arrow.enabled = false;
			arrow.gameObject.SetActive(false);
		}
		else
		{
			Visible = true;
			arrow.enabled = true;
			arrow.gameObject.SetActive(true);
		}
	}
	
	public void OnClick()
	{ 
		if(!isVisible)
			return;
		Localization loc = Localization.instance;
		int energyQty = Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[itemDef.Key];
		// The popup content goes as a Hashtable into the AttributeMap of a Definition keyed by the
		// numeric value of PopupType.LOBBY_USE_ENERGY.
		Hashtable popupHash = new Hashtable();
		popupHash.Add("Title", " ");
		popupHash.Add("Message", string.Format(loc.Get("txt_UseEnergy"), loc.Get((string)itemDef.AttributeMap["name"])));
		// Shows the current count, e.g. "x 3".
		popupHash.Add("IconMessage", "x "+energyQty);
		
		popupHash.Add("MessagePosition", "0,120");
		popupHash.Add("MessageIcon", itemDef.AttributeMap["icon"]);
		popupHash.Add("OKButtonLabel", loc.Get("txt_Yes"));
		popupHash.Add("CancelButtonLabel", loc.Get("txt_No"));
		string key = ((int)PopupType.LOBBY_USE_ENERGY).ToString();
		Definition def = new Definition(key);
		def.AttributeMap = popupHash;
		//弹出购买确认提示框
		Manager.PopupManager.ShowPopup(PopupType.Lobby, PressUserEnergyPopup, null, def);
	}
	
	
	/// <summary>
	/// 使用对战点数之后的处理
	/// </summary>
	/// <param name="response">Response.</param>
	public void PressUserEnergyPopup(PopupResponse response)
	{
		switch(response)
		{
		case PopupResponse.Confirm:
			// affectedValue is parsed as a float and added to PvpPoint, and the count is
			// decremented and saved at once. Hiding the button here lasts only until the next
			// Update re-evaluates it.
			Manager.UserProfileManager.PvpPoint += float.Parse(itemDef.GetAttributeValue("affectedValue"));
			Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[itemDef.Key]--;
			Manager.UserProfileManager.GetSelectedProfile().SaveBeforeGameItemQty();
			arrow.enabled = false;
			Visible = false;
			arrow.gameObject.SetActive(false);
			break;
		// Cancel and Close leave the item count and PvpPoint unchanged.
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			
			break;
		}
	}
}
