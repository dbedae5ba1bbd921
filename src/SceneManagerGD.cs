/*
 * Maps the Scene enum to scene names and moves between scenes, either directly or through a fade
 * and an intermediate loading scene. LoadSceneWithLoadingScreen stores the destination in
 * nextScene, sets isLoading and starts a fade-in whose callback, EndFadeIn, loads the loading
 * scene. LoadNextScene then clears isLoading and loads the stored destination, synchronously or
 * through the LoadingScene coroutine depending on IsAsync. After any scene load a fade-out runs,
 * and EndFadeOut hides the screen plane. OnClickContinue and OnClickBack pick the destination from
 * the current scene, the game mode and the profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManagerGD : MonoBehaviour {

	/// <summary>
	/// Filled in Awake. LoadScene checks it with ContainsKey, but the direct indexer uses elsewhere
	/// throw for a missing entry.
	/// </summary>
	private Dictionary<Scene,string> sceneName;
	private Scene currentScene;
	private Scene nextScene;
	private Scene lastScene;
	
	/// <summary>
	/// When false, LoadSceneWithLoadingScreen loads the target directly, with no fade and no
	/// loading scene.
	/// </summary>
	public bool forceLoading = true;
	private bool isLoading = false;
	protected bool waitTap = true;
	private bool isAsync = false;
	
	/// <summary>
	/// loadStart and loadEnd bound a fixed 9-second window that drives the displayed progress.
	/// </summary>
	public float loadStart;
	public float loadEnd;
	private float loadProgress;
	
	public bool IsAsync{
		get{
			return isAsync;
		}
		set{
			isAsync = value;
		}
	}
	
	public float LoadProgress{
		get{
			return loadProgress;
		}
		set{
			loadProgress = value;
		}
	}
	
	/// <summary>
	/// Found by matching the active scene's name against the map. If no entry matches, the last
	/// cached value is returned.
	/// </summary>
	public Scene CurrentScene{
		get{
			foreach(KeyValuePair<Scene,string> pair in sceneName){
				if(pair.Value.Equals(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)){
					currentScene = pair.Key;
				}
			}
			return currentScene;
		}
	}
	
	public Scene LastScene{
		get{
			foreach (KeyValuePair<Scene,string> pair in sceneName) {
				if(pair.Value.Equals(lastScene)){				
					return pair.Key;
				}
			}
			
			return lastScene;
		}
	}



	public void Awake(){
		sceneName = new Dictionary<Scene, string>();
		sceneName.Add(Scene.Title, "Title");
		sceneName.Add(Scene.MapSelection,"Map");
		sceneName.Add(Scene.UserProfile, "Profile");
		sceneName.Add(Scene.UpgradeMenu, "Upgrade");
		sceneName.Add(Scene.SelectionMenu, "SelectMenu");
		sceneName.Add(Scene.PlayGame, "InGame");
		sceneName.Add(Scene.Loading, "Loading");
		sceneName.Add(Scene.Tutorial, "Tutorial");
		sceneName.Add (Scene.OP_Hero1, "OP_garfield");
		sceneName.Add (Scene.OP_Hero2, "OP_odie");
		sceneName.Add (Scene.OP_Hero3, "OP_nermal");
		sceneName.Add (Scene.Lobby, "Lobby");
		sceneName.Add (Scene.Ending, "Ending");
		sceneName.Add (Scene.Option, "Options");
	}
	
	public void LoadScene(Scene scene){
		LoadScene(scene,false);
	}
	

	public void LoadSceneAsync(Scene scene){
		LoadScene(scene,true);
	}
	
	/// <summary>
	/// lastScene is not overwritten when leaving the loading scene, so it keeps the screen the
	/// player actually came from.
	/// </summary>
	public void LoadScene(Scene scene,bool isAsync){
		if(sceneName.ContainsKey(scene)){
			if(currentScene != Scene.Loading)
			lastScene = currentScene;
			
			isLoading = false;
			
			Manager.PanelManager.ResetPanelManager();
			
			if(isAsync){
				StartCoroutine(LoadingScene(scene));
			}else{
				UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName[scene]);
			}
		}
	}
	
	/// <summary>
	/// Progress follows time, not loading: it rises linearly over 9 seconds, capped at 0.9 until
	/// the operation is done, then jumps to 1. At 4.5 seconds it reads 0.5, and at 12 seconds it
	/// reads 0.9.
	/// </summary>
	public IEnumerator LoadingScene(Scene scene){
		
		UnityEngine.AsyncOperation async = null;


		if(isLoading){
			UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName[Scene.Loading]);
		}else{
			async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName[scene]);
		}

		
		loadStart = Time.time;
		loadEnd = loadStart + 9f;
		LoadProgress = 0f;
		
		while(!async.isDone){
			LoadProgress = Mathf.InverseLerp(loadStart, loadEnd, Time.time);
			LoadProgress = Mathf.Clamp(LoadProgress,0f,0.9f);
			yield return new WaitForEndOfFrame();
		}

		LoadProgress = 1f;
		
		Resources.UnloadUnusedAssets();

		yield return async;

		Debug.Log (Mathf.RoundToInt(loadProgress * 100));

	}

	public void OnLevelWasLoaded(int level) {
		Manager.PanelManager.FadeOut(gameObject, "EndFadeOut");
	}

	/// <summary>
	/// Loads ads for the target scene before the fade begins. The fade's end callback, not this
	/// method, loads the loading scene.
	/// </summary>
	public void LoadSceneWithLoadingScreen(Scene scene){
		if(!forceLoading){
			LoadScene(scene);
			return;
		}
		
		nextScene = scene;
		if(sceneName.ContainsKey(scene)){

			MunerisController.Instance.LoadAdsWithScene(scene);

			if(sceneName.ContainsKey(Scene.Loading)){
				isLoading = true;
				lastScene = currentScene;
				Manager.PanelManager.ResetPanelManager();
				Manager.PanelManager.FadeIn(gameObject,"EndFadeIn");
			}else{
				lastScene = currentScene;
				Manager.PanelManager.ResetPanelManager();
				Manager.PanelManager.FadeIn(gameObject,"EndFadeIn");
			}
		}
	}
	
	/// <summary>
	/// Acts only after LoadSceneWithLoadingScreen has set isLoading, so repeated calls load the
	/// destination once.
	/// </summary>
	public void LoadNextScene(){
		if(!isLoading){
			return;
		}

		isLoading = false;
		LoadScene(nextScene,isAsync);

	}

	/// <summary>
	/// Called by name through the "EndFadeIn" string passed to FadeIn, so renaming this method
	/// breaks that callback.
	/// </summary>
	public void EndFadeIn(){
		UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName[Scene.Loading]);
	}

	public void EndFadeOut(){
		// Fixes slow tap recognition after fade out.
		Manager.PanelManager.ScreenPlaneClone.SetActive(false);
	}

	/// <summary>
	/// From the profile screen, a player who has watched the opening goes to the map; otherwise the
	/// opening for the selected hero plays. A hero key other than the three checked loads nothing.
	/// </summary>
	public void OnClickContinue(){
		if(CurrentScene == Scene.UserProfile){
			
			if(Manager.UserProfileManager.GetSelectedProfile().isWatchedOpening){
				
				LoadSceneWithLoadingScreen(Scene.MapSelection);
			}else{
				string selectHero = Manager.UserProfileManager.GetSelectedHero();
				if(selectHero == "Hero1"){
					
					LoadSceneWithLoadingScreen(Scene.OP_Hero1);
				}else if(selectHero == "Hero2"){
					
					LoadSceneWithLoadingScreen(Scene.OP_Hero2);
				}else if(selectHero == "Hero3"){
					
					LoadSceneWithLoadingScreen(Scene.OP_Hero3);
				}
			}

		}else if(CurrentScene == Scene.MapSelection){
			// Leaving map selection always resets the mode to PVE.
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
			LoadSceneWithLoadingScreen(Scene.UpgradeMenu);

		}else if(CurrentScene == Scene.UpgradeMenu){

			Manager.UserProfileManager.ReloadPVPProfile();
			
			LoadSceneWithLoadingScreen(Scene.SelectionMenu);

		}else if(CurrentScene == Scene.SelectionMenu){
			// PVE goes into the game; any other mode reloads the PVP profile and returns to the
			// lobby.
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE){
				LoadSceneWithLoadingScreen(Scene.PlayGame);
			}else{
				
				Manager.UserProfileManager.ReloadPVPProfile();
				
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}else if(CurrentScene == Scene.Ending){
			LoadSceneWithLoadingScreen(Scene.MapSelection);
		}
	}

	public void OnClickBack(){
		if(CurrentScene == Scene.UserProfile){
			LoadSceneWithLoadingScreen(Scene.Title);
		}else if(CurrentScene == Scene.MapSelection){
			LoadSceneWithLoadingScreen(Scene.UserProfile);
		}else if(CurrentScene == Scene.Lobby){
			// Backing out of the lobby also calls CreateRoom, after the map transition has
			// started.
			LoadSceneWithLoadingScreen(Scene.MapSelection);
			Manager.NetworkEventManager.CreateRoom();

		}else if(CurrentScene == Scene.UpgradeMenu){
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE){
				LoadSceneWithLoadingScreen(Scene.MapSelection);
			}else{
				Manager.UserProfileManager.ReloadPVPProfile();
				
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}else if(CurrentScene == Scene.SelectionMenu){
		
			Debug.Log(Manager.NetworkEventManager.StartGameState);
			
			// PVE, or PVP whose network game has started, returns to the upgrade menu; every other
			// case reloads the PVP profile and goes to the lobby.
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE  
				|| 
				(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP 
				 && Manager.NetworkEventManager.StartGameState == StartGameState.NetworkGameStart)){
				LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
			}else{
				Manager.UserProfileManager.ReloadPVPProfile();
				
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}else if(CurrentScene == Scene.Option){
			
			LoadSceneWithLoadingScreen(Scene.Title);
		}
	}
}
