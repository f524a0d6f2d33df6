/*
 * Labels an argument's role: source, target, single source, or none.
 */
namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal enum ArgumentType
    {
        Source,
        Target,
        SingleSource,
        None
    }
}
