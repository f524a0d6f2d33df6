namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    public interface ISqlDocProjectWriter
    {
        /// <summary>
        /// Creates a SQLDoc project file for the given database location and project file name, in the given output location.
        /// </summary>
        /// <param name="databaseName">The name of the database being documented</param>
        /// <param name="sqlDocProjectPath">The path where the SQLDoc project file will be written</param>
        /// <param name="sqlDocFilesOutputPath">The location where the documentation files will be written by SQLDoc</param>
        void Write (string databaseName, string sqlDocProjectPath, string sqlDocFilesOutputPath);
    }
}
