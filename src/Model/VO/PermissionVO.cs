/*
 * Wraps a RawPermission and exposes its fields as typed values: validity as a bool, the device id
 * only when its length field is non-zero, and the expiration converted from UTC milliseconds to
 * local time.
 */
using System;
using DE.Model.Utils;

namespace DE.Model.VO
{
    public abstract class PermissionVO : ValueObjectBase
    {
        protected RawPermission rawPermission;
        
        public RawPermission RawPermission
        {
            get { return rawPermission; }
        }

        public PermissionVO(RawPermission rawPermission)
        {
            this.rawPermission = rawPermission;
        }

        public bool IsValid
        {
            get { return this.rawPermission.IsValid == BOOL.TRUE; }
        }

        public PERMISSION_TYPE getPermissionType()
        {
            return this.rawPermission.type;
        }

        /// <summary>
        /// A zero deviceIDLengh yields null, whatever deviceID holds.
        /// </summary>
        public string getDeviceID()
        {
            if (this.rawPermission.deviceIDLengh != 0)
                return this.rawPermission.deviceID;
            else
                return null;
        }

        public DEV_TYPE getDeviceType()
        {
            return this.rawPermission.deviceType;
        }

        public DateTime getExpiration()
        {
            return DateUtils.ConvertUtcMillisecondToLocalTime(this.rawPermission.expiration);
        }
    }
}
