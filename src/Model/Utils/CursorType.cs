using System;

namespace DE.Model.Utils
{
    /// <summary>
    /// Pointer shapes named as in CSS cursor keywords; the order sets the numeric value, so new
    /// entries belong at the end.
    /// </summary>
    public enum CursorType
    {
        /// <summary>
        /// CT_NONE is 0, the default value of a fresh CursorType field.
        /// </summary>
        CT_NONE,/** No cursor is rendered for the element */
        CT_AUTO,/** The UA determines the cursor to display based on the current context */
        CT_CROSSHAIR,/** A simple crosshair (e.g., short line segments resembling a "+" sign) */
        CT_DEFAULT,/** The platform-dependent default cursor (often rendered as an arrow) (default) */
        CT_POINTER,/** Indicates a link (typically an arrow with a pointing index finger) */
        CT_MOVE,/** Indicates something is to be moved */
        CT_E_RESIZE,/** Indicates that an edge of a box is to be moved right (east) */
        CT_EW_RESIZE,/** Indicates a bidirectional resize cursor */
        CT_NE_RESIZE,/** Indicates that a corner of a box is to be moved up and right (north/east) */
        CT_NESW_RESIZE,/** Indicates a bidirectional resize cursor */
        CT_NW_RESIZE,/** Indicates that a corner of a box is to be moved up and left (north/west) */
        CT_NWSE_RESIZE,/** Indicates a bidirectional resize cursor */
        CT_N_RESIZE,/** Indicates that an edge of a box is to be moved up (north) */
        CT_NS_RESIZE,/** Indicates a bidirectional resize cursor */
        CT_SE_RESIZE,/** Indicates that a corner of a box is to be moved down and right (south/east) */
        CT_SW_RESIZE,/** Indicates that a corner of a box is to be moved down and left (south/west) */
        CT_S_RESIZE,/** Indicates that an edge of a box is to be moved down (south) */
        CT_W_RESIZE,/** Indicates that an edge of a box is to be moved left (west) */
        CT_COL_RESIZE,/** Indicates that the item/column can be resized horizontally */
        CT_ROW_RESIZE,/** Indicates that the item/row can be resized vertically 	 */
        CT_TEXT,/** Indicates text that may be selected (e.g., I-beam) */
        /// <summary>
        /// Text-selection cursor for text set in vertical lines.
        /// </summary>
        CT_VERTICAL_TEXT,
        CT_WAIT,/** Indicates that the program is busy and the user should wait 	 */
        CT_HELP,/** Indicates that help is available 	 */
        CT_PROGRESS,/** Progress indicator. Indicates that the program is performing some operation, but the user can continue to interact with the interface. 	 */
        CT_CELL,/** Indicates that a (table) cell or set of cells may be selected. Often rendered as a thick plus-sign with a dot in the middle. 	 */
        CT_COPY,/** Indicates that a state is transparently changed during a drag operation. E.g. press ctrl during moving a icon to a different location will change state to copy. 	 */
        /// <summary>
        /// Signals that a link or shortcut will be made on drop.
        /// </summary>
        CT_ALIAS,
        CT_NO_DROP,/** Indicates that the requested action will not be carried out. 	 */
        CT_NOT_ALLOWED,/** Indicates that the requested action will not be carried out. 	 */
        /// <summary>
        /// Signals that content can be scrolled in any direction.
        /// </summary>
        CT_ALL_SCROLL,
    }
}
