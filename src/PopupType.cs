/// <summary>
/// Popup prefab id: PopupManager registers each prefab under its number and parses it back from a
/// Definition key. 1 is the message popup that shows alerts and confirms.
/// </summary>
public enum PopupType
{
	Massage = 1,
	MessageBox = 1,
	ConfirmDialog = 1,
	DailyReward = 2,
	Tutorial = 3,
	Transfer = 4,
	Lobby = 5,
	LOBBY_USE_ENERGY = 5,
	Dungeon = 6,
	Shop = 7,
	DungeonUnlock = 9,
	Language = 14,
	Banner = 15,
	SpecialPackage = 18
}
