/*
 * Runs one battle from start to result. On wake it reads the selected profile's mode and level.
 * For PVP or FakePVP it also zeroes the end delay, caps the timer and starts a three-second start
 * handshake that clears pendingStartGame. During play, unit win/lose notifications and, in the two
 * PVP modes, the timer running out feed CheckWinLose, which calls ProcessGameEnd to fix the
 * outcome, notify both sides' units and finish through a coroutine that signals the PlayMaker
 * state machine. In networked PVP only the host decides, sending the mirrored result and award to
 * the client, whose handlers replay ProcessGameEnd with them; disconnects end an undecided match
 * as a draw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using System;

public class LevelManager : MonoBehaviour
{
    #region PVP Variable
    /// <summary>
    /// Assigned to the GameTimer's TimeLimit in both PVP and FakePVP; the timer's own units apply.
    /// </summary>
    private int PVP_TIME_LIMIT = 180;
    /// <summary>
    /// State-machine event sent at the end of WaitForSecondsGameEnd, after units and the timer have
    /// been stopped.
    /// </summary>
    private const string GAME_END_EVENT_NAME = "GameCore/GAME_END";

    /// <summary>
    /// State-machine event sent only when the disconnect popup's response reaches PressQuitMessage
    /// as Confirm.
    /// </summary>
    private const string EVENT_NAME_FINISHED = "FINISHED";
    #endregion

    /// <summary>
    /// Outcome as seen by the local player; Normal means undecided, and ProcessGameEnd only
    /// replaces it while it is Normal, so the first decided result is kept.
    /// </summary>
    public PlayerWinLose playerWinLose;

    public UnitManager unitManager;

    private MPGenerator mpGenerator;
    private PlayMakerFSM gameCoreFsm;
    protected DropItemsManager dropItemsManager;
    private GameTimer gameTimer;
    
    /// <summary>
    /// Toggled by PauseInGame; also copied into the MP generator's TriggerTimer when the game ends.
    /// </summary>
    private bool isPaused;
    /// <summary>
    /// Time scale in effect when the last pause began, restored on unpause.
    /// </summary>
    private float pauseTimeScale = 1.0f;

    public bool tutorialMode;

    /// <summary>
    /// Popup handle set from outside; ShowDisconnectPopup hides that popup before showing its own.
    /// </summary>
    private int retryPopupTicket;

    private GamePlayMode currentGameMode;

    /// <summary>
    /// True in PVP and FakePVP from Awake until the start handshake completes; PVE sets it false.
    /// </summary>
    private bool pendingStartGame;

    /// <summary>
    /// Award for this player. The host always keeps its own calculation; the client prefers the
    /// value the host sends in its GameEnd request.
    /// </summary>
    private int pvpAwardPoint;

    /// <summary>
    /// Set by HandleRequestGameEnd before it calls ProcessGameEnd, so the client's local award
    /// calculation does not overwrite the host's value.
    /// </summary>
    private bool pvpPointReceived;

    public PlayerWinLose PlayerWinLose
    {
        get { return playerWinLose; }
        set { playerWinLose = value; }
    }

    public int RetryPopupTicket
    {
        get { return retryPopupTicket; }
        set { retryPopupTicket = value; }
    }

    /// <summary>
    /// Stage level of the selected dungeon and stage, overwritten with 1 in PVP and FakePVP.
    /// </summary>
    public static int CurrentLevel { get; private set; }

    protected string statusMsg = string.Empty;

    /// <summary>
    /// Delay before the end sequence runs, honoured only in PVE. PVP modes set it to 0, and a PVE
    /// loss lowers it to 1.5, so a lost battle ends sooner than a win at the default 3.
    /// </summary>
    public float endGameWaitTime = 3.0f;

    public bool PendingStartGame
    {
        get { return pendingStartGame; }
    }

    public int PvpAwardPoint
    {
        get { return pvpAwardPoint; }
        set { pvpAwardPoint = value; }
    }

    #region Events
    /// <summary>
    /// Gathers components plus the scene object named Timer, which must exist and carry a
    /// GameTimer, then configures the selected mode. CurrentLevel is read from the dungeon config
    /// first and replaced in the PVP modes.
    /// </summary>
    public void Awake()
    {
        currentGameMode = Manager.UserProfileManager.GetSelectedProfile().GameMode;

        UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
        gameTimer = GameObject.Find("Timer").GetComponent<GameTimer>();
        mpGenerator = GetComponent<MPGenerator>();
        gameCoreFsm = GetComponent<PlayMakerFSM>();
        dropItemsManager = GetComponent<DropItemsManager>();

        Debug.Log("LevelMange Awake " + profile.CurrentDungeon + ":" + profile.CurrentStage);
        CurrentLevel = Manager.DungeonConfig.GetStageLevel(profile.CurrentDungeon, profile.CurrentStage);

        switch (currentGameMode)
        {
            case GamePlayMode.PVE:
                pendingStartGame = false;
                break;

            case GamePlayMode.PVP:
                #region start game session between host and client
                // Both PVP branches report the 1stPVP action before their setup.
                Manager.MunerisWrapper.CompleteAction("1stPVP");

                pendingStartGame = true;

                CurrentLevel = 1;
                // Only PVP subscribes these five handlers; ClearFunctionFromEvent, run from
                // OnDisable, removes them. The four custom handlers share one event and each
                // returns early unless its own request or response code matches.
                Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleStartGameReady;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseGameReady;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestGameEnd;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleRetryRequest;

                // Set pvp time limit
                endGameWaitTime = 0.0f;
                gameTimer.TimeLimit = PVP_TIME_LIMIT;

                // Stopping by name before starting keeps only one start countdown running on this
                // component.
                StopCoroutine("WaitForSecondsStartGame");
                StartCoroutine("WaitForSecondsStartGame");
                #endregion
                break;

            case GamePlayMode.FakePVP:
                Manager.MunerisWrapper.CompleteAction("1stPVP");

                pendingStartGame = true;
                CurrentLevel = 1;
                endGameWaitTime = 0.0f;
                gameTimer.TimeLimit = PVP_TIME_LIMIT;

                StopCoroutine("WaitForSecondsStartGame");
                StartCoroutine("WaitForSecondsStartGame");
                break;
        }
    }

    /// <summary>
    /// Waits three seconds of scaled time, so a pause that zeroes Time.timeScale stalls it. In PVP
    /// it only sends StartGameReady and leaves pendingStartGame to the handshake handlers. FakePVP
    /// has no peer, so it clears the flag itself.
    /// </summary>
    private IEnumerator WaitForSecondsStartGame()
    {
        yield return new WaitForSeconds(3.0f);

        switch (currentGameMode)
        {
            case GamePlayMode.PVP:
                Manager.RequestManager.SendStartGameReady(new Hashtable());
                break;

            case GamePlayMode.FakePVP:
                pendingStartGame = false;
                break;
        }
    }

    /// <summary>
    /// Pairs with the subscriptions made in Awake; removing a delegate that was never added, as in
    /// PVE, has no effect.
    /// </summary>
    public void OnDisable()
    {
        if (Manager.PhotonNetworkManager != null)
        {
            Debug.Log("--->>>OnDisable");
            ClearFunctionFromEvent();
        }
    }

    #region Clear function from event
    public void ClearFunctionFromEvent()
    {
        Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleStartGameReady;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseGameReady;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestGameEnd;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRetryRequest;
    }
    #endregion

    /// <summary>
    /// Falls back to a UnitManager on this object when none was assigned, then routes its win/lose
    /// notifications into CheckWinLose.
    /// </summary>
    public void Start()
    {
        if (unitManager == null)
        {
            unitManager = GetComponent<UnitManager>();
        }

        unitManager.winLoseHandler += CheckWinLose;
    }

    /// <summary>
    /// Asks the sender for the current result; a sender that is not a UnitManager leaves the result
    /// Normal, so nothing happens.
    /// </summary>
    public void CheckWinLose(object sender)
    {
        PlayerWinLose check = PlayerWinLose.Normal;

        if (sender is UnitManager)
        {
            UnitManager unitMgr = (UnitManager)sender;
            check = unitMgr.CheckWinLose();
        }

        // Acts only on a decided result that differs from the stored one. In PVP only the host
        // saves its record and informs the client, which saves its own in HandleRequestGameEnd;
        // PVE and FakePVP stop after ProcessGameEnd.
        if (this.playerWinLose != check && check != PlayerWinLose.Normal)
        {
            ProcessGameEnd(check);

            // Send Game End Request to another player
            if (currentGameMode == GamePlayMode.PVP && Manager.PhotonNetworkManager.IsHost())
            {
                Manager.UserProfileManager.SavePVPRecord(check);
                SendGameEndRequest();
            }
        }
    }

    /// <summary>
    /// Reached from CheckWinLose, from the host's GameEnd request on the client, and from a
    /// disconnect. It fixes the stored outcome once with its sound cue, notifies both sides' units
    /// from the argument, sets the PVP award and restarts the finish coroutine.
    /// </summary>
    public void ProcessGameEnd(PlayerWinLose playerWinLose)
    {
        Manager.Audio.StopBackgroundMusic();
        if (this.playerWinLose == PlayerWinLose.Normal)
        {
            this.playerWinLose = playerWinLose;

            if (this.playerWinLose == PlayerWinLose.Draw)
            {
                // A draw shows the timer as fully run out.
                gameTimer.EllapsedTime = gameTimer.TimeLimit;
            }
            else if (this.playerWinLose == PlayerWinLose.Win)
            {
                Manager.Audio.SoundControl.PlaySFX(SoundConstant.SFX.SHOWTIME, false);
            }
            else
            {
                // Every outcome other than Win and Draw takes this branch and shortens the PVE end
                // delay to 1.5.
                endGameWaitTime = 1.5f;
                Manager.Audio.SoundControl.PlaySFX(SoundConstant.SFX.LOSE, false);
            }
        }

        // The broadcasts use the argument, not the stored outcome, so a later call still notifies
        // units with its own value.
        if (currentGameMode == GamePlayMode.PVE)
        {
            // PVE
            unitManager.BroadcastWinLoseEvent(UnitOwner.Player, playerWinLose);
            // Win is mirrored to the enemy as Lose; any other result is mirrored as Win.
            unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, (playerWinLose == PlayerWinLose.Win) ? PlayerWinLose.Lose : PlayerWinLose.Win);
            // deactivate wave resolver
            unitManager.StopWaveResolver();
        }
        else
        {
            // PVP 
            unitManager.BroadcastWinLoseEvent(UnitOwner.Player, playerWinLose);
            if (playerWinLose == PlayerWinLose.Win)
            {
                unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, PlayerWinLose.Lose);
            }
            else if (playerWinLose == PlayerWinLose.Lose)
            {
                unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, PlayerWinLose.Win);
            }
            else
            {
                unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, PlayerWinLose.Draw);
            }

            // Checked against the profile so that FakePVP, which also takes this branch, computes
            // no award.
            if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
            {
                // Example: on the client, HandleRequestGameEnd has already stored the host's
                // value, say 30, and set pvpPointReceived, so the local result here is discarded
                // and 30 remains.
                int pvpAwardPoint = unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Player);
                if (Manager.PhotonNetworkManager.IsHost())
                {
                    this.pvpAwardPoint = pvpAwardPoint;
                }
                else if (!pvpPointReceived)
                {
                    this.pvpAwardPoint = pvpAwardPoint;
                }
            }

            Debug.Log("local cal " + this.pvpAwardPoint);
        }

        // Restarting by name makes a repeated call replace a pending finish instead of running a
        // second one.
        StopCoroutine("WaitForSecondsGameEnd");
        StartCoroutine("WaitForSecondsGameEnd");
    }

    /// <summary>
    /// Outside PVE no yield is reached, so StartCoroutine runs this whole finish immediately,
    /// inside the ProcessGameEnd call.
    /// </summary>
    private IEnumerator WaitForSecondsGameEnd()
    {
        if (currentGameMode == GamePlayMode.PVE)
        {
            yield return new WaitForSeconds(endGameWaitTime);
        }

        unitManager.GameFinish();
        mpGenerator.TriggerTimer = isPaused;
        gameTimer.StopTimer();

        // The state machine is optional; without one, units and the timer still stop but no
        // GAME_END event is sent.
        if (gameCoreFsm != null)
        {
            gameCoreFsm.SendEvent(GAME_END_EVENT_NAME);
        }
    }


    /// <summary>
    /// Host side: builds the client's view of the result by mirroring Win and Lose and sending
    /// anything else as Draw. It adds the award computed for the enemy units, which are the
    /// client's own. The client's HandleRequestGameEnd requires both keys.
    /// </summary>
    public void SendGameEndRequest()
    {
        Hashtable data = new Hashtable();
        if (playerWinLose == PlayerWinLose.Win)
        {
            data.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Lose);
        }
        else if (playerWinLose == PlayerWinLose.Lose)
        {
            data.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Win);
        }
        else
        {
            data.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Draw);
        }
        data.Add(ParamKeyGameEnd.PVPAwardPoint, unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Enemy));
        Manager.RequestManager.SendRequestGameEnd(data);
    }

    /// <summary>
    /// Polls for time-up in the two PVP modes. In PVP only the host checks, since the client learns
    /// the result from the host's request; the Normal test makes it fire once. PVE has no time-up
    /// handling here.
    /// </summary>
    public void Update()
    {
        switch (currentGameMode)
        {
            case GamePlayMode.PVP:
                if (gameTimer.IsTimeUp() && Manager.PhotonNetworkManager.IsHost() && this.playerWinLose == PlayerWinLose.Normal)
                {
                    // Units resolve the time-up first so that CheckWinLose can read a final result
                    // from them.
                    unitManager.ProcessTimeUp();
                    CheckWinLose(unitManager);
                }
                break;
            case GamePlayMode.FakePVP:
                if (gameTimer.IsTimeUp() && this.playerWinLose == PlayerWinLose.Normal)
                {
                    unitManager.ProcessTimeUp();
                    CheckWinLose(unitManager);
                }
                break;
        }
    }

    public void OnDestroy()
    {
        Debug.Log("levelManager destroy");
    }

    /// <summary>
    /// PVE-only debug button, 100 by 40 pixels at the right screen edge and 80 pixels down, that
    /// forces a win.
    /// </summary>
    public void OnGUI2()
    {
        if (currentGameMode == GamePlayMode.PVE)
        {
            if (GUI.Button(new Rect(Screen.width - 100, 80, 100, 40), "Win"))
            {
                ProcessGameEnd(PlayerWinLose.Win);
            }
        }
    }
    #endregion
    public bool isGamePaused()
    {
        return isPaused;
    }

    /// <summary>
    /// Toggles pause. The current Time.timeScale is saved before zeroing, so a game running at 2
    /// returns to 2 on the next call.
    /// </summary>
    public void PauseInGame()
    {
        isPaused = !isPaused;
        if (isPaused)
        {
            pauseTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
        }
        else
        {
            Time.timeScale = pauseTimeScale;
        }
    }

    /// <summary>
    /// Popup callback: only Confirm advances the state machine; Cancel and Close leave it as is.
    /// </summary>
    public void PressQuitMessage(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                gameCoreFsm.SendEvent(EVENT_NAME_FINISHED);
                break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                break;
        }
    }
    #region  PVP Function

    /// <summary>
    /// Handles the peer's ready request: it clears the pending flag and answers with a ready
    /// response, which lets the peer clear its own flag in HandleResponseGameReady. Each side is
    /// unblocked by whichever message from the other arrives first.
    /// </summary>
    public void HandleStartGameReady(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.StartGameReady, evData))
        {
            return;
        }

        Debug.Log("receive Start game");

        pendingStartGame = false;

        Manager.ResponseManager.SendResponseGameReady(new Hashtable());
    }


    /// <summary>
    /// Handles the peer's answer to this side's ready request; receiving it is enough to start.
    /// </summary>
    public void HandleResponseGameReady(byte eventCode, Hashtable evData)
    {
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGameReady, evData))
        {
            return;
        }

        Debug.Log("receive repsonse Start game");

        pendingStartGame = false;
    }

    /// <summary>
    /// Client side of the host's SendGameEndRequest; a request missing either key is dropped
    /// without ending the game.
    /// </summary>
    public void HandleRequestGameEnd(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.GameEnd, evData))
        {
            return;
        }

        // Error handler - out of sync
        if (!evData.Contains(ParamKeyGameEnd.PlayerWinLose) || !evData.Contains(ParamKeyGameEnd.PVPAwardPoint))
        {
            Debug.Log("Require key not found");
            return;
        }

        // The result arrives already mirrored for this player and is unboxed as int before
        // conversion.
        PlayerWinLose playerWinLose = (PlayerWinLose)(int)evData[ParamKeyGameEnd.PlayerWinLose];

        // Stored and flagged before ProcessGameEnd so that its award step keeps this value.
        pvpAwardPoint = (int)evData[ParamKeyGameEnd.PVPAwardPoint];
        pvpPointReceived = true;

        Debug.Log("recevice " + pvpAwardPoint);
        ProcessGameEnd(playerWinLose);

        Manager.UserProfileManager.SavePVPRecord(playerWinLose);
        Debug.Log("--->>>HandleRequestGameEnd");
    }

    /// <summary>
    /// Forwards the peer's retry choice into the state machine's bool receiveRetryRequest; a
    /// request without the key is ignored.
    /// </summary>
    public void HandleRetryRequest(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.Retry, evData))
        {
            return;
        }

        if (!evData.ContainsKey(ParamKeyRetry.Retry))
        {
            Debug.Log("ParamKeyRetry.Retry not found");
            return;
        }

        bool retry = (bool)evData[ParamKeyRetry.Retry];

        gameCoreFsm.FsmVariables.GetFsmBool("receiveRetryRequest").Value = retry;
        
    }

    /// <summary>
    /// A client state of Disconnected counts as the local player dropping, whatever the event.
    /// Otherwise only Disconnected and PlayerDisconnected events matter, as local and opponent
    /// drops.
    /// </summary>
    public void HandleNetworkEvent(PhotonNetworkEvent e, object data)
    {
        Debug.Log("****** " + name + " : " + e + " " + Manager.PhotonNetworkManager.State);            

        if (Manager.PhotonNetworkManager.State == ClientState.Disconnected)
        {
            // data is cast to int for logging, so the event payload must be a boxed int.
            Debug.Log("player disconnect " + (int)data);
            PlayerDisconnnected(DisconnectState.Player);
        }
        else
        {
            Debug.Log("player disconnect " + (int)data);
            switch (e)
            {
                case PhotonNetworkEvent.Disconnected:
                    PlayerDisconnnected(DisconnectState.Player);
                    break;

                case PhotonNetworkEvent.PlayerDisconnected:
                    PlayerDisconnnected(DisconnectState.Opponent);
                    break;
            }
        }
    }

    /// <summary>
    /// Ends an undecided match as a draw and passes who dropped to the state machine's int
    /// playerDisconnect. It then unsubscribes from network events so that later disconnect events
    /// do not repeat this.
    /// </summary>
    private void PlayerDisconnnected(DisconnectState disconnectPlayer)
    {
        if (playerWinLose == PlayerWinLose.Normal)
        {
            ProcessGameEnd(PlayerWinLose.Draw);
        }

        gameCoreFsm.FsmVariables.GetFsmInt("playerDisconnect").Value = (int)disconnectPlayer;

        Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
    }

    #endregion

    /// <summary>
    /// Builds an OK-only message box whose text depends on whether disconnectedPlayer equals
    /// DisconnectState.Player, the value PlayerDisconnnected stores. Its response goes to
    /// PressQuitMessage, and the retry popup is hidden first.
    /// </summary>
    public void ShowDisconnectPopup(int disconnectedPlayer)
    {
        Localization local = Localization.instance;

        Manager.PopupManager.HidePopup(retryPopupTicket);
        Hashtable popupAttrs = new Hashtable();
        popupAttrs.Add("Title", " ");
        if (disconnectedPlayer == (int)DisconnectState.Player)
        {
            popupAttrs.Add("Message", local.Get("txt_PlayerDisconnectInGame"));
        }
        else
        {
            popupAttrs.Add("Message", local.Get("txt_OpponentDisconnectInGame"));
        }
        popupAttrs.Add("OKButtonLabel", local.Get("txt_OK"));
        popupAttrs.Add("CloseButtonVisible", "False");
        popupAttrs.Add("CancelButtonVisible", "False");
        popupAttrs.Add("PopupIcon", "caution_title");
        // The popup type's integer value, as a string, serves as the definition id.
        var id = ((int)PopupType.MessageBox).ToString();
        Definition popupDefinition = new Definition(id);
        popupDefinition.AttributeMap = popupAttrs;
        Manager.PopupManager.ShowPopup(PressQuitMessage, popupDefinition);
    }
}
