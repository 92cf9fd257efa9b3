namespace DE.Model.Utils
{
    /// <summary>
    ///  Define the mouse botton type
    /// </summary>
    public enum MouseButtonType
    {
        /// <summary>
        /// Left mouse button
        /// </summary>
        LEFT = 0,
        /// <summary>
        /// Middle mouse button
        /// </summary>
        MIDDLE,
        /// <summary>
        /// Right mouse button
        /// </summary>
        RIGHT,
    };

    /// <summary>
    /// Define the mouse event type
    /// </summary>
    public enum MouseEventType
    {
        /// <summary>
        /// Move mouse on canvas
        /// </summary>
        MOUSE_MOVE = 0,
        /// <summary>
        /// Mouse up
        /// </summary>
        MOUSE_UP,
        /// <summary>
        /// Mouse down
        /// </summary>
        MOUSE_DOWN,
        /// <summary>
        /// Mouse click
        /// </summary>
        MOUSE_CLICK,
        /// <summary>
        /// Mouse enter the canvas
        /// </summary>
        MOUSE_ENTER,
        /// <summary>
        /// Mouse exit the canvas
        /// </summary>
        MOUSE_EXIT
    };

    /// <summary>
    /// Define the modifier flags
    /// </summary>
    public enum ModifierFlags
    {
        /// <summary>
        /// Unknown
        /// </summary>
        MF_NULL = 0,
        /// <summary>
        /// Left mouse button is down
        /// </summary>
        MF_LEFT = 1 << 0,
        /// <summary>
        /// Right mouse button is down
        /// </summary>
        MF_RIGHT = 1 << 1,
        /// <summary>
        /// Middle mouse button is down
        /// </summary>
        MF_MIDDLE = 1 << 2,
        /// <summary>
        /// Shift key is down
        /// </summary>
        MF_SHIFT = 1 << 8,
        /// <summary>
        /// Control key is down
        /// </summary>
        MF_CTRL = 1 << 9,
        /// <summary>
        /// Alt key is down
        /// </summary>
        MF_ALT = 1 << 10
    };
}
