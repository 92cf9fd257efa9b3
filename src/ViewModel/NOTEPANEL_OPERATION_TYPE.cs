/*
 * Note panel operations: NULL as the zero value, then move, resize and edit.
 */
namespace DE.ViewModel
{
    public enum NOTEPANEL_OPERATION_TYPE
    {
        NULL,
        MOVE,
        RESIZE,
        EDIT
    }
}
