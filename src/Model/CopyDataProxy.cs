/*
 * Forwards each call straight to the native copy workflow: the handle from CreateCopyWorkflow is
 * passed to StartCopyWorkflow, then to UpdateCopyWorkflow for each user action, and at the end to
 * ReleaseCopyWorkflow.
 */
using System;

using DE.Model.Utils;

namespace DE.Model
{
    public class CopyDataProxy : DataProxy
    {
        public IntPtr CreateCopyWorkflow(MulticastDelegate callback)
        {
            return RMSDK_API.copy_createWorkflow(callback);
        }

        public void StartCopyWorkflow(IntPtr handle, IntPtr record_handle, IntPtr lib_handle, IntPtr tagHandle)
        {
            RMSDK_API.copy_start(handle, record_handle, lib_handle, tagHandle);
        }

        /// <summary>
        /// param1 and param2 are passed through unchanged; what they hold depends on action.
        /// </summary>
        public void UpdateCopyWorkflow(IntPtr handle, COPY_USER_ACTION action, IntPtr param1, IntPtr param2)
        {
            RMSDK_API.copy_updateState(handle, action, param1, param2);
        }

        public void ReleaseCopyWorkflow(IntPtr handle)
        {
            RMSDK_API.copy_releaseWorkflow(handle);
        }
    }
}
