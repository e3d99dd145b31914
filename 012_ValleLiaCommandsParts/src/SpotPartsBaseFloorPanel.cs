/*
 * Shows a drop-down list of floor names taken from the command's floor height setting and exposes
 * the chosen name as the base floor. The constructor fills the list and preselects the command's
 * current floor. BaseFloorName reads and writes the selection by name, and AcquireBaseFloor and
 * UpdateBaseFloor pass a floor name in and out through it. The combo box's SelectedIndexChanged is
 * passed on to listeners as BaseFloorChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts {
	public class SpotPartsBaseFloorPanel : System.Windows.Forms.UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel {
		#region インスタンスフィールド
		/// <summary>
		/// デザイナー サポートに必要です
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Kept from the constructor, where its FloorHeightSetting supplies the floor names and the
		/// current floor.
		/// </summary>
		private Command command;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxBaseFloorName;
		#endregion

		#region イベント
		/// <summary>
		/// Raised with the combo box as sender each time its selected index changes.
		/// </summary>
		public event EventHandler BaseFloorChanged;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public SpotPartsBaseFloorPanel(ValleLia.Commands.Command command) {
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// この表示名は、コマンドメニューに表示されます。
			Text = "楼层";

			this.command = command;

			FloorHeightSetting floorHeightSetting = command.FloorHeightSetting;
			// Clearing first keeps the list to exactly the names returned by GetNamesArray.
			comboBoxBaseFloorName.Items.Clear();
			comboBoxBaseFloorName.Items.AddRange(floorHeightSetting.GetNamesArray());

			int floorNo = floorHeightSetting.CurrentFloorNo;
			// A negative current floor number leaves nothing selected, so BaseFloorName then
			// returns an empty string.
			if (floorNo < 0) {
				return;
			}
			// List indexes run opposite to floor numbers: with FloorCount 5, floor 0 selects index
			// 4 and floor 4 selects index 0.
			comboBoxBaseFloorName.SelectedIndex = floorHeightSetting.FloorCount - floorNo - 1;
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
				} finally {
					// Placed in finally so the base control is disposed even if disposing the
					// components throws.
					base.Dispose(disposing);
				}
			} else {
				base.Dispose (disposing);
			}
		}

		#region InitializeComponent
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsBaseFloorPanel));
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxBaseFloorName = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxBaseFloorName
			// 
			this.comboBoxBaseFloorName.DropDownHeight = 300;
			this.comboBoxBaseFloorName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxBaseFloorName, "comboBoxBaseFloorName");
			this.comboBoxBaseFloorName.Name = "comboBoxBaseFloorName";
			this.comboBoxBaseFloorName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBaseFloorName_SelectedIndexChanged);
			// 
			// SpotPartsBaseFloorPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxBaseFloorName);
			this.Controls.Add(this.label1);
			this.Name = "SpotPartsBaseFloorPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		protected void raise_BaseFloorChanged(object value0, System.EventArgs value1) {
			EventHandler handler = this.BaseFloorChanged;
			if ((handler != null)) {
				BaseFloorChanged(value0, value1);
			}
		}
		#endregion

		#region インスタンスメソッド

		/// <summary>
		/// 下地名を設定
		/// </summary>
		/// <value>下地名</value>
		/// <remarks>存在しない下地は設定しない</remarks>
		public string BaseFloorName {
			get {
				int index = comboBoxBaseFloorName.SelectedIndex;
				// The count check stops an index past the end of the item list from being read.
				if (index >= 0 && comboBoxBaseFloorName.Items.Count > index) {
					return (string)comboBoxBaseFloorName.Items[index];
				}
				return string.Empty;
			}
			set {
				// When the lookup returns a negative index, the current selection is left as it
				// is.
				int index = comboBoxBaseFloorName.IndexOf(value);
				if (index >= 0) {
					comboBoxBaseFloorName.SelectedIndex = index;
				}
			}
		}

		///<summary>
		/// Parameters/Regeditからに各設定値を読み出します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void AcquireParameters() {
		}

		///<summary>
		/// ParametersやRegeditへ各設定値を保存します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void UpdateParameters() {
		}

		public virtual void AcquireBaseFloor(string baseFloor) {
			this.BaseFloorName = baseFloor;
		}

		/// <summary>
		/// Writes an empty string when no floor is selected.
		/// </summary>
		public virtual void UpdateBaseFloor(ref string baseFloor) {
			baseFloor = this.BaseFloorName;
		}
		#endregion

		private void ComboBoxBaseFloorName_SelectedIndexChanged(object sender, System.EventArgs e) {
			raise_BaseFloorChanged(sender, e);
		}

	}
}
