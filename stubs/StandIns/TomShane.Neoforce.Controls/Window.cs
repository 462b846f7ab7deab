// Stand-in for Neoforce Controls (TomShane.Neoforce.Controls): Window and Dialog. A window has a
// caption (moved by dragging it), a close box, a corner for resizing, and closes through Closing and
// Closed.
using Microsoft.Xna.Framework;

namespace TomShane.Neoforce.Controls
{
    public class Window : Container
    {
        private const int Grip = 8;
        private bool captionVisible = true;
        private bool moving, resizing;
        private Point dragStart;
        private Rectangle dragBounds;

        public Window(Manager manager) : base(manager)
        {
            Movable = Resizable = true;
            CloseButtonVisible = IconVisible = true;
            SetSize(320, 240);
        }

        public event WindowClosingEventHandler Closing;
        public event WindowClosedEventHandler Closed;

        public bool CloseButtonVisible { get; set; }
        public bool IconVisible { get; set; }
        public ModalResult ModalResult { get; set; }

        public bool CaptionVisible
        {
            get { return captionVisible; }
            set
            {
                captionVisible = value;
                Layout(0, 0);
            }
        }

        protected internal override Margins ClientMargins => new Margins(2, captionVisible ? LayerHeight : 2, 2, 2);

        private Rectangle CloseBox => new Rectangle(Width - LayerHeight + 4, 4, LayerHeight - 8, LayerHeight - 8);

        /// <summary>Centres the window on its parent's client area, or on the screen.</summary>
        public void Center()
        {
            int w = Parent == null ? Manager.ScreenWidth : Parent.ClientWidth;
            int h = Parent == null ? Manager.ScreenHeight : Parent.ClientHeight;
            SetPosition((w - Width) / 2, (h - Height) / 2);
        }

        /// <summary>Asks Closing; unless cancelled, hides the window, raises Closed and drops it when Closed asks to dispose it.</summary>
        public virtual void Close()
        {
            WindowClosingEventArgs closing = new WindowClosingEventArgs();
            Closing?.Invoke(this, closing);
            if (closing.Cancel)
            {
                return;
            }
            Visible = false;
            WindowClosedEventArgs closed = new WindowClosedEventArgs();
            Closed?.Invoke(this, closed);
            if (closed.Dispose)
            {
                Detach();
            }
        }

        protected internal override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButton.Left || (CloseButtonVisible && captionVisible && CloseBox.Contains(e.Position)))
            {
                return;
            }
            resizing = Resizable && e.Position.X >= Width - Grip && e.Position.Y >= Height - Grip;
            moving = !resizing && Movable && captionVisible && e.Position.Y < LayerHeight;
            Rectangle rect = AbsoluteRect;
            dragStart = new Point(rect.X + e.Position.X, rect.Y + e.Position.Y);
            dragBounds = ControlRect;
        }

        protected internal override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Rectangle rect = AbsoluteRect;
            int dx = rect.X + e.Position.X - dragStart.X, dy = rect.Y + e.Position.Y - dragStart.Y;
            if (moving)
            {
                MoveEventArgs move = new MoveEventArgs(dragBounds.X + dx, dragBounds.Y + dy, Left, Top);
                OnValidateMove(move);
                SetPosition(move.Left, move.Top);
            }
            else if (resizing)
            {
                SetSize(System.Math.Max(Grip * 4, dragBounds.Width + dx), System.Math.Max(ClientMargins.Top + Grip, dragBounds.Height + dy));
            }
        }

        protected internal override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (moving)
            {
                moving = false;
                OnMoveEnd(new EventArgs());
            }
            if (resizing)
            {
                resizing = false;
                OnResizeEnd(new EventArgs());
            }
        }

        protected internal override void OnClick(EventArgs e)
        {
            MouseEventArgs mouse = e as MouseEventArgs;
            if (mouse != null && mouse.Button == MouseButton.Left && CloseButtonVisible && captionVisible && CloseBox.Contains(mouse.Position))
            {
                Close();
                return;
            }
            base.OnClick(e);
        }

        protected internal override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            base.DrawControl(renderer, rect, gameTime);
            if (!captionVisible)
            {
                return;
            }
            float opacity = Opacity;
            Rectangle caption = new Rectangle(rect.X, rect.Y, rect.Width, LayerHeight);
            renderer.Fill(caption, new Color(30, 50, 80) * opacity);
            int x = rect.X + 6;
            if (IconVisible)
            {
                renderer.Fill(new Rectangle(x, rect.Y + 6, LayerHeight - 12, LayerHeight - 12), Color * opacity);
                x += LayerHeight - 6;
            }
            renderer.DrawText(Text, new Rectangle(x, rect.Y, rect.Right - x - LayerHeight, LayerHeight), TextColor * opacity, Alignment.MiddleLeft);
            if (CloseButtonVisible)
            {
                Rectangle box = CloseBox;
                box.Offset(rect.X, rect.Y);
                renderer.Border(box, Color * opacity);
                renderer.DrawText("x", box, TextColor * opacity, Alignment.MiddleCenter);
            }
        }
    }

    public class Dialog : Window
    {
        public Dialog(Manager manager) : base(manager)
        {
            TopPanel = new Panel(manager) { Anchor = Anchors.Left | Anchors.Top | Anchors.Right };
            TopPanel.SetSize(ClientWidth, 64);
            BottomPanel = new Panel(manager) { Anchor = Anchors.Left | Anchors.Right | Anchors.Bottom };
            BottomPanel.SetBounds(0, ClientHeight - 48, ClientWidth, 48);
            Add(TopPanel);
            Add(BottomPanel);
        }

        public Panel TopPanel { get; private set; }
        public Panel BottomPanel { get; private set; }

        /// <summary>Takes the focus when the dialog is set up, so Enter presses it.</summary>
        public Control DefaultControl { get; set; }

        public override void Init()
        {
            base.Init();
            if (DefaultControl != null)
            {
                DefaultControl.Focused = true;
            }
        }
    }
}
