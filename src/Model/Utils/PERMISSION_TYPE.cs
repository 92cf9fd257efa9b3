/*
 * Kinds of usage permission, ending with an unknown catch-all value.
 */
namespace DE.Model.Utils
{
    public enum PERMISSION_TYPE
    {
        PT_DISPLAY,
        PT_EXCERPT,
        PT_PRINT,
        PT_PLAY,
        PT_UNKNOWN
    }
}
