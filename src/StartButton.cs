/*
 * Handles the lobby start button. SetupButton stores the lobby and picks the label from the
 * network start states, and a press forwards to the lobby's start handler.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class StartButton : MonoBehaviour
{
    [SerializeField]
    private UISprite backgoundImage;
    [SerializeField]
    private UILabel labelText;

    private Lobby lobby;
    private bool isVisible = false;

	public bool Visible
	{
		get
		{
            return this.isVisible;
		}
		set
		{
            enabled = value;
			backgoundImage.enabled = value;
			labelText.enabled = value;
			GetComponent<Collider>().enabled = value;

            this.isVisible = value;
		}
	}

    public void SetupButton(Lobby lobby)
    {
        this.lobby = lobby;

        Debug.Log("setup start button " + Manager.NetworkEventManager.StartGameState + " " + Manager.NetworkEventManager.ClientStartState);
        // The setup state is checked before the client state; if neither is waiting, the button is
        // hidden.
        if (Manager.NetworkEventManager.StartGameState == StartGameState.WaitingSetup)
        {
            this.labelText.text = Localization.instance.Get("txt_OK");
        }
        else if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame)
        {
            this.labelText.text = Localization.instance.Get("txt_Start");
        }
        else
        {
            Visible = false;
        }
    }

    public virtual void OnPress(bool isPressed)
    {
        // Only the press-down half acts, and the release is ignored.
        if (!isPressed)
            return;

        // && binds tighter than ||, so PVP mode needs a valid connection state while fake PVP
        // starts without that check.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && lobby.CheckValidConnectionState() || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
        {
            lobby.PressStartButton();
        }
    }
}
