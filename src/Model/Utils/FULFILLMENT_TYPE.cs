namespace DE.Model.Utils
{
    /// <summary>
    /// the type of fulfillment.
    /// </summary>
    public enum FULFILLMENT_TYPE
    {
        /// <summary>
        /// the type of fulfillment hasn't been determined.
        /// </summary>
        FT_NONE,

        /// <summary>
        /// the item has been purchased by the customer
        /// </summary>
        FT_PURCHASED,

        /// <summary>
        /// the item has been borrowed by the customer.
        /// </summary>
        FT_BORROWED
    }
}
