/*
 * Lets the user review and renumber the fabrication numbers of duct pipes, grouped into named
 * systems. The constructor loads the non-deleted systems from a Systematics collection into the
 * combo box, and choosing a system fills the grid with one row per non-deleted pipe, each row's
 * Tag holding its pipe. The Inc and Dec buttons shift the numbers of the selected rows by one.
 * Each first trial-runs the change on a clone and checks CheckNumberOverlap, then applies it to
 * the real pipes and, for spiral ducts, copies the new number onto the affected joints. Deleting
 * pipes or a system and renaming only set Delete, DeleteFlag and Update flags or rename inside the
 * shared collection, which the caller reads back through EditedSystematics.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 风管施工号编号窗口。
    /// </summary>
    public class FabricateNumberingDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Button buttonInc;
        private System.Windows.Forms.Button buttonDec;
        private ComboBoxWithHeadline comboBoxWithHeadlineNames;
        private System.Windows.Forms.Button buttonChangeName;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private System.Windows.Forms.Button buttonDel;
        /// <summary>
        /// The five grid columns hold, in order, the pipe number, its length, the before-joint
        /// name, the next-joint name and the count; every column is read-only and not sortable.
        /// Handlers read the number back from Column1 as cell 0.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.Button buttonDelSys;
        private System.ComponentModel.Container components;
        /// <summary>
        /// The collection passed to the constructor; every edit in this dialog is made directly on
        /// its entries, and IsSpiralDuct on it decides how the grid is built and whether joint
        /// numbers are updated.
        /// </summary>
        private Systematics systematics;

        /// <summary>
        /// The field must be assigned before SetNames runs, because SetNames and the SetList call
        /// it triggers both read it.
        /// </summary>
        public FabricateNumberingDialog(Systematics systematics)
        {
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.systematics = systematics;
                this.SetNames();
            }
            catch
            {
                // A failure after InitializeComponent would leave a half-built form, so it is
                // disposed before the exception is rethrown.
                Dispose();
                throw;
            }
        }
        /// <summary>
        /// Releases the designer container only on explicit disposal; the base Form is disposed in
        /// the finally block even if that fails.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null) components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Designer-built layout: ApplyResources supplies texts and positions, OK and Cancel close
        /// the form with their DialogResult, and Column2 formats lengths with "#,##0mm", so 1235
        /// displays as 1,235mm.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FabricateNumberingDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.comboBoxWithHeadlineNames = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.buttonInc = new System.Windows.Forms.Button();
            this.buttonDec = new System.Windows.Forms.Button();
            this.buttonChangeName = new System.Windows.Forms.Button();
            this.buttonDel = new System.Windows.Forms.Button();
            this.buttonDelSys = new System.Windows.Forms.Button();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineNames
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineNames, "comboBoxWithHeadlineNames");
            this.comboBoxWithHeadlineNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineNames.Name = "comboBoxWithHeadlineNames";
            this.comboBoxWithHeadlineNames.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineNames_SelectedIndexChanged);
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5});
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            // 
            // buttonInc
            // 
            resources.ApplyResources(this.buttonInc, "buttonInc");
            this.buttonInc.Name = "buttonInc";
            this.buttonInc.UseVisualStyleBackColor = true;
            this.buttonInc.Click += new System.EventHandler(this.buttonInc_Click);
            // 
            // buttonDec
            // 
            resources.ApplyResources(this.buttonDec, "buttonDec");
            this.buttonDec.Name = "buttonDec";
            this.buttonDec.UseVisualStyleBackColor = true;
            this.buttonDec.Click += new System.EventHandler(this.buttonDec_Click);
            // 
            // buttonChangeName
            // 
            resources.ApplyResources(this.buttonChangeName, "buttonChangeName");
            this.buttonChangeName.Name = "buttonChangeName";
            this.buttonChangeName.UseVisualStyleBackColor = true;
            this.buttonChangeName.Click += new System.EventHandler(this.buttonChangeName_Click);
            // 
            // buttonDel
            // 
            resources.ApplyResources(this.buttonDel, "buttonDel");
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.UseVisualStyleBackColor = true;
            this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
            // 
            // buttonDelSys
            // 
            resources.ApplyResources(this.buttonDelSys, "buttonDelSys");
            this.buttonDelSys.Name = "buttonDelSys";
            this.buttonDelSys.UseVisualStyleBackColor = true;
            this.buttonDelSys.Click += new System.EventHandler(this.buttonDelSys_Click);
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            dataGridViewCellStyle1.Format = "#,##0mm";
            this.Column2.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column5
            // 
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // FabricateNumberingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(buttonDelSys);
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.buttonChangeName);
            this.Controls.Add(this.buttonDec);
            this.Controls.Add(this.buttonInc);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.comboBoxWithHeadlineNames);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FabricateNumberingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #region  public 编辑后的管路系统名.
        /// <summary>
        /// Returns the same Systematics object that was passed in, now carrying the flags and
        /// numbers changed by this dialog.
        /// </summary>
        public Systematics EditedSystematics
        {
            get
            {
                return systematics;
            }
        }
        #endregion

        #region public 编辑中的管路系统名.
        /// <summary>
        /// Null when nothing is selected, which happens whenever the combo box is empty.
        /// </summary>
        public Systematic CurrentSystematic
        {
            get
            {
                if (comboBoxWithHeadlineNames.SelectedIndex >= 0)
                    return comboBoxWithHeadlineNames.Items[comboBoxWithHeadlineNames.SelectedIndex] as Systematic;
                else
                    return null;
            }
        }
        #endregion

        #region public SetName(string name) 设置编辑管路系统名.
        /// <summary>
        /// 设置编辑管路系统名.
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            // Selects the first entry whose ToString equals the name; with no match the current
            // selection stays as it was.
            for (int i = 0; i < comboBoxWithHeadlineNames.Items.Count; i++)
            {
                if (comboBoxWithHeadlineNames.Items[i].ToString() == name)
                {
                    comboBoxWithHeadlineNames.SelectedIndex = i;
                    break;
                }
            }
        }
        #endregion

        #region private void SetNames() 读取管路系统名.
        /// <summary>
        /// 读取管路系统名.
        /// </summary>
        private void SetNames()
        {
            // Rebuilds the combo box from scratch, so deleted or renamed systems disappear or show
            // their new text.
            this.comboBoxWithHeadlineNames.Items.Clear();
            if (systematics != null)
            {
                // Systems with DeleteFlag set are hidden, so a system deleted with buttonDelSys
                // vanishes from the list.
                foreach (Systematic systematic in systematics.SystematicsDic.Values)
                    if (!systematic.DeleteFlag)
                        this.comboBoxWithHeadlineNames.Items.Add(systematic);

                // Setting index 0 raises SelectedIndexChanged, which fills the grid through
                // SetList.
                if (this.comboBoxWithHeadlineNames.Items.Count > 0)
                    this.comboBoxWithHeadlineNames.SelectedIndex = 0;
                else
                {
                    // With no system left there is no index change to raise the event, so SetList
                    // is called directly to empty the grid.
                    this.comboBoxWithHeadlineNames.Text = "";
                    SetList();
                }
            }
            // Runs even when systematics is null, so an empty dialog has all editing controls
            // disabled.
            this.UpdateEnableFromComboBox();
        }
        #endregion

        #region int SetList() 设置风管编辑表.
        /// <summary>
        /// Clears the grid, then refills it for the selected system; always returns 0.
        /// </summary>
        int SetList()
        {
            this.dataGridView.Rows.Clear();
            if (this.comboBoxWithHeadlineNames.SelectedIndex >= 0)
            {
                // The flag on the whole collection, not on the selected system, picks the row
                // builder.
                if (systematics.IsSpiralDuct == true)
                    SetList_ForSpiralDuct();
                else
                    SetList_ForPipe();
            }
            return 0;
        }
        #endregion

        #region int SetList_ForSpiralDuct() 设置螺旋风管编辑表.
        /// <summary>
        /// The selected item must be a SystematicForSpiralDuct; if the cast fails the grid stays
        /// empty.
        /// </summary>
        int SetList_ForSpiralDuct()
        {
            SystematicForSpiralDuct systematic = this.comboBoxWithHeadlineNames.Items[this.comboBoxWithHeadlineNames.SelectedIndex] as SystematicForSpiralDuct;
            if (systematic != null)
            {
                foreach (SystematicPipeForSpiralDuct pipe in systematic.Pipes)
                {
                    // Lists only pipes whose Delete flag is not set.
                    if (!pipe.Delete == true)
                    {
                        short number = pipe.Number;
                        // Unlike the plain-pipe list, pipes with a negative number get no row here
                        // at all.
                        if (number >= 0)
                        {
                            string beforeName = pipe.Data.BeforeJoint.Name;
                            string nextName = pipe.Data.NextJoint.Name;

                            // The number goes in as a boxed short, which the handlers later unbox
                            // with a (short) cast; the length is passed through Calc.RoundUp with
                            // 0 digits before display.
                            int y = this.dataGridView.Rows.Add(number, ValleLia.Math.Calc.RoundUp(pipe.Data.Pipe.LengthRealLines, 0), beforeName, nextName, pipe.Count);
                            // The Tag is how buttonDel_Click finds the pipe behind a selected row.
                            this.dataGridView.Rows[y].Tag = pipe;
                        }
                    }
                }
            }
            return 0;
        }
        #endregion

        #region int SetList_ForPipe() 设置管编辑表.
        /// <summary>
        /// Same layout as the spiral-duct list, but pipes with a negative number are still shown,
        /// with an empty number cell.
        /// </summary>
        int SetList_ForPipe()
        {
            Systematic systematic = this.comboBoxWithHeadlineNames.Items[this.comboBoxWithHeadlineNames.SelectedIndex] as Systematic;
            if (systematic != null)
            {
                foreach (SystematicPipe pipe in systematic.Pipes)
                {
                    if (!pipe.Delete == true)
                    {
                        int row;
                        short number = pipe.Number;
                        if (number >= 0)
                        {
                            string beforeName = pipe.Data.BeforeJoint.Name;
                            string nextName = pipe.Data.NextJoint.Name;

                            row = this.dataGridView.Rows.Add(number, ValleLia.Math.Calc.RoundUp(pipe.Data.Pipe.LengthRealLines, 0), beforeName, nextName, pipe.Count);
                        }
                        else
                        {
                            // The empty string in the number cell makes the Inc, Dec and enable
                            // checks skip this row, since they only collect rows with non-empty
                            // numbers.
                            row = this.dataGridView.Rows.Add("", ValleLia.Math.Calc.RoundUp(pipe.Data.Pipe.LengthRealLines, 0), pipe.Data.BeforeJoint.Name, pipe.Data.NextJoint.Name, pipe.Count);
                        }
                        this.dataGridView.Rows[row].Tag = pipe;
                    }
                }
            }
            return 0;
        }
        #endregion

        #region private void UpdateEnableFromComboBox() 根据风管施工号选择情况,切换可用性.
        /// <summary>
        /// 根据风管施工号选择情况,切换可用性.
        /// </summary>
        private void UpdateEnableFromComboBox()
        {
            // Every editing control depends only on whether any system is listed;
            // UpdateEnableFromDataGridView later narrows the Delete, Inc and Dec buttons to the
            // row selection.
            bool enable = this.comboBoxWithHeadlineNames.Items.Count == 0 ? false : true;

            this.comboBoxWithHeadlineNames.Enabled = enable;
            this.buttonChangeName.Enabled = enable;
            this.buttonDelSys.Enabled = enable;
            this.buttonDec.Enabled = enable;
            this.buttonInc.Enabled = enable;
            this.buttonDel.Enabled = enable;
            this.dataGridView.Enabled = enable;
        }
        #endregion

        #region private void UpdateEnableFromDataGridView() 根据风管施工号的选择情况,切换风管施工号变更按键的可用性.
        /// <summary>
        /// 根据风管施工号的选择情况,切换风管施工号变更按键的可用性.
        /// </summary>
        private void UpdateEnableFromDataGridView()
        {
            // With no selected cells, Delete, Inc and Dec are all disabled.
            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count != 0)
            {
                buttonDel.Enabled = true;
                Systematic systematic = this.CurrentSystematic;
                if (systematic == null)
                {
                    buttonDel.Enabled = false;
                    this.buttonInc.Enabled = false;
                    this.buttonDec.Enabled = false;
                }
                else
                {
                    // Two independent clones let the +1 and -1 moves be tested without touching
                    // the real pipes.
                    Systematic tmpInc = systematic.Clone();
                    Systematic tmpDec = systematic.Clone();
                    List<short> systemmticNumbers = new List<short>();
                    // With full-row selection each row yields several cells, so numbers are
                    // collected once each; rows with an empty number cell are skipped.
                    foreach (DataGridViewTextBoxCell cell in this.dataGridView.SelectedCells)
                    {
                        if (!string.IsNullOrEmpty(this.dataGridView[0, cell.RowIndex].Value.ToString()))
                        {
                            // The unbox only works because SetList stored the number as a short.
                            short s = (short)this.dataGridView[0, cell.RowIndex].Value;
                            if (systemmticNumbers.Contains(s) == false)
                                systemmticNumbers.Add(s);
                        }
                    }
                    bool checkNeg = false;
                    // For each selected number the clone's pipe is looked up through the clone's
                    // indexer with that number; one clone gets the number lowered and the other
                    // raised.
                    for (int i = 0; i < systemmticNumbers.Count; i++)
                    {
                        SystematicPipe? pipe;
                        pipe = tmpDec[systemmticNumbers[i]] as SystematicPipe;

                        short number = (short)((SystematicPipe)pipe).Number;
                        --number;
                        ((SystematicPipe)pipe).Number = number;
                        // A number that would go below zero is clamped to 0 and remembered; for
                        // example, selecting numbers 0 and 3 gives 0 and 2 in tmpDec and sets
                        // checkNeg.
                        if (number < 0)
                        {
                            checkNeg = true;
                            ((SystematicPipe)pipe).Number = 0;
                        }
                        pipe = tmpInc[systemmticNumbers[i]] as SystematicPipe;
                        ++((SystematicPipe)pipe).Number;
                    }
                    // Inc is enabled exactly when the raised clone passes CheckNumberOverlap.
                    this.buttonInc.Enabled = tmpInc.CheckNumberOverlap();
                    // Any selected number at 0 disables Dec outright, whatever the overlap check
                    // on tmpDec would say.
                    if (checkNeg == true)
                        this.buttonDec.Enabled = false;
                    else
                        this.buttonDec.Enabled = tmpDec.CheckNumberOverlap();
                }
            }
            else
            {
                buttonDel.Enabled = false;
                this.buttonInc.Enabled = false;
                this.buttonDec.Enabled = false;
            }
        }
        #endregion

        #region private void UpdateSystematicNumberForSpiralDuct(SystematicPipeForSpiralDuct pipe, short systematicNumber, short updateNumber) 设置螺旋管系统编号.
        /// <summary>
        /// 设置螺旋管系统编号.
        /// </summary>
        /// <param name="pipe">系统.</param>
        /// <param name="systematicNumber">设置前的管路编号.</param>
        /// <param name="updateNumber">设置后的管路编号.</param>
        private void UpdateSystematicNumberForSpiralDuct(SystematicPipeForSpiralDuct pipe, short systematicNumber, short updateNumber)
        {
            // Collects the IDs of every joint renumbered below, so that pipes numbered -1 attached
            // to those joints can be matched afterwards.
            UInt32Collection updatedIDs = new UInt32Collection();

            foreach (FabricateDataForSpiralDuct data in pipe.IDs.Values)
            {
                // A joint is renumbered only if its ID is not 0 and it still carries the old
                // number; joints already holding another number are left alone.
                if (data.BeforeJointForSpiralDuct.ID != 0 && data.BeforeJointForSpiralDuct.SystematicNumber == systematicNumber)
                {
                    data.BeforeJointForSpiralDuct.SystematicNumber = updateNumber;
                    if (updatedIDs.Contains(data.BeforeJointForSpiralDuct.ID) == false)
                    {
                        updatedIDs.Add(data.BeforeJointForSpiralDuct.ID);
                    }
                    // Joints listed in OverJoints receive the new number unconditionally, without
                    // the old-number check; entries that are not FabricateJointForSpiralDuct are
                    // skipped.
                    if (data.BeforeJointForSpiralDuct.OverJoints != null)
                    {
                        for (int j = 0; j < data.BeforeJointForSpiralDuct.OverJoints.Count; j++)
                        {
                            FabricateJointForSpiralDuct? overJoint = data.BeforeJointForSpiralDuct.OverJoints[j] as FabricateJointForSpiralDuct;
                            if (overJoint != null)
                            {
                                overJoint.SystematicNumber = updateNumber;
                                if (updatedIDs.Contains(overJoint.ID) == false)
                                {
                                    updatedIDs.Add(overJoint.ID);
                                }
                            }
                        }
                    }
                }
                // Same rule applied to the joint at the other end of each piece of fabrication
                // data.
                if (data.NextJointForSpiralDuct.ID != 0 && data.NextJointForSpiralDuct.SystematicNumber == systematicNumber)
                {
                    data.NextJointForSpiralDuct.SystematicNumber = updateNumber;
                    if (updatedIDs.Contains(data.NextJointForSpiralDuct.ID) == false)
                    {
                        updatedIDs.Add(data.NextJointForSpiralDuct.ID);
                    }
                    if (data.NextJointForSpiralDuct.OverJoints != null)
                    {
                        for (int j = 0; j < data.NextJointForSpiralDuct.OverJoints.Count; j++)
                        {
                            FabricateJointForSpiralDuct? overJoint
                        = data.NextJointForSpiralDuct.OverJoints[j] as FabricateJointForSpiralDuct;
                            if (overJoint != null)
                            {
                                overJoint.SystematicNumber = updateNumber;
                                if (updatedIDs.Contains(overJoint.ID) == false)
                                {
                                    updatedIDs.Add(overJoint.ID);
                                }
                            }
                        }
                    }
                }
            }
            // The second pass scans the pipes of the selected system, not just the pipe passed in.
            Systematic systematic = this.CurrentSystematic;

            for (int i = 0; i < systematic.Pipes.Count; i++)
            {
                // Only pipes numbered -1 are examined: if their before joint is one renumbered
                // above, that joint gets the new number and the pipe is flagged for update.
                switch (systematic.Pipes[i].Number)
                {
                    case -1:
                        FabricateJointForSpiralDuct? jointForSpiralDuct = systematic.Pipes[i].Data.BeforeJoint as FabricateJointForSpiralDuct;
                        if (jointForSpiralDuct != null && updatedIDs.Contains(jointForSpiralDuct.ID))
                        {
                            jointForSpiralDuct.SystematicNumber = updateNumber;
                            systematic.Pipes[i].Update = true;
                        }
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Each change of system rebuilds the grid for the newly selected one.
        /// </summary>
        private void comboBoxWithHeadlineNames_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetList();
        }

        /// <summary>
        /// Marks the pipes behind the selected rows as deleted and keeps the scroll position across
        /// the grid rebuild.
        /// </summary>
        private void buttonDel_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
            {
                // Saved before SetList clears the rows, so the view does not jump back to the top.
                int displayedRowIndex = this.dataGridView.FirstDisplayedScrollingRowIndex;

                // Goes by selected cells, so with full-row selection the same pipe is flagged once
                // per cell; setting the flags again has no further effect.
                for (int index = 0; index < this.dataGridView.SelectedCells.Count; index++)
                {
                    SystematicPipe? pipe = this.dataGridView.Rows[this.dataGridView.SelectedCells[index].RowIndex].Tag as SystematicPipe;
                    if (pipe != null)
                    {
                        pipe.Delete = true;
                        pipe.Update = true;
                        // For spiral ducts, pipes numbered -1 whose before joint has a non-zero ID
                        // and carries the deleted pipe's number are deleted along with it.
                        if (systematics.IsSpiralDuct == true)
                        {
                            Systematic? systematic = this.CurrentSystematic;
                            for (int i = 0; i < systematic.Pipes.Count; i++)
                            {
                                switch (systematic.Pipes[i].Number)
                                {
                                    case -1:
                                        FabricateJointForSpiralDuct? jointForSpiralDuct = systematic.Pipes[i].Data.BeforeJoint as FabricateJointForSpiralDuct;
                                        if (jointForSpiralDuct != null && jointForSpiralDuct.ID != 0 && jointForSpiralDuct.SystematicNumber == pipe.Number)
                                        {
                                            systematic.Pipes[i].Delete = true;
                                            systematic.Pipes[i].Update = true;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                // Deleted pipes drop out of the rebuilt grid because both list builders skip pipes
                // with Delete set.
                SetList();
                // The saved index is restored only if the shorter grid still has that many rows.
                if (displayedRowIndex >= 0 && displayedRowIndex < this.dataGridView.RowCount)
                {
                    this.dataGridView.FirstDisplayedScrollingRowIndex = displayedRowIndex;
                }
            }
        }

        private void buttonChangeName_Click(object sender, EventArgs e)
        {
            Systematic systematic = this.CurrentSystematic;
            if (systematic != null)
            {

                // The name dialog receives systematics.GetOrder() together with the current name.
                FabricateNumberingSetNameDialog dlg = new FabricateNumberingSetNameDialog(systematics.GetOrder(), systematic.Name);
                if (ModalDialog.Show(dlg, this) == DialogResult.OK)
                {
                    int selectedIndex = this.comboBoxWithHeadlineNames.SelectedIndex;
                    // Renames by the old name, then flags every part of the system for update.
                    systematics.Rename(systematic.Name, dlg.SystematicName);
                    systematic.SetUpdateAll();

                    // SetNames resets the selection to index 0, so the previous index is restored
                    // afterwards; if it differs this raises SelectedIndexChanged and refreshes the
                    // grid again.
                    SetNames();
                    this.comboBoxWithHeadlineNames.SelectedIndex = selectedIndex;
                }

            }
        }

        /// <summary>
        /// Raises the number of every selected numbered row by one. For example, selecting rows
        /// numbered 4 and 7 makes them 5 and 8 if CheckNumberOverlap accepts the result on the
        /// clone.
        /// </summary>
        private void buttonInc_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
            {
                Systematic? systematic = this.CurrentSystematic;

                if (systematic != null)
                {
                    // All changes are first applied to this clone; the real system is modified
                    // only if the clone passes the overlap check.
                    Systematic tmpSystematic = systematic.Clone();

                    //获取选择的编号.
                    List<short> systemmticNumbers = new List<short>();
                    // Distinct numbers of the selected rows, skipping rows with an empty number
                    // cell; the (short) unbox relies on SetList storing shorts.
                    foreach (DataGridViewTextBoxCell cell in this.dataGridView.SelectedCells)
                    {
                        if (!string.IsNullOrEmpty(this.dataGridView[0, cell.RowIndex].Value.ToString()))
                        {
                            short s = (short)this.dataGridView[0, cell.RowIndex].Value;
                            if (systemmticNumbers.Contains(s) == false)
                                systemmticNumbers.Add(s);
                        }
                    }
                    for (int i = 0; i < systemmticNumbers.Count; i++)
                        ++tmpSystematic[systemmticNumbers[i]].Number;

                    //检查重复编号.
                    if (tmpSystematic.CheckNumberOverlap() == false)
                        ValleLia.Application.MessageBox.ShowError("编号已被使用，无法修改。");
                    else
                    {
                        // Applies the same +1 to the real pipes, found through the system's
                        // indexer by their old numbers.
                        for (int i = 0; i < systemmticNumbers.Count; i++)
                        {
                            SystematicPipe pipe = systematic[systemmticNumbers[i]] as SystematicPipe;

                            // A pipe numbered -1 is left unchanged.
                            switch (pipe.Number)
                            {
                                case -1:
                                    break;
                                default:
                                    {
                                        short number = pipe.Number;

                                        pipe.Update = true;
                                        pipe.Number = (short)(number + 1);

                                        if (systematics.IsSpiralDuct == true)
                                        {
                                            SystematicPipeForSpiralDuct? systematicPipeForSpiralDuct
                                        = pipe as SystematicPipeForSpiralDuct;
                                            if (systematicPipeForSpiralDuct != null)
                                            {
                                                // The old number is passed so that only joints still
                                                // carrying it are moved to the new number.
                                                UpdateSystematicNumberForSpiralDuct(systematicPipeForSpiralDuct, number, pipe.Number);
                                            }
                                        }
                                        break;
                                    }
                            }
                        }

                        // Rebuilding the grid drops the old selection, which is restored by number
                        // below.
                        SetList();

                        //更新选择行.
                        this.dataGridView.ClearSelection();
                        // Rows with an empty number cell are skipped; the rest are selected when
                        // their new number minus one was selected, so in the example above the
                        // rows now showing 5 and 8 become selected.
                        foreach (DataGridViewRow row in this.dataGridView.Rows)
                        {
                            if (row.Cells.Count == 0 || row.Cells[0] == null || row.Cells[0].Value == null || string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
                                continue;

                            short s = (short)row.Cells[0].Value;

                            if (systemmticNumbers.Contains((short)(s - 1)))
                                row.Selected = true;
                        }

                        //滚动表格.
                        if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
                        {
                            // Starts at Rows.Count as a sentinel and takes the lowest selected row
                            // index, which is then scrolled to the top of the view.
                            int rowindex = this.dataGridView.Rows.Count;
                            foreach (DataGridViewTextBoxCell cell in this.dataGridView.SelectedCells)
                            {
                                if (cell.RowIndex < rowindex)
                                    rowindex = cell.RowIndex;
                            }
                            if (rowindex >= 0 && rowindex < this.dataGridView.RowCount)
                            {
                                this.dataGridView.FirstDisplayedScrollingRowIndex = rowindex;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors buttonInc_Click with -1, except that results below zero are clamped to 0 on both
        /// the clone and the real pipes.
        /// </summary>
        private void buttonDec_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
            {
                Systematic? systematic = this.CurrentSystematic;
                if (systematic != null)
                {
                    Systematic tmpSystematic = systematic.Clone();

                    List<short> systemmticNumbers = new List<short>();
                    foreach (DataGridViewTextBoxCell cell in this.dataGridView.SelectedCells)
                    {
                        if (!string.IsNullOrEmpty(this.dataGridView[0, cell.RowIndex].Value.ToString()))
                        {
                            short s = (short)this.dataGridView[0, cell.RowIndex].Value;
                            if (systemmticNumbers.Contains(s) == false)
                                systemmticNumbers.Add(s);
                        }
                    }
                    for (int i = 0; i < systemmticNumbers.Count; i++)
                    {
                        SystematicPipe pipe;

                        pipe = tmpSystematic[systemmticNumbers[i]] as SystematicPipe;

                        short number = (short)(pipe.Number);
                        --number;

                        pipe.Number = number;
                        // Clamping means two pipes numbered 0 and 1 would both end at 0, which the
                        // overlap check then has to catch.
                        if (number < 0)
                            pipe.Number = 0;
                    }

                    //检查重复编号.
                    if (tmpSystematic.CheckNumberOverlap() == false)
                        ValleLia.Application.MessageBox.ShowError("编号已被使用或为负数，无法修改。");
                    else
                    {
                        // Applies the lowered number to the real pipes only after the clone passed
                        // the overlap check.
                        for (int i = 0; i < systemmticNumbers.Count; i++)
                        {
                            SystematicPipe? pipe = systematic[systemmticNumbers[i]] as SystematicPipe;

                            switch (pipe.Number)
                            {
                                case -1:
                                    break;
                                default:
                                    // The number before the change is kept for the joint update,
                                    // because pipe.Number is overwritten just below.
                                    short systematicNumber = pipe.Number;

                                    pipe.Update = true;
                                    short number = (short)(pipe.Number - 1);
                                    pipe.Number = number;
                                    if (number < 0)
                                        pipe.Number = 0;

                                    if (systematics.IsSpiralDuct == true)
                                    {
                                        SystematicPipeForSpiralDuct? systematicPipeForSpiralDuct
                                         = pipe as SystematicPipeForSpiralDuct;
                                        if (systematicPipeForSpiralDuct != null)
                                        {
                                            UpdateSystematicNumberForSpiralDuct(systematicPipeForSpiralDuct, systematicNumber, pipe.Number);
                                        }
                                    }

                                    break;
                            }
                        }

                        SetList();

                        //更新选择行.
                        this.dataGridView.ClearSelection();
                        foreach (DataGridViewRow row in this.dataGridView.Rows)
                        {

                            if (row.Cells.Count == 0 || row.Cells[0] == null || row.Cells[0].Value == null || string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
                                continue;

                            short s = (short)row.Cells[0].Value;

                            // A row is reselected when its new number plus one was among the
                            // selected numbers, for example 5 and 8 after lowering 6 and 9.
                            if (systemmticNumbers.Contains((short)(s + 1)))
                                row.Selected = true;
                        }

                        //滚动表格.
                        if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
                        {
                            int rowindex = this.dataGridView.Rows.Count;
                            foreach (DataGridViewTextBoxCell cell in this.dataGridView.SelectedCells)
                            {
                                if (cell.RowIndex < rowindex)
                                    rowindex = cell.RowIndex;
                            }
                            if (rowindex >= 0 && rowindex < this.dataGridView.RowCount)
                            {
                                this.dataGridView.FirstDisplayedScrollingRowIndex = rowindex;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After a Yes confirmation the whole system is only flagged as deleted and updated, not
        /// removed from the collection.
        /// </summary>
        private void buttonDelSys_Click(object sender, EventArgs e)
        {
            Systematic systematic = this.CurrentSystematic;
            if (systematic != null)
            {
                if (ValleLia.Application.MessageBox.ShowInformationYesNo($@"是否要完全删除[{systematic.Name}]系统？", @"删除") == DialogResult.Yes)
                {
                    systematic.DeleteFlag = true;
                    systematic.Update = true;
                    // Reloading hides the flagged system and selects the first remaining one, or
                    // empties the grid and disables the controls when none is left.
                    SetNames();
                }
            }

        }

        /// <summary>
        /// Each selection change re-runs the trial +1 and -1 checks on clones, so Inc and Dec are
        /// enabled only when the move would be accepted.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            UpdateEnableFromDataGridView();
        }
    }
}
