/*
 * A PlayMaker action that, when its state is entered, puts the battle controls into a tutorial
 * state. It locks the item and skill buttons, then locks, disables and greys out the summon
 * buttons. Last, it resets MP on the owner's TutorialObjectCollector. Buttons are found through
 * the scene objects named ItemControl, SkillControl, AutoHeroControl and SummonControl, so those
 * objects must exist when the state is entered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions{
    /// <summary>
    /// setup item / skill / summon internal button
    /// </summary>									
    [Tooltip("Setup Tutorial")]
    [ActionCategory("Game Logic - Tutorial")]
    public class TutorialSetup : FsmStateAction
    {
        public const string TUTORIAL_ALLY_KEY = "G01";
        public const string TUTORIAL_HERO01_SKILL_KEY = "HEROSP01";
        public const string TUTORIAL_HERO02_SKILL_KEY = "HEROSP05";
        public const string TUTORIAL_HERO03_SKILL_KEY = "HEROSP09";

        public FsmOwnerDefault ownerDefault;

		public bool lockAll;
        protected UserProfile userProfile;

		public override void OnEnter(){

            userProfile = Manager.UserProfileManager.GetSelectedProfile();

            setupItem();

            setupSkill();

            setupSummon();

            // The owner target must carry a TutorialObjectCollector, or the MP lines below fail.
            GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);

            TutorialObjectCollector collector = go.GetComponent<TutorialObjectCollector>();
            // MP starts at level zero with 30 required, and the button colour is redrawn for zero
            // MP so the display matches.
            collector.mpGenerator.CurrentMPLevel = 0;
            collector.mpGenerator.RequireMP = 30;
            collector.mpButton.UpdateMPColor(0);

        }

        private void setupItem(){

            SlotItemButton[] itemButton = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();

            for (int i = 0 ; i < itemButton.Length ; i++ )
            {
                itemButton[i].LockButton();
            }

        }

        private void setupSkill(){

            SkillButton[] skillButton = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();

            for (int i = 0 ; i < skillButton.Length ; i++ )
            {
                skillButton[i].LockButton();
            }

        }

        private void setupSummon(){

			AutoHeroSummonButton[] autoHeroButtons =  GameObject.Find("AutoHeroControl").GetComponentsInChildren<AutoHeroSummonButton>();
			SummonButton[] summonControlButtons =  GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>();
            // Auto hero buttons go into a list of SummonButton, so both groups get the same
            // treatment in the loop below.
            List<SummonButton> summonButton = new List<SummonButton>(autoHeroButtons);
            summonButton.AddRange(summonControlButtons);

            for (int i = 0 ; i < summonButton.Count ; i++ )
            {
                    summonButton[i].summonIndex = -1;
                    summonButton[i].LockButton();


                    // Turning off the component and its collider stops input, while the child
                    // sprite is forced on and tinted half grey so the button still shows, dimmed.
                    summonButton[i].enabled = false;
                    summonButton[i].GetComponent<Collider>().enabled = false;
                    summonButton[i].GetComponentInChildren<UISprite>().enabled = true;
                    summonButton[i].GetComponentInChildren<UISprite>().color = new Color(0.5f,0.5f,0.5f);
             }

        }

    }

}
