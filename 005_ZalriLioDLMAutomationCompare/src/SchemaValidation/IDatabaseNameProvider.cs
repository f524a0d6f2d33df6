/*
 * Contract that supplies a database name, taking no input.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    public interface IDatabaseNameProvider
    {
        string GetName ();
    }
}
