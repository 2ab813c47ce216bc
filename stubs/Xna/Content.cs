// Stands in for XNA 3.1 on this machine: the content manager; PNG textures are decoded, every other asset is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        IServiceProvider serviceProvider;
        Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) { this.serviceProvider = serviceProvider; }
        public string RootDirectory { get; set; } = "";
        public IServiceProvider ServiceProvider => serviceProvider;

        public virtual T Load<T>(string assetName)
        {
            string name = assetName.Replace('\\', '/');
            string path = Path.Combine(RootDirectory.Replace('\\', '/'), name);
            lock (loadedAssets)
            {
                object asset;
                if (!loadedAssets.TryGetValue(path.ToLowerInvariant(), out asset))
                {
                    asset = ReadAsset<T>(name, path);
                    loadedAssets[path.ToLowerInvariant()] = asset;
                }
                return (T)asset;
            }
        }

        object ReadAsset<T>(string name, string path)
        {
            if (typeof(T) == typeof(Texture2D))
            {
                Texture2D texture;
                string file = FindFile(path + ".png");
                // A missing PNG gives a blank 64 by 64 texture here, where XNA's Load throws a
                // ContentLoadException for an asset it cannot find.
                if (file == null)
                    texture = new Texture2D(null, 64, 64, 1, TextureUsage.None, SurfaceFormat.Color);
                else
                {
                    ImageResult image;
                    using (FileStream stream = File.OpenRead(file))
                        image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
                    texture = new Texture2D(null, image.Width, image.Height, 1, TextureUsage.None, SurfaceFormat.Color);
                    for (int i = 0; i < texture.Pixels.Length; i++)
                        texture.Pixels[i] = new Color(image.Data[i * 4], image.Data[i * 4 + 1], image.Data[i * 4 + 2], image.Data[i * 4 + 3]);
                }
                texture.AssetName = name;
                return texture;
            }
            if (typeof(T) == typeof(SpriteFont))
                return new SpriteFont();
            if (typeof(T) == typeof(Effect))
                return new Effect();
            if (typeof(T) == typeof(Model))
                return new Model();
            // Other types go to the first concrete ContentTypeReader<T> found in an assembly that
            // is this one or references it, and that reader is fed a buffer of zero bytes, where
            // XNA reads the asset's .xnb file and uses the reader named in its header.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != typeof(ContentTypeReader).Assembly && !assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(ContentTypeReader).Assembly.GetName().Name))
                    continue;
                foreach (Type type in assembly.GetTypes())
                {
                    if (!type.IsAbstract && typeof(ContentTypeReader<T>).IsAssignableFrom(type))
                    {
                        ContentTypeReader<T> reader = (ContentTypeReader<T>)Activator.CreateInstance(type, true);
                        using (ContentReader input = new ContentReader(this, new MemoryStream(new byte[65536])))
                            return reader.ReadAsset(input, default(T));
                    }
                }
            }
            throw new InvalidOperationException("No ContentTypeReader for " + typeof(T) + ": " + name);
        }

        // Looks up each part of the path without regard to case, from the output folder.
        static string FindFile(string path)
        {
            string found = AppContext.BaseDirectory;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(found, part);
                if (!File.Exists(next) && !Directory.Exists(next))
                {
                    if (!Directory.Exists(found))
                        return null;
                    next = Directory.EnumerateFileSystemEntries(found).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                    if (next == null)
                        return null;
                }
                found = next;
            }
            return File.Exists(found) ? found : null;
        }

        public virtual void Unload()
        {
            lock (loadedAssets)
            {
                foreach (object asset in loadedAssets.Values)
                {
                    if (asset is IDisposable disposable)
                        disposable.Dispose();
                }
                loadedAssets.Clear();
            }
        }

        public void Dispose() { Unload(); }
    }
    public sealed class ContentReader : BinaryReader
    {
        ContentManager contentManager;
        internal ContentReader(ContentManager contentManager, Stream input) : base(input) { this.contentManager = contentManager; }
        public ContentManager ContentManager => contentManager;
        /// <summary>
        /// Returns empty vertex and index objects, or default, without reading the stream, unlike
        /// XNA, which reads the next object from it.
        /// </summary>
        public T ReadObject<T>()
        {
            if (typeof(T) == typeof(VertexDeclaration))
                return (T)(object)new VertexDeclaration(null, new VertexElement[0]);
            if (typeof(T) == typeof(VertexBuffer))
                return (T)(object)new VertexBuffer(null, typeof(VertexPositionNormalTexture), 0, BufferUsage.None);
            if (typeof(T) == typeof(IndexBuffer))
                return (T)(object)new IndexBuffer(null, 0, BufferUsage.None, IndexElementSize.SixteenBits);
            return default(T);
        }
    }
    public abstract class ContentTypeReader { }
    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected abstract T Read(ContentReader input, T existingInstance);
        internal T ReadAsset(ContentReader input, T existingInstance) => Read(input, existingInstance);
    }
}
