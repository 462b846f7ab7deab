// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Game): owns a WinForms form as its window. Run() makes
// the graphics device, calls Initialize (which initializes the components, then LoadContent), shows
// the form and, from a WinForms timer inside Application.Run, calls Update (components by
// UpdateOrder, Enabled only) and Draw (drawable components by DrawOrder, Visible only), then shows the
// back buffer in the form. Exit() closes the form; closing it raises Exiting and ends Run. An
// exception thrown by Update or Draw ends Run and comes out of it, as in XNA.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        private readonly GameForm form;
        private readonly List<IGameComponent> notYetInitialized = new List<IGameComponent>();
        private readonly Stopwatch clock = new Stopwatch();
        private readonly GameTime gameTime = new GameTime();
        private TimeSpan lastTick, accumulated;
        private bool inRun, exited, mouseHidden, isMouseVisible;
        private Exception failure;

        public Game()
        {
            form = new GameForm { Text = AppDomain.CurrentDomain.FriendlyName };
            Window = new GameWindow(form);
            Services = new GameServiceContainer();
            Components = new GameComponentCollection();
            Components.ComponentAdded += (sender, e) =>
            {
                if (inRun)
                {
                    e.GameComponent.Initialize();
                }
                else
                {
                    notYetInitialized.Add(e.GameComponent);
                }
            };
            Components.ComponentRemoved += (sender, e) => notYetInitialized.Remove(e.GameComponent);
            Content = new ContentManager(Services);
            TargetElapsedTime = TimeSpan.FromTicks(166667);
            IsFixedTimeStep = true;
            Keyboard.Watch(form);
            Mouse.Watch(form);
            form.MouseEnter += (sender, e) => ShowCursor(isMouseVisible);
            form.MouseLeave += (sender, e) => ShowCursor(true);
            form.FormClosed += (sender, e) =>
            {
                if (!exited)
                {
                    exited = true;
                    OnExiting(this, EventArgs.Empty);
                }
            };
        }

        internal GameForm Form => form;

        public GameWindow Window { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice => (Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService)?.GraphicsDevice;
        public TimeSpan TargetElapsedTime { get; set; }
        public bool IsFixedTimeStep { get; set; }

        public bool IsMouseVisible
        {
            get { return isMouseVisible; }
            set
            {
                isMouseVisible = value;
                if (form.ClientRectangle.Contains(form.PointToClient(Cursor.Position)))
                {
                    ShowCursor(value);
                }
            }
        }

        public event EventHandler<EventArgs> Exiting;

        public void Run()
        {
            (Services.GetService(typeof(IGraphicsDeviceService)) as GraphicsDeviceManager)?.ApplyChanges();
            Initialize();
            InitializePending();
            inRun = true;
            Timer timer = new Timer { Interval = Math.Max(1, (int)TargetElapsedTime.TotalMilliseconds) };
            timer.Tick += (sender, e) => Tick();
            try
            {
                clock.Start();
                timer.Start();
                if (!exited)
                {
                    Application.Run(form);
                }
            }
            finally
            {
                timer.Dispose();
                inRun = false;
                UnloadContent();
            }
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>One turn of the loop: Update once per elapsed TargetElapsedTime (fixed step, at most 5) or once by the real time, then Draw and show.</summary>
        private void Tick()
        {
            if (exited || failure != null)
            {
                return;
            }
            try
            {
                TimeSpan now = clock.Elapsed;
                TimeSpan elapsed = now - lastTick;
                lastTick = now;
                int updates = 1;
                if (IsFixedTimeStep)
                {
                    accumulated += elapsed;
                    updates = (int)Math.Min(5, accumulated.Ticks / TargetElapsedTime.Ticks);
                    accumulated = updates == 5 ? TimeSpan.Zero : accumulated - TimeSpan.FromTicks(TargetElapsedTime.Ticks * updates);
                    gameTime.IsRunningSlowly = updates > 1;
                    elapsed = TargetElapsedTime;
                }
                for (int i = 0; i < updates && !exited; i++)
                {
                    gameTime.ElapsedGameTime = elapsed;
                    gameTime.TotalGameTime += elapsed;
                    Update(gameTime);
                }
                if (updates > 0 && !exited && BeginDraw())
                {
                    Draw(gameTime);
                    EndDraw();
                }
            }
            catch (Exception e)
            {
                failure = e;
                form.Close();
            }
        }

        public void Exit()
        {
            form.Close();
        }

        /// <summary>Initializes the components added so far (in order), then loads content.</summary>
        protected virtual void Initialize()
        {
            InitializePending();
            if (GraphicsDevice != null)
            {
                LoadContent();
            }
        }

        private void InitializePending()
        {
            while (notYetInitialized.Count != 0)
            {
                IGameComponent component = notYetInitialized[0];
                notYetInitialized.RemoveAt(0);
                component.Initialize();
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IUpdateable component in Components.OfType<IUpdateable>().OrderBy(c => c.UpdateOrder).ToList())
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual bool BeginDraw() => GraphicsDevice != null && form.WindowState != FormWindowState.Minimized;

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IDrawable component in Components.OfType<IDrawable>().OrderBy(c => c.DrawOrder).ToList())
            {
                if (component.Visible)
                {
                    component.Draw(gameTime);
                }
            }
        }

        /// <summary>Shows the back buffer in the window.</summary>
        protected virtual void EndDraw()
        {
            form.Present(GraphicsDevice.BackBuffer);
        }

        protected virtual void OnExiting(object sender, EventArgs args) => Exiting?.Invoke(sender, args);

        private void ShowCursor(bool show)
        {
            if (show == mouseHidden)
            {
                mouseHidden = !show;
                if (show)
                {
                    Cursor.Show();
                }
                else
                {
                    Cursor.Hide();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IDisposable component in Components.OfType<IDisposable>().ToList())
                {
                    component.Dispose();
                }
                (Services.GetService(typeof(IGraphicsDeviceService)) as IDisposable)?.Dispose();
                Content?.Dispose();
                form.Dispose();
            }
        }
    }
}
