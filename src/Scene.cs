/// <summary>
/// Logical scene id; SceneManagerGD maps each to the engine scene name.
/// </summary>
public enum Scene
{
	Title,
	MapSelection,
	UserProfile,
	UpgradeMenu,
	SelectionMenu,
	PlayGame,
	Loading,
	Tutorial,
	OP_Hero1,
	OP_Hero2,
	OP_Hero3,
	Lobby,
	Ending,
	Option
}
