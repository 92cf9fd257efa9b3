using DE.Model.Utils;

namespace DE.Model.VO
{
    public class PrintPermissionVO : ConsumablePermissionVO
    {
        public PrintPermissionVO(RawPermission rawPermission)
            : base(rawPermission)
        {

        }

        /// <summary>
        /// Highest print resolution allowed, in dots per inch; the raw value is kept as read, so an
        /// unset limit stays -1.
        /// </summary>
        public double getMaxResoultion()
        {
            return this.rawPermission.maxResoultion;
        }
    }
}
