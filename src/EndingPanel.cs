using UnityEngine;

public class EndingPanel : MonoBehaviour{

    [SerializeField] private UILabel endingMessage;
    [SerializeField] private GameObject[] heroSprite;

    public void Start(){
        Localization localize = Localization.instance;

        string current_hero = Manager.UserProfileManager.GetSelectedHero();
        Definition armyDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(current_hero);
        // The name attribute is a localization key, translated before it fills the message's
        // placeholder.
        string safeUnitName = armyDef.GetAttributeValue("name");
        endingMessage.text = string.Format(localize.Get("txt_EndMessage"), localize.Get(safeUnitName));

        // Characters from index 4 on must parse as an integer, so a tail of "02" gives heroNo 1.
        // An out-of-range number hides every picture.
        int heroNo = System.Int32.Parse(current_hero.Substring(4)) - 1;
        for (int i = 0; i < heroSprite.Length; i++){
            if(i==heroNo){
                Debug.Log("true"+i);
                heroSprite[heroNo].gameObject.GetComponent<Renderer>().enabled =true;

            }else{
                Debug.Log("false"+i);
                heroSprite[i].gameObject.GetComponent<Renderer>().enabled =false;

            }
        }
    }
}
