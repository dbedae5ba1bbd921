/*
 * Shows a Facebook login button only while no valid session exists, and hides the button and its
 * message object once logged in. Start checks the session. A click while not logged in asks the
 * wrapper to log in. The success handler hides the button, and the failure handler restores the
 * login label and the message.
 */
using UnityEngine;
using Prime31;

public class LoginFacebookButton : MonoBehaviour
{
    private enum ButtonType
    {
        Login,
        Invite,
    }

    [SerializeField]
    private Lobby lobby;
    [SerializeField]
    private UISprite facebookIcon;
    [SerializeField]
    private UILabel labelText;
    [SerializeField]
    private GameObject fbMessageObject;

    private bool isLoginedFacebook=false;

    private bool isVisible = false;
    /// <summary>
    /// Setting this toggles the component, label and collider together, and the icon when it is
    /// assigned, so a hidden button also stops receiving clicks.
    /// </summary>
    public bool Visible
    {
        get
        {
            return this.isVisible;
        }
        set
        {
            if (this != null)
                enabled = value;
            labelText.enabled = value;
            GetComponent<Collider>().enabled = value;
            if (facebookIcon != null)
            {
                facebookIcon.enabled = value;
            }
            isVisible = value;
        }
    }

    public void Start ()
    {
        // An already valid session hides the button at once; otherwise the login label is set and
        // the message object is shown.
        if (Manager.FacebookWrapper.IsSessionValid())
        {
            this.isLoginedFacebook = true;
            this.gameObject.SetActive(false);
            this.fbMessageObject.gameObject.SetActive(false);
        }
        else
        {
            this.SwitchButton(ButtonType.Login);
            this.fbMessageObject.gameObject.SetActive(true);
        }
    }

    public void OnEnable()
    {
    }

    void SwitchButton(ButtonType toButtonType)
    {
        // Both cases keep isLoginedFacebook in step with the label, and OnClick reads that flag to
        // decide whether to log in.
        Localization localizer = Localization.instance;
        switch (toButtonType)
        {
            case ButtonType.Login:
                isLoginedFacebook = false;
                facebookIcon.enabled = true;
                labelText.text = localizer.Get("txt_LoginFacebook");
                break;
            case ButtonType.Invite:
                isLoginedFacebook = true;
                facebookIcon.enabled = true;
                labelText.text = localizer.Get("txt_InviteFriend");
                break;
        }
    }

    void FacebookLogin()
    {
        string[] permissions = { "user_friends", "user_games_activity" };
        Manager.FacebookWrapper.LoginWithRequestedPermissions(permissions);
    }

    public void OnClick()
	{
        Debug.Log(name + " clicked, isLoginedFacebook" + isLoginedFacebook);

        // Once isLoginedFacebook is true, a click does nothing beyond the log line.
        if (isLoginedFacebook == false)
        {
            FacebookLogin();
        }
	}

    void FacebookLoginSuccess()
    {
        Debug.Log(name + " Successfully logged in to Facebook");
        this.gameObject.SetActive(false);
        this.fbMessageObject.SetActive(false);
    }

    void FacebookLoginFailed(P31Error error)
	{
        Debug.Log(name + " Facebook login failed: " + error.ToString());
        // Resetting to the login state lets the next click try the login again.
        this.SwitchButton(ButtonType.Login);
        this.fbMessageObject.SetActive(true);
	}
}
