/*
 * Fills one day cell of a daily reward list from a gift Definition. It sets a day caption and
 * shows a cookie count and a gem count, each only when it is non-zero. The cell is shown at full
 * brightness with a glow when highlighted, and dimmed without the glow otherwise.
 */
using UnityEngine;

public class DailyRewardContent : MonoBehaviour
{
	
	#region String_Keys
    public const string KEY_IMAGE_AWARD ="daily_bar_5";
    public const string KEY_IMAGE_AWARD_HIGHLIGHT ="daily_bar_5_glow";
    #endregion

    /// <summary>
    /// These are the icon Y positions. A lone reward sits at -60. When both show, cookies go to -10
    /// and gems to -120.
    /// </summary>
    private const float DRAW_REWARD_Y = -60.0f;
    private const float DRAW_REWARD_COOKIE = -10.0f;
    private const float DRAW_REWARD_GEMS = -120.0f;
    
    [SerializeField]
    private UISprite awardImage;
    
    [SerializeField]
    private UISprite awardGlowImage;
    
    [SerializeField]
    private UISprite cookiesImage;
    
    [SerializeField]
    private UISprite gemsImage;

    [SerializeField]
    private UILabel awardGems;
    
    [SerializeField]
    private UILabel awardCookies;
    
    [SerializeField]
    private UILabel awardDay;    

    /// <summary>
    /// The localized "txt_Day" text is a format string, and the gift's Key fills its {0}.
    /// </summary>
    public void SetupContent(Definition giftDef, bool highLight)
    {
        bool hideReward = false;
        Localization local = Localization.instance;
        awardDay.text = string.Format(local.Get("txt_Day"), giftDef.Key);
        // A missing key or a value of 0 hides the reward. A value that is not a number makes
        // int.Parse throw. The label shows the raw text, so "250" becomes "X 250".
        if (giftDef.AttributeMap.ContainsKey("Cookies") && int.Parse(giftDef.GetAttributeValue("Cookies")) != 0)
        {
            cookiesImage.enabled = true;
            awardCookies.enabled = true;
            awardCookies.text = "X " + giftDef.AttributeMap["Cookies"]; 
        }
        else
        {
            hideReward = true;
            cookiesImage.enabled = false;
            awardCookies.enabled = false;
        }

        if (giftDef.AttributeMap.ContainsKey("Gems") && int.Parse(giftDef.GetAttributeValue("Gems")) != 0)
        {
            gemsImage.enabled = true;
            awardGems.enabled = true;
            awardGems.text = "X " + giftDef.AttributeMap["Gems"]; 
        }
        else
        {
            hideReward = true;
            gemsImage.enabled = false;
            awardGems.enabled = false;            
        }
        
        // If either reward is hidden, both icons move to -60. For example, Cookies 100 with Gems 0
        // puts the cookie icon at -60 on its own.
        if (hideReward)
        {
            cookiesImage.transform.localPosition = new Vector3(cookiesImage.transform.localPosition.x, DRAW_REWARD_Y, cookiesImage.transform.localPosition.z);
            gemsImage.transform.localPosition = new Vector3(gemsImage.transform.localPosition.x, DRAW_REWARD_Y, gemsImage.transform.localPosition.z);            
        }
        else
        {
            cookiesImage.transform.localPosition = new Vector3(cookiesImage.transform.localPosition.x, DRAW_REWARD_COOKIE, cookiesImage.transform.localPosition.z);
            gemsImage.transform.localPosition = new Vector3(gemsImage.transform.localPosition.x, DRAW_REWARD_GEMS, gemsImage.transform.localPosition.z);                
        }
        
        // A half-grey tint darkens the sprites for days that are not highlighted.
        if (!highLight)
        {
            awardImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            gemsImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            cookiesImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            awardGlowImage.enabled = false;
        }
        else
        {
            awardImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            gemsImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            cookiesImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            awardGlowImage.enabled = true;
        }
       
    }
}
