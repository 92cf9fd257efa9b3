namespace DE.View.Utils
{
    /// <summary>
    /// Image button of the reading view's panels (page and search arrows), whose images the
    /// panels swap with the contrast theme. In high contrast only the normal image is given, which
    /// ImageButton then shows in every state.
    /// </summary>
    public class SkinedImageButton : ImageButton
    {
    }
}
