/*
 * Stand-in for the Xen graphics library's application and its host, which are not to be had: the
 * host is a game component that runs the application inside the game's loop. Xen's renderer is not
 * rebuilt; see DrawTarget.cs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xen
{
    public abstract class Application
    {
        private ContentRegister content;
        private bool shutdown;

        public ContentRegister Content
        {
            get { return content; }
        }

        /// <summary>
        /// Only sets a flag that makes GameComponentHost stop calling Update and Draw; the game
        /// itself keeps running, whereas Xen's Shutdown ends the application.
        /// </summary>
        public void Shutdown()
        {
            shutdown = true;
        }

        protected virtual void Initialise()
        {
        }

        protected virtual void Update(UpdateState state)
        {
        }

        protected virtual void Draw(DrawState state)
        {
        }

        internal void Attach(Game game)
        {
            content = new ContentRegister(game);
        }

        internal bool IsShutdown
        {
            get { return shutdown; }
        }

        internal void RunInitialise()
        {
            Initialise();
        }

        internal void RunUpdate(UpdateState state)
        {
            Update(state);
        }

        internal void RunDraw(DrawState state)
        {
            Draw(state);
        }
    }

    /// <summary>
    /// Drives the application from the game's loop. MonoGame initializes every component each time
    /// Game.Initialize runs, so the application is initialised only the first time.
    /// </summary>
    public class GameComponentHost : DrawableGameComponent
    {
        private Application application;
        private bool initialised;

        public GameComponentHost(Game game, Application application, GraphicsDeviceManager graphics)
            : base(game)
        {
            this.application = application;
            application.Attach(game);
        }

        public override void Initialize()
        {
            base.Initialize();
            if (initialised || application.IsShutdown)
                return;
            initialised = true;
            application.RunInitialise();
        }

        public override void Update(GameTime gameTime)
        {
            if (!application.IsShutdown)
                application.RunUpdate(new UpdateState((float)gameTime.ElapsedGameTime.TotalSeconds));
        }

        public override void Draw(GameTime gameTime)
        {
            if (!application.IsShutdown)
                application.RunDraw(new DrawState(GraphicsDevice));
        }
    }

    public class UpdateState
    {
        private float deltaTimeSeconds;

        public UpdateState(float deltaTimeSeconds)
        {
            this.deltaTimeSeconds = deltaTimeSeconds;
        }

        public float DeltaTimeSeconds
        {
            get { return deltaTimeSeconds; }
        }
    }

    public class DrawState
    {
        private GraphicsDevice device;
        private Stack<Matrix> worldMatrices = new Stack<Matrix>();

        public DrawState(GraphicsDevice device)
        {
            this.device = device;
            worldMatrices.Push(Matrix.Identity);
        }

        internal GraphicsDevice Device
        {
            get { return device; }
        }

        public void PushWorldMatrix(ref Matrix matrix)
        {
            worldMatrices.Push(matrix * worldMatrices.Peek());
        }

        public void PopWorldMatrix()
        {
            worldMatrices.Pop();
        }
    }
}
