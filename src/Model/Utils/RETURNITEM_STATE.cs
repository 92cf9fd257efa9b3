/*
 * States of returning an item: finished, failed, or needing an activation check.
 */
namespace DE.Model.Utils
{
    public enum RETURNITEM_STATE
    {
        RIS_DONE,
        RIS_FAILED,
        RIS_CHECK_ACTIVATION,

    }
}
