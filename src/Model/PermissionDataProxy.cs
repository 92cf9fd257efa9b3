/*
 * Reads rights from the native SDK into PermissionsVO objects. getPermissions gets a rights handle
 * from a record or from a reader. CreatePermissions reads the display, excerpt, print and play
 * permissions and the fulfillment and user IDs from that handle, then releases it. A failed lookup
 * yields a PermissionsVO with IsValid false and the native error code. getCurrentCount and consume
 * work on a rights handle the caller holds, with -1 standing for an unlimited count.
 */
using System;
using System.Windows.Controls;
using DE.Model.Utils;
using DE.Model.VO;
using System.Text;

namespace DE.Model
{
    public class PermissionDataProxy : DataProxy
    {
        public PermissionDataProxy()
        {
        }

        /// <summary>
        /// Gets the permissions.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public PermissionsVO getPermissions(IntPtr handle, RECORD_TYPE type)
        {
            RET_CODE retCode = RET_CODE.SUCCESS;

            IntPtr rights_handle = getRights(handle, type, ref retCode);

            return CreatePermissions(rights_handle, retCode);
        }

        /// <summary>
        /// Same as the overload above, but gets rights through the reader API instead of a record.
        /// </summary>
        public PermissionsVO getPermissions(IntPtr handle)
        {
            RET_CODE retCode = RET_CODE.SUCCESS;

            IntPtr rights_handle = getRights(handle, ref retCode);

            return CreatePermissions(rights_handle, retCode);
        }

        /// <summary>
        /// Takes ownership of rights_handle and releases it once read. A single permission that
        /// fails to read comes back null, so a valid result can still hold null permissions.
        /// </summary>
        private PermissionsVO CreatePermissions(IntPtr rights_handle, RET_CODE errorCode)
        {
            PermissionsVO permissions = new PermissionsVO();

            if (rights_handle != IntPtr.Zero)
            {
                permissions.IsValid = true;
                permissions.DisplayPermission = getDisplayPermission(rights_handle);
                permissions.ExcerptPermission = getExcerptPermission(rights_handle);
                permissions.PrintPermission = getPrintPermission(rights_handle);
                permissions.PlayPermission = getPlayPermission(rights_handle);

                permissions.FulfillmentID = getFulfillmentID(rights_handle);
                permissions.UserID = getUserID(rights_handle);

                releaseRights(rights_handle);
            }
            else
            {
                permissions.IsValid = false;
                permissions.ErrorCode = errorCode;
            }

            return permissions;
        }

        /// <summary>
        /// Reads in two passes: first into 64 bytes, then, if the native size is larger, into a
        /// buffer of that size. The size counts a trailing terminator, so size - 1 bytes are
        /// decoded as UTF-8; a size of 37 gives 36 bytes. A size of 1 or less returns null.
        /// </summary>
        public String getFulfillmentID(IntPtr rights_handle)
        {
            if (rights_handle == IntPtr.Zero)
            {
                return null;
            }

            byte[] bytes = new byte[64];
            uint size = (uint)bytes.Length;
            RET_CODE ret = RMSDK_API.rights_getFulfillmentID(rights_handle, bytes, ref size);
            if ((uint)bytes.Length < size)
            {
                bytes = new byte[(int)size];
                ret = RMSDK_API.rights_getFulfillmentID(rights_handle, bytes, ref size);
            }
            if (ret == RET_CODE.SUCCESS && size > 1)
            {
                return Encoding.UTF8.GetString(bytes, 0, (int)size - 1);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same two-pass, terminator-stripping read as getFulfillmentID, using the user ID call.
        /// </summary>
        public String getUserID(IntPtr rights_handle)
        {
            if (rights_handle == IntPtr.Zero)
            {
                return null;
            }

            byte[] bytes = new byte[64];
            uint size = (uint)bytes.Length;
            RET_CODE ret = RMSDK_API.rights_getUserID(rights_handle, bytes, ref size);
            if ((uint)bytes.Length < size)
            {
                bytes = new byte[(int)size];
                ret = RMSDK_API.rights_getUserID(rights_handle, bytes, ref size);
            }
            if (ret == RET_CODE.SUCCESS && size > 1)
            {
                return Encoding.UTF8.GetString(bytes, 0, (int)size - 1);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the rights.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="type">The type.</param>
        /// <param name="errorCode">The error code.</param>
        /// <returns></returns>
        public IntPtr getRights(IntPtr handle, RECORD_TYPE type, ref RET_CODE errorCode)
        {
            IntPtr rights = new IntPtr();

            RET_CODE results = RMSDK_API.record_getRights(handle, type, ref rights);

            if (results == RET_CODE.SUCCESS)
            {
                return rights;
            }
            else
            {
                errorCode = results;
                return IntPtr.Zero;
            }
        }

        public IntPtr getRights(IntPtr handle, ref RET_CODE errorCode)
        {
            IntPtr rights = new IntPtr();

            RET_CODE results = RMSDK_API.reader_getRights(handle, ref rights);

            if (results == RET_CODE.SUCCESS)
            {
                return rights;
            }
            else
            {
                errorCode = results;
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets the display permission.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns></returns>
        public DisplayPermissionVO getDisplayPermission(IntPtr handle)
        {
            RawPermission rawPermission = new RawPermission();
            RET_CODE retCode = getRawPermission(handle, PERMISSION_TYPE.PT_DISPLAY, ref rawPermission);

            if (retCode == RET_CODE.SUCCESS)
            {
                return new DisplayPermissionVO(rawPermission);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the excerpt permission.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns></returns>
        public ExcerptPermissionVO getExcerptPermission(IntPtr handle)
        {
            RawPermission rawPermission = new RawPermission();
            RET_CODE retCode = getRawPermission(handle, PERMISSION_TYPE.PT_EXCERPT, ref rawPermission);

            if (retCode == RET_CODE.SUCCESS)
            {
                return new ExcerptPermissionVO(rawPermission);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the print permission.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns></returns>
        public PrintPermissionVO getPrintPermission(IntPtr handle)
        {
            RawPermission rawPermission = new RawPermission();
            RET_CODE retCode = getRawPermission(handle, PERMISSION_TYPE.PT_PRINT, ref rawPermission);

            if (retCode == RET_CODE.SUCCESS)
            {
                return new PrintPermissionVO(rawPermission);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the play permission.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns></returns>
        public PlayPermissionVO getPlayPermission(IntPtr handle)
        {
            RawPermission rawPermission = new RawPermission();
            RET_CODE retCode = getRawPermission(handle, PERMISSION_TYPE.PT_PLAY, ref rawPermission);

            if (retCode == RET_CODE.SUCCESS)
            {
                return new PlayPermissionVO(rawPermission);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the raw permission.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="type">The type.</param>
        /// <param name="rawPermission">The raw permission.</param>
        /// <returns></returns>
        private RET_CODE getRawPermission(IntPtr handle, PERMISSION_TYPE type, ref RawPermission rawPermission)
        {
            const int MaxIDLength = 64;

            RET_CODE ret = RET_CODE.FAILED;
            if (handle != IntPtr.Zero && type != PERMISSION_TYPE.PT_UNKNOWN)
            {
                rawPermission.IsValid = BOOL.UNKNOWN;
                rawPermission.type = type;
                rawPermission.deviceType = DEV_TYPE.DT_UNKNOWN;
                rawPermission.IsConsumable = BOOL.UNKNOWN;
                rawPermission.incrementInterval = -1;
                rawPermission.maxResoultion = -1;
                rawPermission.initialCount = -1;
                rawPermission.maxCount = -1;
                rawPermission.expiration = 0;
                rawPermission.deviceIDLengh = MaxIDLength;
                rawPermission.loanIDLengh = MaxIDLength;
                rawPermission.deviceID = new String('\0', MaxIDLength);
                rawPermission.loanID = new String('\0', MaxIDLength);
                ret = RMSDK_API.rights_getPermission(handle, type, ref rawPermission);
            }

            return ret;
        }

        /// <summary>
        /// Returns 0 for a zero handle or null permission, -1 for a non-consumable permission
        /// (unlimited), and otherwise the native count.
        /// </summary>
        public int getCurrentCount(IntPtr rights_handle, ConsumablePermissionVO permission)
        {
            if (rights_handle == IntPtr.Zero ||
                permission == null)
            {
                return 0;
            }

            if (!permission.IsConsumable())
            {
                //unlimited
                return -1;
            }                      

            return RMSDK_API.rights_getCurrentCount(rights_handle, permission.getPermissionType());
        }

        /// <summary>
        /// Rejects bad input with FAILED. A negative current count is treated as unlimited and
        /// succeeds without consuming. For example, 3 left and count 5 fails, while 5 left and
        /// count 2 calls the native consume.
        /// </summary>
        public RET_CODE consume(IntPtr rights_handle, ConsumablePermissionVO permission, int count)
        {
            if (rights_handle == IntPtr.Zero ||
                permission == null ||
                !permission.IsConsumable() ||
                count < 0)
            {
                return RET_CODE.FAILED;
            }

            int currentCount = getCurrentCount(rights_handle, permission);
            if (currentCount < 0)
            {
                //unlimited
                return RET_CODE.SUCCESS;
            }

            if (currentCount < count)
            {
                return RET_CODE.FAILED;
            }

            return RMSDK_API.rights_consume(rights_handle, permission.getPermissionType(), count);
         }

        /// <summary>
        /// Ignores a zero handle, so releasing after a failed lookup is harmless.
        /// </summary>
        public void releaseRights(IntPtr rights_handle)
        {
            if (rights_handle != IntPtr.Zero)
            {
                RMSDK_API.rights_release(rights_handle);
            }
        }
    }
}
