/*
 * A context panel that mirrors options held by three other panels. InitParam copies their values
 * into the controls while bStarted is false, then sets it. After that, each handler writes its
 * single change back to the panel that owns it. The joint boxes are enabled only for unit or group
 * mode combined with the single-item scope. SetEnabledForCheckBoxValve applies the valve rule from
 * the mode and the overlap box. A change of numbering type pushes the mode to panel2 and rebuilds
 * everything through InitParam with the flag cleared, so the rebuild does not echo back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using static ValleLia.Application;
using System.Runtime.ExceptionServices;
using System.Security;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Option panel that edits settings held by three other panels. It reads their values in
	/// InitParam and writes each change back to them. Any of the three may be null; the options
	/// tied to a null panel are then left alone.
	/// </summary>
	public class FabricateNumberingContextPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonUnit;
		private System.Windows.Forms.RadioButton radioButtonListup;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RadioButton radioButtonOne;
		private System.Windows.Forms.RadioButton radioButtonArea;
		private ValueBox numericUpDownNumber;
		private ValueBox comboBoxWithHeadlineName;
		private System.Windows.Forms.CheckBox checkBoxOverlap;
		private System.Windows.Forms.RadioButton radioButtonAll;
		private FlatButton buttonPlus;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxBefore;
		private System.Windows.Forms.CheckBox checkBoxNext;
		private System.Windows.Forms.CheckBox checkBoxOverWrite;
		private System.Windows.Forms.CheckBox checkBoxValve;
		private CheckBox checkBoxDivideSelect;
		/// <summary>
		/// Supplies the name list, the name and number, and the overlap, overwrite, valve and
		/// divide-point options.
		/// </summary>
		private FabricateNumberingPanel panel;
		/// <summary>
		/// Holds the scope code (RadioNo) and the mode code (ModeNo).
		/// </summary>
		private FabricateNumberingPanel2 panel2;
		/// <summary>
		/// Holds the before and after joint flags.
		/// </summary>
		private FabricateNumberingPanel3 panel3;
		private bool bStarted;
		private RadioButton radioButtonSingle;
		private RadioButton radioButtonGroup;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Any of the three panels may be null. Every read and write checks for that first.
		/// </summary>
		public FabricateNumberingContextPanel(FabricateNumberingPanel panel1, FabricateNumberingPanel2 panel2, FabricateNumberingPanel3 panel3)
		{
			// この呼び出しは Windows フォーム デザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			// bStarted stays false until InitParam finishes. Setting the controls during start-up
			// must not write values back to the panels.
			bStarted = false;
			panel = panel1;
			this.panel2 = panel2;
			this.panel3 = panel3;
			InitParam();
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FabricateNumberingContextPanel));
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonSingle = new System.Windows.Forms.RadioButton();
            this.radioButtonGroup = new System.Windows.Forms.RadioButton();
            this.radioButtonUnit = new System.Windows.Forms.RadioButton();
            this.radioButtonListup = new System.Windows.Forms.RadioButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.radioButtonOne = new System.Windows.Forms.RadioButton();
            this.radioButtonArea = new System.Windows.Forms.RadioButton();
            this.comboBoxWithHeadlineName = new ValleLia.Forms.Controls.ValueBox();
            this.numericUpDownNumber = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxOverlap = new System.Windows.Forms.CheckBox();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.buttonPlus = new ValleLia.Forms.Controls.FlatButton();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxBefore = new System.Windows.Forms.CheckBox();
            this.checkBoxNext = new System.Windows.Forms.CheckBox();
            this.checkBoxOverWrite = new System.Windows.Forms.CheckBox();
            this.checkBoxValve = new System.Windows.Forms.CheckBox();
            this.checkBoxDivideSelect = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonSingle);
            this.panel1.Controls.Add(this.radioButtonGroup);
            this.panel1.Controls.Add(this.radioButtonUnit);
            this.panel1.Controls.Add(this.radioButtonListup);
            this.panel1.Name = "panel1";
            // 
            // radioButtonSingle
            // 
            resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.TabStop = true;
            this.radioButtonSingle.UseVisualStyleBackColor = true;
            this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            // 
            // radioButtonGroup
            // 
            resources.ApplyResources(this.radioButtonGroup, "radioButtonGroup");
            this.radioButtonGroup.Name = "radioButtonGroup";
            this.radioButtonGroup.TabStop = true;
            this.radioButtonGroup.UseVisualStyleBackColor = true;
            this.radioButtonGroup.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            // 
            // radioButtonUnit
            // 
            resources.ApplyResources(this.radioButtonUnit, "radioButtonUnit");
            this.radioButtonUnit.Name = "radioButtonUnit";
            this.radioButtonUnit.TabStop = true;
            this.radioButtonUnit.UseVisualStyleBackColor = true;
            this.radioButtonUnit.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            // 
            // radioButtonListup
            // 
            resources.ApplyResources(this.radioButtonListup, "radioButtonListup");
            this.radioButtonListup.Name = "radioButtonListup";
            this.radioButtonListup.TabStop = true;
            this.radioButtonListup.UseVisualStyleBackColor = true;
            this.radioButtonListup.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.SystemColors.ControlText;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // radioButtonOne
            // 
            resources.ApplyResources(this.radioButtonOne, "radioButtonOne");
            this.radioButtonOne.Name = "radioButtonOne";
            this.radioButtonOne.TabStop = true;
            this.radioButtonOne.UseVisualStyleBackColor = true;
            this.radioButtonOne.CheckedChanged += new System.EventHandler(this.radioButtonOne_CheckedChanged);
            // 
            // radioButtonArea
            // 
            resources.ApplyResources(this.radioButtonArea, "radioButtonArea");
            this.radioButtonArea.Name = "radioButtonArea";
            this.radioButtonArea.TabStop = true;
            this.radioButtonArea.UseVisualStyleBackColor = true;
            this.radioButtonArea.CheckedChanged += new System.EventHandler(this.radioButtonOne_CheckedChanged);
            // 
            // comboBoxWithHeadlineName
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineName, "comboBoxWithHeadlineName");
            this.comboBoxWithHeadlineName.Name = "comboBoxWithHeadlineName";
            this.comboBoxWithHeadlineName.Style = ValleLia.Forms.Controls.ValueBoxStyle.Writable;
            this.comboBoxWithHeadlineName.ValueChanged += new System.EventHandler(this.comboBoxWithHeadlineName_TextChanged);
            // 
            // numericUpDownNumber
            // 
            resources.ApplyResources(this.numericUpDownNumber, "numericUpDownNumber");
            this.numericUpDownNumber.Name = "numericUpDownNumber";
            this.numericUpDownNumber.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownTextBox;
            this.numericUpDownNumber.UpDownMinimum = 1;
            this.numericUpDownNumber.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.numericUpDownNumber.ValueChanged += new System.EventHandler(this.numericUpDownNumber_ValueChanged);
            // 
            // checkBoxOverlap
            // 
            resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
            this.checkBoxOverlap.Name = "checkBoxOverlap";
            this.checkBoxOverlap.CheckedChanged += new System.EventHandler(this.checkBoxOverlap_CheckedChanged);
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButtonOne_CheckedChanged);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.FlatStyle = false;
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.ButtonClick += new System.EventHandler(this.buttonPlus_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // checkBoxBefore
            // 
            resources.ApplyResources(this.checkBoxBefore, "checkBoxBefore");
            this.checkBoxBefore.Name = "checkBoxBefore";
            this.checkBoxBefore.UseVisualStyleBackColor = true;
            this.checkBoxBefore.CheckedChanged += new System.EventHandler(this.checkBoxBefore_CheckedChanged);
            // 
            // checkBoxNext
            // 
            resources.ApplyResources(this.checkBoxNext, "checkBoxNext");
            this.checkBoxNext.Name = "checkBoxNext";
            this.checkBoxNext.UseVisualStyleBackColor = true;
            this.checkBoxNext.CheckedChanged += new System.EventHandler(this.checkBoxNext_CheckedChanged);
            // 
            // checkBoxOverWrite
            // 
            resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
            this.checkBoxOverWrite.Name = "checkBoxOverWrite";
            this.checkBoxOverWrite.CheckedChanged += new System.EventHandler(this.checkBoxOverWrite_CheckedChanged);
            // 
            // checkBoxValve
            // 
            resources.ApplyResources(this.checkBoxValve, "checkBoxValve");
            this.checkBoxValve.Name = "checkBoxValve";
            this.checkBoxValve.CheckedChanged += new System.EventHandler(this.checkBoxValve_CheckedChanged);
            // 
            // checkBoxDivideSelect
            // 
            resources.ApplyResources(this.checkBoxDivideSelect, "checkBoxDivideSelect");
            this.checkBoxDivideSelect.Name = "checkBoxDivideSelect";
            this.checkBoxDivideSelect.CheckedChanged += new System.EventHandler(this.checkBoxDivideSelect_CheckedChanged);
            // 
            // FabricateNumberingContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxDivideSelect);
            this.Controls.Add(this.checkBoxValve);
            this.Controls.Add(this.checkBoxOverWrite);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.checkBoxNext);
            this.Controls.Add(this.checkBoxBefore);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonPlus);
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.checkBoxOverlap);
            this.Controls.Add(this.numericUpDownNumber);
            this.Controls.Add(this.comboBoxWithHeadlineName);
            this.Controls.Add(this.radioButtonArea);
            this.Controls.Add(this.radioButtonOne);
            this.Name = "FabricateNumberingContextPanel";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Scope code: 0 is one item, 1 is area, 2 is all. The getter returns 0 when none is
		/// checked, and the setter treats any other value as 0.
		/// </summary>
		int RadioNo
		{
			get
			{
				// Area is tested before All. With neither checked the result is 0 even if
				// radioButtonOne is not checked.
				if (radioButtonArea.Checked) {
					return 1;
				}
				else if (radioButtonAll.Checked) {
					return 2;
				}
				else {
					return 0;
				}
			}
			set
			{
				switch (value)
				{
					case 0:
						radioButtonOne.Checked = true;
						break;
					case 1:
						radioButtonArea.Checked = true;
						break;
					case 2:
						radioButtonAll.Checked = true;
						break;
					default:
						radioButtonOne.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// Numbering mode code: 0 is listup, 1 is unit, 2 is group, 3 is single. Anything unknown
		/// maps to listup.
		/// </summary>
		int ModeNo
		{
			get
			{
				if (radioButtonListup.Checked)
				{
					return 0;
				}
				else if (radioButtonUnit.Checked)
				{
					return 1;
				}
				else if (radioButtonGroup.Checked)
				{
					return 2;
				}
				else if (radioButtonSingle.Checked)
				{
					return 3;
				}

				// No checked mode radio reads the same as listup, so setting the value back checks
				// radioButtonListup.
				return 0;
			}
			set
			{
				switch (value)
				{
					case 0:
						radioButtonListup.Checked = true;
						break;
					case 1:
						radioButtonUnit.Checked = true;
						break;
					case 2:
						radioButtonGroup.Checked = true;
						break;
					case 3:
						radioButtonSingle.Checked = true;
						break;
					default:
						radioButtonListup.Checked = true;
						break;
				}
			}
		}

		private void InitParam()
		{
			// Without panel2, the scope and mode radios keep whatever state they already have.
			if (this.panel2 != null) {
				// Scope and mode are loaded first because the name list and the enabled states
				// below depend on ModeNo.
				this.RadioNo = this.panel2.RadioNo;
				this.ModeNo = this.panel2.ModeNo;
			}

			if (this.panel != null)
			{
				// 選択した番号付け方式に合わせて
				// コンボボックスの一覧を作る。
				comboBoxWithHeadlineName.Items.Clear();
				// Unit and group modes list unit names instead of systematics. Several systematics
				// can share one unit name, so duplicates are skipped.
				if (this.ModeNo != 1 && this.ModeNo != 2 )
				{
					// Listup and single modes add the Systematic objects themselves, so the items
					// are objects, not strings.
					foreach (Systematic sys in this.panel.SystematicsData.SystematicsDic.Values)
					{
						comboBoxWithHeadlineName.Items.Add(sys);
					}
				}
				else
				{
					foreach (Systematic sys in this.panel.SystematicsData.SystematicsDic.Values)
					{
						string unitName = sys.UnitName;
						// Contains compares the unit name strings. Example: unit names A, A, B
						// give two items, A and B.
						if (!comboBoxWithHeadlineName.Items.Contains(unitName))
						{
							comboBoxWithHeadlineName.Items.Add(unitName);
						}
					}
				}

				// The before/next joint options apply only in unit or group mode with the
				// single-item scope (RadioNo 0).
				label2.Enabled = (((radioButtonUnit.Checked || radioButtonGroup.Checked) && RadioNo == 0) ? true : false);
				checkBoxBefore.Enabled = (((radioButtonUnit.Checked || radioButtonGroup.Checked) && RadioNo == 0) ? true : false);
				checkBoxNext.Enabled = (((radioButtonUnit.Checked || radioButtonGroup.Checked) && RadioNo == 0) ? true : false);
				// Here the divide-point box takes its enabled state from panel. The radio handlers
				// later set it with the joint rule instead.
				checkBoxDivideSelect.Enabled = this.panel.SelectDividePointEnabled;

				// bStarted is false here, so setting the name does not trigger the number reload
				// in the name handler. The number is loaded separately on the next line.
				comboBoxWithHeadlineName.Value = this.panel.SystematicNameText;
				numericUpDownNumber.Text = this.panel.SystematicNumberText;
				checkBoxOverlap.Checked = this.panel.Overlap;
				checkBoxOverWrite.Checked = this.panel.OverWrite;
				checkBoxValve.Checked = this.panel.CheckBoxValve;
				checkBoxDivideSelect.Checked = this.panel.SelectDividePoint;
				// The overlap enabled state must be set before the valve rule runs below, because
				// that rule reads both the overlap Enabled and Checked values.
				checkBoxOverlap.Enabled = this.panel.OverlapEnabled;
			}

			// The joint flags load whenever panel3 exists, even if panel is null.
			if (this.panel3 != null) {
				this.checkBoxBefore.Checked = this.panel3.BeforeJoint;
				this.checkBoxNext.Checked = this.panel3.NextJoint;
			}

			// 重複しているのチェックと
			// 単一配管のオプションによって
			// 連続配管候補補正の項目のEnabledを制御する
			this.SetEnabledForCheckBoxValve();

			// Set last so that events raised while loading the controls above are ignored.
			this.bStarted = true;
		}

		/// <summary>
		/// 重複しているのチェックと
		/// 単一配管または複数配管旗揚げの配管進行のオプションによって
		/// 連続配管候補補正の項目のEnabledを制御する
		/// </summary>
		private void SetEnabledForCheckBoxValve()
		{
			// The valve option is disabled in unit or group mode. It is also disabled when overlap
			// is both enabled and checked. A disabled overlap box does not block it.
			this.checkBoxValve.Enabled = ((!radioButtonUnit.Checked  && !radioButtonGroup.Checked && !(checkBoxOverlap.Enabled && checkBoxOverlap.Checked)) ? true : false);
		}

		/// <summary>
		/// Shared by the three scope radios. Unlike the numbering-type handler, it refreshes the
		/// enabled states only after start-up.
		/// </summary>
		private void radioButtonOne_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				// Example: unit mode with area scope gives RadioNo 1, so the joint boxes and the
				// divide-point box are disabled.
				bool bEnabled = ((radioButtonUnit.Checked || radioButtonGroup.Checked) && RadioNo == 0) ? true : false;
				label2.Enabled = bEnabled;
				checkBoxBefore.Enabled = bEnabled;
				checkBoxNext.Enabled = bEnabled;
				checkBoxDivideSelect.Enabled = bEnabled;

				if (this.panel2 != null)
				{
					// RadioNo is read from the radios at call time, so panel2 gets the current
					// scope whichever radio raised the event.
					this.panel2.RadioNo = this.RadioNo;
				}
			}
		}

		private void comboBoxWithHeadlineName_TextChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel != null) {
					this.panel.SystematicNameText = this.comboBoxWithHeadlineName.Value;
					// The number box is reloaded from the panel after the name changes, so it
					// shows the number the panel now holds.
					this.numericUpDownNumber.Text = this.panel.SystematicNumberText;
				}
			}
		}

		private void numericUpDownNumber_ValueChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel != null) {
					this.panel.SystematicNumberText = this.numericUpDownNumber.Text;
				}
			}
		}

		private void checkBoxOverlap_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
                if (this.panel != null) {
					this.panel.Overlap = this.checkBoxOverlap.Checked;
					// Overlap feeds the valve rule, so the valve box is re-evaluated after each
					// overlap change.
					this.SetEnabledForCheckBoxValve();
				}
			}
		}

		private void checkBoxBefore_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel3 != null) {
					this.panel3.BeforeJoint = this.checkBoxBefore.Checked;
				}
			}
		}

		private void checkBoxNext_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel3 != null) {
					this.panel3.NextJoint = this.checkBoxNext.Checked;
				}
			}
		}


		private void buttonPlus_Click(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel != null) {
                    // The owning panel's handler is reused with no sender or arguments. Its
                    // resulting name is then copied back into this box.
                    this.panel.buttonPlus_Click(null, null);
                    this.comboBoxWithHeadlineName.Value = this.panel.SystematicNameText;
				}
			}
		}

		private void checkBoxOverWrite_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel != null) {
					this.panel.OverWrite = this.checkBoxOverWrite.Checked;
				}
			}
		}

		private void checkBoxValve_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel != null) {
					this.panel.CheckBoxValve = this.checkBoxValve.Checked;
				}
			}
		}

		private void checkBoxDivideSelect_CheckedChanged(object sender, System.EventArgs e)
		{
			if (bStarted)
			{
				if (this.panel != null)
				{
					this.panel.SelectDividePoint = this.checkBoxDivideSelect.Checked;
				}
			}
		}

		/// <summary>
		/// Radio CheckedChanged fires for both the cleared and the newly set button, so this runs
		/// twice per switch. The enabled states are refreshed even before start-up ends.
		/// </summary>
		private void radioButtonNumberingType_CheckedChanged(object sender, System.EventArgs e)
		{
			// Computed before the bStarted check so the enabled states follow the radios during
			// start-up too.
			bool bEnabled = ((radioButtonUnit.Checked || radioButtonGroup.Checked) && RadioNo == 0) ? true : false;
			label2.Enabled = bEnabled;
			checkBoxBefore.Enabled = bEnabled;
			checkBoxNext.Enabled = bEnabled;
			checkBoxDivideSelect.Enabled = bEnabled;

			if (bStarted)
			{
				if (this.panel2 != null) {
					// The mode is pushed first. The scope is then read back so that it shows
					// whatever panel2 now holds.
					this.panel2.ModeNo = this.ModeNo;
					this.RadioNo = this.panel2.RadioNo;
				}

				// The list and values are rebuilt for the new mode. Clearing the flag keeps the
				// rebuild from echoing control changes back to the panels.
				bStarted = false;

				// InitParam sets bStarted to true at its end, so the flag is already true when it
				// returns.
				this.InitParam();

				bStarted = true;
			}
		}

	}
}
