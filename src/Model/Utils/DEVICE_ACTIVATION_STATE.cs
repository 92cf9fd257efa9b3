namespace DE.Model.Utils
{
    /// <summary>
    /// define the state when activating device.
    /// </summary>
    public enum DEVICE_ACTIVATION_STATE
    {
        /// <summary>
        /// chose user account.
        /// </summary>
        DAS_AUTHORIZE_DEVICE_CHOOSE_ACCOUNT,

        /// <summary>
        /// Shown while the device is being authorized against the chosen account.
        /// </summary>
        DAS_SHOW_DEVICE_AUTHORIZING_PROGRESS,
        /// <summary>
        /// Authorization failed; the error is shown in the dialog.
        /// </summary>
        DAS_SHOW_DEVICE_AUTHORIZING_ERROR,
        /// <summary>
        /// Authorization succeeded; the user confirms before the flow ends.
        /// </summary>
        DAS_SHOW_DEVICE_AUTHORIZING_SUCCESS,
        /// <summary>
        /// The flow ended with the device authorized.
        /// </summary>
        DAS_DONE,
        /// <summary>
        /// The flow ended without authorization.
        /// </summary>
        DAS_FAILED,
        /// <summary>
        /// user authorize device
        /// </summary>
        DAS_INPUT_USER_PASSWORD,
        /// <summary>
        /// user authorize vmfts device with computer
        /// </summary>
        DAS_SHOW_COMPUTER_AUTHORIZING_PROGRESS,
        /// <summary>
        /// user authorize vmfts device with computer error
        /// </summary>
        DAS_SHOW_COMPUTER_AUTHORIZING_ERROR,
        /// <summary>
        /// user authorize vmfts device with computer anonymous citical error without confirmation
        /// </summary>
        DAS_COMPUTER_ANONMOUS_UPGRADE_CONFIRMATION,
        /// <summary>
        /// user authorize vmfts device with computer success
        /// </summary>
        DAS_SHOW_COMPUTER_DEVICE_AUTHORIZING_SUCCESS,
    }
}
