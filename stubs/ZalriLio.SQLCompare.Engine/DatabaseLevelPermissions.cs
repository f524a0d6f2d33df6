// Stand-in for the comparison engine's DatabaseLevelPermissions (ZalriLio.SQLCompare.Engine): the
// state of each database-level permission of a user or role. Registration reads none.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class DatabaseLevelPermissions
    {
        private readonly Dictionary<DatabaseLevelPermissionAction, PermissionState> m_States = new Dictionary<DatabaseLevelPermissionAction, PermissionState>();

        public PermissionState this[DatabaseLevelPermissionAction action]
        {
            get
            {
                PermissionState state;
                return m_States.TryGetValue(action, out state) ? state : PermissionState.None;
            }
            set { m_States[action] = value; }
        }
    }
}
