/*
 * The two user responses for device activation: continue or cancel.
 */
namespace DE.Model.Utils
{
    public enum DEVICE_ACTIVATION_USER_ACTION
    {
        DAUA_NEXT,
        DAUA_CANCEL,
    }
}
