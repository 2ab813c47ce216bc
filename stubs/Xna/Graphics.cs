// Stands in for XNA 3.1 on this machine: the graphics device and resources; drawing does nothing but record what the sprite batch draws.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService { GraphicsDevice GraphicsDevice { get; } }
    public class GraphicsResource : IDisposable { public bool IsDisposed => throw null; public void Dispose() => throw null; }
    public class GraphicsDevice : IDisposable
    {
        internal GraphicsDevice() { }
        public Viewport Viewport { get => throw null; set => throw null; }
        public PresentationParameters PresentationParameters => throw null;
        public RenderState RenderState => throw null;
        public SamplerStateCollection SamplerStates => throw null;
        public VertexStreamCollection Vertices => throw null;
        public VertexDeclaration VertexDeclaration { get => throw null; set => throw null; }
        public IndexBuffer Indices { get => throw null; set => throw null; }
        public GraphicsDeviceCapabilities GraphicsDeviceCapabilities => throw null;
        public void Clear(Color color) => throw null;
        public void Clear(ClearOptions options, Color color, float depth, int stencil) => throw null;
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) => throw null;
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) => throw null;
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) => throw null;
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget) => throw null;
        public void Dispose() => throw null;
    }
    public class PresentationParameters
    {
        public int BackBufferWidth { get => throw null; set => throw null; }
        public int BackBufferHeight { get => throw null; set => throw null; }
        public SurfaceFormat BackBufferFormat { get => throw null; set => throw null; }
        public MultiSampleType MultiSampleType { get => throw null; set => throw null; }
        public int MultiSampleQuality { get => throw null; set => throw null; }
    }
    public struct Viewport
    {
        public int X { get => throw null; set => throw null; }
        public int Y { get => throw null; set => throw null; }
        public int Width { get => throw null; set => throw null; }
        public int Height { get => throw null; set => throw null; }
        public float AspectRatio => throw null;
        public Rectangle TitleSafeArea => throw null;
    }
    public sealed class RenderState
    {
        public bool AlphaBlendEnable { get => throw null; set => throw null; }
        public CullMode CullMode { get => throw null; set => throw null; }
        public bool DepthBufferEnable { get => throw null; set => throw null; }
        public bool DepthBufferWriteEnable { get => throw null; set => throw null; }
        public Blend SourceBlend { get => throw null; set => throw null; }
        public Blend DestinationBlend { get => throw null; set => throw null; }
        public bool MultiSampleAntiAlias { get => throw null; set => throw null; }
        public bool PointSpriteEnable { get => throw null; set => throw null; }
    }
    public sealed class SamplerStateCollection { public SamplerState this[int index] => throw null; }
    public sealed class SamplerState
    {
        public TextureFilter MagFilter { get => throw null; set => throw null; }
        public float MipMapLevelOfDetailBias { get => throw null; set => throw null; }
    }
    public sealed class VertexStreamCollection { public VertexStream this[int index] => throw null; }
    public sealed class VertexStream { public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) => throw null; }
    public sealed class GraphicsDeviceCapabilities { public Version PixelShaderVersion => throw null; }
    public abstract class Texture : GraphicsResource { }
    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format) { }
        protected Texture2D() { }
        internal string AssetName;
        public int Width => throw null;
        public int Height => throw null;
        public void GetData<T>(T[] data) where T : struct => throw null;
    }
    public class ResolveTexture2D : Texture2D { public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format) { } }
    public abstract class RenderTarget : GraphicsResource { public int Width => throw null; public int Height => throw null; }
    public class RenderTarget2D : RenderTarget
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format) { }
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage) { }
        public Texture2D GetTexture() => throw null;
    }
    public class Effect : GraphicsResource
    {
        public EffectParameterCollection Parameters => throw null;
        public EffectTechniqueCollection Techniques => throw null;
        public EffectTechnique CurrentTechnique { get => throw null; set => throw null; }
        public void Begin() => throw null;
        public void End() => throw null;
        public void CommitChanges() => throw null;
    }
    public sealed class EffectParameterCollection { public EffectParameter this[string name] => throw null; }
    public sealed class EffectParameter
    {
        public void SetValue(bool value) => throw null;
        public void SetValue(int value) => throw null;
        public void SetValue(float value) => throw null;
        public void SetValue(Vector2 value) => throw null;
        public void SetValue(Vector3 value) => throw null;
        public void SetValue(Vector4 value) => throw null;
        public void SetValue(Vector4[] value) => throw null;
        public void SetValue(Matrix value) => throw null;
        public void SetValue(Matrix[] value) => throw null;
        public void SetValue(Texture value) => throw null;
    }
    public sealed class EffectTechniqueCollection { public EffectTechnique this[int index] => throw null; public EffectTechnique this[string name] => throw null; }
    public sealed class EffectTechnique { public EffectPassCollection Passes => throw null; }
    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        public EffectPass this[int index] => throw null;
        public int Count => throw null;
        public IEnumerator<EffectPass> GetEnumerator() => throw null;
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => throw null;
    }
    public sealed class EffectPass { public void Begin() => throw null; public void End() => throw null; }
    public sealed class Model
    {
        public ModelMeshCollection Meshes => throw null;
        public ModelBoneCollection Bones => throw null;
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms) => throw null;
    }
    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone> { internal ModelBoneCollection() : base(null) { } }
    public sealed class ModelBone { public int Index => throw null; }
    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh> { internal ModelMeshCollection() : base(null) { } }
    public sealed class ModelMesh
    {
        public string Name => throw null;
        public ModelBone ParentBone => throw null;
        public ModelMeshPartCollection MeshParts => throw null;
        public VertexBuffer VertexBuffer => throw null;
        public IndexBuffer IndexBuffer => throw null;
    }
    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart> { internal ModelMeshPartCollection() : base(null) { } }
    public sealed class ModelMeshPart
    {
        public int BaseVertex => throw null; public int NumVertices => throw null; public int PrimitiveCount => throw null;
        public int StartIndex => throw null; public int StreamOffset => throw null; public int VertexStride => throw null;
        public VertexDeclaration VertexDeclaration => throw null;
    }
    public class VertexBuffer : GraphicsResource
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage) { }
        public int SizeInBytes => throw null;
        public void SetData<T>(T[] data) where T : struct => throw null;
        public void GetData<T>(T[] data) where T : struct => throw null;
    }
    public class IndexBuffer : GraphicsResource
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize) { }
        public void SetData<T>(T[] data) where T : struct => throw null;
        public void GetData<T>(T[] data) where T : struct => throw null;
    }
    public class VertexDeclaration : GraphicsResource { public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { } }
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex) => throw null;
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
    public enum SpriteSortMode { Deferred }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 256 }
    public enum VertexElementFormat { Single = 0, Vector3 = 2, Color = 4 }
    public enum VertexElementMethod { Default = 0 }
    public enum VertexElementUsage { Position = 0, Normal = 3, TextureCoordinate = 5, Color = 10 }
}
