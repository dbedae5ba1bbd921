/// <summary>
/// Popup definition keys; Common is the message popup (PopupType.Massage).
/// </summary>
public enum PopupDefinitionKey
{
	Common = 1
}
