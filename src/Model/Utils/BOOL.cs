/*
 * Three-valued flag: UNKNOWN is -1, which leaves FALSE at 0 and TRUE at 1.
 */
namespace DE.Model.Utils
{
    public enum BOOL
    {
        UNKNOWN = -1,
        FALSE,
        TRUE,
    }

}
