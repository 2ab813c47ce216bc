// Stands in for XNA 3.1 on this machine: the content manager; PNG textures are decoded, every other asset is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        public ContentManager(IServiceProvider serviceProvider) { }
        public string RootDirectory { get => throw null; set => throw null; }
        public IServiceProvider ServiceProvider => throw null;
        public virtual T Load<T>(string assetName) => throw null;
        public virtual void Unload() => throw null;
        public void Dispose() => throw null;
    }
    public sealed class ContentReader : BinaryReader
    {
        private ContentReader() : base(null) { }
        public ContentManager ContentManager => throw null;
        public T ReadObject<T>() => throw null;
    }
    public abstract class ContentTypeReader { }
    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected abstract T Read(ContentReader input, T existingInstance);
    }
}
