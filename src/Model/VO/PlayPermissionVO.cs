/*
 * A permission built from a raw permission, adding nothing to its base type.
 */
using DE.Model.Utils;

namespace DE.Model.VO
{
    public class PlayPermissionVO : PermissionVO
    {
        public PlayPermissionVO(RawPermission rawPermission) :
            base(rawPermission)
        {

        }
    }
}
