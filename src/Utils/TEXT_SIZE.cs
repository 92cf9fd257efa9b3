namespace DE.Utils
{
    /// <summary>
  	/// Size that a user can enlarge thee text to
	/// </summary>
	public enum TEXT_SIZE
	{
		/// <summary>
		/// Text sizes in ascending order; UNKNOWN is last.
		/// </summary>
		SMALL,
		MEDIUM,
		LARGE,
		EXTRA_LARGE,
		ULTRA_LARGE,
		UNKNOWN
	}
}
