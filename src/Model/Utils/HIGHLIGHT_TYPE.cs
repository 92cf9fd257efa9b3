/*
 * Kinds of highlight, with HT_NONE at zero standing for no highlight.
 */
namespace DE.Model.Utils
{
    public enum HIGHLIGHT_TYPE
    {
        HT_NONE,
        HT_SELECTION,
        HT_ACTIVE,
        HT_ANNOTATION
    }
}
