/*
 * Holds a start and an end native location handle and keeps a reference on each one it stores.
 * Each setter releases the handle it held before, then calls location_addRef on the new one and
 * raises a change notification. Dispose calls the base class and then releases whichever of the
 * two handles is non-zero, so each reference taken by a setter is released once.
 */
using System;

namespace DE.Model.VO
{
    public class RangeVO : ValueObjectBase
    {
        private IntPtr _startLocation = IntPtr.Zero;
        private IntPtr _endLocation = IntPtr.Zero;
        public RangeVO() { }
        /// <summary>
        /// The base class is disposed first, and the native references are released after it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (_startLocation != IntPtr.Zero)
            {
                DE.Model.Utils.RMSDK_API.location_release(_startLocation);
            }
            if (_endLocation != IntPtr.Zero)
            {
                DE.Model.Utils.RMSDK_API.location_release(_endLocation);
            }
        }
        public IntPtr StartLocation
        {
            get { return _startLocation; }
            set
            {
                // Assigning the handle already held returns early. Without this, the setter would
                // release the only reference it holds and then call addRef on a handle that may
                // already be freed.
                if (_startLocation == value) return;
                if (_startLocation != IntPtr.Zero)
                {
                    DE.Model.Utils.RMSDK_API.location_release(_startLocation);
                }
                _startLocation = value;
                Utils.RMSDK_API.location_addRef(_startLocation);
                OnPropertyChanged("StartLocation");
            }
        }
        public IntPtr EndLocation
        {
            get { return _endLocation; }
            set
            {
                if (_endLocation == value) return;
                if (_endLocation != IntPtr.Zero)
                {
                    DE.Model.Utils.RMSDK_API.location_release(_endLocation);
                }
                _endLocation = value;
                DE.Model.Utils.RMSDK_API.location_addRef(_endLocation);
                OnPropertyChanged("EndLocation");
            }
        }
    }
}
