/*
 * Edits the creation settings of a PillarOTypeCreatePanel given to the constructor, using a
 * WinForms user control. The constructor builds the controls, fills the resist-thickness list from
 * the application value list, and then calls InitParam. InitParam copies the panel's current
 * values into the controls and sets bStarted at the end. From then on, each change handler writes
 * its control's value back to the panel. Until then, the handlers ignore the events raised by that
 * initial fill. SetControlEnabled ties the height, width and alignment controls to the chosen
 * creation mode, and ties the resist-cover thickness to its checkbox.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Summary description for PillarOTypeCreateContextPanel.
	/// </summary>
	public class PillarOTypeCreateContextPanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// The index selected here picks the creation mode. In SetControlEnabled, indices 0 and 2
		/// disable height, width and the alignment group, and index 1 enables them.
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// These nine alignment buttons inside groupBox1 form an exclusive set. Each click handler
		/// checks its own button and unchecks the other eight. InitParam checks exactly one of them
		/// from panel.Position.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
		private System.Windows.Forms.CheckBox checkBoxHaveBrokenLine;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxIntervalFromBottom;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxThickness;
		/// <summary>
		/// Floor names are added to this combo only when the panel's floor setting exists and has
		/// at least one floor; otherwise it stays empty.
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxDepth;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWidth;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxHeight;
		/// <summary>
		/// This panel's Enabled state follows checkBoxResistCover, so the thickness combo inside it
		/// can only be edited while the cover is checked.
		/// </summary>
		private System.Windows.Forms.Panel panelResistCover;
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxResistCoverThickness;
		private System.Windows.Forms.CheckBox checkBoxResistCover;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The order of steps matters. Controls must exist before the font setup and before the
		/// list is filled. The thickness items are in place before InitParam assigns the combo's
		/// Text. InitParam must run last because it ends by setting bStarted.
		/// </summary>
		public PillarOTypeCreateContextPanel(PillarOTypeCreatePanel panel)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// bStarted stays false until InitParam finishes, so the TextChanged, CheckedChanged
			// and SelectedChanged events fired while the controls are being filled do not write
			// back into the panel.
			bStarted = false;
			
			this.panel = panel;

			// ResistThickness
			ValueList valueList = ValleLia.Application.ValueLists["ResistThickness"];
            // The values come from the application-wide list named "ResistThickness" and become
            // the combo's drop-down items.
            comboBoxResistCoverThickness.Items.AddRange(valueList.GetValueArray());

			InitParam();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true only for an explicit Dispose call, so the designer container is
			// released only then and never during finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。 
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PillarOTypeCreateContextPanel));
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxHaveBrokenLine = new System.Windows.Forms.CheckBox();
			this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.panelResistCover = new System.Windows.Forms.Panel();
			this.comboBoxResistCoverThickness = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.checkBoxResistCover = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.panelResistCover.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.StaticText;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] { "RectangleTwoPoints", "CubeCenter", "RectangleFourPoints" };
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVCenter);
			this.groupBox1.Controls.Add(this.buttonAlignVBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVTop);
			this.groupBox1.Controls.Add(this.buttonAlignVRight);
			this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeft);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignVRightBottom
			// 
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftTop
			// 
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVRight
			// 
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVRightTop
			// 
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVLeft
			// 
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// checkBoxHaveBrokenLine
			// 
			resources.ApplyResources(this.checkBoxHaveBrokenLine, "checkBoxHaveBrokenLine");
			this.checkBoxHaveBrokenLine.Name = "checkBoxHaveBrokenLine";
			this.checkBoxHaveBrokenLine.UseVisualStyleBackColor = true;
			this.checkBoxHaveBrokenLine.CheckedChanged += new System.EventHandler(this.checkBoxHaveBrokenLine_CheckedChanged);
			// 
			// textBoxIntervalFromBottom
			// 
			resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
			this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
			this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.NumberMZ;
			this.textBoxIntervalFromBottom.TextChanged += new System.EventHandler(this.textBoxIntervalFromBottom_TextChanged);
			// 
			// textBoxThickness
			// 
			resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
			this.textBoxThickness.Name = "textBoxThickness";
			this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.NumberMZ;
			this.textBoxThickness.TextChanged += new System.EventHandler(this.textBoxThickness_TextChanged);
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
			// textBoxDepth
			// 
			resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.NumberMZ;
			this.textBoxDepth.TextChanged += new System.EventHandler(this.textBoxDepth_TextChanged);
			// 
			// textBoxWidth
			// 
			resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
			this.textBoxWidth.Name = "textBoxWidth";
			this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.NumberMZ;
			this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
			// 
			// textBoxHeight
			// 
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.NumberMZ;
			this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
			// 
			// panelResistCover
			// 
			resources.ApplyResources(this.panelResistCover, "panelResistCover");
			this.panelResistCover.Controls.Add(this.comboBoxResistCoverThickness);
			this.panelResistCover.Name = "panelResistCover";
			// 
			// comboBoxResistCoverThickness
			// 
			resources.ApplyResources(this.comboBoxResistCoverThickness, "comboBoxResistCoverThickness");
			this.comboBoxResistCoverThickness.DropDownHeight = 300;
			this.comboBoxResistCoverThickness.Name = "comboBoxResistCoverThickness";
			this.comboBoxResistCoverThickness.ValueType = ValleLia.Forms.Controls.ValueType.ValueList;
			this.comboBoxResistCoverThickness.TextChanged += new System.EventHandler(this.ComboBoxResistCoverThickness_TextChanged);
			// 
			// checkBoxResistCover
			// 
			resources.ApplyResources(this.checkBoxResistCover, "checkBoxResistCover");
			this.checkBoxResistCover.Name = "checkBoxResistCover";
			this.checkBoxResistCover.UseVisualStyleBackColor = true;
			this.checkBoxResistCover.CheckedChanged += new System.EventHandler(this.ResistCoverCheckedChanged);
			// 
			// PillarOTypeCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panelResistCover);
			this.Controls.Add(this.checkBoxResistCover);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkBoxHaveBrokenLine);
			this.Controls.Add(this.textBoxIntervalFromBottom);
			this.Controls.Add(this.textBoxThickness);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxDepth);
			this.Controls.Add(this.textBoxWidth);
			this.Controls.Add(this.textBoxHeight);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "PillarOTypeCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.panelResistCover.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The panel is the single target of every write in the handlers. It may be null, and every
		/// access to it is guarded, in which case the control only shows default values.
		/// </summary>
		private PillarOTypeCreatePanel panel;
		/// <summary>
		/// This flag is false from construction until the end of InitParam, and true afterwards.
		/// Every handler that writes to the panel checks it first.
		/// </summary>
		private bool bStarted;

		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// The controls are registered in this order, from height through the resist-cover
		/// thickness, and all of them go into group 0. The alignment buttons and the two combo
		/// boxes with images are not registered.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxHeight, 0);
			list.Add(this.textBoxWidth, 0);
			list.Add(this.textBoxDepth, 0);
			list.Add(this.textBoxThickness, 0);
			list.Add(this.textBoxIntervalFromBottom, 0);
			list.Add(this.checkBoxHaveBrokenLine, 0);
			list.Add(this.checkBoxResistCover, 0);
			list.Add(this.comboBoxResistCoverThickness, 0);
		}

		#endregion

		/// <summary>
		/// 現在の設定値をコントロールに反映
		/// </summary>
		private void InitParam()
		{
			int selectedFloorNo;
			FloorHeightSetting floorHeightSetting;

            if (this.panel != null)
            {
                floorHeightSetting = this.panel.floorHeightSetting;
                // Without a floor setting, or with zero floors, the floor combo gets no items and
                // no selection index is computed.
                if (floorHeightSetting != null && floorHeightSetting.FloorCount > 0)
                {
                    this.flatComboBoxFL.Items.AddRange(this.panel.floorHeightSetting.GetNamesArray());
                    // The index counts from the end of the list: FloorCount - 2 - CurrentFloorNo,
                    // clamped at 0. For example, with 5 floors and CurrentFloorNo 1 the index is 5
                    // - 2 - 1 = 2. With CurrentFloorNo 4 it is -1, which clamps to 0.
                    selectedFloorNo = -2 - this.panel.floorHeightSetting.CurrentFloorNo;
                    selectedFloorNo = this.panel.floorHeightSetting.FloorCount + selectedFloorNo;
                    selectedFloorNo = selectedFloorNo >= 0 ? selectedFloorNo : 0;
                    this.flatComboBoxFL.Selected = selectedFloorNo;
                }

                // ラジオ
                this.radioTypeComboBox.Selected = this.panel.RadioType;

                // 寸法
                this.textBoxHeight.ValueDouble = this.panel.Height;
                this.textBoxWidth.ValueDouble = this.panel.Width;
                this.textBoxDepth.ValueDouble = this.panel.Depth;

                // 厚み
                this.textBoxThickness.ValueDouble = this.panel.Thickness;

                // 切れる線
                this.checkBoxHaveBrokenLine.Checked = this.panel.HaveBrokenLine;

                // 床レベルからの間隔
                this.textBoxIntervalFromBottom.ValueDouble = this.panel.IntervalFromBottom;
                // This assignment runs after the floor-based index above, so whenever panel is
                // set, the combo ends up showing panel.SelectedFloor.
                this.flatComboBoxFL.Selected = this.panel.SelectedFloor;

                // All nine buttons are cleared first so that the switch leaves exactly one
                // checked. Any Position value not listed falls to the default and checks LeftTop.
                this.buttonAlignVLeftTop.Checked = false;
                this.buttonAlignVTop.Checked = false;
                this.buttonAlignVRightTop.Checked = false;
                this.buttonAlignVLeft.Checked = false;
                this.buttonAlignVCenter.Checked = false;
                this.buttonAlignVRight.Checked = false;
                this.buttonAlignVLeftBottom.Checked = false;
                this.buttonAlignVBottom.Checked = false;
                this.buttonAlignVRightBottom.Checked = false;
                switch (this.panel.Position)
                {
                    case Alignment.LeftBottom:
                        this.buttonAlignVLeftBottom.Checked = true;
                        break;
                    case Alignment.Bottom:
                        this.buttonAlignVBottom.Checked = true;
                        break;
                    case Alignment.RightBottom:
                        this.buttonAlignVRightBottom.Checked = true;
                        break;
                    case Alignment.Left:
                        this.buttonAlignVLeft.Checked = true;
                        break;
                    case Alignment.Center:
                        this.buttonAlignVCenter.Checked = true;
                        break;
                    case Alignment.Right:
                        this.buttonAlignVRight.Checked = true;
                        break;
                    case Alignment.LeftTop:
                        this.buttonAlignVLeftTop.Checked = true;
                        break;
                    case Alignment.Top:
                        this.buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.RightTop:
                        this.buttonAlignVRightTop.Checked = true;
                        break;
                    default:
                        this.buttonAlignVLeftTop.Checked = true;
                        break;
                }

                // bStarted is still false here, so the checkbox's CheckedChanged handler neither
                // toggles panelResistCover nor writes back. SetControlEnabled below applies that
                // enabled state instead.
                this.checkBoxResistCover.Checked = this.panel.IsResistCover;
                // The integer thickness is shown as text. The combo's TextChanged handler later
                // reads it back through ValueInteger.
                this.comboBoxResistCoverThickness.Text = this.panel.ResistCoverThickness.ToString();

                // This is called after every value is loaded, so the enabled states match the
                // loaded RadioType and resist-cover flag.
                this.SetControlEnabled();
            }

            // The flag is set even when panel is null, so later events run their handlers, which
            // then skip the writes because of the null checks.
            this.bStarted = true;
        }

		/// <summary>
		/// コントロールの状態を更新
		/// </summary>
		private void SetControlEnabled()
		{
			// ラジオ
			switch(this.radioTypeComboBox.Selected)
			{
				// Selections 0 and 2 disable the size fields and the alignment group, and 1
				// enables them. Any other index leaves their Enabled state as it was.
				case 0:	// ２つ指定では操作無効
				case 2:	// ４つ指定では操作無効
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.groupBox1.Enabled = false;
					break;
				case 1:	// 指定では操作許可
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.groupBox1.Enabled = true;
					break;
			}

			// レジストカバーの有無
			this.panelResistCover.Enabled = this.checkBoxResistCover.Checked;
		}

		/// <summary>
		/// ラジオコンボボックス変更
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
            // Before InitParam completes, a selection change is neither stored nor used to refresh
            // enabled states. InitParam calls SetControlEnabled itself once loading is done.
            if (this.bStarted && this.panel != null)
            {
                // 作成法を変更
                this.panel.RadioType = this.radioTypeComboBox.Selected;
                this.SetControlEnabled();
            }
		}

		/// <summary>
		/// 高さテキストボックス変更
		/// </summary>
		private void textBoxHeight_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
                if (this.panel != null)
                {
                    // The parsed value is written on every text change, so the panel's Height
                    // follows each keystroke, not only the finished entry.
                    this.panel.Height = this.textBoxHeight.ValueDouble;
                }
			}
		}

        private void textBoxWidth_TextChanged(object sender, System.EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The handlers for width, depth, thickness and interval below follow the same
                    // pattern: after start, and with a panel, they copy the box's ValueDouble
                    // straight into the matching panel property.
                    this.panel.Width = this.textBoxWidth.ValueDouble;
                }
            }
        }

        private void textBoxDepth_TextChanged(object sender, System.EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Depth = this.textBoxDepth.ValueDouble;
                }
            }
        }


		/// <summary>
		/// 厚テキストボックス変更
		/// </summary>
		private void textBoxThickness_TextChanged(object sender, System.EventArgs e)
		{
            if (this.bStarted)
            {
                if (this.panel != null)
                {
					this.panel.Thickness = this.textBoxThickness.ValueDouble;
                }
            }
		}

        /// <summary>
        /// 間隔テキストボックス変更
        /// </summary>
        private void textBoxIntervalFromBottom_TextChanged(object sender, System.EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.IntervalFromBottom = this.textBoxIntervalFromBottom.ValueDouble;
                }
            }
        }

        private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The selected index is stored as-is. It is not converted back through the
                    // FloorCount-based formula used in InitParam.
                    this.panel.SelectedFloor = this.flatComboBoxFL.Selected;
                }
            }
        }

		/// <summary>
		/// 切れる線チェックボックスの変更
		/// </summary>
		private void checkBoxHaveBrokenLine_CheckedChanged(object sender, System.EventArgs e)
		{
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The checkbox state is copied directly into panel.HaveBrokenLine, with no
                    // effect on other controls.
                    this.panel.HaveBrokenLine = this.checkBoxHaveBrokenLine.Checked;
                }
            }
		}

		// 
		// ボタンAlignV 変更
		// 
		private void buttonAlignVLeftTop_Click(object sender, System.EventArgs e)
		{
			// The check marks change on every click, even before start or without a panel. Only
			// the write to panel.Position is guarded, so the buttons and the panel could differ
			// before bStarted is set.
			this.buttonAlignVLeftTop.Checked = true;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.LeftTop;
                }
            }
		}

		private void buttonAlignVTop_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = true;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Top;
                }
            }
		}

		private void buttonAlignVRightTop_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = true;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.RightTop;
                }
            }
		}

		private void buttonAlignVLeft_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = true;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Left;
                }
            }
		}

		private void buttonAlignVCenter_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = true;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Center;
                }
            }
		}

		private void buttonAlignVRight_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = true;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Right;
                }
            }
		}

		private void buttonAlignVLeftBottom_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = true;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.LeftBottom;
                }
            }
		}

		private void buttonAlignVBottom_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = true;
			this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Bottom;
                }
            }
		}

		private void buttonAlignVRightBottom_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = true;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.RightBottom;
                }
            }
		}

		#region レジストカバー

		/// <summary>
		/// レジストカバーの有無のチェックボックスが変更されました。
		/// </summary>
		private void ResistCoverCheckedChanged(object sender, System.EventArgs e)
		{
            if (this.bStarted)
            {
                // Once started, the thickness panel is enabled or disabled immediately on toggle,
                // even when no panel is attached.
                this.panelResistCover.Enabled = this.checkBoxResistCover.Checked;

                if (this.panel != null)
                {
                    this.panel.IsResistCover = this.checkBoxResistCover.Checked;
                }
            }
		}

		/// <summary>
		/// 厚コンボボックスが変更されました。
		/// </summary>
		private void ComboBoxResistCoverThickness_TextChanged(object sender, EventArgs e)
		{
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The thickness is read through ValueInteger, matching the integer text that
                    // InitParam put into the combo.
                    this.panel.ResistCoverThickness = this.comboBoxResistCoverThickness.ValueInteger;
                }
            }
        }

		#endregion
	}
}
