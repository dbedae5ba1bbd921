using UnityEngine;

public delegate void UIButtonEventHandler(GameObject sender);

/// <summary>
/// Forwards the NGUI messages of its button to C# events, with the button's object as sender.
/// </summary>
public class UIButtonEventDispatcher : MonoBehaviour
{
	public event UIButtonEventHandler ClickHandler;
	public event UIButtonEventHandler ReleaseHandler;
	
	void OnClick()
	{
		if(ClickHandler != null)
			ClickHandler(gameObject);
	}
	
	void OnPress(bool isPressed)
	{
		if(!isPressed && ReleaseHandler != null)
			ReleaseHandler(gameObject);
	}
}
