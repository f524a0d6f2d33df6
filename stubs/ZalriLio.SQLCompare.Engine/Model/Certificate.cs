// Stand-in for the comparison engine's Certificate (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Certificate : ScriptableDatabaseObject
    {
        public Certificate(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public enum CertificateKeyEncryption { Unencrypted, MasterKey, PrivateKey, ServiceKey }

        public bool ActiveForDialog { get; set; }
        public System.DateTime ExpiryDate { get; set; }
        public System.DateTime StartDate { get; set; }
        public string IssuerName { get; set; }
        public string SerialNumber { get; set; }
        public string Subject { get; set; }
        public CertificateKeyEncryption KeyEncryptionType { get; set; }
        public byte[] ThumbPrint { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Certificate; } }
    }
}
