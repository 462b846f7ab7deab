// Stand-in for Neoforce Controls (TomShane.Neoforce.Controls): Component, Control and Container, the
// control tree with its bounds, anchors, visibility, focus and the hooks the manager calls for input,
// update and drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TomShane.Neoforce.Controls
{
    public class Component
    {
        public Component(Manager manager)
        {
            Manager = manager;
        }

        public Manager Manager { get; set; }

        /// <summary>Where a control builds its content once it is set up; the base has none.</summary>
        public virtual void Init()
        {
        }
    }

    public struct Margins
    {
        public int Left, Top, Right, Bottom;

        public Margins(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class Control : Component
    {
        /// <summary>The height of a skin layer and of a window caption.</summary>
        internal const int LayerHeight = 24;
        internal static readonly Color TextColor = new Color(230, 230, 230);

        private readonly List<Control> controls = new List<Control>();
        private Control parent;
        private int left, top, width = 64, height = 64, maximumWidth = 4096, maximumHeight = 4096;
        private string text = string.Empty;

        public Control(Manager manager) : base(manager)
        {
            Name = GetType().Name;
            Skin = manager.Skin.Controls[Name];
            Color = new Color(110, 110, 110);
            BackColor = new Color(44, 44, 44);
            Margins = new Margins(4, 4, 4, 4);
        }

        public event ResizeEventHandler Resize;
        public event EventHandler Click;
        public event EventHandler DoubleClick;

        public string Name { get; set; }
        public string Text { get { return text; } set { text = value ?? string.Empty; } }
        public SkinControl Skin { get; set; }
        public Color Color { get; set; }
        public Color BackColor { get; set; }
        public byte Alpha { get; set; } = 255;
        public Margins Margins { get; set; }
        public Anchors Anchor { get; set; } = Anchors.Left | Anchors.Top;
        public bool Visible { get; set; } = true;
        public bool Passive { get; set; }
        public bool StayOnBack { get; set; }
        public bool CanFocus { get; set; } = true;
        public bool Resizable { get; set; }
        public bool Movable { get; set; }
        public bool DoubleClicks { get; set; } = true;
        public bool Hovered { get; internal set; }
        public ToolTip ToolTip { get; set; }
        public ContextMenu ContextMenu { get; set; }
        public IEnumerable<Control> Controls => controls;

        public bool Focused
        {
            get { return Manager.FocusedControl == this; }
            set
            {
                if (value)
                {
                    Manager.FocusedControl = this;
                }
                else if (Focused)
                {
                    Manager.FocusedControl = null;
                }
            }
        }

        /// <summary>Setting it moves the control into that parent (into a container's client area).</summary>
        public Control Parent
        {
            get { return parent; }
            set
            {
                if (value == null)
                {
                    Detach();
                }
                else if (value != parent)
                {
                    value.Add(this);
                }
            }
        }

        public int Left { get { return left; } set { SetBounds(value, top, width, height); } }
        public int Top { get { return top; } set { SetBounds(left, value, width, height); } }
        public int Width { get { return width; } set { SetBounds(left, top, value, height); } }
        public int Height { get { return height; } set { SetBounds(left, top, width, value); } }
        public int MaximumWidth { get { return maximumWidth; } set { maximumWidth = value; Width = width; } }
        public int MaximumHeight { get { return maximumHeight; } set { maximumHeight = value; Height = height; } }

        /// <summary>The space between the control's edge and its client area.</summary>
        protected internal virtual Margins ClientMargins => new Margins();

        public int ClientWidth
        {
            get { return width - ClientMargins.Left - ClientMargins.Right; }
            set { Width = value + ClientMargins.Left + ClientMargins.Right; }
        }

        public int ClientHeight
        {
            get { return height - ClientMargins.Top - ClientMargins.Bottom; }
            set { Height = value + ClientMargins.Top + ClientMargins.Bottom; }
        }

        public Rectangle ControlRect => new Rectangle(left, top, width, height);
        public Rectangle ClientRect => new Rectangle(ClientMargins.Left, ClientMargins.Top, ClientWidth, ClientHeight);
        public Rectangle AbsoluteRect => new Rectangle((parent == null ? 0 : parent.AbsoluteRect.X) + left, (parent == null ? 0 : parent.AbsoluteRect.Y) + top, width, height);

        /// <summary>The control's alpha times its parents'.</summary>
        internal float Opacity => Alpha / 255f * (parent == null ? 1f : parent.Opacity);

        public void SetPosition(int left, int top)
        {
            SetBounds(left, top, width, height);
        }

        public void SetSize(int width, int height)
        {
            SetBounds(left, top, width, height);
        }

        internal void SetBounds(int newLeft, int newTop, int newWidth, int newHeight)
        {
            newWidth = Math.Max(0, Math.Min(newWidth, maximumWidth));
            newHeight = Math.Max(0, Math.Min(newHeight, maximumHeight));
            int oldLeft = left, oldTop = top, oldWidth = width, oldHeight = height;
            left = newLeft;
            top = newTop;
            width = newWidth;
            height = newHeight;
            if (oldLeft != left || oldTop != top)
            {
                OnMove(new MoveEventArgs(left, top, oldLeft, oldTop));
            }
            if (oldWidth != width || oldHeight != height)
            {
                Layout(width - oldWidth, height - oldHeight);
                OnResize(new ResizeEventArgs(width, height, oldWidth, oldHeight));
            }
        }

        /// <summary>Follows a resize by the given amounts: children anchored right or bottom move or stretch.</summary>
        internal virtual void Layout(int dx, int dy)
        {
            foreach (Control c in controls.ToList())
            {
                int l = c.left, t = c.top, w = c.width, h = c.height;
                if ((c.Anchor & Anchors.Right) != 0)
                {
                    if ((c.Anchor & Anchors.Left) != 0) w += dx; else l += dx;
                }
                if ((c.Anchor & Anchors.Bottom) != 0)
                {
                    if ((c.Anchor & Anchors.Top) != 0) h += dy; else t += dy;
                }
                c.SetBounds(l, t, w, h);
            }
        }

        public virtual void Add(Control control)
        {
            control.Detach();
            controls.Add(control);
            control.parent = this;
        }

        internal void Detach()
        {
            if (parent != null)
            {
                parent.controls.Remove(this);
                parent = null;
            }
            else
            {
                Manager.Roots.Remove(this);
            }
        }

        /// <summary>This control or the first of its descendants with that name (any case).</summary>
        public virtual Control GetControl(string name)
        {
            if (string.Equals(Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return this;
            }
            return controls.Select(c => c.GetControl(name)).FirstOrDefault(c => c != null);
        }

        /// <summary>Nothing is cached: every control is drawn again each frame.</summary>
        public virtual void Invalidate()
        {
        }

        /// <summary>Raises Move and Resize again for the current bounds.</summary>
        public virtual void Refresh()
        {
            OnMove(new MoveEventArgs(left, top, left, top));
            OnResize(new ResizeEventArgs(width, height, width, height));
        }

        /// <summary>Children in drawing order: those that stay on back first.</summary>
        internal static IEnumerable<Control> Ordered(List<Control> list)
        {
            return list.Where(c => c.StayOnBack).Concat(list.Where(c => !c.StayOnBack)).ToList();
        }

        /// <summary>The topmost visible, non-passive control under the point, this one or a descendant.</summary>
        internal Control ControlAt(Point point)
        {
            if (!Visible || !AbsoluteRect.Contains(point))
            {
                return null;
            }
            Control hit = Ordered(controls).Reverse().Select(c => c.ControlAt(point)).FirstOrDefault(c => c != null);
            return hit ?? (Passive ? null : this);
        }

        internal void Render(Renderer renderer, GameTime gameTime)
        {
            if (!Visible)
            {
                return;
            }
            DrawControl(renderer, AbsoluteRect, gameTime);
            foreach (Control c in Ordered(controls))
            {
                c.Render(renderer, gameTime);
            }
        }

        /// <summary>The plain look: the back colour filled, the colour as a border.</summary>
        protected internal virtual void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            renderer.Fill(rect, BackColor * Opacity);
            renderer.Border(rect, Color * Opacity);
        }

        protected internal virtual void Update(GameTime gameTime)
        {
            foreach (Control c in controls.ToList())
            {
                c.Update(gameTime);
            }
        }

        protected internal virtual void OnResize(ResizeEventArgs e)
        {
            Resize?.Invoke(this, e);
        }

        protected internal virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        protected internal virtual void OnDoubleClick(EventArgs e)
        {
            DoubleClick?.Invoke(this, e);
        }

        // Hooks for subclasses; the base control does nothing more on these.
        protected internal virtual void OnMove(MoveEventArgs e) { }
        protected internal virtual void OnValidateMove(MoveEventArgs e) { }
        protected internal virtual void OnMoveEnd(EventArgs e) { }
        protected internal virtual void OnResizeEnd(EventArgs e) { }
        protected internal virtual void OnMouseDown(MouseEventArgs e) { }
        protected internal virtual void OnMouseUp(MouseEventArgs e) { }
        protected internal virtual void OnMouseMove(MouseEventArgs e) { }
        protected internal virtual void OnMouseOut(MouseEventArgs e) { }
        protected internal virtual void OnMouseScroll(MouseEventArgs e) { }
        protected internal virtual void OnKeyPress(KeyEventArgs e) { }
    }

    /// <summary>A container's client region; its children are the container's content.</summary>
    public class ClientArea : Control
    {
        public ClientArea(Manager manager) : base(manager)
        {
            Passive = true;
            CanFocus = false;
            Anchor = Anchors.None;
            Color = BackColor = Color.Transparent;
        }
    }

    public class Container : Control
    {
        public Container(Manager manager) : base(manager)
        {
            ClientArea = new ClientArea(manager);
            base.Add(ClientArea);
            Layout(0, 0);
        }

        public ClientArea ClientArea { get; private set; }

        protected internal override Margins ClientMargins => new Margins(2, 2, 2, 2);

        /// <summary>Controls go into the client area.</summary>
        public override void Add(Control control)
        {
            ClientArea.Add(control);
        }

        internal override void Layout(int dx, int dy)
        {
            Margins m = ClientMargins;
            ClientArea.SetBounds(m.Left, m.Top, Width - m.Left - m.Right, Height - m.Top - m.Bottom);
        }
    }
}
