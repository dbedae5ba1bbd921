/*
 * Drives a button with a cooldown: a release swaps it to its disabled sprite and fills a
 * UIFilledSprite to 1, and Update drains that fill to 0 over FillDuration seconds before restoring
 * the normal sprite. While filling, hover and press input are ignored. Buttons can share a
 * cooldown group, so releasing one also starts the same cooldown on every group member through
 * TriggerButton. Group-wide helpers set the duration or trigger state on each member.
 */
using UnityEngine;

using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Filled Image Button")]
public class UIFilledButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string disabledSprite;
	public string pressedSprite;
	private UILabel label;
	
	public UIFilledSprite fillTarget;
	private float fillDuration;
	
	public bool filling;
	public bool allowPress = true;
	
	private  List<UIFilledButton> coolDownGroup;
	
	public float FillDuration
	{
		get { return fillDuration; }
		set {fillDuration = value;}
	}
	
	public UILabel Label
	{
		get {return label;}
		set {label = value;}
	}
	
	public List<UIFilledButton> CoolDownGroup
	{
		get {return coolDownGroup;}
		set {coolDownGroup = value;}
	}
	
	public bool AllowPress
	{
		get {return allowPress;}
		set {allowPress = value;}
	}
	
	
	/// <summary>
	/// Drops removeTarget from each other member's group list, then from this button's own list.
	/// </summary>
	public void RemoveButtonInCoolDownGroup(UIFilledButton removeTarget)
	{
		foreach (UIFilledButton element in CoolDownGroup)
		{
			if (element != removeTarget)
			{
				element.CoolDownGroup.Remove(removeTarget);
			}
		}
		CoolDownGroup.Remove(removeTarget);	
	}

	private void Awake ()
	{
		if (target == null) target = gameObject.GetComponentInChildren<UISprite>();
		if (fillTarget == null) fillTarget = gameObject.GetComponentInChildren<UIFilledSprite>();
		
		filling = false;
		
		if (label == null) label = gameObject.GetComponentInChildren<UILabel>();
	}
	
	void OnHover (bool isOver)
	{
		if (filling) return;
		
		if (target != null)
		{
			target.spriteName = (isOver) ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}
	
	public void OnPress(bool pressed)
	{	
		// A cooldown in progress or a cleared allowPress blocks all press handling.
		if (filling || !allowPress) return;
		
		// Only the release (pressed == false) starts the cooldown.
		if (fillTarget != null && !pressed)
		{
			if (target != null)
			{
				target.spriteName = (pressed) ? pressedSprite : normalSprite;
				target.MakePixelPerfect();
			}
			
			filling = true;
			fillTarget.fillAmount = 1;
			target.spriteName = disabledSprite;
			
			if (coolDownGroup != null)
			{
				for (int i = 0; i < coolDownGroup.Count; i++)
				{
					coolDownGroup[i].TriggerButton(true);
				}
			}
		}
	}
	
	void Update()
	{
		if (filling)
		{
			// Converts the fraction to remaining seconds, subtracts the frame time and converts
			// back; with FillDuration 2, fill 0.5 and deltaTime 0.1, (1.0 - 0.1) / 2 gives 0.45,
			// so a full fill empties in FillDuration seconds.
			fillTarget.fillAmount = (fillTarget.fillAmount * FillDuration - Time.deltaTime) / FillDuration;
			fillTarget.fillAmount = Mathf.Max(fillTarget.fillAmount, 0);

			if( fillTarget.fillAmount == 0 )
			{
				filling = false;
				target.spriteName = normalSprite;
			} 
		}
	}
	
	/// <summary>
	/// Sets the cooldown state directly: true starts a full fill with the disabled sprite, and
	/// false ends it at once with the normal sprite.
	/// </summary>
	public void TriggerButton(bool trigger)
	{
		if (trigger)
		{
			filling = true;
			fillTarget.fillAmount = 1;
			target.spriteName = disabledSprite;
		}
		else
		{
			filling = false;
			fillTarget.fillAmount = 0;
			target.spriteName = normalSprite;
		}
	}
	
	/// <summary>
	/// Only group members receive the duration; this button's own value changes only if it is in
	/// its own list.
	/// </summary>
	public void SetGroupFillDuration(float fillDuration)
	{
		if (coolDownGroup != null)
		{
			for (int i = 0; i < coolDownGroup.Count; i++)
			{
				coolDownGroup[i].FillDuration = fillDuration;
			}
		}
	}
	
	public void TriggerGroupButton(bool trigger)
	{
		if (coolDownGroup != null)
		{
			for (int i = 0; i < coolDownGroup.Count; i++)
			{
				coolDownGroup[i].TriggerButton(trigger);
			}
		}
	}
}
