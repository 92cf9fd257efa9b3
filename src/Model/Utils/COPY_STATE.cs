/*
 * Names the states a copy workflow can be in, covering duplicate prompts, progress, errors,
 * cancellation and device authorization.
 */
namespace DE.Model.Utils
{
    public enum COPY_STATE
    {
        CS_PREPARE,
        CS_SHOW_FILE_DUPLICATION_OPTIONS,
        CS_SHOW_PROGRESS,
        CS_REPORT_ERROR,
        CS_DONE,
        CS_SKIPPED,
        CS_CANCELLED,
        CS_LIBRARY_PARTITION_REMOVED,
        CS_SHOW_DEVICE_AUTHORIZING_PROGRESS,
        CS_AUTHORIZING_DEVICE_DONE,
    }
}
