// Stand-in for XNA 4.0 (Microsoft.Xna.Framework IGameComponent, IUpdateable, IDrawable, GameComponent,
// DrawableGameComponent): the parts a Game updates (when Enabled, by UpdateOrder) and draws (when
// Visible, by DrawOrder). A drawable component loads its content when initialized.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        bool Visible { get; }
        int DrawOrder { get; }
        void Draw(GameTime gameTime);
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        private bool enabled = true;
        private int updateOrder;

        public GameComponent(Game game)
        {
            Game = game;
        }

        public Game Game { get; private set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnEnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        public int UpdateOrder
        {
            get { return updateOrder; }
            set
            {
                if (updateOrder != value)
                {
                    updateOrder = value;
                    OnUpdateOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler<EventArgs> EnabledChanged;
        public event EventHandler<EventArgs> UpdateOrderChanged;
        public event EventHandler<EventArgs> Disposed;

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void OnEnabledChanged(object sender, EventArgs args) => EnabledChanged?.Invoke(sender, args);
        protected virtual void OnUpdateOrderChanged(object sender, EventArgs args) => UpdateOrderChanged?.Invoke(sender, args);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Game?.Components.Remove(this);
                Disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class DrawableGameComponent : GameComponent, IDrawable
    {
        private bool visible = true;
        private int drawOrder;
        private bool initialized;

        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        public GraphicsDevice GraphicsDevice => Game.GraphicsDevice;

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnVisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        public int DrawOrder
        {
            get { return drawOrder; }
            set
            {
                if (drawOrder != value)
                {
                    drawOrder = value;
                    OnDrawOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler<EventArgs> VisibleChanged;
        public event EventHandler<EventArgs> DrawOrderChanged;

        public override void Initialize()
        {
            base.Initialize();
            if (!initialized)
            {
                initialized = true;
                LoadContent();
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void OnVisibleChanged(object sender, EventArgs args) => VisibleChanged?.Invoke(sender, args);
        protected virtual void OnDrawOrderChanged(object sender, EventArgs args) => DrawOrderChanged?.Invoke(sender, args);

        protected override void Dispose(bool disposing)
        {
            if (disposing && initialized)
            {
                initialized = false;
                UnloadContent();
            }
            base.Dispose(disposing);
        }
    }
}
