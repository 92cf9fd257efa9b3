/*
 * Loads the vendor list from the native vendor API and exposes it as an observable collection. The
 * constructor creates the native vendor handle and starts loading at once. The native side reports
 * back through the success or the error callback. Both rebuild the list from whatever count the
 * handle reports and then raise VendorListLoaded.
 */
using System;
using System.Collections.ObjectModel;
using DE.Model.VO;
using System.Runtime.InteropServices;

using DE.Model.Utils;

namespace DE.Model
{
    public class VendorDataProxy : DataProxy
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SuccessCallBackDelegate(IntPtr param1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ErrorCallBackDelegate(IntPtr param1, string param2);

        public IntPtr vendorHandle;
        public delegate void VendorEventHandler();
        public event VendorEventHandler VendorListLoaded;

        /// <summary>
        /// Delegates handed to native code are kept in fields so that they stay reachable for as
        /// long as the native side may call them.
        /// </summary>
        private SuccessCallBackDelegate _successCallback;
        private ErrorCallBackDelegate _errorCallback;

        public ObservableCollection<VendorVO> _vendorList = null;

        public VendorDataProxy()
        {
            _vendorList = new ObservableCollection<VendorVO>();
            _successCallback = new SuccessCallBackDelegate(SuccessCallBack);
            _errorCallback = new ErrorCallBackDelegate(ErrorCallBack);

            vendorHandle = RMSDK_API.vendorID_create();

            LoadVendorList();
        }

        public ObservableCollection<VendorVO> VendorList
        {
            get { return _vendorList; }
        }

        public void LoadVendorList()
        {
            RMSDK_API.vendorID_loadVendorList(vendorHandle, _successCallback, _errorCallback);
        }

        void SuccessCallBack(IntPtr param1)
        {
            UpdateVendorList();
        }

        void ErrorCallBack(IntPtr param1, string param2)
        {
            // An error still rebuilds the list, so VendorListLoaded is raised in either case.
            UpdateVendorList();
        }

        private void UpdateVendorList()
        {
            uint count = RMSDK_API.vendorID_getVendorCount(vendorHandle);
            // The list is cleared before it is refilled, so repeated loads replace entries rather
            // than append them.
            _vendorList.Clear();

            for (uint i = 0; i < count; i++)
            {
                IntPtr vendorItemHandle = RMSDK_API.vendorID_getVendorItem(vendorHandle, i);
                VendorVO vendor = new VendorVO();
                // Each string field is read through ModelUtils.GetMutableString with a
                // buffer-and-size callback bound to the current item handle.
                vendor.Method = ModelUtils.GetMutableString((byte[] buffer, ref uint s) =>
                    RMSDK_API.vendorItem_getMethod(vendorItemHandle, buffer, ref s));
                vendor.Name = ModelUtils.GetMutableString((byte[] buffer, ref uint s) =>
                    RMSDK_API.vendorItem_getName(vendorItemHandle, buffer, ref s));
                vendor.NodeID = ModelUtils.GetMutableString((byte[] buffer, ref uint s) =>
                    RMSDK_API.vendorItem_getNodeId(vendorItemHandle, buffer, ref s));

                _vendorList.Add(vendor);
            }
            if (VendorListLoaded != null) VendorListLoaded();
        }
    }
}
