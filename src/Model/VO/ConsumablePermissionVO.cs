using DE.Model.Utils;

namespace DE.Model.VO
{
    /// <summary>
    /// Base of the permissions whose uses can be counted and consumed (excerpt and print).
    /// </summary>
    public abstract class ConsumablePermissionVO : PermissionVO
    {
        public ConsumablePermissionVO(RawPermission rawPermission)
            : base(rawPermission)
        {

        }

        /// <summary>
        /// False also when the flag is UNKNOWN; such a permission counts as unlimited.
        /// </summary>
        public bool IsConsumable()
        {
            return this.rawPermission.IsConsumable == BOOL.TRUE;
        }
    }
}
