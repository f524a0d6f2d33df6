/*
 * Exposes an object's parameters and builds the descriptive Content for any one Parameter.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal interface IHasParameters
    {
        Parameters Parameters { get; }

        Content GetParameterDescription(Parameter param);
    }
}
