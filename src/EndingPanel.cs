/*
 * Shows the ending screen: on Start it fills the message label with a localized text naming the
 * selected hero, then turns on the renderer of the matching hero sprite and turns off all the
 * others.
 */
using UnityEngine;

public class EndingPanel : MonoBehaviour{

    [SerializeField] private UILabel endingMessage;
    [SerializeField] private GameObject[] heroSprite;

    public void Start(){
        Localization localize = Localization.instance;

        string heroKey = Manager.UserProfileManager.GetSelectedHero();
        Definition armyDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
        string nameKey = armyDef.GetAttributeValue("name");
        endingMessage.text = string.Format(localize.Get("txt_EndMessage"), localize.Get(nameKey));

        // The part of the hero key after its first four characters must parse as a one-based
        // number, so a key ending in "02" gives index 1.
        int heroNo = int.Parse(heroKey.Substring(4)) - 1;
        for (int i = 0; i < heroSprite.Length; i++){
            if(i==heroNo){
                Debug.Log("true"+i);
                heroSprite[heroNo].GetComponent<Renderer>().enabled =true;

            }else{
                Debug.Log("false"+i);
                heroSprite[i].GetComponent<Renderer>().enabled =false;

            }
        }
    }
}
