/*
 * A user control that edits the wall-creation settings held by a WallNormalCreatePanel: input
 * mode, thickness, depth, offset from bottom, floor, alignment, fire-proof class and wall material
 * name. The constructor copies the panel's current values into the controls through InitParam and
 * then sets bStarted. Every change handler checks bStarted, so events raised while the controls
 * are being filled do not write back to the panel. After start, each handler pushes its control's
 * value into the matching panel property. The mode combo box also switches which controls are
 * enabled.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// WallNormalCreateContextPanel の概要の説明です。
	/// </summary>
	public class WallNormalCreateContextPanel : UserControl,IMoveFocusByEnterKey
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
		private ValleLia.Forms.Controls.ValueBox textBoxDepth;
		private ValleLia.Forms.Controls.ValueBox textBoxThickness;
		private ValleLia.Forms.Controls.ValueBox textBoxIntervalFromBottom;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.FlatButton buttonAlignmentRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignmentCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignmentLeft;
		private ValleLia.Forms.Controls.ValueBox valueBoxFireProof;
		private ValleLia.Forms.Controls.ValueBox valueBoxWallMaterialName;
		private System.Windows.Forms.CheckBox wallMaterialNameCheckBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// メイン画面ダイアログ
		/// </summary>
		WallNormalCreatePanel panel;

		/// <summary>
		/// 画面起動完了フラグ
		/// </summary>
		private bool	bStarted	= false;

		/// <summary>
		/// panel may be null; InitParam then leaves the designer defaults in place and only marks
		/// the screen as started.
		/// </summary>
		public WallNormalCreateContextPanel(WallNormalCreatePanel panel)
		{
			// success becomes true only after every setup step has finished.
			bool success = false;

			try
			{
				// この呼び出しは、Windows フォーム デザイナで必要です。
				InitializeComponent();

				// DPI対応フォント設定（設定ファイルで保存されたフォントは除く）
				// Apply DPI-aware font setup (except for fonts saved in settings file)
				DpiHelper.SetupDefaultFont(this);

				this.bStarted = false;

				// 引数データ保存
				this.panel = panel;
				// 初期化
				this.InitParam();

				success = true;
			}
			finally
			{
				if (!success)
				{
					// Reached only when setup threw; the partly built control is disposed and the
					// exception still propagates to the caller.
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// 使用しているリソースに後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// On the disposing path the designer components are released first, and base.Dispose
			// runs in finally so it happens even if that throws.
			if (disposing)
			{
				try
				{
					if( components != null )
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// Finalizer path: only the base class cleanup runs, without touching managed child
				// objects.
				base.Dispose(false);
			}
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WallNormalCreateContextPanel));
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxDepth = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxThickness = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.ValueBox();
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.valueBoxFireProof = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxWallMaterialName = new ValleLia.Forms.Controls.ValueBox();
			this.wallMaterialNameCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// radioTypeComboBox
			// 
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.List;
			this.radioTypeComboBox.FlatStyle = false;
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "LeftRightPoints",
        "RectangleFourPoints",
        "",
        "ContinuouslyPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
			// 
			// textBoxDepth
			// 
			resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Both;
			this.textBoxDepth.TextChanged += new System.EventHandler(this.TextBoxDepth_TextChanged);
			// 
			// textBoxThickness
			// 
			resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
			this.textBoxThickness.Name = "textBoxThickness";
			this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Both;
			this.textBoxThickness.TextChanged += new System.EventHandler(this.TextBoxThickness_TextChanged);
			// 
			// textBoxIntervalFromBottom
			// 
			resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
			this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
			this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.Both;
			this.textBoxIntervalFromBottom.TextChanged += new System.EventHandler(this.TextBoxIntervalFromBottom_TextChanged);
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.FlatComboBoxFL_SelectedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonAlignmentRight
			// 
			this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
			resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
			this.buttonAlignmentRight.Name = "buttonAlignmentRight";
			this.buttonAlignmentRight.ShowImage = true;
			this.buttonAlignmentRight.ShowText = false;
			this.buttonAlignmentRight.ButtonClick += new System.EventHandler(this.ButtonAlignmentRight_Click);
			// 
			// buttonAlignmentCenter
			// 
			this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
			resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
			this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
			this.buttonAlignmentCenter.ShowImage = true;
			this.buttonAlignmentCenter.ShowText = false;
			this.buttonAlignmentCenter.ButtonClick += new System.EventHandler(this.ButtonAlignmentCenter_Click);
			// 
			// buttonAlignmentLeft
			// 
			this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
			resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
			this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
			this.buttonAlignmentLeft.ShowImage = true;
			this.buttonAlignmentLeft.ShowText = false;
			this.buttonAlignmentLeft.ButtonClick += new System.EventHandler(this.ButtonAlignmentLeft_Click);
			// 
			// valueBoxFireProof
			// 
			resources.ApplyResources(this.valueBoxFireProof, "valueBoxFireProof");
			this.valueBoxFireProof.Items.AddRange(new object[] {
            resources.GetString("valueBoxFireProof.Items"),
            resources.GetString("valueBoxFireProof.Items1"),
            resources.GetString("valueBoxFireProof.Items2")});
			this.valueBoxFireProof.Name = "valueBoxFireProof";
			this.valueBoxFireProof.SelectedIndex = 2;
			this.valueBoxFireProof.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxFireProof.SelectedIndexChanged += new System.EventHandler(this.ValueBoxFireProof_SelectedIndexChanged);
			// 
			// valueBoxWallMaterialName
			// 
			resources.ApplyResources(this.valueBoxWallMaterialName, "valueBoxWallMaterialName");
			this.valueBoxWallMaterialName.Name = "valueBoxWallMaterialName";
			this.valueBoxWallMaterialName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxWallMaterialName.SelectedIndexChanged += new System.EventHandler(this.ValueBoxWallMaterialName_SelectedIndexChanged);
			// 
			// wallMaterialNameCheckBox
			// 
			resources.ApplyResources(this.wallMaterialNameCheckBox, "wallMaterialNameCheckBox");
			this.wallMaterialNameCheckBox.Name = "wallMaterialNameCheckBox";
			this.wallMaterialNameCheckBox.UseVisualStyleBackColor = true;
			this.wallMaterialNameCheckBox.CheckedChanged += new System.EventHandler(this.WallMaterialNameCheckBox_CheckedChanged);
			// 
			// WallNormalCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.wallMaterialNameCheckBox,
        this.valueBoxWallMaterialName,
        this.valueBoxFireProof,
        this.label2,
        this.buttonAlignmentRight,
        this.buttonAlignmentCenter,
        this.buttonAlignmentLeft,
        this.textBoxIntervalFromBottom,
        this.flatComboBoxFL,
        this.textBoxDepth,
        this.textBoxThickness,
        this.radioTypeComboBox});
			this.Name = "WallNormalCreateContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 壁仕様名を使用する
		/// </summary>
		public bool IsUseMaterialName	
		{
			get { return this.wallMaterialNameCheckBox.Checked; }
			set 
			{
				// Assigns only when the value differs, so the check box is left alone when nothing
				// changes.
				if (value != this.wallMaterialNameCheckBox.Checked)
					this.wallMaterialNameCheckBox.Checked = value;
			}
		}
		/// <summary>
		/// 選択された壁仕様
		/// </summary>
		public string SelectedWallMaterialName
		{
			get
			{
				// Returns an empty string when the list is empty or nothing is selected; otherwise
				// returns the display text at the same index as the selection.
				if (this.valueBoxWallMaterialName.Items.Count == 0 ||
					this.valueBoxWallMaterialName.SelectedIndex < 0)
					return string.Empty;
				return this.valueBoxWallMaterialName.DispleyTexts[this.valueBoxWallMaterialName.SelectedIndex];
			}
			set 
			{
				if (this.valueBoxWallMaterialName.Items.Count > 0)
				{
					// Exact string match against the display texts; with {"A","B"}, "B" selects
					// index 1 and "C" falls back to index 0. An empty list leaves the selection
					// unchanged.
					for (int i = 0; i < this.valueBoxWallMaterialName.DispleyTexts.Length; i++)
					{
						if (value == this.valueBoxWallMaterialName.DispleyTexts[i])
						{
							this.valueBoxWallMaterialName.SelectedIndex = i;
							return;
						}
					}
					this.valueBoxWallMaterialName.SelectedIndex = 0;
				}
			}
		}
		/// <summary>
		/// 耐火構造
		/// </summary>
		public ValleLia.Tools.FireProofStructure FireProof
		{
			get
			{
				// Index 0 maps to FireProtectionGlass and 1 to FireProtection; every other index,
				// including the designer default 2 and -1, maps to Nothing. The setter is the
				// inverse, sending any other value to index 2.
				if (this.valueBoxFireProof.SelectedIndex == 0)
					return FireProofStructure.FireProtectionGlass;
				else
					if (this.valueBoxFireProof.SelectedIndex == 1)
					return FireProofStructure.FireProtection;
				else
					return FireProofStructure.Nothing;
			}
			set
			{
				if (value == FireProofStructure.FireProtectionGlass)
					this.valueBoxFireProof.SelectedIndex = 0;
				else
					if (value == FireProofStructure.FireProtection)
					this.valueBoxFireProof.SelectedIndex = 1;
				else
					this.valueBoxFireProof.SelectedIndex = 2;
			}
		}

		#region メンバ関数
		/// <summary>
		/// 各フレーム上に飛ぶ順番を設定する
		/// </summary>
		///  <param name="list">フレーム上の飛ぶ順番を格納するリストオブジェクト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Only the thickness and depth boxes take part in Enter-key focus movement, both in
			// group 0, with thickness added first.
			list.Add(this.textBoxThickness, 0);
			list.Add(this.textBoxDepth,     0); 
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void InitParam()
		{
			// bStarted is still false here, so the change events raised by the assignments below
			// do nothing.
			if (this.panel != null)
			{
				if (this.panel.floorHeightSetting != null &&
					this.panel.floorHeightSetting.FloorCount > 0)
				{
					ValleLia.Tools.FloorHeightSetting floorHeightSetting = this.panel.floorHeightSetting;
					this.flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());

					// Index = FloorCount - 2 - CurrentFloorNo, clamped at 0; with 5 floors and
					// current floor 1 this gives 2, and with current floor 4 it gives -1, which
					// becomes 0.
					int floorNo = 	-2 - panel.floorHeightSetting.CurrentFloorNo;
					floorNo = panel.floorHeightSetting.FloorCount + floorNo;
					floorNo = (floorNo >= 0) ? floorNo : 0;
					this.flatComboBoxFL.Selected = floorNo;
				}

				this.radioTypeComboBox.Selected = panel.RadioType;
				this.textBoxThickness.ValueDouble = panel.Thickness;
				this.textBoxDepth.ValueDouble = panel.Depth;

				this.textBoxIntervalFromBottom.ValueDouble = panel.IntervalFromBottom;

				this.flatComboBoxFL.Selected = panel.SelectedFloor;

				this.buttonAlignmentCenter.Checked = false;
				this.buttonAlignmentLeft.Checked = false;
				this.buttonAlignmentRight.Checked = false;
				// All three buttons are cleared first, then one is checked: 0 left, 1 center, 2
				// right. Any other Position leaves none checked.
				switch (panel.Position)
				{
					case 0:
						this.buttonAlignmentLeft.Checked = true;
						break;
					case 1:
						this.buttonAlignmentCenter.Checked = true;
						break;
					case 2:
						this.buttonAlignmentRight.Checked = true;
						break;
				}
				this.FireProof = panel.FireProof;
				this.wallMaterialNameCheckBox.Checked = panel.IsUseMaterialName;
				this.valueBoxWallMaterialName.Enabled = panel.IsUseMaterialName;

				// Material items are copied one by one; with no items, both the check box and the
				// list are disabled whatever IsUseMaterialName says.
				ValueBoxItems items = panel.GetWallMaterialNameItems();
				for (int i = 0; i < items.Count; i++)
					this.valueBoxWallMaterialName.Items.Add(items[i]);
				if (items.Count == 0)
				{
					this.wallMaterialNameCheckBox.Enabled = false;
					this.valueBoxWallMaterialName.Enabled = false;
				}
				// Display texts are assigned after the items so the two stay index-aligned for
				// SelectedWallMaterialName and the selection handler.
				this.valueBoxWallMaterialName.DispleyTexts = panel.GetWallMaterialNameDispleyTexts();
				this.valueBoxWallMaterialName.SelectedText = panel.SelectedWallMaterialName;

				
				// Applies the enabled states for the mode just loaded.
				SetControlEnabled();
			}

			// 画面起動完了ステータスON
			this.bStarted	= true;

		}

		//操作中のパラメータ変更
		private void SetControlEnabled()
		{
			// Modes 0 and 2 disable thickness and alignment; modes 1 and 4 enable them. Mode 3
			// (empty image key) and any other value leave the current states as they are.
			switch (this.radioTypeComboBox.Selected)
			{
				case 0:
				case 2:
					this.textBoxThickness.Enabled = false;
					this.buttonAlignmentLeft.Enabled = false;
					this.buttonAlignmentCenter.Enabled = false;
					this.buttonAlignmentRight.Enabled = false;
					break;
				case 1:
				case 4:
					this.textBoxThickness.Enabled = true;
					this.buttonAlignmentLeft.Enabled = true;
					this.buttonAlignmentCenter.Enabled = true;
					this.buttonAlignmentRight.Enabled = true;
					break;
			}
		}
		#endregion

		#region ダイアログフォーム コントロール イベント
		/// <summary>
		/// Writes the mode to the panel and then refreshes the enabled controls to match it.
		/// </summary>
		private void RadioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted && this.panel != null)
			{
				panel.RadioType = this.radioTypeComboBox.Selected;
				this.SetControlEnabled();
			}
		}
		#region DataChange

		/// <summary>
		/// The value is pushed on every text change, so the panel follows each keystroke.
		/// </summary>
		private void TextBoxThickness_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.Thickness = this.textBoxThickness.ValueDouble;
				}
			}
		}
		private void TextBoxDepth_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.Depth = this.textBoxDepth.ValueDouble;
				}
			}
		}
		private void TextBoxIntervalFromBottom_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.IntervalFromBottom = this.textBoxIntervalFromBottom.ValueDouble;
				}
			}
		}
		#endregion
		/// <summary>
		/// The combo index is stored as is in panel.SelectedFloor.
		/// </summary>
		private void FlatComboBoxFL_SelectedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.SelectedFloor = this.flatComboBoxFL.Selected;
				}
			}
		}
		/// <summary>
		/// The checked state is updated even before start; the Position code (1) matches the switch
		/// in InitParam.
		/// </summary>
		private void ButtonAlignmentCenter_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignmentCenter.Checked = true;
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentRight.Checked = false;

			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.Position = 1;
				}
			}
		}
		/// <summary>
		/// Same pattern with Position 0.
		/// </summary>
		private void ButtonAlignmentLeft_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentLeft.Checked = true;
			this.buttonAlignmentRight.Checked = false;
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.Position = 0;
				}
			}
		}
		/// <summary>
		/// Same pattern with Position 2.
		/// </summary>
		private void ButtonAlignmentRight_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentRight.Checked = true;
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.Position = 2;
				}
			}
		}
		/// <summary>
		/// Converts the list index through the FireProof getter before storing it.
		/// </summary>
		private void ValueBoxFireProof_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					panel.FireProof = this.FireProof;
				}
			}
		}
		private void ValueBoxWallMaterialName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					// The selected item is read as a FireProofStructure, so choosing a material
					// also sets the fire-proof list to that material's class.
					panel.SelectedWallMaterialName = this.valueBoxWallMaterialName.DispleyTexts[this.valueBoxWallMaterialName.SelectedIndex];
					this.FireProof = (ValleLia.Tools.FireProofStructure)this.valueBoxWallMaterialName.SelectedItem;
				}
			}
		}
		/// <summary>
		/// The material list is enabled to match the check box even when panel is null, but only
		/// after start.
		/// </summary>
		private void WallMaterialNameCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				this.valueBoxWallMaterialName.Enabled = this.wallMaterialNameCheckBox.Checked;
				if (this.panel != null)
				{
					panel.IsUseMaterialName = this.wallMaterialNameCheckBox.Checked;
				}
			}
		}
		#endregion
	}
}
