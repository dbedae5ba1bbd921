using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the in-game tutorial dialog. It waits disabled in its scene; once enabled it is kept
/// across loads and, when the play scene has loaded, shows section 1 of the in-game tutorial.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	private const string TUTORIAL_SECTION = "1";

	private void OnEnable()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void InitTutorial()
	{
		if (!enabled || Manager.SceneManager.CurrentScene != Scene.PlayGame)
		{
			return;
		}

		Hashtable data = new Hashtable();
		data.Add("tutorialType", ((int)TutorialType.InGame).ToString());
		data.Add("Section", TUTORIAL_SECTION);

		Definition def = new Definition(((int)PopupType.Tutorial).ToString());
		def.AttributeMap = data;
		Manager.PopupManager.ShowPopup(DialogResponse, def);
	}

	/// <summary>
	/// Close comes after the last dialog: the tutorial counts as passed and this manager goes.
	/// </summary>
	private void DialogResponse(PopupResponse response)
	{
		if (response == PopupResponse.Close)
		{
			UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
			profile.isPassedTutorial = true;
			profile.SaveUserProfile();
			Destroy(gameObject);
		}
	}
}
