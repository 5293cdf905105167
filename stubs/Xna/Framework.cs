// Stand-in for the XNA Framework 3.1: the core types (Color, Vector2, Rectangle, Game, components)
// and Game.Run, a text host that reads pad input lines from standard input, one fixed step per frame.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public struct Color
    {
        public byte R, G, B, A;
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(Color rgb, byte a) : this(rgb.R, rgb.G, rgb.B, a) { }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color LightBlue { get { return new Color(173, 216, 230); } }
        public static Color LightCoral { get { return new Color(240, 128, 128); } }
        public static Color LightGreen { get { return new Color(144, 238, 144); } }
        public static Color LightSalmon { get { return new Color(255, 160, 122); } }
        public static Color MediumOrchid { get { return new Color(186, 85, 211); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
    }

    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static Vector2 Zero { get { return new Vector2(0, 0); } }
    }

    public struct Point { public int X, Y; public Point(int x, int y) { X = x; Y = y; } }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
    }

    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        TimeSpan elapsed, total;
        public GameTime() { }
        internal GameTime(TimeSpan elapsed, TimeSpan total) { this.elapsed = elapsed; this.total = total; }
        public TimeSpan ElapsedGameTime { get { return elapsed; } }
        public TimeSpan TotalGameTime { get { return total; } }
    }

    public class GameServiceContainer : IServiceProvider
    {
        Dictionary<Type, object> services = new Dictionary<Type, object>();
        /// <summary>
        /// A null provider is stored here without complaint, whereas XNA's AddService throws
        /// ArgumentNullException for it.
        /// </summary>
        public void AddService(Type type, object provider) { services.Add(type, provider); }
        public object GetService(Type type) { object service; return services.TryGetValue(type, out service) ? service : null; }
    }

    public class GameComponent : IDisposable
    {
        Game game;
        bool disposed;
        public GameComponent(Game game) { this.game = game; }
        public Game Game { get { return game; } }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { if (!disposed) { disposed = true; Dispose(true); } }

        // As in XNA; DrawableGameComponent unloads its content here.
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }
        public GraphicsDevice GraphicsDevice { get { return Game == null ? null : Game.GraphicsDevice; } }
        public override void Initialize() { base.Initialize(); LoadContent(); }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        public virtual void Draw(GameTime gameTime) { }
        protected override void Dispose(bool disposing) { if (disposing) UnloadContent(); }
    }

    // Components added after the game has initialized are initialized at once, inside Add.
    public class GameComponentCollection : Collection<GameComponent>
    {
        Game game;
        internal GameComponentCollection(Game game) { this.game = game; }

        protected override void InsertItem(int index, GameComponent item)
        {
            base.InsertItem(index, item);
            if (game.initialized) item.Initialize();
        }
    }

    public class GraphicsDeviceManager
    {
        int width = 800, height = 600;
        public GraphicsDeviceManager(Game game) { game.graphicsManager = this; game.Services.AddService(typeof(GraphicsDeviceManager), this); }
        public int PreferredBackBufferWidth { get { return width; } set { width = value; } }
        public int PreferredBackBufferHeight { get { return height; } set { height = value; } }
    }

    public class Game : IDisposable
    {
        static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        GameComponentCollection components;
        GameServiceContainer services = new GameServiceContainer();
        ContentManager content;
        GraphicsDevice graphicsDevice;
        internal GraphicsDeviceManager graphicsManager;
        internal bool initialized;
        bool exitRequested;
        public Game() { components = new GameComponentCollection(this); content = new ContentManager(services); }
        public GameComponentCollection Components { get { return components; } }
        public GameServiceContainer Services { get { return services; } }
        public ContentManager Content { get { return content; } }
        public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }
        /// <summary>
        /// Always true here, since there is no window to lose focus. In XNA it is false while the
        /// game window is inactive.
        /// </summary>
        public bool IsActive { get { return true; } }
        /// <summary>
        /// Does nothing here, because every GameTime that Run builds has the fixed Step as its
        /// elapsed time, so there is no lag to reset.
        /// </summary>
        public void ResetElapsedTime() { }
        public void Exit() { exitRequested = true; }

        // Each input line gives frames; the loop ends after Exit() or when the input runs out.
        public void Run()
        {
            TextReader input = Console.In;
            Host.Reset();
            exitRequested = false;
            graphicsDevice = graphicsManager == null ? new GraphicsDevice(800, 600)
                : new GraphicsDevice(graphicsManager.PreferredBackBufferWidth, graphicsManager.PreferredBackBufferHeight);
            Initialize();

            string line;
            while (!exitRequested && (line = input.ReadLine()) != null)
                RunLine(line);
            UnloadContent();
        }

        /// <summary>
        /// A line such as "A+DPadUp wait 3" holds A and DPadUp for one frame, releases them for
        /// one, then runs three empty frames. "unplug" runs one frame with pad one disconnected. A
        /// blank line, or one with only unknown words, runs a single frame.
        /// </summary>
        void RunLine(string line)
        {
            Buttons held = 0;
            int wait = 0;
            bool unplug = false, any = false;
            string[] words = line.Split(new char[] { ' ', '+', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                int n;
                if (word == "wait" && i + 1 < words.Length && int.TryParse(words[i + 1], out n) && n >= 0) { wait += n; i++; any = true; }
                else if (word == "unplug") { unplug = true; any = true; }
                else if (Enum.IsDefined(typeof(Buttons), word)) { held |= (Buttons)Enum.Parse(typeof(Buttons), word); any = true; }
                else Console.Error.WriteLine("unknown input: " + word);
            }

            if (held != 0) { Host.Unplugged = false; if (!RunFrame(held) || !RunFrame(0)) return; }
            if (unplug) { Host.Unplugged = true; if (!RunFrame(0)) return; }
            for (int i = 0; i < wait; i++)
                if (!RunFrame(0)) return;
            if (!any) RunFrame(0);
        }

        // Returns false once Exit() has been called.
        bool RunFrame(Buttons held)
        {
            Host.Frame++;
            Host.Held = held;
            Host.RunGuideCallbacks();
            GameTime gameTime = new GameTime(Step, TimeSpan.FromTicks(Step.Ticks * Host.Frame));
            Update(gameTime);
            Draw(gameTime);
            Host.EndFrame();
            return !exitRequested;
        }

        // Initializes the components in order, then loads content; from here on Add initializes.
        protected virtual void Initialize()
        {
            initialized = true;
            foreach (GameComponent component in new List<GameComponent>(components)) component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        // Over copies of the list: components may be added meanwhile.
        protected virtual void Update(GameTime gameTime)
        {
            // Every component updates every frame, in collection order. XNA sorts components by
            // UpdateOrder and skips those not Enabled, properties this GameComponent lacks.
            foreach (GameComponent component in new List<GameComponent>(components)) component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            // Drawn in collection order too, without the DrawOrder sort or Visible check that XNA
            // applies.
            foreach (GameComponent component in new List<GameComponent>(components))
                if (component is DrawableGameComponent) ((DrawableGameComponent)component).Draw(gameTime);
        }

        public void Dispose()
        {
            foreach (GameComponent component in new List<GameComponent>(components)) component.Dispose();
            content.Dispose();
        }
    }
}
