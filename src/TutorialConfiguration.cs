using System.Collections;

/// <summary>
/// Tutorial dialogs in order, each with tutorialType (a TutorialType number), section,
/// dialogPosition, tutorFace, message, messageTag and nextButtonLabel.
/// </summary>
public class TutorialConfiguration : Configuration
{
	public ArrayList GetTutorialListBySection(TutorialType type, string section)
	{
		ArrayList list = new ArrayList();
		foreach (Definition def in DefParser.Definitions)
		{
			if (def.GetAttributeValue("tutorialType") == ((int)type).ToString() && def.GetAttributeValue("section") == section)
			{
				list.Add(def);
			}
		}
		return list;
	}
}
