/// <summary>
/// How the selected profile plays: the PVE campaign, PVP over Photon, FakePVP against the computer
/// opponent, AI, or None before a mode is chosen.
/// </summary>
public enum GamePlayMode
{
	None,
	PVE,
	PVP,
	FakePVP,
	AI
}
