/*
 * Exposes an object's Permissions through one read-only property.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal interface IHasPermissions
    {
        Permissions Permissions { get; }

    }
}
