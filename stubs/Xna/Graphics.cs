// Stands in for XNA 3.1 on this machine: the graphics device and resources; resources hold their data, the device holds its state, drawing does nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;


namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService { GraphicsDevice GraphicsDevice { get; } }
    public class GraphicsResource : IDisposable { public bool IsDisposed { get; private set; } public void Dispose() { IsDisposed = true; } }
    public class GraphicsDevice : IDisposable
    {
        internal GraphicsDevice() { }
        /// <summary>
        /// The viewport and back buffer start at a fixed 1280 by 720 here, while XNA takes them
        /// from the presentation parameters the device was created with.
        /// </summary>
        public Viewport Viewport { get; set; } = new Viewport { X = 0, Y = 0, Width = 1280, Height = 720 };
        public PresentationParameters PresentationParameters { get; } = new PresentationParameters { BackBufferWidth = 1280, BackBufferHeight = 720, BackBufferFormat = SurfaceFormat.Color };
        public RenderState RenderState { get; } = new RenderState();
        public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
        public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }
        /// <summary>
        /// PixelShaderVersion is always 3.0 here; XNA reports what the installed hardware supports.
        /// </summary>
        public GraphicsDeviceCapabilities GraphicsDeviceCapabilities { get; } = new GraphicsDeviceCapabilities();
        /// <summary>
        /// Clear and both draw calls here return without touching any pixels or buffers, unlike
        /// XNA, which renders into the current target.
        /// </summary>
        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
        /// <summary>
        /// SetRenderTarget and ResolveBackBuffer ignore their arguments here, so no render target
        /// or resolve texture ever receives drawn pixels, unlike XNA, which redirects drawing and
        /// copies the back buffer.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { }
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget) { }
        public void Dispose() { }
    }
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float AspectRatio => (float)Width / Height;
        public Rectangle TitleSafeArea => new Rectangle(X, Y, Width, Height);
    }
    public sealed class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool MultiSampleAntiAlias { get; set; }
        public bool PointSpriteEnable { get; set; }
    }
    public sealed class SamplerStateCollection
    {
        SamplerState[] states = new SamplerState[16];
        public SamplerState this[int index] => states[index] ?? (states[index] = new SamplerState());
    }
    public sealed class SamplerState
    {
        public TextureFilter MagFilter { get; set; }
        public float MipMapLevelOfDetailBias { get; set; }
    }
    public sealed class VertexStreamCollection
    {
        VertexStream[] streams = new VertexStream[16];
        public VertexStream this[int index] => streams[index] ?? (streams[index] = new VertexStream());
    }
    public sealed class VertexStream
    {
        VertexBuffer source;
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) { source = vb; }
    }
    public sealed class GraphicsDeviceCapabilities { public Version PixelShaderVersion { get; } = new Version(3, 0); }
    public abstract class Texture : GraphicsResource { }
    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            Pixels = new Color[width * height];
        }
        protected Texture2D() { }
        internal string AssetName;
        internal Color[] Pixels;
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// Array.Copy cannot turn Color into another struct, so here only a Color[] target works,
        /// whereas XNA copies the raw texel data into other element types.
        /// </summary>
        public void GetData<T>(T[] data) where T : struct { Array.Copy(Pixels, data, Math.Min(Pixels.Length, data.Length)); }
    }
    public class ResolveTexture2D : Texture2D { public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format) : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format) { } }
    public abstract class RenderTarget : GraphicsResource { public int Width { get; protected set; } public int Height { get; protected set; } }
    public class RenderTarget2D : RenderTarget
    {
        Texture2D texture;
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format) { Width = width; Height = height; }
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage) { Width = width; Height = height; }
        /// <summary>
        /// Every call here returns the same blank texture with all pixels at default Color, whereas
        /// XNA returns a texture holding what was drawn into the target.
        /// </summary>
        public Texture2D GetTexture() => texture ?? (texture = new Texture2D(null, Width, Height, 1, TextureUsage.None, SurfaceFormat.Color));
    }
    public class Effect : GraphicsResource
    {
        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques { get; } = new EffectTechniqueCollection();
        public EffectTechnique CurrentTechnique { get; set; }
        public Effect() { CurrentTechnique = Techniques[0]; }
        public void Begin() { }
        public void End() { }
        public void CommitChanges() { }
    }
    public sealed class EffectParameterCollection
    {
        Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();
        public EffectParameter this[string name]
        {
            get
            {
                lock (parameters)
                {
                    EffectParameter parameter;
                    if (!parameters.TryGetValue(name, out parameter))
                        parameters[name] = parameter = new EffectParameter();
                    return parameter;
                }
            }
        }
    }
    public sealed class EffectParameter
    {
        object value;
        public void SetValue(bool value) { this.value = value; }
        public void SetValue(int value) { this.value = value; }
        public void SetValue(float value) { this.value = value; }
        public void SetValue(Vector2 value) { this.value = value; }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Vector4 value) { this.value = value; }
        public void SetValue(Vector4[] value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Matrix[] value) { this.value = value; }
        public void SetValue(Texture value) { this.value = value; }
    }
    public sealed class EffectTechniqueCollection
    {
        EffectTechnique technique = new EffectTechnique();
        /// <summary>
        /// Every index and name gives the same single one-pass technique here; XNA returns null for
        /// an unknown technique name.
        /// </summary>
        public EffectTechnique this[int index] => technique;
        public EffectTechnique this[string name] => technique;
    }
    public sealed class EffectTechnique { public EffectPassCollection Passes { get; } = new EffectPassCollection(); }
    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        List<EffectPass> passes = new List<EffectPass> { new EffectPass() };
        public EffectPass this[int index] => passes[index];
        public int Count => passes.Count;
        public IEnumerator<EffectPass> GetEnumerator() => passes.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => passes.GetEnumerator();
    }
    public sealed class EffectPass { public void Begin() { } public void End() { } }
    public sealed class Model
    {
        static ModelBone bone = new ModelBone();
        public ModelMeshCollection Meshes { get; } = new ModelMeshCollection(new[] { new ModelMesh(bone) });
        public ModelBoneCollection Bones { get; } = new ModelBoneCollection(new[] { bone });
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            // Here every model has one mesh with one part and one bone, and all models share that
            // static bone, so every transform written is identity; XNA builds these from the
            // loaded content.
            for (int i = 0; i < Bones.Count; i++)
                destinationBoneTransforms[i] = Matrix.Identity;
        }
    }
    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone> { internal ModelBoneCollection(IList<ModelBone> bones) : base(bones) { } }
    public sealed class ModelBone { public int Index => 0; }
    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh> { internal ModelMeshCollection(IList<ModelMesh> meshes) : base(meshes) { } }
    public sealed class ModelMesh
    {
        internal ModelMesh(ModelBone parentBone) { ParentBone = parentBone; }
        public string Name => "";
        public ModelBone ParentBone { get; }
        public ModelMeshPartCollection MeshParts { get; } = new ModelMeshPartCollection(new[] { new ModelMeshPart() });
        public VertexBuffer VertexBuffer { get; } = new VertexBuffer(null, typeof(VertexPositionNormalTexture), 0, BufferUsage.None);
        public IndexBuffer IndexBuffer { get; } = new IndexBuffer(null, 0, BufferUsage.None, IndexElementSize.SixteenBits);
    }
    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart> { internal ModelMeshPartCollection(IList<ModelMeshPart> parts) : base(parts) { } }
    public sealed class ModelMeshPart
    {
        public int BaseVertex => 0; public int NumVertices => 0; public int PrimitiveCount => 0;
        public int StartIndex => 0; public int StreamOffset => 0; public int VertexStride => 0;
        public VertexDeclaration VertexDeclaration => null;
    }
    public class VertexBuffer : GraphicsResource
    {
        Array data;
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
        {
            SizeInBytes = elementCount * (int)(vertexType.GetField("SizeInBytes")?.GetValue(null) ?? Marshal.SizeOf(vertexType));
        }
        public int SizeInBytes { get; private set; }
        public void SetData<T>(T[] data) where T : struct { this.data = (T[])data.Clone(); }
        public void GetData<T>(T[] data) where T : struct { if (this.data != null) Array.Copy(this.data, data, Math.Min(this.data.Length, data.Length)); }
    }
    public class IndexBuffer : GraphicsResource
    {
        Array data;
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize) { }
        public void SetData<T>(T[] data) where T : struct { this.data = (T[])data.Clone(); }
        public void GetData<T>(T[] data) where T : struct { if (this.data != null) Array.Copy(this.data, data, Math.Min(this.data.Length, data.Length)); }
    }
    public class VertexDeclaration : GraphicsResource { public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { } }
    public struct VertexElement
    {
        /// <summary>
        /// The arguments are ignored here, and the VertexElements fields below are null, whereas in
        /// XNA they describe the vertex layout.
        /// </summary>
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex) { }
    }
    public struct VertexPositionColorTexture
    {
        public Vector3 Position; public Color Color; public Vector2 TextureCoordinate;
        public static readonly int SizeInBytes = 24;
        public static readonly VertexElement[] VertexElements = null;
    }
    public struct VertexPositionNormalTexture
    {
        public Vector3 Position; public Vector3 Normal; public Vector2 TextureCoordinate;
        public static readonly int SizeInBytes = 32;
        public static readonly VertexElement[] VertexElements = null;
    }
    public enum BufferUsage { None }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    public enum PrimitiveType { TriangleList = 4, TriangleFan = 6 }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum CullMode { None = 1, CullClockwiseFace = 2, CullCounterClockwiseFace = 3 }
    public enum Blend { One = 2, SourceAlpha = 5, InverseSourceAlpha = 6 }
    public enum SurfaceFormat { Color = 1, Single = 25 }
    public enum TextureUsage { None = 0 }
    public enum TextureFilter { Point = 1 }
    public enum MultiSampleType { None = 0, TwoSamples = 2 }
    public enum RenderTargetUsage { DiscardContents, PreserveContents, PlatformContents }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 256 }
    public enum VertexElementFormat { Single = 0, Vector3 = 2, Color = 4 }
    public enum VertexElementMethod { Default = 0 }
    public enum VertexElementUsage { Position = 0, Normal = 3, TextureCoordinate = 5, Color = 10 }
}
