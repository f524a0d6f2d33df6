// Stand-in for the comparison engine's AsymmetricKey (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class AsymmetricKey : ScriptableDatabaseObject
    {
        public AsymmetricKey(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public enum AsymmetricKeyKeyEncryption { Unencrypted, MasterKey, PrivateKey, ServiceKey }

        public enum AsymmetricKeyEncryptionAlgorithm { RSA_512, RSA_1024, RSA_2048, RSA_3072, RSA_4096 }

        public AsymmetricKeyEncryptionAlgorithm KeyAlgorithm { get; set; }
        public int KeyLength { get; set; }
        public AsymmetricKeyKeyEncryption PrivateKeyEncryption { get; set; }
        public byte[] ThumbPrint { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.AsymmetricKey; } }
    }
}
