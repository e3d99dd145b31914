/*
 * Route-selection tool window that SelectBar shows for the Route type. It has a route-between
 * button, a split button whose drop-down lists route-selection commands, and expand and
 * narrow-down buttons. Like the normal bar, it shows without activation, registers with
 * FormManager while open and closes on a right click. It returns focus to the main form after
 * clicks, except on the split button's drop-down part.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms {
	public class SelectEntityRouteBar : Form, IMainFormSelectBarItem, IHelpTopic {
		private MiniTitle miniTitle;
		private CommandButton routeBetweenButton;
		private Label label1;
		private CommandButton expandButton;
		private CommandButton narrowDownButton;
		private CommandSplitButton routeAllButton;

		public SelectEntityRouteBar() {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// Each entry gives a command, an empty second argument and a display label; the first
			// entry also names a second command. Separators divide the menu into four groups.
			routeAllButton.Add("Cmd.Operation.RouteSamePurposeAcrossJunction", string.Empty, "系統選択(機器器具をまたいで同じ用途)", "Cmd.Operation.RouteSamePurpose");
			routeAllButton.AddSeparator();
			routeAllButton.Add("Cmd.Operation.RouteStraight", string.Empty, "直管部分");
			routeAllButton.Add("Cmd.Operation.RouteNoBranch", string.Empty, "枝管除く");
			routeAllButton.Add("Cmd.Operation.RouteNoVertical", string.Empty, "竪管まで");
			routeAllButton.AddSeparator();
			routeAllButton.Add("Cmd.Operation.RouteSamePurpose", string.Empty, "同じ用途");
			routeAllButton.Add("Cmd.Operation.RouteSameSize", string.Empty, "同じサイズ");
			routeAllButton.Add("Cmd.Operation.RouteSameHeight", string.Empty, "同じ高さ");
			routeAllButton.Add("Cmd.Operation.RouteSameTilt", string.Empty, "同じ勾配");
			routeAllButton.AddSeparator();
			routeAllButton.Add("Cmd.Operation.RouteAllNoJunction", string.Empty, "末端まで");
			routeAllButton.Add("Cmd.Operation.RouteAll", string.Empty, "機器器具含め末端まで");
			ValleLia.Application.ToolTip.Set(routeAllButton, "SelectEntityPanel.Root", 1);	// Tool tip をRootで初期化
			ValleLia.Application.ToolTip.SetByCommand(routeBetweenButton, routeBetweenButton.Command, 1);
			ValleLia.Application.ToolTip.SetByCommand(expandButton, expandButton.Command, 1);
			ValleLia.Application.ToolTip.SetByCommand(narrowDownButton, narrowDownButton.Command, 1);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityRouteBar));
			this.miniTitle = new MiniTitle();
			this.routeBetweenButton = new CommandButton();
			this.label1 = new Label();
			this.routeAllButton = new CommandSplitButton();
			this.expandButton = new CommandButton();
			this.narrowDownButton = new CommandButton();
			this.SuspendLayout();
			// 
			// miniTitle
			// 
			resources.ApplyResources(this.miniTitle, "miniTitle");
			this.miniTitle.Name = "miniTitle";
			this.miniTitle.MouseDown += new MouseEventHandler(this.Control_MouseDown);
			// 
			// routeBetweenButton
			// 
			resources.ApplyResources(this.routeBetweenButton, "routeBetweenButton");
			this.routeBetweenButton.Command = "Cmd.Operation.RouteBetween";
			this.routeBetweenButton.Name = "routeBetweenButton";
			this.routeBetweenButton.ShowImage = true;
			this.routeBetweenButton.ShowText = false;
			this.routeBetweenButton.MouseDown += new MouseEventHandler(this.Control_MouseDown);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
			this.label1.MouseDown += new MouseEventHandler(this.Control_MouseDown);
			// 
			// routeAllButton
			// 
			resources.ApplyResources(this.routeAllButton, "routeAllButton");
			this.routeAllButton.Command = "Cmd.Operation.RouteSamePurposeBoth";
			this.routeAllButton.HelpTopic = null;
			this.routeAllButton.HorizontalSplitSize = 20;
			this.routeAllButton.Name = "routeAllButton";
			this.routeAllButton.ShowImage = true;
			this.routeAllButton.ShowText = false;
			this.routeAllButton.MouseDown += new MouseEventHandler(this.Control_MouseDown);
			// 
			// expandButton
			// 
			resources.ApplyResources(this.expandButton, "expandButton");
			this.expandButton.Command = "Cmd.Operation.Expand";
			this.expandButton.Name = "expandButton";
			this.expandButton.ShowImage = true;
			this.expandButton.ShowText = false;
			this.expandButton.MouseDown += new MouseEventHandler(this.Control_MouseDown);
			// 
			// narrowDownButton
			// 
			resources.ApplyResources(this.narrowDownButton, "narrowDownButton");
			this.narrowDownButton.Command = "Cmd.Operation.NarrowDown";
			this.narrowDownButton.Name = "narrowDownButton";
			this.narrowDownButton.ShowImage = true;
			this.narrowDownButton.ShowText = false;
			this.narrowDownButton.MouseDown += new MouseEventHandler(this.Control_MouseDown);
			// 
			// SelectEntityRouteBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.expandButton);
			this.Controls.Add(this.narrowDownButton);
			this.Controls.Add(this.routeAllButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.routeBetweenButton);
			this.Controls.Add(this.miniTitle);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "SelectEntityRouteBar";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		#region ---- IMainFormSelectBarItem interface ----
		public virtual Form Form {
			get { return this; }
		}
		public virtual void UpdateState() {
			routeAllButton.UpdateState();
			routeBetweenButton.UpdateState();
			expandButton.UpdateState();
			narrowDownButton.UpdateState();
		}
		/// <summary>
		/// The arguments are ignored, so data cached by SelectBar has no effect on this bar.
		/// </summary>
		public virtual void SetProperty(PropertyDataList dataList, string command, IMainFormSelectBarValueListCreator valueListCreator) {
		}
		#endregion

		#region ---- IHelpTopic interface ----
		public virtual string GetHelpTopic() { return "Guide.MiniToolBar"; }
		#endregion

		protected override bool ShowWithoutActivation {
			get { return true; }
		}
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			Left += 1;
			Left -= 1;
			ValleLia.Application.FormManager.AddBar(this);
		}
		/// <summary>
		/// Closing, including by a right click, unregisters the bar and raises the Closed event
		/// whose SelectBar handler saves the position.
		/// </summary>
		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);
		}
		private void Control_MouseDown(object sender, MouseEventArgs e) {
			// A press on routeAllButton's drop-down part skips activating the main form, so focus
			// stays with this bar for that press.
			if (this.ContainsFocus) {
				CommandSplitButton but = routeAllButton;
				if (sender != but || !but.IsHotDropDownButton())
					ValleLia.Application.MainForm.Activate();
			}
			if (e.Button == MouseButtons.Right)
				Close();
		}
	}
}
