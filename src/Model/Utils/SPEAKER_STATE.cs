/*
 * Speaker states: idle, speaking or paused, with idle as the zero value.
 */
namespace DE.Model.Utils
{
    public enum SPEAKER_STATE
    {
        STATE_IDLE,
        STATE_SPEAKING,
        STATE_PAUSED
    }
}
