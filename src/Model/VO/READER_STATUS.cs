using System;

namespace DE.Model.VO
{
    /// <summary>
    /// Define a new enumeration type called READER_STATUS.
    /// </summary>
    public enum READER_STATUS
    {
        /// <summary>
        /// Index is 0.
        /// </summary>
        VIEW,

        /// <summary>
        /// Index is 1.
        /// </summary>
        SPEAK,

        /// <summary>
        /// Index is 2.
        /// </summary>
        SPEAK_PLAYING,

        /// <summary>
        /// Index is 3.
        /// </summary>
        SPEAK_PAUSED
    }
}
