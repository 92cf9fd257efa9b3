/*
 * Keeps the application's list of device libraries and a current one, and finds a library by
 * native handle or a handle by library name. Dispose first collects the root URL of every library
 * whose name is not null, then unmounts each of those paths through the SDK in a second loop.
 */
using System;
using DE.Model.Utils;

namespace DE.Model.VO
{
    /// <summary>
    /// Encapsulates the data for "application" ValueObjectBase.
    /// </summary>
    public class ApplicationVO : ValueObjectBase
    {
        private System.Collections.Generic.List<DeviceLibraryVO> _deviceLibraryList = new System.Collections.Generic.List<DeviceLibraryVO>();

        /// <summary>
        /// A plain public field, so assigning it raises no PropertyChanged notification.
        /// </summary>
        public DeviceLibraryVO CurrentDeviceLibrary;

        #region Constructor & Destructor
        public static ApplicationVO CreateApplicationVO()
        {
            return new ApplicationVO();
        }

        protected ApplicationVO()
        {
        }

        public override void Dispose()
        {
            System.Collections.Generic.List<string> pathList = new System.Collections.Generic.List<string>();

            foreach (DeviceLibraryVO deviceLibrary in DeviceLibraryList)
            {
                if (deviceLibrary.Name != null)
                    pathList.Add(deviceLibrary.RootURL);
            }
            foreach (string path in pathList)
                RMSDK_API.deviceProvider_unmountRemovablePartition(path);
        }
        #endregion // Constructor & Destructor

        /// <summary>
        /// Linear search by native handle that returns the first match, or null when no library has
        /// that handle.
        /// </summary>
        public DeviceLibraryVO FindDeviceLibrary(IntPtr lib_handle)
        {
            foreach (DeviceLibraryVO lib in _deviceLibraryList)
            {
                if (lib.Handle == lib_handle)
                {
                    return lib;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the handle of the first library whose name equals libraryName. When no name
        /// matches, it returns the primary library's handle from MainDataProxy rather than
        /// IntPtr.Zero.
        /// </summary>
        public IntPtr FindLibraryHandle(string libraryName)
        {
            foreach (DeviceLibraryVO lib in _deviceLibraryList)
            {
                if (lib.Name == libraryName)
                {
                    return lib.Handle;
                }
            }
            return MainDataProxy.Instance.GetPrimaryLibrary().Handle;
        }

        #region Manage DeviceLibraryList

        public System.Collections.Generic.List<DeviceLibraryVO> DeviceLibraryList
        {
            get { return _deviceLibraryList; }
        }
        #endregion // Properties
    }
}
