/*
 * Status codes for errors, short buffers, and screen or document end positions.
 */
namespace DE.Model.Utils
{
    public enum CI_STATUS
    {
        CI_ERROR,
        CI_NOT_ENOUGH_BUFFER,
        CI_SCREEN_NOT_END,
        CI_SCREEN_END,
        CI_SCREEN_CROSS,
        CI_DOC_END,
    }
}
