/*
 * The two user responses a fulfillment dialog accepts: continue or cancel.
 */
namespace DE.Model.Utils
{
    public enum FULFILLMENT_USER_ACTION
    {
        FUA_NEXT,
        FUA_CANCEL,
    }
}
