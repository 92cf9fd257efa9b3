/*
 * Holds one device's type, name, root URL and native handles. All except LibHandle are set only by
 * the constructor and read-only from outside. LibHandle can be assigned later.
 */
using System;

namespace DE.Model.VO
{
    /// <summary>
    /// Device VO that is used in Source Selector.
    /// </summary>
    public class DeviceVO : ValueObjectBase
    {
        #region Properties
        public string Type { get; private set; }
        public string Name { get; private set; }
        public string RootURL { get; private set; }
        public IntPtr PartitionHandle { get; private set; }
        public IntPtr DeviceHandle { get; private set; }
        /// <summary>
        /// The constructor never sets this, so it stays IntPtr.Zero until a caller assigns it.
        /// </summary>
        public IntPtr LibHandle { get; set; }
        #endregion //Properties

        #region Constructors
        public DeviceVO(string type, string name, string rootURL, IntPtr partitionHandle, IntPtr deviceHandle)
        {
            Type = type;
            Name = name;
            RootURL = rootURL;
            PartitionHandle = partitionHandle;
            DeviceHandle = deviceHandle;
        }
        #endregion //Constructors
    }
}
