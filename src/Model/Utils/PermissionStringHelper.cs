using System;
using DE.LocalResources;
using DE.Model.VO;

namespace DE.Model.Utils
{
    /// <summary>
    /// Builds the permission texts shown in the item information view.
    /// </summary>
    public static class PermissionStringHelper
    {
        /// <summary>
        /// Placeholder for the expiration in STR_PERMISSIONS_UNTIL_MSG.
        /// </summary>
        private const string DATE_TIME_TOKEN = "{date/time}";

        /// <summary>
        /// The devices the book may be read on, followed by its expiration when it has one. No
        /// display permission gives an empty text.
        /// </summary>
        public static string getDisplayText(DisplayPermissionVO permission)
        {
            if (permission == null)
            {
                return string.Empty;
            }

            string text = getDeviceText(permission);
            DateTime expiration = permission.getExpiration();
            if (expiration.Ticks != 0)
            {
                text += "\n" + ItemInfoViewRes.STR_PERMISSIONS_UNTIL_MSG.Replace(DATE_TIME_TOKEN,
                    expiration.ToString(ItemInfoViewRes.FORMAT_DATE_TIME_FORMAT));
            }
            return text;
        }

        /// <summary>
        /// currentCount is what PermissionEnforceHelper.getCurrentCount gives for the permission.
        /// </summary>
        public static string getExcerptText(int currentCount, ExcerptPermissionVO permission)
        {
            return getConsumableText(currentCount, permission,
                ItemInfoViewRes.STR_EXCERPT_PERMISSIONS_NOT_ALLOWED,
                ItemInfoViewRes.STR_EXCERPT_PERMISSIONS_SINGULAR,
                ItemInfoViewRes.STR_EXCERPT_PERMISSIONS_PLURAL);
        }

        /// <summary>
        /// currentCount is what PermissionEnforceHelper.getCurrentCount gives for the permission.
        /// </summary>
        public static string getPrintText(int currentCount, PrintPermissionVO permission)
        {
            return getConsumableText(currentCount, permission,
                ItemInfoViewRes.STR_PRINT_PERMISSIONS_NOT_ALLOWED,
                ItemInfoViewRes.STR_PRINT_PERMISSIONS_SINGULAR,
                ItemInfoViewRes.STR_PRINT_PERMISSIONS_PLURAL);
        }

        /// <summary>
        /// No permission or no uses left is "not allowed"; a count below zero means unlimited and
        /// shows the devices; otherwise the remaining count with its unit, e.g. "1 EXCERPT",
        /// "5 EXCERPTS".
        /// </summary>
        private static string getConsumableText(int currentCount, ConsumablePermissionVO permission,
            string notAllowed, string singular, string plural)
        {
            if (permission == null || currentCount == 0)
            {
                return notAllowed;
            }

            if (currentCount < 0)
            {
                return getDeviceText(permission);
            }

            return currentCount + " " + (currentCount == 1 ? singular : plural);
        }

        /// <summary>
        /// A permission bound to a device ID holds for that one device only.
        /// </summary>
        private static string getDeviceText(PermissionVO permission)
        {
            bool isSingleDevice = permission.getDeviceID() != null;
            if (permission.getDeviceType() == DEV_TYPE.DT_STANDALONE)
            {
                return isSingleDevice ? ItemInfoViewRes.STR_PERMISSIONS_SINGLE_STANDALONE_DEVICE : ItemInfoViewRes.STR_PERMISSIONS_ANY_STANDALONE_DEVICE;
            }
            return isSingleDevice ? ItemInfoViewRes.STR_PERMISSIONS_SINGLE_DEVICE : ItemInfoViewRes.STR_PERMISSIONS_ANY_DEVICE;
        }
    }
}
