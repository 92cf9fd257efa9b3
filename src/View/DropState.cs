namespace DE.View
{
    /// <summary>
    /// define the different stats when fly the cursor over a drop target. use values 1 and 2 is to keep consistent with the windows system cursor register.
    /// </summary>
    public enum DropState
    {
        /// <summary>
        /// can drop the book.
        /// </summary>
        CanDrop = 1,

        /// <summary>
        /// can't drop the book.
        /// </summary>
        CannotDrop
    }
}
