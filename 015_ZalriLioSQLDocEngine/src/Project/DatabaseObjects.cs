using System;
using System.Collections.Generic;

using ZalriLio.SQLDoc.Engine.API;

namespace ZalriLio.SQLDoc.Engine.Project
{
    [Serializable]
    public sealed class DatabaseObjects : System.Collections.CollectionBase, ICloneable
    {
        readonly Dictionary<string, DatabaseObject> m_Hashtable = new Dictionary<string, DatabaseObject>();
		
        private DatabaseObject this[int index] {
            get {
                try {
                    return (DatabaseObject)InnerList[index];
                } catch (System.ArgumentOutOfRangeException) {
                    return null;
                }
            }
        }

        public DatabaseObject this[SQLDocObjectType objectType, string longName] {
            get {
                string key = MakeKey(objectType, longName);
                object retVal = null;
                if (m_Hashtable.ContainsKey(key)) {
                    try {
                        retVal = m_Hashtable[key];
                    } catch (KeyNotFoundException) {
                    }
                }
                return retVal as DatabaseObject;
            }
        }

        private DatabaseObject this[string longName] {
            get {
                bool found = false;
                DatabaseObject value = null;
                foreach (DatabaseObject dbObject in InnerList) {
                    if (dbObject.LongName.Equals(longName))
                    {
                        if (!found) {
                            found = true;
                            value = dbObject;
                        } else {
                            throw new SQLDocEngineException("Two objects or more were found with this longName, by DatabaseObjects[string longName]");
                        }
                    }
                }
                return value;
            }
        }

        public object Clone()
        {
            DatabaseObjects newCollection = new DatabaseObjects();
            foreach (object obj in this) {
                DatabaseObject cloned = (DatabaseObject)(((DatabaseObject)obj).Clone());
                newCollection.Add(cloned);
            }
            return newCollection;
        }

        public IList<DatabaseObject> GetContentsAsDatabaseObjectList()
        {
            IList<DatabaseObject> retVal = new List<DatabaseObject>();
            if (Count == 0) {
                return retVal;
            }
            foreach (DatabaseObject dbObject in InnerList) {
                retVal.Add(dbObject);
            }
            return retVal;
        }

        internal static bool AreEquivalent(DatabaseObjects c1, DatabaseObjects c2)
        {
            if (c1 == null && c2 == null) {
                return true;
            }
            if (c1 == null || c2 == null) {
                return false;
            }
            //OK the are neither null.
            DatabaseObjects c1clone = (DatabaseObjects)c1.Clone();
            c1clone.Normalize();

            DatabaseObjects c2clone = (DatabaseObjects)c2.Clone();
            c2clone.Normalize();

            if (!c1clone.IsEqualTo(c2clone)) {
                return false;
            }
            return true;
        }

        internal bool Contains(DatabaseObject databaseObject)
        {
            bool retVal = false;
            if (databaseObject != null) {
                string key = MakeKey(databaseObject);
                retVal = m_Hashtable.ContainsKey(key);
            }
            return retVal;
        }

        internal bool Add(DatabaseObject databaseObject)
        {
            if (databaseObject == null) {
                return false;
            }
            string key = MakeKey(databaseObject);

            if (m_Hashtable.ContainsKey(key)) {
                throw new SQLDocEngineException("The DatabaseObject could not be added as the hashtable contains this key already");
            }
            InnerList.Add(databaseObject);
            m_Hashtable.Add(key, databaseObject);

#if DEBUG
            CheckInternalConsistency();
#endif
            return true;
        }

        internal void Remove(int index)
        {
            try {
                DatabaseObject databaseObject = (DatabaseObject)InnerList[index];
                string key = MakeKey(databaseObject);

                InnerList.RemoveAt(index);
                m_Hashtable.Remove(key);
            } catch (System.ArgumentOutOfRangeException) {
            } catch (KeyNotFoundException) {
            }

#if DEBUG
            CheckInternalConsistency();
#endif
        }

        internal void Remove(SQLDocObjectType objectType, string longName)
        {
            try {
                string key = MakeKey (objectType, longName);
                DatabaseObject databaseObject = m_Hashtable[key];

                InnerList.Remove(databaseObject);
                m_Hashtable.Remove(key);
            } catch (System.ArgumentOutOfRangeException) {
            } catch (KeyNotFoundException) {
            }

#if DEBUG
            CheckInternalConsistency();
#endif
        }

        internal void RemoveAllSimilar(SQLDocObjectType objectType, string longName)
        {
            try {
               
                while (this[objectType, longName] != null) { //in case there are multiple copies in the hash(increases robustness)
                    string key = MakeKey (objectType, longName);
                    DatabaseObject databaseObject = m_Hashtable[key];

                    InnerList.Remove(databaseObject);
                    m_Hashtable.Remove(key);
                }
            } catch (System.ArgumentOutOfRangeException) {
            } catch (KeyNotFoundException) {
            }

#if DEBUG
            CheckInternalConsistency();
#endif
        }

        internal bool IsEqualTo(DatabaseObjects databaseObjects)
        {
            if (this == null && databaseObjects == null) {
                return true;
            }
            if (databaseObjects == null) {
                return false;
            }
            if (this == null) {
                return false;
            }
            if (databaseObjects.Count == 0 && Count == 0) {
                return true;
            }
            if (Count != databaseObjects.Count) {
                return false;
            }
            for (int i = 0, n = Count; i < n; i++) {
                DatabaseObject thisObject = this[i];
                DatabaseObject objectsObject = databaseObjects[i];
                if (thisObject != null || objectsObject != null) {
                    if (thisObject == null || objectsObject == null) {
                        return false;
                    }
                    if (!thisObject.IsEqualTo(objectsObject)) {
                        return false;
                    }
                }
            }
            return true;
        }

        private string MakeKey(DatabaseObject databaseObject)
        {
            return MakeKey(databaseObject.ObjectType, databaseObject.LongName);
        }

        private string MakeKey(SQLDocObjectType type, string longName)
        {
            return type.ToString() + longName;
        }

        [System.Diagnostics.Conditional("Debug")]
        void CheckInternalConsistency()
        {
            HashSet<string> keysFromList = new HashSet<string>();

            foreach (DatabaseObject dbObject in InnerList) {
                string key = MakeKey(dbObject);
                keysFromList.Add(key);
            }

            foreach (KeyValuePair<string, DatabaseObject> pair in m_Hashtable) {
                string key = pair.Key;
                DatabaseObject dbObject = pair.Value;
            }
        }

        private void RemoveAll()
        {
            if (Count == 0) {
                return;
            }

            InnerList.Clear();
            m_Hashtable.Clear();
        }

        void Normalize()
        {
            for (int i = Count - 1; i >= 0; --i) {
                DatabaseObject dbObject = (DatabaseObject)InnerList[i];
            }
        }
    }
}
