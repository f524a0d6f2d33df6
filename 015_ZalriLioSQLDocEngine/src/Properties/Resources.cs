namespace ZalriLio.SQLDoc.Engine.Properties
{
    /// <summary>
    /// The Word producer's resources: the Word library's licence, which this build does not have,
    /// so it is empty and the licence check refuses it.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] EncryptedAsposeWordsLicence
        {
            get { return new byte[0]; }
        }
    }
}
