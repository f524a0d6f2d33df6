/*
 * Represents an empty database as an IDataSource. The source is read-only, its names are fixed,
 * and it always reports itself valid. It writes nothing when serialized and reads nothing back, so
 * its only state is the version number.
 */
namespace ZalriLio.SQLCompare.Engine.Model
{
    using ZalriLio.Legacy.Serialization;
    using System;

    public class EmptyDatabaseSource : IDataSource, IZalriLioSerializable
    {
        private int m_Version = 1;

        public IDataSource Clone()
        {
            // Clone copies only the version, the one piece of state the class holds.
            return new EmptyDatabaseSource { m_Version = this.m_Version };
        }

        public bool Deserialize(int versionId, ISerializeFormatter formatter)
        {
            // Serialize writes nothing, so there is nothing to read here; success is reported for
            // any versionId.
            return true;
        }

        public bool IsDifferentSource(IDataSource newDataSource)
        {
            // Any two EmptyDatabaseSource instances count as the same source; null or any other
            // type counts as different.
            return !(newDataSource is EmptyDatabaseSource);
        }

        public void Serialize(ISerializeFormatter formatter)
        {
        }

        public string DatabaseName
        {
            get
            {
                return "Empty";
            }
            set
            {
                // The name is fixed, so assigning it throws NotSupportedException.
                throw new NotSupportedException();
            }
        }

        public bool IsValid
        {
            get
            {
                return true;
            }
        }

        public bool IsWriteable
        {
            get
            {
                return false;
            }
        }

        public string ServerName
        {
            get
            {
                return "";
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int Version
        {
            get
            {
                return this.m_Version;
            }
        }
    }
}
