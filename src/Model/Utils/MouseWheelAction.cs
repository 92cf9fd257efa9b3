namespace DE.Model.Utils
{
    /// <summary>
    /// the action type of mouse wheel
    /// </summary>
    public enum MouseWheelAction
    {
        /// <summary>
        /// all movements
        /// </summary>
        AllMovement = 0,

        /// <summary>
        /// wheel up
        /// </summary>
        WheelUp = 1,

        /// <summary>
        /// wheel down
        /// </summary>
        WheelDown = 2,
    }
}
