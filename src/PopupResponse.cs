/// <summary>
/// Answer a popup gives its PopupController.PopupHandler.
/// </summary>
public enum PopupResponse
{
	Confirm,
	Cancel,
	Close,
	Timesup
}
