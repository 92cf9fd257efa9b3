/*
 * Device authorization workflow kinds: by device, by computer, or anonymously by computer.
 */
namespace DE.Model.Utils
{
    public enum DEVICE_ACTIVATION_WORKFLOWS
    {
        DAW_AUTHORIZE_DEVICE,
        DAW_AUTHORIZE_COMPUTER_DEVICE,
        DAW_AUTHORIZE_COMPUTER_ANONYMOUS_DEVICE,
    }
}
