/*
 * Turns press and release of a left or right on-screen button into hero movement through an
 * assigned HeroControl.
 */
using UnityEngine;


public class HeroControlButton : MonoBehaviour {

    HutongGames.PlayMaker.Actions.HeroControl heroControl;

    bool isReady;

    public bool disableControl;
    public bool isLeftButton = true;		

	// Use this for initialization
	void Start () {
	
	}

    public HutongGames.PlayMaker.Actions.HeroControl HeroController
    {
        get { return heroControl; }
        set
        {
            heroControl = value;
            if (heroControl != null)
                isReady = true;
        }
    }

    void OnPress(bool isPressed)
    {
        // Presses are ignored until HeroController has been given a non-null value, and while
        // disableControl is set.
        if (!isReady || disableControl)
            return;

        if (isPressed)
        {
            if(isLeftButton)
                heroControl.HeroMoveDirection = Character.Direction.Left;
            else
                heroControl.HeroMoveDirection = Character.Direction.Right;
        }
        else
            heroControl.HeroMoveDirection = Character.Direction.None;

        // Move runs on both press and release, so a release applies the None direction.
        heroControl.Move();
    }

}
