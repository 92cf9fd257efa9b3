namespace DE.Model.Utils
{
    /// <summary>
    /// Bit values meant to be combined with bitwise OR; HF_EVENT plus HF_SELECT gives 0x3. No zero
    /// member exists, so a default value matches no flag.
    /// </summary>
    public enum HitTestFlags
    {
        /// <summary>
        /// if true, hit test will only return an element if it has a callback
        /// registered to receive mouse events.
        /// </summary>
        HF_EVENT = 0x00000001,

        /// <summary>
        /// if true, hit test will return the first selectable element hit, or
        /// the first selectable element with a selectable parent. selectable
        /// elements provide the data necessary for highlights and annotations.
        /// </summary>
        HF_SELECT = 0x00000002,

        /// <summary>
        /// if true, the hit test will stop at any element it encounters that
        /// disables mouse events, rather than iterating higher in the DOM tree.
        /// </summary>
        HF_FORCE = 0x00000004
    }
}
