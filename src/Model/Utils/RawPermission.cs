/*
 * Holds one permission's raw fields; IsValid and IsConsumable use the three-valued BOOL, so either
 * may be UNKNOWN rather than false.
 */
using System;

namespace DE.Model.Utils
{
    public struct RawPermission
    {
        public BOOL IsValid;
        public BOOL IsConsumable;
        public PERMISSION_TYPE type;
        public DEV_TYPE deviceType;
        public double incrementInterval;
        public double maxResoultion;
        public int initialCount;
        public int maxCount;
        public long expiration;
        /// <summary>
        /// These lengths are stored apart from the strings they describe.
        /// </summary>
        public uint deviceIDLengh;
        public uint loanIDLengh;
        public String deviceID;
        public String loanID;
    }
}
