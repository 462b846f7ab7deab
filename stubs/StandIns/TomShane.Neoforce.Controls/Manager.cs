// Stand-in for Neoforce Controls (TomShane.Neoforce.Controls): Manager and Input. The manager keeps
// the top-level controls, takes key and mouse events from the game's window (a WinForms Form), hands
// them to Input's handlers and to the control under the pointer (focus, hover, click, double-click,
// context menus, scroll), updates the controls and draws them into its render target.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Form = System.Windows.Forms.Form;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace TomShane.Neoforce.Controls
{
    public class Manager : DrawableGameComponent
    {
        internal readonly List<Control> Roots = new List<Control>();
        private Renderer renderer;
        private Control hovered, lastClicked;
        private MouseButton lastClickButton;
        private DateTime lastClickTime;
        private Point pointer;

        public Manager(Game game, GraphicsDeviceManager graphics, string skin) : base(game)
        {
            Graphics = graphics;
            Skin = new Skin(this, skin);
            Input = new Input();
            DoubleClickTime = 500;
        }

        public event WindowClosingEventHandler WindowClosing;

        public GraphicsDeviceManager Graphics { get; private set; }
        public Skin Skin { get; private set; }
        public Input Input { get; private set; }

        /// <summary>Most milliseconds between two clicks that make a double click.</summary>
        public int DoubleClickTime { get; set; }

        public Control FocusedControl { get; internal set; }
        public RenderTarget2D RenderTarget { get; private set; }
        public IEnumerable<Control> Controls => Roots;
        public Form Window => (Form)Form.FromHandle(Game.Window.Handle);
        public int ScreenWidth => GraphicsDevice.PresentationParameters.BackBufferWidth;
        public int ScreenHeight => GraphicsDevice.PresentationParameters.BackBufferHeight;

        /// <summary>The control the mouse was pressed on, until the button is released.</summary>
        internal Control Pressed { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            renderer = new Renderer(this);
            UpdateRenderTarget();
            Form form = Window;
            form.MouseDown += (s, e) => MouseDown(new MouseEventArgs { Button = ToButton(e.Button), Position = new Point(e.X, e.Y) });
            form.MouseUp += (s, e) => MouseUp(new MouseEventArgs { Button = ToButton(e.Button), Position = new Point(e.X, e.Y) });
            form.MouseMove += (s, e) => MouseMove(new MouseEventArgs { Button = ToButton(e.Button), Position = new Point(e.X, e.Y) });
            form.MouseWheel += (s, e) => MouseScroll(new MouseEventArgs { Position = new Point(e.X, e.Y), ScrollDirection = e.Delta > 0 ? MouseScrollDirection.Up : MouseScrollDirection.Down });
            form.KeyDown += (s, e) => KeyPress(new KeyEventArgs { Key = (Keys)(int)e.KeyCode });
            form.FormClosing += (s, e) =>
            {
                WindowClosingEventArgs args = new WindowClosingEventArgs();
                WindowClosing?.Invoke(this, args);
                e.Cancel = args.Cancel;
            };
        }

        public void Add(Control control)
        {
            control.Detach();
            Roots.Add(control);
        }

        public Control GetControl(string name)
        {
            return Roots.Select(c => c.GetControl(name)).FirstOrDefault(c => c != null);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            foreach (Control c in Roots.ToList())
            {
                c.Update(gameTime);
            }
        }

        public void BeginDraw(GameTime gameTime)
        {
            UpdateRenderTarget();
        }

        /// <summary>Draws the visible controls, and the tooltip of the hovered one, into RenderTarget.</summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.SetRenderTarget(RenderTarget);
            GraphicsDevice.Clear(Color.Transparent);
            renderer.Begin(BlendingMode.Default);
            foreach (Control c in Control.Ordered(Roots))
            {
                c.Render(renderer, gameTime);
            }
            ToolTip tip = hovered?.ToolTip;
            if (tip != null && hovered.Visible && tip.Text.Length > 0)
            {
                Vector2 size = Skin.Font.MeasureString(tip.Text);
                tip.SetBounds(pointer.X + 12, pointer.Y + 20, (int)size.X + 10, (int)size.Y + 6);
                tip.Render(renderer, gameTime);
            }
            renderer.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>Draws RenderTarget over the screen.</summary>
        public void EndDraw()
        {
            renderer.Begin(BlendingMode.Default);
            renderer.Draw(RenderTarget, new Rectangle(0, 0, ScreenWidth, ScreenHeight), Color.White);
            renderer.End();
        }

        private void UpdateRenderTarget()
        {
            if (RenderTarget == null || RenderTarget.Width != ScreenWidth || RenderTarget.Height != ScreenHeight)
            {
                RenderTarget?.Dispose();
                RenderTarget = new RenderTarget2D(GraphicsDevice, ScreenWidth, ScreenHeight);
            }
        }

        private Control ControlAt(Point point)
        {
            return Control.Ordered(Roots).Reverse().Select(c => c.ControlAt(point)).FirstOrDefault(c => c != null);
        }

        private static MouseButton ToButton(MouseButtons buttons)
        {
            return (buttons & MouseButtons.Left) != 0 ? MouseButton.Left
                : (buttons & MouseButtons.Right) != 0 ? MouseButton.Right
                : (buttons & MouseButtons.Middle) != 0 ? MouseButton.Middle : MouseButton.None;
        }

        // Mouse events reach Input's handlers first; one that sets Handled keeps the event from the
        // controls. A pressed control always gets its moves and release. Key presses go to the
        // focused control first, so Input's handlers see whether it handled them.
        private void MouseDown(MouseEventArgs e)
        {
            Input.OnMouseDown(e);
            Control hit = ControlAt(e.Position);
            foreach (ContextMenu menu in Roots.OfType<ContextMenu>().Where(m => m != hit).ToList())
            {
                menu.Hide();
            }
            if (e.Handled)
            {
                return;
            }
            Control focus = hit;
            while (focus != null && !focus.CanFocus)
            {
                focus = focus.Parent;
            }
            FocusedControl = focus;
            if (hit == null)
            {
                return;
            }
            Control root = hit;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            Roots.Remove(root);
            Roots.Add(root);
            Pressed = hit;
            hit.OnMouseDown(e.RelativeTo(hit));
        }

        private void MouseUp(MouseEventArgs e)
        {
            Input.OnMouseUp(e);
            Control pressed = Pressed;
            Pressed = null;
            if (pressed == null)
            {
                return;
            }
            pressed.OnMouseUp(e.RelativeTo(pressed));
            if (e.Handled || pressed != ControlAt(e.Position))
            {
                return;
            }
            if (e.Button == MouseButton.Right && pressed.ContextMenu != null)
            {
                pressed.ContextMenu.Show(e.Position);
                return;
            }
            DateTime now = DateTime.Now;
            if (pressed.DoubleClicks && pressed == lastClicked && e.Button == lastClickButton && (now - lastClickTime).TotalMilliseconds <= DoubleClickTime)
            {
                lastClicked = null;
                pressed.OnDoubleClick(e.RelativeTo(pressed));
            }
            else
            {
                lastClicked = pressed;
                lastClickButton = e.Button;
                lastClickTime = now;
                pressed.OnClick(e.RelativeTo(pressed));
            }
        }

        private void MouseMove(MouseEventArgs e)
        {
            e.Difference = new Point(e.Position.X - pointer.X, e.Position.Y - pointer.Y);
            pointer = e.Position;
            Control hit = ControlAt(e.Position);
            if (hit != hovered)
            {
                if (hovered != null)
                {
                    hovered.Hovered = false;
                    hovered.OnMouseOut(e.RelativeTo(hovered));
                }
                hovered = hit;
                if (hit != null)
                {
                    hit.Hovered = true;
                }
            }
            Input.OnMouseMove(e);
            Control target = Pressed ?? hit;
            if (target != null && (target == Pressed || !e.Handled))
            {
                target.OnMouseMove(e.RelativeTo(target));
            }
        }

        /// <summary>Scrolls the control under the pointer, then its parents in turn until one handles it.</summary>
        private void MouseScroll(MouseEventArgs e)
        {
            Input.OnMouseScroll(e);
            for (Control c = ControlAt(e.Position); c != null && !e.Handled; c = c.Parent)
            {
                MouseEventArgs args = e.RelativeTo(c);
                c.OnMouseScroll(args);
                e.Handled = args.Handled;
            }
        }

        private void KeyPress(KeyEventArgs e)
        {
            if (FocusedControl != null && FocusedControl.Visible)
            {
                FocusedControl.OnKeyPress(e);
            }
            Input.OnKeyPress(e);
        }
    }

    public class Input
    {
        internal Input()
        {
        }

        public event KeyEventHandler KeyPress;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseScroll;

        internal void OnKeyPress(KeyEventArgs e) => KeyPress?.Invoke(this, e);
        internal void OnMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void OnMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void OnMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
        internal void OnMouseScroll(MouseEventArgs e) => MouseScroll?.Invoke(this, e);
    }
}
