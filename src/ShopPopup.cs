/*
 * Builds and runs the shop popup. SetupPopUp shows or hides the reward-video and offerwall
 * buttons, depending on what MunerisController reports as available, and it may show one
 * limited-time package. SetupPackage can then be called to fill the package table for one
 * currency. Show and Hide play the bounce tween forward or in reverse and get the animation-end
 * callback by name. FinishShow and FinishHide swap the background music in and out through the
 * audioClip field. FinishHide also destroys the popup.
 */
using UnityEngine;

public class ShopPopup : PopupController {
    /// <summary>
    /// Dimming backdrop. Its sprite is turned on when shown, and its GameObject is deactivated in
    /// FinishHide.
    /// </summary>
    [SerializeField]
    private UISprite screenPlane;
    /// <summary>
    /// Root of the free-coins offer button. It is hidden when no reward video is available, and it
    /// may be moved to the centre when the offerwall button is hidden.
    /// </summary>
    [SerializeField]
    private GameObject freeCoinsPrefab;
    [SerializeField]
    private GameObject otherOfferPrefab;

    [SerializeField]
    private UISprite freeCoinsBtn;
    [SerializeField]
    private UISprite freeCoinsWord;
    [SerializeField]
    private UISprite otherOfferWord;
    [SerializeField]
    private UILabel message;
    [SerializeField]
    private TweenScaleWithBounce animationObject;

    [SerializeField]
    private UITable packageTable;
    [SerializeField]
    private ShopPackage shopPackage;
    [SerializeField]
    private AudioClip audioClip;

    /// <summary>
    /// Holds at most one limited-time package. SetupPopUp hides it first, so it only appears if
    /// SetupSpecialPackage finds a qualifying definition.
    /// </summary>
    [SerializeField]
    private SpecialPackageSlot spPackageSlot;

    private AudioSource playingClip;

    protected int transferCoinsNum = 1;
    protected int transferRate = 100;
    
    public override PopupType GetPopupType() {
        return PopupType.Shop;
    }

    /// <summary>
    /// Lets the Android back key close the shop like the close button.
    /// </summary>
    void Update() {
        if (Application.platform == RuntimePlatform.Android) {
            if (Input.GetKeyUp(KeyCode.Escape)) {
                ClosePressed();
            }    
        }  
    }

    /// <summary>
    /// Discards the definition and forwards nulls, so both overloads take the same setup path.
    /// </summary>
    public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
        SetupPopUp(pHandler, null, null);   
    }

    public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
        responseHandler = pHandler;
        spPackageSlot.gameObject.SetActive(false);
        SetupSpecialPackage(PackageConfiguration.PackageType.LimitedTime);

        // Each offer button is hidden on its own, based on the matching availability check.
        if(!MunerisController.Instance.HasRewardVideo()) {
            freeCoinsPrefab.SetActive(false);
        }

        if(!MunerisController.Instance.HasOfferwall()) {
            otherOfferPrefab.SetActive(false);

            // Midpoint of the two buttons' local x positions. For example, -200 and 200 give 0.
            // The free-coins button is moved there only if it is still visible.
            var centredX =( otherOfferPrefab.transform.localPosition.x + freeCoinsPrefab.transform.localPosition.x ) /2f;

            if(MunerisController.Instance.HasRewardVideo()) {
                freeCoinsPrefab.transform.localPosition = new Vector3(centredX, freeCoinsPrefab.transform.localPosition.y, freeCoinsPrefab.transform.localPosition.z);
            }
        }

        isReady = true;
    }

    /// <summary>
    /// Creates one ShopPackage per matching definition under packageTable. Calling this twice adds
    /// a second set of rows.
    /// </summary>
    public void SetupPackage(BuyUnit pUnit) {
        foreach(Definition def in Manager.PackageConfig.DefParser.Definitions) {
            // A definition with any packageType attribute is a special package and is left to
            // SetupSpecialPackage. Only entries whose unitType equals the enum name of pUnit are
            // used.
            if(def.GetAttributeValue("packageType") == null && def.GetAttributeValue("unitType") == pUnit.ToString()) {
                ShopPackage package = Instantiate(shopPackage) as ShopPackage;
                package.transform.parent = packageTable.transform;
                package.SetupPackage(def.Key);
            }
        }
        // Lays the new rows out once, after all of them are parented.
        packageTable.Reposition();
    }

    #region Custom

    /// <summary>
    /// With no special sale running, the slot is forced off and nothing else is checked.
    /// </summary>
    public void SetupSpecialPackage(PackageConfiguration.PackageType packageType) {
        if(!Manager.MunerisWrapper.IsSpecialSale) {
            spPackageSlot.gameObject.SetActive(false);
            return;
        }

        var spPackageList = Manager.PackageConfig.GetPackageListByType(packageType);
        Debug.Log("SetupSpecialPackage " + packageType + " Count:" + spPackageList.Count);

        // An empty list returns without touching the slot, so it keeps whatever state the caller
        // left it in.
        if(spPackageList.Count < 1) {
            return;
        }

        if(packageType == PackageConfiguration.PackageType.LimitedTime) {
            // Hours since install, as a fractional double.
            var installedTimeTotalHours = Manager.InstalledTimeSpan.TotalHours;

            foreach(Definition def in spPackageList) {
                Debug.Log("ShopPackage - " + def.Key);

                // int.Parse throws if retentionPeriod is missing or not a whole number.
                var retentionPeriod = int.Parse(def.GetAttributeValue("retentionPeriod"));

                // The first definition still inside its window wins. With retentionPeriod 48, the
                // package shows at 30.5 hours and is skipped at 50 hours.
                if(retentionPeriod > installedTimeTotalHours) {
                    spPackageSlot.gameObject.SetActive(true);
                    spPackageSlot.SetupSpecialPackage(Instantiate(shopPackage) as ShopPackage, def);
                    return;
                }
            }

            // Every definition has expired, so the slot is hidden.
            spPackageSlot.gameObject.SetActive(false);
        }
    }


    #endregion

    #region Show/Hide
    public override void Show() {
        screenPlane.enabled = true;
        screenPlane.gameObject.SetActive(true);

        isShowing = true;
        isReady = false;

        // The tween reports completion by calling OnShowAnimationEnd by name on this GameObject.
        // Without a tween, the end step runs at once.
        if(animationObject) {
            animationObject.eventReceiver = gameObject;
            animationObject.callWhenFinished = "OnShowAnimationEnd";
            animationObject.reverseTween = false;
            
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else {
            OnShowAnimationEnd();
        }
    }
    
    /// <summary>
    /// Plays the same tween in reverse, then calls OnHideAnimationEnd.
    /// </summary>
    public override void Hide() {
        screenPlane.enabled = false;
        isReady = false;

        if(animationObject) {
            animationObject.eventReceiver = gameObject;
            animationObject.callWhenFinished = "OnHideAnimationEnd";
            animationObject.reverseTween = true;
            
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else {
            OnHideAnimationEnd();
        }
    }

    public override void FinishShow() {
        screenPlane.enabled = true;
        base.FinishShow();

        // Plays the shop music, then stores the previous track in audioClip. FinishHide can then
        // restore that track through the same field.
        if(audioClip) {
            AudioClip cache = Manager.Audio.SoundControl.BgmSound;
            Manager.Audio.PlayBackgroundMusic(audioClip);
            audioClip = cache;
        }
    }

    public override void FinishHide() {
        GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.SetActive(false);
        base.FinishHide();

        // Destroy takes effect at the end of the frame, so the music restore below still runs.
        Destroy(gameObject);

        if(audioClip) {
            Manager.Audio.PlayBackgroundMusic(audioClip);
        }
    }
    #endregion

    #region Buttons
    /// <summary>
    /// Starts loading the reward video and closes the shop in the same step.
    /// </summary>
    public void FreeGemPressed() {
        Debug.Log("on FreeGemPressed!!!");

        MunerisController.Instance.LoadRewardVideo();
        ClosePressed();
    }
    
    public void OtherOfferPressed() {
        Debug.Log("on OtherOfferPressed!!!");

        MunerisController.Instance.LoadOfferWall();
        ClosePressed();
    }
    #endregion
}
