/*
 * Holds one test case's name, outcome and optional message. The name is required, but the message
 * may be null.
 */
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    public class TestCase
    {
        public TestCase(string name, TestState result, string message)
        {
            Guard.ArgumentNotNull(name, nameof(name));

            Name = name;
            Result = result;
            Message = message;
        }

        public string Name { get; }
        public TestState Result { get; }
        public string Message { get; }
    }
}
