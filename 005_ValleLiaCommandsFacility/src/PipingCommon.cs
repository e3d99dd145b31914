/*
 * Two Windows Forms panels that hold the user's choices for creating a vertical pipe: the first
 * takes a start and an end floor, each with a height offset, plus a shaft check box, and the
 * second takes a single base floor plus a shaft check box. In the height panel, each floor combo
 * box and its text box together make one absolute height, and the FloorHeightSetting passed in
 * converts between the two forms. AcquireParameters fills the floor lists before loading the saved
 * offsets, and UpdateParameters writes them back to application parameters. Changing the start
 * floor moves the end floor by a stored floor offset, and picking an end floor records that offset
 * again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Shading;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 垂直配管画面 高さ指定のパネルです。
	/// </summary>
	public class VerticalPipingCreateHeightPanel : System.Windows.Forms.UserControl , ICommandChildPanel , IBaseFloorOfCommandChildPanel , IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor1;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight1;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor2;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;
		private System.Windows.Forms.CheckBox shaftCheckBox;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Source of floor names and of the conversions between absolute heights and
		/// floor-plus-offset pairs; every floor and height accessor dereferences it.
		/// </summary>
		private ValleLia.Tools.FloorHeightSetting floorHeightSetting;
		private ValleLia.Tools.SettingsProvider documentSettings;
		/// <summary>
		/// Compared with 2 in UpdateParameters; at 2 or above the settings are saved even in plan
		/// mode.
		/// </summary>
		private int materialMode = 0;
		
		/// <summary>
		/// 設定画面を作成します。
		/// </summary>
		public VerticalPipingCreateHeightPanel(ValleLia.Tools.FloorHeightSetting setting, ValleLia.Tools.SettingsProvider documentsettings, int materialMode)
		{
			///
			/// Windows フォーム デザイナ サポートに必要です。
			///
			this.InitializeComponent();
			// カルチャ対応のためフォントを更新
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			floorHeightSetting = setting;
			// ドキュメント設定ファイル
			documentSettings = documentsettings;

			this.Text = "高さ";
			
			this.materialMode = materialMode;
		}
		
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerticalPipingCreateHeightPanel));
			this.textBoxWithUnitHeight2 = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.flatComboBoxFloor2 = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxWithUnitHeight1 = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.flatComboBoxFloor1 = new ValleLia.Forms.Controls.FlatComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.shaftCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textBoxWithUnitHeight2
			// 
			resources.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
			this.textBoxWithUnitHeight2.BoxOnly = true;
			this.textBoxWithUnitHeight2.Name = "textBoxWithUnitHeight2";
			this.textBoxWithUnitHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// flatComboBoxFloor2
			// 
			resources.ApplyResources(this.flatComboBoxFloor2, "flatComboBoxFloor2");
			this.flatComboBoxFloor2.ItemImageKeyArray = new string[0];
			this.flatComboBoxFloor2.ItemWidth = 60;
			this.flatComboBoxFloor2.Name = "flatComboBoxFloor2";
			this.flatComboBoxFloor2.DropDownSelected += new System.EventHandler(this.FlatComboBoxFloor2_DropDownSelected);
			// 
			// textBoxWithUnitHeight1
			// 
			resources.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
			this.textBoxWithUnitHeight1.BoxOnly = true;
			this.textBoxWithUnitHeight1.Name = "textBoxWithUnitHeight1";
			this.textBoxWithUnitHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// flatComboBoxFloor1
			// 
			resources.ApplyResources(this.flatComboBoxFloor1, "flatComboBoxFloor1");
			this.flatComboBoxFloor1.ItemImageKeyArray = new string[0];
			this.flatComboBoxFloor1.ItemWidth = 60;
			this.flatComboBoxFloor1.Name = "flatComboBoxFloor1";
			this.flatComboBoxFloor1.SelectedChanged += new System.EventHandler(this.FlatComboBoxFloor1_SelectedChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// shaftCheckBox
			// 
			resources.ApplyResources(this.shaftCheckBox, "shaftCheckBox");
			this.shaftCheckBox.Name = "shaftCheckBox";
			this.shaftCheckBox.UseVisualStyleBackColor = true;
			// 
			// VerticalPipingCreateHeightPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.shaftCheckBox);
			this.Controls.Add(this.textBoxWithUnitHeight2);
			this.Controls.Add(this.flatComboBoxFloor2);
			this.Controls.Add(this.textBoxWithUnitHeight1);
			this.Controls.Add(this.flatComboBoxFloor1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Name = "VerticalPipingCreateHeightPanel";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 始点 の フロア 番号を取得または設定します。
		/// </summary>
		public int SelectedFloor1
		{
			// GC.KeepAlive(this) in this and the other accessors keeps the panel reachable until
			// the control has been read or written.
			get
			{
				int floor = this.flatComboBoxFloor1.Selected;
				GC.KeepAlive(this);
				return floor;
			}
			set
			{
				// Any index at or past the item count, including every index while the list is
				// still empty, falls back to 0; a negative value is passed through unchanged.
				if(this.flatComboBoxFloor1.Items.Count <= value)
				{
					this.flatComboBoxFloor1.Selected = 0; // 0:地上
				}
				else
				{
					this.flatComboBoxFloor1.Selected = value;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 終点 の フロア 番号を取得または設定します。
		/// </summary>
		public int SelectedFloor2
		{
			get
			{
				int floor = this.flatComboBoxFloor2.Selected;
				GC.KeepAlive(this);
				return floor;
			}
			set
			{
				if(this.flatComboBoxFloor2.Items.Count <= value)
				{
					this.flatComboBoxFloor2.Selected = 0; // 0:地上
				}
				else
				{
					this.flatComboBoxFloor2.Selected = value;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 始点 の フロア 名を取得または設定します。
		/// </summary>
		public string FloorName1
		{
			get
			{
				// With no selection (negative index) the result is an empty string rather than an
				// exception.
				if(this.flatComboBoxFloor1.Selected >= 0)
				{
					string value = this.flatComboBoxFloor1.Items[this.flatComboBoxFloor1.Selected] as string;
					GC.KeepAlive(this);
					return value;
				}
				GC.KeepAlive(this);
				return "";
			}
			set
			{
				// A name that is not in the list is ignored and leaves the current selection as it
				// was.
				int selected = this.flatComboBoxFloor1.Items.IndexOf(value);
				if(selected >= 0 )
				{
					this.flatComboBoxFloor1.Selected = selected;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 終点 の フロア 名を取得または設定します。
		/// </summary>
		public string FloorName2
		{
			get
			{
				if(this.flatComboBoxFloor2.Selected >= 0)
				{
					string value = this.flatComboBoxFloor2.Items[this.flatComboBoxFloor2.Selected] as string;
					GC.KeepAlive(this);
					return value;
				}
				GC.KeepAlive(this);
				return "";
			}
			set
			{
				int selected = this.flatComboBoxFloor2.Items.IndexOf(value);
				if(selected >= 0 )
				{
					this.flatComboBoxFloor2.Selected = selected;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 始点の 高さ を取得または設定します。
		/// </summary>
		public double Height1
		{
			// The absolute height is the selected floor's name plus the offset typed in the box,
			// combined by GetHeight; with no floor selected an empty name is passed instead.
			get
			{
				string baseFloor = "";
				if(this.flatComboBoxFloor1.Selected >= 0)
				{
					baseFloor = this.FloorName1;
				}
				double height  = this.floorHeightSetting.GetHeight(baseFloor , this.textBoxWithUnitHeight1.ValueDouble );
				GC.KeepAlive(this);
				return height;
			}
			set
			{
				// GetReviceHeight splits the absolute value into a floor name and an offset
				// through its ref arguments, and the two results are shown in the combo box and
				// the text box.
				double height = 0.0;
				string baseFloor = "";
				this.floorHeightSetting.GetReviceHeight( value,ref baseFloor,ref height);
				// IndexOf returns -1 if the returned name is not in the list, which leaves the
				// combo box with no floor selected.
				this.flatComboBoxFloor1.Selected = this.flatComboBoxFloor1.Items.IndexOf(baseFloor);
				this.textBoxWithUnitHeight1.ValueDouble = height;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 終点の 高さ を取得または設定します。
		/// </summary>
		public double Height2
		{
			get
			{
				string baseFloor = "";
				if(this.flatComboBoxFloor2.Selected >= 0)
				{
					baseFloor = this.FloorName2;
				}
				double height  = this.floorHeightSetting.GetHeight(baseFloor , this.textBoxWithUnitHeight2.ValueDouble );
				GC.KeepAlive(this);
				return height;
			}
			set
			{
				double height = 0.0;
				string baseFloor = "";
				this.floorHeightSetting.GetReviceHeight( value,ref baseFloor,ref height);
				this.flatComboBoxFloor2.Selected = this.flatComboBoxFloor2.Items.IndexOf(baseFloor);
				this.textBoxWithUnitHeight2.ValueDouble = height;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 始点の 高さ を取得または設定します。
		/// </summary>
		public double HeightValue1
		{
			// Raw offset typed in the box, with no floor conversion; this, not Height1, is the
			// value saved in the parameters.
			get
			{
				double value = this.textBoxWithUnitHeight1.ValueDouble;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.textBoxWithUnitHeight1.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 終点の 高さ を取得または設定します。
		/// </summary>
		public double HeightValue2
		{
			get
			{
				double value = this.textBoxWithUnitHeight2.ValueDouble;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.textBoxWithUnitHeight2.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// フロアの高さ設定を取得します。
		/// </summary>
		public FloorHeightSetting FloorHeightSetting
		{
			get
			{
				return this.floorHeightSetting;
			}
		}
		public bool IsShaft
		{
			get
			{
				bool value = this.shaftCheckBox.Checked;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.shaftCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 基準階の設定
		/// </summary>
		public void SetFloorHeightComboBox()
		{
			// フロア リストボックスの作成
			ValleLia.Tools.FloorHeightSetting setting1 = this.floorHeightSetting;
			// Items are appended to any already in the list, not replaced; both lists get the same
			// names from the same setting.
			this.flatComboBoxFloor1.Items.AddRange(setting1.GetNamesArray());
			ValleLia.Tools.FloorHeightSetting setting2 = this.floorHeightSetting;
			this.flatComboBoxFloor2.Items.AddRange(setting2.GetNamesArray());
			GC.KeepAlive(this);
		}
		/// <summary>
		/// パラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			// The floor lists are filled first so that floor selections made afterwards can find
			// their names.
			this.SetFloorHeightComboBox();
			// 始点高さ
			string command = "CmdPanel.General.VerticalPipingCreatePanel.HeightValue1";
			// A missing saved offset defaults to 0 and a missing shaft flag defaults to true.
			this.HeightValue1 = ValleLia.Application.Parameters.GetDouble(command, 0);
			// 終点高さ
			string setting = "CmdPanel.General.VerticalPipingCreatePanel.HeightValue2";
			this.HeightValue2 = ValleLia.Application.Parameters.GetDouble(setting, 0);
			// シャフト
			string value = "CmdPanel.General.VerticalPipingCreatePanel.IsShaft";
			this.IsShaft = ValleLia.Application.Parameters.GetBoolean(value, true);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			// In plan mode with materialMode below 2 nothing is saved, so the previous values stay
			// for the next AcquireParameters.
			if (!ValleLia.Application.PlanMode || this.materialMode >= 2)
			{
				// 始点高さ
				string command = "CmdPanel.General.VerticalPipingCreatePanel.HeightValue1";
				ValleLia.Application.Parameters.set_Double(command, this.HeightValue1);
				// 終点高さ
				string setting = "CmdPanel.General.VerticalPipingCreatePanel.HeightValue2";
				ValleLia.Application.Parameters.set_Double(setting, this.HeightValue2);
				// シャフト
				string value = "CmdPanel.General.VerticalPipingCreatePanel.IsShaft";
				ValleLia.Application.Parameters.set_Boolean(value, this.IsShaft);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 基準階の取得
		/// </summary>
		public virtual void AcquireBaseFloor(string baseFloor)
		{
			// Only the start floor takes part in the shared base floor; the end floor follows it
			// through FlatComboBoxFloor1_SelectedChanged.
			this.FloorName1 = baseFloor;
		}
		/// <summary>
		/// 基準階の更新
		/// </summary>
		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = this.FloorName1;
		}
		/// <summary>
		/// Enter キーによるフォーカス移動先の登録
		/// </summary>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			// Both height boxes go into group 0 in this order, start height before end height.
			list.Add( this.textBoxWithUnitHeight1 , 0 ); // 始点の高さ
			list.Add( this.textBoxWithUnitHeight2 , 0 ); // 終点の高さ
			GC.KeepAlive(this);
		}
		#region イベント

		/// <summary>
		/// The end floor is the start floor moved by the saved floor offset, 1 if none is saved; if
		/// GetFloorName gives a name not in the list, FloorName2 ignores it and the end floor stays
		/// put.
		/// </summary>
		public void FlatComboBoxFloor1_SelectedChanged(object sender,EventArgs e)
		{
			// フロア１の選択が変更されたのでフロア２の選択を変更する
			string speed = "CmdPanel.General.VerticalPipingCreatePanel.OffsetBaseFloor";
			this.FloorName2 = this.floorHeightSetting.GetFloorName(this.FloorName1,ValleLia.Application.Parameters.GetInt32(speed,1));
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The offset between the chosen start and end floors is stored, so the next change of the
		/// start floor keeps the same distance.
		/// </summary>
		public void FlatComboBoxFloor2_DropDownSelected(object sender,EventArgs e)
		{
			// フロア２の選択が変更されたので偏位を登録する
			string command = "CmdPanel.General.VerticalPipingCreatePanel.OffsetBaseFloor";
			ValleLia.Application.Parameters.set_Int32(command, this.floorHeightSetting.GetOffset(this.FloorName1,this.FloorName2));
			GC.KeepAlive(this);
		}
		#endregion
	}
	
	
	/// <summary>
	/// 垂直配管画面 フロア指定のパネルです。
	/// </summary>
	public class VerticalPipingCreateFloorPanel : System.Windows.Forms.UserControl , ICommandChildPanel , IBaseFloorOfCommandChildPanel
	{
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxBaseFloorName;
		private System.Windows.Forms.CheckBox shaftCheckBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Command whose FloorHeightSetting fills the floor list in the constructor.
		/// </summary>
		private Command command;
		
		/// <summary>
		/// 設定画面を作成します。
		/// </summary>
		public VerticalPipingCreateFloorPanel(Command command)
		{
			///
			/// Windows フォーム デザイナ サポートに必要です。
			///
			this.InitializeComponent();
			// カルチャ対応のためフォントを更新
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			this.Text = "フロア";
			this.command = command;
			// フロア名リストを設定する
			ValleLia.Tools.FloorHeightSetting setting = command.FloorHeightSetting;
			// The list is cleared before filling, so it holds exactly the setting's names.
			this.comboBoxBaseFloorName.Items.Clear();
			this.comboBoxBaseFloorName.Items.AddRange( setting.GetNamesArray() );
			int floor0 = setting.CurrentFloorNo;
			if( floor0 >= 0 )
			{
				// The index is counted from the other end of the list: with FloorCount 5 and
				// CurrentFloorNo 1 the selected index is 5 - 1 - 1 = 3. A negative CurrentFloorNo
				// leaves the list with no selection.
				int floor = setting.FloorCount - floor0 - 1;
				this.comboBoxBaseFloorName.SelectedIndex = floor;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerticalPipingCreateFloorPanel));
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxBaseFloorName = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.shaftCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxBaseFloorName
			// 
			resources.ApplyResources(this.comboBoxBaseFloorName, "comboBoxBaseFloorName");
			this.comboBoxBaseFloorName.BoxOnly = true;
			this.comboBoxBaseFloorName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBaseFloorName.Name = "comboBoxBaseFloorName";
			this.comboBoxBaseFloorName.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			// 
			// shaftCheckBox
			// 
			resources.ApplyResources(this.shaftCheckBox, "shaftCheckBox");
			this.shaftCheckBox.Name = "shaftCheckBox";
			this.shaftCheckBox.UseVisualStyleBackColor = true;
			// 
			// VerticalPipingCreateFloorPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.shaftCheckBox);
			this.Controls.Add(this.comboBoxBaseFloorName);
			this.Controls.Add(this.label1);
			this.Name = "VerticalPipingCreateFloorPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 基準とするフロア名を取得または設定します。
		/// </summary>
		public string BaseFloorName
		{
			get
			{
				int selectedIndex = this.comboBoxBaseFloorName.SelectedIndex;
				// Both bounds are checked, so an index at or past the item count also gives an
				// empty string.
				if (selectedIndex >= 0 && this.comboBoxBaseFloorName.Items.Count > selectedIndex)
				{
					string floorName = this.comboBoxBaseFloorName.Items[selectedIndex] as string;
					GC.KeepAlive(this);
					return floorName;
				}
				GC.KeepAlive(this);
				return "";
			}
			set
			{
				// An unknown name gives a negative index and leaves the current selection
				// unchanged.
				int index = this.comboBoxBaseFloorName.IndexOf(value);
				if (index >= 0)
				{
					this.comboBoxBaseFloorName.SelectedIndex = index;
				}
				GC.KeepAlive(this);
			}
		}
		public bool IsShaft
		{
			get
			{
				bool value = this.shaftCheckBox.Checked;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.shaftCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// パラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			// The shaft flag for this panel is kept under its own key, separate from the height
			// panel's flag, and defaults to true.
			string command = "StaticSettings.Facility.VerticalPipingCreatePlanShaft";
			this.IsShaft = ValleLia.Application.Parameters.GetBoolean(command, true);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			string value = "StaticSettings.Facility.VerticalPipingCreatePlanShaft";
			// Unlike the height panel, this saves on every call regardless of plan mode.
			ValleLia.Application.Parameters.set_Boolean(value, this.IsShaft);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 基準階の取得
		/// </summary>
		public virtual void AcquireBaseFloor(string baseFloor)
		{
			this.BaseFloorName = baseFloor;
		}
		/// <summary>
		/// 基準階の更新
		/// </summary>
		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			// The empty string from BaseFloorName is written through when no floor is selected.
			baseFloor = this.BaseFloorName;
		}
	}
}
