/*
 * Message kinds grouped by source: library loading and record changes, reader repaint and
 * navigation, DRM processor workflow events, library tags, then device errors and partitions.
 */
namespace DE.Model.Utils
{
    public enum MSG_TYPE
    {
        LIBRARY_LOADED,
        LIBRARY_RECORD_ADDED,
        LIBRARY_RECORD_REMOVED,
        LIBRARY_RECORD_CHANGED,
        LIBRARY_RECORD_THUMBNAIL_CHANGED,

        READER_REQUEST_REPAINT,
        READER_REPORT_INTERNAL_NAVIGATION,
        READER_REPORT_MOUSE_LOCATION_INFO,
        READER_REPORT_HIGHLIGHT_CHANGE,
        READER_NAVIGATE_TO_URL,

        DRM_PROCESSOR_WORKFLOW_ERROR,
        DRM_PROCESSOR_WORKFLOW_DONE,
        DRM_PROCESSOR_WORKFLOW_PROGRESS,
        DRM_PROCESSOR_REQUEST_PASSHASH,

        LIBRARY_TAG_ADDED,
        LIBRARY_TAG_REMOVED,
        LIBRARY_TAG_CHANGED,

        DEVICE_REPORT_ERROR,
        DEVICE_KEY_READY,
        DEVICE_ADDED,
        DEVICE_REMOVED,
        DEVICE_PARTITION_ADDED,
        DEVICE_PARTITION_REMOVED,

        /// <summary>
        /// The trace message comes last, so its value sits after every device message.
        /// </summary>
        RMSDK_WRAPPER_TRACE

    }
}
