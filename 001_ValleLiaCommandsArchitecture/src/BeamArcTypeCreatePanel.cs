/*
 * Collects the settings for drawing an arc beam: breadth, back, arc offset, level from the
 * reference plane, horizontal core alignment, drawing method and target floor. AcquireParameters
 * fills the controls from stored Parameters values and from static backups, and UpdateParameters
 * writes them back. AcquireBaseFloor records the reference floor and selects the floor at a stored
 * offset from it. Choosing a floor in the drop-down stores the new offset. The drawing-method
 * combo enables the arc offset box only for method 1 and raises RadioChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 円弧梁作成コマンドパネル
	/// </summary>
	public class BeamArcTypeCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
	{
		FlatComboBox flatComboBoxFL;
		TextBoxWithHeadline textBoxBack;
		TextBoxWithHeadline textBoxIntervalFromTop;
		TextBoxWithHeadline textBoxBreadth;
		FlatComboBox radioTypeComboBox;
		TextBoxWithHeadline textBoxOffsetOfArc;
		Label label2;
		FlatButton buttonAlignmentRight;
		FlatButton buttonAlignmentCenter;
		FlatButton buttonAlignmentLeft;
		HelpIcon helpIcon2;

		/// <summary>
		/// Static, so every instance of this panel shares them. They survive between panel
		/// instances: UpdateParameters saves them and AcquireParameters restores them. The default
		/// 1 means centre alignment.
		/// </summary>
		private static int positionBak = 1;
		private static int radioTypeBackup = 0;
		/// <summary>
		/// Set by AcquireBaseFloor and returned unchanged by UpdateBaseFloor. The floor drop-down
		/// also uses it to compute the stored offset.
		/// </summary>
		private string baseFloor;

		/// <summary>
		/// Assigned from outside. It must be non-null before AcquireBaseFloor runs or a floor is
		/// chosen, since both use it without a null check.
		/// </summary>
		public FloorHeightSetting floorHeightSetting ;
		public SettingsProvider documentSettings ;

		public BeamArcTypeCreatePanel()
			: base()
		{
			// If initialisation throws, the partly built control is disposed before the exception
			// is rethrown.
			try
			{
				this.InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				this.Text = "Drawing method";
				// Runs the selection handler once so the arc offset box starts disabled, to match
				// the initial selection 0.
				this.radioTypeComboBox_SelectedChanged(null, null);
			}
			catch
			{
				this.Dispose();
				throw;
			}
		}

		#region Designer

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(BeamArcTypeCreatePanel));
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxBack = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxIntervalFromTop = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBreadth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxOffsetOfArc = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.DropDownSelected += new System.EventHandler(this.flatComboBoxFL_DropDownSelected);
			// 
			// textBoxBack
			// 
			resources.ApplyResources(this.textBoxBack, "textBoxBack");
			this.textBoxBack.Name = "textBoxBack";
			this.textBoxBack.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// textBoxIntervalFromTop
			// 
			resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
			this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
			this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// textBoxBreadth
			// 
			resources.ApplyResources(this.textBoxBreadth, "textBoxBreadth");
			this.textBoxBreadth.Name = "textBoxBreadth";
			this.textBoxBreadth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// helpIcon2
			// 
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "BeamLevelHaunchCreatePanel_1";
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ComboBoxList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "ArcCenterAndPoints",
        "LeftRightPoints",
        "ArcPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// textBoxOffsetOfArc
			// 
			resources.ApplyResources(this.textBoxOffsetOfArc, "textBoxOffsetOfArc");
			this.textBoxOffsetOfArc.Name = "textBoxOffsetOfArc";
			this.textBoxOffsetOfArc.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonAlignmentRight
			// 
			resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
			this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
			this.buttonAlignmentRight.Name = "buttonAlignmentRight";
			this.buttonAlignmentRight.ShowImage = true;
			this.buttonAlignmentRight.ShowText = false;
			this.buttonAlignmentRight.Click += new System.EventHandler(this.buttonAlignmentRight_Click);
			// 
			// buttonAlignmentCenter
			// 
			resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
			this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
			this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
			this.buttonAlignmentCenter.ShowImage = true;
			this.buttonAlignmentCenter.ShowText = false;
			this.buttonAlignmentCenter.Click += new System.EventHandler(this.buttonAlignmentCenter_Click);
			// 
			// buttonAlignmentLeft
			// 
			resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
			this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
			this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
			this.buttonAlignmentLeft.ShowImage = true;
			this.buttonAlignmentLeft.ShowText = false;
			this.buttonAlignmentLeft.Click += new System.EventHandler(this.buttonAlignmentLeft_Click);
			// 
			// BeamArcTypeCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonAlignmentRight);
			this.Controls.Add(this.buttonAlignmentCenter);
			this.Controls.Add(this.buttonAlignmentLeft);
			this.Controls.Add(this.textBoxOffsetOfArc);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.helpIcon2);
			this.Controls.Add(this.textBoxBack);
			this.Controls.Add(this.textBoxIntervalFromTop);
			this.Controls.Add(this.textBoxBreadth);
			this.Controls.Add(this.flatComboBoxFL);
			this.Name = "BeamArcTypeCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}


		#endregion

		/// <summary>
		/// Radio 変更通知イベント
		/// </summary>
		public event EventHandler RadioChanged;

		/// <summary>
		/// 水平芯位置
		/// </summary>
		public Int32 Position
		{
			// Checks left, centre, then right and returns the first checked one. With none checked
			// it falls back to 0, as for left.
			get
			{
				if (this.buttonAlignmentLeft.Checked == true) { return 0; }
				if (this.buttonAlignmentCenter.Checked == true) { return 1; }
				if (this.buttonAlignmentRight.Checked == true) { return 2; }

				return 0;
			}
			// Any value outside 0 to 2 leaves all three buttons as they were.
			set
			{
				if (value == 0) { this.buttonAlignmentLeft.Checked	= true;	this.buttonAlignmentCenter.Checked	= false;	this.buttonAlignmentRight.Checked	= false; }
				if (value == 1) { this.buttonAlignmentLeft.Checked	= false;	this.buttonAlignmentCenter.Checked	= true;	this.buttonAlignmentRight.Checked	= false; }
				if (value == 2) { this.buttonAlignmentLeft.Checked	= false;	this.buttonAlignmentCenter.Checked	= false;	this.buttonAlignmentRight.Checked	= true; }
			}
		}

		/// <summary>
		/// 幅
		/// </summary>
		public Double Breadth
		{
			get { return this.textBoxBreadth.ValueDouble; }
			set { this.textBoxBreadth.ValueDouble = value; }
		}

		/// <summary>
		/// 背（せ）
		/// </summary>
		public Double Back
		{
			get { return this.textBoxBack.ValueDouble; }
			set { this.textBoxBack.ValueDouble = value; }
		}

		/// <summary>
		/// アーチ長
		/// </summary>
		public Double OffsetOfArc
		{
			get { return this.textBoxOffsetOfArc.ValueDouble; }
			set { this.textBoxOffsetOfArc.ValueDouble = value; }
		}

		/// <summary>
		/// 基準面からのレベル
		/// </summary>
		public Double IntervalFromTop
		{
			get { return this.textBoxIntervalFromTop.ValueDouble; }
			set { this.textBoxIntervalFromTop.ValueDouble = value; }
		}

		/// <summary>
		/// 描画方法
		/// </summary>
		public int RadioType
		{
			get
			{
				return this.radioTypeComboBox.Selected;
			}
			set
			{
				this.radioTypeComboBox.Selected = value;
			}
		}

		/// <summary>
		/// フロア設定
		/// </summary>
		public Int32 SelectedFloor
		{
			get
			{
				return this.flatComboBoxFL.Selected;
			}
			set
			{
				// An index at or past the item count falls back to 0. For example, 5 with 3 items
				// selects item 0. Negative values are passed through.
				if (this.flatComboBoxFL.Items.Count <= value) { this.flatComboBoxFL.Selected = 0; return; }
				this.flatComboBoxFL.Selected = value;
			}
		}

		/// <summary>
		/// フロア名設定
		/// </summary>
		public String SelectedFloorName
		{
			get
			{
				// Returns null when the selection is negative or past the end, such as with an
				// empty list.
				if (0 <= this.SelectedFloor && this.SelectedFloor < this.flatComboBoxFL.Items.Count)
					return this.flatComboBoxFL.Items[this.SelectedFloor];
				return null;
			}
			set
			{
				this.flatComboBoxFL.SelectedText = value;

				// A negative Selected after matching by text means no item had that name. The
				// fallback is then the current floor name, otherwise the first item.
				if (this.flatComboBoxFL.Selected < 0)
				{
					if (this.floorHeightSetting != null)
						this.flatComboBoxFL.SelectedText = this.floorHeightSetting.CurrentFloorName;
					else if (0 < this.flatComboBoxFL.Items.Count)
						this.flatComboBoxFL.Selected = 0;
				}
			}
		}

		/// <summary>
		/// アクセサ
		/// </summary>
		public void SetIntervalFromTop(Double intervalFromTop)
		{
			this.IntervalFromTop = intervalFromTop;
		}

		/// <summary>
		/// フロア名コンボボックスのセット
		/// </summary>
		public void SetFloorComboBox()
		{
			// The list is cleared first, so it stays empty when there is no floor setting or it
			// has zero floors.
			this.flatComboBoxFL.Items.Clear();

			if (this.floorHeightSetting != null && this.floorHeightSetting.FloorCount > 0)
			{
				this.flatComboBoxFL.Items.AddRange(this.floorHeightSetting.GetNamesArray());
			}
		}

		/// <summary>
		/// パラメータの初期値セット
		/// </summary>
		virtual public void AcquireParameters()
		{
			// The floor list is rebuilt before anything else reads floor items.
			this.SetFloorComboBox();

			this.Position = positionBak;
			this.RadioType = radioTypeBackup;

			String parameter;

			// 幅
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.Breadth";
			// The second argument is used when the key is not stored. The defaults are breadth
			// 500, back 800, arc offset 500 and level 0.
			this.Breadth = Parameters.GetDouble(parameter, 500);

			// 背（せ）
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.Back";
			this.Back = Parameters.GetDouble(parameter, 800);

			// アーチ長
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.OffsetOfArc";
			this.OffsetOfArc = Parameters.GetDouble(parameter, 500);

			// 	基準面からのレベル
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.IntervalFromTop";
			this.IntervalFromTop = Parameters.GetDouble(parameter, 0);

			// Methods 0 and 2 disable the arc offset box and method 1 enables it. Any other value
			// leaves its state unchanged.
			if(this.radioTypeComboBox.Selected == 0 ||
				this.radioTypeComboBox.Selected == 2)
			{
				this.textBoxOffsetOfArc.Enabled = false;
			}
			if(this.radioTypeComboBox.Selected == 1)
			{
				this.textBoxOffsetOfArc.Enabled = true;
			}
		}

		/// <summary>
		/// パラメータの保持
		/// </summary>
		virtual public void UpdateParameters()
		{
			// Saving to the statics lets the next panel instance restore alignment and drawing
			// method.
			positionBak = this.Position;
			radioTypeBackup = this.RadioType;

			String parameter;

			// 幅
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.Breadth";
			Parameters.set_Double(parameter, this.Breadth);

			// 背（せ）
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.Back";
			Parameters.set_Double(parameter, this.Back);

			// アーチ長
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.OffsetOfArc";
			Parameters.set_Double(parameter, this.OffsetOfArc);

			// 	基準面からのレベル
			parameter = "CmdPanel.General.BeamArcTypeCreatePanel.IntervalFromTop";
			Parameters.set_Double(parameter, this.IntervalFromTop);
		}

		/// <summary>
		/// パラメータの初期値セット
		/// </summary>
		virtual public void AcquireBaseFloor(String baseFloor)
		{
			this.baseFloor = baseFloor;

			String parameter;

			// 	基準フロアからのオフセット
			parameter = "BeamCreatePanel.OffsetBaseFloor";
			// Picks the floor lying at the stored offset (default 1) from baseFloor. The
			// SelectedFloorName setter falls back if that name is not in the list.
			this.SelectedFloorName = this.floorHeightSetting.GetFloorName(baseFloor, Parameters.GetInt32(parameter, 1));
		}

		/// <summary>
		/// パラメータの保持
		/// </summary>
		virtual public void UpdateBaseFloor(ref String baseFloor)
		{
			// Hands back the floor passed to AcquireBaseFloor; this panel never changes it.
			baseFloor = this.baseFloor;
		}

		/// <summary>
		/// Enter キー押下時に移動するコントロールをグループ毎に設定
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{

			// Enter moves focus through breadth, back and arc offset in group 0. The level box and
			// the combos are not in this chain.
			list.Add(this.textBoxBreadth, 0);
			list.Add(this.textBoxBack, 0);
			list.Add(this.textBoxOffsetOfArc, 0);
		}

		/// <summary>
		/// 描画方法変更
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if(this.radioTypeComboBox.Selected == 0 ||
				this.radioTypeComboBox.Selected == 2)
			{
				this.textBoxOffsetOfArc.Enabled = false;
			}
			if(this.radioTypeComboBox.Selected == 1)
			{
				this.textBoxOffsetOfArc.Enabled = true;
			}
			// Listeners are told only after the arc offset box's enabled state has been updated.
			if (this.RadioChanged != null)
				this.RadioChanged(this, e);
		}

		/// <summary>
		/// DropDownSelected 変更通知イベント
		/// </summary>
		private void flatComboBoxFL_DropDownSelected(object sender, EventArgs e)
		{
			String parameter;

			// 	基準フロアからのオフセット
			parameter = "BeamCreatePanel.OffsetBaseFloor";
			// Stores the chosen floor's offset from baseFloor under the same key AcquireBaseFloor
			// reads. The next panel then selects the same relative floor.
			Parameters.set_Int32(parameter, this.floorHeightSetting.GetOffset(this.baseFloor, this.SelectedFloorName));
		}

		/// <summary>
		/// The three alignment buttons act as one radio group. Each click checks one button and
		/// clears the other two, so Position always finds exactly one.
		/// </summary>
		private void buttonAlignmentCenter_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked	= false;
			this.buttonAlignmentCenter.Checked	= true;
			this.buttonAlignmentRight.Checked	= false;
		}

		private void buttonAlignmentLeft_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked	= true;
			this.buttonAlignmentCenter.Checked	= false;
			this.buttonAlignmentRight.Checked	= false;
		}

		private void buttonAlignmentRight_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked	= false;
			this.buttonAlignmentCenter.Checked	= false;
			this.buttonAlignmentRight.Checked	= true;
		}
	}
}
