/*
 * Record of a trusted assembly entry: its hash, description, creation date and creator.
 */
using System;
using System.Linq;

namespace ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery
{
	public class TrustedAssembly
	{
		public TrustedAssembly(byte[] hash, string description, DateTime createDate, string createdBy)
		{
			m_Hash = hash;
			Description = description;
			CreateDate = createDate;
			CreatedBy = createdBy;
		}

		readonly byte[] m_Hash;

		public string Hash
		{
			get
			{
				// Formats as 0x plus two uppercase hex digits per byte, so bytes 0x0A and 0xFF
				// give "0x0AFF".
				return "0x" + string.Join("", m_Hash.Select(x => string.Format("{0:X2}", x)));
			}
		}

		public string Description { get; private set; }
		public DateTime CreateDate { get; private set; }
		public string CreatedBy { get; private set; }
	}
}
