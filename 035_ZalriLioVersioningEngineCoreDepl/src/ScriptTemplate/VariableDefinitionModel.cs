/*
 * Immutable pair of a variable name and its value, both set once in the constructor.
 */
namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    internal sealed class VariableDefinitionModel
    {
        public string Name { get; }
        public string Value { get; }

        public VariableDefinitionModel(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
