/*
 * Device categories, with DT_UNKNOWN last so the known kinds keep values zero to three.
 */
namespace DE.Model.Utils
{
    public enum DEV_TYPE
    {
        DT_STANDALONE,
        DT_PUBLIC,
        DT_TETHERD, 
        DT_MOBILE,
        DT_UNKNOWN
    }
}
