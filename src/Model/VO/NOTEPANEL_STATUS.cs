namespace DE.Model.VO
{
    /// <summary>
    /// Define a new enumeration type called NOTEPANEL_STATUS.
    /// </summary>
    public enum NOTEPANEL_STATUS
    {
        /// <summary>
        /// idle.
        /// </summary>
        IDLE,
        /// <summary>
        /// activate.
        /// </summary>
        ACTIVATE,
        /// <summary>
        /// tmpactivate.
        /// </summary>
        TMPACTIVATE
    }
}
