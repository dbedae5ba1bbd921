/*
 * Keeps one list item for each friend found as host or client in the rooms the Photon network
 * manager currently knows. Friend ids, names and picture URLs are stored first, by AddFriends from
 * a JSON array or by ParseFriendList from an ArrayList of hashtables. UpdateRoomList then matches
 * each room's HostPlayer and ClientPlayer properties against the stored names, reuses or creates
 * items, and destroys the ones no longer matched. Start creates every dictionary, so the other
 * methods need it to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;
using SimpleJSON;

public class FriendList : MonoBehaviour
{
  // ========================================
  // Serialize Fields
  // ========================================
  [SerializeField]
  private GameObject friendListItemObject;
  [SerializeField]
  private UITable table;
  
  // ========================================
  // Fields
  // ========================================
  private Dictionary<string, string> friendDict;
  /// <summary>
  /// Picture URL per friend id, filled alongside friendDict, which maps the same id to a display
  /// name.
  /// </summary>
  private Dictionary<string, string> friendPic;
  /// <summary>
  /// Rooms seen on the last UpdateRoomList, used to tell a room already listed from a new one.
  /// </summary>
  private Dictionary<string, Room> roomList;
  /// <summary>
  /// Items are keyed by room name followed by the property name, so room "R1" with a friend as host
  /// gives "R1HostPlayer".
  /// </summary>
  private Dictionary<string, FriendListItem> playerList;
  private Lobby lobby;

  public Dictionary<string, FriendListItem> PlayerList
  {
    get { return playerList; }
    set { playerList = value; }
  }

  public Dictionary<string, string> FriendDict
  {
    get { return friendDict; }
    set { friendDict = value; }
  }

  public Lobby Lobby
  {
    get { return lobby; }
    set { lobby = value; }
  }

  // Use this for initialization
  public void Start () 
  {
    this.roomList = new Dictionary<string, Room>();
    this.playerList = new Dictionary<string, FriendListItem>();
    this.friendDict = new Dictionary<string, string>();
    this.friendPic = new Dictionary<string, string>();
  }
  
  public void UpdateRoomList()
  {
    // Fresh maps are filled on this pass and swapped in at the end, so anything left only in the
    // old playerList can be found and destroyed.
    Dictionary<string, Room> tempList = new Dictionary<string, Room>();
    Dictionary<string, FriendListItem> tempPlayerList = new Dictionary<string, FriendListItem>();
    
    if (Manager.PhotonNetworkManager.Rooms.Count > 0) {
      foreach (KeyValuePair<string, Room> kv in Manager.PhotonNetworkManager.Rooms) {
        tempList.Add(kv.Key, kv.Value);
        // For a room already seen on the last pass, an existing item is reused and reactivated,
        // which undoes HideFriendList.
        if (roomList.ContainsKey(kv.Key)) {
          foreach (DictionaryEntry e in kv.Value.CustomProperties) {
            if (e.Key.Equals("HostPlayer") || e.Key.Equals("ClientPlayer")) {
              // Friends are matched by the display name in the property value, not by id; the
              // picture is then looked up by the HostPlayerID or ClientPlayerID property, with an
              // empty string when none is stored, which makes the item hide its picture.
              if (friendDict.ContainsValue((string)e.Value)) {
                string playerPic = string.Empty;
                if (e.Key.Equals("HostPlayer")) {
                  playerPic = friendPic.ContainsKey((string)kv.Value.CustomProperties["HostPlayerID"])? friendPic[(string)kv.Value.CustomProperties["HostPlayerID"]] : string.Empty;
                } else {
                  playerPic = friendPic.ContainsKey((string)kv.Value.CustomProperties["ClientPlayerID"])? friendPic[(string)kv.Value.CustomProperties["ClientPlayerID"]] : string.Empty;
                }

                FriendListItem item;
                // item is already in the list, update it
                if (playerList.ContainsKey(kv.Key + e.Key)) {
                  item = playerList[kv.Key + e.Key];
                  item.SetupItem(lobby, kv.Value, (string)e.Value, playerPic);
                  item.gameObject.SetActive(true);
                } else {
                  // create a new list item
                  GameObject go = (GameObject)Instantiate(friendListItemObject);
                  item = go.GetComponent<FriendListItem>();
                  item.SetupItem(lobby, kv.Value, (string)e.Value, playerPic);
                  // The new item goes under this object with its scale reset to one, so the table
                  // can lay it out.
                  item.transform.parent = transform;
                  item.transform.localScale = Vector3.one;
                }
                tempPlayerList.Add(kv.Key + e.Key, item);
              }
            }
          } 
        } else {
          foreach (DictionaryEntry e in kv.Value.CustomProperties) {
            if (e.Key.Equals("HostPlayer") || e.Key.Equals("ClientPlayer")) {
              if (friendDict.ContainsValue((string)e.Value)) {
                string playerPic = string.Empty;
                if (e.Key.Equals("HostPlayer")) {
                  playerPic = friendPic.ContainsKey((string)kv.Value.CustomProperties["HostPlayerID"])? friendPic[(string)kv.Value.CustomProperties["HostPlayerID"]] : string.Empty;
                } else {
                  playerPic = friendPic.ContainsKey((string)kv.Value.CustomProperties["ClientPlayerID"])? friendPic[(string)kv.Value.CustomProperties["ClientPlayerID"]] : string.Empty;
                }

                // create a new list item
                GameObject go = (GameObject)Instantiate(friendListItemObject);
                FriendListItem item = go.GetComponent<FriendListItem>();
                item.SetupItem(lobby, kv.Value, (string)e.Value, playerPic);
                item.transform.parent = transform;
                item.transform.localScale = Vector3.one;
                tempPlayerList.Add(kv.Key + e.Key, item);
              }
            }
          }
        }
      }
    }
    
    // Items whose key was not rebuilt on this pass, because the room is gone or the friend no
    // longer appears in it, are destroyed.
    foreach (KeyValuePair<string, FriendListItem> kv in playerList) {
      if (!tempPlayerList.ContainsKey(kv.Key)) {
        Destroy(kv.Value.gameObject);
      }
    }
    
    roomList = tempList;
    playerList = tempPlayerList;
    // Asks the table to lay out its children again after items were added or removed.
    table.repositionNow = true;
  }
  
  /// <summary>
  /// Items are only deactivated, not destroyed, so the next UpdateRoomList can reuse those still in
  /// a known room.
  /// </summary>
  public void HideFriendList() {
    foreach (KeyValuePair<string, FriendListItem> kv in playerList) {
      kv.Value.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Reads id, name and the picture URL at picture.data.url from each entry; an id already stored
  /// is skipped, so the first name and picture kept for it are not overwritten.
  /// </summary>
  public void AddFriends(JSONArray list)
  {
    foreach (JSONNode friend in list)
    {
      if (!this.friendDict.ContainsKey(friend["id"]))
      {
        this.friendDict.Add(friend["id"], friend["name"]);
        this.friendPic.Add(friend["id"], friend["picture"]["data"]["url"]);
      }
    }
  }
  
  /// <summary>
  /// Only an ArrayList of hashtables is parsed; any other result is logged and the stored friends
  /// stay as they were.
  /// </summary>
  public void ParseFriendList(object result)
  {
    if (result is ArrayList)
    {
      this.ParseArray(0, (ArrayList)result);
    }
    else
    {
      Debug.Log(name+" result partten not match");
    }
  }
  
  /// <summary>
  /// The uid must arrive boxed as a double or the cast throws; a uid of 12345 becomes "12345".
  /// Missing name or pic_square keys leave empty strings, and an id already stored is skipped.
  /// </summary>
  private void ParseHash(int level, Hashtable hash)
  {
    string id = string.Empty;
    string name = string.Empty;
    string pic = string.Empty;
    
    foreach (DictionaryEntry de in hash) {
      if ((string)de.Key == "uid") {
        double uid = (double)de.Value;
        id = uid.ToString();
      } else if ((string)de.Key == "name") {
        name = (string)de.Value;
      } else if ((string)de.Key == "pic_square") {
        pic = (string)de.Value;
      }
    }
    if (!this.friendDict.ContainsKey(id)) {
      Debug.Log("friend add " + id + ":" + name + ":" + pic);
      this.friendDict.Add(id, name);
      this.friendPic.Add(id, pic);
    }
    Debug.Log("end Call ===== " + level);
  }
  
  /// <summary>
  /// Each element must be a Hashtable or the foreach cast throws; level is only passed on to the
  /// log line in ParseHash.
  /// </summary>
  private void ParseArray(int level, ArrayList list)
  {
    foreach (Hashtable hash in list)
    {
      ParseHash(level, hash);
    }
  }
}
