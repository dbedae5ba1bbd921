/*
 * Drives the lobby's Facebook invite button. It stays visible only when a Facebook session is
 * already valid at Start, labelled as an invite; otherwise its object is deactivated. A click does
 * nothing unless the lobby is showing, posts an app request when the session is valid, and
 * otherwise shows the common popup offering a login. Confirming that popup requests the
 * user_friends and user_games_activity permissions.
 */
using UnityEngine;
using System.Collections;

public class InviteFriendButton : MonoBehaviour
{
  // ========================================
  // Nested Types
  // ======================================== 
  private enum ButtonType
  {
    Login = 0,
    Invite,
  };

  // ========================================
  // Serialize Fields
  // ======================================== 
  [SerializeField]
  private Lobby lobby = null;
  [SerializeField]
  private UILabel labelText = null;
  
  // ========================================
  // Fields
  // ======================================== 
  protected bool isLoginedFacebook;
  private bool isVisible;
  
  // ========================================
  // Properties
  // ========================================  
  public bool Visible
  {
    // Setting it enables or disables this component and records the value; the this != null check
    // uses Unity's overloaded comparison, which is false once the component is destroyed.
    get { return this.isVisible; }
    set
    {
      if (this != null) {
        this.enabled = value;
      }
      this.isVisible = value;
    }
  }
  
  // ========================================
  // Methods
  // ========================================  
  public void Start()
  {
    if (Manager.FacebookWrapper.IsSessionValid())
    {
      this.isLoginedFacebook = true;
      this.SwitchButton(ButtonType.Invite);
    }
    else
    {
      gameObject.SetActive(false);
    }
  }
  
  public void OnEnable()
  {
  }
  
  private void FacebookLogin()
  {
    string[] permissions = new string[] { "user_friends", "user_games_activity"};
    Manager.FacebookWrapper.LoginWithRequestedPermissions(permissions);
  }
  
  /// <summary>
  /// Sets the label from the localization table and keeps isLoginedFacebook in step with the state
  /// shown.
  /// </summary>
  private void SwitchButton(ButtonType toButtonType)
  {
    Localization localizer = Localization.instance;
    switch(toButtonType)
    {
    case ButtonType.Login:
      this.isLoginedFacebook = false;
      this.labelText.text = localizer.Get("txt_LoginFacebook");
      break;
    case ButtonType.Invite:
      this.isLoginedFacebook = true;
      this.labelText.text = localizer.Get("txt_InviteFriend");
      break;
    }
  }
  
  public void OnClick()
  {
    Debug.Log(name + " clicked");
    Localization localizer = Localization.instance;

    // Clicks are ignored while the lobby is not showing.
    if (!this.lobby.showLobby) {
      return;
    }

    // 已登入:顯示分享文視窗，否則顯示彈跳視窗
    if (Manager.FacebookWrapper.IsSessionValid())
    {
      Manager.FacebookWrapper.PostAppRequest();
    }
    else
    {
      Hashtable hashtable = new Hashtable();
      hashtable.Add("Title", localizer.Get("txt_Facebook"));
      hashtable.Add("Message", localizer.Get("txt_FBConnectFail"));
      hashtable.Add("OKButtonLabel", localizer.Get("txt_Login"));
      hashtable.Add("PopupIcon", "caution_title");
      
      // Popup definitions are looked up by the enum's integer value written as text.
      string popupName = ((int)PopupDefinitionKey.Common).ToString();
      Definition tipPopupDef = new Definition(popupName);
      tipPopupDef.AttributeMap = hashtable;
      // PressFacebookLoginPopup receives the user's answer to the popup.
      Manager.PopupManager.ShowPopup(PressFacebookLoginPopup, tipPopupDef);
    }
  }
  
  private void PressFacebookLoginPopup(PopupResponse response)
  {
    // Only Confirm starts a login; Cancel and Close leave the button as it is.
    switch (response) {
    case PopupResponse.Confirm:
      this.FacebookLogin();
      break;
    case PopupResponse.Cancel:
      break;
    case PopupResponse.Close:
      break;
    }
  }
  
  private void FacebookLoginSuccess()
  {
    Debug.Log(name + " Successfully logged in to Facebook");
    
    // Relabels the button as an invite once a login succeeds.
    this.SwitchButton(ButtonType.Invite);
  }
  
  private void FacebookLoginFailed(Prime31.P31Error error)
  {
    Debug.Log(name + " Facebook login failed: " + error.ToString());
    // 登入失敗，將Facebook按鈕隱藏
    gameObject.SetActive(false);
  }
}
