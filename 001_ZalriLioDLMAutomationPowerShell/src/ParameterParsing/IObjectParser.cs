/*
 * Converts raw parameter values into objects and gives each a description.
 */
using System.Collections.Generic;

namespace ZalriLio.DLMAutomation.PowerShell.ParameterParsing
{
    public interface IObjectParser
    {
        IEnumerable<object> CreateFromParameterValues(object parameterValue, string parameterName);
        object CreateFromParameterValue(object parameterValue, string parameterName);
        string GetDescription(object parameter);
    }
}
