/*
 * Hides itself when started, and on click either loads the lobby scene behind a loading screen or
 * shows a localized warning message box explaining why it cannot.
 */
using UnityEngine;
using System.Collections;

public class LobbyButton : MonoBehaviour
{
    public UISprite glow;

    public LobbyButton() {

    }

    public void Start()
    {
        // Deactivates the button's game object at startup; nothing in this class activates it
        // again.
        this.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        bool isConnectedToInternet = Manager.NetworkEventManager.IsConnectedToInternet();
        bool passAcceptanceTest = Manager.NetworkEventManager.PassAcceptanceTest();

        // Both checks are evaluated before branching, so the lobby loads only when the device is
        // online and passes the acceptance test.
        if (isConnectedToInternet && passAcceptanceTest)
        {
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
        }
        else
        {
            Localization localization = Localization.instance;

            Hashtable attributes = new Hashtable();
            attributes.Add("PopupIcon", "caution_title");
            attributes.Add("Title", localization.Get("txt_Warning"));

            // Being offline takes precedence: if both checks fail, the offline message is shown.
            if (!isConnectedToInternet)
            {
                attributes.Add("Message", localization.Get("txt_JoinBattle"));
            }
            else if (!passAcceptanceTest)
            {
                attributes.Add("Message", localization.Get("txt_NetworkSlowMsg"));
            }

            attributes.Add("OKButtonLabel", localization.Get("txt_OK"));

            // The popup definition is looked up by the message-box enum's integer value written as
            // a string.
            string defKey = ((int)PopupType.MessageBox).ToString();
            Definition def = new Definition(defKey);
            def.AttributeMap = attributes;

            Manager.PopupManager.ShowPopup(null, def);
        }
    }

    public void OnPress(bool isPressed)
    {

    }
}
