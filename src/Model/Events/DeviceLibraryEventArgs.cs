/*
 * Event data that pairs a DeviceLibraryVO with a message; both values are read-only after
 * construction.
 */
using System;
using DE.Model.VO;

namespace DE.Model.Events
{
    public class DeviceLibraryEventArgs : EventArgs
    {
        private DeviceLibraryVO _deviceLibrary;
        private string _message;

        public DeviceLibraryEventArgs(DeviceLibraryVO deviceLibrary)
        {
            this.DeviceLibrary = deviceLibrary;
            // The one-argument form sets the message to an empty string, not null.
            this.Message = "";
        }

        public DeviceLibraryEventArgs(DeviceLibraryVO deviceLibrary, string msg)
        {
            this.DeviceLibrary = deviceLibrary;
            this.Message = msg;
        }

        public DeviceLibraryVO DeviceLibrary
        {
            get { return this._deviceLibrary; }
            private set { this._deviceLibrary = value; }
        }

        public string Message
        {
            get { return this._message; }
            private set { this._message = value; }
        }
    }
}
