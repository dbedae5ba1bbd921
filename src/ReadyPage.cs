/*
 * Runs the PVP ready screen. Show toggles its background, back button, character sprites and info
 * panels, and decides whether the enemy is known. With a known enemy (fake PVP, host, or host in
 * lobby) the enemy's hero is drawn in white with its info; otherwise a black silhouette and a
 * waiting message appear. The first time the page becomes visible, a 60-second countdown starts.
 * It is cut short once an enemy is known or the page is hidden; if it runs out, a generated enemy
 * is made and the mode switches to fake PVP.
 */
using UnityEngine;

public class ReadyPage : MonoBehaviour
{
    /// <summary>
    /// Seconds of the countdown, used both as the tween's end value and as its duration.
    /// </summary>
    private const float COUNT_DOWN_LIMIT = 60;

    /// <summary>
    /// Holds the visibility from the last Show call; it detects the hidden-to-visible change that
    /// starts the countdown and lets UpdateCountDown stop once the page is hidden.
    /// </summary>
    private bool visible = false;

    [SerializeField]
    private Lobby lobby;

    [SerializeField]
    private LobbyBackButton backButton;

    [SerializeField]
    private tk2dSprite readyBg;

    [SerializeField]
    private tk2dSprite[] playerCharList;

    [SerializeField]
    private tk2dSprite[] enemyCharList;

    [SerializeField]
    private PVPInfo playerInfo;
    public PVPInfo EnemyInfo
    {
        get { return this.enemyInfo; }
        set { this.enemyInfo = value; }
    }

    public PVPInfo PlayerInfo
    {
        get { return this.playerInfo; }
        set { this.playerInfo = value; }
    }
    
    [SerializeField]
    private PVPInfo enemyInfo;

    [SerializeField]
    private UISprite waitingBG;

    [SerializeField]
    private UILabel waitingText;

    [SerializeField]
    private UILabel countDownMessage;

    [SerializeField]
    private TweenAlpha waitingTextTweenAlpha;

    [SerializeField]
    private tk2dSprite[] readySprites;
    public void Show(bool isVisible)
    {
        if(readyBg != null)
        {
            readyBg.GetComponent<Renderer>().enabled = isVisible;
            readyBg.GetComponent<Collider>().enabled = isVisible;
        }

        backButton.Visible = isVisible;

        // Every character sprite is hidden first so that only the selected hero shows;
        // enemyCharList must be at least as long as playerCharList.
        for(int i=0; i<playerCharList.Length; i++)
        {
            playerCharList[i].gameObject.GetComponent<Renderer>().enabled = false;
            enemyCharList[i].gameObject.GetComponent<Renderer>().enabled = false;
        }

        for (int i = 0; i < readySprites.Length; i++)
        {
            readySprites[i].gameObject.GetComponent<Renderer>().enabled = isVisible;
        }

        playerInfo.gameObject.SetActive(isVisible);
        enemyInfo.gameObject.SetActive(isVisible);

        if (isVisible)
        {
            PVPProfile pvpProfile = Manager.UserProfileManager.PvpProfile;
            // HeroKey holds a 1-based hero number after its first four characters, so number 3
            // shows element 2.
            int index = int.Parse(pvpProfile.HeroKey.Substring(4)) - 1;
            playerCharList[index].gameObject.GetComponent<Renderer>().enabled = true;

            if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP
                || Manager.PhotonNetworkManager.IsHost()
                || Manager.NetworkEventManager.HostInLobby)
            {
                PVPProfile enemyProfile = Manager.UserProfileManager.EnemyProfile;
                index = int.Parse(enemyProfile.HeroKey.Substring(4)) - 1;
                enemyCharList[index].gameObject.GetComponent<Renderer>().enabled = true;

                enemyCharList[index].color = Color.white;
                enemyInfo.gameObject.SetActive(true);
                enemyInfo.RefreshInfo();
                waitingBG.enabled = false;
                waitingText.enabled = false;
                countDownMessage.enabled = false;
            }
            else
            {
                // With no enemy known yet, index still holds the player's hero, so the silhouette
                // uses the player's character.
                enemyCharList[index].gameObject.GetComponent<Renderer>().enabled = true;

                enemyCharList[index].color = Color.black;
                enemyInfo.gameObject.SetActive(false);


                waitingBG.enabled = true;
                waitingText.enabled = true;
            }

            // Calling Show(true) again while already visible does not restart the countdown or
            // replay the intro sound.
            if (this.visible != isVisible)
            {
                Manager.Audio.SoundControl.PlaySFX((int)SoundControl.LobbySFX.LobbyIntro);
                Debug.Log("start count Down");
                countDownMessage.enabled = true;
                countDownMessage.text = COUNT_DOWN_LIMIT.ToString("0.");
                // The value rises linearly from 0 to 60 over 60 seconds; UpdateCountDown receives
                // each step and CompleteCountDown runs at the end.
                iTween.ValueTo(this.gameObject,
                    iTween.Hash("from", 0, "to", COUNT_DOWN_LIMIT, "time", COUNT_DOWN_LIMIT,
                    "easetype", iTween.EaseType.linear, "onupdate", "UpdateCountDown", "oncomplete", "CompleteCountDown"));
            }
        }
        else
        {
            waitingBG.enabled = false;
            waitingText.enabled = false;
            countDownMessage.enabled = false;
        }

        this.visible = isVisible;
    }

    void UpdateCountDown(float value)
    {
        // Shows the remaining seconds rounded to a whole number; for example, a value of 12.4
        // shows 48.
        countDownMessage.text = (COUNT_DOWN_LIMIT - value).ToString("0.");

        if (!visible 
            || Manager.PhotonNetworkManager.IsHost() 
            || Manager.NetworkEventManager.HostInLobby 
            || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
        {
            countDownMessage.enabled = false;
            // Removing the iTween component stops the tween, so CompleteCountDown never runs for
            // this countdown.
            Destroy(GetComponent("iTween"));
        }
    }

    public void CompleteCountDown()
    {
        // A new profile built with both flags true replaces the enemy and the mode becomes
        // FakePVP, so Show(true) takes the known-enemy branch; because visible is already true, no
        // new countdown starts.
        Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
        Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
        Show(true);

        lobby.StartButton.Visible = true;
    }

    public void OnGUI2()
    {
        if (this.visible)
        {
            GUI.color = Color.red;

            Vector2 position = new Vector2(Screen.width / 2, 100);
            float height = position.y;

            PVPProfile selfProfile = Manager.UserProfileManager.PvpProfile;
            GUI.Label(new Rect(position.x - 140, position.y - 40, 100, 50), "PlayerName: " + selfProfile.PlayerName);
            height += 30;
            GUI.Label(new Rect(position.x - 140, height - 40, 100, 50), "HeroKey: " + selfProfile.HeroKey);
            height += 30;
            GUI.Label(new Rect(position.x - 140, height - 40, 100, 50), "Mpdata: " + selfProfile.MpData);
            height += 30;

            for (int i = 0; i < selfProfile.SelectedSummonArmy.Count; i++)
            {
                // The level dictionaries must hold every selected key, or the lookup throws.
                GUI.Label(new Rect(position.x - 140, height, 100, 30), selfProfile.SelectedSummonArmy[i] + "(" + selfProfile.SelectedSummonArmyLevel[selfProfile.SelectedSummonArmy[i]].ToString() + ")");
                height += 30;
            }

            for (int i = 0; i < selfProfile.SelectedSP.Count; i++)
            {
                GUI.Label(new Rect(position.x - 140, height, 100, 30), selfProfile.SelectedSP[i] + "(" + selfProfile.SelectedSPLevel[selfProfile.SelectedSP[i]].ToString() + ")");
                height += 30;
            }

            position = new Vector2(Screen.width / 2 + 280, 100);
            height = position.y;

            PVPProfile enemyProfile = Manager.UserProfileManager.EnemyProfile;
            GUI.Label(new Rect(position.x - 140, position.y - 40, 100, 50), "PlayerName: " + enemyProfile.PlayerName);
            height += 30;
            GUI.Label(new Rect(position.x - 140, height - 40, 100, 50), "HeroKey: " + enemyProfile.HeroKey);
            height += 30;
            GUI.Label(new Rect(position.x - 140, height - 40, 100, 50), "Mpdata: " + enemyProfile.MpData);
            height += 30;

            for (int i = 0; i < enemyProfile.SelectedSummonArmy.Count; i++)
            {
                GUI.Label(new Rect(position.x - 140, height, 100, 30), enemyProfile.SelectedSummonArmy[i] + "(" + enemyProfile.SelectedSummonArmyLevel[enemyProfile.SelectedSummonArmy[i]].ToString() + ")");
                height += 30;
            }

            for (int i = 0; i < enemyProfile.SelectedSP.Count; i++)
            {
                GUI.Label(new Rect(position.x - 140, height, 100, 30), enemyProfile.SelectedSP[i] + "(" + enemyProfile.SelectedSPLevel[enemyProfile.SelectedSP[i]].ToString() + ")");
                height += 30;
            }
        }
    }
}
