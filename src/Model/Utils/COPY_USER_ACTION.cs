/*
 * The two user responses a copy dialog accepts: continue or cancel.
 */
namespace DE.Model.Utils
{
    public enum COPY_USER_ACTION
    {
        CUA_NEXT,
        CUA_CANCEL,
    }
}
