/*
 * Reads activation records as strings through ModelUtils.GetMutableString and hands them to
 * ActivationRecordXMLParser, which fills a new ObservableCollection on each call. The computer and
 * device workflows each carry one handle from create through start and updates to release, and
 * every workflow call is passed straight to RMSDK_API.
 */
using System;
using System.Collections.ObjectModel;

using DE.Model.Utils;
using DE.Model.VO;
using DE.Model.Activation;

namespace DE.Model
{
    /// <summary>
    /// Reads and erases the activation records of the computer and of devices, and creates, starts,
    /// updates and releases the native activation workflows.
    /// </summary>
    public class DRMDataProxy : DataProxy
    {
        /// <summary>
        /// Read anew from the computer's activation record on every get. An empty record gives an
        /// empty list.
        /// </summary>
        public ObservableCollection<ActivationVO> ActivationList
        {
            // Because a new list is built on each get, items added to or removed from a returned
            // list never reach the record.
            get
            {
                ObservableCollection<ActivationVO> list = new ObservableCollection<ActivationVO>();
                // The lambda lets GetMutableString call the native reader with a buffer and size
                // of its own choosing.
                string record = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
                    RMSDK_API.activations_getComputerActivationRecord(buffer, ref size));
                if (record != String.Empty)
                {
                    ActivationRecordXMLParser.Parse(list, record);
                }
                return list;
            }
        }

        /// <summary>
        /// Reads the activation record of the device with the given handle.
        /// </summary>
        public ObservableCollection<ActivationVO> DeviceActivationList(IntPtr handle)
        {
            ObservableCollection<ActivationVO> list = new ObservableCollection<ActivationVO>();
            string record = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
                RMSDK_API.activations_getDeviceActivationRecord(handle, buffer, ref size));
            // Unlike ActivationList, the record is handed to the parser even when it is empty.
            ActivationRecordXMLParser.ParseDevice(list, record);
            return list;
        }

        /// <summary>
        /// Only the engine's record is erased; ActivationList shows the result on its next get.
        /// </summary>
        public void Deactive()
        {
            RMSDK_API.activations_eraseComputerActivations();
        }

        public void DeactiveDevice(IntPtr handle)
        {
            RMSDK_API.activations_eraseDeviceActivations(handle);
        }

        #region computer activation workflow
        /// <summary>
        /// The returned workflow handle is the one StartActivationWorkflow,
        /// UpdateActivationWorkflow and ReleaseActivationWorkflow take.
        /// </summary>
        public IntPtr CreateActivationWorkflow(MulticastDelegate callback)
        {
            return RMSDK_API.activations_createWorkflow(callback);
        }

        public void StartActivationWorkflow(IntPtr handle, ACTIVATION_WORKFLOWS workflow)
        {
            RMSDK_API.activations_startWorkflow(handle, workflow);
        }

        /// <summary>
        /// param1 and param2 go to the engine unchanged; their meaning depends on action.
        /// </summary>
        public void UpdateActivationWorkflow(IntPtr handle, ACTIVATION_USER_ACTION action, IntPtr param1, IntPtr param2)
        {
            RMSDK_API.activations_updateState(handle, action, param1, param2);
        }

        public void ReleaseActivationWorkflow(IntPtr handle)
        {
            RMSDK_API.activations_releaseWorkflow(handle);
        }
        #endregion

        #region device activation workflow
        /// <summary>
        /// The handle passed in names the device, while the returned handle is the workflow handle
        /// that the Start, Update and Release device methods take.
        /// </summary>
        public IntPtr CreateDeviceActivationWorkflow(IntPtr handle, MulticastDelegate callback)
        {
            return RMSDK_API.activations_createDeviceWorkflow(handle, callback);
        }

        public void StartDeviceActivationWorkflow(IntPtr handle, DEVICE_ACTIVATION_WORKFLOWS workflow)
        {
            RMSDK_API.activations_startWorkflowForDevice(handle, workflow);
        }

        /// <summary>
        /// Here handle is the workflow handle from CreateDeviceActivationWorkflow, not the device
        /// handle.
        /// </summary>
        public void UpdateDeviceActivationWorkflow(IntPtr handle, DEVICE_ACTIVATION_USER_ACTION action, IntPtr param1, IntPtr param2)
        {
            RMSDK_API.activations_updateStateForDevice(handle, action, param1, param2);
        }

        public void ReleaseDeviceActivationWorkflow(IntPtr handle)
        {
            RMSDK_API.activations_releaseDeviceWorkflow(handle);
        }
        #endregion
    }
}
