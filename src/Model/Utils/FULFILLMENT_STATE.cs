/*
 * States of a fulfillment workflow, from requesting ACSM data and checking activation through
 * progress, errors and download.
 */
namespace DE.Model.Utils
{
    public enum FULFILLMENT_STATE
    {
        FS_REQUEST_ACSM_DATA,
        FS_CHECK_ACTIVATION,
        FS_FULFILL_DONE,

        FS_REQUEST_PASSHASH,
        FS_SHOW_PROGRESS,
        FS_SHOW_ERRORS,
        FS_DONE,
        FS_FAILED,
        FS_DOWNLOAD_START,
        FS_DOWNLOAD_END,
    }
}
