/*
 * Lets the user choose how a zone is created and set the floor and height of its two levels, each
 * level being a floor name plus an offset typed in a length box. Height1 and Height2 combine floor
 * and offset through floorHeightSetting into one height, and their setters split a height back
 * into floor and offset. The two floor lists are linked: picking the second floor from its
 * drop-down stores GetOffset of the two names in Parameters, and changing the first floor applies
 * that stored value to choose the second. Mode and both offsets are saved and restored through
 * Parameters, while the base floor exchange uses only the first floor.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// ZoneCreatePanel の概要の説明です。
	/// </summary>
	public class ZoneCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		private ValleLia.Forms.Controls.FlatComboBox flatComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight1;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor1;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor2;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private FloorHeightSetting floorHeightSetting;

		/// <summary>
		/// The setting is required: both floor lists are filled from its names here, and every
		/// height conversion goes through it.
		/// </summary>
		public ZoneCreatePanel(FloorHeightSetting setting)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// フォントをデフォルトフォントに設定
			DpiHelper.SetupDefaultFont(this);

			this.Text = "作図方法";
			floorHeightSetting = setting;
			this.flatComboBoxFloor1.Items.AddRange(setting.GetNamesArray());
			this.flatComboBoxFloor2.Items.AddRange(setting.GetNamesArray());
			// The image list holds the same two keys, in the same order, as the mode list's item
			// image keys.
			this.flatComboBox.ImageList = SmallImages.CreateImageList(16, 16, new string[] { "OnTwoPoints", "PolyfaceFreePoints" });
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
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード 

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneCreatePanel));
			this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxWithUnitHeight1 = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.flatComboBoxFloor1 = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxWithUnitHeight2 = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.flatComboBoxFloor2 = new ValleLia.Forms.Controls.FlatComboBox();
			this.SuspendLayout();
			// 
			// flatComboBox
			// 
			resources.ApplyResources(this.flatComboBox, "flatComboBox");
			this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBox.FlatStyle = false;
			this.flatComboBox.ItemImageKeyArray = new string[] {
			"OnTwoPoints",
			"PolyfaceFreePoints"};
			this.flatComboBox.ItemWidth = 60;
			this.flatComboBox.Name = "flatComboBox";
			this.flatComboBox.ShowImage = true;
			this.flatComboBox.SelectedChanged += new System.EventHandler(this.FlatComboBox_SelectedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBoxWithUnitHeight1
			// 
			resources.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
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
			// textBoxWithUnitHeight2
			// 
			resources.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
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
			// ZoneCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxWithUnitHeight2);
			this.Controls.Add(this.flatComboBoxFloor2);
			this.Controls.Add(this.textBoxWithUnitHeight1);
			this.Controls.Add(this.flatComboBoxFloor1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.flatComboBox);
			this.Name = "ZoneCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 作成方法(Mode)の番号。作成方法の一覧と同じ並び。
		/// </summary>
		public static class ZoneCreateMode
		{
			/// <summary>対角の２点で矩形を作る</summary>
			public const int Auto = 0;
			/// <summary>頂点を指示して作る</summary>
			public const int Manual = 1;
		}

		/// <summary>
		/// Raised only when the mode list's selection changes; floor and height edits do not raise
		/// it.
		/// </summary>
		public event EventHandler PanelChanged;
		/// <summary>
		/// Mode is the list index itself and matches the ZoneCreateMode constants: 0 for Auto and 1
		/// for Manual.
		/// </summary>
		public int Mode
		{
			get
			{
				int r = this.flatComboBox.Selected;
				GC.KeepAlive(this);
				return r;
			}
			set
			{
				this.flatComboBox.Selected = value;
				GC.KeepAlive(this);
			}
		}

		public int SelectedFloor1
		{
			get
			{
				int r = this.flatComboBoxFloor1.Selected;
				GC.KeepAlive(this);
				return r;
			}
			// An index past the end falls back to the first floor: with 3 floors, a value of 5
			// selects index 0. Other values pass through unchanged.
			set
			{
				if (flatComboBoxFloor1.Items.Count <= value)
					flatComboBoxFloor1.Selected = 0;
				else
					flatComboBoxFloor1.Selected = value;

				GC.KeepAlive(this);
			}
		}
		public int SelectedFloor2
		{
			get
			{
				int r = this.flatComboBoxFloor2.Selected;
				GC.KeepAlive(this);
				return r;
			}
			set
			{
				if (flatComboBoxFloor2.Items.Count <= value)
					flatComboBoxFloor2.Selected = 0;
				else
					flatComboBoxFloor2.Selected = value;

				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Returns an empty string when no floor is selected; the setter keeps the current
		/// selection when the name is not in the list.
		/// </summary>
		public string FloorName1
		{
			get
			{
				if (this.flatComboBoxFloor1.Selected >= 0)
				{
					string r = this.flatComboBoxFloor1.Items[this.flatComboBoxFloor1.Selected];
					GC.KeepAlive(this);
					return r;
				}
				else
				{
					GC.KeepAlive(this);
					return "";
				}
			}
			set
			{
				int index = this.flatComboBoxFloor1.Items.IndexOf(value);
				if (index >= 0)
					this.flatComboBoxFloor1.Selected = index;
				GC.KeepAlive(this);
			}
		}
		public string FloorName2
		{
			get
			{
				if (this.flatComboBoxFloor2.Selected >= 0)
				{
					string r = this.flatComboBoxFloor2.Items[this.flatComboBoxFloor2.Selected];
					GC.KeepAlive(this);
					return r;
				}
				else
				{
					GC.KeepAlive(this);
					return "";
				}
			}
			set
			{
				int index = this.flatComboBoxFloor2.Items.IndexOf(value);
				if (index >= 0)
					this.flatComboBoxFloor2.Selected = index;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The getter passes an empty floor name when nothing is selected, so GetHeight then
		/// receives only the typed offset.
		/// </summary>
		public double Height1
		{
			get
			{
				string floorName = "";
				if (this.flatComboBoxFloor1.Selected >= 0)
					floorName = this.FloorName1;

				double r = floorHeightSetting.GetHeight(floorName, this.textBoxWithUnitHeight1.ValueDouble);
				GC.KeepAlive(this);
				return r;
			}
			set
			{
				double offset = 0;
				string floor = "";
				// GetReviceHeight fills floor and offset from the absolute height. The floor's
				// index is then selected directly, without the index check the FloorName setter
				// makes.
				floorHeightSetting.GetReviceHeight(value, ref floor, ref offset);
				this.flatComboBoxFloor1.Selected = this.flatComboBoxFloor1.Items.IndexOf(floor);
				this.textBoxWithUnitHeight1.ValueDouble = offset;
				GC.KeepAlive(this);
			}
		}
		public double Height2
		{
			get
			{
				string floorName = "";
				if (this.flatComboBoxFloor2.Selected >= 0)
					floorName = this.FloorName2;

				double r = floorHeightSetting.GetHeight(floorName, this.textBoxWithUnitHeight2.ValueDouble);
				GC.KeepAlive(this);
				return r;
			}
			set
			{
				double offset = 0;
				string floor = "";
				floorHeightSetting.GetReviceHeight(value, ref floor, ref offset);
				this.flatComboBoxFloor2.Selected = this.flatComboBoxFloor2.Items.IndexOf(floor);
				this.textBoxWithUnitHeight2.ValueDouble = offset;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// These are the raw offsets as typed, without the floor's height, and they are the values
		/// saved in Parameters.
		/// </summary>
		public double HeightValue1
		{
			get
			{
				double r = this.textBoxWithUnitHeight1.ValueDouble;
				GC.KeepAlive(this);
				return r;
			}
			set
			{
				this.textBoxWithUnitHeight1.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		public double HeightValue2
		{
			get
			{
				double r = this.textBoxWithUnitHeight2.ValueDouble;
				GC.KeepAlive(this);
				return r;
			}
			set
			{
				this.textBoxWithUnitHeight2.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public FloorHeightSetting FloorHeightSetting
		{
			get { return floorHeightSetting; }
		}

		/// <summary>
		/// Restores the mode and both offsets, with 0 as the default; the floor selections are not
		/// read here.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string mode = "General.ZoneCreatePanel.Mode";
			Mode = Parameters.GetInt32(mode, 0);
			string heightValue1 = "General.ZoneCreatePanel.HeightValue1";
			HeightValue1 = Parameters.GetDouble(heightValue1, 0);
			string heightValue2 = "General.ZoneCreatePanel.HeightValue2";
			HeightValue2 = Parameters.GetDouble(heightValue2, 0);
			GC.KeepAlive(this);
		}
		public virtual void UpdateParameters()
		{
			string mode = "General.ZoneCreatePanel.Mode";
			Parameters.set_Int32(mode, Mode);
			string heightValue1 = "General.ZoneCreatePanel.HeightValue1";
			Parameters.set_Double(heightValue1, HeightValue1);
			string heightValue2 = "General.ZoneCreatePanel.HeightValue2";
			Parameters.set_Double(heightValue2, HeightValue2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only the first floor takes part in the base floor exchange.
		/// </summary>
		public virtual void AcquireBaseFloor(string baseFloor)
		{
			this.FloorName1 = baseFloor;
		}
		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = this.FloorName1;
		}

		private void FlatComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			if (PanelChanged != null)
				PanelChanged(this, e);
		}

		/// <summary>
		/// Passes the stored OffsetFloor2 value (0 if none) with FloorName1 to GetFloorName and
		/// selects the resulting name in the second list.
		/// </summary>
		private void FlatComboBoxFloor1_SelectedChanged(object sender, System.EventArgs e)
		{
			string offsetFloor2 = "General.ZoneCreatePanel.OffsetFloor2";
			flatComboBoxFloor2.SelectedText = floorHeightSetting.GetFloorName(FloorName1, Parameters.GetInt32(offsetFloor2, 0));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Fires only for a pick from the drop-down, and records GetOffset of the two floor names
		/// under the key the handler above reads.
		/// </summary>
		private void FlatComboBoxFloor2_DropDownSelected(object sender, System.EventArgs e)
		{
			string offsetFloor2 = "General.ZoneCreatePanel.OffsetFloor2";
			Parameters.set_Int32(offsetFloor2, floorHeightSetting.GetOffset(FloorName1, FloorName2));
			GC.KeepAlive(this);
		}

	}

}
