/*
 * Modal dialog that edits one duct size together with either a thickness or, when built with
 * isCutLength true, a cut length. The caller sets DuctSizeStart, DuctSizes and then DuctSize
 * before showing it, and reads DuctSize and Thickness afterwards. Pressing OK runs the rules in
 * the FormClosing handler; any failed rule shows a warning and cancels the close so the user can
 * correct the entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands
{
    public class PartsSubsetThicknessItemDialog : Form, IMoveFocusByEnterKey
    {
        private Button buttonCancel;
        private Button buttonOK;
        private TextBoxWithHeadline textBoxDuctSize;
        private TextBoxWithHeadline textBoxThickness;
        private Label label1;
        private Label labelMax;
        private Label label2;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Value last passed to the DuctSize setter; stays 0 if the setter was never called, which
        /// the closing check treats as a new entry.
        /// </summary>
        private double ductSizeBf;
        /// <summary>
        /// True only when the constructor got isCutLength true; it makes the closing check require
        /// a positive length instead of the thickness range.
        /// </summary>
        private bool cutLengthMode;

        /// <summary>
        /// Sizes already in use; the duplicate check on OK enumerates it, so it has to be assigned
        /// before the dialog can close that way.
        /// </summary>
        public double[] DuctSizes;
        /// <summary>
        /// Used in the over-size label text, so it must be set before DuctSize receives 999999.0.
        /// </summary>
        public double DuctSizeStart;

        public PartsSubsetThicknessItemDialog(bool isCutLength)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // Moves label1 to its own X and labelMax's Y and hides label2; when this branch is
            // skipped cutLengthMode keeps its default false.
            if (isCutLength == true)
            {
                this.Text = "定尺長さの編集";
                this.textBoxThickness.Title = "定尺長さ";
                var posLabel = labelMax.Location;
                Point posLabel1 = label1.Location;
                Point poslabelMax = new Point(posLabel1.X, posLabel.Y);
                label1.Location = poslabelMax;
                label2.Visible = false;
                cutLengthMode = isCutLength;
            }
        }

        /// <summary>
        /// 使用されているリソースに後始末を実行します。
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

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubsetThicknessItemDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxDuctSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.label1 = new System.Windows.Forms.Label();
            this.labelMax = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // textBoxDuctSize
            // 
            resources.ApplyResources(this.textBoxDuctSize, "textBoxDuctSize");
            this.textBoxDuctSize.MaxLength = 23;
            this.textBoxDuctSize.Name = "textBoxDuctSize";
            this.textBoxDuctSize.ValueType = ValleLia.Forms.Controls.ValueType.DECIMAL;
            // 
            // textBoxThickness
            // 
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.MaxLength = 23;
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.DECIMAL;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelMax
            // 
            resources.ApplyResources(this.labelMax, "labelMax");
            this.labelMax.Name = "labelMax";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // PartsSubsetThicknessItemDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelMax);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.textBoxDuctSize);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSubsetThicknessItemDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PartsSubsetThicknessItemDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public double DuctSize
        {
            get { return textBoxDuctSize.ValueDouble; }
            set
            {
                textBoxDuctSize.ValueDouble = value;
                ductSizeBf = value;
                // 999999.0 is a marker value: the size edit box is hidden and labelMax, whose text
                // is built from DuctSizeStart, is shown in its place.
                if (value == 999999.0)
                {
                    textBoxDuctSize.Visible = false;
                    labelMax.Visible = true;


                    labelMax.Text = string.Format("{0}mmを超えるサイズ", DuctSizeStart);
                }
                else
                {
                    labelMax.Visible = false;
                }
            }
        }

        public double Thickness
        {
            get { return textBoxThickness.ValueDouble; }
            set { textBoxThickness.ValueDouble = value; }
        }

        /// <summary>
        /// Registers both edit boxes in group 0, size before thickness.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(textBoxDuctSize, 0);
            list.Add(textBoxThickness, 0);
        }

        private void PartsSubsetThicknessItemDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Only an OK close is validated; Cancel closes with no checks.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // Skipping the duplicate search for an unchanged size keeps an edited entry from
                // clashing with its own value in DuctSizes; e.g. ductSizeBf 200 kept as 200
                // passes, while 200 changed to 250 is searched.
                if (ductSizeBf == 0 || ductSizeBf != this.DuctSize)
                {
                    foreach (var item in DuctSizes)
                    {
                        if (item == DuctSize)
                        {
                            Application.MessageBox.ShowWarning(string.Format("{0}mmのサイズはすでに設定されています。",
                                this.DuctSize),
                                this.Text);
                            e.Cancel = true;
                            return;
                        }
                    }
                }

                // The marker entry skips the 1–3000 range check, since its edit box is hidden.
                if (ductSizeBf != 999999.0)
                {
                    if (1 > DuctSize || 3000 < this.DuctSize)
                    {
                        Application.MessageBox.ShowWarning("1mm～3000mmのサイズで設定してください。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                }

                // A cut length only has to be positive; e.g. 0 is rejected, and 0.05 passes here
                // although it would fail the 0.1–15.0 thickness range below.
                if (cutLengthMode == true)
                {
                    if(0 >= Thickness)
                    {
                        Application.MessageBox.ShowWarning("0mmより大きい値を設定してください。", this.Text);
                        e.Cancel = true;
                    }
                }
                else if (0.1 > Thickness || 15.0 < Thickness)
                {
                    Application.MessageBox.ShowWarning("0.1mm～15.0mmの厚みで設定してください。", this.Text);
                    e.Cancel = true;
                    return;
                }
            }
        }
    }
}
