/*
 * Plays the opening animation with background music and then moves the player on. The route goes
 * to the profile scene when the tutorial is already passed, or to gameplay with the tutorial
 * manager enabled otherwise. Escape closes a popup if one is showing, or else asks to skip, and
 * skipping works only between EnableSkip and DisableSkip. LoadTutorialScene marks the opening as
 * watched and saves before leaving.
 */
using UnityEngine;

public class OpeningEventListener : MonoBehaviour
{

	private Animation opening;
	private bool isPaused;
	private bool canSkip;

	[SerializeField]
	private TutorialManager tutorialManager;

	void Awake ()	
	{
		opening = GetComponent<Animation>();
		Manager.Audio.PlayBackgroundMusic (Manager.Audio.SoundControl.BgmSound, false);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PopupManager popMgr = Manager.PopupManager;
			if (popMgr.IsShowing)
			{
				popMgr.HideLastPopup();
			}
			else
			{
				SkipAnimation();
			}
		}
	}

	public void EnableSkip()
	{
		canSkip = true;
	}

	public void DisableSkip()
	{
		canSkip = false;
	}

	public void AnimationStart ()
	{
	}
	public void AnimationEnd ()
	{
		// Setting every state's speed to zero freezes the last frame while the next scene loads.
		foreach (AnimationState state in opening)
		{
			state.speed = 0f;
		}

		if (Manager.UserProfileManager.GetSelectedProfile ().isPassedTutorial)
		{
			Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.UserProfile);
		}
		else
		{
			LoadTutorialScene ();
		}
	}

	public void SkipAnimation()
	{
		if (canSkip)
		{
			// isPaused tells StartTutorial that a Cancel answer should resume the animation.
			isPaused = true;
			foreach (AnimationState state in opening)
			{
				state.speed = 0f;
			}
			LoadTutorialScene ();
		}
	}

	public void LoadTutorialScene()
	{
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
		Manager.UserProfileManager.GetSelectedProfile().isWatchedOpening = true;
		Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
		opening.Stop ();

		// The tutorial manager is enabled only for players who have not passed the tutorial.
		if (!Manager.UserProfileManager.GetSelectedProfile().isPassedTutorial)
		{
			tutorialManager.enabled = true;
		}

		Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.PlayGame);
	}

	public void StartTutorial(PopupResponse response)
	{
		switch(response)
		{
			case PopupResponse.Confirm:
			{
				LoadTutorialScene();
				break;
			}
			case PopupResponse.Cancel:
			{
				// Cancel after a skip resumes the animation at normal speed. Cancel at any other
				// time proceeds just as Confirm does.
				if(isPaused)
				{
					isPaused = false;
					foreach (AnimationState state in opening)
					{
						state.speed = 1f;
					}
				}
				else
				{
					LoadTutorialScene();
				}
				break;
			}
		}
	}
}
