/*
 * Lists the high-contrast display states, including a separate unknown value.
 */
namespace DE.Model.Events
{
    public enum HIGH_CONTRAST_STATUS
    {
        NONE,
        BLACK,
        WHITE,
        UNKNOW,
    }

    
}
