/*
 * One row of the friend list: it shows a friend's name, gives its join button the room's name only
 * when the room has space and its AllowJoin property is true, and loads the profile picture from a
 * URL in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class FriendListItem : MonoBehaviour 
{
  // ========================================
  // Serialize Fields
  // ========================================
  [SerializeField]
  private UILabel playerName = null;
  [SerializeField]
  private UITexture profilePicture = null;
  [SerializeField]
  private JoinButton button = null;
  
  // ========================================
  // Fields
  // ========================================
  protected Lobby lobby;
  private Material mMat = null;
  private Texture2D mTex = null;
  
  // ========================================
  // Methods
  // ========================================  
  public void SetupItem(Lobby lobby, Room room, string playerName, string picURL)
  {
    this.lobby = lobby;
    this.playerName.text = playerName;

    bool allowJoin = false;
    // A missing AllowJoin property counts as not joinable.
    if (room.CustomProperties["AllowJoin"] != null) {
      allowJoin = (bool)room.CustomProperties["AllowJoin"];
    }

    if (room.PlayerCount == room.MaxPlayers || !allowJoin) {
      // The button gets a null room name when the room is full or closed to joining.
      this.button.SetupButton(lobby, null);
    } else {
      this.button.SetupButton(lobby, room.Name);
    }
    
    // A null or empty URL hides the picture instead of loading one.
    if ((picURL != null) && (picURL != string.Empty)) {
      StartCoroutine(this.LoadTexture(picURL));
    } else {
      this.profilePicture.enabled = false;
    }
  }
  
  private IEnumerator LoadTexture(string url)
  {
    WWW www = new WWW(url);
    yield return www;
    this.mTex = www.texture;
    if (this.mTex != null) {
      // The material and texture of an earlier load are released once replaced.
      Material oldMat = this.mMat;
      if (this.profilePicture.material == null) {
        this.mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
      } else {
        // On a later load the widget's material is the one made by the earlier load, so it is
        // copied here and the old one is destroyed below.
        this.mMat = new Material(this.profilePicture.material);
      }
      this.profilePicture.material = this.mMat;
      if (oldMat != null) {
        Destroy(oldMat.mainTexture);
        Destroy(oldMat);
      }

      this.mMat.mainTexture = this.mTex;
      this.profilePicture.enabled = true;
      this.profilePicture.MakePixelPerfect();
    }
    // The request is disposed whether or not a texture arrived.
    www.Dispose();
  }
}
