// Stand-in for Neoforce Controls (TomShane.Neoforce.Controls): the simple controls the game uses
// (Panel, SideBar, GroupPanel, Button with its Glyph, Label, ImageBox, ToolTip, ContextMenu with its
// MenuItems), each drawn in the plain look.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TomShane.Neoforce.Controls
{
    public class Panel : Container
    {
        public Panel(Manager manager) : base(manager)
        {
        }
    }

    public class SideBar : Panel
    {
        public SideBar(Manager manager) : base(manager)
        {
        }
    }

    /// <summary>A framed container with its text on the top edge.</summary>
    public class GroupPanel : Container
    {
        public GroupPanel(Manager manager) : base(manager)
        {
            BackColor = Color.Transparent;
        }

        protected internal override Margins ClientMargins => new Margins(2, 18, 2, 2);

        protected internal override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            renderer.Border(new Rectangle(rect.X, rect.Y + 8, rect.Width, rect.Height - 8), Color * Opacity);
            renderer.DrawText(Text, new Rectangle(rect.X + 6, rect.Y, rect.Width - 12, 16), TextColor * Opacity, Alignment.MiddleLeft);
        }
    }

    public class Glyph
    {
        public Texture2D Image;
        public SizeMode SizeMode;
        public Color Color = Color.White;

        public Glyph(Texture2D image)
        {
            Image = image;
        }
    }

    /// <summary>Clicked with the left button or Enter/Space when focused. A push button toggles Pushed before Click; a ModalResult closes its window with that result.</summary>
    public class Button : Control
    {
        public Button(Manager manager) : base(manager)
        {
            SetSize(72, 24);
            DoubleClicks = false;
            BackColor = new Color(60, 60, 60);
        }

        public Glyph Glyph { get; set; }
        public ButtonMode Mode { get; set; }
        public bool Pushed { get; set; }
        public ModalResult ModalResult { get; set; }

        protected internal override void OnClick(EventArgs e)
        {
            MouseEventArgs mouse = e as MouseEventArgs;
            if (mouse != null && mouse.Button != MouseButton.Left)
            {
                return;
            }
            if (Mode == ButtonMode.PushButton)
            {
                Pushed = !Pushed;
            }
            base.OnClick(e);
            Control window = Parent;
            while (window != null && !(window is Window))
            {
                window = window.Parent;
            }
            if (ModalResult != ModalResult.None && window != null)
            {
                ((Window)window).ModalResult = ModalResult;
                ((Window)window).Close();
            }
        }

        protected internal override void OnKeyPress(KeyEventArgs e)
        {
            if (e.Key == Keys.Enter || e.Key == Keys.Space)
            {
                e.Handled = true;
                OnClick(e);
            }
        }

        protected internal override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            float opacity = Opacity;
            Color fill = Pushed || Manager.Pressed == this ? new Color(25, 25, 25) : Hovered ? new Color(85, 85, 85) : BackColor;
            renderer.Fill(rect, fill * opacity);
            renderer.Border(rect, (Focused ? TextColor : Color) * opacity);
            if (Glyph != null && Glyph.Image != null)
            {
                Rectangle image = Glyph.SizeMode == SizeMode.Stretched
                    ? new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4)
                    : new Rectangle(rect.Center.X - Glyph.Image.Width / 2, rect.Center.Y - Glyph.Image.Height / 2, Glyph.Image.Width, Glyph.Image.Height);
                renderer.Draw(Glyph.Image, image, Glyph.Color * opacity);
            }
            renderer.DrawText(Text, rect, TextColor * opacity, Alignment.MiddleCenter);
        }
    }

    /// <summary>Text only; takes no input.</summary>
    public class Label : Control
    {
        public Label(Manager manager) : base(manager)
        {
            SetSize(64, 16);
            Passive = true;
            CanFocus = false;
            Alignment = Alignment.MiddleLeft;
        }

        public Alignment Alignment { get; set; }

        protected internal override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            renderer.DrawText(Text, rect, TextColor * Opacity, Alignment);
        }
    }

    public class ImageBox : Control
    {
        public ImageBox(Manager manager) : base(manager)
        {
        }

        public Texture2D Image { get; set; }
        public SizeMode SizeMode { get; set; }

        protected internal override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            if (Image != null)
            {
                renderer.Draw(Image, SizeMode == SizeMode.Stretched ? rect : new Rectangle(rect.X, rect.Y, Image.Width, Image.Height), Color.White * Opacity);
            }
        }
    }

    /// <summary>Shown by the manager beside the pointer while its control is hovered.</summary>
    public class ToolTip : Control
    {
        public ToolTip(Manager manager) : base(manager)
        {
            Passive = true;
            CanFocus = false;
            BackColor = new Color(255, 255, 210);
            Color = Color.Black;
        }

        protected internal override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            base.DrawControl(renderer, rect, gameTime);
            renderer.DrawText(Text, rect, Color.Black, Alignment.MiddleCenter);
        }
    }

    public class MenuItem
    {
        public string Text;

        public MenuItem(string text)
        {
            Text = text;
        }

        public event EventHandler Click;

        internal void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }
    }

    /// <summary>Opened by the manager at the pointer on a right click over its control; a click on an item raises its Click and closes the menu.</summary>
    public class ContextMenu : Control
    {
        private const int ItemHeight = 20;

        public ContextMenu(Manager manager) : base(manager)
        {
            CanFocus = false;
        }

        public List<MenuItem> Items { get; } = new List<MenuItem>();

        internal void Show(Point position)
        {
            int width = Items.Select(i => (int)Manager.Skin.Font.MeasureString(i.Text).X).DefaultIfEmpty(0).Max() + 16;
            SetBounds(position.X, position.Y, width, Items.Count * ItemHeight + 4);
            Visible = true;
            Manager.Add(this);
        }

        internal void Hide()
        {
            Visible = false;
            Detach();
        }

        protected internal override void OnClick(EventArgs e)
        {
            int index = (((MouseEventArgs)e).Position.Y - 2) / ItemHeight;
            Hide();
            if (index >= 0 && index < Items.Count)
            {
                Items[index].OnClick(new EventArgs());
            }
        }

        protected internal override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
        {
            base.DrawControl(renderer, rect, gameTime);
            for (int i = 0; i < Items.Count; i++)
            {
                renderer.DrawText(Items[i].Text, new Rectangle(rect.X + 8, rect.Y + 2 + i * ItemHeight, rect.Width - 16, ItemHeight), TextColor, Alignment.MiddleLeft);
            }
        }
    }
}
