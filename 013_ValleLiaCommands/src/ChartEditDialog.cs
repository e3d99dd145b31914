/*
 * Provides a borderless, taskbar-less form that hosts a single TextLinkBox for in-place text
 * editing, placed over a target with SetTextBoxPos. The caller sets the default text and format
 * and shows the form. After it closes, the caller reads EnterFlag, TabFlag, CancelFlag, LinkFlag
 * and ShiftFlag to learn how editing ended; Escape first restores the default text and format.
 * Right-clicking the text box either opens a CalculateDialog whose selected value replaces the
 * text, or assigns a freshly built cut/copy/paste/link menu. The form registers itself with
 * Application.FormManager as a drop-down while shown, and dragging its own surface moves it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Policy;
using ValleLia.Math;
using ValleLia.Drawing;
using System.Xml.Serialization;
using ValleLia.Forms.Controls;
using ToolStripMenuItem = ValleLia.Forms.Controls.ToolStripMenuItem;
using Point = System.Drawing.Point;
using ContextMenuStrip = ValleLia.Forms.Controls.ContextMenuStrip;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
	/// <summary>
	/// ChartEditDialog の概要の説明です。
	/// </summary>
	public class ChartEditDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// The form's only child control; every text, selection and format property of the form
		/// forwards to it.
		/// </summary>
		private ValleLia.Forms.Controls.TextLinkBox richTextBoxString;
		/// <summary>
		/// Required designer variable.  
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Drag state: set by the form's MouseDown and cleared by MouseUp, while DownPoint holds
		/// the press position in client coordinates.
		/// </summary>
		private bool mouseDown;
		private Point DownPoint;
		private bool closed=false;
		/// <summary>
		/// Text restored into the box when Escape is pressed; set through SetDefString or
		/// DefString.
		/// </summary>
		private string defString;
		private string defStringFormat;
		/// <summary>
		/// Outcome flags are set just before Close so the caller can read them afterwards; the
		/// constructor resets four of them, and tabFlag starts at the default false.
		/// </summary>
		private bool linkFlag;
		private bool cancelFlag;
		private bool enterFlag;
		private bool tabFlag;
		private bool shiftFlag;
		/// <summary>
		/// Selection snapshot, written only when the link menu item is clicked and exposed through
		/// DlgSelectionStart and DlgSelectionLength.
		/// </summary>
		private int selectionstart;
		private int selectionlength;
		private bool disableLink;
		private bool calculateMode;

		/// <summary>
		/// Hides Form.TextChanged; it is raised whenever the text box's text changes, with this
		/// form as sender.
		/// </summary>
		public new event System.EventHandler TextChanged;
		public event System.EventHandler checkChanged;

		public ChartEditDialog()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the base
			// form before the exception leaves the constructor, so a half-built form is not left
			// holding handles.
			bool disposeComponents = false;
			try
			{
				// Required for Windows Form Designer support
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.linkFlag = false;
				this.cancelFlag = false;
				this.enterFlag = false;
				this.shiftFlag = false;
			}
			catch
			{
				disposeComponents = true;
				throw;
			}
			finally
			{
				if (disposeComponents)
				{
					base.Dispose(true);
				}
			}

		}
		/// <summary>
		/// Disposes the designer container; it is reached only through Dispose(true).
		/// </summary>
		private void dispose2(){
			if (components != null){
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Designer サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartEditDialog));
			this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
			this.SuspendLayout();
			// richTextBoxString
			resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
			this.richTextBoxString.AddBrace = false;
			this.richTextBoxString.DetectUrls = false;
			this.richTextBoxString.Name = "richTextBoxString";
			this.richTextBoxString.NotLink = false;
			this.richTextBoxString.StringFormat = "";
			this.richTextBoxString.TextChanged += new System.EventHandler(this.richTextBoxString_TextChanged);
			this.richTextBoxString.MouseDown += new System.Windows.Forms.MouseEventHandler(this.richTextBoxString_MouseDown);
			// ChartEditDialog
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.richTextBoxString);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ChartEditDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ChartEditDialog_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChartEditDialog_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ChartEditDialog_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ChartEditDialog_MouseUp);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// GC.KeepAlive after each access keeps the form reachable until the forwarded call on the
		/// text box has finished; the same pattern is used throughout.
		/// </summary>
		public string String{
			get{
				string result = this.richTextBoxString.Text;
				GC.KeepAlive(this);
				return result;}
			set{
				this.richTextBoxString.Text = value;
				GC.KeepAlive(this);}
		}
		public string DefString{
			get{return this.defString;}
			set{this.defString = value;}
		}
		public string DefStringFormat{
			get{return this.defStringFormat;}
			set{this.defStringFormat = value;}
		}
		public System.Drawing.Size TextBoxSize{
			get{
				System.Drawing.Size result = this.richTextBoxString.Size;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool LinkFlag{
			get{
				return this.linkFlag;
			}
			set{
				this.linkFlag = value;}
		}
		public bool CancelFlag{
			get{
				return this.cancelFlag;}
			set{
				this.cancelFlag = value;}
		}
		public bool EnterFlag{
			get{
				return this.enterFlag;}
			set{
				this.enterFlag = value;}
		}
		public bool TabFlag{
			get{
				return this.tabFlag;}
			set{
				this.tabFlag = value;
			}
		}
		public bool ShiftFlag{
			get{
				return this.shiftFlag;}
			set{
				this.shiftFlag = value;}
		}
		public string StringFormat{
			get{
				string result = this.richTextBoxString.StringFormat;
				GC.KeepAlive(this);
				return result;
			}
			set{
				this.richTextBoxString.StringFormat = value;
				GC.KeepAlive(this);
			}
		}
		public int SelectionStart{
			get{
				int result = this.richTextBoxString.SelectionStart;
				GC.KeepAlive(this);
				return result;
			}
			set{
				this.richTextBoxString.SelectionStart = value;
				GC.KeepAlive(this);
			}
		}
		public int SelectionLength{
			get{
				int result = this.richTextBoxString.SelectionLength;
				GC.KeepAlive(this);
				return result;
			}
			set{
				this.richTextBoxString.SelectionLength = value;
				GC.KeepAlive(this);
			}
		}
		public int DlgSelectionStart{
			get{
				return this.selectionstart;
			}
		}
		public int DlgSelectionLength{
			get{
				return this.selectionlength;
			}
		}
		public bool DisableLink{
			get{
				return this.disableLink;}
			set{
				this.disableLink = value;
			}
		}
		public bool CalculateMode{
			get{
				return this.calculateMode;}
			set{
				this.calculateMode = value;}
		}
		/// <summary>
		/// Sets both the Escape restore value and the current text, then selects everything so
		/// typing replaces it; defStringFormat is left unchanged and must be set through
		/// DefStringFormat.
		/// </summary>
		public void SetDefString(string value){
			this.defString = value;
			this.String = value;
			this.richTextBoxString.SelectAll();
			GC.KeepAlive(this);
		}
		public void SetFocus(){
			this.richTextBoxString.Focus();
			GC.KeepAlive(this);
		}
		public void SelectAll(){
			this.richTextBoxString.SelectAll();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The point is in screen coordinates and is converted to client coordinates. Each
		/// dimension is raised to the box's MinimumSize; with a minimum of 50x20, a request of
		/// 10x40 gives 50x40.
		/// </summary>
		public void SetTextBoxPos(Point point, int w, int h){
			point = this.PointToClient(point);
			this.richTextBoxString.Location = point;
			if(w < this.richTextBoxString.MinimumSize.Width) {
				w = this.richTextBoxString.MinimumSize.Width;
			}
			if(h < this.richTextBoxString.MinimumSize.Height) {
				h = this.richTextBoxString.MinimumSize.Height;
			}
			System.Drawing.Size size = new System.Drawing.Size(w, h);
			this.richTextBoxString.Size = size;
			GC.KeepAlive(this);
		}
		public void SetLinkParameterClickedEvent(System.EventHandler eventHandler){
			this.richTextBoxString.LinkParameterClicked += eventHandler;
			GC.KeepAlive(this);
		}
		public void SetAtValue(int index, string linkName, uint entityID, System.String propertyID, string parameterType, string value){
			this.richTextBoxString.SetAtValue(index, linkName, entityID, propertyID, parameterType, value);
			GC.KeepAlive(this);
		}
		public void InsertValue(string linkName, uint entityID, System.String propertyID, string parameterType, string value){
			this.richTextBoxString.InsertValue(linkName, entityID, propertyID, parameterType, value);
			GC.KeepAlive(this);
		}
		// ContextMenu
		private ContextMenuStrip CreateContextMenu(){
	        ContextMenuStrip contextMenu = new ContextMenuStrip();
			// cut menu
		    ToolStripMenuItem menuItem = new ToolStripMenuItem();
			menuItem.Text = "切り取り";
			menuItem.Enabled = false;
			if(this.richTextBoxString.SelectedText != "") {
				menuItem.Enabled = true;
				menuItem.Click +=new EventHandler(menuItemCut_Click);
			}
		    contextMenu.Items.Add(menuItem);
			// copy menu
		    menuItem = new ToolStripMenuItem();
			menuItem.Text = "コピー";
			menuItem.Enabled = false;
			if(this.richTextBoxString.SelectionLength > 0) {
				menuItem.Enabled = true;
				menuItem.Click +=new EventHandler(menuItemCopy_Click);
			}
		    contextMenu.Items.Add(menuItem);
			// paste menu
		    menuItem = new ToolStripMenuItem();
			menuItem.Text = "貼り付け";
			menuItem.Enabled = false;
			if(Clipboard.GetDataObject().GetDataPresent(DataFormats.Text) == true) {
				menuItem.Enabled = true;
				menuItem.Click +=new EventHandler(menuItemPaste_Click);
			}
		    contextMenu.Items.Add(menuItem);
			// add separator
			contextMenu.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
			// link menu
			if(!this.disableLink) {
				menuItem = new ToolStripMenuItem();
				menuItem.Text = "リンクの挿入";
				string iconName = "InsertTextLink";
				menuItem.Image = Application.SmallImages[iconName];
				menuItem.Click +=new EventHandler(menuItemLink_Click);
				contextMenu.Items.Add(menuItem);
			}
			GC.KeepAlive(this);
			return contextMenu;
		}

		// calculate menu
		private void ShowCalculateDialog(){
			// Mathematical expression dialog
			Rectangle rectangle;
			if(this.Parent != null) {
				Rectangle two = this.Bounds;
				Rectangle one = this.Parent.RectangleToScreen(two);
			}
			CalculateDialog dialog = new CalculateDialog();
			dialog.Value = this.String;
			Size size = dialog.Size;
			rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.Bounds, size);
			dialog.Bounds = rectangle;
			dialog.Selected +=   new SelectedValueEventHandler(this.CalculateDialog_Selected);
			dialog.Show(this);
		}
		/// <summary>
		/// Replaces the whole text, which raises this form's TextChanged through the text box
		/// handler.
		/// </summary>
		private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e){
			this.String = e.Value;
			GC.KeepAlive(this);
		}
		private void ChartEditDialog_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e){
			this.mouseDown = true;
			this.DownPoint = e.Location;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// e.Location is in client coordinates, which move with the form. For a press at (10,10)
		/// and a move to (15,12), the form shifts by (5,2), which puts the pointer back at (10,10)
		/// in client terms and keeps the grab point under the cursor.
		/// </summary>
		private void ChartEditDialog_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e){
			if(this.mouseDown == true) {
				System.Drawing.Rectangle rect = this.Bounds;
				System.Drawing.Point point = new Point(e.Location.X - this.DownPoint.X, e.Location.Y - this.DownPoint.Y);
				rect.X += point.X;
				rect.Y += point.Y;
				this.Bounds = rect;
			}
		}

		private void ChartEditDialog_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e){
			this.mouseDown = false;
		}
		/// <summary>
		/// key is the key code with the modifiers stripped. Bit 16 of keyData is Keys.Shift, so
		/// flag is 1 when Shift is held, and shiftFlag is refreshed on every dialog key. Returning
		/// true consumes the key.
		/// </summary>
		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			Keys key = keyData & Keys.KeyCode;
			byte flag = (byte)((int)keyData >>16 & 1);
			this.shiftFlag = flag == 1;

			if(keyData == Keys.Enter)
			{
				this.enterFlag = true;
				this.Close();
				return true;
			}
			// Enter with Shift, whether or not other modifiers are also held, ends editing like
			// plain Enter; Ctrl+Enter without Shift falls through to the base handling.
			if(key == Keys.Enter && flag == 1)
			{
				this.enterFlag = true;
				this.Close();
				return true;
			}
			// Only Escape with no modifiers cancels. It restores both the text and the format
			// before closing, so the caller sees the original values.
			if(keyData == Keys.Escape){
				this.String = this.defString;
				this.StringFormat = this.defStringFormat;
				this.cancelFlag = true;
				this.Close();
				return true;
			}
			if(keyData == Keys.Tab){
				this.tabFlag = true;
				this.Close();
				return true;
			}
			// Shift+Tab also sets tabFlag; the caller can tell the direction from ShiftFlag.
			if(key == Keys.Tab && flag == 1){
				this.tabFlag = true;
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Registration happens after the base Shown handling, and removal in OnClosed happens
		/// before the base Closed handling.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}
		protected override void OnClosed(EventArgs e){
			Application.FormManager.Remove(this);
			base.OnClosed(e);
		}

		private void richTextBoxString_TextChanged(object sender, System.EventArgs e){
			if(this.TextChanged != null) {
				this.TextChanged(this,e);
			}
		}

		/// <summary>
		/// The menu is assigned during the right-button press, before the text box displays its
		/// context menu. In calculate mode it is cleared so that no menu appears and the dialog
		/// opens instead.
		/// </summary>
		private void richTextBoxString_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e){
			if(e.Button == MouseButtons.Right) {
				if(this.CalculateMode) {
					this.richTextBoxString.ContextMenuStrip = null;
					this.ShowCalculateDialog();
				} else {
					this.richTextBoxString.ContextMenuStrip = CreateContextMenu();
				}
			}
			GC.KeepAlive(this);
		}

		private void ChartEditDialog_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}
		private void menuItemCut_Click(object sender, System.EventArgs e){
			this.richTextBoxString.Cut();
			GC.KeepAlive(this);
		}
		private void menuItemCopy_Click(object sender, System.EventArgs e){
			this.richTextBoxString.Copy();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// With a selection, the caret moves to the selection's end with zero length, so the paste
		/// inserts after the selected text instead of replacing it; for example, start 2 and length
		/// 3 give a caret at 5.
		/// </summary>
		private void menuItemPaste_Click(object sender, System.EventArgs e){
			if(this.richTextBoxString.SelectionLength > 0) {
				int selstart = this.richTextBoxString.SelectionStart;
				int sel = this.richTextBoxString.SelectionLength + selstart;
				this.richTextBoxString.SelectionStart = sel;
				this.richTextBoxString.SelectionLength = 0;
			}
			this.richTextBoxString.Paste();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Records the selection and closes with linkFlag set, leaving the caller to perform the
		/// link insertion at that position.
		/// </summary>
		private void menuItemLink_Click(object sender, System.EventArgs e)
		{
			this.linkFlag = true;
			this.selectionstart = this.richTextBoxString.SelectionStart;
			this.selectionlength = this.richTextBoxString.SelectionLength;
			this.Close();
		}
		/// <summary>
		/// base.Dispose sits in finally so that it runs even if disposing the components throws.
		/// </summary>
		protected override void Dispose( bool disposing ){
			try{
				if(disposing){
					this.dispose2();
				}
			}finally{
				base.Dispose(disposing);
			}
		}
	}
}
