/*
 * File kinds, with UNKNOWN declared last so it takes the value three.
 */
namespace DE.Model.Utils
{
    public enum FILE_TYPE
    {
        EPUB,
        PDF,
        ACSM,
        UNKNOWN
    }
}
