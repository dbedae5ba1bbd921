/// <summary>
/// Languages in the order of the language buttons and of Localization.languages; each name is
/// the language file's name (Resources/Localization/&lt;name&gt;.txt).
/// </summary>
public enum GameLanguage
{
	English,
	Chinese
}
