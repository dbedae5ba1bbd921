/*
 * Loads the stage background prefabs and battle music for the current mode, and exposes the map's
 * horizontal extent for clamping and mirroring positions. Awake chooses level, music and
 * background parent by game mode, then loads background and music and sets IsFinishLoad. Only
 * after that does it read bgBound from the parent's BoxCollider, so the bound helpers give
 * meaningful results only after Awake. BoundInMap and BoundVectorInMap clamp x inside that rect,
 * and ConvertPositionToOtherSide mirrors x across the field.
 */
using System;
using UnityEngine;

/// <summary>
/// Env manager is for doing BG, BGM stuff ;)
/// </summary>
public class EnvManager : MonoBehaviour {
	public const int STAGE_BOUNDARY_OFFSET = -1;		
	public const float FLOOR_HEIGHT = 0.11f;

	private const string KEY_STAGE_BG = "stageBackground";	
	private const string RESOURCE_STAGE_BG_DIR = "Prefabs/BG/";
	
	private const string KEY_STAGE_BGM = "stageBGM";	
	private const string RESOURCE_STAGE_BGM_DIR = "Sound/BGM/battle/";
	
	private const string RESOURCE_PVP_STAGE_BGM = "GarfieldDefense2_gameplayPVP_v1";

	private GameObject bgParent;
	private LevelConfiguration levelConfig;
	/// <summary>
	/// Each entry is appended to the stage background name to form one prefab path, so each entry
	/// loads one prefab.
	/// </summary>
	private string[] bgComponent = new string[] { string.Empty };
	
	private int currentLevel;
	private string stageBGM;
	
	private bool isFinishLoad = false;
	
	private Rect bgBound;
	
	public bool IsFinishLoad{
		get{
			return isFinishLoad;
		}
		set{
			isFinishLoad = value;
		}
	}
	
	public Rect BgBound{
		get{
			return bgBound;
		}
		set{
			bgBound = value;
		}
	}
	
	public void Awake(){
		
		levelConfig = Manager.LevelConfig;
		
		// PVE reads the music name from the current level; both PVP modes use level 1's
		// background, a fixed track and a separate parent object.
		switch (Manager.UserProfileManager.GetSelectedProfile().GameMode)
		{
		case GamePlayMode.PVE:
			currentLevel = LevelManager.CurrentLevel;
			Definition levelDef = levelConfig.GetLevelSetting(currentLevel);
			stageBGM = levelDef.GetAttributeValue(KEY_STAGE_BGM);	
			bgParent = GameObject.Find("StageBG");
			break;
			
		case GamePlayMode.PVP:
		case GamePlayMode.FakePVP:
			currentLevel = 1;
			stageBGM = RESOURCE_PVP_STAGE_BGM;
			bgParent = GameObject.Find("StageBGPVP");
			break;
		}
		
		LoadStageBG();
		LoadStageBGM();

		IsFinishLoad = true;
		
		//setup boundary
		BoxCollider bc = bgParent.GetComponent<BoxCollider>();
		// Width and height come from the collider's size and the center from its center, which
		// BoxCollider gives in the object's local space.
		bgBound.width = bc.size.x; 
    	bgBound.height = bc.size.y;
    	bgBound.center = (Vector2)bc.center;

		
	}

	// 載入 關卡背景
	private void LoadStageBG(){
		Definition levelDef = levelConfig.GetLevelSetting(currentLevel);
		string resouceName = null;
		string bgName = levelDef.GetAttributeValue(KEY_STAGE_BG);

        try
        {
		    for(int i = 0; i< bgComponent.Length; i++){
					
			    resouceName = RESOURCE_STAGE_BG_DIR;
			    resouceName = resouceName + bgName + bgComponent[i];
			
			    GameObject stageBG = (GameObject)Instantiate(Resources.Load(resouceName, typeof(GameObject)));
			
			    stageBG.transform.parent = bgParent.transform;
			    Vector3 bgLocalPos = stageBG.transform.localPosition;
			    bgLocalPos.z = 0;
			    stageBG.transform.localPosition = bgLocalPos;
				
				
		    }

		    //if pvp, put the parent to the other side
		    if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && !Manager.PhotonNetworkManager.IsHost())
		    {
			    Vector3 parentPos = bgParent.transform.position;
			    parentPos.x = 28.7f;
			    bgParent.transform.position = parentPos;
			    Vector3 parentScale = bgParent.transform.localScale;
			    parentScale.x = -1f;
			    bgParent.transform.localScale = parentScale;
		    }
		    
		}
        catch (System.ArgumentException e)
        {
            UnityEngine.Debug.LogWarning("** EXCEPTION " + e.Message 
				+ " " + resouceName);
        }
	}
	
	
	public void BoundInMap(GameObject gameObject){
		BoundInMap(gameObject, 0f);
	}

	public void BoundInMap(GameObject gameObject, float xOffset){
		BoundInMap(gameObject, xOffset, xOffset);
	}

	/// <summary>
	/// Clamps only x, e.g. bounds from 0 to 20 with offsets 1 and 2 keep x within 1 to 18.
	/// </summary>
	public void BoundInMap(GameObject gameObject, float xLeftOffset, float xRightOffset){
		Vector3 newPosition = gameObject.transform.position;
		newPosition.x = Mathf.Clamp(newPosition.x, BgBound.x + xLeftOffset, BgBound.xMax - xRightOffset);
		gameObject.transform.position = newPosition;
	}
	
	public Vector3 BoundVectorInMap(Vector3 position, float xOffset) {
		Vector3 temp = position;
		temp.x = Mathf.Clamp(position.x, BgBound.x + xOffset, BgBound.xMax - xOffset);
		return temp;
	}
	
	/// <summary>
	/// Both branches reduce to 28 minus x, so the owner does not change the result: x 5 becomes 23
	/// for either side.
	/// </summary>
	public Vector3 ConvertPositionToOtherSide(UnitOwner owner, Vector3 position)
	{
		Vector3 temp = position;
		if(owner == UnitOwner.Enemy)
		{
			temp.x = 26.5f - (position.x - 1.5f);
		}
		else
		{
			temp.x = 1.5f + (26.5f - position.x);
		}
		
		
		return temp;
	}
	
	private void LoadStageBGM() {
		string resouceName = null;
		
		try
		{
			resouceName = RESOURCE_STAGE_BGM_DIR + stageBGM;
			
			AudioClip stageClip = (AudioClip)Resources.Load(resouceName);
			Manager.Audio.PlayBackgroundMusic(stageClip);
		}
		catch(Exception e)
		{
			Debug.LogError("** EXCEPTION " + e.Message);
			Debug.Log("Fail to play BGM, current level : " + currentLevel);
		}
	}
	
	/// <summary>
	/// Recomputes bgBound from the collider in the same way Awake does.
	/// </summary>
	public void OnGUI2(){		//setup boundary
		BoxCollider bc = bgParent.GetComponent<BoxCollider>();
		bgBound.width = bc.size.x; 
    	bgBound.height = bc.size.y;
    	bgBound.center = (Vector2)bc.center;
	}
}
