/*
 * Pairs a device library with a tag for event handlers; both are set once in the constructor and
 * are read-only outside it.
 */
using System;
using DE.Model.VO;

namespace DE.Model.Events
{
    public class TagEventArgs : EventArgs
    {
        public TagEventArgs(DeviceLibraryVO deviceLibrary, TagVO tag)
        {
            this.DeviceLibrary = deviceLibrary;
            this.Tag = tag;
        }

        #region Properties
        public DeviceLibraryVO DeviceLibrary { get; private set; }
        public TagVO Tag { get; private set; }
        #endregion
    }
}
