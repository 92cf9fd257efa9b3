/*
 * Keeps the observable list of connected device partitions and mirrors each one into a device
 * library on the application model. Init creates the list, subscribes to the shared data proxy's
 * added and removed events, asks the proxy to find devices, and hands the same list to the proxy.
 * Adding a partition loads its library and registers a tethered DeviceLibraryVO. Removing a device
 * by handle, or a partition by root URL, removes the matching partitions and their libraries and
 * raises DeviceRemoved for each library found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DE.Model.VO;
using DE.Model;
using DE.Model.Events;

namespace DE.ViewModel
{
    internal class DeviceViewModel : ViewModelBase
    {
        /** 
	     * devices  contain the device
	     */
        private ObservableCollection<DeviceVO> devices;
        public ObservableCollection<DeviceVO> Devices
        {
		    get { return devices; }
		    private set { devices = value; OnPropertyChanged("Devices");}
	    }

        public event EventHandler<DeviceLibraryEventArgs> DeviceRemoved;

        /// <summary>
        /// The handlers are subscribed before FindDevices, so any DeviceAdded that the search
        /// raises reaches OnDeviceAdded. Devices must be created first, because the handlers and
        /// the getter of IsDeviceVisible use it.
        /// </summary>
        public void Init()
        {
            Devices = new ObservableCollection<DeviceVO>();
            MainDataProxy.Instance.DeviceAdded += OnDeviceAdded;
            MainDataProxy.Instance.DeviceRemoved += OnDeviceRemoved;
            MainDataProxy.Instance.PartitionRemoved += OnPartitionRemoved;
            MainDataProxy.Instance.FindDevices();
            MainDataProxy.Instance.DeviceList = Devices;
        }

        /// <summary>
        /// The getter is computed from the count of Devices, and the setter ignores its value and
        /// only raises the change notification.
        /// </summary>
        public Boolean IsDeviceVisible
        {
            get
            {
                if (Devices.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                OnPropertyChanged("IsDeviceVisible");
            }
        }

        private void OnDeviceAdded(object sender, DeviceEventArgs e)
        {
            // A partition whose RootURL is already in the list counts as the same device. It is
            // ignored, so no second library is loaded or registered for it.
            foreach (DeviceVO vo in this.Devices)
            {
                if (vo.RootURL == e.Partition.RootURL)
                {
                    //It's the same device.
                    return;
                }
            }

            Devices.Add(e.Partition);

            /*
             * Every time when connected device is detected, load the library firstly.
             */
            IntPtr libHandle = Model.Utils.RMSDK_API.partition_loadLibrary(e.Partition.PartitionHandle);
            e.Partition.LibHandle = libHandle;                     //store the library handle returned during device added into Device object, which will be used to get the library object

            /*
             * Get the records length that is used to indicate there are how many books on the device.
             */
            uint length = Model.Utils.RMSDK_API.library_getRecordsLength(libHandle);
            Console.WriteLine("Device has " + length + " records");

            // The library is keyed by the handle from loadLibrary, which is also stored on the
            // partition. The removal handlers use that stored handle with FindDeviceLibrary to
            // find this library again.
            DeviceLibraryVO deviceLibrary = new DeviceLibraryVO(libHandle);
            deviceLibrary.Type = "tethered";
            deviceLibrary.Name = e.Partition.Name;
            deviceLibrary.RootURL = e.Partition.RootURL;
            deviceLibrary.DeviceHandle = e.Partition.DeviceHandle;
            MainDataProxy.Instance.ApplicationVO.DeviceLibraryList.Add(deviceLibrary);

            IsDeviceVisible = true;
        }

        private void OnDeviceRemoved(object sender, DeviceEventArgs e)
        {
            // Matches are collected into a separate list first, because removing items from
            // Devices while enumerating it would throw.
            Collection<DeviceVO> list = new Collection<DeviceVO>();
            foreach (DeviceVO device in this.Devices)
            {
                // Every partition that shares the removed device's handle is removed, so a device
                // with several partitions loses all of them.
                if(device.DeviceHandle == e.Partition.DeviceHandle)
                {
                    list.Add(device);
                }
            }

            DeviceLibraryVO deviceLibraryVO;
            foreach (DeviceVO device in list)
            {
                deviceLibraryVO = MainDataProxy.Instance.ApplicationVO.FindDeviceLibrary(device.LibHandle);
                if (deviceLibraryVO != null)
                {
                    deviceLibraryVO.RemoveBookToRecentReadBookList();
                    MainDataProxy.Instance.ApplicationVO.DeviceLibraryList.Remove(deviceLibraryVO);
                    if (DeviceRemoved != null) DeviceRemoved(this, new DeviceLibraryEventArgs(deviceLibraryVO));
                }
                this.Devices.Remove(device);
            }
            // This only raises the change notification. The getter still returns true if
            // partitions of other devices remain in Devices.
            IsDeviceVisible = false;
        }

        private void OnPartitionRemoved(object sender, PartitionEventArgs e)
        {
            Collection<DeviceVO> list = new Collection<DeviceVO>();

            // This reads the removed partition's root URL through GetMutableString's buffer
            // callback and then matches partitions by RootURL, not by device handle.
            String usbRooturl = Model.Utils.ModelUtils.GetMutableString(delegate(Byte[] buffer, ref UInt32 size)
            {
                Model.Utils.RMSDK_API.partition_getRootURL(e.PartitionHandle, buffer, ref size);
            });
            foreach (DeviceVO device in this.Devices)
            {
                if (device.RootURL == usbRooturl)
                {
                    list.Add(device);
                }
            }
            DeviceLibraryVO deviceLibraryVO;
            foreach (DeviceVO device in list)
            {
                deviceLibraryVO = MainDataProxy.Instance.ApplicationVO.FindDeviceLibrary(device.LibHandle);
                if (deviceLibraryVO != null)
                {
                    deviceLibraryVO.RemoveBookToRecentReadBookList();
                    // Unlike OnDeviceRemoved, the event is raised before the library is taken out
                    // of DeviceLibraryList, so handlers still find it there.
                    if(DeviceRemoved != null) this.DeviceRemoved(this, new DeviceLibraryEventArgs(deviceLibraryVO));
                    MainDataProxy.Instance.ApplicationVO.DeviceLibraryList.Remove(deviceLibraryVO);
                }
                this.Devices.Remove(device);
            }
            IsDeviceVisible = false;
        }
    }
}
