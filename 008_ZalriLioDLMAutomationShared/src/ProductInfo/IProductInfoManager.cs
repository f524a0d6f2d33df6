/*
 * Exposes the running product's current version as a string.
 */
namespace ZalriLio.DLMAutomation.Shared.ProductInfo
{
    public interface IProductInfoManager
    {
        string CurrentVersion { get; }
    }
}
