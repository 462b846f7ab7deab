/*
 * A base for game windows on the shared GUI manager that collapse to a caption strip instead of
 * closing, can dock to an edge of the screen or of their parent, and keep separate collapsed and
 * expanded rectangles. Init attaches the closing, double-click, manager-closing and resize
 * handlers, lets the subclass build its controls, then restores bounds, dock and collapsed state
 * from host.GameSettings.WindowSettings under the window's Name. Each finished move or resize
 * re-docks and stores ControlRect into the rectangle for the current state. When the manager
 * raises an uncancelled WindowClosing, the settings are saved and the handlers Init attached are
 * detached.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TomShane.Neoforce.Controls;
using Microsoft.Xna.Framework.Input;

using HuntercoinNetGame.Entity;

namespace HuntercoinNetGame.Windows
{
    public abstract class GUIWindow : Window
    {
        #region Properties

        /// <summary>
        /// Supplies GameSettings for saving and restoring, and the game window whose
        /// ClientSizeChanged is watched when there is no parent.
        /// </summary>
        protected MainGame host;
        /// <summary>
        /// Docks is the type of the Dock value kept in each saved window setting.
        /// </summary>
        [Serializable]
        public enum Docks { None, Left, Top, Right, Bottom, Fill };


        /// <summary>
        /// saveDimensions writes ControlRect into one of these two according to _Collapsed;
        /// Collapse and Expand read the matching one back.
        /// </summary>
        Rectangle _ExpandedSize;
        Rectangle _CollapsedSize;
        bool _Collapsed;

        Docks _Dock;

        #endregion



        /// <summary>
        /// Starts expanded and undocked, with both rectangles empty until Init restores them or
        /// saveDimensions records ControlRect.
        /// </summary>
        public GUIWindow(MainGame host)
            : base(MainGame.GuiManager)
        {
            this.host = host;
            SetCollapsed(false);
            SetDock(Docks.None);
        }

        #region Propiedades auxiliares
        public Rectangle GetCollapsedBounds()
        {
            return _CollapsedSize;
        }
        public void SetCollapsedBounds(Rectangle value)
        {

            _CollapsedSize = value;
        }

        public Rectangle GetExpandedBounds()
        {
            return _ExpandedSize;
        }
        public void SetExpandedBounds(Rectangle value)
        {
            _ExpandedSize = value;
        }


        public Boolean IsCollapsedState()
        {
            return _Collapsed;
        }
        /// <summary>
        /// Besides the constructor, only Collapse and Expand change this, so the flag matches the
        /// rectangle being applied.
        /// </summary>
        private void SetCollapsed(Boolean value)
        {

            _Collapsed = value;
        }

        public Docks GetDock()
        {
            return _Dock;
        }
        public void SetDock(Docks value)
        {
            _Dock = value;
        }
        #endregion
        #region Events

        /// <summary>
        /// Called from Init after the handlers are attached and before saved settings are applied,
        /// so ClientArea already holds the subclass's controls when Collapse hides it.
        /// </summary>
        protected abstract void CreateContent();

        void Close_WindowClosing(object sender, WindowClosingEventArgs e)
        {
            if (!e.Cancel)
            {
                host.GameSettings.SaveWindowSettings(this);

                //--Detach handlers
                this.Closing -= new WindowClosingEventHandler(Me_Closing);
                this.DoubleClick -= new TomShane.Neoforce.Controls.EventHandler(Me_DoubleClick);
                // These detaches mirror Init's attaches one for one, including the same branch on
                // Parent, so no handler stays on the manager or the game window.
                this.Manager.WindowClosing -= new WindowClosingEventHandler(Close_WindowClosing);
                // Init attached Graphics_DeviceReset to the client size or parent resize event.
                if (this.Parent == null)
                    host.Window.ClientSizeChanged -= new EventHandler<System.EventArgs>(Graphics_DeviceReset);
                else
                    this.Parent.Resize -= new ResizeEventHandler(Graphics_DeviceReset);
            }
        }

        /// <summary>
        /// On a collapsed window a double-click expands it; on an expanded one it calls Close, and
        /// Me_Closing cancels a Closing event and collapses instead.
        /// </summary>
        void Me_DoubleClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            if (IsCollapsedState())
            {
                Expand();
                return;
            }
            this.Close();
        }

        void Me_Closing(object sender, WindowClosingEventArgs e)
        {
            // Cancelling keeps the window in the manager; it only shrinks to its collapsed
            // rectangle.
            e.Cancel = true;
            Collapse();
        }

        protected override void OnResize(ResizeEventArgs e)
        {
            base.OnResize(e);
        }
        /// <summary>
        /// Re-docking first lets the docked edge override the dragged size, and the stored
        /// rectangle is the docked result.
        /// </summary>
        protected override void OnResizeEnd(TomShane.Neoforce.Controls.EventArgs e)
        {

            ApplyDocking();
            saveDimensions();
            base.OnResizeEnd(e);
        }


        protected override void OnMove(MoveEventArgs e)
        {
        }

        protected override void OnMoveEnd(TomShane.Neoforce.Controls.EventArgs e)
        {
            ApplyDocking();
            saveDimensions();
            base.OnMoveEnd(e);
        }


        protected override void OnValidateMove(MoveEventArgs e)
        {
            // Ensure the dialog stays in the game's viewport.
            e.Left = (int)MathHelper.Clamp(e.Left, 0, Manager.RenderTarget.Bounds.Width - ControlRect.Width);
            // For example, a 300 wide window in an 800 wide target gets Left clamped to 0 through
            // 500.
            e.Top = (int)MathHelper.Clamp(e.Top, 0, Manager.RenderTarget.Bounds.Height - ControlRect.Height);
            base.OnValidateMove(e);
        }

        #endregion
        #region Methods

        public override void Init()
        {

            this.Closing += new WindowClosingEventHandler(Me_Closing);
            this.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(Me_DoubleClick);
            // Every handler attached here is removed again in Close_WindowClosing.
            this.Manager.WindowClosing += new WindowClosingEventHandler(Close_WindowClosing);

            //--Resizes window if parent resizes
            if(this.Parent==null)
            {
                // A top-level window follows the game window's client size; a child follows its
                // parent's Resize.
                host.Window.ClientSizeChanged+= new EventHandler<System.EventArgs>(Graphics_DeviceReset);
            }
            else
            {
                this.Parent.Resize += new ResizeEventHandler(Graphics_DeviceReset);
            }

            CreateContent();

            HuntercoinSettings.WindowSetting w;
            // With no saved entry the rectangles stay empty until the final saveDimensions stores
            // ControlRect as the expanded bounds.
            if(host.GameSettings.WindowSettings.TryGetValue(this.Name, out w))
            {
                // Width and height are capped to the screen size while the position is kept, e.g.
                // a saved width of 1200 on a 1024 wide screen becomes 1024.
                SetCollapsedBounds(new Rectangle(w.CollapsedBound.X, w.CollapsedBound.Y, (int)MathHelper.Min(Manager.ScreenWidth, w.CollapsedBound.Width), (int)MathHelper.Min(Manager.ScreenHeight, w.CollapsedBound.Height)));       //Hay que coger el tamaño y la posición que indica el fichero de settings
                SetExpandedBounds(new Rectangle(w.ExpandedBound.X, w.ExpandedBound.Y, (int)MathHelper.Min(Manager.ScreenWidth, w.ExpandedBound.Width), (int)MathHelper.Min(Manager.ScreenHeight, w.ExpandedBound.Height)));         //Hay que coger el tamaño y la posición que indica el fichero de settings
                SetDock(w.Dock);
                if (w.IsCollapsed)
                {
                    Collapse();
                }
                else
                {
                    Expand();
                }
            }

            base.Init();

            // Records the rectangle as it stands after base.Init, so the state's bounds reflect
            // the actual window.
            saveDimensions();
        }





        /// <summary>
        /// On a client or parent resize the window re-docks to the new size, is pulled back inside
        /// the render target, and is redrawn.
        /// </summary>
        void Graphics_DeviceReset(object sender, System.EventArgs e)
        {
            ApplyDocking();
            KeepInsideRenderTarget();
            this.Refresh();
        }
        private void saveDimensions()
        {
            if(IsCollapsedState())
            {
                SetCollapsedBounds(this.ControlRect);
            }
            else
            {
                SetExpandedBounds(this.ControlRect);
            }
        }

        /// <summary>
        /// Position and size come from the collapsed rectangle, then docking may override them; the
        /// window is locked against moving and resizing and its client area hidden.
        /// </summary>
        public virtual void Collapse()
        {
            SetCollapsed(true);

            this.SetPosition(GetCollapsedBounds().Left, GetCollapsedBounds().Top);
            this.SetSize(GetCollapsedBounds().Width, GetCollapsedBounds().Height);
            ApplyDocking();
            CloseButtonVisible = false;
            this.Resizable = false;
            this.Movable = false;
            this.ClientArea.Visible = false;        //Figura invisible
        }
        public virtual void Expand()
        {
            SetCollapsed(false);

            this.SetPosition(GetExpandedBounds().Left, GetExpandedBounds().Top);
            this.Width = GetExpandedBounds().Width;
            this.Height = GetExpandedBounds().Height;
            ApplyDocking();
            // A window without a caption stays unmovable and unresizable and keeps no close button
            // after expanding.
            if (CaptionVisible)
            {
                CloseButtonVisible = true;
                this.Resizable = true;
                this.Movable = true;
            }
            this.ClientArea.Visible = true;         //Figura visible
            this.Invalidate();
        }

        /// <summary>
        /// Centres the expanded bounds in the rectangle; an expanded window moves there at once.
        /// </summary>
        public void CenterIn(Rectangle bounds)
        {
            Rectangle expanded = GetExpandedBounds();
            // Integer halves of the spare space, e.g. bounds (0, 0, 800, 600) and a 300x200 window
            // give (250, 200); a larger window gets a negative offset.
            Rectangle centred = new Rectangle(bounds.X + (bounds.Width - expanded.Width) / 2, bounds.Y + (bounds.Height - expanded.Height) / 2, expanded.Width, expanded.Height);
            SetExpandedBounds(centred);
            if (!IsCollapsedState())
            {
                this.SetPosition(centred.Left, centred.Top);
            }
        }

        internal void ApplyDocking()
        {
            // The reference area is the parent's client area, or the whole screen for a top-level
            // window.
            int w = (this.Parent==null)?this.Manager.ScreenWidth:this.Parent.ClientWidth;
            int h = (this.Parent==null)?this.Manager.ScreenHeight:this.Parent.ClientHeight;

            switch (GetDock())
            {
                case Docks.Left:
                    this.Top = 0;
                    this.Left = 0;

                    // Setting the maximum with the size stops later resizing past the docked edge.
                    // The maximum is set first so the new size is not capped by an older one.
                    this.MaximumHeight = h;
                    this.Height = h;
                    break;
                case Docks.Top:
                    this.Top = 0;
                    this.Left = 0;

                    this.MaximumWidth = w;
                    this.Width = w;
                    break;
                case Docks.Right:
                    this.Top = 0;
                    // Right and Bottom keep the current width or height, e.g. w = 1024 and Width =
                    // 300 give Left = 724.
                    this.Left = w - this.Width;

                    this.MaximumHeight = h;
                    this.Height = h;
                    break;
                case Docks.Bottom:
                    this.Top = h - this.Height;
                    this.Left = 0;

                    this.MaximumWidth = w;
                    this.Width = w;
                    break;
                case Docks.Fill:
                    this.Top = 0;
                    this.Left = 0;

                    this.MaximumWidth = w;
                    this.Width = w;
                    this.MaximumHeight = h;
                    this.Height = h;
                    break;
                // An undocked window keeps its position and size.
                case Docks.None:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mantiene la ventana entera dentro del área de dibujo
        /// </summary>
        public void KeepInsideRenderTarget()
        {
            if (this.Left < 0)
            {
                this.Left = 0;
            }
            if (this.Top < 0)
            {
                this.Top = 0;
            }
            // Negative when the right edge sticks out, e.g. an 800 wide target with Left 600 and
            // Width 300 gives -100 and moves Left to 500.
            int tmpRight = this.Manager.RenderTarget.Bounds.Width - (this.Left + this.Width);
            if (tmpRight < 0)
            {
                this.Left += tmpRight;
            }
            int tmpBottom = this.Manager.RenderTarget.Bounds.Height - (this.Top + this.Height);
            if (tmpBottom < 0)
            {
                this.Top += tmpBottom;
            }
            // Stores the corrected position so a later Collapse or Expand does not bring the old
            // one back.
            saveDimensions();
        }


        #region Funciones estáticas
        public static int GetBottomEdge(Control control)                     //No hay que incluir los márgenes superior e izquierdo en esta propiedad, y para nada tienen que ser relativos al padre.
        {
            // For example Top 10, Height 20 and a bottom margin of 4 give 34.
            return control.Top + control.Height + control.Margins.Bottom;
        }
        public static int GetRightEdge(Control control)                      //No hay que incluir los márgenes superior e izquierdo en esta propiedad, y para nada tienen que ser relativos al padre.
        {
            return control.Left + control.Width + control.Margins.Right;
        }
        #endregion
        #endregion
    }
}
