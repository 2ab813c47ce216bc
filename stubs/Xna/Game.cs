// Stands in for XNA 3.1 on this machine: the game loop, components, services and game time.
// Run turns one input line from standard input into frames (see InputScript) and prints the screen after each line, and while a line's keys are still held (see FrameLog).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Microsoft.Xna.Framework
{
    public interface IGameComponent { void Initialize(); }
    public class Game : IDisposable
    {
        /// <summary>
        /// 166667 ticks is 16.6667 ms, about 1/60 s, and every Tick advances game time by exactly
        /// this whatever IsFixedTimeStep says, where XNA with it false passes the real elapsed
        /// time.
        /// </summary>
        static readonly TimeSpan frameTime = TimeSpan.FromTicks(166667);

        GameComponentCollection components = new GameComponentCollection();
        GameServiceContainer services = new GameServiceContainer();
        ContentManager content;
        GraphicsDevice graphicsDevice;
        bool isFixedTimeStep = true;
        bool isMouseVisible;
        volatile bool exitRequested;
        int frameCount;
        TimeSpan totalGameTime;

        public Game()
        {
            content = new ContentManager(services);
        }

        public GameComponentCollection Components => components;
        public GameServiceContainer Services => services;
        public ContentManager Content { get => content; set => content = value; }
        public GraphicsDevice GraphicsDevice => graphicsDevice;
        public bool IsFixedTimeStep { get => isFixedTimeStep; set => isFixedTimeStep = value; }
        public bool IsMouseVisible { get => isMouseVisible; set => isMouseVisible = value; }

        public void Run()
        {
            InputScript.Reset();
            FrameLog.Reset();
            Workers.Begin();
            graphicsDevice = new GraphicsDevice();
            Initialize();
            LoadContent();

            while (!exitRequested)
            {
                string text = Console.In.ReadLine();
                if (text == null)
                    break;

                InputLine line = InputScript.Parse(text);
                for (int i = 0; i < line.Frames && !exitRequested; i++)
                {
                    line.Apply(i < line.Held);
                    Tick();
                    if (i == line.Held - 1)
                        FrameLog.Print(frameCount);
                }
                FrameLog.Print(frameCount);
            }
        }

        void Tick()
        {
            Workers.WaitAll();
            frameCount++;
            totalGameTime += frameTime;
            GameTime gameTime = new GameTime(frameTime, totalGameTime);
            Update(gameTime);
            FrameLog.BeginFrame();
            Draw(gameTime);
            FrameLog.EndFrame();
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
            // Only components present at this point are initialized, while XNA also initializes a
            // component added to Components after Initialize.
            for (int i = 0; i < components.Count; i++)
                components[i].Initialize();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Updates each GameComponent in list order with no Enabled check, where XNA updates
            // enabled ones sorted by UpdateOrder.
            for (int i = 0; i < components.Count; i++)
            {
                GameComponent component = components[i] as GameComponent;
                if (component != null)
                    component.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            // Draws in list order because DrawOrder is stored but never read, where XNA draws
            // visible components sorted by it.
            for (int i = 0; i < components.Count; i++)
            {
                DrawableGameComponent component = components[i] as DrawableGameComponent;
                if (component != null)
                    component.Draw(gameTime);
            }
        }

        public void Dispose()
        {
            foreach (IGameComponent component in components)
            {
                IDisposable disposable = component as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            UnloadContent();
        }
    }
    public class GameComponent : IGameComponent, IDisposable
    {
        Game game;

        public GameComponent(Game game)
        {
            this.game = game;
        }

        public Game Game => game;
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }
    }
    public class DrawableGameComponent : GameComponent
    {
        int drawOrder;
        bool loaded;

        public DrawableGameComponent(Game game) : base(game) { }
        public GraphicsDevice GraphicsDevice => Game.GraphicsDevice;
        public int DrawOrder { get => drawOrder; set => drawOrder = value; }

        public override void Initialize()
        {
            base.Initialize();
            LoadGraphicsContent(true);
            LoadContent();
            loaded = true;
        }

        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadGraphicsContent(bool loadAllContent) { }
        protected virtual void UnloadGraphicsContent(bool unloadAllContent) { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && loaded)
            {
                loaded = false;
                UnloadGraphicsContent(true);
                UnloadContent();
            }
            base.Dispose(disposing);
        }
    }
    public sealed class GameComponentCollection : Collection<IGameComponent> { }
    public class GameServiceContainer : IServiceProvider
    {
        Dictionary<Type, object> services = new Dictionary<Type, object>();

        public object GetService(Type type)
        {
            object service;
            services.TryGetValue(type, out service);
            return service;
        }

        /// <summary>
        /// This is internal here and public in XNA, so game code outside this assembly cannot
        /// register a service.
        /// </summary>
        internal void AddService(Type type, object provider)
        {
            services.Add(type, provider);
        }
    }
    public class GameTime
    {
        TimeSpan elapsedGameTime;
        TimeSpan totalGameTime;

        public GameTime() { }

        internal GameTime(TimeSpan elapsedGameTime, TimeSpan totalGameTime)
        {
            this.elapsedGameTime = elapsedGameTime;
            this.totalGameTime = totalGameTime;
        }

        public TimeSpan ElapsedGameTime => elapsedGameTime;
        public TimeSpan TotalGameTime => totalGameTime;
    }
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        Game game;
        bool preferMultiSampling;
        int preferredBackBufferWidth;
        int preferredBackBufferHeight;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public bool PreferMultiSampling { get => preferMultiSampling; set => preferMultiSampling = value; }
        public int PreferredBackBufferWidth { get => preferredBackBufferWidth; set => preferredBackBufferWidth = value; }
        public int PreferredBackBufferHeight { get => preferredBackBufferHeight; set => preferredBackBufferHeight = value; }
        public GraphicsDevice GraphicsDevice => game.GraphicsDevice;
        public void Dispose() { }
    }
    public enum PlayerIndex { One, Two, Three, Four }
}
