namespace DE.View.Utils
{
    /// <summary>
    /// Drop down button for the text size menu of the reading view; a type of its own so that a
    /// style can target it apart from the other drop down buttons.
    /// </summary>
    public class TextSizeButton : DropDownButton
    {
    }
}
