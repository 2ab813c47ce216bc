// Stands in for XNA 3.1 on this machine: storage devices and containers, as real folders on disk.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public bool IsConnected => throw null;
        public StorageContainer OpenContainer(string titleName) => throw null;
    }
    public sealed class StorageContainer : IDisposable
    {
        public static string TitleLocation => throw null;
        public string Path => throw null;
        public void Dispose() => throw null;
    }
}
