using System;
using System.Collections.Generic;
using System.IO;

namespace ZalriLio.Util
{
    /// <summary>
    /// Hands out names of new temporary files and folders and deletes whatever exists under those
    /// names when it is disposed.
    /// </summary>
    public class TemporaryFileManager : DisposableBase
    {
        private readonly string m_Prefix;
        private readonly string m_Folder;
        private readonly List<string> m_Files = new List<string>();
        private readonly List<string> m_Directories = new List<string>();
        private readonly object m_Lock = new object();

        public TemporaryFileManager()
            : this(null, null)
        {
        }

        /// <summary>
        /// The name is what an ObjectDisposedException reports once the manager is disposed.
        /// </summary>
        public TemporaryFileManager(string name)
            : this(null, null)
        {
            ObjectName = name;
        }

        /// <summary>
        /// Names start with the prefix and are made in the given folder, or in the user's
        /// temporary folder when it is null or empty.
        /// </summary>
        public TemporaryFileManager(string prefix, string folder)
        {
            m_Prefix = prefix ?? string.Empty;
            m_Folder = string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder;
        }

        /// <summary>
        /// Returns the path of a file that does not exist yet, with the extension "tmp".
        /// </summary>
        public string GetNewTempFile()
        {
            return GetNewTempFile("tmp");
        }

        /// <summary>
        /// Returns the path of a file that does not exist yet; the extension is given without its
        /// leading dot, e.g. "dll".
        /// </summary>
        public string GetNewTempFile(string extension)
        {
            string path = GetNewPath() + (string.IsNullOrEmpty(extension) ? string.Empty : "." + extension);
            lock (m_Lock)
            {
                m_Files.Add(path);
            }
            return path;
        }

        /// <summary>
        /// Creates a new empty folder; it is deleted with all its content on dispose.
        /// </summary>
        public DirectoryInfo GetNewTempDirectory()
        {
            DirectoryInfo directory = Directory.CreateDirectory(GetNewPath());
            lock (m_Lock)
            {
                m_Directories.Add(directory.FullName);
            }
            return directory;
        }

        private string GetNewPath()
        {
            CheckDisposed();
            return Path.Combine(m_Folder, m_Prefix + Guid.NewGuid().ToString("N"));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                lock (m_Lock)
                {
                    foreach (string file in m_Files)
                    {
                        if (File.Exists(file))
                            File.Delete(file);
                    }
                    foreach (string directory in m_Directories)
                    {
                        if (Directory.Exists(directory))
                            Directory.Delete(directory, true);
                    }
                    m_Files.Clear();
                    m_Directories.Clear();
                }
            }
            base.Dispose(disposing);
        }
    }
}
