/*
 * Holds the settings for drawing several lines at once: how many, their spacing, their alignment,
 * how their ends are shaped and two circle radii. Every public property reads or writes its child
 * control directly, so the controls are the only store of state. AcquireParameters and
 * UpdateParameters load and save these values, together with the list of spacings the user has
 * entered. A panel passed to InitContextPanel becomes a linked panel: from then on, each edit made
 * here is copied onto it. Every edit raises PanelChanged, on this panel or, for alignment clicks,
 * on the linked panel.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    public partial class MultilineCreatePanel : UserControl, ICommandChildPanel
    {
        public enum EdgeType
        {
            Edge,
            CircleRad,
            CircleCen
        }

        public enum Alignment
        {
            Left,
            Center,
            Right
        }

    
        /// <summary>
        /// If any setup step throws, the partly built control is disposed before the exception is
        /// rethrown unchanged by the bare throw.
        /// </summary>
        public MultilineCreatePanel()
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                                
                this.Text = "作図方法";

                this.histories = new List<double>();
                // Offers line counts 1 to 10; other counts can still be typed, and LineCount only
                // raises values below 1.
                for (int i = 0; i < 10; i++)
                {
                    this.comboBoxNum.Items.Add(i + 1);
                }

            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Spacings entered so far, in the order they were last used, with the most recent at the
        /// end and no exact duplicate kept.
        /// </summary>
        protected List<double> histories;

        /// <summary>
        /// Raised after any edit to a control, so the owner can redraw or re-read the settings.
        /// </summary>
        public event EventHandler PanelChanged;


        /// <summary>
        /// Moves an existing value to the end, or appends a new one, then rebuilds the drop-down
        /// from scratch. For example, histories [500, 300] plus 500 becomes [300, 500], and the
        /// items are listed 500, 300. Matching uses exact double equality, so 300.0 and 300.0000001
        /// are kept as two entries.
        /// </summary>
        public void AddHistory(double line_range)
        {
            if (this.histories.Contains(line_range))
            {
                    this.histories.Remove(line_range);
            }
            this.histories.Add(line_range); 

            // Saved before the items are cleared and written back afterwards, so the spacing on
            // display stays the same through the rebuild.
            double d = this.comboBoxRange.ValueDouble;
            this.comboBoxRange.Items.Clear();
            List<double> list = new List<double>();  //降順に並び変える
            list.AddRange(this.histories);
            list.Sort();
            list.Reverse();
            foreach(double value in list)
            {
                this.comboBoxRange.Items.Add(value);
            }

            this.comboBoxRange.ValueDouble = d;
        }

        /// <summary>
        /// Adds the spacing currently shown to the history list.
        /// </summary>
        public void LineRangeUpdate()
        {
            this.AddHistory(this.LineRange);
        }

        /// <summary>
        /// The values are copied while contextRibbon is still null, so the change handlers that
        /// these assignments fire do not write back into the source panel. Range items are appended
        /// without clearing, and each item is cast to double.
        /// </summary>
        public void InitContextPanel(MultilineCreatePanel control)
        {
            this.LineCount = control.LineCount;
            this.LineRange = control.LineRange;
            this.LineAlignment = control.LineAlignment;
            this.LineEdgeType = control.LineEdgeType;
            this.CircleCenRadius = control.CircleCenRadius;
            this.CircleRadRadius = control.CircleRadRadius;

            foreach (double d in control.comboBoxRange.Items)
            {
                this.comboBoxRange.Items.Add(d);
            }

            // Repositions the radio buttons and radius boxes into a compact layout, 180 by 138
            // before DpiHelper.ToDevice is applied, with layout suspended so the moves are applied
            // together.
            this.SuspendLayout();

            //ラジオボタンの位置
            this.radioButtonCircle1.Location = DpiHelper.ToDevice(new Point(5, 73));
            this.radioButtonCircle2.Location = DpiHelper.ToDevice(new Point(5, 95));
            this.radioButtonEdge.Location = DpiHelper.ToDevice(new Point(5, 117));

            //textbox位置
            this.textBoxWithHeadlineRadius1.Location = DpiHelper.ToDevice(new Point(66, 70));
            this.textBoxWithHeadlineRadius2.Location = DpiHelper.ToDevice(new Point(66, 92));

            this.label1.Location = DpiHelper.ToDevice(new Point(0, 68));

            this.label1.Size = DpiHelper.ToDevice(new Size(180, 1));
            this.Size = DpiHelper.ToDevice(new Size(180, 138));

            this.ResumeLayout(false);

            // Set last: from here on, every handler mirrors its change onto this panel.
            this.contextRibbon = control;
        }

        /// <summary>
        /// Each stored value is read with a default (3 lines, spacing 500, Center, Edge, radii
        /// 500). Setting the properties can fire the control handlers and so PanelChanged.
        /// </summary>
        virtual public void AcquireParameters()
        {
            this.LineCount = Parameters.GetInt16("CmdPanel.General.MultilineCreatePanel.LineCount", 3);
            this.LineRange = Parameters.GetDouble("CmdPanel.General.MultilineCreatePanel.LineRange", 500);
            this.LineAlignment = Parameters.GetEnum<Alignment>("CmdPanel.General.MultilineCreatePanel.LineAlignment", Alignment.Center);
            this.LineEdgeType = Parameters.GetEnum<EdgeType>("CmdPanel.General.MultilineCreatePanel.LineEdgeType", EdgeType.Edge);
            this.CircleRadRadius = Parameters.GetDouble("CmdPanel.General.MultilineCreatePanel.CircleRadRadius", 500);
            this.CircleCenRadius = Parameters.GetDouble("CmdPanel.General.MultilineCreatePanel.CircleCenRadius", 500);

            // Reads Range0 through Range9 in order and skips missing keys. Because
            // UpdateParameters writes oldest first, feeding them to AddHistory in this order
            // rebuilds the same recency order.
            for (int i = 0; i < 10; i++)
            {
                if (Parameters.ContainsKey("CmdPanel.General.MultilineCreatePanel.Range" + i))
                {
                    this.AddHistory(Parameters.GetDouble("CmdPanel.General.MultilineCreatePanel.Range" + i, 0));
                }
            }
        }

        /// <summary>
        /// Saves the values under the keys AcquireParameters reads; the spacing history goes to
        /// Range0 onwards, oldest first, at most ten.
        /// </summary>
        virtual public void UpdateParameters()
        {
            Parameters.set_Int16("CmdPanel.General.MultilineCreatePanel.LineCount", (short)this.LineCount);
            Parameters.set_Double("CmdPanel.General.MultilineCreatePanel.LineRange", this.LineRange);
            Parameters.SetValue("CmdPanel.General.MultilineCreatePanel.LineAlignment", this.LineAlignment);
            Parameters.SetValue("CmdPanel.General.MultilineCreatePanel.LineEdgeType", this.LineEdgeType);
            Parameters.set_Double("CmdPanel.General.MultilineCreatePanel.CircleRadRadius", this.CircleRadRadius);
            Parameters.set_Double("CmdPanel.General.MultilineCreatePanel.CircleCenRadius", this.CircleCenRadius);
            // Keeps only the newest ten entries. For example, with 12 entries, start is 2, and
            // entries 2 to 11 are written to Range0 to Range9.
            int start = System.Math.Max(0, this.histories.Count - 10);
            for (int i = start; i < this.histories.Count; i++)
            {
                Parameters.set_Double("CmdPanel.General.MultilineCreatePanel.Range" + (i - start), this.histories[i]);
            }
        }

        public int LineCount
        {
            get {
                // Any count below 1, such as 0 or a negative number, is reported as 1.
                if (this.comboBoxNum.ValueInteger < 1) return 1;
                return this.comboBoxNum.ValueInteger; 
            }
            set { this.comboBoxNum.ValueInteger = value; }
        }

        public double LineRange
        {
            get {
                return this.comboBoxRange.ValueDouble; 
            }
            set { this.comboBoxRange.ValueDouble = value; }
        }

        /// <summary>
        /// The getter falls back to Edge when no button is checked. The setter also enables only
        /// the radius box that matches the chosen type; a value outside the three cases changes
        /// nothing.
        /// </summary>
        public EdgeType LineEdgeType
        {
            //ユーザーがどのEdgeTypeを選択したかを取得
            get {
                if (this.radioButtonEdge.Checked == true) return EdgeType.Edge;
                if (this.radioButtonCircle1.Checked == true) return EdgeType.CircleRad;
                if (this.radioButtonCircle2.Checked == true) return EdgeType.CircleCen;
                return EdgeType.Edge;
            }
            set {
                if (value == EdgeType.Edge)
                {
                    this.radioButtonEdge.Checked = true;
                    this.radioButtonCircle1.Checked = false;
                    this.radioButtonCircle2.Checked = false;
                    this.textBoxWithHeadlineRadius1.Enabled = false;
                    this.textBoxWithHeadlineRadius2.Enabled = false;
                }
                else if (value == EdgeType.CircleRad)
                {
                    this.radioButtonEdge.Checked = false;
                    this.radioButtonCircle1.Checked = true;
                    this.radioButtonCircle2.Checked = false;
                    this.textBoxWithHeadlineRadius1.Enabled = true;
                    this.textBoxWithHeadlineRadius2.Enabled = false;
                }
                else if (value == EdgeType.CircleCen)
                {
                    this.radioButtonEdge.Checked = false;
                    this.radioButtonCircle1.Checked = false;
                    this.radioButtonCircle2.Checked = true;
                    this.textBoxWithHeadlineRadius1.Enabled = false;
                    this.textBoxWithHeadlineRadius2.Enabled = true;
                }
            }
        }

        public double CircleRadRadius
        {
            get {
                return this.textBoxWithHeadlineRadius1.ValueDouble; 
            }
            set { this.textBoxWithHeadlineRadius1.ValueDouble = value; }
        }

        public double CircleCenRadius
        {
            get {
                return this.textBoxWithHeadlineRadius2.ValueDouble; 
            }
            set { this.textBoxWithHeadlineRadius2.ValueDouble = value; }
        }

        /// <summary>
        /// The getter checks Left, then Center, then Right, and falls back to Center. The setter
        /// leaves exactly one button checked.
        /// </summary>
        public Alignment LineAlignment
        {
            get {
                if (this.buttonAlignmentLeft.Checked == true) return Alignment.Left;
                if (this.buttonAlignmentCenter.Checked == true) return Alignment.Center;
                if (this.buttonAlignmentRight.Checked == true) return Alignment.Right;

                return Alignment.Center; 
            }
            set {
                if (value == Alignment.Left)
                {
                    this.buttonAlignmentLeft.Checked = true;
                    this.buttonAlignmentCenter.Checked = false;
                    this.buttonAlignmentRight.Checked = false;
                }
                else if (value == Alignment.Center)
                {
                    this.buttonAlignmentLeft.Checked = false;
                    this.buttonAlignmentCenter.Checked = true;
                    this.buttonAlignmentRight.Checked = false;
                }
                else if (value == Alignment.Right)
                {
                    this.buttonAlignmentLeft.Checked = false;
                    this.buttonAlignmentCenter.Checked = false;
                    this.buttonAlignmentRight.Checked = true;
                }
            }
        }

        //表示数の値が変更されたら
        private void comboBoxNum_TextChanged(object sender, EventArgs e)
        {
            // contextRibbon is null unless InitContextPanel was called, so only a linked panel is
            // updated.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineCount = this.LineCount;
            }

            this.PanelChanged?.Invoke(this, e);
        }
        //間隔の値が変更されたら
        private void comboBoxRange_TextChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineRange = this.LineRange;
            }

            this.PanelChanged?.Invoke(this, e);
        }

        //エッジを使用
        private void radioButtonEdge_CheckedChanged(object sender, EventArgs e)
        {
            // Runs whenever this button's checked state changes in either direction. The value
            // pushed to the linked panel is read from all three buttons, so it reflects whichever
            // one is checked at that moment.
            this.textBoxWithHeadlineRadius1.Enabled = false;
            this.textBoxWithHeadlineRadius2.Enabled = false;

            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineEdgeType = this.LineEdgeType;
            }

            this.PanelChanged?.Invoke(this, e);
        }
        //円弧の半径を使用
        private void radioButtonCircle1_CheckedChanged(object sender, EventArgs e)
        {
            // Only the radius box for this type stays editable; the other is disabled.
            this.textBoxWithHeadlineRadius1.Enabled = true;
            this.textBoxWithHeadlineRadius2.Enabled = false;

            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineEdgeType = this.LineEdgeType;
            }

            this.PanelChanged?.Invoke(this, e);
        }
        //円弧とレコードの中心との距離を使用
        private void radioButtonCircle2_CheckedChanged(object sender, EventArgs e)
        {
            // The reverse of the handler above: only the second radius box stays editable.
            this.textBoxWithHeadlineRadius1.Enabled = false;
            this.textBoxWithHeadlineRadius2.Enabled = true;

            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineEdgeType = this.LineEdgeType;
            }

            this.PanelChanged?.Invoke(this, e);
        }

        private void textBoxWithHeadlineRadius1_TextChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                // Mirrors the value as read by the property, not the raw text of the box.
                this.contextRibbon.CircleRadRadius = this.CircleRadRadius;
            }

            this.PanelChanged?.Invoke(this, e);
        }

        private void textBoxWithHeadlineRadius2_TextChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.CircleCenRadius = this.CircleCenRadius;
            }

            this.PanelChanged?.Invoke(this, e);
        }

        //左揃え
        private void buttonAlignmentLeft_Click(object sender, EventArgs e)
        {
            // Setting the property through its setter unchecks the other two alignment buttons.
            this.LineAlignment = Alignment.Left;

            MultilineCreatePanel multiPanel;

            multiPanel = this;

            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineAlignment = this.LineAlignment;
                // With a linked panel, PanelChanged is raised on that panel, with it as sender,
                // instead of on this one. This is allowed because event fields are visible to
                // other instances of the same class.
                multiPanel = this.contextRibbon;
            }

            multiPanel.PanelChanged?.Invoke(multiPanel, e);
        }
        //中心揃え
        private void buttonAlignmentCenter_Click(object sender, EventArgs e)
        {
            // Same flow as the left button, for centre alignment.
            this.LineAlignment = Alignment.Center;

            MultilineCreatePanel multiPanel;

            multiPanel = this;

            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineAlignment = this.LineAlignment;
                multiPanel = this.contextRibbon;
            }

            multiPanel.PanelChanged?.Invoke(multiPanel, e);
        }
        //右揃え
        private void buttonAlignmentRight_Click(object sender, EventArgs e)
        {
            // Same flow as the left button, for right alignment.
            this.LineAlignment = Alignment.Right;

            MultilineCreatePanel multiPanel;

            multiPanel = this;

            if (this.contextRibbon != null)
            {
                this.contextRibbon.LineAlignment = this.LineAlignment;
                multiPanel = this.contextRibbon;
            }

            multiPanel.PanelChanged?.Invoke(multiPanel, e);
        }

        /// <summary>
        /// On .NET Framework this attribute lets the try/finally below run even during a
        /// corrupted-state exception.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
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
                    // In the finally block, so base disposal still runs if disposing the
                    // components container throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }

        }

        /// <summary>
        /// The linked panel that every edit is copied onto. It stays null until InitContextPanel is
        /// called.
        /// </summary>
        private MultilineCreatePanel contextRibbon;

    }
}
