/*
 * Declares a serializable exception that carries a message and a wrapped inner exception, with no
 * members beyond the base Exception.
 */
namespace ZalriLio.Versioning.Core.DatabaseRefresh {
    [System.Serializable]
    internal class DatabaseRefreshException : System.Exception {
        public DatabaseRefreshException(string message, System.Exception innerException) : base(message, innerException) {
        }
        /// <summary>
        /// Serialization constructor that rebuilds the exception when it is deserialized, by
        /// passing the stored data to the base class.
        /// </summary>
        protected DatabaseRefreshException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
        }
    }
}
