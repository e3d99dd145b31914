/*
 * Runs one MDI child window that shows a Document through a DrawingPanel, with a layout tab strip
 * and scroll bars docked around it. Initialize must follow construction: it binds the main form
 * and document, picks a SubForm or the MainForm as MDI parent, and either opens on the saved
 * current layout or copies bounds, layout and view from another child. Tab events drive layout
 * activation in the document, and draw range changes drive the scroll bars, whose moves scroll the
 * panel back. LookAt moves the view into the part of the panel left uncovered by floating windows.
 * Script commands arrive through OnChildCommand and OnChildCommandStatus, and named draw ranges
 * are kept in the database settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

using Layouts = ValleLia.Drawing.Layouts;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia
{
	public partial class ChildForm : Form, IRestoreWindow
	{
		private int SYSTEM_MENU_FLOATING = 0x64;
		private IntPtr hSystemMenu;
		private MainForm mainForm;
		private Document document;
		private DrawingPanel drawingPanel;
		private HSplitPanel bottomPanel;
		private Panel rightPanel;
		private LayoutTabPanel layoutTabPanel;
		private VScrollBar vScrollBar;
		private HScrollBar hScrollBar;
		private int number;

		public ChildForm()
		{
			// Stays true until every step below has run; if any step throws, the finally block
			// disposes the base form so the half-built controls are released.
			bool toDispose = true;

			try
			{

				// タブストップを禁止する。
				this.TabStop = false;



				int fontHeight = Control.DefaultFont.Height;

				// 描画パネルを作成する。
				drawingPanel = new DrawingPanel(DrawingPanel.PanelType.Normal);
				drawingPanel.Dock = DockStyle.Fill;
				// Each change of the visible range resyncs both scroll bars through
				// DrawingPanel_ChangedDrawRange.
				drawingPanel.ChangedDrawRange += this.DrawingPanel_ChangedDrawRange;

				// 右下コーナバイアスパネルを作成する。
				rightPanel = new Panel();
				rightPanel.Dock = DockStyle.Right;
				// The right strip is exactly one system scroll bar wide, so it holds only the
				// vertical bar.
				rightPanel.Width = SystemInformation.VerticalScrollBarWidth;

				// 下部分割パネルを作成する。
				bottomPanel = new HSplitPanel();
				bottomPanel.Dock = DockStyle.Bottom;
				// The bottom strip is one scroll bar high; its first area takes the layout tabs
				// and its second area the horizontal bar (see below).
				bottomPanel.Height = SystemInformation.HorizontalScrollBarHeight;
				bottomPanel.Ratio = 0.66;

				// 合成する。
				this.Controls.Add(drawingPanel);
				this.Controls.Add(bottomPanel);
				this.Controls.Add(rightPanel);

				// レイアウトタブパネルを作成する。
				layoutTabPanel = new LayoutTabPanel();
				layoutTabPanel.Dock = DockStyle.Bottom;
				layoutTabPanel.UpdateDefaultLayoutID += this.TabGroupUpdateDefaultLayoutID;
				layoutTabPanel.GroupChanged += this.TabGroupChanged;
				layoutTabPanel.Selected += this.TabSelected;
				layoutTabPanel.ClickedCreateLayout += this.TabClickedCreateLayout;
				layoutTabPanel.RightButtonDown += this.TabRightButtonDown;
				layoutTabPanel.OrderChanged += this.TabOrderChanged;
				layoutTabPanel.LeftDoubleClick += this.TabLeftDoubleClick;
				// User reordering of tabs is off here; when OrderChanged does fire,
				// TabOrderChanged sends the new order to the main form as a command.
				layoutTabPanel.OrderEnabled = false;

				// 左下コーナの横スクロールバーを作成する。
				hScrollBar = new HScrollBar();
				hScrollBar.Anchor = AnchorStyles.Left | AnchorStyles.Right;
				hScrollBar.Location = new Point(0, 0);
				// Starts at the width of the split panel's second area; the left and right anchors
				// keep it stretched as that area resizes.
				hScrollBar.Width = bottomPanel.Width2;
				hScrollBar.Scroll += this.HScrollBar_Scroll;

				// 右下コーナの縦スクロールバーを作成する。
				vScrollBar = new VScrollBar();
				vScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
				vScrollBar.Scroll += this.VScrollBar_Scroll;
				vScrollBar.Location = new Point(0, 0);
				// Shortened by one horizontal scroll bar height, because the right panel spans the
				// full height and its bottom corner lies beside the horizontal bar.
				vScrollBar.Height = rightPanel.Height - SystemInformation.HorizontalScrollBarHeight;

				// 合成する。
				bottomPanel.Controls1.Add(layoutTabPanel);
				bottomPanel.Controls2.Add(hScrollBar);
				rightPanel.Controls.Add(vScrollBar);

				// GC.KeepAlive(this), used all through this class, keeps the form reachable until
				// that point of the method.
				GC.KeepAlive(this);

				toDispose = false;
			}
			finally
			{
				if (toDispose)
				{
					base.Dispose( true );
				}
			}

		}
		public MainForm MainForm
		{
			get {return mainForm;}
		}
		public Document Document
		{
			get {return document;}
		}
		public DrawingPanel DrawingPanel
		{
			get {return drawingPanel;}
		}
		public string CurrentLayoutTabGroup
		{
			get
			{
				string result = layoutTabPanel.SelectedGroup;

				GC.KeepAlive(this);
				return result;
			}
		}
		public int Number
		{
			get {return number;}
			set {number = value;}
		}

		/// <summary>
		/// Visibility is read from the right panel alone; the setter shows or hides the right panel
		/// and the bottom panel's second area together, so both bars change at once while the tabs
		/// stay visible.
		/// </summary>
		public bool VisibleScrollBar
		{
			get
			{
				bool result = rightPanel.Visible;

				GC.KeepAlive(this);
				return result;
			}
			set
			{
				rightPanel.Visible = value;
				bottomPanel.VisibleControls2 = value;

				GC.KeepAlive(this);
			}
		}
		public bool IsMainFormMdiChild
		{
			get
			{

				// Both this and IsSubFormMdiChild are false until Initialize assigns MdiParent.
				return (MdiParent as MainForm != null);
			}
		}
		public bool IsSubFormMdiChild
		{
			get
			{

				return (MdiParent as SubForm != null);
			}
		}

		/// <summary>
		/// With childForm null the window opens fresh on the layout saved in the settings.
		/// Otherwise it copies the geometry, window state, layout and scale/offset of childForm.
		/// Drawing of the MDI parent is suspended from before the form is shown until
		/// ResumeDrawing, so the intermediate states are not painted.
		/// </summary>
		public void Initialize(MainForm mainForm, SubForm subForm, Document document, ChildForm childForm)
		{
			this.mainForm = mainForm;
			this.document = document;
			drawingPanel.Document = document;
			drawingPanel.NoPaint = document.NoPaintDrawingPanel;
			Icon = mainForm.DocIcon;

			// The title depends on number and on the document's ChildFormCount, so number should
			// be set before Initialize.
			UpdateTitle();

			if(subForm != null)
			{
				MdiParent = subForm;
			}
			else
			{
				MdiParent = mainForm;
			}

			Application.Windows.SuspendDrawing(MdiParent);

			if (childForm == null)
			{
				// Only the first child of a parent is forced to open maximized.
				if(MdiParent.ActiveMdiChild == null)
				{
					WindowState = FormWindowState.Maximized;
				}

				VisibleScrollBar = Application.StaticSettings.ShowScrollBar;
				Visible = true;

				Application.Windows.ResumeDrawing(MdiParent, true);

				// If the saved ID is missing or its tab is hidden, UpdateTabPanel falls back to
				// the first visible tab.
				UpdateTabPanel( document.Database.Settings.get_UInt32("Database.CurrentLayoutID") );
			}
			else
			{
				StartPosition = FormStartPosition.Manual;

				// When the source is maximized or minimized, its RestoreBounds gives the
				// normal-size rectangle, so the new window has sensible bounds once it leaves the
				// copied state.
				if(childForm.WindowState == FormWindowState.Normal)
				{
					Bounds = childForm.Bounds;
				}
				else
				{
					Bounds = childForm.RestoreBounds;
				}

				WindowState = childForm.WindowState;
				VisibleScrollBar = Application.StaticSettings.ShowScrollBar;
				Visible = true;

				Application.Windows.ResumeDrawing(MdiParent, false);

				UpdateTabPanel
				( childForm.Document.CurrentLayoutID );
				// Copying the scale and offset makes the new window open on the same view as the
				// source.
				PointF offset = childForm.DrawingPanel.Offset;
				drawingPanel.SetDrawRange( childForm.DrawingPanel.Scale, offset);
			}

			bottomPanel.UpdateControl();

			Update();
		}
		public void Initialize(MainForm mainForm, Document document, ChildForm childForm)
		{
			this.Initialize(mainForm, null, document, childForm);
		}
		/// <summary>
		/// Rebuilds every tab from the database group order and layout order; IDs in the order that
		/// have no Layout are skipped. layoutID stays selected only if it exists and its tab is not
		/// hidden; otherwise the first visible tab is selected, or 0 if there is none.
		/// </summary>
		public void UpdateTabPanel(uint layoutID)
		{
			string[] groups = document.Database.LayoutGroupOrder;
			uint[] order = document.Database.LayoutOrder;
			Layouts layouts = document.Database.Layouts;
			layoutTabPanel.Clear();

			if(groups != null) layoutTabPanel.AddGroup(groups);

			uint firstLayoutID = 0;
			bool exist = false;

			if(order != null)
			{
				for(int i=0; i<order.Length; i++)
				{
					uint id = order[i];
					Layout layout = layouts[id];
					if(layout != null)
					{
						layoutTabPanel.AddItem(id,layout.TabGroup,layout.Name,layout.TabColor,layout.TabHide);

						if(id == layoutID && !layout.TabHide)
						{
							exist = true;
						}

						if(firstLayoutID == 0)
						{
							// A hidden layout leaves this at 0, so the next layout can claim it;
							// with order {5,7,9} and 5 hidden, firstLayoutID becomes 7. A request
							// for hidden 9 then selects 7.
							firstLayoutID = layout.TabHide ? 0 : id;
						}
					}
				}
			}

			if(!exist)
			{
				layoutID = firstLayoutID;
			}

			layoutTabPanel.SelectedID = layoutID;

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Rebuilds the tabs while keeping the user's state: the group, the first displayed tab
		/// index, and the selected index and ID are captured before Clear wipes them.
		/// </summary>
		public void UpdateTabPanel()
		{
			string[] groups = document.Database.LayoutGroupOrder;
			uint[] order = document.Database.LayoutOrder;
			Layouts layouts = document.Database.Layouts;
			string tabGroup = layoutTabPanel.SelectedGroup;
			int stdID = layoutTabPanel.FirstDisplayedTabIndex;
			int selected = layoutTabPanel.SelectedTabIndex;
			uint selectedID = layoutTabPanel.SelectedID;

			layoutTabPanel.Clear();

			if(groups != null) layoutTabPanel.AddGroup(groups);

			uint firstLayoutID = 0;
			bool exist = false;

			if(order != null)
			{
				for(int i=0; i<order.Length; i++)
				{
					uint id = order[i];
					Layout layout = layouts[id];
					if(layout != null)
					{
						layoutTabPanel.AddItem(id,layout.TabGroup,layout.Name,layout.TabColor,layout.TabHide);

						if(id == selectedID && !layout.TabHide)
						{
							exist = true;

							// The selected layout now sits in another group, so the old group name
							// is dropped instead of being restored over it; what FindGroup makes
							// of the empty name decides which branch runs below.
							if(tabGroup != layout.TabGroup) tabGroup = "";
						}

						if(firstLayoutID == 0)
						{
							firstLayoutID = layout.TabHide ? 0 : id;
						}
					}
				}
			}

			// The group is gone: the selection falls back as in the other overload, and when the
			// ID has not changed the tab is only scrolled into view rather than assigned again.
			if(layoutTabPanel.FindGroup(tabGroup) < 0)
			{
				if(!exist)
				{
					selectedID = firstLayoutID;
				}

				if(layoutTabPanel.SelectedID != selectedID)
				{
					layoutTabPanel.SelectedID = selectedID;
				}
				else
				{
					layoutTabPanel.DisplaySelectedTab();
				}
			}
			else
			{
				// The group is still present: its name and scroll position are restored before the
				// old ID is reselected.
				layoutTabPanel.SelectedGroup = tabGroup;
				layoutTabPanel.FirstDisplayedTabIndex = stdID;
				layoutTabPanel.ReSelectedTab(selectedID);

				// The old layout was removed, so the tab at the old index is chosen, stepping left
				// while TabIndexToID returns 0. With old index 3 and tabs now at 0 and 1, indexes
				// 3 and 2 give 0 and index 1 is chosen; if every index gives 0, ID 0 is assigned.
				if(!exist)
				{
					if(selected < 0) selected = 0;
					selectedID = layoutTabPanel.TabIndexToID(selected);
					if(selectedID == 0)
					{
						for(; selected>0; )
						{
							selected--;
							selectedID = layoutTabPanel.TabIndexToID(selected);
							if(selectedID != 0) break;
						}
					}
					layoutTabPanel.SelectedID = selectedID;
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Builds the caption as the document title plus "：" and number when the document has more
		/// than one child form, so Title "A" with window number 2 gives "A：2". Text is assigned
		/// only when it differs.
		/// </summary>
		public void UpdateTitle()
		{
			string title = document.Title;
			if(document.ChildFormCount > 1)
				title += "：" + number;

			// Under the office license the settings file is loaded on every call, and the caption
			// is left as it is while DebugIsHideDrawingName is true.
			if( Application.Info.OfficeLicense )
			{
				SettingsProvider infomation = new SettingsProvider();
				infomation.Load( Application.Directories.LocalDataFiles + @"Infomation.xml");
				if( infomation.get_Boolean("DebugIsHideDrawingName") == false )
				{
					if(Text != title)
						Text = title;
				}
			}
			else
			{
				if(Text != title)
					Text = title;
			}

			// Each title refresh also brings scroll bar visibility back in line with the static
			// setting.
			if(VisibleScrollBar != Application.StaticSettings.ShowScrollBar)
				VisibleScrollBar = Application.StaticSettings.ShowScrollBar;
		}

		// フローティング・ウィンドウを避けたRangeを求める。
		public Rectangle GetIsVisibleDrawingPanelRange()
		{
			// フローティング・ウィンドウ。
			List<Rectangle> floatingWindows = this.mainForm.DockingManager.GetBoundsListOfFloatingAndHover();

			// The shading form counts as an obstacle only while it shows a document and is pinned
			// or has a lower GetZOrder value than the main form.
			if(this.mainForm.ShadingForm != null && this.mainForm.ShadingForm.ShadingDocument != null)
			{
				if( this.mainForm.ShadingForm.IsPin || this.mainForm.GetZOrder(this.mainForm.ShadingForm) < this.mainForm.GetZOrder(this.mainForm) )
				{
					Rectangle bounds = this.mainForm.ShadingForm.Bounds;
					floatingWindows.Add(bounds);
				}
			}

			// 最終結果
			List<Rectangle> answers = new List<Rectangle>();
			// 最大表示範囲
			Rectangle range = drawingPanel.ClientRectangle;
			// 最大表示範囲を追加
			answers.Add(range);

			// フローティング・ウィンドウから、順番に避けていく。
			foreach(Rectangle fw in floatingWindows)
			{

				// 結果の領域候補。
				List<Rectangle> candidates = new List<Rectangle>();

				// 今ある候補の中で
				foreach(Rectangle rect in answers)
				{
					// 作業エリアへ
					Rectangle areaWork = drawingPanel.RectangleToScreen(rect);

					// フローティング・ウィンドウと重ならない領域なら
					if(!areaWork.IntersectsWith(fw))
					{
						// 候補に入れる。
						candidates.Add(rect);
					}
					// フローティング・ウィンドウに含まれてるなら無視する。
					else if(fw.Contains(areaWork))
					{

					}
					// 重なってるなら、重なっている領域の四方に切る。
					else
					{
						// フォームからはみ出た領域
						int left, right, up, down;

						// These are the distances by which the piece sticks out past each side of
						// the floating window, in screen coordinates. Piece (0,0,100,80) against
						// window (60,20,200,200) gives left=60, right=-160, up=20, down=-140, so
						// only a 60-wide left strip and a 20-high top strip survive. The strips
						// may overlap at corners.
						left = fw.Left - areaWork.Left;
						right = areaWork.Right - fw.Right;
						up = fw.Top - areaWork.Top;
						down = areaWork.Bottom - fw.Bottom;

						// それぞれ候補に入れる。
						if(left > 0)
						{
							// Strips are cut from rect in client coordinates; the screen-space
							// sizes match because RectangleToScreen only translates.
							Rectangle area = rect;
							area.Width = left;
							candidates.Add(area);
						}
						if(right > 0)
						{
							Rectangle area = rect;
							// The right strip begins at rect.Right - right and keeps the part past
							// the window's right edge.
							area.X = area.X + rect.Width - right;
							area.Width = right;
							candidates.Add(area);
						}
						if(up > 0)
						{
							Rectangle area = rect;
							area.Height = up;
							candidates.Add(area);
						}
						if(down > 0)
						{
							Rectangle area = rect;
							area.Y = area.Y + rect.Height - down;
							area.Height = down;
							candidates.Add(area);
						}
					}
				}

				// Each floating window is applied to every surviving piece, so after the loop no
				// piece intersects any obstacle and fully covered pieces are gone.
				answers = candidates;
			}

			// 一番大きい最小と値が大きい領域を探す。
			Rectangle best = new Rectangle();

			// The piece with the largest smaller side, min(width, height) of answers[i], wins; on
			// a tie the earlier piece is kept.
			if(answers.Count > 0)
			{
				best = answers[0];

				for(int i=1; i<answers.Count; i++)
				{
					Rectangle src, dest;
					src = answers[i];
					dest = answers[i];

					if(System.Math.Min(src.Width, dest.Height) > System.Math.Min(best.Width, best.Height))
					{
						best = answers[i];
					}
				}
			}
			else
			{
				// When every piece is covered, the whole client area is used.
				best = drawingPanel.ClientRectangle;
			}

			GC.KeepAlive(this);
			return best;
		}

		// 情報の通りに表示する。
		public void LookAt(DrawEntityRangeInfo info)
		{

			// サイズは切手時点で結果を求める。（ズレる恐れがある）
			Rectangle window = GetIsVisibleDrawingPanelRange();
			// The visible area is converted from pixels to drawing units by dividing by DPM, so r
			// can be resized to the window's proportions.
			SizeF size = window.Size;
			size.Width = (float)((double)size.Width / drawingPanel.DPM);
			size.Height = (float)((double)size.Height / drawingPanel.DPM);

			// 位置は事前に計算できないので順番を守って計算する。
			RectangleF r = info.Range;
			// With Fit set, info.Range is shown exactly as given; otherwise it is re-centred and
			// resized to the window's aspect under the size rules below.
			if(!info.Fit)
			{
				// 大きいなら、最大30m
				if(r.Width <= 30f && r.Height <= 30f)
				{
					// 小さいときは、最小8m
					if(r.Width > 0f && r.Width < 8f && r.Height > 0f && r.Height < 8f)
					{
						// For a small range the window is scaled so the longer side maps to 8. For
						// r = 4×2, factor = 8/4 = 2, so a 20×10 window size becomes 10×5, r moves
						// by ((4-10)/2, (2-5)/2) = (-3, -1.5), and becomes 10×5 around the same
						// centre.
						float factor;
						if (r.Width < r.Height)
							factor = 8.0f / r.Height;
						else
							factor = 8.0f / r.Width;
						size.Width = (float)((double)size.Width / (double)factor);
						size.Height = (float)((double)size.Height / (double)factor);
						r.Offset((float)((double)(r.Width - size.Width) * 0.5), (float)((double)(r.Height - size.Height) * 0.5));
						r.Size = size;
					}
					else
					{
						// For a mid-sized range the current window size is kept and r is only
						// re-centred to it.
						r.Offset((float)((double)(r.Width - size.Width) * 0.5), (float)((double)(r.Height - size.Height) * 0.5));
						r.Size = size;
					}

				}
				else
				{
					// For a range over 30 on either side the longer side maps to 30. For r =
					// 60×40, factor = 0.5, so the window size is doubled before r is re-centred.
					float factor;
					if (r.Width < r.Height)
						factor = 30.0f / r.Height;
					else
						factor = 30.0f / r.Width;
					size.Width = (float)((double)size.Width / (double)factor);
					size.Height = (float)((double)size.Height / (double)factor);
					r.Offset((float)((double)(r.Width - size.Width) * 0.5), (float)((double)(r.Height - size.Height) * 0.5));
					r.Size = size;
				}
			}

			// The tab is selected first, so the draw range below applies to the layout of info.
			layoutTabPanel.SelectedID = info.Layout.ID;
			drawingPanel.SetDrawRange(r, window, false);
			Viewport viewport = info.Viewport;
			if (viewport != null && viewport != null)
				info.Layout.CurrentViewportID = viewport.ID;

			GC.KeepAlive(this);
		}

		// データ座標系の原点が中心に来るように、データ座標系・紙座標系で座標を指定し表示する。
		public void LookAt(ValleLia.Math.Point point, bool model, bool animation)
		{
			// サイズは切手時点で結果を求める。（ズレる恐れがある）
			Rectangle window = GetIsVisibleDrawingPanelRange();
			// pt is the centre of the visible area. Window (100,50,400,300) gives xx=150, yy=200,
			// zz=200, so pt = (300,200).
			int xx = window.Height / 2;
			int yy = window.Y + xx;
			int zz = window.Width / 2;
			Point pt = new Point(window.X + zz, yy);
			// 画面上にレイアウトが無い場合はLookAt実行しない。
			if(this.Document.Database.CurrentLayout == null) { GC.KeepAlive(this); return; }
			// モデル空間からの呼び出しの場合、座標がモデルの値で渡されるのでページに対応した値に変更する。
			if(model == true)
			{
				// モデル座標系からシート座標系に座標を変換する
				var modelsp = this.Document.Database.CurrentViewport;
				// NULLだと従来どおり
				if (null == modelsp)
				{
					GC.KeepAlive(this);
					return;
				}
				// ページ座標系にして使用する
				point = modelsp.PointToPaper(point);
			}

			// From here the document's active drawing panel is moved, not this form's own panel
			// field.
			float scale = this.Document.ActiveDrawingPanel.Scale;
			// 表示開始位置と移動後の位置を算出
			ValleLia.Math.PointF from = (ValleLia.Math.PointF)this.Document.ActiveDrawingPanel.Offset;
			PointF limit = point;
			// to is the offset that puts point under pt at the current scale.
			ValleLia.Math.PointF to = (ValleLia.Math.PointF)this.Document.ActiveDrawingPanel.GetScrollOffset(pt, limit);

			// アニメーションなし
			if(animation == false)
			{
				PointF p2 = to;
				this.Document.ActiveDrawingPanel.SetDrawRange(scale, p2);

				((Control)this.Document.ActiveDrawingPanel).Update();

				GC.KeepAlive(this);
				return;
			}

			// アニメーション
			// フレーム数は距離/30
			int frame = (int)(from.Distance(to) / 30.0 + 0.5);

			// 早すぎても嫌だし遅すぎも駄目だ。
			if(frame < 1) frame = 1;
			else if(frame > 5) frame = 5;

			Stopwatch sw = new Stopwatch();

			for(int i=0; i<frame;i++)
			{
				sw.Restart();

				// n分のいちn分進む
				ValleLia.Math.PointF p3 = (to - from) * ((float)(i+1) / (float)frame) + from;
				// Frame i moves (i+1)/frame of the way, so the last frame lands exactly on to.
				PointF q = p3;
				this.Document.ActiveDrawingPanel.SetDrawRange(scale, q);
				this.Document.ActiveDrawingPanel.SetRedrawLayout(false);
				((Control)this.Document.ActiveDrawingPanel).Update();

				if(i != frame-1)
				{
					sw.Stop();

					// Every frame but the last is padded to at least 50 ms; the sleep runs on the
					// UI thread, so a 5-frame move blocks it for about 200 ms.
					if(50 > sw.ElapsedMilliseconds)
					{
						Thread.Sleep((int)(50 - sw.ElapsedMilliseconds));
					}
				}
			}

			GC.KeepAlive(this);
		}

		public virtual void RestoreWindow()
		{
			// A child of a SubForm restores the SubForm instead of itself.
			if(MdiParent as SubForm != null)
			{
				((SubForm)MdiParent).RestoreWindow();
			}
			else
			{
				// The message is handed straight to this form's own window procedure, so it takes
				// effect synchronously.
				Message m = Message.Create( Handle, 0x0112, new IntPtr(0xf120), new IntPtr(0));
				WndProc(ref m);
			}

			GC.KeepAlive(this);
		}

		public virtual bool NeedRestoreWindow()
		{
			bool result;

			if(MdiParent as SubForm != null)
			{
				result = ((SubForm)MdiParent).NeedRestoreWindow();
				GC.KeepAlive(this);
			}
			else
			{
				// Without a SubForm parent, a restore is needed only when this window is
				// minimized.
				result = WindowState == FormWindowState.Minimized;
				GC.KeepAlive(this);
			}

			return result;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// Runs on every handle creation, so the system menu is set up again if the handle is
			// recreated.
			InitializeCustomSystemMenu();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			// A form whose document is already closed skips activation work.
			if(document.IsClosed)
			{
				GC.KeepAlive(this);
				return;
			}

			Application.FormManager.CloseAll();

			document.Activated(this);
			// The form itself has no tab stop, so keyboard focus goes to the drawing panel.
			drawingPanel.Select();

			mainForm.ActivateMdiChildWithFloating(this);
		}
		protected override void OnMdiChildActivate(EventArgs e)
		{
			try
			{
				// Any exception from the base handler is caught and discarded, so activation
				// carries on.
				base.OnMdiChildActivate( e );
			}
			catch(System.Exception)
			{
			}
		}
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// On application exit the form closes with no checks or document notification.
			if(e.CloseReason == CloseReason.ApplicationExitCall)
			{
				GC.KeepAlive(this);
				return;
			}

			// Closing is refused while the panel is painting.
			if(drawingPanel.IsPainting)
			{
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}

			if(mainForm.ShadingForm != null && mainForm.ShadingForm.ShadingDocument != null)
			{
				// ＣＧ描画中なら、ここでは何もせずに閉じれを保留にします。
				if( mainForm.ShadingForm.IsRendering )
				{
					Application.MessageBox.ShowWarning( "ＣＧの描画中は閉じる事ができません。\nＣＧの描画が終了してから再度ボタンをクリックしてください。", "閉じる" );
					e.Cancel = true;
					GC.KeepAlive( this );
					return;
				}
				// Markup mode ends only once the check above has passed, so a refused close leaves
				// it running.
				mainForm.ShadingForm.EndMarkupMode(true);
			}

			// When the parent is closing, only the document's active child asks the document to
			// close; the others close without asking. The byte is 1, and the close is cancelled,
			// when Closing returns false.
			if((e.CloseReason == CloseReason.MdiFormClosing && IsMainFormMdiChild)
				|| (e.CloseReason == CloseReason.FormOwnerClosing && IsSubFormMdiChild))
			{
				if(document.ActiveChildForm == this)
				{
					byte closing = (byte)((!document.Closing())
					                      ? 1 : 0);
					e.Cancel = closing != 0;
				}
				else
				{
					e.Cancel = false;
				}

				GC.KeepAlive(this);
			}
			else
			{
				// A close of this window alone asks the document only when it is the last child,
				// so closing one of three windows never prompts.
				if(document.ChildFormCount == 1)
				{
					byte closing = (byte)((!document.Closing())
					                      ? 1 : 0);
					e.Cancel = closing != 0;
				}
				else
				{
					e.Cancel = false;
				}

				GC.KeepAlive(this);
			}
		}
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);

			if(e.CloseReason == CloseReason.ApplicationExitCall)
			{
				GC.KeepAlive(this);
				return;
			}

			// The layout shown here is deactivated before the document drops this form.
			document.DeactiveLayout(drawingPanel.LayoutID);
			document.ClosedChildForm(this);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			Activate();
		}

		/// <summary>
		/// The docked panels cover the whole client area, so no background is painted.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Builds, in the tab panel's group order, the layout ID the database remembers for each
		/// group, and hands the parallel array to the panel.
		/// </summary>
		private void TabGroupUpdateDefaultLayoutID(object sender, EventArgs e)
		{
			string[] groups = layoutTabPanel.GetGroups();
			int count = groups.Length;
			uint[] ids = new uint[count];

			for(int i=0; i<groups.Length; i++)
			{
				string group = groups[i];
				uint id = document.Database.get_LayoutIDofTabGroup(group );

				ids[i] = id;
			}
			layoutTabPanel.SetDefaultLayoutID(ids);

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Switching groups reselects the layout last used in that group (stored by TabSelected),
		/// or the top tab if that layout has no tab.
		/// </summary>
		private void TabGroupChanged(object sender, EventArgs e)
		{
			string group = layoutTabPanel.SelectedGroup;
			uint id = document.Database.get_LayoutIDofTabGroup(group);

			if(layoutTabPanel.ContainsTab(id))
			{
				layoutTabPanel.SelectedID = id;
			}
			else
			{
				layoutTabPanel.SelectTopTab();
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Reselecting the shown layout does nothing. Otherwise the order matters: the old layout
		/// is deactivated before the new one is activated and given to the panel, and the choice is
		/// then stored for its group for TabGroupChanged.
		/// </summary>
		private void TabSelected(object sender, EventArgs e)
		{
			uint layoutID = layoutTabPanel.SelectedID;

			if(drawingPanel.LayoutID == layoutID)
			{
				GC.KeepAlive(this);
				return;
			}

			drawingPanel.ShowBackButtonViewportID = 0;
			document.ResetPropertyEntityID();
			document.DeactiveLayout(drawingPanel.LayoutID);
			document.ActiveLayout(layoutTabPanel.SelectedID);
			drawingPanel.LayoutID = layoutTabPanel.SelectedID;
			document.UpdateCurrentLayoutID();

			string group = layoutTabPanel.SelectedGroup;
			document.Database.set_LayoutIDofTabGroup(group,layoutTabPanel.SelectedID );

			// The wait cursor is held off only while the panel repaints the new layout.
			Application.ProgressBar.DisabledWaitCursor = true;
			drawingPanel.Update();
			Application.ProgressBar.DisabledWaitCursor = false;

			GC.KeepAlive(this);
		}
		private void TabClickedCreateLayout(object sender, EventArgs e)
		{
			document.ResetPropertyEntityID();

			string group = layoutTabPanel.SelectedGroup;
			// With group "G" the command line is "Cmd.Drawing.LayoutCreate|4294967295|G".
			string commandLine = "Cmd.Drawing.LayoutCreate"+"|"+uint.MaxValue+"|"+group;
			document.OnCommand(commandLine);

			GC.KeepAlive(this);
		}

		private void TabRightButtonDown(object sender, TabPanelEventArgs e)
		{
			document.ResetPropertyEntityID();
			Activate();

			// The menu opens at the tab's corner; for ID 0 the X coordinate is taken from the
			// mouse instead.
			Point pt = e.ItemRectangle.Location;
			if(e.ID == 0)
				pt.X = Control.MousePosition.X;
			string argsLine;

			string group = layoutTabPanel.SelectedGroup;
			argsLine = "|"+pt.X+"|"+pt.Y;
			ValleLia.Forms.Controls.ContextMenuStrip menu = new ValleLia.Forms.Controls.ContextMenuStrip();

			// The property item is offered only for a real layout tab, not for ID 0 or
			// uint.MaxValue.
			if(e.ID != 0 && e.ID != uint.MaxValue)
			{
				uint id = e.ID;
				string text = "プロパティ";
				string commandLine = "Cmd.Property";
				ToolStripMenuItem resultEntry = mainForm.CreateCommandMenuItem(commandLine, id.ToString(),text);
				if(resultEntry != null)
					menu.Items.Add(resultEntry);
			}

			if(Application.Debug)
			{
				// In debug builds the tab of the shown layout gets a submenu of ranges saved for
				// it, each with a remove child, plus a clear-all item.
				if(drawingPanel.LayoutID == e.ID)
				{
					uint tabID = e.ID;
					string text = "表示範囲の記憶";
					string commandLine = "Child.DrawRange.Save";
					ToolStripMenuItem followingEntryItem = Application.MainForm.CreateCommandMenuItem(commandLine, tabID.ToString(),text,true);
					if(followingEntryItem != null)
					{
						menu.Items.Add(followingEntryItem);

						// ドロップダウンメニューを作る。
						RangeCollection ranges = new RangeCollection();
						string sectionName = "DrawRange";

						ranges.Load(document.Database.Settings,sectionName);

						RectangleF[] infoRanges = ranges.GetRanges(e.ID);

						if(infoRanges != null)
						{
							for(int i=0; i<infoRanges.Length; i++)
							{
								RectangleF ir = infoRanges[i];
								// Load and remove use "layoutID|index", so the first range of
								// layout 7 is "7|0" and is labelled from 1.
								string argStr = string.Format("{0}|{1}", e.ID, i);
								string loadText = string.Format("{0}: X={1:0}, Y={2:0}, W={3:0}, H={4:0}", i + 1, ir.X, ir.Y, ir.Width, ir.Height);
								string loadCmd = "Child.DrawRange.Load";
								ToolStripMenuItem loadMi = Application.MainForm.CreateCommandMenuItem(loadCmd, argStr, loadText,true);

								if(loadMi != null)
								{
									followingEntryItem.DropDownItems.Add(loadMi);

									// 削除
									string removeText = "削除";
									string removeCmd = "Child.DrawRange.Remove";
									ToolStripMenuItem removeMi = Application.MainForm.CreateCommandMenuItem(removeCmd, argStr, removeText);

									if(removeMi != null)
									{
										loadMi.DropDownItems.Add(removeMi);
									}
								}
							}

							if(infoRanges.Length > 0)
							{
								uint id = e.ID;
								string clearText = "すべて削除";
								string clearCmd = "Child.DrawRange.Clear";
								ToolStripMenuItem clearMi = Application.MainForm.CreateCommandMenuItem(clearCmd, id.ToString(), clearText);

								if(clearMi != null)
								{
									followingEntryItem.DropDownItems.Add(clearMi);
								}
							}
						}
					}
				}
			}

			Application.ContextMenu.Show(menu,pt, ToolStripDropDownDirection.AboveRight);

			GC.KeepAlive(this);
		}
		private void TabOrderChanged(object sender, EventArgs e)
		{
			document.ResetPropertyEntityID();

			// The full tab order is serialized and sent to the main form as a layout order update.
			string str = ValleLia.Math.StringConvert.ToString(layoutTabPanel.GetItemOrder());
			mainForm.OnCommand("Cmd.Drawing.LayoutOrderUpdate|"+str);

			GC.KeepAlive(this);
		}
		private void TabLeftDoubleClick(object sender, TabPanelEventArgs e)
		{
		}

		/// <summary>
		/// Maps the whole paper of the shown layout to window pixels and sets each bar from it:
		/// Maximum is the paper size in pixels, LargeChange the panel size, SmallChange a tenth of
		/// it (at least 1).
		/// </summary>
		private void DrawingPanel_ChangedDrawRange(object sender, EventArgs e)
		{
			if(document  != null)
			{
				DrawingPanel panel = drawingPanel;
				Layout layout = document.Database.Layouts[panel.LayoutID];
				if(layout != null)
				{
					Size size = drawingPanel.Size;
					RectangleF paperInfo = new RectangleF(0, 0, layout.Size.Width, layout.Size.Height);
					Rectangle windowInfo = drawingPanel.RectangleToWindow(paperInfo);

					int max_width = 0;
					int h_largeChange = 1;
					int h_smallChange = 0;
					int h_pos = 0;
					int max_height = 0;
					int v_largeChange = 1;
					int v_smallChange = 0;
					int v_pos = 0;

					if(windowInfo.Width > 0)
					{
						max_width = windowInfo.Width;
						h_largeChange = size.Width;
						h_smallChange = size.Width/10;

						if(h_largeChange <= 0) h_largeChange = 1;
						if(h_smallChange <= 0) h_smallChange = 1;

						// The position is how far the paper's left edge lies left of the window,
						// clamped to 0..width. Paper 2000 px wide at X = -500 gives 500; X = 20
						// gives 0.
						if(windowInfo.X >= 0)
							h_pos = 0;
						else if(-windowInfo.X >= windowInfo.Width)
							h_pos = windowInfo.Width;
						else
							h_pos = -windowInfo.X;
					}

					if(windowInfo.Height > 0)
					{
						max_height = windowInfo.Height;
						v_largeChange = size.Height;
						v_smallChange = size.Height/10;

						if(v_largeChange <= 0) v_largeChange = 1;
						if(v_smallChange <= 0) v_smallChange = 1;

						if(windowInfo.Y >= 0)
							v_pos = 0;
						else if(-windowInfo.Y >= windowInfo.Height)
							v_pos = windowInfo.Height;
						else
							v_pos = -windowInfo.Y;
					}

					if(hScrollBar.Maximum != max_width) hScrollBar.Maximum = max_width;
					if(hScrollBar.LargeChange != h_largeChange) hScrollBar.LargeChange = h_largeChange;
					if(hScrollBar.SmallChange != h_smallChange) hScrollBar.SmallChange = h_smallChange;

					// A position outside the bar's range disables the bar; Value is zeroed before
					// Maximum so it never exceeds Maximum during the reset.
					if(h_pos >= hScrollBar.Minimum && h_pos <= hScrollBar.Maximum)
					{
						if(hScrollBar.Value != h_pos) hScrollBar.Value = h_pos;

						if(!hScrollBar.Enabled) hScrollBar.Enabled = true;
					}
					else
					{
						if(hScrollBar.Enabled)
						{
							hScrollBar.Enabled = false;
							hScrollBar.Value = 0;
							hScrollBar.Maximum = 0;
						}
					}

					if(vScrollBar.Maximum != max_height) vScrollBar.Maximum = max_height;
					if(vScrollBar.LargeChange != v_largeChange) vScrollBar.LargeChange = v_largeChange;
					if(vScrollBar.SmallChange != v_smallChange) vScrollBar.SmallChange = v_smallChange;

					if(v_pos >= vScrollBar.Minimum && v_pos <= vScrollBar.Maximum)
					{
						if(vScrollBar.Value != v_pos) vScrollBar.Value = v_pos;

						if(!vScrollBar.Enabled) vScrollBar.Enabled = true;
					}
					else
					{
						if(vScrollBar.Enabled)
						{
							vScrollBar.Enabled = false;
							vScrollBar.Value = 0;
							vScrollBar.Maximum = 0;
						}
					}
				}
				else
				{
					// With no layout both bars are disabled and reset.
					if(vScrollBar.Enabled)
					{
						vScrollBar.Enabled = false;
						vScrollBar.Value = 0;
						vScrollBar.Maximum = 0;
					}

					if(hScrollBar.Enabled)
					{
						hScrollBar.Enabled = false;
						hScrollBar.Value = 0;
						hScrollBar.Maximum = 0;
					}
				}

				GC.KeepAlive(this);
			}
		}
		private void VScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			if(e.OldValue == e.NewValue)
			{
				GC.KeepAlive(this);
				return;
			}

			DrawingPanel panel = drawingPanel;
			Layout layout = document.Database.Layouts[panel.LayoutID];

			if(layout != null)
			{
				// The bar value counts from the top while the offset is taken from the paper
				// height in pixels: height 300 at scale 2 gives 600, so NewValue 100 scrolls to
				// 500.
				drawingPanel.VScroll( (float)(((double)layout.Size.Height)*drawingPanel.Scale - e.NewValue) );
			}

			GC.KeepAlive(this);
		}
		private void HScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			if(e.OldValue == e.NewValue)
			{
				GC.KeepAlive(this);
				return;
			}

			// The horizontal bar value maps to the negated X offset.
			drawingPanel.HScroll( - e.NewValue );

			GC.KeepAlive(this);
		}


		/// <summary>
		/// ウィンドウがコマンドスクリプトから実行可能なコマンドの実行要求。
		/// </summary>
		/// <param name="cmd">
		/// 実行すべきコマンド。
		/// 例：Command.Show[0]:0 Command.ShowAllWindow[1]:1
		/// </param>
		/// <param name="args">
		/// 実行すべきコマンドの引数。
		/// 例：Command.Display.Demo.Recalc[0]:0
		/// </param>
		public void OnChildCommand
		(
		 string[] cmd,
		 string[] args
		)
		{
			if(2 <= cmd.Length)
			{
				// A panel under the mouse is used only if it is a viewport bar or zoom bar;
				// otherwise the commands act on this form's own panel.
				DrawingPanel panel = mainForm.MouseEnterPanel as DrawingPanel;
				if(panel != null)
				{
					if(!panel.IsViewportBar && !panel.IsZoomBar)
					{
						panel = null;
					}
				}

				// レイアウトへの関数。
				if(cmd[1] == "SelectLayout")
				{
					if(2 <= args.Length)
					{
						uint layoutID = ValleLia.Math.StringConvert.ToUInt32(args[1]);
						// ID 0 is ignored; layout redraw is turned off before the tab switch.
						if(layoutID != 0)
						{
							drawingPanel.SetRedrawLayout(false);
							layoutTabPanel.SelectedID = layoutID;
						}
					}
				}
				// ビューポートへの関数。
				else if(cmd[1] == "Zoom")
				{
					// The zoom parameter comes from cmd[2] when present, otherwise from args[1].
					if(cmd.Length >= 3)
					{
						if(panel != null)
						{
							panel.ZoomCommand(cmd[2]);
						}
						else
						{
							drawingPanel.ZoomCommand(cmd[2]);
						}
					}
					else
					{
						if(panel != null)
						{
							panel.ZoomCommand(args[1]);
						}
						else
						{
							drawingPanel.ZoomCommand(args[1]);
						}
					}
				}
				else if(cmd[1] == "Scroll")
				{
					if(panel != null)
					{
						panel.ScrollCommand(cmd[2]);
					}
					else
					{
						drawingPanel.ScrollCommand(cmd[2]);
					}
				}
				else if(cmd[1] == "ViewportScroll")
				{
					if(panel != null)
					{
						// Viewport scrolling is refused with a beep while a viewport or zoom bar
						// is under the mouse.
						SystemSounds.Beep.Play();
					}
					else
					{
						document.ViewportScrollCommand(drawingPanel, cmd[2]);
					}
				}
				else if(cmd[1] == "ZoomBar")
				{
					bool center = false;
					if(args.Length > 1)
						center = (args[1] == "Center");

					document.ShowZoomBar(drawingPanel, center);
				}
				else if(cmd[1] == "NextLayout")
				{
					layoutTabPanel.NextTab();
				}
				else if(cmd[1] == "PrevLayout")
				{
					layoutTabPanel.PrevTab();
				}
				else if(cmd[1] == "NextLayoutGroup")
				{
					layoutTabPanel.NextGroup();
				}
				else if(cmd[1] == "PrevLayoutGroup")
				{
					layoutTabPanel.PrevGroup();
				}
				else if(cmd[1] == "StackDrawRange")
				{
					DrawingPanel panel1 = drawingPanel;
					RectangleF drawRange = drawingPanel.GetDrawRange();

					// The stack stores the layout ID with each range, so a pop can return to
					// another layout.
					drawingPanel.StackDrawRange.Push(panel1.LayoutID, drawRange);
				}
				else if(cmd[1] == "PopDrawRange")
				{

					uint layoutID = 0;
					RectangleF drawRange = new RectangleF();

					if(drawingPanel.StackDrawRange.Pop(ref layoutID, ref drawRange))
					{
						// The tab is switched before the range is set, so the range applies to the
						// restored layout.
						layoutTabPanel.SelectedID = layoutID;
						drawingPanel.SetDrawRange(drawRange,false);
					}
				}
				else if(cmd[1] == "ShowBackButton")
				{
					if(2 <= args.Length)
					{
						drawingPanel.ShowBackButtonViewportID = ValleLia.Math.StringConvert.ToUInt32(args[1]);
					}
				}
				else if(cmd[1] == "DrawRange")
				{
					OnDrawRange(cmd, args);
				}
			}
		}
		/// <summary>
		/// ウィンドウがコマンドスクリプトから実行可能なステートの。
		/// </summary>
		/// <param name="cmd">
		/// ステートを求めるべきコマンド。
		/// 例：Command.Show[0]:0 Command.ShowAllWindow[1]:1
		/// </param>
		/// <param name="args">
		/// ステートを求めるべきコマンドの引数。
		/// 例：Command.Display.Demo.Recalc[0]:0
		/// </param>
		/// <param name="status">
		/// コマンドのステート。
		/// </param>
		public void OnChildCommandStatus
		(
		 string[] cmd,
		 string[] args,
		 CommandStatus status
		)
		{
			if(cmd.Length >= 2)
			{
				// レイアウトへの関数。
				if(cmd[1] == "SelectLayout")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "SelectViewport")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "Zoom")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "Scroll")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "ViewportScroll")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "ZoomBar")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "NextLayout")
				{
					status.Enabled = layoutTabPanel.IsEnabledNextTab();
				}
				else if(cmd[1] == "PrevLayout")
				{
					status.Enabled = layoutTabPanel.IsEnabledPrevTab();
				}
				else if(cmd[1] == "NextLayoutGroup")
				{
					status.Enabled = layoutTabPanel.IsEnabledNextGroup();
				}
				else if(cmd[1] == "PrevLayoutGroup")
				{
					status.Enabled = layoutTabPanel.IsEnabledPrevGroup();
				}
				else if(cmd[1] == "StackDrawRange")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "PopDrawRange")
				{
					// Popping is enabled only while the stack holds an entry.
					status.Enabled = (drawingPanel.StackDrawRange.Count > 0);
				}
				else if(cmd[1] == "ShowBackButton")
				{
					status.Enabled = true;
				}
				else if(cmd[1] == "DrawRange")
				{
					OnDrawRangeStatus(cmd, args, status);
				}
			}
		}
		/// <summary>
		/// ウィンドウがコマンドスクリプトから実行可能な、ドロップダウンメニューのアイテムを求める。
		/// </summary>
		/// <param name="cmd">
		/// ドロップダウンメニューを求めるべきコマンド。
		/// 例：Command.Show[0]:0 Command.ShowAllWindow[1]:1
		/// </param>
		/// <param name="args">
		/// ドロップダウンメニューを求めるべきコマンドの引数。
		/// 例：Command.Display.Demo.Recalc[0]:0
		/// </param>
		/// <param name="owner">
		/// ドロップダウンメニューを求めるべきコマンドを含んでいるMainFormBar。
		/// </param>
		public void OnChildCommandDropDown
		(
		 string[] cmd,
		 string[] args,
		 Rectangle bounds,
		 Form owner
		)
		{
		}

		/// <summary>
		/// cmd[2] names the action; args[1] is the layout ID (default 0) and args[2] the range
		/// index, which defaults to uint.MaxValue and becomes -1 when cast to int. Ranges are read
		/// from the "DrawRange" settings section on each call.
		/// </summary>
		public void OnDrawRange(string[] cmd, string[] args)
		{
			if (cmd.Length >= 3)
			{
				RangeCollection ranges = new RangeCollection();
				string sectionName = "DrawRange";

				ranges.Load(document.Database.Settings, sectionName);

				uint layoutID = (args.Length > 1) ? ValleLia.Math.StringConvert.ToUInt32(args[1]) : 0;
				uint xID = (args.Length > 2) ? ValleLia.Math.StringConvert.ToUInt32(args[2]) : uint.MaxValue;

				bool save = false;

				if(cmd[2] == "Save")
				{
					RectangleF range = drawingPanel.GetDrawRange();
					// Save appends the current visible range to the layout's list.
					ranges.Add(layoutID, range);
					save = true;
				}
				else if(cmd[2] == "Load")
				{
					if(ranges.Contains(layoutID, (int)xID))
					{
						RectangleF range = ranges.GetRange(layoutID, (int)xID);
						drawingPanel.SetDrawRange(range,false);
					}
				}
				// 指定したデータを削除する。
				else if(cmd[2] == "Remove")
				{
					if(ranges.Contains(layoutID, (int)xID))
					{
						ranges.Remove(layoutID, (int)xID);
						save = true;
					}
				}
				// 指定したレイアウトのデータを削除する。
				else if(cmd[2] == "Clear")
				{
					if(ranges.Contains(layoutID))
					{
						ranges.Clear(layoutID);
						save = true;
					}
				}

				// After any change, ranges of layouts no longer in the database are cleared before
				// the section is written back; Load writes nothing.
				if(save)
				{
					// ナイ場合はデータを消す。
					uint[] ids = ranges.GetIDs();
					for(int i=0; i<ids.Length; i++)
					{
						uint id = ids[i];
						if(!document.Database.Layouts.Contains(id))
							ranges.Clear(id);
					}

					ranges.Save(document.Database.Settings, sectionName);
				}

				GC.KeepAlive(this);
			}
		}

		public void OnDrawRangeStatus(string[] cmd, string[] args, CommandStatus status)
		{
			// DrawRange commands are always reported as enabled, whatever the action.
			status.Enabled = true;

			GC.KeepAlive(this);
		}
	}
}
