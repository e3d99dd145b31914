/*
 * A WinForms control for editing beam creation settings that are held by the BeamCubeCreatePanel
 * passed to the constructor: breadths, back distances, haunch types and lengths, interval from
 * top, floor, placement type and left/center/right alignment. The constructor builds the child
 * controls, then InitParam copies every value from the parent panel into them. Only after that
 * does InitParam set bStarted, so the change events raised while loading are ignored. From then
 * on, each handler writes its control's value straight back to the parent panel. The
 * placement-type and haunch-type handlers also rerun SetControlEnabled to switch dependent inputs
 * on or off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

using static ValleLia.Application;
using ValleLia.Commands;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	///  ビーム作成画面
	/// </summary>
	public class BeamCubeCreateContextPanel : UserControl , IMoveFocusByEnterKey {
		TextBoxWithHeadline textBoxBack;
		private TextBoxWithHeadline textBoxBreadth;
		private TextBoxWithHeadline textBoxHaunchLength2;
		private TextBoxWithHeadline textBoxHaunchLength1;
		private TextBoxWithHeadline textBoxBack1;
		private TextBoxWithHeadline textBoxBack2;
		private TextBoxWithHeadline textBoxIntervalFromTop;
		private FlatComboBox flatComboBoxFL;
		private TextBoxWithHeadline textBoxBreadth2;
		private TextBoxWithHeadline textBoxBreadth1;
		private ComboBoxWithHeadline comboBoxWithHeadlineHaunchType2;
		private ComboBoxWithHeadline comboBoxWithHeadlineHaunchType1;
		private Label label2;
		private FlatButton buttonAlignmentRight;
		private FlatButton buttonAlignmentCenter;
		private FlatButton buttonAlignmentLeft;
		FlatComboBox radioTypeComboBox;

		private Container components = null;

		/// <summary>
		/// 親パネル
		/// </summary>
		private BeamCubeCreatePanel panel = null;
		/// <summary>
		/// Stays false until InitParam finishes. The value handlers check it, so assigning the
		/// initial values while loading does not write them back to the panel.
		/// </summary>
		private bool bStarted;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="panel">親パネル</param>
		public BeamCubeCreateContextPanel(BeamCubeCreatePanel panel)
			: base()
		{
			// If InitializeComponent or InitParam throws, the finally block disposes the partly
			// built control before the exception leaves the constructor.
			bool bSuccess = false;
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				bStarted = false;
				this.panel = panel;
				InitParam();
				bSuccess = true;
			} finally {
				if (! bSuccess) {
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windws フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeamCubeCreateContextPanel));
			this.textBoxBack = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBreadth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHaunchLength2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHaunchLength1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBack1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBack2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxIntervalFromTop = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxBreadth2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBreadth1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.comboBoxWithHeadlineHaunchType2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineHaunchType1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// textBoxBack
			// 
			resources.ApplyResources(this.textBoxBack, "textBoxBack");
			this.textBoxBack.Name = "textBoxBack";
			this.textBoxBack.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxBack.TextChanged += new System.EventHandler(this.textBoxBack_TextChanged);
			// 
			// textBoxBreadth
			// 
			resources.ApplyResources(this.textBoxBreadth, "textBoxBreadth");
			this.textBoxBreadth.Name = "textBoxBreadth";
			this.textBoxBreadth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxBreadth.TextChanged += new System.EventHandler(this.textBoxBreadth_TextChanged);
			// 
			// textBoxHaunchLength2
			// 
			resources.ApplyResources(this.textBoxHaunchLength2, "textBoxHaunchLength2");
			this.textBoxHaunchLength2.Name = "textBoxHaunchLength2";
			this.textBoxHaunchLength2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxHaunchLength2.TextChanged += new System.EventHandler(this.textBoxHaunchLength2_TextChanged);
			// 
			// textBoxHaunchLength1
			// 
			resources.ApplyResources(this.textBoxHaunchLength1, "textBoxHaunchLength1");
			this.textBoxHaunchLength1.Name = "textBoxHaunchLength1";
			this.textBoxHaunchLength1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxHaunchLength1.TextChanged += new System.EventHandler(this.textBoxHaunchLength1_TextChanged);
			// 
			// textBoxBack1
			// 
			resources.ApplyResources(this.textBoxBack1, "textBoxBack1");
			this.textBoxBack1.Name = "textBoxBack1";
			this.textBoxBack1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxBack1.TextChanged += new System.EventHandler(this.textBoxBack1_TextChanged);
			// 
			// textBoxBack2
			// 
			resources.ApplyResources(this.textBoxBack2, "textBoxBack2");
			this.textBoxBack2.Name = "textBoxBack2";
			this.textBoxBack2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxBack2.TextChanged += new System.EventHandler(this.textBoxBack2_TextChanged);
			// 
			// textBoxIntervalFromTop
			// 
			resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
			this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
			this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxIntervalFromTop.TextChanged += new System.EventHandler(this.textBoxIntervalFromTop_TextChanged);
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.flatComboBoxFL_SelectedChanged);
			// 
			// radioTypeComboBox
			// 
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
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
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged_1);
			// 
			// textBoxBreadth2
			// 
			resources.ApplyResources(this.textBoxBreadth2, "textBoxBreadth2");
			this.textBoxBreadth2.Name = "textBoxBreadth2";
			this.textBoxBreadth2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxBreadth2.TextChanged += new System.EventHandler(this.textBoxBreadth2_TextChanged);
			// 
			// textBoxBreadth1
			// 
			resources.ApplyResources(this.textBoxBreadth1, "textBoxBreadth1");
			this.textBoxBreadth1.Name = "textBoxBreadth1";
			this.textBoxBreadth1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxBreadth1.TextChanged += new System.EventHandler(this.textBoxBreadth1_TextChanged);
			// 
			// comboBoxWithHeadlineHaunchType2
			// 
			this.comboBoxWithHeadlineHaunchType2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxWithHeadlineHaunchType2, "comboBoxWithHeadlineHaunchType2");
			this.comboBoxWithHeadlineHaunchType2.Name = "comboBoxWithHeadlineHaunchType2";
			this.comboBoxWithHeadlineHaunchType2.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineHaunchType2_SelectedIndexChanged);
			// 
			// comboBoxWithHeadlineHaunchType1
			// 
			this.comboBoxWithHeadlineHaunchType1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxWithHeadlineHaunchType1, "comboBoxWithHeadlineHaunchType1");
			this.comboBoxWithHeadlineHaunchType1.Name = "comboBoxWithHeadlineHaunchType1";
			this.comboBoxWithHeadlineHaunchType1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineHaunchType1_SelectedIndexChanged);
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
			this.buttonAlignmentRight.Click += new System.EventHandler(this.buttonAlignmentRight_Click);
			// 
			// buttonAlignmentCenter
			// 
			this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
			resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
			this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
			this.buttonAlignmentCenter.ShowImage = true;
			this.buttonAlignmentCenter.ShowText = false;
			this.buttonAlignmentCenter.Click += new System.EventHandler(this.buttonAlignmentCenter_Click);
			// 
			// buttonAlignmentLeft
			// 
			this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
			resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
			this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
			this.buttonAlignmentLeft.ShowImage = true;
			this.buttonAlignmentLeft.ShowText = false;
			this.buttonAlignmentLeft.Click += new System.EventHandler(this.buttonAlignmentLeft_Click);
			// 
			// BeamCubeCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonAlignmentRight);
			this.Controls.Add(this.buttonAlignmentCenter);
			this.Controls.Add(this.buttonAlignmentLeft);
			this.Controls.Add(this.comboBoxWithHeadlineHaunchType2);
			this.Controls.Add(this.comboBoxWithHeadlineHaunchType1);
			this.Controls.Add(this.textBoxBreadth2);
			this.Controls.Add(this.textBoxBreadth1);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.textBoxIntervalFromTop);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxHaunchLength2);
			this.Controls.Add(this.textBoxHaunchLength1);
			this.Controls.Add(this.textBoxBack1);
			this.Controls.Add(this.textBoxBack2);
			this.Controls.Add(this.textBoxBack);
			this.Controls.Add(this.textBoxBreadth);
			this.Name = "BeamCubeCreateContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region
		/// <summary>
		/// Adds the eight length boxes to group 0 in this order: main breadth and back, then
		/// section 1's haunch length, breadth and back, then section 2's. The interval-from-top box
		/// and the combo boxes are not added.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(textBoxBreadth, 0);
			list.Add(textBoxBack, 0);
			list.Add(textBoxHaunchLength1, 0);
			list.Add(textBoxBreadth1, 0);
			list.Add(textBoxBack1, 0);
			list.Add(textBoxHaunchLength2, 0);
			list.Add(textBoxBreadth2, 0);
			list.Add(textBoxBack2, 0);
		}
		#endregion

		#region
		/// <summary>
		/// 初期化
		/// </summary>
		private void InitParam()
		{
			// With no parent panel, no list items or values are loaded, but bStarted is still set
			// at the end.
			if ( panel != null ){

				// ハンチ形状名
				comboBoxWithHeadlineHaunchType1.Items.Add("Normaly");
				comboBoxWithHeadlineHaunchType1.Items.Add("Haunch");
				comboBoxWithHeadlineHaunchType1.Items.Add("Drop");
				comboBoxWithHeadlineHaunchType1.Items.Add("Horizontal haunch");
				comboBoxWithHeadlineHaunchType1.Items.Add("Horizontal drop");

				// Both lists must keep this order, because SetControlEnabled and the panel's
				// HaunchStyleIndex values use raw indices. Index 0 disables haunch length and
				// back, indices 0 to 2 disable the section breadth, and indices 3 and 4 can enable
				// the main breadth.
				comboBoxWithHeadlineHaunchType2.Items.Add("Normaly");
				comboBoxWithHeadlineHaunchType2.Items.Add("Haunch");
				comboBoxWithHeadlineHaunchType2.Items.Add("Drop");
				comboBoxWithHeadlineHaunchType2.Items.Add("Horizontal haunch");
				comboBoxWithHeadlineHaunchType2.Items.Add("Horizontal drop");

				// 基準線
				FloorHeightSetting floorHeightSetting;

				if (panel.floorHeightSetting != null && 0 < panel.floorHeightSetting.FloorCount)
				{
					floorHeightSetting = panel.floorHeightSetting;
					flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());
					// The selected index works out to FloorCount - 2 - CurrentFloorNo, clamped at
					// 0 from below only. For example, 5 floors with CurrentFloorNo 1 give 2, and
					// CurrentFloorNo 4 gives -1, which is clamped to 0.
					int FloorNo = (-2) - panel.floorHeightSetting.CurrentFloorNo;
					int selectedFloor = panel.floorHeightSetting.FloorCount + FloorNo;
					if ( selectedFloor < 0 ){
						selectedFloor = 0;
					}
					flatComboBoxFL.Selected = selectedFloor;
				}

				// bStarted is still false here, so the SelectedChanged and SelectedIndexChanged
				// events raised by these assignments neither write to the panel nor update
				// enabling.
				radioTypeComboBox.Selected = panel.RadioType;
				textBoxBreadth.ValueDouble = panel.Breadth;
				textBoxBack.ValueDouble = panel.Back;
				textBoxIntervalFromTop.ValueDouble = panel.IntervalFromTop;

				flatComboBoxFL.Selected = panel.SelectedFloor;

				comboBoxWithHeadlineHaunchType1.SelectedIndex = panel.HaunchStyleIndex1;
				comboBoxWithHeadlineHaunchType2.SelectedIndex = panel.HaunchStyleIndex2;
				textBoxHaunchLength1.ValueDouble = panel.HaunchLength1;
				textBoxHaunchLength2.ValueDouble = panel.HaunchLength2;
				textBoxBack1.ValueDouble = panel.Back1;
				textBoxBack2.ValueDouble = panel.Back2;
				textBoxBreadth1.ValueDouble = panel.Breadth1;
				textBoxBreadth2.ValueDouble = panel.Breadth2;

				// All three are cleared first so that at most one stays checked. A Position other
				// than 0, 1 or 2 leaves none checked.
				buttonAlignmentCenter.Checked = false;
				buttonAlignmentLeft.Checked = false;
				buttonAlignmentRight.Checked = false;
				switch ( panel.Position ){
					case	0:		// 左
						buttonAlignmentLeft.Checked = true;
						break;
					case	1:		// 中央
						buttonAlignmentCenter.Checked = true;
						break;
					case	2:		// 右
						buttonAlignmentRight.Checked = true;
						break;
				}

				// Called explicitly because the haunch-type and placement-type handlers were
				// silenced while the values above were assigned.
				SetControlEnabled();
			}

			this.bStarted = true;
		}
		/// <summary>
		/// 制御コントロールの設定
		/// </summary>
		private void SetControlEnabled()
		{
			// ハンチ長
			textBoxHaunchLength1.Enabled = true;
			textBoxHaunchLength2.Enabled = true;

			// 後退距離
			textBoxBack1.Enabled = true;
			textBoxBack2.Enabled = true;

			// Types 0 and 2 disable all breadths and the alignment buttons, while types 1 and 4
			// enable them. Any other value, such as index 3, keeps whatever Enabled states the
			// controls already had.
			switch ( radioTypeComboBox.Selected ){
				case	0:		// 長方形２点指定
				case	2:		// 長方形４点指定
					textBoxBreadth.Enabled = false;
					textBoxBreadth1.Enabled = false;
					textBoxBreadth2.Enabled = false;
					buttonAlignmentLeft.Enabled = false;
					buttonAlignmentCenter.Enabled = false;
					buttonAlignmentRight.Enabled = false;
					break;
				case	1:		// 左右通りセンター指定
				case	4:		// 直線連続２点指定
					textBoxBreadth.Enabled = true;
					textBoxBreadth1.Enabled = true;
					textBoxBreadth2.Enabled = true;
					buttonAlignmentLeft.Enabled = true;
					buttonAlignmentCenter.Enabled = true;
					buttonAlignmentRight.Enabled = true;
					break;
			}
			// A horizontal haunch or drop (index 3 or 4) at either end, combined with placement
			// type 0 or 2, turns the main breadth back on but keeps both section breadths off.
			if ( comboBoxWithHeadlineHaunchType1.SelectedIndex == 3 || comboBoxWithHeadlineHaunchType1.SelectedIndex == 4 ||
				comboBoxWithHeadlineHaunchType2.SelectedIndex == 3 || comboBoxWithHeadlineHaunchType2.SelectedIndex == 4 ){
				if ( radioTypeComboBox.Selected == 0 || radioTypeComboBox.Selected == 2 ){
					textBoxBreadth.Enabled = true;
					textBoxBreadth1.Enabled = false;
					textBoxBreadth2.Enabled = false;
				}
			}

			//	断面１に関係する入力禁止
			if ( comboBoxWithHeadlineHaunchType1.SelectedIndex <= 2 ){
				// These section checks run last, so they override the placement-type switch. For
				// example, with type 1 and haunch type 1, breadth 1 ends up disabled while haunch
				// length 1 and back 1 stay enabled. With haunch type 0, all three section 1 inputs
				// end up disabled.
				textBoxBreadth1.Enabled = false;
				if ( comboBoxWithHeadlineHaunchType1.SelectedIndex == 0 ){
					textBoxHaunchLength1.Enabled = false;
					textBoxBack1.Enabled = false;
				}
			}
			//	断面２に関係する入力禁止
			if ( comboBoxWithHeadlineHaunchType2.SelectedIndex <= 2 ){
				// Same rules as section 1, applied to the section 2 inputs.
				textBoxBreadth2.Enabled = false;
				if ( comboBoxWithHeadlineHaunchType2.SelectedIndex == 0 ){
					textBoxHaunchLength2.Enabled = false;
					textBoxBack2.Enabled = false;
				}
			}
		}

		/// <summary>
		/// 配置方法変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void radioTypeComboBox_SelectedChanged_1(object sender, System.EventArgs e)
		{
			// The new type is stored before SetControlEnabled runs. Both happen only after loading
			// and only when a parent panel exists.
			if ( bStarted && panel != null ){
				panel.RadioType = radioTypeComboBox.Selected;
				SetControlEnabled();
			}
		}

		/// <summary>
		/// 幅値変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxBreadth_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					// Runs on every text change, so the panel always holds the latest ValueDouble.
					// The other text handlers below follow the same pattern.
					panel.Breadth = textBoxBreadth.ValueDouble;
				}
			}
		}

		/// <summary>
		/// 移動値変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxBack_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					panel.Back = textBoxBack.ValueDouble;
				}
			}
		}

		/// <summary>
		/// ハンチ長値変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxHaunchLength1_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					// Stored regardless of whether this box is currently disabled by
					// SetControlEnabled.
					panel.HaunchLength1 = textBoxHaunchLength1.ValueDouble;
				}
			}
		}

		/// <summary>
		/// ハンチ長値変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxHaunchLength2_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					panel.HaunchLength2 = textBoxHaunchLength2.ValueDouble;
				}
			}
		}

		/// <summary>
		/// 移動値変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxBack1_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					panel.Back1 = textBoxBack1.ValueDouble;
				}
			}
		}

		/// <summary>
		/// 移動値変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxBack2_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					panel.Back2 = textBoxBack2.ValueDouble;
				}
			}
		}

		/// <summary>
		/// 上基準長さ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxIntervalFromTop_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					// Stores the value as typed, with no range check in this handler.
					panel.IntervalFromTop = textBoxIntervalFromTop.ValueDouble;
				}
			}
		}

		/// <summary>
		/// 変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void flatComboBoxFL_SelectedChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					// Stores the list index, not the floor name. The name list comes from
					// floorHeightSetting.GetNamesArray in InitParam.
					panel.SelectedFloor = flatComboBoxFL.Selected;
				}
			}
		}

		/// <summary>
		/// 変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxBreadth1_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					// Stores the value even when a haunch type of 0 to 2 has disabled this box.
					panel.Breadth1 = textBoxBreadth1.ValueDouble;
				}
			}
		}

		/// <summary>
		/// 変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxBreadth2_TextChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				if ( panel != null ){
					panel.Breadth2 = textBoxBreadth2.ValueDouble;
				}
			}
		}

		/// <summary>
		/// ハンチ形状に合わせて、入力ＩＯＣＮをコントロール
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxWithHeadlineHaunchType1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				// SetControlEnabled runs before the panel check, so the input enabling follows the
				// new type even without a parent panel. The index is then stored in the same order
				// as the list items.
				SetControlEnabled();
				if ( panel != null ){
					panel.HaunchStyleIndex1 = comboBoxWithHeadlineHaunchType1.SelectedIndex;
				}
			}
		}

		/// <summary>
		/// ハンチ形状に合わせて、入力ＩＯＣＮをコントロール
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxWithHeadlineHaunchType2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( bStarted ){
				SetControlEnabled();
				if ( panel != null ){
					// Stores the index for section 2, using the same item order as section 1.
					panel.HaunchStyleIndex2 = comboBoxWithHeadlineHaunchType2.SelectedIndex;
				}
			}
		}

		/// <summary>
		/// アライメント中央押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonAlignmentCenter_Click(object sender, System.EventArgs e)
		{
			// The check states change even before bStarted is set, keeping the three buttons
			// mutually exclusive. The Position codes are 0 for left, 1 for center and 2 for right,
			// matching the switch in InitParam.
			buttonAlignmentCenter.Checked = true;
			buttonAlignmentLeft.Checked = false;
			buttonAlignmentRight.Checked = false;

			if ( bStarted ){
				if ( panel != null ){
					panel.Position = 1;
				}
			}
		}

		/// <summary>
		/// アライメント左押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonAlignmentLeft_Click(object sender, System.EventArgs e)
		{
			buttonAlignmentCenter.Checked = false;
			buttonAlignmentLeft.Checked = true;
			buttonAlignmentRight.Checked = false;

			if ( bStarted ){
				if ( panel != null ){
					// Code 0 is what InitParam maps back to the left button.
					panel.Position = 0;
				}
			}
		}

		/// <summary>
		/// アライメント右押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonAlignmentRight_Click(object sender, System.EventArgs e)
		{
			buttonAlignmentCenter.Checked = false;
			buttonAlignmentLeft.Checked = false;
			buttonAlignmentRight.Checked = true;

			if ( bStarted ){
				if ( panel != null ){
					// Code 2 is what InitParam maps back to the right button.
					panel.Position = 2;
				}
			}
		}
		#endregion
	}
}
