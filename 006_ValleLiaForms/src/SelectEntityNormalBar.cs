/*
 * Small tool window with expand and narrow-down command buttons, which SelectBar shows for the
 * Normal type. It appears without taking activation, registers with FormManager when shown and
 * unregisters when closed. A click while it holds focus returns focus to the main form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Graphic=System.Drawing.Graphics;
using Icon=System.Drawing.Icon;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms {
	public class SelectEntityNormalBar : Form, IMainFormSelectBarItem, IHelpTopic {
		private CommandButton expandButton;
		private CommandButton narrowDownButton;
		private MiniTitle miniTitle1;

		public SelectEntityNormalBar() {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			ValleLia.Application.ToolTip.SetByCommand(expandButton, expandButton.Command, 1);
			ValleLia.Application.ToolTip.SetByCommand(narrowDownButton, narrowDownButton.Command, 1);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityNormalBar));
			this.miniTitle1 = new MiniTitle();
			this.expandButton = new CommandButton();
			this.narrowDownButton = new CommandButton();
			this.SuspendLayout();
			// 
			// miniTitle1
			// 
			resources.ApplyResources(this.miniTitle1, "miniTitle1");
			this.miniTitle1.Name = "miniTitle1";
			this.miniTitle1.MouseDown += new MouseEventHandler(this.Control_MouseDown);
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
			// SelectEntityNormalBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.expandButton);
			this.Controls.Add(this.narrowDownButton);
			this.Controls.Add(this.miniTitle1);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "SelectEntityNormalBar";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		#region ---- IMainFormSelectBarItem interface ----
		public virtual Form Form {
			get { return this; }
		}
		public virtual void UpdateState() {
			expandButton.UpdateState();
			narrowDownButton.UpdateState();
		}
		/// <summary>
		/// The bar takes no data, so all three arguments are ignored.
		/// </summary>
		public virtual void SetProperty(PropertyDataList dataList, string command, IMainFormSelectBarValueListCreator valueListCreator) {
		}
		#endregion

		#region ---- IHelpTopic interface ----
		public virtual string GetHelpTopic() {
			return "Guide.MiniToolBar";
		}
		#endregion

		protected override bool ShowWithoutActivation {
			get {
				return true;
			}
		}
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			Left += 1;
			Left -= 1;
			ValleLia.Application.FormManager.AddBar(this);
		}
		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);
		}
		/// <summary>
		/// Shared by the title and both buttons. A press while the bar holds focus reactivates the
		/// main form. A right click closes the bar, which also triggers SelectBar's position-saving
		/// Closed handler.
		/// </summary>
		private void Control_MouseDown(object sender, MouseEventArgs e) {
			if(this.ContainsFocus)
				ValleLia.Application.MainForm.Activate();
			if(e.Button == MouseButtons.Right)
				Close();
		}
	}
}
