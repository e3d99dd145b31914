/*
 * A WinForms user control that edits the wall-creation settings held by the WallArcTypeCreatePanel
 * given to its constructor. The constructor builds the controls, and InitParam copies the panel's
 * current values into them. Only after that does it set bStarted; every change handler returns
 * early until then, so the assignments made while loading do not write back into the panel. From
 * then on, each handler copies the edited value straight into the matching panel property.
 * SetControlEnabled turns the arc-offset box on or off to match the selected input type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Drawing;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// ユーザーコントロールの実装クラス
	/// </summary>
	public class WallArcTypeCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		private ValueBox textBoxDepth;
		private ValueBox textBoxOffsetOfArc;
		private ValueBox textBoxThickness;
		private ValueBox textBoxIntervalFromBottom;
		private FlatComboBox flatComboBoxFL;
		private FlatComboBox radioTypeComboBox;
		private Label label2;
		private FlatButton buttonAlignmentRight;
		private FlatButton buttonAlignmentCenter;
		private FlatButton buttonAlignmentLeft;
		private ValueBox valueBoxFireProof;
		private ValueBox valueBoxWallMaterialName;
		private CheckBox wallMaterialNameCheckBox;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Shared settings object: it is the source of the initial values and the destination of
		/// every edit. When it is null, nothing is loaded and no handler writes anything.
		/// </summary>
		private WallArcTypeCreatePanel panel;
		/// <summary>
		/// False until InitParam finishes; the handlers use it to ignore events raised while the
		/// controls are being filled.
		/// </summary>
		private bool bStarted;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WallArcTypeCreateContextPanel( WallArcTypeCreatePanel panel )
		{
			// Stays false if InitializeComponent, the font setup or InitParam throws, so the
			// finally block disposes the half-built control instead of leaking its child controls.
			bool created = false;
			try
			{
				// この呼び出しは Windows.Forms Form デザイナで必要です。
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// Cleared before InitParam so that value assignments made during loading reach
				// handlers that return immediately.
				bStarted = false;
				this.panel = panel;
				InitParam();
				created = true;
			}
			finally
			{
				if (created == false) base.Dispose(true);
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing, the designer container is released first; base.Dispose sits in
			// finally so it still runs if that throws.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WallArcTypeCreateContextPanel));
			this.textBoxDepth = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxThickness = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.ValueBox();
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxOffsetOfArc = new ValleLia.Forms.Controls.ValueBox();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.valueBoxFireProof = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxWallMaterialName = new ValleLia.Forms.Controls.ValueBox();
			this.wallMaterialNameCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textBoxDepth
			// 
			resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.NumberNonnegative;
			this.textBoxDepth.TextChanged += new System.EventHandler(this.TextBoxDepth_TextChanged);
			// 
			// textBoxThickness
			// 
			resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
			this.textBoxThickness.Name = "textBoxThickness";
			this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.NumberNonnegative;
			this.textBoxThickness.TextChanged += new System.EventHandler(this.TextBoxThickness_TextChanged);
			// 
			// textBoxIntervalFromBottom
			// 
			resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
			this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
			this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.NumberNonnegative;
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
			// radioTypeComboBox
			// 
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ListOnlyImageText;
			this.radioTypeComboBox.FlatStyle = false;
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "ArcCenterAndPoints",
        "LeftRightPoints",
        "ArcPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
			// 
			// textBoxOffsetOfArc
			// 
			resources.ApplyResources(this.textBoxOffsetOfArc, "textBoxOffsetOfArc");
			this.textBoxOffsetOfArc.Name = "textBoxOffsetOfArc";
			this.textBoxOffsetOfArc.ValueType = ValleLia.Forms.Controls.ValueType.NumberNonnegative;
			this.textBoxOffsetOfArc.TextChanged += new System.EventHandler(this.TextBoxOffsetOfArc_TextChanged);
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
			this.valueBoxFireProof.SelectedIndex = 1;
			this.valueBoxFireProof.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.valueBoxFireProof.SelectedIndexChanged += new System.EventHandler(this.ValueBoxFireProof_SelectedIndexChanged);
			// 
			// valueBoxWallMaterialName
			// 
			resources.ApplyResources(this.valueBoxWallMaterialName, "valueBoxWallMaterialName");
			this.valueBoxWallMaterialName.Name = "valueBoxWallMaterialName";
			this.valueBoxWallMaterialName.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.valueBoxWallMaterialName.SelectedIndexChanged += new System.EventHandler(this.ValueBoxWallMaterialName_SelectedIndexChanged);
			// 
			// wallMaterialNameCheckBox
			// 
			resources.ApplyResources(this.wallMaterialNameCheckBox, "wallMaterialNameCheckBox");
			this.wallMaterialNameCheckBox.Name = "wallMaterialNameCheckBox";
			this.wallMaterialNameCheckBox.UseVisualStyleBackColor = true;
			this.wallMaterialNameCheckBox.CheckedChanged += new System.EventHandler(this.WallMaterialNameCheckBox_CheckedChanged);
			// 
			// WallArcTypeCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.wallMaterialNameCheckBox);
			this.Controls.Add(this.valueBoxWallMaterialName);
			this.Controls.Add(this.valueBoxFireProof);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonAlignmentRight);
			this.Controls.Add(this.buttonAlignmentCenter);
			this.Controls.Add(this.buttonAlignmentLeft);
			this.Controls.Add(this.textBoxOffsetOfArc);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.textBoxIntervalFromBottom);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxDepth);
			this.Controls.Add(this.textBoxThickness);
			this.Name = "WallArcTypeCreateContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// WallMaterialNameCheckBoxのCheckedプロパティの取得および設定
		/// </summary>
		public bool IsUseMaterialName
		{
			get
			{
				bool ret = this.wallMaterialNameCheckBox.Checked;

				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				if (this.wallMaterialNameCheckBox.Checked == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.wallMaterialNameCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 壁材料の選択名のプロパティ
		/// </summary>
		public string SelectedWallMaterialName
		{
			get
			{
				// Returns an empty string when the list has no items or nothing is selected,
				// instead of indexing with -1.
				if (this.valueBoxWallMaterialName.Items.Count == 0 || this.valueBoxWallMaterialName.SelectedIndex < 0)
				{
					GC.KeepAlive(this);
					return string.Empty;
				}

				// Reads the display text at the selected item index, so DispleyTexts is expected
				// to line up with Items position by position.
				string ret = this.valueBoxWallMaterialName.DispleyTexts[this.valueBoxWallMaterialName.SelectedIndex];

				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				if (this.valueBoxWallMaterialName.Items.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				// Selects the first display text that matches exactly and returns. If no text
				// matches, index 0 is selected, so an unknown name falls back to the first entry.
				for (int dndx = 0; dndx < this.valueBoxWallMaterialName.DispleyTexts.Length; dndx++)
				{
					if (value == this.valueBoxWallMaterialName.DispleyTexts[dndx])
					{
						this.valueBoxWallMaterialName.SelectedIndex = dndx;
						return;
					}
				}

				this.valueBoxWallMaterialName.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// FireProofStructureのプロパティ
		/// </summary>
		public FireProofStructure FireProof
		{
			get
			{
				// Index 0 maps to 準耐火 and 1 to 耐火; any other index, including 2 or -1, gives 未選択.
				// The setter below maps these back to 0, 1 and 2.
				if (this.valueBoxFireProof.SelectedIndex == 0)
				{
					GC.KeepAlive(this);
					return FireProofStructure.準耐火;
				}
				else if (this.valueBoxFireProof.SelectedIndex == 1)
				{
					GC.KeepAlive(this);
					return FireProofStructure.耐火;
				}

				return FireProofStructure.未選択;
			}
			set
			{
				if (value == FireProofStructure.準耐火)
				{
					this.valueBoxFireProof.SelectedIndex = 0;
				}
				else if (value == FireProofStructure.耐火)
				{
					this.valueBoxFireProof.SelectedIndex = 1;
				}
				else
				{
					this.valueBoxFireProof.SelectedIndex = 2;
				}

				GC.KeepAlive(this);
			}
		}

		#region IMoveFocusByEnterKey メンバ
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves focus in this order: thickness, depth, arc offset, all in group 0; the
			// interval and other boxes are not part of the cycle.
			list.Add(this.textBoxThickness, 0);
			list.Add(this.textBoxDepth, 0);
			list.Add(this.textBoxOffsetOfArc, 0);

			GC.KeepAlive(this);
		}
		#endregion


		/// <summary>
		/// アイタムの初期化
		/// </summary>
		private void InitParam()
		{
			if (panel != null)
			{
				if (panel.floorHeightSetting != null && panel.floorHeightSetting.FloorCount > 0)
				{
					FloorHeightSetting floorHeightSetting = this.panel.floorHeightSetting;
					this.flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());

					// お尻合わせ(カレントフロアに合わせる)
					int idx = -2 - this.panel.floorHeightSetting.CurrentFloorNo + this.panel.floorHeightSetting.FloorCount;
					idx = (idx >= 0) ? idx : 0;
					flatComboBoxFL.Selected = idx;
				}

				this.radioTypeComboBox.Selected = this.panel.RadioType;
				this.textBoxThickness.ValueDouble = this.panel.Thickness;
				this.textBoxDepth.ValueDouble = this.panel.Depth;
				this.textBoxOffsetOfArc.ValueDouble = this.panel.OffsetOfArc;
				this.textBoxIntervalFromBottom.ValueDouble = this.panel.IntervalFromBottom;
				this.flatComboBoxFL.Selected = this.panel.SelectedFloor;

				// All three buttons are cleared first so that at most one stays checked. Position
				// 0 is left, 1 is center and 2 is right; any other value leaves none checked.
				this.buttonAlignmentCenter.Checked = false;
				this.buttonAlignmentLeft.Checked = false;
				this.buttonAlignmentRight.Checked = false;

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

				// Goes through the FireProof setter so the enum is translated into the combo
				// index.
				this.FireProof = panel.FireProof;

				// IsUseMaterialName
				this.wallMaterialNameCheckBox.Checked = panel.IsUseMaterialName;
				// The material list is usable only while the checkbox is on.
				this.valueBoxWallMaterialName.Enabled = panel.IsUseMaterialName;

				// 壁名称の骨格図アイテムリスト
				ValueBoxItems items = panel.GetWallTypeItems();

				for (int dndx = 0; dndx < items.Count; dndx++)
				{
					this.valueBoxWallMaterialName.Items.Add(items[dndx]);
				}

				// With no wall type items, both the checkbox and the list are disabled, overriding
				// the state set from IsUseMaterialName above.
				if (items.Count == 0)
				{
					this.wallMaterialNameCheckBox.Enabled = false;
					this.valueBoxWallMaterialName.Enabled = false;
				}

				// 表示名リストと現在の選択テキスト
				this.valueBoxWallMaterialName.DispleyTexts = panel.GetWallMaterialNameDispleyTexts();
				// Display texts are assigned after the items are added, then the panel's stored
				// name is applied as the selected text.
				this.valueBoxWallMaterialName.SelectedText = panel.SelectedWallMaterialName;

				// Applies the offset-box state for the radio type just loaded.
				this.SetControlEnabled();
			}

			bStarted = true;
		}

		/// <summary>
		/// コントロールのEnabled設定
		/// </summary>
		private void SetControlEnabled()
		{
			int nType = this.radioTypeComboBox.Selected;

			// Types 0 and 2 disable the arc offset and type 1 enables it; any other value leaves
			// the current state unchanged.
			switch (nType)
			{
				case 0:
				case 2:
					this.textBoxOffsetOfArc.Enabled = false;
					break;

				case 1:
					this.textBoxOffsetOfArc.Enabled = true;
					break;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ラジオ種類のパレット変化のイベントハンドラー
		/// </summary>
		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// Stores the new input type in the panel, then refreshes which boxes are enabled.
			if (bStarted == false || this.panel == null) return;

			this.panel.RadioType = radioTypeComboBox.Selected;
			this.SetControlEnabled();
		}

		/// <summary>
		/// 厚さのパレット変化のイベントハンドラー
		/// </summary>
		private void TextBoxThickness_TextChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			if (this.panel != null)
			{
				// Runs on every text change, so the panel receives the parsed value after each
				// keystroke.
				this.panel.Thickness = this.textBoxThickness.ValueDouble;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 奥行きのパレット変化のイベントハンドラー
		/// </summary>
		private void TextBoxDepth_TextChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			if (this.panel != null)
			{
				this.panel.Depth = this.textBoxDepth.ValueDouble;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 床レベルからのオフセットのパレット変化のイベントハンドラー
		/// </summary>
		private void TextBoxIntervalFromBottom_TextChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			if (this.panel != null)
			{
				this.panel.IntervalFromBottom = this.textBoxIntervalFromBottom.ValueDouble;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// FLのパレット変化のイベントハンドラー
		/// </summary>
		private void FlatComboBoxFL_SelectedChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			if (this.panel != null)
			{
				this.panel.SelectedFloor = this.flatComboBoxFL.Selected;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 円弧オフセットのパレット変化のイベントハンドラー
		/// </summary>
		private void TextBoxOffsetOfArc_TextChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			if (this.panel != null)
			{
				this.panel.OffsetOfArc = this.textBoxOffsetOfArc.ValueDouble;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 位置のパレット変化のイベントハンドラー
		/// </summary>
		private void ButtonAlignmentCenter_Click(object sender, System.EventArgs e)
		{
			// The checked states are updated before the bStarted check, so the three buttons act
			// as one radio group even while loading. Only the panel write is guarded.
			this.buttonAlignmentCenter.Checked = true;
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentRight.Checked = false;

			if (bStarted == false) return;

			if (this.panel != null)
			{
				// Uses the same 0, 1, 2 encoding that InitParam reads from panel.Position.
				this.panel.Position = 1;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 位置のパレット変化のイベントハンドラー
		/// </summary>
		private void ButtonAlignmentLeft_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentLeft.Checked = true;
			this.buttonAlignmentRight.Checked = false;

			if (bStarted == false) return;

			if (this.panel != null)
			{
				this.panel.Position = 0;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 位置のパレット変化のイベントハンドラー
		/// </summary>
		private void ButtonAlignmentRight_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentRight.Checked = true;

			if (bStarted == false) return;

			if (this.panel != null)
			{
				this.panel.Position = 2;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// FireProofのパレット変化のイベントハンドラー
		/// </summary>
		private void ValueBoxFireProof_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			if (this.panel != null)
			{
				// Reads the enum through the FireProof getter, so index 2 is stored as 未選択.
				this.panel.FireProof = this.FireProof;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ValueBoxWallMaterialNameのパレット変化のイベントハンドラー
		/// </summary>
		private void ValueBoxWallMaterialName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			if (this.panel != null)
			{
				// Stores the display text of the chosen entry in the panel. It then unboxes the
				// selected item as FireProofStructure, so every item in this list must hold that
				// type for the cast to succeed, and mirrors it into the fire-proof combo.
				string wallMaterialName = this.valueBoxWallMaterialName.DispleyTexts[this.valueBoxWallMaterialName.SelectedIndex];
				this.panel.SelectedWallMaterialName = wallMaterialName;

				this.FireProof = (FireProofStructure)this.valueBoxWallMaterialName.SelectedItem;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// WallMaterialNameCheckBoxのパレット変化のイベントハンドラー
		/// </summary>
		private void WallMaterialNameCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted == false) return;

			// Keeps the list's enabled state in step with the checkbox before the flag is written
			// to the panel.
			this.valueBoxWallMaterialName.Enabled = this.wallMaterialNameCheckBox.Checked;

			if (this.panel != null)
			{
				this.panel.IsUseMaterialName = this.wallMaterialNameCheckBox.Checked;
			}

			GC.KeepAlive(this);
		}
	}
}
