/*
 * Wraps a raw permission as a consumable permission and adds nothing of its own.
 */
using DE.Model.Utils;

namespace DE.Model.VO
{
    public class ExcerptPermissionVO : ConsumablePermissionVO
    {
        public ExcerptPermissionVO(RawPermission rawPermission)
            : base(rawPermission)
        {

        } 
    }
}
