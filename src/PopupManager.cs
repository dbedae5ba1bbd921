/*
 * Keeps a stack of open popups, each made from a prefab registered by type on the scene's
 * "PopupRoot" object, and gives each open popup a ticket used later to find or hide it. Prefabs
 * come from the root's preload list in Awake and again after every scene load, and
 * AddPopController can add more at runtime. ShowPopup refuses while an earlier popup is still
 * showing, places the new one under the root in front of the current top, and records its ticket
 * in both a dictionary and an ordered list. The popup reports back through OnPopupShowFinished and
 * OnPopupHideFinished, which release the show lock. Without a root object the component disables
 * itself, and the methods that check enabled return early.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour {
	public const string KEY_POPUP_TYPE = "PopupType";
	public const string POPUP_RESOURCE_PATH = "Popup/";
	public const string POPUP_ROOT_NAME = "PopupRoot";

	/// <summary>
	/// Prefab templates keyed by the int value of their PopupType. Add throws on a duplicate type
	/// in the preload list, while AddPopController skips duplicates.
	/// </summary>
	Dictionary<int,PopupController> popupPrefabs;

	/// <summary>
	/// Open popups keyed by ticket; popupListSequence holds the same tickets in show order, so its
	/// last entry is the topmost popup.
	/// </summary>
	Dictionary<int,PopupController> popupSequence;
	List<int> popupListSequence;

	GameObject popupRoot;
	PopupRoot popupMono;

	/// <summary>
	/// Set when a show begins and cleared when it finishes, so a second ShowPopup during a show
	/// returns null.
	/// </summary>
	bool isPopping;
	// The popup whose show holds isPopping; only its own hide may release the lock early.
	PopupController poppingPopup;
	public bool IsShowing {
		get { return (popupListSequence.Count > 0); }
	}

	public int NumOfPopupOnTop(){
		return popupSequence.Count;
	}

	public void Awake(){
		// Setup dictionnary

		popupPrefabs = new Dictionary<int, PopupController>();

		popupSequence = new Dictionary<int, PopupController>();

		popupListSequence = new List<int>();
		
		popupRoot = GameObject.Find(POPUP_ROOT_NAME);
		
		if (popupRoot == null) {
			enabled = false;
			return;
		}else{
			enabled = true;
		}
		popupMono = popupRoot.GetComponent<PopupRoot>();
		foreach(PopupController pc in popupMono.preloadPopupList){
			popupPrefabs.Add((int) pc.GetPopupType() , pc);
		}
	}

	/// <summary>
	/// Runs after each scene load. It rebinds to the new scene's root, drops every ticket from the
	/// previous scene and rebuilds the prefab table from the new preload list. It resets the show
	/// lock so that a popup cut off mid-show cannot block later shows, then asks any
	/// TutorialManager in the scene to initialise.
	/// </summary>
	void OnLevelWasLoaded(int level){
		
		popupRoot = GameObject.Find(POPUP_ROOT_NAME);
		//if its null disabled popup manager
		if (popupRoot == null) {
			enabled = false;
			return;
		}else{
			enabled = true;
		}
		popupMono = popupRoot.GetComponent<PopupRoot>();

		try{
			popupSequence.Clear();
		}catch(Exception e){
			Debug.Log("Exception on clear popupSequence" + e);
		}
		
		try{
			popupListSequence.Clear();
		}catch(Exception e){
			Debug.Log("Exception on clear popupSequence" + e);
		}

		if(popupPrefabs != null) {
			popupPrefabs.Clear();
			Debug.Log("popupPrefabs is cleared");
		}
		else {
			popupPrefabs = new Dictionary<int, PopupController>();
		}
		
		foreach(PopupController pc in popupMono.preloadPopupList){
			popupPrefabs.Add((int) pc.GetPopupType() , pc);
		}

		isPopping = false;

		Debug.Log(popupPrefabs.Count.ToString());
		
		TutorialManager tManager = GameObject.FindObjectOfType<TutorialManager>();
		
		if(tManager != null) {
			tManager.InitTutorial();
			Debug.Log ("TutorialManager called");
		}
		
	}
	
	/// <summary>
	/// A type that is already registered keeps its first prefab, and the call does nothing.
	/// </summary>
	public void AddPopController(PopupController pc){

		if(popupPrefabs == null) {
			popupPrefabs = new Dictionary<int, PopupController>();
		}

		if(!popupPrefabs.ContainsKey((int)pc.GetPopupType())) {
						popupPrefabs.Add ((int)pc.GetPopupType (), pc);

						Debug.Log (name + " - AddPopController");

						Debug.Log ("########## " + pc.name);

						Debug.Log (popupPrefabs.Count.ToString ());
				}
	}

	/// <summary>
	/// The popup type is the integer in pDef.Key, so key "3" selects the prefab registered as type
	/// 3; int.Parse throws on a non-numeric key. Returns null when disabled, while a show is in
	/// progress, or when no prefab exists for the type.
	/// </summary>
	public PopupController ShowPopup(PopupController.PopupHandler pReceiver, Definition pDef){
		
		Debug.Log("Show Popup!!! " + enabled + " " + isPopping);
		
		if (!enabled || isPopping) {
			return null;
		}
		
		int type = int.Parse(pDef.Key);
		PopupType popType = (PopupType)type;

		int ticket = GetNewTicket (popType);
		Debug.Log(ticket.ToString());

		if(popupPrefabs.ContainsKey(type)){


			Debug.Log("##########Enter if ---ShowPopup###########");

			isPopping = true;
			PopupController newPop = (PopupController) Instantiate(popupPrefabs[type]);
			poppingPopup = newPop;
			newPop.transform.parent = popupRoot.transform;
			newPop.transform.localScale = Vector3.one;
			
			newPop.SetupPopUp(pReceiver,pDef);
			newPop.showTicket = ticket;

			// The new ticket is not in the list yet, so GetLastPopupZ gives the depth this popup
			// takes. Over one open popup with ticket 500 it returns 1 and z becomes -10, placing
			// each popup 10 units further along negative z than the one below.
			newPop.transform.localPosition = new Vector3(0f,0f,0- (GetLastPopupZ() * 10));
			
			newPop.Show();

			// A popup is tracked only after Show() returns, so HidePopup and GetPopupByTicket
			// cannot reach it during its own Show call.
			popupSequence.Add(ticket,newPop);
			popupListSequence.Add(ticket);
			return newPop;
		}

		Debug.Log("##########reuturn null###########");
		
		return null;
	}

	/// <summary>
	/// Same flow as the Definition overload, except that the type comes from pType and setup also
	/// receives a Configuration.
	/// </summary>
	public PopupController ShowPopup(PopupType pType, PopupController.PopupHandler receiver, Configuration config, Definition def){

		if (!enabled || isPopping) {
			return null;
		}

		int ticket = GetNewTicket(pType);

		if(popupPrefabs.ContainsKey((int)pType)){

			isPopping = true;

			PopupController newPop = (PopupController) Instantiate(popupPrefabs[(int)pType]);
			poppingPopup = newPop;
			newPop.transform.parent = popupRoot.transform;
			newPop.transform.localScale = Vector3.one;
			
			newPop.SetupPopUp(receiver,config,def);
			newPop.showTicket = ticket;
			
			newPop.transform.localPosition = new Vector3(0f,0f,0- (GetLastPopupZ() * 10));
			
			newPop.Show();
			
			popupSequence.Add(ticket,newPop);
			popupListSequence.Add(ticket);
			return newPop;
		}
		return null;
	}

	/// <summary>
	/// The ticket is type * 100 + depth. Type 7 shown over a stack whose top ticket is 702 gets
	/// 703, so the last two digits record stack depth, which leaves room for 100 levels.
	/// </summary>
	public int GetNewTicket(PopupType pType){
		return ((int)pType * 100 + GetLastPopupZ());
	}

	/// <summary>
	/// Returns one more than the depth digits of the topmost ticket, or 0 on an empty stack; a top
	/// ticket of 205 gives 6.
	/// </summary>
	public int GetLastPopupZ(){
		if(popupListSequence.Count < 1){
			return 0;
		}
		int lastTicket = popupListSequence[popupListSequence.Count - 1];

		return ((lastTicket % 100) + 1 );
		
	}

	/// <summary>
	/// Unknown tickets are ignored. A known ticket is removed from both collections right after
	/// Hide() is called, before the popup reports that its hide has finished.
	/// </summary>
	public void HidePopup(int ticket){
		if (!enabled) {
			return;
		}
		if(popupSequence.ContainsKey(ticket)){
			PopupController pcon = popupSequence[ticket];
			pcon.Hide();
			popupSequence.Remove(ticket);
			for(int i = 0;i<popupListSequence.Count;i++){
				if(popupListSequence[i] == ticket){
					popupListSequence.Remove(popupListSequence[i]);
				}
			}
		}
	}

	public PopupController GetPopupByTicket(int ticket){
		if(popupSequence.ContainsKey(ticket)){
			return popupSequence[ticket];
		}else{
			return null;
		}
	}
	
	/// <summary>
	/// Returns false when disabled, when nothing is open, or when the top ticket has no entry in
	/// the dictionary.
	/// </summary>
	public bool HideLastPopup(){
		if (!enabled) {
			return false;
		}
		if(popupSequence.Count < 1 || popupListSequence.Count<1){
			return false; 
		}
		
		int lastTicket = popupListSequence[popupListSequence.Count - 1];
		if(popupSequence.ContainsKey(lastTicket)){
			HidePopup(lastTicket);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first match in dictionary order, which does not follow show order when two
	/// popups of one type are open.
	/// </summary>
	public PopupController GetPopupByType(PopupType pType){
		if (!enabled) {
			return null;
		}
		if(popupSequence.Count < 1 || popupListSequence.Count<1){
			return null;
		}

		foreach(PopupController pc in popupSequence.Values){
			
			if(pc.GetPopupType() == pType){
				return pc;
			}
		}
		return null;
	}

	/// <summary>
	/// Does not check enabled itself, but GetPopupByType returns null when disabled, so this
	/// returns false then.
	/// </summary>
	public bool ForceHidePopup(PopupType pType){

		PopupController pc = GetPopupByType(pType);
		
		if(pc == null){
			return false;
		}

		HidePopup(pc.showTicket);
		return true;
	}

	/// <summary>
	/// Any sender releases the lock, since only one show can be in progress at a time.
	/// </summary>
	public void OnPopupShowFinished(PopupController sender){
		isPopping = false;
		sender.FinishShow();
	}

	public void OnPopupHideFinished(PopupController sender){
		if (sender == poppingPopup) {
			isPopping = false;
		}
		sender.FinishHide();
		Debug.Log("Finished Hide Popup");
	}

}
