/*
 * Event data that carries one DeviceVO, exposed as Partition and fixed at construction.
 */
using System;
using DE.Model.VO;

namespace DE.Model.Events
{
    public class DeviceEventArgs : EventArgs
    {
        private DeviceVO _partition;

        public DeviceEventArgs(DeviceVO deviceVO)
        {
            Partition = deviceVO;
        }

        public DeviceVO Partition
        {
            get { return _partition; }
            private set { _partition = value; }
        }
    }
}
