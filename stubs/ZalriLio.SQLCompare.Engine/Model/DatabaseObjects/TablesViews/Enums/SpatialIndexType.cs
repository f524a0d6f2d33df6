// Stand-in for the comparison engine's SpatialIndexType (ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums): the values its callers name.

namespace ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums
{
    public enum SpatialIndexType
    {
        GEOMETRY,
        GEOGRAPHY,
    }
}
