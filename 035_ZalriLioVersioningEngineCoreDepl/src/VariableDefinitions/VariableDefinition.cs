using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.VariableDefinitions
{
    /// <summary>Describes a variable that can be used in an extended PowerShell script suite.</summary>
    [SuppressMessage("ReSharper", "MemberCanBeInternal", Justification = "Class definition needs to be available to other classes in the same project.")]
    public sealed class VariableDefinition
    {
        /// <summary>The name that can be used to refer to the variable in SQL and PowerShell script templates.</summary>
        public string Name { get; }

        /// <summary>The default value of the variable.</summary>
        public string Value { get; }

        /// <summary>
        /// Determines whether the variable should be mandatory in the PowerShell script.
        /// </summary>
        [SuppressMessage("ReSharper", "MemberCanBeInternal", Justification = "Property definition needs to be available to other classes in the same project.")]
        internal bool Mandatory { get; }

        /// <summary>
        /// Only code in this assembly can create definitions, so a name, default value and
        /// mandatory flag are fixed once built. Callers outside the assembly can read the name and
        /// value but not the mandatory flag.
        /// </summary>
        internal VariableDefinition(string name, string value, bool mandatory)
        {
            Name = name;
            Value = value;
            Mandatory = mandatory;
        }
    }
}
