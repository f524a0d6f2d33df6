namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	/// <summary>
	/// The connection details a user supplies for one database: a full connection string, or a
	/// server with optional credentials, and the database name.
	/// </summary>
	public sealed class DatabaseConnectionParameters
	{
		public string ConnectionString { get; set; }

		public string Server { get; set; }

		public string Database { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }
	}
}
