/// <summary>
/// Image button of the game's own widget set; behaves as UIImageButton.
/// </summary>
public class UIEnhancedImageButton : UIImageButton
{
}
