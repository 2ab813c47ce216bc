// Stands in for XNA 3.1 on this machine: the game loop, components, services and game time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework
{
    public interface IGameComponent { void Initialize(); }
    public class Game : IDisposable
    {
        public Game() { }
        public GameComponentCollection Components => throw null;
        public GameServiceContainer Services => throw null;
        public ContentManager Content { get => throw null; set => throw null; }
        public GraphicsDevice GraphicsDevice => throw null;
        public bool IsFixedTimeStep { get => throw null; set => throw null; }
        public bool IsMouseVisible { get => throw null; set => throw null; }
        public void Run() => throw null;
        public void Exit() => throw null;
        protected virtual void Initialize() => throw null;
        protected virtual void LoadContent() => throw null;
        protected virtual void UnloadContent() => throw null;
        protected virtual void Update(GameTime gameTime) => throw null;
        protected virtual void Draw(GameTime gameTime) => throw null;
        public void Dispose() => throw null;
    }
    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { }
        public Game Game => throw null;
        public virtual void Initialize() => throw null;
        public virtual void Update(GameTime gameTime) => throw null;
        public void Dispose() => throw null;
        protected virtual void Dispose(bool disposing) => throw null;
    }
    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }
        public GraphicsDevice GraphicsDevice => throw null;
        public int DrawOrder { get => throw null; set => throw null; }
        public virtual void Draw(GameTime gameTime) => throw null;
        protected virtual void LoadGraphicsContent(bool loadAllContent) => throw null;
        protected virtual void UnloadGraphicsContent(bool unloadAllContent) => throw null;
    }
    public sealed class GameComponentCollection : Collection<IGameComponent> { }
    public class GameServiceContainer : IServiceProvider { public object GetService(Type type) => throw null; }
    public class GameTime { public TimeSpan ElapsedGameTime => throw null; public TimeSpan TotalGameTime => throw null; }
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        public GraphicsDeviceManager(Game game) { }
        public bool PreferMultiSampling { get => throw null; set => throw null; }
        public int PreferredBackBufferWidth { get => throw null; set => throw null; }
        public int PreferredBackBufferHeight { get => throw null; set => throw null; }
        public GraphicsDevice GraphicsDevice => throw null;
        public void Dispose() => throw null;
    }
    public enum PlayerIndex { One, Two, Three, Four }
}
