// Stands in for XNA 3.1 on this machine: storage devices and containers, as real folders on disk.
using System;
using System.IO;


namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public bool IsConnected => true;
        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer { path = path };
        }
    }
    public sealed class StorageContainer : IDisposable
    {
        internal string path;
        public static string TitleLocation => AppContext.BaseDirectory;
        public string Path => path;
        public void Dispose() { }
    }
}
