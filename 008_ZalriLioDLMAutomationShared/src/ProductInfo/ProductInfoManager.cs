using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.Shared.ProductInfo
{
    /// <summary>
    /// The product's version is the file version of this assembly, the one usage reports send too.
    /// </summary>
    internal sealed class ProductInfoManager : IProductInfoManager
    {
        public string CurrentVersion => typeof(ProductInfoManager).Assembly.GetFileVersion();
    }
}
