/*
 * Supplies menu and label controls that share one look. ContextMenuStrip installs
 * ContextMenuStripRenderer, which draws a ToolStripSplitMenuItem as a main part plus a square
 * arrow part on the right. To do so it reads the ItemSelected and ItemEnabled state that the item
 * updates from mouse movement. ToolStripMenuItem swaps between the "None" and "MenuCheck" icons as
 * Checked changes. HelpIcon is a fixed-size label that opens a DropDownFormHelp for its PageName
 * on mouse down, and two ControlDesigner subclasses strip chosen properties from the designer's
 * property list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Collections.Generic;

namespace ValleLia.Forms.Controls
{
    public class ContextMenuStrip : System.Windows.Forms.ContextMenuStrip
    {

        public ContextMenuStrip()
            :base()
        {
            // If any setup step throws, the strip is disposed before the exception is rethrown, so
            // a half-built component does not stay alive; the other constructors here follow the
            // same pattern.
            try
            {
                this.Renderer = new ContextMenuStripRenderer();
                // The logical 16x16 icon size is passed through Application.DpiHelper.ToDevice
                // before it becomes the scaling size for item images.
                this.ImageScalingSize = Application.DpiHelper.ToDevice( new Size( 16, 16 ) );
            }
            catch
            {
                this.Dispose( true );
                throw;
            }
        }
    }

    public class ToolStripMenuItem : System.Windows.Forms.ToolStripMenuItem
    {

        public ToolStripMenuItem()
            : base()
        {
            try
            {
                // Every item starts with the "None" icon, which OnCheckedChanged treats as the
                // unchecked image.
                this.Image = Application.Images.GetSmallIcon( "None" );
                this.commandTargetForm = null;

            }
            catch
            {
                this.Dispose( true );
                throw;
            }
        }

        /// <summary>
        /// Only stored and returned here; nothing in this class reads it.
        /// </summary>
        System.Windows.Forms.Form commandTargetForm;
        public System.Windows.Forms.Form CommandTargetForm
        {
            get
            {
                return this.commandTargetForm;
            }
            set
            {
                this.commandTargetForm = value;
            }
        }

        /// <summary>
        /// Image == compares references, so the icon is swapped only when the current image is the
        /// very object GetSmallIcon returns, or is null; any other image set by the caller is kept
        /// through check changes.
        /// </summary>
        protected override void OnCheckedChanged( EventArgs e )
        {
            base.OnCheckedChanged( e );

            // チェック
            if( Checked == true &&
                ( this.Image == Application.Images.GetSmallIcon( "None" ) || this.Image == null ) )
            {
                this.Image = Application.Images.GetSmallIcon( "MenuCheck" );
            }
            // チェックを外した
            if( Checked == false &&
                ( this.Image == Application.Images.GetSmallIcon( "MenuCheck" ) || this.Image == null ) )
            {
                this.Image = Application.Images.GetSmallIcon( "None" );
            }
            GC.KeepAlive( this );
        }
    }

    public class ToolStripSplitMenuItem : ToolStripMenuItem
    {
        /// <summary>
        /// True while the pointer is over the main part rather than the arrow square; set only by
        /// OnMouseMove and cleared by OnMouseLeave.
        /// </summary>
        private bool itemSelected;
        /// <summary>
        /// Separate from Enabled: the item can stay enabled, keeping its arrow part usable, while
        /// its main part is shown greyed and ignores clicks.
        /// </summary>
        private bool itemEnabled;

        public ToolStripSplitMenuItem()
            : base()
        {
            try {
                this.itemEnabled = true;
            }
            catch
            {
                this.Dispose( true );
                throw;
            }
        }

        public bool ItemSelected
        {
            get
            {
                return this.itemSelected;
            }
        }

        public bool ItemEnabled
        {
            get
            {
                return this.itemEnabled;
            }
            set
            {
                this.itemEnabled = value;
            }
        }

        /// <summary>
        /// The click closes the owning drop-down and raises Click only when the pointer was over
        /// the main part and ItemEnabled is true; otherwise the click is swallowed and the menu
        /// stays open.
        /// </summary>
        protected override void OnClick( EventArgs e )
        {
            if( this.itemSelected == true && this.itemEnabled == true )
            {
                ToolStripDropDownMenu menu = this.Owner as ToolStripDropDownMenu;
                if( menu != null )
                {
                    menu.Close( ToolStripDropDownCloseReason.ItemClicked );
                }

                base.OnClick( e );
            }
        }

        /// <summary>
        /// The main part is the item's width minus a square as wide as its height. For a 200x22
        /// item that is x 0 to 177, so a pointer at x=185 is over the arrow square and ItemSelected
        /// becomes false.
        /// </summary>
        protected override void OnMouseMove( MouseEventArgs e )
        {
            Size size = this.Size;
            Rectangle bounds = new Rectangle( Point.Empty, size );
            bounds.Width -= bounds.Height;
            Point location = e.Location;
            bool b = bounds.Contains( location );
            // Repaints only when the hit state actually flips, so the split highlight follows the
            // pointer without redrawing on every move.
            if( this.itemSelected != b )
            {
                this.itemSelected = b;
                this.Invalidate();
            }
            base.OnMouseMove( e );
        }

        protected override void OnMouseLeave( EventArgs e )
        {
            if( this.itemSelected == true )
            {
                this.itemSelected = false;
            }
            base.OnMouseLeave( e );
        }
    }

    public class ContextMenuStripRenderer : ToolStripProfessionalRenderer
    {

        public ContextMenuStripRenderer()
            : base()
        {
        }

        /// <summary>
        /// Split items get two rectangles, the main part and the arrow square. With a border width
        /// of 2 and a 200x22 item, width is -2-2-22 = -26. itemRect is then x=2, width 174, right
        /// edge 176. splitRect starts at x=178 and is 20 wide, and both are 21 high. Other items
        /// use the professional renderer unchanged.
        /// </summary>
        protected override void OnRenderMenuItemBackground( ToolStripItemRenderEventArgs e )
        {
            if ( e.Item is ToolStripSplitMenuItem item )
            {
                int _round = SystemInformation.Border3DSize.Width;
                Rectangle itemRect = new Rectangle();
                Rectangle splitRect = new Rectangle();
                itemRect.X = _round;
                itemRect.Y = 0;
                int width = -2 - _round - item.Height;
                itemRect.Width = item.Width + width;
                itemRect.Height = item.Height - 1;
                splitRect.X = itemRect.Right + 2;
                splitRect.Y = 0;
                splitRect.Width = item.Height - _round;
                splitRect.Height = item.Height - 1;
                if ( item.Selected == true )
                {
                    Pen pen = new Pen( ColorTable.MenuItemBorder );
                    // The main part gets a border only when the pointer is on it or the item is
                    // disabled; the arrow square is always outlined while the item is selected.
                    if ( item.ItemSelected == true || item.Enabled == false )
                    {
                        e.Graphics.DrawRectangle( pen, itemRect );
                    }
                    e.Graphics.DrawRectangle( pen, splitRect );
                    pen.Dispose();
                    if ( item.Enabled == true )
                    {
                        // The fill is shrunk by one pixel on the left and top edges so it sits
                        // inside the border lines drawn above.
                        itemRect.X += 1;
                        itemRect.Y += 1;
                        itemRect.Width -= 1;
                        itemRect.Height -= 1;
                        splitRect.X += 1;
                        splitRect.Y += 1;
                        splitRect.Width -= 1;
                        splitRect.Height -= 1;
                        Color color = new Color();
                        // When the theme's selected gradient has equal ends, that single colour is
                        // used; otherwise the flat MenuItemSelected colour is used, so no gradient
                        // is ever painted.
                        if( ColorTable.MenuItemSelectedGradientBegin == ColorTable.MenuItemSelectedGradientEnd )
                        {
                            color = ColorTable.MenuItemSelectedGradientBegin;
                        }
                        else
                        {
                            color = ColorTable.MenuItemSelected;
                        }
                        using ( var brush = new SolidBrush( color ) )
                        {
                            // The main part is filled only when it is hovered and ItemEnabled is
                            // true; the arrow square is filled whenever the enabled item is
                            // selected.
                            if( item.ItemSelected == true && item.ItemEnabled == true )
                            {
                                e.Graphics.FillRectangle( brush, itemRect );
                            }
                            e.Graphics.FillRectangle( brush, splitRect );
                        }
                    }
                }
                else
                {
                    // When not selected, only a vertical divider is drawn one pixel right of the
                    // main part. In the 200x22 example it runs at x=177 from y=1 to y=20.
                    Pen pen = new Pen( ColorTable.SeparatorDark );
                    int h3 = itemRect.Bottom - 1;
                    int h1 = itemRect.Right + 1;
                    int h4 = itemRect.Top + 1;
                    int h2 = itemRect.Right + 1;
                    e.Graphics.DrawLine( pen, h2, h4, h1, h3 );
                    pen.Dispose();
                }
            }
            else
            {
                base.OnRenderMenuItemBackground( e );
            }
        }

        protected override void OnRenderItemText( ToolStripItemTextRenderEventArgs e )
        {
            if ( e.Item is ToolStripSplitMenuItem item )
            {
                // A split item that is enabled but has ItemEnabled false draws its text in
                // GrayText.
                if( item.Enabled == true && item.ItemEnabled == false )
                {
                    Color color = e.TextColor;
                    e.TextColor = SystemColors.GrayText;
                    base.OnRenderItemText( e );
                    // The caller's colour is put back on the shared event args after drawing, so
                    // later handlers see the original TextColor.
                    e.TextColor = color;
                }
                else
                {
                    base.OnRenderItemText( e );
                }
            }
            else
            {
                base.OnRenderItemText( e );
            }
        }

        protected override void OnRenderItemImage( ToolStripItemImageRenderEventArgs e )
        {
            if ( e.Item is ToolStripSplitMenuItem item )
            {
                // The same enabled-but-ItemEnabled-false case draws a disabled-looking image at
                // the image rectangle's corner on the menu background colour.
                if( item.Enabled == true && item.ItemEnabled == false )
                {
                    Color color = SystemColors.Menu;
                    System.Windows.Forms.ControlPaint.DrawImageDisabled( e.Graphics, e.Image, e.ImageRectangle.X, e.ImageRectangle.Y, color );
                }
                else
                {
                    base.OnRenderItemImage( e );
                }
            }
            else
            {
                base.OnRenderItemImage( e );
            }
        }

        /// <summary>
        /// Applies to every item's arrow. It ignores e.ArrowRectangle and e.ArrowColor and draws a
        /// right-pointing triangle in MenuText colour near the item's right edge.
        /// </summary>
        protected override void OnRenderArrow( ToolStripArrowRenderEventArgs e )
        {
            int _round = SystemInformation.Border3DSize.Width;
            Rectangle _area = new Rectangle();
            _area.X = _round;
            _area.Y = _round;
            int roundType	= _round * 2;
            _area.Width = e.Item.Width - roundType;
            _area.Height = e.Item.Height - roundType;
            // For a 200x22 item with border 2, the area is 196x18 at (2,2), so width is 9, x is
            // 189 and y is 11. If ToDevice left 2 and 9 unchanged, the tip would be at (191,11),
            // and the back corners at (187,7) and (187,15).
            int width	= _area.Height / 2;
            int x		= _area.Right - width;
            int x1		= Application.DpiHelper.ToDevice( 2 ) + x;
            int height	= _area.Height / 2;
            int y		= _area.Y + height;
            int width2	= (Application.DpiHelper.ToDevice( 9 ) - 1) / 2;
            Point[] point = new Point[3];
            Point point11	= new Point( x1, y );
            point[0]	= point11;
            int x2		= x1 - width2;
            Point point6	= new Point( x2, y - width2 );
            point[1]	= point6;
            Point point8	= new Point( x2, width2 + y );
            point[2]	= point8;
            Color color		= SystemColors.MenuText;
            ControlPaint.FillPolygon( e.Graphics, point, color );
        }
    }

    // ControlDesignerが一部のプロパティを触れなくするようにした
    // https://msdn.microsoft.com/ja-jp/library/8hd1e0zd(v=vs.110).aspx
    public class HelpIconDesigner : ControlDesigner
    {
        protected override void PostFilterProperties( System.Collections.IDictionary Properties )
        {
            base.PostFilterProperties( Properties );
            // ControlDesignerクラスに定義されているプロパティをデザイナから表示されなくすることができる。
            // ここで、BaseClassに置いて表示させたくないメンバーを取り除いている。
            Properties.Remove( "AutoSize" );
            // These removals hide the label's image, text, font and layout settings, which
            // HelpIcon fixes in code, from the designer's property grid.
            Properties.Remove( "Image" );
            Properties.Remove( "ImageAlign" );
            Properties.Remove( "ImageIndex" );
            Properties.Remove( "ImageKey" );
            Properties.Remove( "ImageList" );
            Properties.Remove( "Text" );
            Properties.Remove( "TextAlign" );
            Properties.Remove( "Font" );
            Properties.Remove( "RightToLeft" );
            Properties.Remove( "Cursor" );
            GC.KeepAlive( this );
        }
    }

    [Designer( typeof( HelpIconDesigner ) )]
    public class HelpIcon : Label
    {
        private string pageName;
        private bool enabledBrowser;

        public HelpIcon()
            : base()
        {
            try
            {
                // An empty page name disables the pop-up, because OnMouseDown returns early when
                // the name is empty.
                this.pageName = string.Empty;

                if ( Application.SmallImages != null )
                {
                    string helpKey = "Help";
                    this.Image = Application.SmallImages[helpKey];
                }
                else
                {// 想定したデザイナ環境無しで描画させない為にイメージを読み込む
                    this.Image = Application.CreateSmallImageForDesigner( "Help" );
                }

                // Without a cursor table the label keeps its default cursor.
                if( Application.Cursors != null )
                {
                    string helpKey = "Help";
                    this.Cursor = Application.Cursors[helpKey];
                }

                // The size is pinned to 16x16, and the AutoSize override below keeps Label's
                // auto-sizing from changing it.
                this.Size = new Size(16, 16);

                GC.KeepAlive( this );

            }
            catch
            {
                this.Dispose( true );
                throw;
            }
        }

        [Browsable( true )]
        [DefaultValue( "" )]
        [Category( "HelpIcon" )]
        [Description( "ヘルプのページ名。" )]
        public string PageName
        {
            get
            {
                return this.pageName;
            }
            set
            {
                this.pageName = value;
            }
        }

        [Browsable( true )]
        [DefaultValue( typeof( Boolean ), "False" )]
        [Category( "HelpIcon" )]
        [Description( "ブラウザ部分が触れるか" )]
        public bool EnabledBrowser
        {
            get
            {
                return this.enabledBrowser;
            }
            set
            {
                this.enabledBrowser = value;
            }
        }

        /// <summary>
        /// Always reports false, and the setter discards the value, so the fixed icon size cannot
        /// be switched to automatic sizing.
        /// </summary>
        public override bool AutoSize
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// The base handler is not called, so MouseDown subscribers are not notified.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e )
        {
            if ( string.IsNullOrEmpty(this.pageName) == true )
            {
                GC.KeepAlive( this );
                return;
            }
            DropDownFormHelp form = new DropDownFormHelp();
            form.PageName = this.pageName;
            form.EnabledBrowser = this.enabledBrowser;

            Size size = form.Size;
            // Parent must be set here, because the label's bounds are converted to screen
            // coordinates through it.
            Rectangle bounds = this.Parent.RectangleToScreen( this.Bounds );
            // GetDropDownBounds places the pop-up form relative to the label's screen rectangle,
            // using the form's own size.
            Rectangle rect = ControlPaint.GetDropDownBounds( bounds, size );
            form.Bounds = rect;
            // The label is passed as the owner of the shown form.
            form.Show( this );
        }

        protected override void OnLayout( LayoutEventArgs e )
        {
            // ファイル名の表示
            if (Application.get_Debug("ヒントファイル名の表示") == true &&
                string.IsNullOrEmpty( this.PageName ) == false )
            {
                string hintFileExtension = ".html";
                Application.ToolTip.Set(
                    this,
                    "",
                    this.PageName + hintFileExtension,
                    0);
            }
            GC.KeepAlive( this );
        }
    }
    
    /// <summary>
    /// Hides four properties from the designer's property grid, in the same way as
    /// HelpIconDesigner.
    /// </summary>
    public class FilenameFormatItemModifiablePanelDesigner : ControlDesigner
    {
        protected override void PostFilterProperties( System.Collections.IDictionary properties )
        {
            base.PostFilterProperties( properties );
            properties.Remove( "Item" );
            properties.Remove( "LinkItems" );
            properties.Remove( "FormatItems" );
            properties.Remove( "Font" );
            GC.KeepAlive( this );
        }
    }
}
