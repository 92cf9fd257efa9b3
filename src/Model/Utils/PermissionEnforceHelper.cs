/*
 * Answers permission questions for a book or its reader by reading a PermissionsVO and, for
 * consumable permissions, querying a native rights handle. Each rights lookup follows the same
 * order: get a handle from PermissionDataProxy.getRights, use it, then call releaseRights. The
 * Is*Allowed checks first require the static constraints to pass, and only then, for consumable
 * permissions, a count other than zero. A null PermissionsVO means no restriction: display,
 * excerpt and print are allowed, and the resolution lookup reports -1.
 */
using System;

using DE.Model.VO;

namespace DE.Model.Utils
{
    public class PermissionEnforceHelper
    {
        public static RET_CODE consume(ReaderVO reader, ConsumablePermissionVO perm, int count)
        {
            // Fails on a missing permission or a negative count; a count of zero still reaches the
            // native consume call.
            if (perm == null || count < 0) return RET_CODE.FAILED;

            // Non-consumable permissions are not counted, so consuming them succeeds without
            // fetching any rights.
            if (perm.IsConsumable() == false) return RET_CODE.SUCCESS;
            
            RET_CODE retVal = RET_CODE.SUCCESS;
            IntPtr rightsHandle = MainDataProxy.Instance.PermissionDataProxy.getRights(reader.Handle, ref retVal);
            if (rightsHandle == IntPtr.Zero) return RET_CODE.FAILED;

            RET_CODE ret = MainDataProxy.Instance.PermissionDataProxy.consume(rightsHandle, perm, count);
            // The rights handle is released whether or not consume succeeded, and its result is
            // returned afterwards.
            MainDataProxy.Instance.PermissionDataProxy.releaseRights(rightsHandle);

            return ret;
        }

        public static int getCurrentCount(ReaderVO reader, ConsumablePermissionVO perm)
        {
            // Returns 0 when the reader has no native handle or no rights handle is obtained,
            // which reads the same as an exhausted count.
            if (reader == null || reader.Handle == IntPtr.Zero) return 0;

            RET_CODE retVal = RET_CODE.SUCCESS;
            IntPtr rightsHandle = MainDataProxy.Instance.PermissionDataProxy.getRights(reader.Handle, ref retVal);
            if (rightsHandle == IntPtr.Zero) return 0;

            int count = MainDataProxy.Instance.PermissionDataProxy.getCurrentCount(rightsHandle, perm);
            MainDataProxy.Instance.PermissionDataProxy.releaseRights(rightsHandle);

            return count;
        }

        public static int getCurrentCount(BookRecordVO book, ConsumablePermissionVO perm)
        {
            if (book == null || book.Handle == IntPtr.Zero) return 0;

            RET_CODE retVal = RET_CODE.SUCCESS;
            // Book rights are looked up by the book handle together with its type, unlike the
            // reader overload.
            IntPtr rightsHandle = MainDataProxy.Instance.PermissionDataProxy.getRights(book.Handle, book.Type, ref retVal);
            if (rightsHandle == IntPtr.Zero) return 0;

            int count = MainDataProxy.Instance.PermissionDataProxy.getCurrentCount(rightsHandle, perm);
            MainDataProxy.Instance.PermissionDataProxy.releaseRights(rightsHandle);

            return count;
        }

        public static double getPermitedResolution(BookRecordVO book)
        {
            // Returns 0 for a null book or for an invalid or missing print permission, and -1 when
            // the book has no permissions at all; only a positive value is an actual limit.
            if (book == null) return 0;
            PermissionsVO perms = book.getPermissions();

            if (perms == null) return -1;

            if (perms.IsValid == false || perms.PrintPermission == null) return 0;

            return perms.PrintPermission.getMaxResoultion();
        }

        public static double getPermitedResolution(BookRecordVO book, double desiredResolution)
        {
            if (desiredResolution < 0) return 0;

            double retVal = PermissionEnforceHelper.getPermitedResolution(book);

            // Both 0 and -1 from the lookup above fall to the else branch, so the desired
            // resolution comes back unchanged.
            if (retVal > 0)
            {
                // Caps the request at the permitted maximum: with a limit of 300, a request of 600
                // returns 300 and a request of 150 returns 150.
                return retVal < desiredResolution ? retVal : desiredResolution;
            }
            else
            {
                return desiredResolution;   //return desiredResolution if non restriction
            }
        }

        public static bool IsDisplayAllowed(BookRecordVO book)
        {
            if (book == null) return false;
            PermissionsVO perms = book.getPermissions();
            if (perms == null) return true;

            // A permissions object that exists but is invalid, or lacks a display permission,
            // denies display.
            if (perms.IsValid == false || perms.DisplayPermission == null) return false;

            return IsStaticConstraintsAllowed(perms.DisplayPermission);
        }

        public static bool IsExcerptAllowed(ReaderVO reader)
        {
            if (reader == null) return false;
            BookRecordVO book = reader.CurrentBook;
            if (book == null) return false;

            PermissionsVO perms = book.getPermissions(reader);
            if (perms == null) return true;

            if (perms.IsValid == false || perms.ExcerptPermission == null) return false;

            ExcerptPermissionVO excerptPerm = perms.ExcerptPermission;

            if (IsStaticConstraintsAllowed(excerptPerm) == false) return false;

            // Static constraints have passed; a consumable excerpt permission also needs a
            // remaining count other than zero.
            if (excerptPerm.IsConsumable())
            {
                return IsConsumableConstraintsAllowed(reader, excerptPerm);
            }
            return true;
        }

        public static bool IsPrintAllowed(ReaderVO reader)
        {
            if (reader == null) return false;
            BookRecordVO book = reader.CurrentBook;
            if (book == null) return false;

            PermissionsVO perms = book.getPermissions(reader);
            if (perms == null) return true;

            if (perms.IsValid == false || perms.PrintPermission == null) return false;

            PrintPermissionVO printPerm = perms.PrintPermission;

            if (IsStaticConstraintsAllowed(printPerm) == false) return false;
            if (printPerm.IsConsumable())
            {
                return IsConsumableConstraintsAllowed(reader, printPerm);
            }
            return true;
        }

        private static bool IsConsumableConstraintsAllowed(ReaderVO reader, ConsumablePermissionVO perm)
        {
            if (reader == null || reader.Handle == IntPtr.Zero)
            {
                return false;
            }

            RET_CODE retVal = RET_CODE.SUCCESS;
            IntPtr rightsHandle = MainDataProxy.Instance.PermissionDataProxy.getRights(reader.Handle, ref retVal);

            int count = MainDataProxy.Instance.PermissionDataProxy.getCurrentCount(rightsHandle, perm);
            MainDataProxy.Instance.PermissionDataProxy.releaseRights(rightsHandle);
            // Any nonzero count allows the action, so a negative count also allows it here.
            return count != 0;
        }

        private static bool IsStaticConstraintsAllowed(PermissionVO permission)
        {
            if (permission == null) return false;
            RawPermission perm = permission.RawPermission;
            // The raw permission is held in a local because a property cannot be passed by ref to
            // the native check.
            return RMSDK_API.rights_IsStaticConstraintsAllowed(ref perm);
        }
    }
}
