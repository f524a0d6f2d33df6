namespace ZalriLio.DependencyViewer.Engine
{
    // Fixes up the internal dependency associations
    internal interface IDependencyFixer
    {
        /// <summary>
        /// Rebuilds the internal links between dependencies and objects.
        /// </summary>
        void FixupDependencies();
    }
}
