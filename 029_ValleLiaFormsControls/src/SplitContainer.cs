/*
 * A SplitContainer that lays out its two panels itself. It keeps sizes and the splitter position
 * in double fields so repeated scaling does not accumulate rounding, and rounds them only when
 * they are read. Each setter stores its value, then UpdateFixPanelParamFromSplitterDistance
 * records what must survive a resize: a pixel size for a fixed Panel1 or Panel2, or a ratio when
 * neither is fixed. UpdatePanel then sets the panel bounds, while OnLayout runs the reverse
 * conversion before UpdatePanel. Dragging and arrow keys move the splitter through the
 * SplitterDistance setter, and nested fill-docked containers share one border through
 * SetInnerMostBorder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;


namespace ValleLia.Forms.Controls
{

	/// <summary> 拡張されたSplitContainerです。</summary>
	
	[Designer("System.Windows.Forms.Design.SplitContainerDesigner")]
	public class SplitContainer : System.Windows.Forms.SplitContainer, ISupportInitialize
	{

		private FixedPanel fixedPanel;
		/// <summary>
		/// Pixel size of the fixed panel along the split axis; used when fixedPanel is Panel1 or
		/// Panel2.
		/// </summary>
		private int fixedPanelSize;
		/// <summary>
		/// Splitter distance divided by the space left after the splitter; used when no panel is
		/// fixed.
		/// </summary>
		private double fixedPanelRatio;

		private bool panel1Collapsed;
		private bool panel2Collapsed;

		/// <summary>
		/// Kept as doubles so ScaleControl can multiply them without rounding each time; the public
		/// properties round on read.
		/// </summary>
		private double panel1MinSize;
		private double panel2MinSize;
		private double splitterWidth;
		private double splitterDistance;

		/// <summary>
		/// Cursor in place before the splitter hover cursor was set; non-null means the pointer is
		/// over the splitter, which OnPaint also uses to highlight it.
		/// </summary>
		private Cursor backupCursor;

		/// <summary>
		/// True from a single left click on the splitter until mouse up, mouse leave, or
		/// Escape/Enter.
		/// </summary>
		private bool splitterClick;

		/// <summary>
		/// Running splitter position during a drag, built from mouse deltas and clamped only when
		/// assigned.
		/// </summary>
		private int movingSplitterDistance;

		private Point lastMousePoint;

		/// <summary>
		/// When true, drag updates call Update instead of suspending and resuming drawing.
		/// </summary>
		public bool DisableSuspendDrawing;

		/// <summary> 新しいインスタンスを初期化します。</summary>
		public SplitContainer()
		{
			try
			{

				this.fixedPanel = FixedPanel.None;

                this.panel1MinSize = base.Panel1MinSize;
                this.panel2MinSize = base.Panel2MinSize;
                this.splitterWidth = base.SplitterWidth;
                this.splitterDistance = base.SplitterDistance;

                // Seeds the ratio from the base defaults, since fixedPanel is None at this point.
                this.UpdateFixPanelParamFromSplitterDistance();

			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		public new DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				base.Dock = value;

				// Fill docking changes how an enclosing container of this type assigns panel
				// borders, so it recomputes them.
				SplitterPanel panel = this.Parent as SplitterPanel;

				if (panel != null)
				{

					SplitContainer splitContainer = panel.Parent as SplitContainer;

					if (splitContainer != null)
					{
						splitContainer.SetInnerMostBorder(splitContainer);
					}
				}



				this.UpdateSplitterDistanceFromFixPanelParam();

				this.UpdatePanel();

			}
		}

		#region "プロパティ"

		public FixedPanel FixedPanel
		{
			get
			{
				return this.fixedPanel;
			}
			set
			{
				this.fixedPanel = value;

				this.UpdateFixPanelParamFromSplitterDistance();

			}
		}

		public bool Panel1Collapsed
		{
			get
			{
				return this.panel1Collapsed;
			}
			set
			{

				ValleLia.Application.Windows.SuspendDrawing(this);

				this.panel1Collapsed = value;

				this.Panel1.Visible = !value;

				// Both panels are never collapsed at once: collapsing Panel1 while Panel2 is
				// collapsed shows Panel2 again.
				if (this.panel1Collapsed && this.panel2Collapsed)
				{
					this.panel2Collapsed = false;

					this.Panel2.Visible = true;
				}

				// The fixed size or ratio is captured only while both panels are visible.
				if (!this.panel1Collapsed && !this.panel2Collapsed)
				{
					this.UpdateFixPanelParamFromSplitterDistance();
				}

				this.UpdatePanel();

				ValleLia.Application.Windows.ResumeDrawing(this);

			}
		}

		public bool Panel2Collapsed
		{
			get
			{
				return this.panel2Collapsed;
			}
			set
			{

				ValleLia.Application.Windows.SuspendDrawing(this);

				this.panel2Collapsed = value;

				this.Panel2.Visible = !value;

				if (this.panel2Collapsed && this.panel1Collapsed)
				{
					this.panel1Collapsed = false;
					
					this.Panel1.Visible = true;
				}

				if (!this.panel1Collapsed && !this.panel2Collapsed)
				{
					this.UpdateFixPanelParamFromSplitterDistance();
				}

				this.UpdatePanel();

				ValleLia.Application.Windows.ResumeDrawing(this);

			}
		}

		public new int Panel1MinSize
		{
			get
			{
				int value = (int)System.Math.Round(this.panel1MinSize);
				return value;
			}
			set
			{
				this.panel1MinSize = value;

				this.UpdateFixPanelParamFromSplitterDistance();

				this.UpdatePanel();

			}
		}

		public new int Panel2MinSize
		{
			get
			{
				int value = (int)System.Math.Round(this.panel2MinSize);
				return value;
			}
			set
			{
				this.panel2MinSize = value;

				this.UpdateFixPanelParamFromSplitterDistance();

				this.UpdatePanel();
			}
		}

		public new int SplitterWidth
		{
			get
			{
				int value = (int)System.Math.Round(this.splitterWidth);
				return value;
			}
			set
			{
				this.splitterWidth = value;

				this.UpdateFixPanelParamFromSplitterDistance();

				this.UpdatePanel();

			}
		}

		public new int SplitterDistance
		{
			get
			{

				int value = (int)System.Math.Round(this.splitterDistance);

				if (this.Orientation == Orientation.Vertical)
				{

					// Clamped on read between Panel1MinSize and client size minus Panel2MinSize
					// minus SplitterWidth; the upper bound is applied last and wins on conflict.
					// E.g. width 300, both minimums 25, splitter 4, stored 290: 294 > 275, so 271
					// is returned.
					if (value < this.Panel1MinSize)
					{
						value = this.Panel1MinSize;
					}

					int x = this.ClientSize.Width - this.Panel2MinSize;

					if (this.SplitterWidth + value > x)
					{

						value = (this.ClientSize.Width - this.Panel2MinSize) - this.SplitterWidth;
					}
				}
				else
				{

					if (value < this.Panel1MinSize)
					{
						value = this.Panel1MinSize;
					}

					int y = this.ClientSize.Height - this.Panel2MinSize;


					if (this.SplitterWidth + value > y)
					{

						value = (this.ClientSize.Height - this.Panel2MinSize) - this.SplitterWidth;
					}
				}

				return value;
			}
			set
			{

				// The raw value is stored, and UpdateFixPanelParamFromSplitterDistance then reads
				// it back through the clamped getter.
				this.splitterDistance = value;

				this.UpdateFixPanelParamFromSplitterDistance();

				this.UpdatePanel();

			}
		}

		/// <summary>
		/// Stored distance rounded but not clamped.
		/// </summary>
		public int SplitterDistanceInternal
		{
			get
			{
				int value = (int)System.Math.Round(this.splitterDistance);

				return value;
			}
		}

		public Rectangle SplitterRectangle
		{
			get
			{

				Rectangle r = new Rectangle();

				if (this.Orientation == Orientation.Vertical)
				{
					r.X = this.SplitterDistance;
					r.Y = 0;
					r.Width = this.SplitterWidth;
					r.Height = this.ClientSize.Height;
				}
				else
				{
					r.X = 0;
					r.Y = this.SplitterDistance;
					r.Width = this.ClientSize.Width;
					r.Height = this.SplitterWidth;
				}

				return r;
			}
		}

		#endregion
		#region "オーバーライドされたメソッド"

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{

			base.ScaleControl(factor, specified);

			// Only full-bounds scaling adjusts these, using the factor along the split axis; e.g.
			// factor 1.5 turns distance 100 into 150 and minimum 25 into 37.5, read back as 38.
			if (specified == BoundsSpecified.All)
			{
				double scale;
				if (this.Orientation == Orientation.Vertical)
				{
					scale = factor.Width;
				}
				else
				{
					scale = factor.Height;
				}

				this.panel1MinSize = this.panel1MinSize * scale;
				this.panel2MinSize = this.panel2MinSize * scale;
				this.splitterWidth = this.splitterWidth * scale;
				this.splitterDistance = this.splitterDistance * scale;

				this.UpdateFixPanelParamFromSplitterDistance();
			}
		}


		protected override void OnLayout(LayoutEventArgs e)
		{

			base.OnLayout(e);

			SetInnerMostBorder(this);

			// While a panel is collapsed the stored distance is kept unchanged.
			if (!this.panel1Collapsed && !this.panel2Collapsed )
			{

				this.UpdateSplitterDistanceFromFixPanelParam();

			}

			this.UpdatePanel();


			Rectangle r = this.SplitterRectangle;

			Invalidate(r);


		}
		protected override void OnPaint(PaintEventArgs e)
		{

			base.OnPaint(e);

			// The splitter outline is drawn while dragging, while focused, or while hovered.
			if (this.splitterClick || this.Focused || this.backupCursor != null)
			{

				Rectangle r = this.SplitterRectangle;

				Color c = SystemColors.ControlDark;

				ControlPaint.DrawIconButtonBorder(e.Graphics, r, c);

			}

		}

		protected override void OnMouseMove(MouseEventArgs e)
		{

			base.OnMouseMove(e);

			if (!this.splitterClick)
			{

				if (!this.IsSplitterFixed)
				{

					if (this.SplitterRectangle.Contains(e.Location))
					{
						// The cursor is swapped only once per hover; in design mode it is left
						// alone, though the splitter is still repainted.
						if (this.backupCursor == null)
						{

							if (!this.DesignMode)
							{
								this.backupCursor = this.Cursor;


								if (this.Orientation == Orientation.Vertical)
								{
									string s = "VSplit";

									this.Cursor = ValleLia.Application.Cursors[s];
								}
								else
								{
									string s = "HSplit";

									this.Cursor = ValleLia.Application.Cursors[s];
								}
							}

							Rectangle r = this.SplitterRectangle;

							this.Invalidate(r);
						}

					}
					else if (this.backupCursor != null)
					{
						this.Cursor = this.backupCursor;

						this.backupCursor = null;

						Rectangle r = this.SplitterRectangle;

						this.Invalidate(r);


					}
				}
				else if (this.backupCursor != null)
				{
					this.Cursor = this.backupCursor;

					this.backupCursor = null;

					Rectangle r = this.SplitterRectangle;

					this.Invalidate(r);


				}


			}
			else
			{

				if (this.lastMousePoint != e.Location)
				{

					if (this.Orientation == Orientation.Vertical)
					{

						// Adds the pointer movement along the split axis; e.g. starting at 100 and
						// moving from x 40 to 55 gives 115.
						this.movingSplitterDistance = this.movingSplitterDistance - this.lastMousePoint.X + e.Location.X;

					}
					else
					{

						this.movingSplitterDistance = this.movingSplitterDistance - this.lastMousePoint.Y + e.Location.Y;

					}

					this.lastMousePoint = e.Location;

					if (!this.DisableSuspendDrawing)
					{
						ValleLia.Application.Windows.SuspendDrawing(this);
					}

					int value = this.movingSplitterDistance;

					// Negative results become 0 here; the getter then raises the value to
					// Panel1MinSize when it is read.
					if (value >= 0)
					{
						this.SplitterDistance = value;
					}
					else
					{
						this.SplitterDistance = 0;
					}

					if (!this.DisableSuspendDrawing)
					{
						ValleLia.Application.Windows.ResumeDrawing(this, true);
					}
					else
					{
						Update();
					}
				}

			}


		}
		protected override void OnMouseLeave(EventArgs e)
		{

			base.OnMouseLeave(e);


			if (this.backupCursor != null)
			{
				this.Cursor = this.backupCursor;

				this.backupCursor = null;

				Rectangle r = this.SplitterRectangle;

				this.Invalidate(r);


			}

			this.splitterClick = false;


		}
		protected override void OnMouseDown(MouseEventArgs e)
		{

			base.OnMouseDown(e);


			if (!this.IsSplitterFixed)
			{

				if (this.SplitterRectangle.Contains(e.Location))
				{

					if (e.Button == MouseButtons.Left)
					{
						// Only a single click starts a drag, so a double click does not.
						if (e.Clicks == 1)
						{

							this.splitterClick = true;

							// Starts from the clamped distance so the drag begins where the
							// splitter is drawn.
							this.movingSplitterDistance = SplitterDistance;

							this.lastMousePoint = e.Location;

							Rectangle r = this.SplitterRectangle;

							this.Invalidate(r);
						}
					}

				}


			}

		}
		protected override void OnMouseUp(MouseEventArgs e)
		{

			base.OnMouseUp(e);

			this.splitterClick = false;

			Rectangle r = this.SplitterRectangle;

			this.Invalidate(r);

		}


		protected override void OnKeyDown(KeyEventArgs e)
		{

			base.OnKeyDown(e);


			if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Up)
			{

				Keys value = e.KeyCode;

				int sd = this.SplitterDistance;

				// Right/Down increase and Left/Up decrease by SplitterIncrement, whatever the
				// orientation.
				if (value == Keys.Right || value == Keys.Down)
				{
					sd = sd + this.SplitterIncrement;
				}
				else
				{
					sd = sd - this.SplitterIncrement;
				}

				ValleLia.Application.Windows.SuspendDrawing(this);

				if (sd >= 0)
				{
					this.SplitterDistance = sd;
				}
				else
				{
					this.SplitterDistance = 0;
				}

				ValleLia.Application.Windows.ResumeDrawing(this, true);

			}

		}
		protected override void OnKeyUp(KeyEventArgs e)
		{

			base.OnKeyUp(e);

		}
		protected override bool ProcessDialogKey(Keys keyData)
		{


			if (keyData == Keys.Escape || keyData == Keys.Enter)
			{

				// Escape or Enter ends a drag and releases capture; the distance reached so far is
				// kept and the key is consumed.
				if (this.splitterClick)
				{

					this.splitterClick = false;

					this.Capture = false;

					Rectangle r = this.SplitterRectangle;

					this.Invalidate(r);

					return true;
				}
			}
			return base.ProcessDialogKey(keyData);
		}


		protected override void WndProc(ref Message msg)
		{
			base.WndProc(ref msg);
		}

		#endregion
		#region "その他のメソッド"

		private void UpdatePanel()
		{

			Rectangle bounds1 = this.Panel1.Bounds;

			Rectangle bounds2 = this.Panel2.Bounds;

			// A collapsed panel's bounds are left unchanged while the other fills the client area.
			if (this.Panel1Collapsed && !this.Panel2Collapsed)
			{

				bounds2.X = 0;
				bounds2.Y = 0;
				bounds2.Width = this.ClientSize.Width;
				bounds2.Height = this.ClientSize.Height;

			}
			else if (!this.Panel1Collapsed && this.Panel2Collapsed)
			{

				bounds1.X = 0;
				bounds1.Y = 0;
				bounds1.Width = this.ClientSize.Width;
				bounds1.Height = this.ClientSize.Height;

			}
			else if (!this.Panel1Collapsed && !this.Panel2Collapsed)
			{
				if (this.Orientation == Orientation.Vertical)
				{

					bounds1.X = 0;
					bounds1.Y = 0;
					// E.g. vertical, width 300, distance 100, splitter 4: Panel1 is 100 wide and
					// Panel2 starts at 104 with width 196.
					bounds1.Width = SplitterDistance;
					bounds1.Height = this.ClientSize.Height;

					bounds2.X = SplitterDistance + SplitterWidth;
					bounds2.Y = 0;

					int x = this.ClientSize.Width - SplitterDistance;

					bounds2.Width = x - SplitterWidth;

					bounds2.Height = this.ClientSize.Height;
				}
				else
				{

					bounds1.X = 0;
					bounds1.Y = 0;
					bounds1.Width = this.ClientSize.Width;
					bounds1.Height = SplitterDistance;

					bounds2.X = 0;
					bounds2.Y = SplitterDistance + SplitterWidth;
					bounds2.Width = this.ClientSize.Width;


					int value = this.ClientSize.Height - SplitterDistance;

					bounds2.Height = value - SplitterWidth;

				}


			}

			// Bounds are assigned only when they differ, so no extra layout is triggered.
			if (this.Panel1.Bounds != bounds1)
			{
				this.Panel1.Bounds = bounds1;
			}

			if (this.Panel2.Bounds != bounds2)
			{
				this.Panel2.Bounds = bounds2;
			}

			if (!this.Panel1Collapsed && !this.Panel2Collapsed)
			{

				Rectangle r = this.SplitterRectangle;

				this.Invalidate(r);

			}

		}

		private void UpdateSplitterDistanceFromFixPanelParam()
		{

			// Rebuilds the stored distance from the fixed size or ratio for the current client
			// size; e.g. Panel2 fixed at 100 with width 500 and splitter 4 gives 396.
			switch (this.fixedPanel)
			{
				case FixedPanel.Panel1:
					{
						this.splitterDistance = this.fixedPanelSize;

						break;
					}
				case FixedPanel.Panel2:
					{

						if (this.Orientation == Orientation.Vertical)
						{

							int val = this.ClientSize.Width - this.fixedPanelSize;

							this.splitterDistance = val - this.SplitterWidth;

						}
						else
						{

							int n = this.ClientSize.Height - this.fixedPanelSize;

							this.splitterDistance = n - this.SplitterWidth;
						}


						break;
					}
				default:
					{

						if (this.Orientation == Orientation.Vertical)
						{

							double n = this.ClientSize.Width - this.SplitterWidth;

							this.splitterDistance = this.fixedPanelRatio * n;

						}
						else
						{

							double n = this.ClientSize.Height - this.SplitterWidth;

							this.splitterDistance = this.fixedPanelRatio * n;

						}

						break;
					}
			}

		}

		private void UpdateFixPanelParamFromSplitterDistance()
		{

			// Records what keeps its size on resize; e.g. no fixed panel, distance 150, width 304,
			// splitter 4 gives ratio 0.5, so a later width of 404 puts the splitter at 200.
			switch (this.fixedPanel)
			{
				case FixedPanel.Panel1:
					{

						this.fixedPanelSize = this.SplitterDistance;

						break;
					}
				case FixedPanel.Panel2:
					{

						if (this.Orientation == Orientation.Vertical)
						{

							int val = this.ClientSize.Width - this.SplitterDistance;

							this.fixedPanelSize = val - this.SplitterWidth;

						}
						else
						{
							int n = this.ClientSize.Height - this.SplitterDistance;

							this.fixedPanelSize = n - this.SplitterWidth;
						}

						break;
					}
				default:
					{

						if (this.Orientation == Orientation.Vertical)
						{
							double n = this.SplitterDistance;

							this.fixedPanelRatio = n / (this.ClientSize.Width - this.SplitterWidth);
						}
						else
						{
							double n = this.SplitterDistance;

							this.fixedPanelRatio = n / (this.ClientSize.Height - this.SplitterWidth);
						}


						break;
					}

			}

		}

		/// <summary>
		/// Gives each panel this container's BorderStyle unless it holds a fill-docked nested
		/// container of this type with the same style. Such a panel drops its border and the nested
		/// container is processed the same way, so only the innermost panels show a border.
		/// </summary>
		private void SetInnerMostBorder(System.Windows.Forms.SplitContainer splitContainer)
		{
			foreach (Control control in splitContainer.Controls)
			{

				SplitterPanel panel = control as SplitterPanel;

				if (panel != null)
				{

					bool hasChild = false;

					foreach (Control c in panel.Controls)
					{

						SplitContainer sc = c as SplitContainer;

						if (sc != null)
						{

							if (sc.Dock == DockStyle.Fill)
							{

	
								if (sc.BorderStyle != this.BorderStyle)
								{
									// A nested container with a different style stops the scan and
									// leaves this panel bordered.
									break;
								}

								panel.BorderStyle = BorderStyle.None;
								
								SetInnerMostBorder(sc);

								hasChild = true;

							}
						}

					}
					if (!hasChild)
					{
						panel.BorderStyle = this.BorderStyle;
					}
				}
			}
		}

		#endregion
		#region "ISupportInitializeの実装"

		public virtual void BeginInit()
		{

		}

		public virtual void  EndInit()
		{

		}
	
		#endregion

	}
}
