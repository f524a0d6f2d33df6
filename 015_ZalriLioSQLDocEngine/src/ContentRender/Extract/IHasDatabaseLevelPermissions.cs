/*
 * Marks a type that can hand out the database-level permissions of what it represents, through one
 * read-only property.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.Descriptions;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    public interface IHasDatabaseLevelPermissions
    {
        DatabaseLevelPermissions DatabaseLevelPermissions { get; }

    }
}
