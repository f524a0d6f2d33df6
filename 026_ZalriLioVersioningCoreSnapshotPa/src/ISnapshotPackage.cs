/*
 * Contract for writing a snapshot file into a package, unpacking it, and reading it back as a
 * stream.
 */
using System.IO;

namespace ZalriLio.Versioning.Core.SnapshotPackaging
{
    public interface ISnapshotPackage
    {
        void Generate(string outputFolder, FileInfo snapshot);

        void Extract(FileInfo inputPackage, FileInfo destination);

        Stream Retrieve(Stream packageStream);
    }
}
