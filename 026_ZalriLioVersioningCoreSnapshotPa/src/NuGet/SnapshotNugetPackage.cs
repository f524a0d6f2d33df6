/*
 * Wraps a single snapshot file in a NuGet package under a fixed entry name and reads it back.
 * Generate builds the package with fixed manifest metadata and writes it to a file. Retrieve opens
 * a package stream and returns the stream of that entry, so it finds only packages whose entry was
 * written under the same name.
 */
using System;
using System.IO;
using System.Linq;
using NuGet;

namespace ZalriLio.Versioning.Core.SnapshotPackaging.NuGet
{
    /// <summary>
    /// Class for generating NuGet packages for a given file
    /// </summary>
    public class SnapshotNuGetPackage : ISnapshotPackage
    {
        /// <summary>
        /// Path of the snapshot entry inside every generated package; Retrieve matches on this
        /// exact string.
        /// </summary>
        private const string SnapshotFilePath = "snapshot.snp";


        public void Generate(string outputLocation, FileInfo snapshot)
        {
            // Any whitespace character in the file name causes rejection, not only a space.
            if (snapshot.Name.Any(char.IsWhiteSpace))
            {
                throw new InvalidOperationException("File name can't include spaces.");
            }

            var manifest = new ManifestMetadata
            {
                Authors = "Zalrilio.ReadyRoll",
                Version = "1.0.0",
                Id = "shadowDatabaseSnapshot",
                Description = "Shadow database snapshot used for creating diff report during deployment",
                Tags = "v1.0"
            };

            var packageBuilder = new PackageBuilder();

            packageBuilder.PopulateFiles(snapshot.DirectoryName, new[] {new ManifestFile {Source = snapshot.Name, Target = SnapshotFilePath}});
            packageBuilder.Populate(manifest);

            // FileMode.Create overwrites any existing file, and outputLocation is opened as a file
            // path rather than a folder.
            using (var stream = File.Open(outputLocation, FileMode.Create))
            {
                packageBuilder.Save(stream);
            }
        }

        public void Extract(FileInfo inputPackage, FileInfo destination)
        {
            var package = new ZipPackage(inputPackage.FullName);
            package.ExtractContents(new PhysicalFileSystem(destination.FullName), ".");
        }

        public Stream Retrieve(Stream packageStream)
        {
            // Single throws if the package has no entry at this path or has more than one.
            return new ZipPackage(packageStream)
                .GetFiles()
                .Single(x => x.Path.ToString() == SnapshotFilePath)
                .GetStream();
        }
    }
}
