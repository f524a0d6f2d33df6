// Stand-in for the comparison engine's ReferentialAction (ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums): the values its callers name.

namespace ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums
{
    public enum ReferentialAction
    {
        NoAction,
        Cascade,
        SetNull,
        SetDefault,
    }
}
