/*
 * Holds the images and brushes the skin draws with, as public static fields grouped by area: TOC,
 * navigation, the reading options bar and list options. Each image is loaded through
 * ModelUtils.InitBitmapResource from a folder prefix joined to a file name. Most images come in
 * sets of state variants such as _Normal, _Over, _Press and _Disable, plus _HC_Black and _HC_White
 * versions. Brushes follow the same pattern, with fixed RGB colors for the normal look and
 * SystemColors brushes for the _HC_ variants. All fields are initialized together when the class
 * is first initialized, before any member is first used.
 */
using System.Windows.Media;
using DE.Model.Utils;

namespace DE.Model.Resources
{
  /// <summary>
  /// This is the class having references to all the images 
  /// needed by the skin. 
  /// </summary>
  public static class DEResources
  {
    // TOC
    private static string pathTOC = "/Assets/TOC/";

    /// <summary>
    /// Static initializers run in textual order, so each folder prefix must stay declared above the
    /// images that use it; if it came later it would still be null here, and the concatenation
    /// would yield only the bare file name.
    /// </summary>
    public static ImageSource BookmarkIcon = ModelUtils.InitBitmapResource(pathTOC + "bookmarkIcon.png");
    public static ImageSource BookmarkIcon_HC_Black = ModelUtils.InitBitmapResource(pathTOC + "bookmarkIcon_HC_Black.png");
    public static ImageSource BookmarkIcon_HC_White = ModelUtils.InitBitmapResource(pathTOC + "bookmarkIcon_HC_White.png");

    /// <summary>
    /// The annotation, target and notes icons repeat the bookmark icon's three-image pattern: a
    /// normal image plus two _HC_ versions.
    /// </summary>
    public static ImageSource AnnotationIcon = ModelUtils.InitBitmapResource(pathTOC + "annotationIcon.png");
    public static ImageSource AnnotationIcon_HC_Black = ModelUtils.InitBitmapResource(pathTOC + "annotationIcon_HC_Black.png");
    public static ImageSource AnnotationIcon_HC_White = ModelUtils.InitBitmapResource(pathTOC + "annotationIcon_HC_White.png");

    public static ImageSource TargetIcon = ModelUtils.InitBitmapResource(pathTOC + "targetIcon.png");
    public static ImageSource TargetIcon_HC_Black = ModelUtils.InitBitmapResource(pathTOC + "targetIcon_HC_Black.png");
    public static ImageSource TargetIcon_HC_White = ModelUtils.InitBitmapResource(pathTOC + "targetIcon_HC_White.png");

    public static ImageSource NotesIcon = ModelUtils.InitBitmapResource(pathTOC + "notesIcon.png");
    public static ImageSource NotesIcon_HC_Black = ModelUtils.InitBitmapResource(pathTOC + "notesIcon_HC_Black.png");
    public static ImageSource NotesIcon_HC_White = ModelUtils.InitBitmapResource(pathTOC + "notesIcon_HC_White.png");

    /// <summary>
    /// The add-bookmark button has Press, Normal and Over states but no Disable image, unlike the
    /// navigation buttons.
    /// </summary>
    public static ImageSource TOCAddBookmarkBtn_Press = ModelUtils.InitBitmapResource(pathTOC + "tocAddBookmarkBtn_Press.png");
    public static ImageSource TOCAddBookmarkBtn_Normal = ModelUtils.InitBitmapResource(pathTOC + "tocAddBookmarkBtn_Normal.png");
    public static ImageSource TOCAddBookmarkBtn_Over = ModelUtils.InitBitmapResource(pathTOC + "tocAddBookmarkBtn_Over.png");
    public static ImageSource TOCAddBookmarkBtn_HC_Black = ModelUtils.InitBitmapResource(pathTOC + "tocAddBookmarkBtn_HC_Black.png");
    public static ImageSource TOCAddBookmarkBtn_HC_White = ModelUtils.InitBitmapResource(pathTOC + "tocAddBookmarkBtn_HC_White.png");

    /// <summary>
    /// The normal target-text background is a light gray, 242 on each channel; this SolidColorBrush
    /// is created once and shared by every consumer.
    /// </summary>
    public static SolidColorBrush TargetTextBackground = new SolidColorBrush(Color.FromRgb(242, 242, 242));
    /// <summary>
    /// The _HC_ variants hold the brush that SystemColors returns when this class is initialized; a
    /// later change of color scheme is not picked up by the field itself.
    /// </summary>
    public static SolidColorBrush TargetTextBackground_HC_Black = System.Windows.SystemColors.ControlTextBrush;
    /// <summary>
    /// For _HC_White the roles invert: the background uses ControlBrush while the _HC_Black
    /// background uses ControlTextBrush, and the foregrounds swap the same way, so text always sits
    /// on the opposite system color.
    /// </summary>
    public static SolidColorBrush TargetTextBackground_HC_White = System.Windows.SystemColors.ControlBrush;

    /// <summary>
    /// The foreground of 51 on each channel is a dark gray on the light background above.
    /// </summary>
    public static SolidColorBrush TargetTextForeground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
    public static SolidColorBrush TargetTextForeground_HC_Black = System.Windows.SystemColors.ControlBrush;
    public static SolidColorBrush TargetTextForeground_HC_White = System.Windows.SystemColors.ControlTextBrush;

    /// <summary>
    /// The normal border matches the background color exactly, so it does not show against it; the
    /// _HC_ borders take the foreground's system brush instead and so stand out.
    /// </summary>
    public static SolidColorBrush TargetTextBorderBrush = new SolidColorBrush(Color.FromRgb(242, 242, 242));
    public static SolidColorBrush TargetTextBorderBrush_HC_Black = System.Windows.SystemColors.ControlBrush;
    public static SolidColorBrush TargetTextBorderBrush_HC_White = System.Windows.SystemColors.ControlTextBrush;

    /// <summary>
    /// Notes use a pale yellow background (245, 242, 214) that matches their normal border, with
    /// the same dark gray text and the same _HC_ brush pairing as the target text.
    /// </summary>
    public static SolidColorBrush NotesTextBackground = new SolidColorBrush(Color.FromRgb(245, 242, 214));
    public static SolidColorBrush NotesTextBackground_HC_Black = System.Windows.SystemColors.ControlTextBrush;
    public static SolidColorBrush NotesTextBackground_HC_White = System.Windows.SystemColors.ControlBrush;

    public static SolidColorBrush NotesTextForeground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
    public static SolidColorBrush NotesTextForeground_HC_Black = System.Windows.SystemColors.ControlBrush;
    public static SolidColorBrush NotesTextForeground_HC_White = System.Windows.SystemColors.ControlTextBrush;

    public static SolidColorBrush NotesTextBorderBrush = new SolidColorBrush(Color.FromRgb(245, 242, 214));
    public static SolidColorBrush NotesTextBorderBrush_HC_Black = System.Windows.SystemColors.ControlBrush;
    public static SolidColorBrush NotesTextBorderBrush_HC_White = System.Windows.SystemColors.ControlTextBrush;

    // Navigation
    private static string pathNavigation = "/Assets/Navigation/";

    /// <summary>
    /// Navigation buttons carry the full set of six images: Disable, Press, Normal, Over and the
    /// two _HC_ versions.
    /// </summary>
    public static ImageSource NextBtn_Disable = ModelUtils.InitBitmapResource(pathNavigation + "nextBtn_Disable.png");
    public static ImageSource NextBtn_Press = ModelUtils.InitBitmapResource(pathNavigation + "nextBtn_Press.png");
    public static ImageSource NextBtn_Normal = ModelUtils.InitBitmapResource(pathNavigation + "nextBtn_Normal.png");
    public static ImageSource NextBtn_Over = ModelUtils.InitBitmapResource(pathNavigation + "nextBtn_Over.png");
    public static ImageSource NextBtn_HC_Black = ModelUtils.InitBitmapResource(pathNavigation + "nextBtn_HC_Black.png");
    public static ImageSource NextBtn_HC_White = ModelUtils.InitBitmapResource(pathNavigation + "nextBtn_HC_White.png");

    public static ImageSource PrevBtn_Disable = ModelUtils.InitBitmapResource(pathNavigation + "prevBtn_Disable.png");
    public static ImageSource PrevBtn_Press = ModelUtils.InitBitmapResource(pathNavigation + "prevBtn_Press.png");
    public static ImageSource PrevBtn_Normal = ModelUtils.InitBitmapResource(pathNavigation + "prevBtn_Normal.png");
    public static ImageSource PrevBtn_Over = ModelUtils.InitBitmapResource(pathNavigation + "prevBtn_Over.png");
    public static ImageSource PrevBtn_HC_Black = ModelUtils.InitBitmapResource(pathNavigation + "prevBtn_HC_Black.png");
    public static ImageSource PrevBtn_HC_White = ModelUtils.InitBitmapResource(pathNavigation + "prevBtn_HC_White.png");

    /// <summary>
    /// This image sits outside any group folder, so its path is written out in full.
    /// </summary>
    public static ImageSource GenericThumbnail = ModelUtils.InitBitmapResource("/Assets/genericThumbnail.png");

    // Reading View
    private static string pathReadingViewOptionsBar = "/Assets/ReadingOptionsBar/";

    /// <summary>
    /// The bookmark button has all six variants, like the navigation buttons.
    /// </summary>
    public static ImageSource BookmarkBtn_Press = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkBtn_Press.png");
    public static ImageSource BookmarkBtn_Normal = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkBtn_Normal.png");
    public static ImageSource BookmarkBtn_Over = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkBtn_Over.png");
    public static ImageSource BookmarkBtn_Disable = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkBtn_Disable.png");
    public static ImageSource BookmarkBtn_HC_Black = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkBtn_HC_Black.png");
    public static ImageSource BookmarkBtn_HC_White = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkBtn_HC_White.png");

    /// <summary>
    /// The bookmark flag has only Normal and Over images, with no pressed, disabled or _HC_
    /// version.
    /// </summary>
    public static ImageSource BookmarkFlag_Normal = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkFlag_Normal.png");
    public static ImageSource BookmarkFlag_Over = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "bookmarkFlag_Over.png");

    /// <summary>
    /// Search forward and search backward mirror each other, with six variants each.
    /// </summary>
    public static ImageSource SearchForwardBtn_Normal = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchForwardBtn_Normal.png");
    public static ImageSource SearchForwardBtn_Over = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchForwardBtn_Over.png");
    public static ImageSource SearchForwardBtn_Press = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchForwardBtn_Press.png");
    public static ImageSource SearchForwardBtn_Disable = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchForwardBtn_Disable.png");
    public static ImageSource SearchForwardBtn_HC_Black = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchForwardBtn_HC_Black.png");
    public static ImageSource SearchForwardBtn_HC_White = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchForwardBtn_HC_White.png");

    public static ImageSource SearchBackwardBtn_Normal = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchBackwardBtn_Normal.png");
    public static ImageSource SearchBackwardBtn_Over = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchBackwardBtn_Over.png");
    public static ImageSource SearchBackwardBtn_Press = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchBackwardBtn_Press.png");
    public static ImageSource SearchBackwardBtn_Disable = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchBackwardBtn_Disable.png");
    public static ImageSource SearchBackwardBtn_HC_Black = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchBackwardBtn_HC_Black.png");
    public static ImageSource SearchBackwardBtn_HC_White = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "searchBackwardBtn_HC_White.png");

    /// <summary>
    /// This button has no Disable image; it has Normal, Over, Press and the two _HC_ versions.
    /// </summary>
    public static ImageSource NotInLibraryBtn_Normal = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "notInLibraryBtn_Normal.png");
    public static ImageSource NotInLibraryBtn_Over = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "notInLibraryBtn_Over.png");
    public static ImageSource NotInLibraryBtn_Press = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "notInLibraryBtn_Press.png");
    public static ImageSource NotInLibraryBtn_HC_Black = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "notInLibraryBtn_HC_Black.png");
    public static ImageSource NotInLibraryBtn_HC_White = ModelUtils.InitBitmapResource(pathReadingViewOptionsBar + "notInLibraryBtn_HC_White.png");

    // List Options
    private static string pathListOptions = "/Assets/";

    /// <summary>
    /// The info button has a normal set and a white set; the white set serves both high contrast
    /// themes.
    /// </summary>
    public static ImageSource InfoBtn_Normal = ModelUtils.InitBitmapResource(pathListOptions + "InfoBtn_Normal.png");
    public static ImageSource InfoBtn_Over = ModelUtils.InitBitmapResource(pathListOptions + "InfoBtn_Over.png");
    public static ImageSource InfoBtn_Press = ModelUtils.InitBitmapResource(pathListOptions + "InfoBtn_Press.png");
    public static ImageSource InfoBtn_Disable = ModelUtils.InitBitmapResource(pathListOptions + "InfoBtn_Disable.png");

    /// <summary>
    /// This set has the same four states as the normal info set and no _HC_ files of its own.
    /// </summary>
    public static ImageSource InfoWhtBtn_Normal = ModelUtils.InitBitmapResource(pathListOptions + "InfoWhtBtn_Normal.png");
    public static ImageSource InfoWhtBtn_Over = ModelUtils.InitBitmapResource(pathListOptions + "InfoWhtBtn_Over.png");
    public static ImageSource InfoWhtBtn_Press = ModelUtils.InitBitmapResource(pathListOptions + "InfoWhtBtn_Press.png");
    public static ImageSource InfoWhtBtn_Disable = ModelUtils.InitBitmapResource(pathListOptions + "InfoWhtBtn_Disable.png");
  }
}
