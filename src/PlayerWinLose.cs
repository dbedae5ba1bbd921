/// <summary>
/// Battle result of a side; Normal while the battle goes on.
/// </summary>
public enum PlayerWinLose
{
	Normal,
	Win,
	Lose,
	Draw
}

/// <summary>
/// Who dropped out of a PVP match, as stored in the game-core FSM.
/// </summary>
public enum DisconnectState
{
	Player = 1,
	Opponent
}
