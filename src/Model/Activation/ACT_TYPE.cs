namespace DE.Model.Activation
{
    /// <summary>
    /// define the activation workflow type.
    /// </summary>
    public enum ACT_TYPE
    {
        /// <summary>
        /// the activition type is unknown.
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// the activition type is on demand.
        /// </summary>
        ON_DEMAND_ACTIVATE,

        /// <summary>
        /// the activation type is on demand upgrade.
        /// </summary>
        ON_DEMAND_UPGRADE,

        /// <summary>
        /// the open book activity is activated.
        /// </summary>
        OPEN_BOOK_ACTIVATED,

        /// <summary>
        /// the open book activity is not activated.
        /// </summary>
        OPEN_BOOK_NOT_ACTIVATED,

        /// <summary>
        /// the take you to activation info is shown. 
        /// </summary>
        SHOW_ACTIVATION_INFO,

        /// <summary>
        /// de-activatation
        /// </summary>
        DEACTIVATION,

        /// <summary>
        /// device authorize
        /// </summary>
        ON_AUTHORIZE_DEVICE,

        /// <summary>
        /// computer authorize a device
        /// </summary>
        ON_AUTHORIZE_COMPUTER_DEVICE,

        /// <summary>
        /// Device deactivation
        /// </summary>
        DEACTIVATION_DEVICE,

        /// <summary>
        /// Device activation info
        /// </summary>
        SHOW_DEVICE_ACTIVATION_INFO,

        /// <summary>
        /// Device upgrade
        /// </summary>
        ON_DEMAND_UPGRADE_DEVICE,
    }
}
