/*
 * Answers questions about the account activations held by the shared DRM data proxy, and starts
 * device activation workflows. A single instance, created on first access, captures the DRM proxy
 * from MainDataProxy at that moment. The query methods scan the proxy's ActivationList, and
 * StartDeviceActivations combines two of them to choose which kind of workflow to launch. Each
 * action method builds a new DeviceActivationWorkflow for the given handle and stores it as the
 * current one, replacing any earlier reference.
 */
using System;
using System.Collections.ObjectModel;

using DE.Model.VO;

namespace DE.Model.Activation
{
    /// <summary>
    /// Responsible for start and stop activation a device
    /// </summary>
    public class DeviceActivationManager
    {
        /// <summary>
        /// Read once in the constructor, so later calls keep using this proxy even if
        /// MainDataProxy's property changes afterwards.
        /// </summary>
        private DRMDataProxy DRMDataProxy = null;

        private DeviceActivationWorkflow CurrentActivationWorkflow = null;
        private static DeviceActivationManager _instance = null;

        private DeviceActivationManager()
        {
            this.DRMDataProxy = MainDataProxy.Instance.DRMDataProxy;
        }

        public static DeviceActivationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceActivationManager();
                }

                return _instance;
            }
        }
        /// <summary>
        /// Returns the UserName of the first activation whose UserID equals userID by string value,
        /// or null when nothing matches or the list is null or empty.
        /// </summary>
        public String findUserName(String userID)
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;
            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO activation in activationList)
                {
                    if (activation.UserID == userID)
                    {
                        return activation.UserName;
                    }
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Returns the first anonymous activation in list order, or null when there is none or the
        /// list is null or empty.
        /// </summary>
        public ActivationVO getAnonymousActivation()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;
            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO activation in activationList)
                {
                    if (activation.IsAnonymous)
                    {
                        return activation;
                    }
                }
                return null;
            }
            return null;
        }

        public bool HasAnonymousActivations()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;
            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO activation in activationList)
                {
                    if (activation.IsAnonymous)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when there are no activations at all or at least one is anonymous; false only when
        /// the list is non-empty and every entry is non-anonymous.
        /// </summary>
        public bool IsNeedActivate()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;
            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO activation in activationList)
                {
                    if (activation.IsAnonymous)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        public void StartDeviceActivations(IntPtr handle)
        {
            // A null or empty list leads to ActivateComputerDevice; a list with any anonymous
            // entry leads to UpgradeAnonymousOnDemand; a list of only non-anonymous entries leads
            // to ActivateDevice. For example, two named activations make IsNeedActivate false, so
            // ActivateDevice runs.
            if (IsNeedActivate())
                if (HasAnonymousActivations())
                    UpgradeAnonymousOnDemand(handle);
                else
                    ActivateComputerDevice(handle);
            else
                ActivateDevice(handle);
        }
        public bool HasDeviceActivations(IntPtr handle)
        {
            // Unlike the other queries, this asks the proxy for the activation list of the device
            // identified by handle instead of reading ActivationList.
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.DeviceActivationList(handle);
            if (activationList != null && activationList.Count > 0)
            {
                    return true;
            }
            else
            {
                return false;
            }
        }
        public bool HasActivations()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;
            if (activationList != null && activationList.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public void ShowDeviceActivationInfo(IntPtr handle)
        {
            // The handle is given both to the workflow's constructor and to its start method.
            CurrentActivationWorkflow = new DeviceActivationWorkflow(this.DRMDataProxy, ACT_TYPE.SHOW_DEVICE_ACTIVATION_INFO,handle);
            CurrentActivationWorkflow.StartShowDeviceActivationInfoWorkflow(handle);
        }

        public void ActivateDevice(IntPtr handle)
        {
            // Each action method below follows the same pattern and differs only in the ACT_TYPE
            // passed and the start method called.
            CurrentActivationWorkflow = new DeviceActivationWorkflow(this.DRMDataProxy, ACT_TYPE.ON_AUTHORIZE_DEVICE, handle);
            CurrentActivationWorkflow.StartActivationWorkflow(); 
        }

        public void ActivateComputerDevice(IntPtr handle)
        {
            CurrentActivationWorkflow = new DeviceActivationWorkflow(this.DRMDataProxy, ACT_TYPE.ON_AUTHORIZE_COMPUTER_DEVICE, handle);
            CurrentActivationWorkflow.StartActivationWorkflow();
        }
        
        public void UpgradeAnonymousOnDemand(IntPtr handle)
        {
            CurrentActivationWorkflow = new DeviceActivationWorkflow(this.DRMDataProxy, ACT_TYPE.ON_DEMAND_UPGRADE_DEVICE, handle);
            CurrentActivationWorkflow.StartActivationWorkflow(); 
        }
        
        public void DeactivateDevice(IntPtr handle)
        {
            // Deactivation uses its own start method rather than StartActivationWorkflow.
            CurrentActivationWorkflow = new DeviceActivationWorkflow(this.DRMDataProxy, ACT_TYPE.DEACTIVATION_DEVICE, handle);
            CurrentActivationWorkflow.StartDeactivateDeviceWorkflow();
        }
    }
}
