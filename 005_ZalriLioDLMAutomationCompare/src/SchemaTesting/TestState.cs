/*
 * Test outcome: success, failure, or error.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    public enum TestState
    {
        Success,
        Failure,
        Error
    }
}
