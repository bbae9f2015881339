// Stands in for XNA's Microsoft.Xna.Framework.Storage.StorageContainer: a container is one folder
// per container name and player, and its files are plain files in that folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(folder, file));
        }

        /// <summary>
        /// Creates the file, or empties it if it exists, and opens it for writing.
        /// </summary>
        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(Path.Combine(folder, file), mode, access);
        }

        /// <summary>
        /// Nothing is held open between calls: each stream belongs to its caller.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
