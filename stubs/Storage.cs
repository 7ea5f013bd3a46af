// Stand-in for Microsoft.Xna.Framework.Storage in its XNA 3.1 shape, which MonoGame does not have.
// A small working replacement: a container is a real folder under the user's local application-data
// folder, so saves last between runs.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.Create), titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path { get; private set; }
        public bool IsDisposed { get; private set; }

        internal StorageContainer(string path)
        {
            Directory.CreateDirectory(path);
            Path = path;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
