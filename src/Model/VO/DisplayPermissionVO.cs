/*
 * A permission value that exposes the raw permission's loan ID, treating a loan ID length of zero
 * or less as having no loan.
 */
using DE.Model.Utils;
using DE.Model.VO;

namespace DE.Model.VO
{
    public class DisplayPermissionVO : PermissionVO
    {
               
        public DisplayPermissionVO(RawPermission rawPermission)
            : base(rawPermission)
        {
            
        }

        public string getLoanID()
        {
            if(this.rawPermission.loanIDLengh > 0)
            {
                return this.rawPermission.loanID;
            }
            else
            {
                // Null signals no loan ID, even if the raw string field holds text.
                return null;
            }

        }
        
    }
}
