/*
 * Holds the targets of the end check: which unconnected ends to report (pipes, joints, equipment),
 * which pairings to test as a bit mask, and which drawings to search for partners, current and
 * external. The check boxes are built in a loop that stacks them down the panel, and every check
 * box shares one handler that saves the whole set to Parameters. External drawings left out of the
 * search are kept only in a set of IDs. A drop-down dialog fills that set, and the command reads
 * it through IsExcludeExternalID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 端部チェックの検査対象パネル: 未接続として知らせる端部 (配管/継手/機器)、
    /// 接続を調べる組み合わせ (FacilityEntity.IsContainerConnectedEntityCombination のビット:
    /// 1 配管-配管、2 配管-継手、4 配管-機器、8 継手-継手、16 継手-機器)、
    /// 相手を探す図面 (現在の図面/外部参照図面、除く外部参照図面)。指定は Parameters に残す。
    /// </summary>
    public class ConnectInspectTargetPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private const string KEY = "CmdPanel.Drawing.ConnectInspectTargetPanel.";
        /// <summary>
        /// Order matters: index i of this array, index i of checkBoxCombinations and bit 1 &lt;&lt;
        /// i must line up. So the first name maps to 1, the second to 2, and so on up to 16 for the
        /// fifth.
        /// </summary>
        private static readonly string[] combinationNames = { "配管-配管", "配管-継手", "配管-機器", "継手-継手", "継手-機器" };

        private System.Windows.Forms.CheckBox checkBoxUnconnectedRoute;
        private System.Windows.Forms.CheckBox checkBoxUnconnectedJoint;
        private System.Windows.Forms.CheckBox checkBoxUnconnectedEquipment;
        private System.Windows.Forms.CheckBox[] checkBoxCombinations;
        private System.Windows.Forms.CheckBox checkBoxCurrentDrawing;
        private System.Windows.Forms.CheckBox checkBoxExternalDrawing;
        private System.Windows.Forms.Button buttonExternalDrawing;
        private System.ComponentModel.Container components = null;
        private Command command;
        /// <summary>
        /// Starts empty, so no external drawing is excluded until the dialog returns a set.
        /// </summary>
        private HashSet<uint> excludeExternalIDs = new HashSet<uint>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="command">このパネルを使うコマンド (外部参照図面の一覧に使う)</param>
        public ConnectInspectTargetPanel(Command command)
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "検査対象";
            this.command = command;

            var parameters = ValleLia.Application.Parameters;
            this.checkBoxUnconnectedRoute.Checked = parameters.GetBoolean(KEY + "UnconnectedRoute", true);
            this.checkBoxUnconnectedJoint.Checked = parameters.GetBoolean(KEY + "UnconnectedJoint", true);
            this.checkBoxUnconnectedEquipment.Checked = parameters.GetBoolean(KEY + "UnconnectedEquipment", true);
            // The default 31 sets bits 0 to 4, which checks all five pairings; a stored 5 (1 + 4)
            // checks only the first and third.
            int combinationBits = parameters.GetInt32(KEY + "CombinationFlag", 31);
            for (int i = 0; i < this.checkBoxCombinations.Length; i++)
            {
                this.checkBoxCombinations[i].Checked = (combinationBits & (1 << i)) != 0;
            }
            this.checkBoxCurrentDrawing.Checked = parameters.GetBoolean(KEY + "CurrentDrawing", true);
            this.checkBoxExternalDrawing.Checked = parameters.GetBoolean(KEY + "ExternalDrawing", false);
            // The button follows the external-drawing box here once, and afterwards through
            // checkBoxExternalDrawing_CheckedChanged.
            this.buttonExternalDrawing.Enabled = this.checkBoxExternalDrawing.Checked;
        }

        private void InitializeComponent()
        {
            this.checkBoxUnconnectedRoute = new System.Windows.Forms.CheckBox();
            this.checkBoxUnconnectedJoint = new System.Windows.Forms.CheckBox();
            this.checkBoxUnconnectedEquipment = new System.Windows.Forms.CheckBox();
            this.checkBoxCombinations = new System.Windows.Forms.CheckBox[combinationNames.Length];
            this.checkBoxCurrentDrawing = new System.Windows.Forms.CheckBox();
            this.checkBoxExternalDrawing = new System.Windows.Forms.CheckBox();
            this.buttonExternalDrawing = new System.Windows.Forms.Button();
            this.SuspendLayout();

            int y = 6;
            SetupCheckBox(this.checkBoxUnconnectedRoute, "checkBoxUnconnectedRoute", "未接続の配管", ref y);
            SetupCheckBox(this.checkBoxUnconnectedJoint, "checkBoxUnconnectedJoint", "未接続の継手", ref y);
            SetupCheckBox(this.checkBoxUnconnectedEquipment, "checkBoxUnconnectedEquipment", "未接続の機器", ref y);
            y += 6;
            for (int i = 0; i < combinationNames.Length; i++)
            {
                this.checkBoxCombinations[i] = new System.Windows.Forms.CheckBox();
                SetupCheckBox(this.checkBoxCombinations[i], "checkBoxCombination" + i, combinationNames[i], ref y);
            }
            y += 6;
            SetupCheckBox(this.checkBoxCurrentDrawing, "checkBoxCurrentDrawing", "現在の図面", ref y);
            SetupCheckBox(this.checkBoxExternalDrawing, "checkBoxExternalDrawing", "外部参照図面", ref y);
            this.checkBoxExternalDrawing.CheckedChanged += new System.EventHandler(this.checkBoxExternalDrawing_CheckedChanged);
            // 
            // buttonExternalDrawing
            // 
            this.buttonExternalDrawing.Location = new System.Drawing.Point(24, y);
            this.buttonExternalDrawing.Name = "buttonExternalDrawing";
            this.buttonExternalDrawing.Size = new System.Drawing.Size(150, 24);
            this.buttonExternalDrawing.Text = "対象の外部参照図面...";
            this.buttonExternalDrawing.UseVisualStyleBackColor = true;
            this.buttonExternalDrawing.Click += new System.EventHandler(this.buttonExternalDrawing_Click);
            this.Controls.Add(this.buttonExternalDrawing);
            y += 30;
            // 
            // ConnectInspectTargetPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ConnectInspectTargetPanel";
            this.Size = new System.Drawing.Size(200, y);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Places the box at the left edge at height y, hooks it to the shared save handler, adds
        /// it to the panel and advances y by 22, so each call stacks the next box below the last
        /// one.
        /// </summary>
        private void SetupCheckBox(System.Windows.Forms.CheckBox checkBox, string name, string text, ref int y)
        {
            checkBox.AutoSize = true;
            checkBox.Location = new System.Drawing.Point(8, y);
            checkBox.Name = name;
            checkBox.Text = text;
            checkBox.UseVisualStyleBackColor = true;
            checkBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            this.Controls.Add(checkBox);
            y += 22;
        }

        /// <summary>未接続の配管の端部を知らせる場合に true</summary>
        public bool UnconnectedRoute { get { return this.checkBoxUnconnectedRoute.Checked; } }

        /// <summary>未接続の継手の端部を知らせる場合に true</summary>
        public bool UnconnectedJoint { get { return this.checkBoxUnconnectedJoint.Checked; } }

        /// <summary>未接続の機器の端部を知らせる場合に true</summary>
        public bool UnconnectedEquipment { get { return this.checkBoxUnconnectedEquipment.Checked; } }

        /// <summary>接続を調べる組み合わせのビット</summary>
        public ushort CombinationFlag
        {
            // Rebuilds the mask from the boxes on every read. With the first and fourth boxes
            // checked it returns 1 | 8 = 9, and with none checked it returns 0.
            get
            {
                ushort combinationBits = 0;
                for (int i = 0; i < this.checkBoxCombinations.Length; i++)
                {
                    if (this.checkBoxCombinations[i].Checked)
                    {
                        combinationBits |= (ushort)(1 << i);
                    }
                }
                return combinationBits;
            }
        }

        /// <summary>現在の図面から相手を探す場合に true</summary>
        public bool CurrentDrawing { get { return this.checkBoxCurrentDrawing.Checked; } }

        /// <summary>外部参照図面から相手を探す場合に true</summary>
        public bool ExternalDrawing { get { return this.checkBoxExternalDrawing.Checked; } }

        /// <summary>
        /// 対象から外した外部参照図面なら true
        /// </summary>
        public bool IsExcludeExternalID(uint externalID)
        {
            return this.excludeExternalIDs.Contains(externalID);
        }

        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            var parameters = ValleLia.Application.Parameters;
            parameters.set_Boolean(KEY + "UnconnectedRoute", this.UnconnectedRoute);
            parameters.set_Boolean(KEY + "UnconnectedJoint", this.UnconnectedJoint);
            parameters.set_Boolean(KEY + "UnconnectedEquipment", this.UnconnectedEquipment);
            // The ushort mask widens to int without loss, matching the int that the constructor
            // reads.
            parameters.set_Int32(KEY + "CombinationFlag", this.CombinationFlag);
            parameters.set_Boolean(KEY + "CurrentDrawing", this.CurrentDrawing);
            parameters.set_Boolean(KEY + "ExternalDrawing", this.ExternalDrawing);
        }

        private void checkBoxExternalDrawing_CheckedChanged(object sender, EventArgs e)
        {
            this.buttonExternalDrawing.Enabled = this.checkBoxExternalDrawing.Checked;
        }

        /// <summary>
        /// 外部参照図面の一覧で、対象にする図面を選ぶ
        /// </summary>
        private void buttonExternalDrawing_Click(object sender, EventArgs e)
        {
            // The dialog is seeded with the current set and opened just below the button. When it
            // closes, its set replaces the field, and the using block then disposes it.
            using (ConnectInspectExternalDrawingDropDown dropDown = new ConnectInspectExternalDrawingDropDown(this.command))
            {
                dropDown.SetExcludeExternalIDs(this.excludeExternalIDs);
                dropDown.StartPosition = FormStartPosition.Manual;
                dropDown.Location = this.buttonExternalDrawing.PointToScreen(new System.Drawing.Point(0, this.buttonExternalDrawing.Height));
                dropDown.ShowDialog(this);
                this.excludeExternalIDs = dropDown.GetExcludeExternalIDs();
            }
            // Keeps this panel reachable until the dialog has closed and its result is stored.
            GC.KeepAlive(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
