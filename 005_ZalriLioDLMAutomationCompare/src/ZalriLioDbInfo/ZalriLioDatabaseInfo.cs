namespace ZalriLio.DLMAutomation.Compare.ZalriLioDbInfo
{
    /// <summary>
    /// What a scripts folder's ZalriLioDatabaseInfo.xml says about its database.
    /// </summary>
    public class ZalriLioDatabaseInfo
    {
    }
}
