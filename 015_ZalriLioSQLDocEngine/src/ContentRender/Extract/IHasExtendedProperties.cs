/*
 * Lets a type expose its extended properties and also return them gathered as an
 * ExtendedPropertyInfo.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.Descriptions;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal interface IHasExtendedProperties
    {
        ExtendedProperties ExtendedProperties { get; }
        ExtendedPropertyInfo GetExtendedPropertyInfo();
    }
}
