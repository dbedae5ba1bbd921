using UnityEngine;

namespace HutongGames.PlayMaker.Actions{
    /// <summary>
    /// Moves the owner's unit in HeroMoveDirection; on entering, the HeroControlButtons drive it.
    /// </summary>
    [ActionCategory("Game Logic - Hero")]
    public class HeroControl : FsmStateAction
    {
        public Character.Direction HeroMoveDirection { get; set; }

        public override void OnEnter(){
            foreach (HeroControlButton button in Object.FindObjectsOfType(typeof(HeroControlButton)))
            {
                button.HeroController = this;
            }
        }

        public void Move(){
            Owner.GetComponent<Character>().moveDirection = HeroMoveDirection;
        }
    }
}
