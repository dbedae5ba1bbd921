/// <summary>
/// Kind of tutorial, stored as a number in the tutorialType attribute.
/// </summary>
public enum TutorialType
{
	InGame = 0
}
