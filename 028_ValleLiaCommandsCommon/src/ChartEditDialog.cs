/*
 * Hosts a single TextLinkBox in a borderless form that stays out of the taskbar, so a caller can
 * edit text in place over a chart. The caller places the box with SetTextBoxPos and seeds it with
 * SetDefString or the String, StringFormat, DefString and DefStringFormat properties. After the
 * form closes, the caller reads EnterFlag, TabFlag, ShiftFlag, CancelFlag or LinkFlag to learn why
 * it closed. Escape puts back the saved default text and format before closing. The link menu item
 * records the selection in DlgSelectionStart and DlgSelectionLength. Showing the form registers it
 * with FormManager as a drop-down, and closing it unregisters it.
 */
namespace ValleLia.Commands.Common
{
	using ValleLia.Forms.Controls;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
	using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

	public class ChartEditDialog : Form
	{
		private IContainer components;

		/// <summary>
		/// Set by a left or right press on the form surface and cleared on release; while true,
		/// mouse moves drag the whole form.
		/// </summary>
		private bool mouseDown;

		/// <summary>
		/// Client-area point where the drag began; each move shifts the form by the pointer's
		/// offset from this point.
		/// </summary>
		private Point DownPoint;

		private bool closed;

		/// <summary>
		/// Text restored by Escape; set it before showing the dialog, or Escape restores whatever
		/// this holds.
		/// </summary>
		private string defString;

		/// <summary>
		/// Format restored by Escape; SetDefString does not set it, so set DefStringFormat
		/// separately.
		/// </summary>
		private string defStringFormat;

		private TextLinkBox richTextBoxString;

		private EventHandler textChangedHandler;

		private EventHandler checkChangedHandler;

		private bool linkFlag;

		private bool cancelFlag;

		private bool enterFlag;

		private bool tabFlag;

		private bool shiftFlag;

		/// <summary>
		/// Selection start copied when the link menu item closes the form, kept so it can still be
		/// read after closing.
		/// </summary>
		private int selectionstart;

		private int selectionlength;

		private bool disableLink;

		public bool CancelFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.cancelFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.cancelFlag = value;
			}
		}

		public bool DisableLink
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.disableLink;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.disableLink = value;
			}
		}

		public string DefString
		{
			get
			{
				return this.defString;
			}
			set
			{
				this.defString = value;
			}
		}

		public string DefStringFormat
		{
			get
			{
				return this.defStringFormat;
			}
			set
			{
				this.defStringFormat = value;
			}
		}

		/// <summary>
		/// Reports the selection saved by the link menu item, not the live selection;
		/// SelectionLength reads the live one.
		/// </summary>
		public int DlgSelectionLength
		{
			get
			{
				return this.selectionlength;
			}
		}

		public int DlgSelectionStart
		{
			get
			{
				return this.selectionstart;
			}
		}

		public bool EnterFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.enterFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.enterFlag = value;
			}
		}

		public bool LinkFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.linkFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.linkFlag = value;
			}
		}

		public bool ShiftFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.shiftFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.shiftFlag = value;
			}
		}

		public bool TabFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.tabFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.tabFlag = value;
			}
		}

		public int SelectionLength
		{
			[return: MarshalAs(UnmanagedType.I4)]
			get
			{
				return this.richTextBoxString.SelectionLength;
			}
			[param: MarshalAs(UnmanagedType.I4)]
			set
			{
				this.richTextBoxString.SelectionLength = value;
			}
		}

		public int SelectionStart
		{
			[return: MarshalAs(UnmanagedType.I4)]
			get
			{
				return this.richTextBoxString.SelectionStart;
			}
			[param: MarshalAs(UnmanagedType.I4)]
			set
			{
				this.richTextBoxString.SelectionStart = value;
			}
		}

		public string String
		{
			get
			{
				return this.richTextBoxString.Text;
			}
			set
			{
				this.richTextBoxString.Text = value;
			}
		}

		public string StringFormat
		{
			get
			{
				return this.richTextBoxString.StringFormat;
			}
			set
			{
				this.richTextBoxString.StringFormat = value;
			}
		}

		public Size TextBoxSize
		{
			get
			{
				return this.richTextBoxString.Size;
			}
		}

		public event EventHandler checkChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.checkChangedHandler = (EventHandler)Delegate.Combine(this.checkChangedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.checkChangedHandler = (EventHandler)Delegate.Remove(this.checkChangedHandler, value);
			}
		}

		[SpecialName]
		protected void raise_checkChanged(object value0, EventArgs value1)
		{
			if (this.checkChangedHandler != null)
			{
				this.checkChangedHandler(value0, value1);
			}
		}

		/// <summary>
		/// Custom accessors for the event that re-raises the text box's text changes, with the
		/// dialog as sender.
		/// </summary>
		public event EventHandler TextChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.textChangedHandler = (EventHandler)Delegate.Combine(this.textChangedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.textChangedHandler = (EventHandler)Delegate.Remove(this.textChangedHandler, value);
			}
		}

		[SpecialName]
		protected void raise_TextChanged(object value0, EventArgs value1)
		{
			if (this.textChangedHandler != null)
			{
				this.textChangedHandler(value0, value1);
			}
		}

		/// <summary>
		/// If any step throws, the finally block disposes the partly built form before the
		/// exception continues, so its created controls are released.
		/// </summary>
		public ChartEditDialog()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.linkFlag = false;
				this.cancelFlag = false;
				this.enterFlag = false;
				this.shiftFlag = false;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ChartEditDialog));
			this.richTextBoxString = new TextLinkBox();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.richTextBoxString, "richTextBoxString");
			this.richTextBoxString.AddBrace = false;
			this.richTextBoxString.DetectUrls = false;
			this.richTextBoxString.Name = "richTextBoxString";
			this.richTextBoxString.NotLink = false;
			this.richTextBoxString.StringFormat = "";
			this.richTextBoxString.TextChanged += new EventHandler(this.richTextBoxString_TextChanged);
			this.richTextBoxString.MouseDown += new MouseEventHandler(this.richTextBoxString_MouseDown);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			base.ControlBox = false;
			base.Controls.Add(this.richTextBoxString);
			base.FormBorderStyle = FormBorderStyle.None;
			base.Name = "ChartEditDialog";
			base.ShowInTaskbar = false;
			base.SizeGripStyle = SizeGripStyle.Hide;
			this.TransparencyKey = SystemColors.Control;
			base.Paint += new PaintEventHandler(ChartEditDialog_Paint);
			base.MouseDown += new MouseEventHandler(ChartEditDialog_MouseDown);
			base.MouseMove += new MouseEventHandler(ChartEditDialog_MouseMove);
			base.MouseUp += new MouseEventHandler(ChartEditDialog_MouseUp);
			this.ResumeLayout(false);
		}

		public void InsertValue(string linkName, uint entityID, string propertyID, string parameterType, string value)
		{
			this.richTextBoxString.InsertValue(linkName, entityID, propertyID, parameterType, value);
		}

		public void SelectAll()
		{
			this.richTextBoxString.SelectAll();
		}

		public void SetAtValue(int index, string linkName, uint entityID, string propertyID, string parameterType, string value)
		{
			this.richTextBoxString.SetAtValue(index, linkName, entityID, propertyID, parameterType, value);
		}

		public void SetDefString(string value)
		{
			this.defString = value;
			this.String = value;
			this.richTextBoxString.SelectAll();
		}

		public void SetFocus()
		{
			this.richTextBoxString.Focus();
		}

		public void SetLinkParameterClickedEvent(EventHandler eventHandler)
		{
			this.richTextBoxString.LinkParameterClicked += eventHandler;
		}

		/// <summary>
		/// The point is in screen coordinates and is converted to form-client coordinates; each
		/// requested size is raised to the box's MinimumSize if smaller. With a minimum of 100x20,
		/// a request of 50x30 gives 100x30.
		/// </summary>
		public void SetTextBoxPos(Point point, int w, int h)
		{
			point = base.PointToClient(point);
			this.richTextBoxString.Location = point;
			Size size = this.richTextBoxString.MinimumSize;
			if (w < size.Width)
			{
				size = this.richTextBoxString.MinimumSize;
				w = size.Width;
			}
			size = this.richTextBoxString.MinimumSize;
			if (h < size.Height)
			{
				size = this.richTextBoxString.MinimumSize;
				h = size.Height;
			}
			this.richTextBoxString.Size = new Size(w, h);
		}

		private void ChartEditDialog_MouseDown(object sender, MouseEventArgs e)
		{
			this.mouseDown = true;
			this.DownPoint = e.Location;
		}

		/// <summary>
		/// The form moves by the pointer's offset from DownPoint, so the grabbed spot stays under
		/// the cursor. With DownPoint (10,10) and the pointer at (15,12), the form shifts right 5
		/// and down 2.
		/// </summary>
		private void ChartEditDialog_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.mouseDown)
			{
				Rectangle bounds = base.Bounds;
				Point point = e.Location;
				point = new Point(point.X - this.DownPoint.X, e.Location.Y - this.DownPoint.Y);
				bounds.X = point.X + bounds.X;
				bounds.Y = point.Y + bounds.Y;
				base.Bounds = bounds;
			}
		}

		private void ChartEditDialog_MouseUp(object sender, MouseEventArgs e)
		{
			this.mouseDown = false;
		}

		private void ChartEditDialog_Paint(object sender, PaintEventArgs e)
		{
		}

		private void menuItemCopy_Click(object sender, EventArgs e)
		{
			this.richTextBoxString.Copy();
		}

		private void menuItemCut_Click(object sender, EventArgs e)
		{
			this.richTextBoxString.Cut();
		}

		/// <summary>
		/// Records the live selection before Close, so the caller can place a link over the
		/// selected text after the dialog is gone.
		/// </summary>
		private void menuItemLink_Click(object sender, EventArgs e)
		{
			this.linkFlag = true;
			this.selectionstart = this.richTextBoxString.SelectionStart;
			this.selectionlength = this.richTextBoxString.SelectionLength;
			this.Close();
		}

		/// <summary>
		/// When text is selected, the caret first moves to the end of the selection and the
		/// selection is cleared, so the paste goes in after the selected text rather than replacing
		/// it. With start 3 and length 4, the caret moves to 7.
		/// </summary>
		private void menuItemPaste_Click(object sender, EventArgs e)
		{
			if (this.richTextBoxString.SelectionLength > 0)
			{
				this.richTextBoxString.SelectionStart = this.richTextBoxString.SelectionLength + this.richTextBoxString.SelectionStart;
				this.richTextBoxString.SelectionLength = 0;
			}
			this.richTextBoxString.Paste();
		}

		protected override void OnClosed(EventArgs e)
		{
			ValleLia.Application.FormManager.Remove(this);
			base.OnClosed(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			ValleLia.Application.FormManager.AddDropDown(this);
		}

		/// <summary>
		/// Each key that closes the form sets its flag before Close and returns true so the key is
		/// consumed; any other key goes to the base handling.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys keys = keyData & Keys.KeyCode;
			// Bit 16 of keyData is the Shift modifier (Keys.Shift is 0x10000), so ShiftFlag is
			// updated on every dialog key, including keys that do not close the form.
			byte shiftBit = (byte)((int)keyData >> 16 & 1);
			this.shiftFlag = shiftBit != 0;
			// Matches only Enter with no modifiers, since keyData must equal Keys.Return exactly.
			if (keyData == Keys.Return)
			{
				this.enterFlag = true;
				this.Close();
				return true;
			}
			// Shift+Enter gives keyData 0x1000D; the key code is Return and the Shift bit is set.
			// Ctrl+Enter fails both checks and goes to the base handling.
			if (keys == Keys.Return && shiftBit != 0)
			{
				this.enterFlag = true;
				this.Close();
				return true;
			}
			if (keyData == Keys.Escape)
			{
				// Restores the saved text and format before closing, so a caller reading String
				// after a cancel sees the default again. Setting the text can raise TextChanged.
				this.String = this.defString;
				this.StringFormat = this.defStringFormat;
				this.cancelFlag = true;
				this.Close();
				return true;
			}
			if (keyData == Keys.Tab)
			{
				this.tabFlag = true;
				this.Close();
				return true;
			}
			// Shift+Tab closes the form like Tab, and ShiftFlag, already set above, tells the two
			// apart.
			if (keys == Keys.Tab && shiftBit != 0)
			{
				this.tabFlag = true;
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// On a right-button press a new menu is built and assigned to the text box, so the enabled
		/// items match the current selection and clipboard.
		/// </summary>
		private void richTextBoxString_MouseDown(object sender, MouseEventArgs e)
		{
			bool flag = true;
			if (e.Button == MouseButtons.Right)
			{
				ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
				ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
				ToolStripMenuItem toolStripMenuItem1 = new ToolStripMenuItem();
				ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem();
				ToolStripMenuItem toolStripMenuItem3 = new ToolStripMenuItem();
				toolStripMenuItem.Text = "剪切";
				toolStripMenuItem.Enabled = false;
				// Cut is enabled when the selected text is not empty, and Copy when the selection
				// length is above zero. A disabled item has no Click handler attached.
				if (this.richTextBoxString.SelectedText != "")
				{
					toolStripMenuItem.Enabled = true;
					toolStripMenuItem.Click += new EventHandler(this.menuItemCut_Click);
				}
				toolStripMenuItem1.Text = "复制";
				toolStripMenuItem1.Enabled = false;
				if (this.richTextBoxString.SelectionLength > 0)
				{
					toolStripMenuItem1.Enabled = true;
					toolStripMenuItem1.Click += new EventHandler(this.menuItemCopy_Click);
				}
				toolStripMenuItem2.Text = "粘贴";
				toolStripMenuItem2.Enabled = false;
				// Paste is enabled only when the clipboard holds data in text format.
				if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text) == flag)
				{
					toolStripMenuItem2.Enabled = true;
					toolStripMenuItem2.Click += new EventHandler(this.menuItemPaste_Click);
				}
				// When links are disabled, the link item is given no text, image or handler and is
				// never added. The separator is still added, so it then ends the menu.
				if (!this.disableLink)
				{
					toolStripMenuItem3.Text = "插入链接";
					toolStripMenuItem3.Image = ValleLia.Application.SmallImages["InsertTextLink"];
					toolStripMenuItem3.Click += new EventHandler(this.menuItemLink_Click);
				}
				contextMenuStrip.Items.Add(toolStripMenuItem);
				contextMenuStrip.Items.Add(toolStripMenuItem1);
				contextMenuStrip.Items.Add(toolStripMenuItem2);
				contextMenuStrip.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
				if (!this.disableLink)
				{
					contextMenuStrip.Items.Add(toolStripMenuItem3);
				}
				this.richTextBoxString.ContextMenuStrip = contextMenuStrip;
			}
		}

		/// <summary>
		/// Forwards each text box change to subscribers of this dialog's TextChanged event, with
		/// the dialog as sender.
		/// </summary>
		private void richTextBoxString_TextChanged(object sender, EventArgs e)
		{
			this.raise_TextChanged(this, e);
		}
	}
}
