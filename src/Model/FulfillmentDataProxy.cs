/*
 * Wraps the native fulfillment calls so that callers drive a workflow through an opaque handle.
 * They create it with a callback, start it, feed user actions into it, read item metadata, and
 * finally release it.
 */
using System;

using DE.Model.Utils;

using DE.Model.VO;

namespace DE.Model
{
    public class FulfillmentDataProxy : DataProxy
    {
        public IntPtr CreateFulfillmentWorkflow(MulticastDelegate callback)
        {
            return RMSDK_API.fulfillment_createWorkflow(callback);
        }

        public void StartFulfilWorkflow(IntPtr handle, FULFILLMENT_WORKFLOWS workflow)
        {
            RMSDK_API.fulfillment_startWorkflow(handle, workflow);
        }

        public void UpdateFulfillmentWorkflow(IntPtr handle, FULFILLMENT_USER_ACTION action, IntPtr param1, IntPtr param2)
        {
            RMSDK_API.fulfillment_updateState(handle, action, param1, param2);
        }

        public void ReleaseFulfillmentWorkflow(IntPtr handle)
        {
            RMSDK_API.fulfillment_releaseWorkflow(handle);
        }

        public void AddPasshash(string username, string password)
        {
            // A short-lived DRM handle is created only to register the passhash against the
            // current reader's operator URL, and it is released straight afterwards.
            IntPtr drmHandle = RMSDK_API.drm_createMain(null);
            RMSDK_API.drm_addPasshash(drmHandle,
                MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.OperatorURL, username, password);
            RMSDK_API.drm_release(drmHandle);
        }

        public String GetBookTitle(IntPtr handle)
        {
            // Reads the title metadata of the first fulfillment item (index 0) through
            // ModelUtils.GetMutableString, which is given a buffer-and-size callback.
            return ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
                RMSDK_API.fulfillment_getFulfillmentItemMetadata(handle, 0,
                BookRecordVO.TITLE, buffer, ref size));
        }
    }
}
