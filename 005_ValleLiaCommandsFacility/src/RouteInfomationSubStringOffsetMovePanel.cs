/*
 * Holds the common-view versus own-view scope as a pair of radio buttons exposed through
 * IsCommonView. The value is persisted under its own parameter key through AcquireParameters and
 * UpdateParameters. Any change to either button raises RadioChanged.
 */
namespace ValleLia.Commands.Facility {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Entities;
	using static Application;
	using ValleLia.Math;
	using ValleLia.Databases;

	//文字の部分移動、適用範囲の変更.
	public class RouteInfomationSubStringOffsetMovePanel : UserControl, ICommandChildPanel {

		private System.Windows.Forms.RadioButton commonRadioButton;
		private System.Windows.Forms.RadioButton privateRadioButton;
		private System.ComponentModel.Container components = null;

		//Radio変更.
		public event System.EventHandler RadioChanged;
		protected virtual void OnRadioChanged(EventArgs e) {
			EventHandler handler = this.RadioChanged;
			if (handler != null) handler(this, e);
		}


		//コントローラ.
		public bool IsCommonView {
			set {
				commonRadioButton.Checked = value;
				// Both buttons are set explicitly so that exactly one is checked. The getter reads
				// only the common button.
				privateRadioButton.Checked = !value;
			}
			get { return commonRadioButton.Checked; }
		}

		//コンストラクタ.
		public RouteInfomationSubStringOffsetMovePanel() {
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "適用範囲";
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationSubStringOffsetMovePanel));
			this.commonRadioButton = new System.Windows.Forms.RadioButton();
			this.privateRadioButton = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// commonRadioButton
			// 
			resources.ApplyResources(this.commonRadioButton, "commonRadioButton");
			this.commonRadioButton.Name = "commonRadioButton";
			this.commonRadioButton.TabStop = true;
			this.commonRadioButton.UseVisualStyleBackColor = true;
			this.commonRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// privateRadioButton
			// 
			resources.ApplyResources(this.privateRadioButton, "privateRadioButton");
			this.privateRadioButton.Name = "privateRadioButton";
			this.privateRadioButton.TabStop = true;
			this.privateRadioButton.UseVisualStyleBackColor = true;
			this.privateRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// RouteInfomationSubStringOffsetMovePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.privateRadioButton);
			this.Controls.Add(this.commonRadioButton);
			this.Name = "RouteInfomationSubStringOffsetMovePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//初期化.
		public virtual void AcquireParameters() {
			var key = "CmdPanel.RouteInfomationSubStringOffsetMovePanel.IsCommonView";
			// If the key is absent, the default is false, which selects the own-view button.
			IsCommonView = Parameters.GetBoolean(key, false);
		}

		//パラメータ更新.
		public virtual void UpdateParameters() {
			var key = "CmdPanel.RouteInfomationSubStringOffsetMovePanel.IsCommonView";
			Parameters.set_Boolean(key, IsCommonView);
		}

		//ラジオボタンチェック変更.
		private void RadioButton_CheckedChanged(object sender, EventArgs e) {
			// A single switch toggles both buttons, so RadioChanged fires twice: once for the
			// button being cleared and once for the one being checked.
			OnRadioChanged(null);
		}
	}
}
