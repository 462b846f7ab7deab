// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.GameWindow): the game's WinForms form. Handle is the
// form's handle (Form.FromHandle gives the form back); the form shows the back buffer after each Draw.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        private readonly GameForm form;

        internal GameWindow(GameForm form)
        {
            this.form = form;
            form.ClientSizeChanged += (sender, e) =>
            {
                if (!form.ChangingDevice)
                {
                    BackBufferFollowsSize?.Invoke();
                    ClientSizeChanged?.Invoke(this, EventArgs.Empty);
                }
            };
            // Minimizing and restoring keep the client size under Mono; XNA reports them as size changes too.
            FormWindowState state = form.WindowState;
            form.Resize += (sender, e) =>
            {
                if (form.WindowState != state)
                {
                    state = form.WindowState;
                    ClientSizeChanged?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public IntPtr Handle => form.Handle;

        /// <summary>The client area in screen coordinates.</summary>
        public Rectangle ClientBounds
        {
            get
            {
                System.Drawing.Rectangle bounds = form.RectangleToScreen(form.ClientRectangle);
                return new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        public bool AllowUserResizing
        {
            get { return form.FormBorderStyle == FormBorderStyle.Sizable; }
            set
            {
                form.FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                form.MaximizeBox = value;
            }
        }

        public string Title
        {
            get { return form.Text; }
            set { form.Text = value; }
        }

        /// <summary>Raised when the user (or the window manager) changes the client size or minimizes or restores the window, not when the device sets the size.</summary>
        public event EventHandler<EventArgs> ClientSizeChanged;

        /// <summary>The GraphicsDeviceManager's resize of the back buffer, run before ClientSizeChanged.</summary>
        internal Action BackBufferFollowsSize { get; set; }
    }

    /// <summary>The window's form: it paints the last presented frame, scaled to the client area.</summary>
    internal sealed class GameForm : Form
    {
        private Bitmap frame;

        /// <summary>Set while the GraphicsDeviceManager sizes the window itself.</summary>
        public bool ChangingDevice { get; set; }

        public GameForm()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Opaque, true);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;
            BackColor = System.Drawing.Color.Black;
        }

        /// <summary>Shows the pixels (drawn opaque) at the next paint.</summary>
        public void Present(Graphics.Texture2D backBuffer)
        {
            Bitmap old = frame;
            frame = Graphics.Texture2D.ToBitmap(backBuffer.Pixels, backBuffer.Width, backBuffer.Height, true);
            old?.Dispose();
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData) => true;

        protected override void OnPaint(PaintEventArgs e)
        {
            if (frame == null)
            {
                e.Graphics.Clear(System.Drawing.Color.Black);
                return;
            }
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(frame, ClientRectangle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                frame?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
