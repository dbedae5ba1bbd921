/*
 * Back control for the lobby, also fired by Android's Escape key when no popup is open. In the
 * Lobby scene, while in a room or in FakePVP, it leaves the room and returns to the lobby view.
 * Otherwise it creates a room or disconnects, depending on the auto-login setting, then exits to
 * map selection.
 */
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class LobbyBackButton : MonoBehaviour {
  [SerializeField]
  private Lobby lobby;

  private bool isVisible;
  public bool Visible {
    get {
      return isVisible;
    }
    set {
      // Unity's overloaded null check skips SetActive on a destroyed button but still records the
      // value.
      if (this != null) {
        gameObject.SetActive(value);
      }
      isVisible = value;
    }
  }

  void Update() {
    if (Application.platform == RuntimePlatform.Android &&
        Input.GetKeyUp(KeyCode.Escape) &&
        Manager.PopupManager.NumOfPopupOnTop() == 0) {
      OnClick();
    }
  }

  public void SetupButton(bool isReady) {
  }

  public void OnClick() {
    if (Manager.SceneManager.CurrentScene == Scene.Lobby) {
      if (Manager.PhotonNetworkManager.State == ClientState.Joined ||
          Manager.UserProfileManager.GetSelectedProfile().GameMode ==
          GamePlayMode.FakePVP) {
        Manager.PhotonNetworkManager.LeaveRoom();
        lobby.PressLeaveRoomButton();
      } else {
        Debug.Log(Manager.PhotonNetworkManager.State);
        if (!Manager.UserProfileManager.PVPAutoLogin) {
          Manager.NetworkEventManager.CreateRoom();
        } else {
          Manager.PhotonNetworkManager.Disconnect();
        }
        lobby.ExitLobby();
      }
    }
  }
}
