/*
 * Keeps named UIPanelGroups and a stack of the order in which they were opened. Every shown panel
 * moves further along negative z by its stack depth. One shared screen-plane clone is placed just
 * behind the top panel. The same clone carries the TweenAlpha used for fades. Panels must be added
 * by name before ShowPanel or CloseLastPanel can use them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelManager : MonoBehaviour
{
	
	/// <summary>
	/// Z spacing per stack level. Level n sits at local z -5·n.
	/// </summary>
	private const int panelDiff = 5;
	private Dictionary<string, UIPanelGroup> panelGroup;
	/// <summary>
	/// Names in opening order, last one on top. The same name can appear more than once.
	/// </summary>
	private List<string> panelSequence;
	public GameObject screenPlane;
	private GameObject screenPlaneClone;
	private TweenAlpha tweenAlpha;
	[SerializeField]
	protected bool checkResolution = false;
	private bool showPlane = false;
	private Vector2 size = new Vector2(1280f, 720f);
	
	public GameObject ScreenPlaneClone 
	{
		get{return screenPlaneClone;}
		set{screenPlaneClone = value;}
	}
	
	/// <summary>
	/// The prefab is cloned and given the original name. DontDestroyOnLoad keeps the clone across
	/// scene loads. ResetPanelManager starts it inactive at the origin.
	/// </summary>
	public void Awake()
	{		
		
		panelGroup = new Dictionary<string, UIPanelGroup>();
		panelSequence = new List<string>();
		screenPlaneClone = Instantiate(screenPlane) as GameObject;
		screenPlaneClone.name = screenPlane.name;
		tweenAlpha = screenPlaneClone.GetComponentInChildren<TweenAlpha>();
		ResetPanelManager();
		DontDestroyOnLoad(screenPlaneClone);
	}
	
	public void AddPanel(string name, UIPanelGroup panelGroup)
	{
		if(!this.panelGroup.ContainsKey(name))
		{
			this.panelGroup.Add(name, panelGroup);
		}
		else
		{
			this.panelGroup[name] = panelGroup;
		}
	}
	
	/// <summary>
	/// An unregistered name throws KeyNotFoundException. The third open panel gets z -15, and the
	/// plane goes 0.5 further along world z.
	/// </summary>
	public void ShowPanel(string name)
	{
		panelGroup[name].Show();
		panelSequence.Add(name);
		
		Vector3 tmp = panelGroup[name].transform.localPosition;
		tmp.z = -panelDiff * panelSequence.Count;
		panelGroup[name].transform.localPosition = tmp;
	
		tmp = screenPlaneClone.transform.position;
		tmp.z = panelGroup[name].transform.position.z + 0.5f;
		screenPlaneClone.transform.position = tmp;
		
		screenPlaneClone.SetActive(true);
		
	}

	/// <summary>
	/// Only hides the panel. The stack and the plane are left unchanged.
	/// </summary>
	public void ClosePanel(string name)
	{
		panelGroup[name].Hide();
	}
	
	/// <summary>
	/// Pops the top panel, then re-shows the new top at its depth. For example, with two left it
	/// sits at z -10. When the stack empties, the plane is hidden.
	/// </summary>
	public void CloseLastPanel()
	{
		if(panelSequence.Count > 0)
		{
			panelGroup[panelSequence[panelSequence.Count-1]].Hide();
			panelSequence.RemoveAt(panelSequence.Count - 1);
		}
		if(panelSequence.Count > 0)
		{
			Vector3 tmp = panelGroup[panelSequence[panelSequence.Count-1]].transform.localPosition ;
			tmp.z = -panelDiff * panelSequence.Count;
			panelGroup[panelSequence[panelSequence.Count-1]].transform.localPosition = tmp;
			
			panelGroup[panelSequence[panelSequence.Count-1]].Show();
			
			tmp = screenPlaneClone.transform.position;
			tmp.z = panelGroup[panelSequence[panelSequence.Count-1]].transform.position.z + 0.5f;
			screenPlaneClone.transform.position = tmp;
			screenPlaneClone.SetActive(true);
		}
		else
		{
			screenPlaneClone.SetActive(false);
		}
	}
	
	/// <summary>
	/// The null check matters because Awake calls this. It clears only the stack and the plane;
	/// panels that are showing stay as they are.
	/// </summary>
	public void ResetPanelManager()
	{
		if(screenPlaneClone != null)
		{
			if(panelSequence != null)
				panelSequence.Clear();
			
			screenPlaneClone.transform.position = Vector3.zero;
			screenPlaneClone.SetActive(false);
		}
	}
	
	/// <summary>
	/// Fades the plane's alpha from 1 to 0, then calls the named method on the receiver. Nothing
	/// happens if the clone has no TweenAlpha.
	/// </summary>
	public void FadeOut(GameObject receiver, string function)
	{
		if(tweenAlpha != null)
		{
			screenPlaneClone.SetActive(true);
			tweenAlpha.from = 1.0f;
			tweenAlpha.to = 0f;
			tweenAlpha.eventReceiver = receiver;
			tweenAlpha.callWhenFinished = function;
			tweenAlpha.Reset();
			tweenAlpha.enabled = true;
		}
	}
	
	public void FadeIn(GameObject receiver, string function)
	{
		if(tweenAlpha != null)
		{
			screenPlaneClone.SetActive(true);
			tweenAlpha.from = 0f;
			tweenAlpha.to = 1.0f;
			tweenAlpha.eventReceiver = receiver;
			tweenAlpha.callWhenFinished = function;
			tweenAlpha.Reset();
			tweenAlpha.enabled = true;
		}
	}
	
	/// <summary>
	/// A full-screen button clears showPlane. While showPlane is false, the size buttons change the
	/// size used for that full-screen button.
	/// </summary>
	public void OnGui2()
	{
		if (GUI.Button(new Rect(0, 0, size.x, size.y), string.Empty))
		{
			if( showPlane ) showPlane = false;
		}
		
		if(!showPlane)
		{
			if (GUI.Button(new Rect(0, 0, 200, 80), "1024x768"))
			{
				size = new Vector2(1024, 768);
			}
			
			if (GUI.Button(new Rect(0, 0, 200, 80), "1280x720"))
			{
				size = new Vector2(1280, 720);
			}
		}
	}
}
