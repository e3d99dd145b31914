/*
 * Mirrors the two child panels as one context panel. InitParam copies the scope and move-all state
 * into this panel's own radio buttons and checkbox. The change handlers here write every toggle
 * straight back to the child panels, so both views stay in step.
 */
namespace ValleLia.Commands.Facility {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Entities;
	using static Application;
	using ValleLia.Math;
	using ValleLia.Databases;

	//文字の部分移動のコンテキストパネル.
	public class RouteInfomationSubStringOffsetMoveContextPanel : UserControl {

		private System.Windows.Forms.RadioButton radioButtonCurrentViewOnly;
		private System.Windows.Forms.RadioButton radioButtonAllViews;
		private System.Windows.Forms.CheckBox moveAllCheckBox;
		private System.ComponentModel.IContainer components = null;

		//文字の部分移動、編集方法用.
		RouteInfomationSubStringOffsetMovePanel panel = null;
		RouteInfomationSubStringOffsetMoveEditPanel editPanel = null;

		//コンストラクタ.
		public RouteInfomationSubStringOffsetMoveContextPanel(RouteInfomationSubStringOffsetMovePanel panel
				, RouteInfomationSubStringOffsetMoveEditPanel editPanel) {
			InitializeComponent();
			this.panel = panel;
			this.editPanel = editPanel;
			InitParam();
			DpiHelper.SetupDefaultFont(this);
		}

		//破棄.
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//コンポーネント初期化.
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.RouteInfomationSubStringOffsetMoveContextPanel));
			this.radioButtonCurrentViewOnly = new System.Windows.Forms.RadioButton();
			this.radioButtonAllViews = new System.Windows.Forms.RadioButton();
			this.moveAllCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// radioButtonCurrentViewOnly
			// 
			resources.ApplyResources(this.radioButtonCurrentViewOnly, "radioButtonCurrentViewOnly");
			this.radioButtonCurrentViewOnly.Name = "radioButtonCurrentViewOnly";
			this.radioButtonCurrentViewOnly.TabStop = true;
			this.radioButtonCurrentViewOnly.UseVisualStyleBackColor = true;
			this.radioButtonCurrentViewOnly.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonAllViews
			// 
			resources.ApplyResources(this.radioButtonAllViews, "radioButtonAllViews");
			this.radioButtonAllViews.Name = "radioButtonAllViews";
			this.radioButtonAllViews.TabStop = true;
			this.radioButtonAllViews.UseVisualStyleBackColor = true;
			this.radioButtonAllViews.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// moveAllCheckBox
			// 
			resources.ApplyResources(this.moveAllCheckBox, "moveAllCheckBox");
			this.moveAllCheckBox.Name = "moveAllCheckBox";
			this.moveAllCheckBox.UseVisualStyleBackColor = true;
			this.moveAllCheckBox.CheckedChanged += new System.EventHandler(this.MoveAllCheckBox_CheckedChanged);
			// 
			// RouteInfomationSubStringOffsetMoveContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.moveAllCheckBox);
			this.Controls.Add(this.radioButtonCurrentViewOnly);
			this.Controls.Add(this.radioButtonAllViews);
			this.Name = "RouteInfomationSubStringOffsetMoveContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//初期化.
		private void InitParam() {
			//適用範囲、編集方法を初期化する.
			RouteInfomationSubStringOffsetMovePanel p = panel;
			// A null child panel is skipped, and its controls keep their designer defaults.
			if (p != null) {
				if (p.IsCommonView) {
					radioButtonAllViews.Checked = true;
					radioButtonCurrentViewOnly.Checked = false;
				} else {
					radioButtonAllViews.Checked = false;
					radioButtonCurrentViewOnly.Checked = true;
				}
			}
			RouteInfomationSubStringOffsetMoveEditPanel e = editPanel;
			if (e != null) {
				moveAllCheckBox.Checked = e.IsMoveAll;
			}
		}

		//表示切替場所.
		private void RadioButton_CheckedChanged(object sender, EventArgs e) {
			// Both radio buttons share this handler. Reading only radioButtonAllViews gives the
			// right value whichever button changed.
			panel.IsCommonView = radioButtonAllViews.Checked;
		}

		//全体切替場所.
		private void MoveAllCheckBox_CheckedChanged(object sender, EventArgs e) {
			// The edit panel's IsMoveAll setter changes its own checkbox, which in turn raises its
			// CheckedChanged event.
			editPanel.IsMoveAll = moveAllCheckBox.Checked;
		}
	}
}
