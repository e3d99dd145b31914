/*
 * Draws a collapsible panel with a gradient title bar, an open/closed icon, a title and an
 * optional subtitle block, and hosts one client control below the title. Clicking the title
 * toggles Switch, which swaps between the stored open height and a title-only height and shows or
 * hides the client. When EnableSizeChange is on, a 4-pixel strip at the bottom of an open panel
 * can be dragged: mouse down sets the sizing flag, mouse move applies the new height within
 * MinimumHeight and MaximumHeight (0 meaning no limit), and mouse up or leave ends the drag.
 * Padding reserves the title band and a bottom strip, and the height limits are derived from it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// caption付きスイッチパネル
	/// </summary>
	public class SwitchPanel : Panel
	{
		private string title;								//title
		private string subtitle;							//sub title
		private string imgKey;								//イメージキー
		private Control clientPanel;						//内部コントロール
		private bool enableSizeChange;						//高さ変更を有効にするか
		private bool openSwitch;							//開閉スイッチ
		/// <summary>
		/// 0 means no lower limit wherever this is checked.
		/// </summary>
		private int minimumHeight;							//最小高さ
		/// <summary>
		/// 0 means no upper limit, as OpenHeight, EnableSizeChange and the drag code treat it.
		/// </summary>
		private int maximumHeight;							//最大高さ
		/// <summary>
		/// Meaningful only while closed. While open, Height itself is the open height.
		/// </summary>
		private int openHeight;								//クローズ時の高さを保存
		/// <summary>
		/// Set by a press on the resize strip and cleared on mouse up or leave. OnMouseMove resizes
		/// only while it is true.
		/// </summary>
		private bool sizing;								//Size変更フラグ
		private const int edgeSize = 4;						//境界面サイズ
		private int titleMargin;							//タイトルの上下マージン

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SwitchPanel() : base()
		{
			titleMargin = 4;
			title = String.Empty;
			clientPanel = null;
			enableSizeChange = false;
			openSwitch = true;

			// Title band plus 5 pixels: with Font.Height 12 and margin 4 this is 16 + 5 = 21.
			minimumHeight = TitleSize + 5;
			maximumHeight = 0;

			sizing = false;

			// The top padding moves the client area below the title band, and the 1-pixel bottom
			// matches the border line OnPaint draws.
			Padding = new Padding(0, TitleSize, 0, 1);

			// Every size change repaints the whole panel, which OnPaint needs because the border
			// and the resize marker move with the height.
			ResizeRedraw = true;
		}

		/// <summary>
		/// タイトルサイズを取得する
		/// </summary>
		public int TitleSize
		{
			get
			{
				int xmap = titleMargin;

				// Computed on each call, so it follows the current Font.
				return Font.Height + xmap;
			}
		}

		/// <summary>
		/// タイトルの上下マージンを取得/設定する
		/// </summary>
		public int TitleMargin
		{
			get
			{
				return titleMargin;
			}
			set
			{
				titleMargin = value;
				// Height itself is not changed here; only the minimum and the padding follow the
				// new margin.
				minimumHeight = TitleSize + 5;

				Padding = new Padding(0, TitleSize, 0, 1);

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// イメージキーを取得/設定する
		/// </summary>
		public string ImgKey
		{
			get { return imgKey; }
			set { imgKey = value; }
		}

		/// <summary>
		/// タイトルを取得/設定する
		/// </summary>
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
				Invalidate();
			}
		}

		/// <summary>
		/// サブタイトルを取得/設定する
		/// </summary>
		public string SubTitle
		{
			get
			{
				return subtitle;
			}
			set
			{
				subtitle = value;
				Invalidate();
			}
		}

		/// <summary>
		/// 内部コントロールを取得/設定する
		/// </summary>
		public Control ClientPanel
		{
			get
			{
				return clientPanel;
			}
			set
			{
				int xheight;
				Padding xp;
				int pb;
				int pt;
				int height;
				Size xsize;

				Control xoldClientPanel = clientPanel;		//以前のパネル

				//以前のパネルを削除する
				if (xoldClientPanel != null)
					Controls.Remove(xoldClientPanel);		//objectを削除する（dispose()は呼ばれない）

				clientPanel = value;
				//高さはクライアントパネルの高さ＋Padding
				xp = Padding;
				// value must not be null, since its Height is read here.
				xheight = value.Height + xp.Bottom;
				// Example: TitleSize 16, bottom padding 1 and a 100-pixel client give 16 + 100 + 1
				// = 117.
				height = xp.Top + xheight;
				// A closed panel keeps its title-only height, so the result is stored for the next
				// open instead.
				if (Switch) 
					Height = height;
				else 
					openHeight = height;

				//MinimumSizeを最小高さとして設定する
				xsize = value.MinimumSize;
				// With no MinimumSize on the client, the full starting height becomes the lower
				// limit, so a drag cannot shrink the panel below it.
				if (xsize.Height == 0) 
					MinimumHeight = height;
				else 
				{
					xp = Padding;
					xp = Padding;
					pb = xp.Bottom;
					pt = xp.Top;
					MinimumHeight = value.MinimumSize.Height + (pb + pt);
				}

				//MaximumSizeを最大高さとして設定する
				xsize = value.MaximumSize;
				// Without a client MaximumSize, MaximumHeight keeps its previous value.
				if (xsize.Height != 0) 
				{
					xsize = value.MaximumSize;
					xp = Padding;
					xp = Padding;
					pb = xp.Bottom;
					pt = xp.Top;
					MaximumHeight = xsize.Height + (pb + pt);
				}

				// A client set on a closed panel stays hidden until the panel opens.
				value.Visible = Switch;

				Controls.Add(value);

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 最大/最小高さを変更する機能を設定/取得する
		/// </summary>
		public bool EnableSizeChange
		{
			get 
			{ 
				return enableSizeChange; 
			}
			set 
			{
				Padding xp;

				//設定が異なれば
				if (enableSizeChange != value)
				{
					enableSizeChange = value;

					if(value)
					{
						// The bottom padding grows from 1 to 5 for the 4-pixel strip. Height and
						// the nonzero limits grow by edgeSize so the client area keeps its size,
						// e.g. 117 becomes 121.
						Padding = new Padding(0, TitleSize, 0, 5);				//padding変更
						Height += edgeSize;										//高さ 変更
						if (MinimumHeight != 0)
							MinimumHeight += edgeSize;							//最小高さ 変更
						if (MaximumHeight != 0)
							MaximumHeight += edgeSize;							//最大高さ 変更
					}
					else
					{
						xp = new Padding(0, TitleSize, 0, 1);
						Padding = xp;											//padding変更
						// Reverses the enable branch. Limits at 0 stay 0, because 0 means
						// unlimited.
						Height -= edgeSize;										//高さ 変更
						if (MinimumHeight != 0)
							MinimumHeight -= edgeSize;							//最小高さ 変更
						if (MaximumHeight != 0)
							MaximumHeight -= edgeSize;							//最大高さ 変更
					}
				}
			}
		}

		/// <summary>
		/// 開閉スイッチ
		/// </summary>
		public bool Switch
		{
			get
			{
				return openSwitch;
			}
			set
			{
				//設定が異なれば
				if (openSwitch != value)
				{
					openSwitch = value;

					if (value)
					{
						//スイッチONで
						Height = openHeight;									//OPENの時の高さ

						//クライアントパネルを表示する
						if(clientPanel != null)
						{
							clientPanel.Visible = true;
							// When the parent is a SwitchListPanel, this focus change does not
							// scroll it, because that class overrides ScrollToControl.
							clientPanel.Focus();
						}
					}
					else
					{
						Control xclientPanel = clientPanel;		//クライアントパネル

						//クライアントパネルを非表示にする
						if(xclientPanel != null)
							xclientPanel.Visible = false;

						//CLOSE時はタイトルのみ表示
						openHeight = Height;
						// Title band plus the 1-pixel border: with TitleSize 16 a closed panel is
						// 17 pixels high.
						Height = TitleSize + 1;
					}
				}
			}
		}

		/// <summary>
		/// 最小高さ
		/// </summary>
		public int MinimumHeight
		{
			get
			{
				return minimumHeight;
			}
			set
			{
				minimumHeight = value;
			}
		}

		/// <summary>
		/// 最大高さ
		/// </summary>
		public int MaximumHeight
		{
			get
			{
				return maximumHeight;
			}
			set
			{
				maximumHeight = value;
			}
		}

		/// <summary>
		/// 開いている時の高さを設定する
		/// </summary>
		public int OpenHeight
		{
			get
			{
				if (openSwitch)
					return Height;

				return openHeight;
			}
			set
			{
		
				// Out-of-range values are ignored, not clamped. With MinimumHeight 21 and
				// MaximumHeight 0, 10 is dropped and 300 is accepted.
				if (value > 0 && value >= MinimumHeight)
					if (MaximumHeight == 0 || value <= MaximumHeight)
						if (openSwitch)
							Height = value;
						else
							openHeight = value;
			}
		}

		/// <summary>
		/// 背景描画
		/// </summary>
		/// <param name="e">paintイベントarg</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			//なにもしない
		}

		/// <summary>
		/// paint
		/// </summary>
		/// <param name="e">描画イベント</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle xrecttitle, xrectimg, xrectd;
			LinearGradientBrush xbrush;

			int x;
			int y, xBasex, xBasey;

			//base描画
			base.OnPaint(e);

			//タイトル描画
			xrecttitle = new Rectangle();
			xrecttitle.X = ClientRectangle.Left;
			xrecttitle.Y = ClientRectangle.Top;
			xrecttitle.Width = ClientRectangle.Width;
			xrecttitle.Height = TitleSize;

			//文字列描画rect
			xrectd = new Rectangle();
			// The text starts 15 pixels in, leaving room for the icon drawn at X + 2.
			xrectd.X = xrecttitle.X + 15;
			xrectd.Y = xrecttitle.Y;
			xrectd.Width = xrecttitle.Right - xrectd.X;
			xrectd.Height = xrecttitle.Height;

			//タイトル背景gradient描画brush
			Color xendcolor = System.Windows.Forms.ControlPaint.Dark(SystemColors.ActiveCaption);
			Color xstartcolor = System.Windows.Forms.ControlPaint.Light(SystemColors.ActiveCaption);
			xbrush = new LinearGradientBrush(xrecttitle, xstartcolor, xendcolor, LinearGradientMode.Vertical);

			//タイトルを描画
			e.Graphics.FillRectangle(xbrush, xrecttitle);

			xbrush?.Dispose();

			//openスイッチ
			if(Switch)
			{
				Color xBackColor = SystemColors.Window;
				Color xForColor = SystemColors.WindowText;

				//- アイコンにする
				y = titleMargin / 2;

				// The icon sits half the title margin below the top and 2 pixels from the left.
				// The call used depends on Switch.
				xBasey = xrecttitle.Y + y;
				xBasex = xrecttitle.X + 2;

				ControlPaint.DrawMinusBoxIcon(e.Graphics, xForColor, xBackColor, xBasex, xBasey);
			}
			else
			{
				Color xBackColor = SystemColors.Window;
				Color xForColor = SystemColors.WindowText;

				//+ アイコンにする
				y = titleMargin / 2;

				xBasey = xrecttitle.Y + y;
				xBasex = xrecttitle.X + 2;

				ControlPaint.DrawPlusBoxIcon(e.Graphics, xForColor, xBackColor, xBasex, xBasey);
			}

			//タイトルを描画
			Color xcolor = SystemColors.ActiveCaptionText;
			String xtitle = title;
			// NoPrefix shows ampersands literally, and long titles are cut with an ellipsis on one
			// line.
			TextRenderer.DrawText(e.Graphics, xtitle, Font, xrectd, xcolor, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

			//サブタイトル描画
			if(!String.IsNullOrEmpty(subtitle) || !String.IsNullOrEmpty(imgKey))
			{
				Size xsize = ControlPaint.MeasureTextItem(subtitle, Font);

				xrectimg = xrectd;
				// The block is right-aligned in the text rectangle and 20 pixels wider than the
				// measured subtitle. A 60-pixel subtitle gives an 80-pixel block ending at the
				// right edge, drawn over any title text there.
				xrectimg.X = xrectd.Right - (xsize.Width + 20);
				xrectimg.Width = xsize.Width + 20;

				xcolor = SystemColors.ActiveCaptionText;
				String xsubtitle = subtitle;
				String ximgkey = imgKey;

				ControlPaint.DrawImageItem(e.Graphics, ximgkey, xsubtitle, Font, xrectimg, xcolor);
			}

			// The title band, this border and the body fill below together cover the whole client
			// area, which is why OnPaintBackground draws nothing.
			e.Graphics.DrawLine(SystemPens.ControlDarkDark, ClientRectangle.Left, ClientRectangle.Bottom - 1, ClientRectangle.Right - 1, ClientRectangle.Bottom - 1);

			//境界面の描画
			xrectd = new Rectangle();
			xrectd.X = ClientRectangle.X;
			xrectd.Y = ClientRectangle.Y + xrecttitle.Height;
			xrectd.Width = ClientRectangle.Width;
			// The fill stops one pixel above the bottom so the border line is not overdrawn.
			xrectd.Height = ClientRectangle.Height - (1 + xrecttitle.Height);

			e.Graphics.FillRectangle(SystemBrushes.Control, xrectd);
			
			// Marks the top of the resize strip at Bottom - 5, the same row the mouse handlers use
			// for hit testing.
			if (enableSizeChange && Switch)
			{
				x = ClientRectangle.Right - 1;
				y = ClientRectangle.Bottom - 5;
				e.Graphics.DrawLine(SystemPens.ControlDark, ClientRectangle.Left, y, x, y);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// マウスが押されたとき
		/// </summary>
		/// <param name="e">マウスイベント</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			//MouseDown
			base.OnMouseDown(e);
			
			//マウスの左ボタンが押されていない場合は何もしない
			if (e.Button != MouseButtons.Left)
				return;

			//タイトル部分が押された時
			Rectangle xrect = new Rectangle();
			xrect.X = ClientRectangle.Left;
			xrect.Y = ClientRectangle.Top;
			xrect.Width = ClientRectangle.Width;
			xrect.Height = TitleSize;

			if (xrect.Contains(e.Location))
			{
				Switch = !Switch;
				
				if (Switch)
				{
					ScrollableControl xsc;
					Rectangle xrectd;
					Rectangle xrecti;

					int xscrollY;

					xsc = Parent as ScrollableControl;

					// After opening, the auto-scroll parent is scrolled so the revealed part
					// shows, but the panel's top is not pushed out of view.
					if (xsc != null && xsc.AutoScroll)
					{
						xrectd = xsc.ClientRectangle;

						if (xrectd.Bottom < Bottom)
						{
							xrecti = xsc.ClientRectangle;

							xscrollY = Bottom - xrecti.Bottom;

							xrecti = xsc.ClientRectangle;

							// With a parent view of 0..300, Top 250 and Bottom 450 give an
							// overflow of 150, so the view scrolls 150. Top 100 and Bottom 500
							// need 200, so the scroll is cut to 100. A top at or above the view
							// top gives 0.
							if (Top - xrecti.Top < xscrollY)
							{
								xrecti = xsc.ClientRectangle;
								if (Top > xrecti.Top)
								{
									xrecti = xsc.ClientRectangle;
									xscrollY = Top - xrecti.Top;
								}
								else
								{
									xscrollY = 0;
								}
							}

							if (xscrollY > 0)
							{
								Point xautoscroll = xsc.AutoScrollPosition;

								// AutoScrollPosition reads back negative offsets but is set with
								// positive ones, so the value is negated before the amount is
								// added.
								xautoscroll.X = -xautoscroll.X;
								xautoscroll.Y = -xautoscroll.Y;

								xautoscroll.Y = xautoscroll.Y + xscrollY;
								xsc.AutoScrollPosition = xautoscroll;
							}
						}
					}
				}
				else
				{
					// The client was just hidden, so focus moves to the parent.
					Parent.Focus();
				}
			}
			else
			{
				Rectangle xsrect;

				if (enableSizeChange && Switch)
				{
					xsrect = ClientRectangle;

					// The strip covers the four rows from Bottom - 5 to Bottom - 2, just above the
					// border line.
					xsrect.Y = xsrect.Bottom - 5;
					xsrect.Height = 4;

					//境界部分が押された時
					Point xpoint = e.Location;

					// A press outside the strip clears sizing, so only a press on it starts a
					// drag.
					sizing = xsrect.Contains(xpoint);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// カーソル移動時
		/// </summary>
		/// <param name="e">マウスイベント</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			//基本処理
			base.OnMouseMove(e);

			//サイズ変更
			int height;

			if (sizing)
			{
				ScrollableControl xsc;
				ScrollableControl xscp;
				ScrollableControl xres;

				//sizeが変わるか調べる
				Point xpoint = e.Location;
				Rectangle xcRect = ClientRectangle;

				// The target height is the cursor row plus 2, which keeps the strip under the
				// pointer.
				height = xpoint.Y + (2 - xcRect.Top);

				if (height > Height)
				{
					Rectangle xparentRect = Parent.ClientRectangle;
					Point xlocation = Location;
					int y = xlocation.Y + height;

					// Growing past the parent's visible bottom is clamped to that bottom.
					if (xparentRect.Bottom < y)
					{
						Point topLeft = Location;
						Rectangle xpRect =Parent.ClientRectangle;
						height = xpRect.Bottom - topLeft.Y;

						// When the panel already reaches the visible bottom and the maximum allows
						// more, each move grows it 1 pixel and scrolls the parent 1, so holding
						// the drag past the edge extends it step by step.
						if (Height == height && (Height < MaximumHeight || MaximumHeight == 0))
						{
							xscp = Parent as ScrollableControl;
							if (xscp != null && xscp.AutoScroll)
							{
								Height += 1;
								Point p = xscp.AutoScrollPosition;
								p.X = -p.X;
								p.Y = -p.Y;
								p.Y = p.Y + 1;
								xscp.AutoScrollPosition = p;
								xscp.Update();

								GC.KeepAlive(this);
								return;
							}
						}
					}
				}
				else if (height < Height)
				{
					Point xloc = Location;
					int y = xloc.Y + (height - 5);
					Rectangle xpRect = Parent.ClientRectangle;

					// If shrinking would push the strip above the parent's visible top, the height
					// is raised so that point stays at the top.
					if (xpRect.Top > y)
					{
						Rectangle xprect = Parent.ClientRectangle;
						height +=(xprect.Top - y);

						// At that limit, with room above the minimum and a scrolled parent, each
						// move shrinks the panel 1 pixel and scrolls the parent up 1.
						if (Height == height && (Height > MinimumHeight || MinimumHeight == 0))
						{
							xsc = Parent as ScrollableControl;
							if (xsc != null && xsc.AutoScroll)
							{
								Point p = xsc.AutoScrollPosition;
								if (p.Y != 0)
								{
									Point xautoScroll = xsc.AutoScrollPosition;
									xautoScroll.X = -xautoScroll.X;
									xautoScroll.Y = -xautoScroll.Y;
									xautoScroll.Y = xautoScroll.Y - 1;
									xsc.AutoScrollPosition = xautoScroll;
									Height -= 1;
									xsc.Update();

									GC.KeepAlive(this);

									return;
								}
							}
						}
					}

					xres = Parent as ScrollableControl;
					if (xres != null && xres.AutoScroll)
					{
						Point xautoScroll = xres.AutoScrollPosition;
						if (xautoScroll.Y != 0)
						{
							// x is the gap between VerticalScroll.Maximum and Value. At 0 the
							// panel shrinks 1 pixel with a 1-pixel upward scroll. Otherwise one
							// move shrinks it by at most x, e.g. Height 200, target 150 and x 30
							// give 170.
							int x = xres.VerticalScroll.Maximum - xres.VerticalScroll.Value;
							if (x == 0)
							{
								Point autoScroll = xres.AutoScrollPosition;

								autoScroll.X = -autoScroll.X;
								autoScroll.Y = -autoScroll.Y;
								autoScroll.Y = autoScroll.Y - 1;
								xres.AutoScrollPosition = autoScroll;
								Height -= 1;
								xres.Update();

								GC.KeepAlive(this);

								return;
							}
							else
							{
								if (Height - height > x)
									height = Height - x;
							}
						}
					}
				}

				// Final clamp to the limits, with 0 meaning no limit on that side.
				if (MinimumHeight != 0)
				{
					if (height < MinimumHeight)
						height = MinimumHeight;
				}

				if (MaximumHeight != 0)
				{
					if (height > MaximumHeight)
						height = MaximumHeight;
				}

				if (height != Height)
				{
					Height = height;
					// Update paints the parent at once, so the new layout shows during the drag.
					Parent.Update();
				}
			}
			else if (enableSizeChange && Switch)
			{
				String xcursork;
				String xcursorname;

				//カーソル スプリッタ変更
				Rectangle xrect = ClientRectangle;

				xrect.Y = xrect.Bottom - 5;
				xrect.Height = 4;

				// Over the strip the cursor is taken from the "HSplit" entry, elsewhere from
				// "Default".
				if (xrect.Contains(e.Location))
				{
					xcursork = "HSplit";
					Cursor = ValleLia.Application.Cursors[xcursork];
				}
				else
				{
					xcursorname = "Default";
					Cursor = ValleLia.Application.Cursors[xcursorname];
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// マウスボタンが離されたとき
		/// </summary>
		/// <param name="e">マウスイベント</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Ends any drag, so the next resize needs a new press on the strip.
			sizing = false;
		}

		/// <summary>
		/// マウスポインタがパネル内から出た時
		/// </summary>
		/// <param name="e">マウスイベント</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			//MouseLeave
			base.OnMouseLeave(e);

			// Leaving the panel also ends a drag and restores the default cursor.
			sizing = false;

			String xcursorname = "Default";
			Cursor = ValleLia.Application.Cursors[xcursorname];

			GC.KeepAlive(this);
		}


		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing">dispose中(true)/そうではない(false)</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Both branches only forward to base.Dispose with the same flag.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing);
				}
				return;
			}

			base.Dispose(disposing);
		}
	}
}
