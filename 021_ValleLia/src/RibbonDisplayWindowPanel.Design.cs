/*
 * A ribbon window panel that holds six command buttons, one list button that opens tool bars, and
 * one flat button for switching windows. The constructor attaches command tooltips to the three
 * layout buttons and fills the list button with eleven tool bar entries. UpdateState refreshes the
 * command-bound controls itself. It enables the switch button only while the main form has MDI or
 * floating child windows. Clicking that button builds a fresh menu of those windows, and choosing
 * an item activates the window it carries and restores it when needed.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;

namespace ValleLia
{
	/// <summary>
	/// Display コンポーネントのホームリボン上のウィンドウ パネル
	/// </summary>
	public class RibbonDisplayWindowPanel : UserControl, ValleLia.Forms.IRibbonItemPanel
	{
		private ValleLia.Forms.Controls.CommandButton newButton;
		private ValleLia.Forms.Controls.FlatButton changeButton;
		private ValleLia.Forms.Controls.CommandButton cascadeButton;
		private ValleLia.Forms.Controls.CommandButton tileHorizontalButton;
		private ValleLia.Forms.Controls.CommandButton tileVerticalButton;
		private ValleLia.Forms.Controls.CommandButton showButton;
		private ValleLia.Forms.Controls.CommandListButton commandListButtonOthers;
		private ValleLia.Forms.Controls.CommandButton floatingButton;
		private System.ComponentModel.Container components;

		/// <summary>
		/// コンストラクター
		/// </summary>
		public RibbonDisplayWindowPanel()
		{
			// Set to true only once construction finishes; otherwise the finally block disposes
			// the partly built control.
			bool creating = false;
			try
			{
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				this.Text = "ウィンドウ";

				// The three layout buttons have ShowText set to false, and their tooltips are
				// looked up from each button's own Command.
				Application.ToolTip.SetByCommand(cascadeButton, cascadeButton.Command, 2);
				Application.ToolTip.SetByCommand(tileHorizontalButton, tileHorizontalButton.Command, 2);
				Application.ToolTip.SetByCommand(tileVerticalButton, tileVerticalButton.Command, 2);

				// Each Add registers a tool bar command with its caption in the drop-down list;
				// only the zoom entry passes a non-empty second argument.
				commandListButtonOthers.Add("Main.PropertyBar", "", "プロパティ");
				commandListButtonOthers.Add("Main.LayerBar", "", "レイヤー");
				commandListButtonOthers.Add("Main.MessageBar", "", "メッセージ");
				commandListButtonOthers.Add("Main.PartsSearchBar", "", "検索");
				commandListButtonOthers.Add("Main.EntityTreeBar", "", "系統管理");

				commandListButtonOthers.Add("Main.InterferenceBar", "", "干渉検査");
				commandListButtonOthers.Add("Child.ZoomBar", "Center", "ズーム");
				commandListButtonOthers.Add("Main.MarkerBar", "", "図面マーカー");
				commandListButtonOthers.Add("Main.ProgressManagementBar", "", "進捗管理");

				commandListButtonOthers.Add("Main.RoomSpecificationBar", "", "部屋諸元");
				commandListButtonOthers.Add("Main.SmokeExhaustAreaBar", "", "排煙エリア");

				GC.KeepAlive(this);
				creating = true;
			}
			finally
			{
				if (!creating)
					base.Dispose(true);
			}
		}

		private void FormDispose()
		{
			if (components != null)
				components.Dispose();
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonDisplayWindowPanel));
			this.commandListButtonOthers = new ValleLia.Forms.Controls.CommandListButton();
			this.showButton = new ValleLia.Forms.Controls.CommandButton();
			this.tileVerticalButton = new ValleLia.Forms.Controls.CommandButton();
			this.tileHorizontalButton = new ValleLia.Forms.Controls.CommandButton();
			this.cascadeButton = new ValleLia.Forms.Controls.CommandButton();
			this.changeButton = new ValleLia.Forms.Controls.FlatButton();
			this.newButton = new ValleLia.Forms.Controls.CommandButton();
			this.floatingButton = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// commandListButtonOthers
			// 
			this.commandListButtonOthers.ButtonImageKey = "Main.MessageBar";
			resources.ApplyResources(this.commandListButtonOthers, "commandListButtonOthers");
			this.commandListButtonOthers.CaptionButtonMode = false;
			this.commandListButtonOthers.DropDownStyle = ValleLia.Forms.Controls.CommandListButton.DropDownStyleFlags.CenterRight;
			this.commandListButtonOthers.Name = "commandListButtonOthers";
			this.commandListButtonOthers.ShowImage = true;
			
			// 
			// showButton
			// 
			resources.ApplyResources(this.showButton, "showButton");
			this.showButton.Command = "Cmd.Drawing.ViewportBarShow";
			this.showButton.LargeImage = true;
			this.showButton.Name = "showButton";
			this.showButton.ShowImage = true;
			this.showButton.Vertical = true;
			// 
			// tileVerticalButton
			// 
			resources.ApplyResources(this.tileVerticalButton, "tileVerticalButton");
			this.tileVerticalButton.Command = "Main.LayoutMdi.TileVertical";
			this.tileVerticalButton.Name = "tileVerticalButton";
			this.tileVerticalButton.ShowImage = true;
			this.tileVerticalButton.ShowText = false;
			// 
			// tileHorizontalButton
			// 
			resources.ApplyResources(this.tileHorizontalButton, "tileHorizontalButton");
			this.tileHorizontalButton.Command = "Main.LayoutMdi.TileHorizontal";
			this.tileHorizontalButton.Name = "tileHorizontalButton";
			this.tileHorizontalButton.ShowImage = true;
			this.tileHorizontalButton.ShowText = false;
			// 
			// cascadeButton
			// 
			this.cascadeButton.Command = "Main.LayoutMdi.Cascade";
			resources.ApplyResources(this.cascadeButton, "cascadeButton");
			this.cascadeButton.Name = "cascadeButton";
			this.cascadeButton.ShowImage = true;
			this.cascadeButton.ShowText = false;
			// 
			// changeButton
			// 
			this.changeButton.ButtonImageKey = "WindowsList";
			resources.ApplyResources(this.changeButton, "changeButton");
			this.changeButton.DropDownButton = true;
			this.changeButton.HelpTopic = "Main.Window.Change";
			this.changeButton.Name = "changeButton";
			this.changeButton.ShowImage = true;
			this.changeButton.ButtonClick += new EventHandler(ChangeButton_ButtonClick);
			// 
			// newButton
			// 
			resources.ApplyResources(this.newButton, "newButton");
			this.newButton.Command = "Doc.NewWindow";
			this.newButton.Name = "newButton";
			this.newButton.ShowImage = true;
			// 
			// floatingButton
			// 
			this.floatingButton.ButtonImageKey = "Main.FloatingMdi.New";
			resources.ApplyResources(this.floatingButton, "floatingButton");
			this.floatingButton.Command = "Main.FloatingMdi.New";
			this.floatingButton.Name = "floatingButton";
			this.floatingButton.ShowImage = true;
			// 
			// RibbonDisplayWindowPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.floatingButton);
			this.Controls.Add(this.commandListButtonOthers);
			this.Controls.Add(this.showButton);
			this.Controls.Add(this.tileVerticalButton);
			this.Controls.Add(this.tileHorizontalButton);
			this.Controls.Add(this.cascadeButton);
			this.Controls.Add(this.changeButton);
			this.Controls.Add(this.newButton);
			this.Name = "RibbonDisplayWindowPanel";
			this.ResumeLayout(false);

		}

		public virtual void UpdateState(
			[MarshalAs(UnmanagedType.U1)]
			bool stateChanged
			)
		{
			newButton.UpdateState();
			// changeButton has no Command, so its state is computed here: with zero child windows
			// it is disabled, since the menu it builds would have no items.
			var isChangeButtonEnabled =
				Application.MainForm.MdiChildrenWithFloating.Length > 0;
			this.changeButton.Enabled = isChangeButtonEnabled;
			floatingButton.UpdateState();
			cascadeButton.UpdateState();
			tileHorizontalButton.UpdateState();
			tileVerticalButton.UpdateState();
			showButton.UpdateState();
			commandListButtonOthers.UpdateState();
			GC.KeepAlive(this);
		}


		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, this.ClientRectangle, this.BackColor);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A new ContextMenuStrip is built on every click, so the list always matches the windows
		/// open at that moment.
		/// </summary>
		private void ChangeButton_ButtonClick(object sender, EventArgs e)
		{
			// One delegate instance is created and attached to every item, so all items route to
			// the same handler.
			EventHandler ChangeButton_MenuClick = this.ChangeButton_MenuClick;
			ContextMenuStrip m = new ContextMenuStrip();
			Form activeFrom = Application.MainForm.ActiveMdiChildWithFloating;
			Form[] childForms = Application.MainForm.MdiChildrenWithFloating;
            for (int i = 0; i < childForms.Length; i++)
			{
				Form from = childForms[i];
				ValleLia.Forms.Controls.ToolStripMenuItem item = new ValleLia.Forms.Controls.ToolStripMenuItem();
				item.Text = from.Text;
				// Reference comparison marks the active window with a check. If no window is
				// active, no item is checked.
				item.Checked = (from == activeFrom);
				// The Form is stored in Tag so ChangeButton_MenuClick can find the window without
				// a lookup.
				item.Tag = from;
				item.Click += ChangeButton_MenuClick;
				m.Items.Add(item);
			}

			// Left and Bottom are in this panel's coordinates, matching the control passed to
			// Show, so the menu opens just below the button.
			Point pt = new Point((int)changeButton.Left, (int)changeButton.Bottom);
			Application.ContextMenu.Show(m, this, pt);
		}

		private void ChangeButton_MenuClick(object sender, EventArgs e)
		{
			// Senders that are not menu items, and items whose Tag is not a Form, fall through
			// without doing anything.
			System.Windows.Forms.ToolStripMenuItem i = sender as System.Windows.Forms.ToolStripMenuItem;
			if (i != null)
			{
				Form form = i.Tag as Form;
				if (form != null)
				{
					Application.MainForm.ActivateMdiChildWithFloating(form);
					// After activation, a window that implements IRestoreWindow is restored only
					// when NeedRestoreWindow returns true.
					IRestoreWindow r = form as IRestoreWindow;
					if (r != null)
					{
						if (r.NeedRestoreWindow())
							r.RestoreWindow();
					}

				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// When disposing is true, the owned components are released and base disposal runs in
			// finally regardless. When it is false, only the base class is called.
			if (disposing)
			{
				try
				{
					FormDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
