/// <summary>
/// Popup ids used by the lobby; both are the message popup (PopupType.Massage).
/// </summary>
public enum PopupName
{
	PromptPopup = 1,
	ConfirmPopup = 1
}
