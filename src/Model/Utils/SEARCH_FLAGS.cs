/*
 * Bit flags for text search, each a distinct power of two so they combine with OR.
 */
namespace DE.Model.Utils
{
    public enum SEARCH_FLAGS
    {
        SF_MATCH_CASE = 0x00000001,
        SF_BACK = 0x00000002,
        SF_WHOLE_WORD = 0x00000004,
        SF_WRAP = 0x00000008,
        SF_IGNORE_ACCENTS = 0x00000010
    }
}
