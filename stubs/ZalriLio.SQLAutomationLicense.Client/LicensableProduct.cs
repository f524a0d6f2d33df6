// Stand-in for the licensing client's LicensableProduct (ZalriLio.SQLAutomationLicense.Client):
// the product that a licence is asked for. The stand-in's facade refuses every product, so it
// keeps none of the values.

namespace ZalriLio.SQLAutomationLicense.Client
{
    public sealed class LicensableProduct
    {
        public LicensableProduct(int productId, string productName, int majorVersion, bool isBeta, string licenceBlob)
        {
        }
    }
}
