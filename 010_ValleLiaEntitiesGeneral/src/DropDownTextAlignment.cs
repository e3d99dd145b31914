/*
 * Shows a small tool window where the user picks one of nine text alignment positions by radio
 * button, with a bordered sample-text label among the buttons. The caller first calls SetCellData
 * with the cell rectangle, the current value and a callback. That call checks the matching button
 * and places the form relative to the cell. A mouse click on any button, Enter or Escape closes
 * the form, and OnClosed then passes the checked position name to the callback once, unless Escape
 * set the escape flag. The form registers with FormManager when shown and removes itself when
 * closed.
 */
using static ValleLia.Application;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Drawing = System.Drawing;
using Forms = ValleLia.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 表示項目のドロップダウンフォームです。
    /// </summary>
    public class DropDownTextAlignment : System.Windows.Forms.Form
    {
        private Forms.Controls.RadioGroupBox radioGroupBox;
        private System.Windows.Forms.RadioButton radioButtonLeftTop;
        private System.Windows.Forms.RadioButton radioButtonRight;
        private System.Windows.Forms.RadioButton radioButtonCenter;
        private System.Windows.Forms.RadioButton radioButtonLeft;
        private System.Windows.Forms.RadioButton radioButtonLeftBottom;
        private System.Windows.Forms.RadioButton radioButtonBottom;
        private System.Windows.Forms.RadioButton radioButtonRightBottom;
        private System.Windows.Forms.RadioButton radioButtonRightTop;
        private System.Windows.Forms.RadioButton radioButtonTop;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// 閉じている状態かどうか
        /// </summary>
        private bool closed;
        /// <summary>
        /// Escで閉じた状態かどうか
        /// </summary>
        private bool escape;
        /// <summary>
        /// Callback stored by SetCellData and invoked from OnClosed with the chosen position name;
        /// when null, closing reports nothing.
        /// </summary>
        private Forms.ValueChangedEventHandler eventHandler;

        /// <summary>
        /// 表示項目TextAlignmentドロップダウンフォームの新しいインスタンスを初期化します。
        /// </summary>
        public DropDownTextAlignment() {
            // Stays false if InitializeComponent or the font setup throws, so the finally block
            // disposes the partly built form before the exception propagates.
            bool initialized = false;
            try {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                // Fixed three-line sample shown in the bordered label; nothing in this class
                // changes it when the selection changes.
                label1.Text = " サンプルテキスト\n"
                    + " 12345\n"
                    + " This text is sample";

                System.GC.KeepAlive(this);
                initialized = true;
            }
            finally {
                if (!initialized) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Called only from Dispose(true); skips the designer container when it is null.
        /// </summary>
        private void DisposeComponents() {
            if (components != null) {
                components.Dispose();
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 必須のデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region コード エディタで生成されたコード
        /// <summary>
        /// Designer サポートに必要なメソッドです。このメソッドの内容を、
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownTextAlignment));
            this.radioGroupBox = new Forms.Controls.RadioGroupBox();
            this.radioButtonRight = new System.Windows.Forms.RadioButton();
            this.radioButtonCenter = new System.Windows.Forms.RadioButton();
            this.radioButtonLeft = new System.Windows.Forms.RadioButton();
            this.radioButtonLeftBottom = new System.Windows.Forms.RadioButton();
            this.radioButtonBottom = new System.Windows.Forms.RadioButton();
            this.radioButtonRightBottom = new System.Windows.Forms.RadioButton();
            this.radioButtonRightTop = new System.Windows.Forms.RadioButton();
            this.radioButtonTop = new System.Windows.Forms.RadioButton();
            this.radioButtonLeftTop = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.radioGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioGroupBox
            // 
            resources.ApplyResources(this.radioGroupBox, "radioGroupBox");
            this.radioGroupBox.Controls.Add(this.radioButtonRight);
            this.radioGroupBox.Controls.Add(this.radioButtonCenter);
            this.radioGroupBox.Controls.Add(this.radioButtonLeft);
            this.radioGroupBox.Controls.Add(this.radioButtonLeftBottom);
            this.radioGroupBox.Controls.Add(this.radioButtonBottom);
            this.radioGroupBox.Controls.Add(this.radioButtonRightBottom);
            this.radioGroupBox.Controls.Add(this.radioButtonRightTop);
            this.radioGroupBox.Controls.Add(this.radioButtonTop);
            this.radioGroupBox.Controls.Add(this.radioButtonLeftTop);
            this.radioGroupBox.Controls.Add(this.label1);
            this.radioGroupBox.HideBorder = true;
            this.radioGroupBox.Name = "radioGroupBox";
            this.radioGroupBox.TabStop = false;
            // 
            // radioButtonRight
            // 
            resources.ApplyResources(this.radioButtonRight, "radioButtonRight");
            this.radioButtonRight.Name = "radioButtonRight";
            this.radioButtonRight.UseVisualStyleBackColor = true;
            this.radioButtonRight.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonRight_MouseClick);
            // 
            // radioButtonCenter
            // 
            resources.ApplyResources(this.radioButtonCenter, "radioButtonCenter");
            this.radioButtonCenter.Name = "radioButtonCenter";
            this.radioButtonCenter.UseVisualStyleBackColor = true;
            this.radioButtonCenter.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonCenter_MouseClick);
            // 
            // radioButtonLeft
            // 
            resources.ApplyResources(this.radioButtonLeft, "radioButtonLeft");
            this.radioButtonLeft.Name = "radioButtonLeft";
            this.radioButtonLeft.UseVisualStyleBackColor = true;
            this.radioButtonLeft.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonLeft_MouseClick);
            // 
            // radioButtonLeftBottom
            // 
            resources.ApplyResources(this.radioButtonLeftBottom, "radioButtonLeftBottom");
            this.radioButtonLeftBottom.Name = "radioButtonLeftBottom";
            this.radioButtonLeftBottom.UseVisualStyleBackColor = true;
            this.radioButtonLeftBottom.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonLeftBottom_MouseClick);
            this.radioButtonLeftBottom.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.radioButtonLeftBottom_PreviewKeyDown);
            // 
            // radioButtonBottom
            // 
            resources.ApplyResources(this.radioButtonBottom, "radioButtonBottom");
            this.radioButtonBottom.Name = "radioButtonBottom";
            this.radioButtonBottom.UseVisualStyleBackColor = true;
            this.radioButtonBottom.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonBottom_MouseClick);
            // 
            // radioButtonRightBottom
            // 
            resources.ApplyResources(this.radioButtonRightBottom, "radioButtonRightBottom");
            this.radioButtonRightBottom.Name = "radioButtonRightBottom";
            this.radioButtonRightBottom.UseVisualStyleBackColor = true;
            this.radioButtonRightBottom.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonRightBottom_MouseClick);
            // 
            // radioButtonRightTop
            // 
            resources.ApplyResources(this.radioButtonRightTop, "radioButtonRightTop");
            this.radioButtonRightTop.Name = "radioButtonRightTop";
            this.radioButtonRightTop.UseVisualStyleBackColor = true;
            this.radioButtonRightTop.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonRightTop_MouseClick);
            // 
            // radioButtonTop
            // 
            resources.ApplyResources(this.radioButtonTop, "radioButtonTop");
            this.radioButtonTop.Name = "radioButtonTop";
            this.radioButtonTop.UseVisualStyleBackColor = true;
            this.radioButtonTop.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonTop_MouseClick);
            // 
            // radioButtonLeftTop
            // 
            resources.ApplyResources(this.radioButtonLeftTop, "radioButtonLeftTop");
            this.radioButtonLeftTop.Name = "radioButtonLeftTop";
            this.radioButtonLeftTop.UseVisualStyleBackColor = true;
            this.radioButtonLeftTop.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonLeftTop_MouseClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Name = "label1";
            // 
            // DropDownTextAlignment
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ControlBox = false;
            this.Controls.Add(this.radioGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DropDownTextAlignment";
            this.ShowInTaskbar = false;
            this.radioGroupBox.ResumeLayout(false);
            this.radioGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Call before Show: stores the callback, checks the button matching the value, then sizes
        /// and places the form from the cell rectangle, e.g. "Center" checks radioButtonCenter. A
        /// value matching none of the nine names leaves every button unchecked, so closing later
        /// reports nothing.
        /// </summary>
        public void SetCellData(Drawing::Rectangle cellBounds, string value, Forms.ValueChangedEventHandler eventHandler)
        {
            this.eventHandler = eventHandler;
            // A value written with Enum.ToString may carry another name of the same place (Mono).
            value = global::ValleLia.Forms.Controls.DropDownFormTextAlignment.ToPositionName(value);

            if ("Right" == value) {
                radioButtonRight.Checked = true;
            } else if ("Center" == value) {
                radioButtonCenter.Checked = true;
            } else if ("Left" == value) {
                radioButtonLeft.Checked = true;
            } else if ("LeftBottom" == value) {
                radioButtonLeftBottom.Checked = true;
            } else if ("Bottom" == value) {
                radioButtonBottom.Checked = true;
            } else if ("RightBottom" == value) {
                radioButtonRightBottom.Checked = true;
            } else if ("RightTop" == value) {
                radioButtonRightTop.Checked = true;
            } else if ("Top" == value) {
                radioButtonTop.Checked = true;
            } else if ("LeftTop" == value) {
                radioButtonLeftTop.Checked = true;
            }

            // The form keeps its resource-defined size; GetDropDownBounds gets that size with the
            // cell rectangle, and its result becomes the form's bounds.
            Size sz = Size;
            Drawing::Rectangle dropDownBounds = Forms.ControlPaint.GetDropDownBounds(cellBounds, sz);
            Bounds = dropDownBounds;
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// 指定したキーが入力された時に実行するメソッド
        /// </summary>
        /// <param name="keyData">入力されたキー</param>
        /// <returns>true:入力したキーを処理済み false:入力したキーがまだ処理していない</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter closes with escape still false, so OnClosed reports the current selection;
            // Escape sets escape before Close so OnClosed skips the callback. Returning true marks
            // the key as handled.
            if (keyData == Keys.Return) { // Enter
                Close();
                return true;
            } else if (keyData == Keys.Escape) {
                escape = true;
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Paired with FormManager.Remove in OnClosed, so the form is registered only while it
            // is open.
            FormManager.AddDropDown(this);
        }

        /// <summary>
        /// 閉じたときに実行するメソッド
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            FormManager.Remove(this);

            // Guard so the callback runs at most once, even if OnClosed is entered again for this
            // instance.
            if (!closed) {
                closed = true;
                // Escape, from ProcessDialogKey or the PreviewKeyDown handler, closes without
                // reporting any value.
                if (escape == false) {
                    if (eventHandler != null) {
                        // The first checked button in this order decides the reported name; if no
                        // button is checked, no callback is made.
                        if (radioButtonRight.Checked == true) {
                            eventHandler("Right");
                        }
                        else if (radioButtonCenter.Checked == true) {
                            eventHandler("Center");
                        }
                        else if (radioButtonLeft.Checked == true) {
                            eventHandler("Left");
                        }
                        else if (radioButtonLeftBottom.Checked == true) {
                            eventHandler("LeftBottom");
                        }
                        else if (radioButtonBottom.Checked == true) {
                            eventHandler("Bottom");
                        }
                        else if (radioButtonRightBottom.Checked == true) {
                            eventHandler("RightBottom");
                        }
                        else if (radioButtonRightTop.Checked == true) {
                            eventHandler("RightTop");
                        }
                        else if (radioButtonTop.Checked == true) {
                            eventHandler("Top");
                        }
                        else if (radioButtonLeftTop.Checked == true) {
                            eventHandler("LeftTop");
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Each MouseClick handler only closes the form: the click has already checked the button,
        /// and OnClosed reports it, so a single click both selects and commits.
        /// </summary>
        private void radioButtonLeftTop_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void radioButtonTop_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void radioButtonRightTop_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void radioButtonLeft_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void radioButtonCenter_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void radioButtonRight_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles Enter and Escape while radioButtonLeftBottom has focus, with the same outcome as
        /// ProcessDialogKey: Escape sets the flag before closing, so nothing is reported.
        /// </summary>
        private void radioButtonLeftBottom_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) {
                escape = true;
            }
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
                Close();
        }

        private void radioButtonBottom_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void radioButtonRightBottom_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void radioButtonLeftBottom_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// With disposing true, the designer components are released first and base.Dispose runs in
        /// finally even if that throws; with false, only the base class runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing) {
                try {
                    this.DisposeComponents();
                }
                finally {
                    base.Dispose(disposing);
                }
            }
            else {
                base.Dispose(disposing);
            }
        }
    }
}
