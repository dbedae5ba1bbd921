/*
 * Fills one side of the PVP ready panel from either the player's or the enemy's PVP profile,
 * chosen by isPlayer. RefreshInfo sets the hero icon, name, win and loss counts, and the army,
 * skill and item icons from the config definitions. When the panel is active it also starts a
 * coroutine that downloads the profile picture into a fresh material.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVPInfo : MonoBehaviour
{
    [SerializeField]
    private bool isPlayer = false;

    [SerializeField]
    private UILabel playerName = null;

    [SerializeField]
    private UITexture profilePicture = null;
    [SerializeField]
    private UILabel statusLabel = null;

    [SerializeField]
    private UILabel winRecord = null;
    [SerializeField]
    private UILabel winLabel = null;
    [SerializeField]
    private UILabel loseRecord = null;
    [SerializeField]
    private UILabel loseLabel = null;
    [SerializeField]
    private UISprite heroIcon = null;

    [SerializeField]
    private UISprite[] armyList = null;

    [SerializeField]
    private UISprite[] skillList = null;

    [SerializeField]
    private UISprite[] itemList = null;


    Material mMat = null;
    Texture2D mTex;

    /// <summary>
    /// Indexed by hero number minus one, so it covers hero numbers 1 to 3.
    /// </summary>
    string[] KEY_IMAGE_HERO = new string[] { "icon_garfield", "icon_odie", "icon_nermal" };

    // Use this for initialization
    void Awake()
    {
        // The enemy panel is hidden until the ready page shows it, before it is filled, so that its
        // picture loads only once it is shown and refreshed.
        if (!isPlayer)
            gameObject.SetActive(false);

        RefreshInfo();
    }

    public void RefreshInfo()
    {
        PVPProfile pvpProfile = isPlayer ? Manager.UserProfileManager.PvpProfile : Manager.UserProfileManager.EnemyProfile;

        if (heroIcon != null)
        {
            // The hero number is the integer after the first four characters of HeroKey, so a
            // number of 2 selects the second entry of KEY_IMAGE_HERO.
            int heroNumber = int.Parse(pvpProfile.HeroKey.Substring(4));
            heroIcon.spriteName = KEY_IMAGE_HERO[heroNumber - 1];
        }

        if (playerName != null)
        {
            playerName.text = pvpProfile.PlayerName;
        }

        Localization localizer = Localization.instance;
        if (winRecord != null)
        {
            // The counts come from UserProfileManager's PVP record rather than from pvpProfile,
            // and winLabel, loseRecord and loseLabel must be assigned whenever winRecord is.
            winRecord.text = Manager.UserProfileManager.PVPRecordWin.ToString();
            winLabel.text = localizer.Get("txt_Win");
            loseRecord.text = Manager.UserProfileManager.PVPRecordLose.ToString();
            loseLabel.text = localizer.Get("txt_Lose");
        }
        

        // The first two army entries are skipped and entry i fills slot i - 2, so six entries fill
        // slots 0 to 3; an entry of "Lock" hides its slot.
        for (int i = 2; i < pvpProfile.SelectedSummonArmy.Count; i++)
        {
            if (pvpProfile.SelectedSummonArmy[i] != "Lock")
            {
                Definition armyDefinition = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(pvpProfile.SelectedSummonArmy[i]);
                armyList[i - 2].enabled = true;
                // The sprite name is read from the definition's "icon" attribute, and the cast
                // requires that attribute to be a string.
                armyList[i - 2].spriteName = (string)armyDefinition.AttributeMap["icon"];
            }
            else
            {
                armyList[i - 2].enabled = false;
            }

        }

        // Skills and items each have four slots, and slots past the end of the selected list are
        // hidden, so two skills leave slots 2 and 3 off.
        for (int i = 0; i < 4; i++)
        {
            if (i < pvpProfile.SelectedSP.Count)
            {
                Definition skillDefinition = Manager.SpConfig.GetDefinitionByInternalKey(pvpProfile.SelectedSP[i]);
                skillList[i].enabled = true;
                skillList[i].spriteName = (string)skillDefinition.AttributeMap["icon"];
            }
            else
            {
                skillList[i].enabled = false;
            }
        }

        List<string> selectedItem = pvpProfile.SelectedItem;
        for (int i = 0; i < 4; i++)
        {
            if (i < selectedItem.Count)
            {
                Definition inventoryDefinition = Manager.ItemConfig.GetDefinitionByInternalKey(selectedItem[i]);
                itemList[i].enabled = true;
                itemList[i].spriteName = (string)inventoryDefinition.AttributeMap["icon"];
            }
            else
            {
                itemList[i].enabled = false;
            }
        }

        // Coroutines cannot run on an inactive object, so the picture loads only once the panel is
        // shown; a null or empty PlayerPic leaves the current texture in place.
        if (gameObject.activeInHierarchy && profilePicture != null && pvpProfile.PlayerPic != null && pvpProfile.PlayerPic != string.Empty)
        {
            Debug.Log("PVPinfo Load texture " + pvpProfile.PlayerPic);
            StartCoroutine(LoadTexture(pvpProfile.PlayerPic));
        }
    }

    IEnumerator LoadTexture(string playerPic)
    {
        WWW www = new WWW(playerPic);
        // Yielding the WWW waits until the download has finished.
        yield return www;

        // assign texture
        mTex = www.texture;
        if (mTex != null)
        {
            // A new material is made for each load so the downloaded texture does not change a
            // shared material; the one of an earlier load is released with its texture.
            Material oldMat = mMat;
            if (profilePicture.material == null)
                mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
            else
                mMat = new Material(profilePicture.material);
            profilePicture.material = mMat;
            if (oldMat != null)
            {
                Destroy(oldMat.mainTexture);
                Destroy(oldMat);
            }
            mMat.mainTexture = mTex;
            profilePicture.MakePixelPerfect();
        }

        // clean memory
        www.Dispose();
    }
}
