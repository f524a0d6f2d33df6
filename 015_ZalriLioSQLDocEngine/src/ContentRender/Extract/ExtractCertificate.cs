/*
 * Fills the property block for a certificate from its owner, dialog flag, validity dates, issuer,
 * key protection, serial number, thumbprint and subject. When the node has no certificate, it adds
 * the same nine properties without values.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Prop = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractCertificate : ExtractDatabaseObject, IHasPermissions
	{
		public ExtractCertificate(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			// Item must be a Certificate or null; ExtractProperties checks for null before reading
			// it.
			m_Certificate = (Certificate)Item;
		}
		public Permissions Permissions
		{
			get { return MaybeGetPermissions(); }
		}
		public override void ExtractProperties()
		{
			var cert = m_Certificate;
			if (cert != null)
			{
				Add(Prop.Authorization, LinkToOwner(cert.Owner));
				Add(Prop.ActiveForDialog, cert.ActiveForDialog);
				// Dates use the current culture's short date format, so the text varies with the
				// machine's locale.
				Add(Prop.StartDate, cert.StartDate.ToShortDateString());
				Add(Prop.ExpiryDate, cert.ExpiryDate.ToShortDateString());
				Add(Prop.IssuerName, cert.IssuerName);
				Add(Prop.KeyEncryptionType, GetEncryptionTypeString(cert.KeyEncryptionType));
				Add(Prop.SerialNumber, cert.SerialNumber);
				Add(Prop.Thumbprint, GetThumbPrintString(cert.ThumbPrint));
				Add(Prop.Subject, cert.Subject);
			}
			else
			{
				Add(Prop.Authorization, Prop.ActiveForDialog, Prop.StartDate, Prop.ExpiryDate, Prop.IssuerName, Prop.KeyEncryptionType, Prop.SerialNumber, Prop.Thumbprint, Prop.Subject);
			}
		}
		/// <summary>
		/// Unencrypted gives null, so the property shows no text. Values not listed fall back to
		/// the enum name rather than throwing.
		/// </summary>
		private static string GetEncryptionTypeString(Certificate.CertificateKeyEncryption encryptionType)
		{
			switch (encryptionType)
			{
					case Certificate.CertificateKeyEncryption.Unencrypted:
						return null;
					case Certificate.CertificateKeyEncryption.MasterKey:
						return "Master Key";
					case Certificate.CertificateKeyEncryption.PrivateKey:
						return "Private Key";
					case Certificate.CertificateKeyEncryption.ServiceKey:
						return "Service Key";
					default:
						return encryptionType.ToString();
			}
		}

		private readonly Certificate m_Certificate;
	}
}
