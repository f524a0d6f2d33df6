// Stand-in for the comparison engine's GraphType (ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums): the values its callers name.

namespace ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums
{
    public enum GraphType
    {
        None,
        Node,
        Edge,
    }
}
