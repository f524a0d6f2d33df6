namespace ZalriLio.Util
{
    /// <summary>
    /// Data type to which can be assigned three possible values.
    /// </summary>
    public enum TriState : byte
    {
        /// <summary>
        /// The value of the tri-state object is determined to be false.
        /// </summary>
        False = 0,
        /// <summary>
        /// The value of the tri-state object is determined to be true.
        /// </summary>
        True = 1,
        /// <summary>
        /// Denotes that the value of the tri-state object is unknown or 
        /// has yet not been determined.
        /// </summary>
        Unknown = 2
    }
}
