/*
 * Builds documentation data for a symmetric key. The node's item is cast to SymmetricKey, and
 * ExtractProperties adds the owner, algorithm, length, GUID and dates. GetKeyAlgorithmString turns
 * the algorithm enum into a readable label. Permissions come from the base helper, and with no key
 * only the property keys are passed.
 */
using System;
using JetBrains.Annotations;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Prop=ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractSymmetricKey : ExtractDatabaseObject, IHasPermissions
    {
        #region Constants and Fields
        private readonly SymmetricKey m_Key;

        #endregion

        #region Constructors and Destructors

        public ExtractSymmetricKey( RenderContext render, [NotNull] ObjectNode node )
            : base( render, node )
        {
            // A null item leaves m_Key null, which ExtractProperties checks. An item of another
            // type throws InvalidCastException here.
            m_Key = (SymmetricKey) Item;
        }

        #endregion

        #region Public Properties

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        #endregion
        #region Methods

        public override void ExtractProperties()
        {
            if (m_Key != null )
            {
                Add(Prop.Authorization, LinkToOwner( m_Key.Owner ));
                Add(Prop.KeyAlgorithm, GetKeyAlgorithmString( m_Key.KeyAlgorithm ));
                // Length is shown with a unit, so 256 becomes "256 bits".
                Add(Prop.KeyLength, m_Key.KeyLength + " bits");
                Add(Prop.KeyGUID, m_Key.KeyGuid.ToString());
                // ToLongDateString drops the time part and formats the date in the current
                // culture's long pattern.
                Add(Prop.CreateDate, m_Key.CreateDate.ToLongDateString());
                Add(Prop.ModifyDate, m_Key.ModifyDate.ToLongDateString());
            }
            else
            {
                Add(Prop.Authorization, Prop.KeyAlgorithm, Prop.KeyLength, Prop.KeyGUID, Prop.CreateDate, Prop.ModifyDate );
            }
        }

        /// <summary>
        /// Maps each listed algorithm to a display label and spaces some names, so TripleDES
        /// becomes "Triple DES" and AES128 becomes "AES 128".
        /// </summary>
        private static string GetKeyAlgorithmString( SymmetricKey.SymmetricKeyEncryptionAlgorithm algorithm )
        {
            switch( algorithm )
            {
                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.Unknown:
                    return "Unknown";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.RC2:
                    return "RC 2";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.RC4:
                    return "RC 4";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.DES:
                    return "DES";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.TripleDES:
                    return "Triple DES";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.DESX:
                    return "DESX";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.AES128:
                    return "AES 128";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.AES192:
                    return "AES 192";

                case SymmetricKey.SymmetricKeyEncryptionAlgorithm.AES256:
                    return "AES 256";
                // Any value outside the listed cases throws ArgumentOutOfRangeException. Nothing
                // in ExtractProperties catches it, so it escapes.
                default:
                    throw new ArgumentOutOfRangeException( "algorithm" );
            }
        }


        #endregion
    }
}
