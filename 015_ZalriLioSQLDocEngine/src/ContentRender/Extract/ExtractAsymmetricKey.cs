/*
 * Fills the property block for an asymmetric key: owner link, algorithm, key length, private-key
 * protection and thumbprint. When the node has no key object, the same five properties are added
 * with null content. Two small helpers turn enum values into display text, and permissions come
 * from the shared base helper.
 */
using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Prop = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractAsymmetricKey : ExtractDatabaseObject, IHasPermissions
	{
		public ExtractAsymmetricKey(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			m_AsymmetricKey = (AsymmetricKey)Item;
		}
		public Permissions Permissions
		{
			get { return MaybeGetPermissions(); }
		}
		public override void ExtractProperties()
		{
			if (m_AsymmetricKey != null)
			{
				Add(Prop.Authorization, LinkToOwner(m_AsymmetricKey.Owner));
				Add(Prop.KeyAlgorithm, GetKeyAlgorithmString(m_AsymmetricKey.KeyAlgorithm));
				// Key length is shown with a unit, so 2048 becomes "2048 bits".
				Add(Prop.KeyLength, m_AsymmetricKey.KeyLength + " bits");
				Add(Prop.PrivateKeyEncryptionType, GetEncryptionTypeString(m_AsymmetricKey.PrivateKeyEncryption));
				Add(Prop.Thumbprint, GetThumbPrintString(m_AsymmetricKey.ThumbPrint));
			}
			else
			{
				// Null Content keeps the five property names present without values.
				Add(Prop.Authorization, (Content)null);
				Add(Prop.KeyAlgorithm, (Content)null);
				Add(Prop.KeyLength, (Content)null);
				Add(Prop.PrivateKeyEncryptionType, (Content)null);
				Add(Prop.Thumbprint, (Content)null);
			}
		}

		/// <summary>
		/// Unencrypted maps to null, so the property gets no text. Any enum value not listed
		/// throws, whereas the certificate helper falls back to the enum name.
		/// </summary>
		private static string GetEncryptionTypeString(AsymmetricKey.AsymmetricKeyKeyEncryption encryption)
		{
			switch (encryption)
			{
					case AsymmetricKey.AsymmetricKeyKeyEncryption.Unencrypted:
						return null;
					case AsymmetricKey.AsymmetricKeyKeyEncryption.MasterKey:
						return "Master Key";
					case AsymmetricKey.AsymmetricKeyKeyEncryption.PrivateKey:
						return "Private Key";
					case AsymmetricKey.AsymmetricKeyKeyEncryption.ServiceKey:
						return "Service Key";
					default:
						throw new ArgumentOutOfRangeException("encryption");
			}
		}

		/// <summary>
		/// The algorithm's enum name is used unchanged.
		/// </summary>
		private static string GetKeyAlgorithmString(AsymmetricKey.AsymmetricKeyEncryptionAlgorithm algorithm)
		{
			return algorithm.ToString();
		}
		private readonly AsymmetricKey m_AsymmetricKey;
	}
}
