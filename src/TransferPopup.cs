/*
 * Lets the player convert gems into cookies at a fixed rate of transferRate cookies per gem, in
 * steps of 1 or 10. SetupPopUp caches the floating "- n / + m" effect labels, their tweens and
 * start positions. TransferToCookies checks the gem balance, calls
 * MunerisWrapper.TransferGemToCookie, replays the effect tweens and refreshes the counters.
 * RefreshTransferInfo turns each amount button white or gray according to the current gem count. A
 * "more gems" request is recorded in moreGemsPressed and acted on in FinishHide, which opens the
 * shop with gem packages after this popup is destroyed.
 */
using UnityEngine;

public class TransferPopup : PopupController {
    [SerializeField]
    private UISprite screenPlane;
    [SerializeField]
    private UISprite icon;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel message;
    [SerializeField]
    private UISprite image;
    [SerializeField]
    private UILabel imageText;
    [SerializeField]
    private UILabel okButtonLabel;
    [SerializeField]
    private UILabel cancelButtonLabel;

    [SerializeField]
    private UIImageButton okButton;
    [SerializeField]
    private UIImageButton cancelButton;
    [SerializeField]
    private UIImageButton closeButton;

    [SerializeField]
    private UIImageButton freeGemButton;

    [SerializeField]
    private UISprite okBtnGem;

    [SerializeField]
    private UIImageButton x10Button;
    [SerializeField]
    private UILabel x10ButtonLabel;
    [SerializeField]
    private UISprite x10Btngem;

    [SerializeField]
    private TweenScaleWithBounce animationObject;

    [SerializeField]
    private UILabel currentCookie;
    [SerializeField]
    private UILabel currentGems;
    [SerializeField]
    private UILabel transferCookie;
    [SerializeField]
    private UILabel transferGem;

    /// <summary>
    /// Labels that float up 30 units to show the last transfer. Their tweens and start positions
    /// are cached once in SetupPopUp.
    /// </summary>
    [SerializeField]
    private UILabel transferCookieEffect;
    [SerializeField]
    private UILabel transferGemEffect;
    private Vector3 initCookiePos;
    private Vector3 initGemPos;

    private TweenPosition tweenTransferCookiePos;
    private TweenPosition tweenTransferGemPos;
    private TweenColor tweenTransferCookieColor;
    private TweenColor tweenTransferGemColor;

    protected Definition def;
    private Configuration config;

    /// <summary>
    /// Set by GetGemsPressed and read in FinishHide to open the gem shop.
    /// </summary>
    private bool moreGemsPressed;
    /// <summary>
    /// Amount used by the next transfer and by the "x n" labels. TransferPressed sets it to 1, and
    /// TransferX10Pressed sets it to 10.
    /// </summary>
    private int transferGemsNum = 1;
    /// <summary>
    /// Cookies granted per gem. For example, 10 gems give 1000 cookies.
    /// </summary>
    private int transferRate = 100;

    public override PopupType GetPopupType() {
        return PopupType.Transfer;
    }

    /// <summary>
    /// Must run before any transfer, because TransferToCookies uses the cached tween components and
    /// start positions.
    /// </summary>
    public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
        responseHandler = pHandler;
        def = pDef;

        Localization localization = Localization.instance;
        title.text = localization.Get("txt_TransferTitle");
        message.enabled = false;

        this.tweenTransferCookiePos = transferCookieEffect.GetComponent<TweenPosition>();
        this.tweenTransferCookieColor = transferCookieEffect.GetComponent<TweenColor>();
        this.tweenTransferGemPos = transferGemEffect.GetComponent<TweenPosition>();
        this.tweenTransferGemColor = transferGemEffect.GetComponent<TweenColor>();
        // Start positions are recorded once, so every replay begins from the same spot instead of
        // from where the last tween ended.
        initCookiePos = transferCookieEffect.transform.localPosition;
        initGemPos = transferGemEffect.transform.localPosition;

        // A single space keeps the effect labels blank until the first transfer.
        transferCookieEffect.text = " ";
        transferGemEffect.text = " ";

        RefreshTransferInfo ();

        isReady = true;
    }

    /// <summary>
    /// Ignores the configuration and reuses the two-argument setup.
    /// </summary>
    public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
        responseHandler = pHandler;
        SetupPopUp( pHandler, pDef );
    }

    public override void Show() {
        // Turns the panel back on, since FinishHide disables it. The backdrop sprite stays off
        // until FinishShow.
        GetComponent<UIPanel>().enabled = true;
        screenPlane.enabled = false;
        screenPlane.gameObject.SetActive(true);

        isShowing = true;
        isReady = false;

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

    public override void FinishShow()
    {
        screenPlane.enabled = true;

        base.FinishShow();
    }

    public override void FinishHide() {
        GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.SetActive(false);

        base.FinishHide();
        
        Destroy(gameObject);

        // Opens the shop after this popup is destroyed and fills it with gem packages only.
        if(moreGemsPressed){
            (Manager.PopupManager.ShowPopup(PopupType.Shop, null, null, null) as ShopPopup).SetupPackage(BuyUnit.Gems);
            moreGemsPressed = false;
        }
    }

    /// <summary>
    /// Confirm, cancel and close requests are ignored while the matching button is not active in
    /// the hierarchy.
    /// </summary>
    public override void ConfirmPressed() {
        if(!okButton.gameObject.activeInHierarchy) return;

        base.ConfirmPressed();
    }

    public override void CancelPressed() {
        if(!cancelButton.gameObject.activeInHierarchy) return;

        base.CancelPressed();
    }

    public override void ClosePressed() {
        if(!closeButton.gameObject.activeInHierarchy) return;

        base.ClosePressed();
    }

    public void Update () {
    }

    /// <summary>
    /// Closes first. The shop itself is opened later, from FinishHide.
    /// </summary>
    private void GetGemsPressed () {
        ClosePressed ();
        moreGemsPressed = true;
    }

    private void TransferPressed () {
        // transferGemsNum keeps the last chosen amount, so RefreshTransferInfo shows whichever
        // of 1 or 10 was pressed last.
        transferGemsNum = 1;
        TransferToCookies();
    }

    private void TransferToCookies() {
        // Does nothing unless the profile holds at least transferGemsNum gems. With 7 gems, a
        // 10-gem transfer is silently skipped.
        if (Manager.UserProfileManager.GetSelectedProfile().Gems >= transferGemsNum && transferGemsNum != 0) {
            Manager.MunerisWrapper.TransferGemToCookie (transferGemsNum);
            transferGemEffect.text = "- " + transferGemsNum.ToString ();
            // With 10 gems at rate 100, the labels read "- 10" and "+ 1000".
            transferCookieEffect.text = "+ " + (transferGemsNum * transferRate).ToString ();
            transferGemEffect.enabled = true;
            transferCookieEffect.enabled = true;

            // Each effect label rises 30 units above its recorded start.
            Vector3 tempPos = initCookiePos;
            tempPos.y += 30;
            tweenTransferCookiePos.from = initCookiePos;
            tweenTransferCookiePos.to = tempPos;
            
            tempPos = initGemPos;
            tempPos.y += 30;
            tweenTransferGemPos.from = initGemPos;
            tweenTransferGemPos.to = tempPos;

            // Reset restarts each tween from its beginning, so repeated presses replay the effect.
            tweenTransferCookiePos.Reset();
            tweenTransferCookiePos.enabled = true;
            tweenTransferGemPos.Reset();
            tweenTransferGemPos.enabled = true;
            tweenTransferCookieColor.Reset();
            tweenTransferCookieColor.enabled = true;
            tweenTransferGemColor.Reset();
            tweenTransferGemColor.enabled = true;

            Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
            // Re-reads the balances after the transfer so the counters and button tints match the
            // new gem count.
            RefreshTransferInfo ();
        }
    }

    private void TransferX10Pressed () {
        transferGemsNum = 10;
        TransferToCookies();
    }
    
    private void RefreshTransferInfo () {
        transferGem.text = "x " + transferGemsNum;
        transferCookie.text = "x " + transferGemsNum*transferRate;
        currentCookie.text = Manager.UserProfileManager.GetSelectedProfile().Coins.ToString ();
        currentGems.text = Manager.UserProfileManager.GetSelectedProfile().Gems.ToString ();

        // Only the tint changes. With 7 gems, the single-gem button is white and x10 is gray, but
        // both stay clickable, and the balance check in TransferToCookies blocks the transfer.
        if (Manager.UserProfileManager.GetSelectedProfile().Gems >= 1 && transferGemsNum != 0) {
            okButton.target.color = Color.white;
            okButtonLabel.color = okButton.target.color;
            okBtnGem.color = okButton.target.color;
        } else {
            okButton.target.color = Color.gray;
            okButtonLabel.color = okButton.target.color;
            okBtnGem.color = okButton.target.color;
        }
     
        if (Manager.UserProfileManager.GetSelectedProfile().Gems >= 10 && transferGemsNum != 0) {
            x10Button.target.color = Color.white;
            x10ButtonLabel.color = x10Button.target.color;
            x10Btngem.color = x10Button.target.color;
        } else {
            x10Button.target.color = Color.gray;
            x10ButtonLabel.color = x10Button.target.color;
            x10Btngem.color = x10Button.target.color;
        }

        // Redraws the panel so the new label text and colours show at once.
        transferGem.panel.Refresh();
    }
}
