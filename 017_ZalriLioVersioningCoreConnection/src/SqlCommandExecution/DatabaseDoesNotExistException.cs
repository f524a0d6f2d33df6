namespace ZalriLio.Versioning.Core.SqlCommandExecution
{
    /// <summary>
    /// The work needs a database that has not been deployed yet.
    /// </summary>
    public class DatabaseDoesNotExistException : DeploymentException
    {
        public DatabaseDoesNotExistException(string message)
            : base(message)
        {
        }
    }
}
