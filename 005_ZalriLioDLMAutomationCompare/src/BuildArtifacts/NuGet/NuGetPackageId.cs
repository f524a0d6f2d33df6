/*
 * Wraps a package id that has been checked for null and then validated against NuGet's package id
 * rules, which throw on an invalid id; Validate can also be called on its own.
 */
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet
{
    public class NuGetPackageId
    {
        public NuGetPackageId(string packageId)
        {
            Guard.ArgumentNotNull(packageId, "packageId");

            Validate(packageId);

            Value = packageId;
        }

        public string Value { get; }

        public static void Validate(string packageId)
        {
            global::NuGet.PackageIdValidator.ValidatePackageId(packageId);
        }
    }
}
