/*
 * Exposes one checkbox as IsMoveAll and persists it under a fixed parameter key. AcquireParameters
 * loads the value and UpdateParameters stores it. Every toggle, whether made by the user or
 * through the setter, raises CheckedChanged.
 */
namespace ValleLia.Commands.Facility {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Entities;
	using static Application;
	using ValleLia.Math;
	using ValleLia.Databases;

	//文字の部分移動、編集方法.
	public class RouteInfomationSubStringOffsetMoveEditPanel : UserControl, ICommandChildPanel {

		private System.Windows.Forms.CheckBox moveAllCheckBox;
		private System.ComponentModel.Container components = null;

		//Checked変更.
		public event System.EventHandler CheckedChanged;
		protected virtual void OnCheckedChanged(EventArgs e) {
			EventHandler handler = this.CheckedChanged;
			if (handler != null) handler(this, e);
		}

		//コントローラ.
		public bool IsMoveAll {
			set {
				moveAllCheckBox.Checked = value;
			}
			get { return moveAllCheckBox.Checked; }
		}

		//コンストラクタ.
		public RouteInfomationSubStringOffsetMoveEditPanel() {
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "編集方法";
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationSubStringOffsetMoveEditPanel));
			this.moveAllCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// moveAllCheckBox
			// 
			resources.ApplyResources(this.moveAllCheckBox, "moveAllCheckBox");
			this.moveAllCheckBox.Name = "moveAllCheckBox";
			this.moveAllCheckBox.UseVisualStyleBackColor = true;
			this.moveAllCheckBox.CheckedChanged += new System.EventHandler(this.MoveAllCheckBox_CheckedChanged);
			// 
			// RouteInfomationSubStringOffsetMoveEditPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.moveAllCheckBox);
			this.Name = "RouteInfomationSubStringOffsetMoveEditPanel";
			this.ResumeLayout(false);
		}

		//初期化.
		public virtual void AcquireParameters() {
			var key = "CmdPanel.RouteInfomationSubStringOffsetMoveEditPanel.IsMoveAll";
			// If the key is absent, it reads as false, meaning not move-all.
			IsMoveAll = Parameters.GetBoolean(key, false);
		}

		//パラメータ更新.
		public virtual void UpdateParameters() {
			var key = "CmdPanel.RouteInfomationSubStringOffsetMoveEditPanel.IsMoveAll";
			Parameters.set_Boolean(key, IsMoveAll);
		}

		//チェンジイベント.
		private void MoveAllCheckBox_CheckedChanged(object sender, EventArgs e) {
			// Listeners receive this panel as sender and null instead of EventArgs.
			OnCheckedChanged(null);
		}
	}
}
