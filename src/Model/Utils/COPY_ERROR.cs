/*
 * Reasons a book copy can fail, from permission and file access to authorizing the target device.
 */
namespace DE.Model.Utils
{
    public enum COPY_ERROR
    {
        CE_COPY_NOT_ALLOWED,
        CE_FAILED_TO_READ_SRC_FILE,
        CE_FAILED_TO_WRITE_DEST_FILE,
        CE_FAILED_TO_ADD_TARGET_LIBRARY,
        CE_FATAL_ERROR,
        CE_TARGET_PARTITION_REMOVED,
        CE_FAILED_TO_AUTHORIZE_TAGET_DEVICE
    }
}
