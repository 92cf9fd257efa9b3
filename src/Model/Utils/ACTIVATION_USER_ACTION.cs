/*
 * Lists the user choices that advance, cancel or step back activation.
 */
namespace DE.Model.Utils
{
    public enum ACTIVATION_USER_ACTION
    {
        AUA_NEXT,
        AUA_CANCEL,
        AUA_USER_PASSWORD,
        AUA_USER_ANON,
        AUA_USER_ANON_CONFIMATION,
        AUA_GO_BACK,
    }
}
