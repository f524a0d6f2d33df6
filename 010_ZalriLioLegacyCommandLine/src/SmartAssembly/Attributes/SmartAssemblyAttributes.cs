using System;

namespace ZalriLio.Legacy.CommandLine.SmartAssembly.Attributes
{
    /// <summary>
    /// Don't prune (delete unused methods) methods inside assemblies, classes or methods tagged with the <c>DoNotPruneAttribute</c>. 
    /// <para>
    /// This attribute is understood by the version of SmartAssembly that processes the DLLs and re-writes the IL.
    /// It does not have any effect on a compatability level, and you can leave it out of the released EXE.
    /// </para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Struct |
                    AttributeTargets.Enum |
                    AttributeTargets.Constructor |
                    AttributeTargets.Method |
                    AttributeTargets.Property |
                    AttributeTargets.Field |
                    AttributeTargets.Event |
                    AttributeTargets.Interface |
                    AttributeTargets.Delegate |
                    AttributeTargets.Module |
                    AttributeTargets.Parameter |
                    AttributeTargets.Assembly)]
    [DoNotObfuscate, DoNotPrune]
    public sealed class DoNotPruneAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DoNotPruneAttribute() { }
    }

    /// <summary>
    /// Don't obfuscate assemblies, classes or methods tagged with the <c>DoNotObfuscateAttribute</c>.
    /// <para>
    /// This attribute is understood by the version of SmartAssembly that processes the DLLs and re-writes the IL.
    /// It does not have any effect on a compatability level, and you can leave it out of the released EXE (if obfuscation is required).
    /// </para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Struct |
                    AttributeTargets.Enum |
                    AttributeTargets.Method |
                    AttributeTargets.Field |
                    AttributeTargets.Interface |
                    AttributeTargets.Delegate |
                    AttributeTargets.Module |
                    AttributeTargets.Assembly)]
    [DoNotObfuscate, DoNotPrune]
    public sealed class DoNotObfuscateAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DoNotObfuscateAttribute() { }
    }
}
