/*
 * Holds a scene's audio clips and routes every play request through Manager.Audio. Awake reloads
 * the stored volume, can log the scene's audio listeners, starts the background clip when
 * auto-play is on and assigns itself to Manager.Audio.SoundControl. Effects are picked by
 * position: CommonSFX ordinals index CommonSFXList and plain ints index SFXList, and picks past
 * the end of a list are skipped without error.
 */
using System;

using UnityEngine;

public class SoundControl : MonoBehaviour {

    #region Field & Property

    /// <summary>
    /// Order must match the CommonSFX enum, since PlayCommonSFX uses the enum's ordinal as the
    /// index into this array.
    /// </summary>
    [SerializeField]
    private AudioClip[] CommonSFXList;

    [SerializeField]
    private AudioClip[] SFXList;

    // BGM
    [SerializeField]
    private AudioClip bgmSound;
    public AudioClip BgmSound {
        get { return bgmSound; }
        set { bgmSound = value; }
    }

    /// <summary>
    /// When true, Awake logs the current scene and the name of each AudioListener found, to help
    /// diagnose listener setup.
    /// </summary>
    [SerializeField]
    private bool checkAudioListener;

    /// <summary>
    /// Gates the automatic background clip in both Awake and OnEnable; PlayBGMWithVolume ignores
    /// it.
    /// </summary>
    [SerializeField]
    private bool automaticalPlayBGM = false;

    #endregion

    #region Event Handler

    public void Awake() {
        Manager.Audio.ReloadSoundVolume();

        if (checkAudioListener) {
            Debug.Log("--- Check audio listener in " + Manager.SceneManager.CurrentScene);
            AudioListener[] listeners = FindObjectsOfType( typeof(AudioListener) ) as AudioListener[];
            foreach( AudioListener listener in listeners ) {
                Debug.Log( listener.name );
            }
        }

        // BGM
        if( ( bgmSound != null ) && automaticalPlayBGM ) {
            Manager.Audio.PlayBackgroundMusic( bgmSound );
        }

        // Assigned on every Awake, so the most recently awakened SoundControl is the one the audio
        // manager holds.
        Manager.Audio.SoundControl = this;
    }

    /// <summary>
    /// Runs on every re-enable as well as right after Awake, so the background clip is requested
    /// again whenever the object becomes active.
    /// </summary>
    public void OnEnable() {
        // BGM
        if( ( bgmSound != null ) && automaticalPlayBGM ) {
            Manager.Audio.PlayBackgroundMusic( bgmSound );
        }
    }

    public void OnDisable() {
    }
    #endregion

    #region Public Functions

    // BGM

    public void PlayBGMWithVolume( float volume ) {
        Manager.Audio.PlayBackgroundMusic( bgmSound, volume );
    }

    // SFX

    public enum CommonSFX {
        Unlock,
        Message,
        Warning,
        PopupClose,
        Button01,
        Button02
    }

    /// <summary>
    /// For example, Warning has ordinal 2, so it plays only if CommonSFXList holds at least three
    /// clips; otherwise nothing happens.
    /// </summary>
    public void PlayCommonSFX( CommonSFX sfx ) {
        if( CommonSFXList.Length > (int)sfx ) {
            PlaySFX( CommonSFXList[(int)sfx], false );
        }
    }

    public void PlayCommonSFX( CommonSFX sfx, float volume ) {
        if( CommonSFXList.Length > (int)sfx ) {
            PlaySFX( CommonSFXList[(int)sfx], false, volume );
        }
    }

    public enum InGameSFX {
        Victory,
        Fail,
        Summon,
        PickCoin,
        PickMP,
        PickGem,
        PickItem,
        Heal,
        MPLevelUp,
    }

    public enum LobbySFX {
        Ready,
        LobbyIntro
    }

    public enum UpgradeSFX {
        PurchaseSuccess,
        UnlockItem,
    }

    public void PlaySFX( int sfx ) {
        PlaySFX( sfx, false );
    }

    public void PlaySFX( int sfx, bool loop ) {
        // An index at or beyond SFXList.Length is skipped without error.
        if( SFXList.Length > sfx ) {
            PlaySFX( SFXList[sfx], loop );
        }
    }

    public void PlaySFX( int sfx, float volume ) {
        if( SFXList.Length > sfx ) {
            PlaySFX( SFXList[sfx], false, volume );
        }
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Exceptions from Manager.Audio.Play are caught and logged with the scene and clip name, so a
    /// failed effect never reaches the caller.
    /// </summary>
    private void PlaySFX( AudioClip clip, bool loop ) {
        try {
            Manager.Audio.Play( clip, loop );
        }
        catch( Exception exception ) {
            Debug.Log( "** EXCEPTION " + exception.Message + "\n" + Manager.SceneManager.CurrentScene + " Fail to play SFX : " + clip.name );
        }
    }

    private void PlaySFX( AudioClip clip, bool loop, float volume ) {
        try {
            // Plays at the world origin with the given volume, unlike the two-argument overload.
            Manager.Audio.Play( clip, loop, Vector3.zero, volume );
        }
        catch( Exception exception ) {
            Debug.Log( "** EXCEPTION " + exception.Message + "\n" + Manager.SceneManager.CurrentScene + " Fail to play SFX : " + clip.name );
        }
    }

    #endregion
}
