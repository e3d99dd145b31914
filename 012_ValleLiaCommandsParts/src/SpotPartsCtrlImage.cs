/*
 * Shows an image taken from a hosted parts control, with marker handles drawn over it that the
 * user can click to pick a point. OnInitializeCtrl creates the hosted control by class name, puts
 * it in the left panel and subscribes ImageChanged to that control's ImageChanged event. Each
 * ImageChanged call reloads the picture, the debug path and the handle points from the hosted
 * control. Paint and MouseDown both use GetRatioAndOffset, so markers and clicks map image
 * coordinates to the same box coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts {
	public class SpotPartsCtrlImage : SpotPartsControl {

		private System.Windows.Forms.PictureBox pictureBoxImg;
		private ValleLia.Forms.Controls.SplitContainer splitContainerCtrl;
		private System.Windows.Forms.TextBox textBoxDebugPath;
		protected System.ComponentModel.Container components;

		private bool sizeSet;
		/// <summary>
		/// Handle points and selected index from the hosted control. This is null until
		/// ImageChanged runs, and while it is null Paint and MouseDown do nothing.
		/// </summary>
		private SpotPartsControl.HandlePointInfo handlePointInfo;

		public SpotPartsCtrlImage() {
			try {
				// この呼び出しはデザイナで必要です。
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				sizeSet			= false;
				handlePointInfo = null;
			}
			catch {
				// Releases what InitializeComponent already created before the exception goes on
				// to the caller.
				Dispose(true);
				throw;
			}
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			try {
				if(disposing)
				{
					components?.Dispose();
				}
			}
			finally {
				// base.Dispose runs even if disposing components throws.
				base.Dispose(disposing);
			}
		}

		#region マウス処理
		//========================================

		/**
		 *------------------------------
		 *	ポイント座標
		 *------------------------------
		**/
		private void GetRatioAndOffset(ref double ratio_x, ref double ratio_y, ref int offset_x, ref int offset_y)
		{
			// Reproduces the scale and centring the PictureBox applies. An axis gets a ratio only
			// when the box is not larger than the image on that axis, the smaller ratio is used
			// for both, and the leftover space is split evenly. Example: client 200x100 and image
			// 400x400 give 0.5 and 0.25, both become 0.25, the image draws at 100x100 and the
			// offsets are 50 and 0. Requires Image to be non-null.
			ratio_x = 1;
			ratio_y = 1;
			offset_x = 0;
			offset_y = 0;

			Size area = pictureBoxImg.ClientSize;
			Size picture_size = pictureBoxImg.Image.Size;

			//	現在の倍率計算
			if( pictureBoxImg.Width <= pictureBoxImg.Image.Width )	{
				ratio_x = ((double)area.Width) / picture_size.Width;
			}
			if( pictureBoxImg.Height <= pictureBoxImg.Image.Height )	{
				ratio_y = ((double)area.Height) / picture_size.Height;
			}
			if( ratio_x < ratio_y )	{
				ratio_y = ratio_x;
			}
			else {
				ratio_x = ratio_y;
			}
			picture_size.Width  = (int)(ratio_x * picture_size.Width);
			picture_size.Height = (int)(ratio_y * picture_size.Height);

			offset_x = (int)((area.Width - picture_size.Width ) / 2.0);
			offset_y = (int)((area.Height - picture_size.Height) / 2.0);
		}

		private void PictureBoxImg_Resize(object sender, System.EventArgs e)
		{
			if( pictureBoxImg.Image != null ) {
				// Images that fit in both directions are centred at their own size. Larger ones
				// are zoomed down keeping the aspect ratio, which is the case GetRatioAndOffset
				// scales for.
				if( pictureBoxImg.Image.Width <= pictureBoxImg.Width
				 && pictureBoxImg.Image.Height <= pictureBoxImg.Height )	{
					pictureBoxImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
				}
				else {
					pictureBoxImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
				}
			}
		}

		private void PictureBoxImg_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if( handlePointInfo != null ) {
				if( pictureBoxImg.Image == null )	{
					return;
				}

				double ratio_x = 1, ratio_y = 1;
				int offset_x = 0, offset_y = 0;
				GetRatioAndOffset(ref ratio_x, ref ratio_y, ref offset_x, ref offset_y);

				// Pen width is one logical pixel converted for the current DPI.
				Pen p = new Pen(Color.Black, ValleLia.Application.DpiHelper.ToDevice(1));

				// start and old hold the scaled position of the selected point once it has been
				// drawn, and (0,0) before that. A circle is skipped when its point sits at that
				// position.
				Point old = new Point(0, 0);
				Point start = new Point(0, 0);
				// The selected point gets a 9x9 square and the others get 7x7 circles. Each marker
				// size goes through ToDevice, then the marker is moved to the scaled point plus the
				// centring offset. MouseDown uses the same steps, so hit areas match what is
				// drawn.
				for(int i = 0; i < handlePointInfo.PointList.Length; i ++) {
					int x1 = (int)(handlePointInfo.PointList[i].X * ratio_x);
					int y1 = (int)(handlePointInfo.PointList[i].Y * ratio_y);
					int x2 = (int)(handlePointInfo.PointList[i].X * ratio_x);
					int y2 = (int)(handlePointInfo.PointList[i].Y * ratio_y);

					if( handlePointInfo.SelectedIndex == i )	{
						Rectangle r1 = new Rectangle(-4, -4, 9, 9);
						Rectangle r2 = new Rectangle(-4, -4, 9, 9);
						r1 = ValleLia.Application.DpiHelper.ToDevice(r1);
						r2 = ValleLia.Application.DpiHelper.ToDevice(r2);
						r1.Offset(x1 + offset_x, y1 + offset_y);
						r2.Offset(x2 + offset_x, y2 + offset_y);
						e.Graphics.FillRectangle(Brushes.LightSkyBlue, r1);
						e.Graphics.DrawRectangle(p, r1);

						start.X = x1;
						start.Y = y1;
						e.Graphics.FillRectangle(Brushes.LightSkyBlue, r2);
						e.Graphics.DrawRectangle(p, r2);
						old.X = x2;
						old.Y = y2;
					}
					else {
						Rectangle r1 = new Rectangle(-3, -3, 7, 7);
						Rectangle r2 = new Rectangle(-3, -3, 7, 7);
						r1 = ValleLia.Application.DpiHelper.ToDevice(r1);
						r2 = ValleLia.Application.DpiHelper.ToDevice(r2);
						r1.Offset(x1 + offset_x, y1 + offset_y);
						r2.Offset(x2 + offset_x, y2 + offset_y);
						if( start.X != x1 || start.Y != y1 )	{
							e.Graphics.DrawEllipse(p, r1);
						}
						if( old.X != x2 || old.Y != y2 )	{
							e.Graphics.DrawEllipse(p, r2);
						}
					}
				}

				if( p != null ) p.Dispose();
			}
		}

		private void PictureBoxImg_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( handlePointInfo != null ) {
				if( pictureBoxImg.Image == null )	{
					return;
				}

				double ratio_x = 1, ratio_y = 1;
				int offset_x = 0, offset_y = 0;
				GetRatioAndOffset(ref ratio_x, ref ratio_y, ref offset_x, ref offset_y);

				// Every point is hit-tested with the 9x9 box, scaled for DPI. The first point in
				// list order whose box holds the click becomes selected.
				for(int i = 0; i < handlePointInfo.PointList.Length; i ++) {
					int x1 = (int)(handlePointInfo.PointList[i].X * ratio_x);
					int y1 = (int)(handlePointInfo.PointList[i].Y * ratio_y);
					int x2 = (int)(handlePointInfo.PointList[i].X * ratio_x);
					int y2 = (int)(handlePointInfo.PointList[i].Y * ratio_y);
					Rectangle r1 = new Rectangle(-4, -4, 9, 9);
					Rectangle r2 = new Rectangle(-4, -4, 9, 9);
					r1 = ValleLia.Application.DpiHelper.ToDevice(r1);
					r2 = ValleLia.Application.DpiHelper.ToDevice(r2);
					r1.Offset(x1 + offset_x, y1 + offset_y);
					r2.Offset(x2 + offset_x, y2 + offset_y);
					if( r1.Contains(e.Location) || r2.Contains(e.Location))	{
						handlePointInfo.SelectedIndex = i;
						// ImageChanged reloads the image and handlePointInfo from the hosted
						// control, then Invalidate repaints the markers with the new selection.
						ImageChanged(null, null);
						pictureBoxImg.Invalidate();
						break;
					}
				}
			}
		}

		//========================================
		#endregion

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		protected void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCtrlImage));
			this.splitContainerCtrl = new ValleLia.Forms.Controls.SplitContainer();
			this.textBoxDebugPath = new System.Windows.Forms.TextBox();
			this.pictureBoxImg = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerCtrl)).BeginInit();
			this.splitContainerCtrl.Panel2.SuspendLayout();
			this.splitContainerCtrl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg)).BeginInit();
			this.SuspendLayout();
			//
			// splitContainerCtrl
			//
			resources.ApplyResources(this.splitContainerCtrl, "splitContainerCtrl");
			this.splitContainerCtrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainerCtrl.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerCtrl.Name = "splitContainerCtrl";
			//
			// splitContainerCtrl.Panel1
			//
			resources.ApplyResources(this.splitContainerCtrl.Panel1, "splitContainerCtrl.Panel1");
			//
			// splitContainerCtrl.Panel2
			//
			resources.ApplyResources(this.splitContainerCtrl.Panel2, "splitContainerCtrl.Panel2");
			this.splitContainerCtrl.Panel2.Controls.Add(this.textBoxDebugPath);
			this.splitContainerCtrl.Panel2.Controls.Add(this.pictureBoxImg);
			//
			// textBoxDebugPath
			//
			resources.ApplyResources(this.textBoxDebugPath, "textBoxDebugPath");
			this.textBoxDebugPath.Name = "textBoxDebugPath";
			//
			// pictureBoxImg
			//
			resources.ApplyResources(this.pictureBoxImg, "pictureBoxImg");
			this.pictureBoxImg.BackColor = System.Drawing.Color.White;
			this.pictureBoxImg.Name = "pictureBoxImg";
			this.pictureBoxImg.TabStop = false;
			this.pictureBoxImg.Resize += new System.EventHandler(this.PictureBoxImg_Resize);
			this.pictureBoxImg.Paint += new System.Windows.Forms.PaintEventHandler(this.PictureBoxImg_Paint);
			this.pictureBoxImg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureBoxImg_MouseDown);
			//
			// SpotPartsCtrlImage
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitContainerCtrl);
			this.Name = "SpotPartsCtrlImage";
			this.splitContainerCtrl.Panel2.ResumeLayout(false);
			this.splitContainerCtrl.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerCtrl)).EndInit();
			this.splitContainerCtrl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg)).EndInit();
			this.ResumeLayout(false);

		}

		/*** プロパティ ***/

		public override string CtrlType {
			get { return "Image"; }
		}

		/*** メソッド ***/

		public void ImageChanged(object sender, System.EventArgs e)
		{
			// Requires control to be set. This runs after OnInitializeCtrl creates it, once
			// directly and then on the control's ImageChanged event.
			pictureBoxImg.Image = control.GetImage();

			//デバック時は画像パスを取得する
			if( ValleLia.Application.Debug && ValleLia.Application.get_Debug("SpotCreate作成作業") ) {
				textBoxDebugPath.Text = control.GetImagePath();
			}

			this.handlePointInfo = control.GetHandlePointInfo();
			// Chooses the SizeMode for the new image, since the Resize event fires only when the
			// box size changes.
			this.PictureBoxImg_Resize(null, null);
		}

		public override void OnInitializeCtrl()
		{
			// Any previous hosted control is removed from the panel and disposed before a new one
			// is made, so one control is hosted at a time.
			if( this.control != null ) {
				this.splitContainerCtrl.Panel1.Controls.Clear();
				this.control.Dispose();
				this.control = null;
			}

			ValleLia.Tools.SpotPartsTree tree = this.Arg.SelectTreeList;
			// With no tree selection, no control is hosted and control stays null.
			if( tree != null ) {
				if( ValleLia.Application.Debug && ValleLia.Application.get_Debug("SpotCreate作成作業") ) {
					this.textBoxDebugPath.Visible = true;
				}

				string dll_full_path = "ValleLia.Commands.Parts";

				// Example: a CtrlClass of X gives the type name ValleLia.Commands.Parts.X.
				string ctrl_full_path = dll_full_path + "." + tree.CtrlClass;
				try {
					// Creates the class named by tree.CtrlClass in the "ValleLia.Commands.Parts"
					// assembly. A type that is not a SpotPartsControl fails the cast and lands in
					// the catch.
					SpotPartsControl ctrl = (SpotPartsControl)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(dll_full_path, ctrl_full_path);
					control = ctrl;
					ctrl.AutoSize	= true;
					ctrl.AutoScroll = true;
					// Arg is set before the child's own OnInitializeCtrl runs.
					ctrl.Arg		= this.Arg;
					if(control.IsDockStyleFill) {
						ctrl.Dock = System.Windows.Forms.DockStyle.Fill;
					}
					control.OnInitializeCtrl();
					this.splitContainerCtrl.Panel1.Controls.Add(control);

					control.PerformLayoutOfControls();
					// The first ImageChanged call fills the picture before the event is hooked up.
					// After that, later changes in the child refresh this view through the event.
					this.ImageChanged(null, null);

					control.ImageChanged += new System.EventHandler(this.ImageChanged);
				}
				catch	(Exception ex) {
					const string caption = "システムエラー";
					ValleLia.Application.MessageBox.Show(string.Format("コマンド（{0}）の作成ができませんでした。\n ", ex.Message),
									 caption,
									 MessageBoxButtons.OK,
									 MessageBoxIcon.Error);
					// Any failure during creation or set-up shows the message and leaves no hosted
					// control.
					this.control = null;
				}
			}
		}

		public override void OnClosingCtrl()
		{
		}

		public override void OnReShowCtrl()
		{
			if(control != null) {
				// Forwards the re-show to the hosted control when one exists.
				control.OnReShowCtrl();
			}
		}
	}

}
