// Stand-in for the comparison engine's Permission (ZalriLio.SQLCompare.Engine): one GRANT, DENY or
// REVOKE. Registration reads none.

namespace ZalriLio.SQLCompare.Engine
{
    public class Permission
    {
        public string PermissionLevel { get; set; }
        public string StatementType { get; set; }
        public string Principal { get; set; }
        public System.Collections.Generic.List<IndexField> Fields { get; } = new System.Collections.Generic.List<IndexField>();
    }
}
