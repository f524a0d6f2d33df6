// Stand-in for the comparison engine's SymmetricKey (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class SymmetricKey : ScriptableDatabaseObject
    {
        public SymmetricKey(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public enum SymmetricKeyEncryptionAlgorithm { Unknown, RC2, RC4, DES, TripleDES, DESX, AES128, AES192, AES256 }

        public SymmetricKeyEncryptionAlgorithm KeyAlgorithm { get; set; }

        public System.DateTime CreateDate { get; set; }
        public System.DateTime ModifyDate { get; set; }
        public System.Guid KeyGuid { get; set; }
        public int KeyLength { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.SymmetricKey; } }
    }
}
