using System.Linq;

namespace DE.Model.Utils
{
    /// <summary>
    /// define how the item is obtained from the online source
    /// </summary>
    public enum FULFILLMENT_WORKFLOWS
    {
        /// <summary>
        /// the FULFILLMENT_WORKFLOWS of ePub client
        /// </summary>
        FW_FULFILLMENT,

        /// <summary>
        /// the FULFILLMENT_WORKFLOWS of ePub client if
        /// a borrowed item is not returned successfully.
        /// </summary>
        FW_RETURN_ITEM
    }
}
