/*
 * Lets the player pick a language from a set of buttons. A button's index is used both as the
 * GameLanguage value and as the position in the Localization languages list, so the button order
 * must match both. Each click maps the sender to its index, stores that language in the user
 * profile, and redraws the title in the chosen language's font and text.
 */
using UnityEngine;


public class LanguageButtonControl : MonoBehaviour
{
	[SerializeField]
	private UIButtonEventDispatcher[] langButtonDispatchers;
	[SerializeField]
	private UILabel titleLabel;
	
	public string selectedLanguage;
	
	#region Monobehaviour functions
	
	private void OnEnable()
	{
		foreach (UIButtonEventDispatcher eventDispatcher in langButtonDispatchers)
		{
			// Removed first, so that every enable leaves one handler on each button.
			eventDispatcher.ClickHandler -= HandleLanguageButtonClick;
			eventDispatcher.ClickHandler += HandleLanguageButtonClick;
		}
		// selectedLanguage starts from the language Localization currently uses, not from the
		// profile setting.
		selectedLanguage = Localization.instance.currentLanguage;
	}
	
	#endregion
	
	#region Language selection
	
	private void HandleLanguageButtonClick(GameObject sender)
	{
		for (int i = 0; i < langButtonDispatchers.Length; i++)
		{
			if (sender == langButtonDispatchers[i].gameObject)
			{
				OnSelectedLanguage(i);
				return;
			}
		}
	}
	
	private void OnSelectedLanguage(int langIndex)
	{
        Manager.UserProfileManager.CurrentLanguage = (GameLanguage)langIndex;

		selectedLanguage = Localization.instance.languages[langIndex].name;
		// The font prefab path is itself a localized string looked up for the chosen index, so the
		// path can differ per language. Resources.Load returns null when nothing exists at that
		// path.
		GameObject fontPrefab = (GameObject)Resources.Load(Localization.instance.Get("GarfieldTxt_Small",langIndex));
		titleLabel.font = fontPrefab.GetComponent<UIFont>();
		titleLabel.text = Localization.instance.Get("txt_Language",langIndex) + " - [00FFFF]"+Localization.instance.Get("txt_Eng",langIndex);
	}
	
	#endregion
}
