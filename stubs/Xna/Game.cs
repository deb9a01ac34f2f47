// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Game: a real fixed-step loop; nothing is rendered.
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game: owns the services, content, components and the fixed-step loop.
    /// </summary>
    public class Game : IDisposable
    {
        private GameServiceContainer services = new GameServiceContainer();
        private GameComponentCollection components;
        private ContentManager content;
        private bool isFixedTimeStep = true;
        private TimeSpan targetElapsedTime = TimeSpan.FromTicks(166667);
        private TimeSpan totalGameTime = TimeSpan.Zero;
        private bool started;
        private bool initialized;
        private bool exitRequested;
        private bool resetElapsedTime;

        /// <summary>The graphics device manager made for this game, if any.</summary>
        internal GraphicsDeviceManager graphicsDeviceManager;

        /// <summary>
        /// Raised by Exit.
        /// </summary>
        public event EventHandler Exiting;

        /// <summary>
        /// Creates the game with an empty service container and a content manager over it.
        /// </summary>
        public Game()
        {
            this.components = new GameComponentCollection(this);
            this.content = new ContentManager(this.services);
        }

        /// <summary>Gets the game components, updated and drawn in the order they were added.</summary>
        public GameComponentCollection Components
        {
            get { return this.components; }
        }

        /// <summary>Gets the game services.</summary>
        public GameServiceContainer Services
        {
            get { return this.services; }
        }

        /// <summary>Gets the game's content manager.</summary>
        public ContentManager Content
        {
            get { return this.content; }
        }

        /// <summary>Gets the graphics device of the game's GraphicsDeviceManager (null without one).</summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return this.graphicsDeviceManager == null ? null : this.graphicsDeviceManager.GraphicsDevice; }
        }

        /// <summary>Always true: the stand-in window always has the focus.</summary>
        public bool IsActive
        {
            get { return true; }
        }

        /// <summary>Gets or sets whether the loop uses a fixed step (it always does).</summary>
        public bool IsFixedTimeStep
        {
            get { return this.isFixedTimeStep; }
            set { this.isFixedTimeStep = value; }
        }

        /// <summary>Gets or sets the length of one step.</summary>
        public TimeSpan TargetElapsedTime
        {
            get { return this.targetElapsedTime; }
            set { this.targetElapsedTime = value; }
        }

        /// <summary>
        /// Initializes the game, then ticks once every TargetElapsedTime until Exit is called, feeding
        /// player one's pad and the keyboard from the terminal and printing each new frame's text.
        /// </summary>
        public void Run()
        {
            this.EnsureInitialized();
            ConsoleInput.Start();
            string lastLine = null;
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan nextTick = TimeSpan.Zero;
            while (!this.exitRequested)
            {
                TimeSpan now = clock.Elapsed;
                if (now < nextTick)
                {
                    Thread.Sleep(1);
                    continue;
                }
                ConsoleInput.Feed();
                this.Tick();
                lastLine = PrintFrameText(lastLine);
                nextTick += this.targetElapsedTime;
                if (this.resetElapsedTime || clock.Elapsed - nextTick > TimeSpan.FromSeconds(1))
                {
                    // No catching up after a long frame or a reset.
                    nextTick = clock.Elapsed;
                    this.resetElapsedTime = false;
                }
            }
            this.UnloadContent();
        }

        /// <summary>
        /// Advances exactly one fixed step: Update, then Draw. The first call initializes the game
        /// if Run has not done it.
        /// </summary>
        public void Tick()
        {
            this.EnsureInitialized();
            this.totalGameTime += this.targetElapsedTime;
            GameTime gameTime = new GameTime(this.targetElapsedTime, this.totalGameTime);
            this.Update(gameTime);
            SpriteBatch.FrameText.Clear();
            this.Draw(gameTime);
        }

        /// <summary>
        /// Asks the loop to stop after the current step and raises Exiting.
        /// </summary>
        public void Exit()
        {
            this.exitRequested = true;
            if (this.Exiting != null)
            {
                this.Exiting(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tells Run not to catch up with the time spent before this call.
        /// </summary>
        public void ResetElapsedTime()
        {
            this.resetElapsedTime = true;
        }

        /// <summary>
        /// Disposes the disposable components and unloads the content.
        /// </summary>
        public void Dispose()
        {
            IGameComponent[] copy = this.CopyComponents();
            for (int i = 0; i < copy.Length; i++)
            {
                IDisposable disposable = copy[i] as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            this.content.Unload();
        }

        /// <summary>True once the base Initialize has run, so new components are initialized when added.</summary>
        internal bool IsInitialized
        {
            get { return this.initialized; }
        }

        /// <summary>
        /// Initializes the components added so far, then calls LoadContent.
        /// </summary>
        protected virtual void Initialize()
        {
            this.initialized = true;
            IGameComponent[] copy = this.CopyComponents();
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i].Initialize();
            }
            this.LoadContent();
        }

        /// <summary>Loads the game's content.</summary>
        protected virtual void LoadContent()
        {
        }

        /// <summary>Unloads the game's content.</summary>
        protected virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Updates the enabled components in the order they were added.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
            IGameComponent[] copy = this.CopyComponents();
            for (int i = 0; i < copy.Length; i++)
            {
                GameComponent component = copy[i] as GameComponent;
                if (component != null && component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Draws the visible drawable components in the order they were added.
        /// </summary>
        protected virtual void Draw(GameTime gameTime)
        {
            IGameComponent[] copy = this.CopyComponents();
            for (int i = 0; i < copy.Length; i++)
            {
                DrawableGameComponent component = copy[i] as DrawableGameComponent;
                if (component != null && component.Visible)
                {
                    component.Draw(gameTime);
                }
            }
        }

        private void EnsureInitialized()
        {
            if (this.started)
            {
                return;
            }
            this.started = true;
            try
            {
                // As on the console, the current directory is the program's folder.
                Environment.CurrentDirectory = AppContext.BaseDirectory;
            }
            catch (Exception)
            {
            }
            if (this.graphicsDeviceManager != null)
            {
                // The device takes the preferred settings when the game starts.
                this.graphicsDeviceManager.ApplyChanges();
            }
            this.Initialize();
        }

        private IGameComponent[] CopyComponents()
        {
            IGameComponent[] copy = new IGameComponent[this.components.Count];
            this.components.CopyTo(copy, 0);
            return copy;
        }

        private static string PrintFrameText(string lastLine)
        {
            System.Text.StringBuilder line = new System.Text.StringBuilder();
            string previous = null;
            foreach (string text in SpriteBatch.FrameText)
            {
                // Shadows draw the same string several times: print it once.
                if (text == previous)
                {
                    continue;
                }
                if (line.Length > 0)
                {
                    line.Append(" | ");
                }
                line.Append(text.Replace('\n', ' ').Replace('\r', ' '));
                previous = text;
            }
            string result = line.ToString();
            if (result.Length == 0 || result == lastLine)
            {
                return lastLine;
            }
            try
            {
                Console.WriteLine(result);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
