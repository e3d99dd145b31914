/*
 * Draws a clickable add-in tile whose image, text and two child labels are all placed by one
 * layout routine, GetBounds, scaled by the factor that ScaleControl records. OnPaint and OnLayout
 * both call GetBounds on the client rectangle. Painting uses the image and text areas, and layout
 * moves the installed label and the help icon. The mouse handlers, including those forwarded from
 * the installed label, keep the hot and mouseDown flags that choose the drawn button state. A left
 * press and release on the tile runs OnButtonClick, which toggles Checked, raises
 * InstallButtonClick and, unless a handler cancels, flips the installed label's visibility.
 */
#region using

using ValleLia.Math;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

#endregion

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// Passed to InstallButtonClick handlers; setting Cancel to true makes OnButtonClick restore
	/// Checked and leave the installed label unchanged.
	/// </summary>
	public class AddinSettingButtonInstallButtonClickEventArgs : EventArgs
	{
		public AddinSettingButtonInstallButtonClickEventArgs()
		{
		}

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}

		private bool cancel;
	}

	public class AddinSettingButton : UserControl
	{
		public AddinSettingButton()
		{
			SuspendLayout();

			// ダブルバッファ
			DoubleBuffered = true;

			// Hidden until an uncancelled click toggles it; OnLayout sets its bounds, and its
			// mouse events go to the tile's own handlers so a press on it still counts as a press
			// on the tile.
			addinInstalledLabel = new Label();
			addinInstalledLabel.Enabled = true;
			addinInstalledLabel.Visible = false;
			addinInstalledLabel.Size = new Size(22, 22);
			addinInstalledLabel.Text = "インストール済";
			addinInstalledLabel.TextAlign = ContentAlignment.MiddleCenter;
			addinInstalledLabel.BackColor = Color.Transparent;
			addinInstalledLabel.MouseMove += new MouseEventHandler(OnMouseMove_AddinInstalledLabel);
			addinInstalledLabel.MouseDown += new MouseEventHandler(OnMouseDown_AddinInstalledLabel);
			addinInstalledLabel.MouseUp += new MouseEventHandler(OnMouseUp_AddinInstalledLabel);
			Controls.Add(addinInstalledLabel);

			helpIcon = new Label();

			helpIcon.Size = new Size(16, 16);
			if (Application.SmallImages != null)
			{
				var key = "Help";
				helpIcon.Image = Application.SmallImages[key];
			}
			else
			{
				helpIcon.Image = Application.CreateSmallImageForDesigner("Help");
			}

			if (Application.Cursors != null)
			{
				string key = "Help";
				helpIcon.Cursor = Application.Cursors[key];
			}
			// A click on the help icon goes to OnHintLabelClick, which starts AddinUrl.
			helpIcon.Click += new EventHandler(OnHintLabelClick);
			Controls.Add(helpIcon);
			// Passing false skips an immediate layout pass; OnLayout places both labels on the
			// next layout.
			ResumeLayout(false);
		}

		#region 共有メソッド

		protected void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state)
		{
			// Insets the rectangle by one pixel on each side, so (0,0,200,200) becomes
			// (1,1,198,198); the Normal and Disabled states draw no border at all.
			bounds.X += 1;
			bounds.Y += 1;

			bounds.Width -= 2;
			bounds.Height -= 2;

			if (state == ButtonState.Hot)
			{
				Color color = Color.FromKnownColor(KnownColor.Highlight);
				ControlPaint.DrawRectangleInner(graphics, bounds, color);
			}
			else if (state == ButtonState.Pressed)
			{
				Color color;

				// Pressed fills the background first so that the Highlight border drawn next stays
				// on top of it.
				color = Color.FromKnownColor(KnownColor.AliceBlue);
				ControlPaint.FillRectangle(graphics, bounds, color);

				color = Color.FromKnownColor(KnownColor.Highlight);
				ControlPaint.DrawRectangleInner(graphics, bounds, color);
			}

			GC.KeepAlive(this);
		}

		protected void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state)
		{
			Image image = GetButtonImage();
			if (image != null)
			{
				// Centers the image, so a 32-pixel image in a 200-wide area gets x = (200-32)/2 =
				// 84; a null image draws nothing.
				int x = (bounds.Width - image.Width) / 2;
				int imageX = bounds.X + x;

				int y = (bounds.Height - image.Height) / 2;
				int imageY = bounds.Y + y;

				if (state == ButtonState.Disabled)
				{
					Color backColor = BackColor;

					// Disabled draws a greyed copy blended with BackColor instead of the image
					// itself.
					System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, image, imageX, imageY, backColor);
				}
				else
				{
					graphics.DrawImage(image, imageX, imageY, image.Width, image.Height);
				}
			}

			GC.KeepAlive(this);
		}

		protected void DrawText(Graphics graphics, Rectangle bounds, ButtonState state)
		{
			Color color = default(Color);

			if (state == ButtonState.Disabled)
			{
				color = SystemColors.GrayText;
			}
			else
			{
				color = ForeColor;
			}

			string text = GetButtonText();
			// Text is centered both ways, wraps at word breaks and ends with an ellipsis when it
			// does not fit.
			TextRenderer.DrawText((IDeviceContext)graphics, text, Font, bounds, color
				, (TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter
				| TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak));

			GC.KeepAlive(this);
		}

		protected Image GetButtonImage()
		{
			Image image = null;
			// Without an image key the result is null, which DrawImage treats as nothing to draw.
			if (!string.IsNullOrEmpty(this.addinImageKey))
			{
				if (Application.LargeImages != null)
				{
					string key = this.addinImageKey;
					image = Application.LargeImages[key];
				}
				else
				{
					image = Application.CreateLargeImageForDesigner(this.addinImageKey);
				}
			}

			GC.KeepAlive(this);
			return image;
		}

		protected string GetButtonText() => this.addinText;
		/// <summary>
		/// Every offset is a design-time pixel value multiplied by scaleFactor and rounded. At a
		/// factor of 1.5, 20 becomes 30, 32 becomes 48 and 120 becomes 180. scaleFactor stays (1,1)
		/// until ScaleControl records it, so before that every size is the design-time size.
		/// </summary>
		protected void GetBounds(Rectangle bounds, ref Rectangle imageBounds
			, ref Rectangle textBounds, ref Rectangle buttonBounds, ref Rectangle checkBounds)
		{
			// At factor 1, zero Padding and bounds (0,0,200,200), the steps below give image
			// (0,20,200,32), text (0,60,200,26), button (40,92,120,22) and check (168,16,16,16).
			textBounds = bounds;
			textBounds.X += Padding.Left;
			textBounds.Y += Padding.Top;
			textBounds.Width -= Padding.Horizontal;
			textBounds.Height -= Padding.Vertical;

			double d = Calc.Round(this.scaleFactor.Height * 20, 0);
			int i = (int)d;
			textBounds.Y += i;

			d = Calc.Round(this.scaleFactor.Height * 20, 0);
			i = (int)d;
			textBounds.Height -= i;

			// The image area starts as the padded area below the 20-pixel top margin; only its
			// height is replaced afterward.
			imageBounds = textBounds;

			checkBounds = bounds;

			Image image = GetButtonImage();

			d = Calc.Round(this.scaleFactor.Width * 32, 0);
			i = (int)d;

			d = Calc.Round(this.scaleFactor.Height * 32, 0);
			i = (int)d;
			imageBounds.Height = i;

			d = Calc.Round(this.scaleFactor.Height * 8, 0);
			i = (int)d;
			// The text area starts 8 pixels below the bottom of the image area.
			textBounds.Y += i + imageBounds.Height;

			d = Calc.Round(this.scaleFactor.Height * 26, 0);
			i = (int)d;
			textBounds.Height = i;

			d = Calc.Round(this.scaleFactor.Width * 120, 0);
			i = (int)d;
			buttonBounds.Width = i;

			// Centers the button under the text, so a 200-wide area gives (200-120)/2 = 40.
			int x = (textBounds.Width - buttonBounds.Width) / 2;
			buttonBounds.X = textBounds.X + x;

			d = Calc.Round(this.scaleFactor.Height * 32, 0);
			i = (int)d;
			buttonBounds.Y = textBounds.Y + i;

			d = Calc.Round(this.scaleFactor.Height * 22, 0);
			i = (int)d;
			buttonBounds.Height = i;

			checkBounds = bounds;
			d = Calc.Round(this.scaleFactor.Width * 16, 0);
			i = (int)d;
			checkBounds.Width = i;

			d = Calc.Round(this.scaleFactor.Height * 16, 0);
			i = (int)d;
			checkBounds.Height = i;

			d = Calc.Round(this.scaleFactor.Width * 16, 0);
			i = (int)d;
			// Puts the check area 16 pixels in from the right edge: 0 - 16 - 16 + 200 = 168.
			checkBounds.X = bounds.X - i - checkBounds.Width + bounds.Width;

			d = Calc.Round(this.scaleFactor.Height * 16, 0);
			i = (int)d;
			checkBounds.Y = bounds.Y + i;

			GC.KeepAlive(this);
		}

		[Category("AddinSettingButton"), Description("インストールボタンクリック")]
		public event AddinSettingButtonInstallButtonClickEventHandler InstallButtonClick;

		protected void raise_InstallButtonClick(object value0, AddinSettingButtonInstallButtonClickEventArgs value1)
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot make the call fail.
			AddinSettingButtonInstallButtonClickEventHandler h = InstallButtonClick;
			if (h != null)
			{
				h(value0, value1);
			}
		}

		#endregion

		#region プロパティ

		private string addinText;
		[Description("アドインのテキスト")]
		[Category("AddinSettingButton")]
		[DefaultValue("")]
		[Localizable(true)]
		[Browsable(true)]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string AddinText
		{
			get
			{
				return this.addinText;
			}
			set
			{
				this.addinText = value;
				Invalidate();
			}
		}

		[Description("アドインのボタンテキスト表示有無")]
		[Category("AddinSettingButton")]
		[DefaultValue("")]
		[Localizable(true)]
		[Browsable(true)]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public bool IsAddinButtonTextShow
		{
			get
			{
				// The installed label's visibility is the only storage for this value.
				bool visible = addinInstalledLabel.Visible;
				GC.KeepAlive(this);
				return visible;
			}
			set
			{
				addinInstalledLabel.Visible = value;
				Invalidate();
			}
		}

		private string addinImageKey;
		[Description("アドインのイメージキー")]
		[Category("AddinSettingButton")]
		[DefaultValue("")]
		[Browsable(true)]
		public string AddinImageKey
		{
			get
			{
				return this.addinImageKey;
			}
			set
			{
				this.addinImageKey = value;
				Invalidate();
			}
		}

		private string addinUrl;

		[Description("アドインの紹介ページ")]
		[Category("AddinSettingButton")]
		[DefaultValue("")]
		[Localizable(true)]
		[Browsable(true)]
		public string AddinUrl
		{
			get
			{
				return this.addinUrl;
			}
			set
			{
				this.addinUrl = value;
				Invalidate();
			}
		}

		private bool @checked;

		[Description("チェック")]
		[Category("AddinSettingButton")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool Checked
		{
			get
			{
				return @checked;
			}
			set
			{
				// Repaints only when the value actually changes.
				if (@checked != value)
				{
					this.@checked = value;
					Invalidate();
				}
			}
		}



		private bool hot;
		private bool mouseDown;

		private SizeF scaleFactor = new SizeF(1f, 1f);

		#endregion

		#region コントロールのオーバーライド

		protected override void ScaleControl(SizeF factor, System.Windows.Forms.BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			// Only a scale that covers all bounds updates the stored factor; partial scales leave
			// the earlier factor in use.
			if (specified == System.Windows.Forms.BoundsSpecified.All)
			{
				scaleFactor = factor;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = ClientRectangle;
			Color backColor = BackColor;

			ControlPaint.FillRectangle(e.Graphics, bounds, backColor);

			ButtonState state = default(ButtonState);

			// Disabled takes precedence over hover, and while the tile is hot, a held left button
			// shows Pressed.
			if (!Enabled)
			{
				state = ButtonState.Disabled;
			}
			else if (hot)
			{
				state = mouseDown ? ButtonState.Pressed : ButtonState.Hot;
			}
			else
			{
				state = ButtonState.Normal;
			}

			Rectangle textBounds = default(Rectangle);
			Rectangle imageBounds = default(Rectangle);
			Rectangle buttonBounds = default(Rectangle);
			Rectangle checkBounds = default(Rectangle);

			// GetBounds takes the image rectangle before the text rectangle, so the local
			// textBounds receives the image area and imageBounds the text area. The draw calls
			// below therefore put the image and the text in their intended areas.
			GetBounds(bounds, ref textBounds, ref imageBounds, ref buttonBounds, ref checkBounds);

			DrawBorder(e.Graphics, bounds, state);
			DrawImage(e.Graphics, textBounds, state);
			DrawText(e.Graphics, imageBounds, state);

			GC.KeepAlive(this);
		}

		protected override void OnLayout(LayoutEventArgs eventargs)
		{
			base.OnLayout(eventargs);

			Rectangle bounds = ClientRectangle;

			Rectangle textBounds = default(Rectangle);
			Rectangle imageBounds = default(Rectangle);
			Rectangle buttonBounds = default(Rectangle);
			Rectangle checkBounds = default(Rectangle);

			GetBounds(bounds, ref textBounds, ref imageBounds, ref buttonBounds, ref checkBounds);
			// Only the button and check areas are used here: the installed label takes the button
			// area and the help icon takes the check area.
			addinInstalledLabel.Bounds = buttonBounds;
			helpIcon.Bounds = checkBounds;
			GC.KeepAlive(this);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			bool value;

			Point point = e.Location;
			Rectangle bounds = ClientRectangle;

			value = bounds.Contains(point);

			// Refresh repaints at once, but only when the hot flag changes, so moving within the
			// tile does not redraw it.
			if (hot != value)
			{
				this.hot = value;
				Refresh();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// Clearing mouseDown means a later OnMouseUp finds no press and raises no click.
			if (hot || mouseDown)
			{
				this.mouseDown = false;
				this.hot = false;
				Refresh();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// A press counts only for the left button while the pointer is already over the tile.
			if (e.Button == System.Windows.Forms.MouseButtons.Left && hot)
			{
				this.mouseDown = true;
				Refresh();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (e.Button == System.Windows.Forms.MouseButtons.Left && mouseDown)
			{
				// wasHot keeps the flag from before the release, and hot is then recomputed from
				// the current cursor position.
				bool wasHot = hot;
				mouseDown = false;
				hot = ClientRectangle.Contains(PointToClient(MousePosition));

				// A click fires only if the pointer was over the tile and the control is enabled;
				// otherwise the tile is only repainted in its unpressed state.
				if (wasHot && Enabled)
				{
					Refresh();
					OnButtonClick(EventArgs.Empty);
				}
				else
				{
					Refresh();
				}
			}
		}
		#endregion

		#region イベントハンドラのオーバーライド

		protected virtual void OnButtonClick(EventArgs e)
		{
			// Checked is flipped before the event so handlers see the new value. For example,
			// false becomes true, and if a handler sets Cancel it returns to false and the
			// installed label stays as it was.
			var AddinSettingButtonInstallButtonClickEventArgs = new AddinSettingButtonInstallButtonClickEventArgs();
			bool wasChecked = Checked;
			Checked = !Checked;
			raise_InstallButtonClick(this, AddinSettingButtonInstallButtonClickEventArgs);

			if (AddinSettingButtonInstallButtonClickEventArgs.Cancel == true)
			{
				Checked = wasChecked;
			}
			else
			{
				IsAddinButtonTextShow = !IsAddinButtonTextShow;
			}
		}

		#endregion

		private Label addinInstalledLabel;

		/// <summary>
		/// Forwards the label's mouse events to the tile, with the event location still in the
		/// label's own coordinates.
		/// </summary>
		private void OnMouseMove_AddinInstalledLabel(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(e);
			OnMouseMove(e);
		}

		private void OnMouseDown_AddinInstalledLabel(object sender, MouseEventArgs e)
		{
			base.OnMouseDown(e);
			OnMouseDown(e);
		}

		private void OnMouseUp_AddinInstalledLabel(object sender, MouseEventArgs e)
		{
			base.OnMouseUp(e);
			OnMouseUp(e);
		}

		private Label helpIcon;

		/// <summary>
		/// ヘルプラベルがクリックされた
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnHintLabelClick(object sender, EventArgs e)
		{
			try
			{
				// AddinUrl is passed to Process.Start as is, and any exception it throws is shown
				// through ShowError with the control's Text.
				System.Diagnostics.Process.Start(AddinUrl);
			}
			catch (Exception ex)
			{
				Application.MessageBox.ShowError(ex.Message, Text);
			}
			GC.KeepAlive(this);
		}
	}
}
