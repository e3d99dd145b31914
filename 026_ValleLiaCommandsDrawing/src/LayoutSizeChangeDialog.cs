/*
 * Dialog that edits a layout's paper size and, optionally, the view-scale denominator applied to
 * its viewports. The paper combo lists the "Paper" value list plus one last entry that makes the
 * width and height boxes editable. Editing the size recomputes a proposed denominator from the
 * current viewport scale and the paper scale factor, snapped to the "ScaleDenominator" list. OK
 * stays disabled while the size equals DefaultPaperSize. The stretch check box is loaded from
 * application parameters on Load and written back when the dialog closes with OK.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>レイアウトサイズ変更ダイアログ</summary>
    public partial class LayoutSizeChangeDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Layout id given to the constructor.
        /// </summary>
        private int id;
        /// <summary>
        /// Scale of the caller's current viewport. 0 means none, and then no denominator is
        /// proposed.
        /// </summary>
        private double currentViewScale;
        /// <summary>
        /// Size the layout had when opened. OK is enabled only when the typed size differs from it.
        /// </summary>
        private SizeF defaultPaperSize;

        /// <summary>コンストラクタ</summary>
        /// <param name="id">レイアウトID</param>
        /// <param name="currentViewScale">選択したビューポートの縮尺（未選択=0)</param>
        public LayoutSizeChangeDialog(int id, double currentViewScale)
        {
            InitializeComponent();
            ValueList list;
            string name;
            {
                name = "Paper";
                list = Application.ValueLists[name];
                if (list != null)
                {
                    // Paper names come first. The extra entry added next is always last, and event
                    // handlers treat the last index as the custom size.
                    this.paperComboBox.Items.AddRange(list.GetNameArray());
                }
                string custom = "カスタム";
                this.paperComboBox.Items.Add(custom);
            }

            {
                name = "ScaleDenominator";
                list = Application.ValueLists[name];
                if (list != null)
                {
                    // The view-scale combo is filled with denominator values.
                    this.viewScaleComboBox.Items.AddRange(list.GetValueArray());
                }
            }
            this.id = id;
            this.currentViewScale = currentViewScale;
            if (currentViewScale != 0)
            {
                string t = "1/";
                // Shows the current scale as 1/denominator, for example Scale 0.01 appears as 1/
                // followed by Calc.RoundEntity(100).
                this.labelViewScale.Text = t + Calc.RoundEntity(1 / currentViewScale);
            }
            else
            {
                this.groupBox1.Enabled = false;
                this.labelViewScale.Text = "";
            }
        }

        /// <summary>フォームが閉じられています</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Validation runs only for OK. A cancelled close neither checks input nor saves
            // parameters.
            if (this.DialogResult == DialogResult.OK)
            {
                if (this.checkBoxStretchViewScale.Checked &&
                    this.viewScaleComboBox.ValueDouble <= 0)
                {
                    Application.MessageBox.ShowError("縮尺に0以下の数値は指定できません", this.Text);
                    // Setting Cancel keeps the dialog open so the user can correct the
                    // denominator.
                    e.Cancel = true;
                }
                else
                {
                    this.UpdateParameters();
                }
            }
        }

        /// <summary>標準設定用紙サイズを取得または設定します</summary>
        public SizeF DefaultPaperSize
        {
            get { return this.defaultPaperSize; }
            set { this.defaultPaperSize = value; }
        }

        /// <summary>用紙サイズを取得または設定します</summary>
        public SizeF PaperSize
        {
            get
            {
                // Reads the two text boxes. Setting this property writes both boxes, which fires
                // both text-changed handlers.
                SizeF rv = new SizeF(this.widthTextBox.ValueSingle, this.heightTextBox.ValueSingle);
                return rv;
            }
            set
            {
                this.widthTextBox.ValueSingle = value.Width;
                this.heightTextBox.ValueSingle = value.Height;
            }
        }

        /// <summary>縮尺設定を行うかを取得または設定します</summary>
        public bool StretchViewScale
        {
            get { return this.checkBoxStretchViewScale.Checked; }
            set { this.checkBoxStretchViewScale.Checked = value; }
        }

        /// <summary>縮尺を取得または設定します。表記は分母で取得設定します</summary>
        public double ViewScale
        {
            get
            {
                // A denominator: the caller uses 1/ViewScale as the viewport scale.
                double rv = this.viewScaleComboBox.ValueDouble;
                return rv;
            }
            set { this.viewScaleComboBox.ValueDouble = value; }
        }

        /// <summary>升目拡大値を取得</summary>
        /// <param name="newSize">新しい用紙サイズ</param>
        /// <param name="prvSize">前の用紙サイズ</param>
        /// <param name="offsetX">オフセットX</param>
        /// <param name="offsetY">オフセットY</param>
        /// <returns>倍率</returns>
        public double GetPaperScale(SizeF newSize, SizeF prvSize, ref double offsetX, ref double offsetY)
        {
            // Wraps Command.GetPaperScale, copying its offsets into the ref parameters for callers
            // that need X/Y separately.
            PaperScale ps = Command.GetPaperScale(newSize, prvSize);
            offsetX = ps.OffsetX;
            offsetY = ps.OffsetY;
            return ps.Scale;
        }

        /// <summary>縮尺を求めます。表記は分母です</summary>
        /// <param name="newSize">新しい用紙サイズ</param>
        /// <param name="prvSize">前の用紙サイズ</param>
        public double GetViewScaleDenominator(SizeF newSize, SizeF prvSize)
        {
            // A return value of 0 tells the text-changed handlers to leave ViewScale as it is.
            if (this.currentViewScale == 0) return 0;
            double offsetY = 0;
            double offsetX = 0;
            double prvScale = this.GetPaperScale(newSize, prvSize, ref offsetX, ref offsetY);
            // With current 1/100 and a paper factor of 2, scale is 0.02 and the denominator is 50.
            double scale = this.currentViewScale * prvScale;    // 新しいビューポートの縮尺を求める

            double value = Calc.RoundUp(1 / scale, 0);
            string name = "ScaleDenominator";
            var list = Application.ValueLists[name];
            bool found = false;
            if (list != null)
            {
                // Snaps to the first list entry, in list order, that is at least value. If none
                // matches, Calc.RoundUp with -2 digits is applied.
                for (int i = 0; i < list.Count; i++)
                {
                    double oldValue = StringConvert.ToDouble(list.get_ValueOfIndex(i));
                    if (value <= oldValue)
                    {
                        value = oldValue;
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                value = Calc.RoundUp(value, -2);
            }
            return value;
        }
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus between width and height, which are registered in group 0.
            list.Add(this.widthTextBox, 0);
            list.Add(this.heightTextBox, 0);
        }

        /// <summary>用紙が変更されています</summary>
        private void paperComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var list = Application.ValueLists["Paper"];
            var index = this.paperComboBox.SelectedIndex;
            // The last item is the custom entry added in the constructor, so only that entry makes
            // the size editable.
            if (index == this.paperComboBox.Items.Count - 1)
            {
                this.widthTextBox.ReadOnly = false;
                this.heightTextBox.ReadOnly = false;
            }
            else
            {
                this.widthTextBox.ReadOnly = true;
                this.heightTextBox.ReadOnly = true;
                if (list != null && list.Count > index)
                {
                    // The list value is parsed as a numeric array whose first two items are width
                    // and height. Assigning PaperSize fires the text-changed handlers.
                    var values = StringConvert.ToDoubleArray(list[index].Value);
                    var value = new SizeF((float)values[0], (float)values[1]);
                    this.PaperSize = value;
                }
            }
        }

        /// <summary>ロードされます</summary>
        private void LayoutSizeChangeDialog_Load(object sender, EventArgs e)
        {
            // 用紙の選択位置を決めます
            {
                // Formats the current size the same way as the list values, so a standard paper
                // can be found by an exact value match.
                string value = StringConvert.ToString(
                    this.PaperSize.Width,
                    this.PaperSize.Height);
                string typeName = "Paper";
                var list = Application.ValueLists[typeName];
                bool selected = false;
                if (list != null)
                {
                    int index = list.get_IndexOfValue(value);
                    if (index >= 0)
                    {
                        this.paperComboBox.SelectedIndex = index;
                        selected = true;
                    }
                }
                if (!selected)
                {
                    // A size not in the list selects the custom entry, which keeps the size and
                    // unlocks the boxes.
                    int ndx = this.paperComboBox.Items.Count - 1;
                    this.paperComboBox.SelectedIndex = ndx;
                }
            }
            // Runs after the paper selection, so the stored check-box state is applied last.
            this.AcquireParameters();
        }

        /// <summary>横幅が変化しました</summary>
        private void widthTextBox_TextChanged(object sender, EventArgs e)
        {
            // Recomputes the proposed denominator from the typed size against the original size.
            double viewScale = this.GetViewScaleDenominator(this.PaperSize, this.DefaultPaperSize);
            if (viewScale != 0)
            {
                this.ViewScale = viewScale;
            }
            // Compared through Calc.IsNearValue, so a size that differs only within that check
            // still counts as unchanged and keeps OK disabled.
            if (Calc.IsNearValue(this.widthTextBox.ValueSingle, this.DefaultPaperSize.Width) &&
                Calc.IsNearValue(this.heightTextBox.ValueSingle, this.DefaultPaperSize.Height))
            {
                this.okButton.Enabled = false;
            }
            else
            {
                this.okButton.Enabled = true;
            }
        }

        /// <summary>縦幅が変化しました</summary>
        private void heightTextBox_TextChanged(object sender, EventArgs e)
        {
            // Same logic as the width handler, so either box updates the proposal and the OK
            // state.
            double viewScale = this.GetViewScaleDenominator(this.PaperSize, this.DefaultPaperSize);
            if (viewScale != 0)
            {
                this.ViewScale = viewScale;
            }
            if (Calc.IsNearValue(this.widthTextBox.ValueSingle, this.DefaultPaperSize.Width) &&
                Calc.IsNearValue(this.heightTextBox.ValueSingle, this.DefaultPaperSize.Height))
            {
                this.okButton.Enabled = false;
            }
            else
            {
                this.okButton.Enabled = true;
            }
        }

        /// <summary>縮尺設定チェックボックスがチェック変更されました</summary>
        private void checkBoxStretchViewScale_CheckedChanged(object sender, EventArgs e)
        {
            // The denominator can be edited only while stretching is enabled.
            this.viewScaleComboBox.Enabled = this.checkBoxStretchViewScale.Checked;
        }

        /// <summary>パラメータの値を取得</summary>
        private void AcquireParameters()
        {
            // 縮尺設定
            {
                string name = "CmdPanel.Drawing.LayoutSizeChangeDialog.StretchViewScale";
                // Defaults to true when no parameter has been stored yet.
                this.checkBoxStretchViewScale.Checked = Application.Parameters.GetBoolean(name, true);
            }

            // Called directly because setting Checked to its current value does not raise
            // CheckedChanged, which would leave the combo's enabled state out of step.
            this.checkBoxStretchViewScale_CheckedChanged(this, null);
        }

        /// <summary>パラメータを更新</summary>
        private void UpdateParameters()
        {
            // 縮尺設定有無
            {
                string name = "CmdPanel.Drawing.LayoutSizeChangeDialog.StretchViewScale";
                // Persists the check-box state for the next time the dialog opens.
                Application.Parameters.set_Boolean(name, this.checkBoxStretchViewScale.Checked);
            }
        }
    }
}
