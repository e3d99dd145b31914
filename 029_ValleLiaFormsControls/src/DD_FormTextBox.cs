/*
 * Shows a resizable drop-down with a TextLinkBox for editing a cell's formatted text and hands the
 * edited StringFormat back through a callback when it closes. DropDownTextEditor creates the form,
 * calls SetCellData to load the value and place it under the cell, then shows it. Return closes
 * and reports, from either the form's key handling or the box's KeyDown, while Escape closes
 * without reporting. A grey guide label disappears on the first click or key in the box, on a
 * click on itself, or when resizing moves it left of x = 10.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 簡易エディタリッチテキストボックス
    /// </summary>
    public class DropDownFormTextBox : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label guideLabel;
        private TextLinkBox richTextBox;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Guards OnClosed so the callback fires at most once.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Set only by Escape; OnClosed then skips the callback and the edit is dropped.
        /// </summary>
        private bool escape;



        // 値の変更を通知する
        private ValueChangedEventHandler eventHandler;

        public DropDownFormTextBox()
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormTextBox));
            this.guideLabel = new System.Windows.Forms.Label();
            this.richTextBox = new TextLinkBox();
            this.SuspendLayout();
            // 
            // guideLabel
            // 
            resources.ApplyResources(this.guideLabel, "guideLabel");
            this.guideLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.guideLabel.Name = "guideLabel";
            this.guideLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GuideLabel_MouseDown);
            // 
            // richTextBox
            // 
            this.richTextBox.AcceptsTab = true;
            resources.ApplyResources(this.richTextBox, "richTextBox");
            this.richTextBox.AddBrace = false;
            this.richTextBox.DetectUrls = false;
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.NotLink = false;
            this.richTextBox.StringFormat = "";
            this.richTextBox.Click += new System.EventHandler(this.richTextBox_Click);
            this.richTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBox_KeyDown);
            // 
            // DropDownFormTextBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ControlBox = false;
            this.Controls.Add(this.guideLabel);
            this.Controls.Add(this.richTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "DropDownFormTextBox";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The form is widened to the cell's width but never narrowed, so a 300 px cell with a 200
        /// px form gives 300 px, while a 150 px cell leaves 200 px. The width is set before the
        /// bounds are computed so that the placement uses it.
        /// </summary>
        public void SetCellData(Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
        {
            this.eventHandler = eventHandler;

            this.richTextBox.StringFormat = value;

            if(  cellBounds.Width > this.Width)
            {
                this.Width = cellBounds.Width;
            }

            this.Bounds = ControlPaint.GetDropDownBounds(cellBounds, this.Size);
            
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                escape = true;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
        }


        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Application.FormManager.Remove(this);

            if (!closed)
            {
                this.closed = true;
                if (this.escape == false)
                {
                    // Reports the box's StringFormat rather than its plain Text.
                    if (this.eventHandler != null) eventHandler(this.richTextBox.StringFormat);
                }
            }
        }
        /// <summary>
        /// Once the label's X drops below 10, it is hidden, and nothing shown here makes it visible
        /// again.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.guideLabel.Location.X < 10) this.guideLabel.Visible = false;
        }

        private void GuideLabel_MouseDown(object sender, MouseEventArgs e)
        {
            this.guideLabel.Visible = false;
        }

        private void richTextBox_Click(object sender, EventArgs e)
        {
            this.guideLabel.Visible = false;
        }

        /// <summary>
        /// Any key hides the guide label; Return also closes the form and reports the text.
        /// </summary>
        private void richTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            this.guideLabel.Visible = false;

            if (e.KeyData == Keys.Return)
            {
                Close();
                return;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.richTextBox.Paste( System.Windows.Forms.DataFormats.GetFormat(System.Windows.Forms.DataFormats.Rtf));
        }

   }


    /// <summary>
    /// 簡易エディタの編集用。
    /// </summary>
    public class DropDownTextEditor : ValueEditor
    {
        /// <summary>
        /// DivStringFormat splits the value into five collections, and only the fifth is joined
        /// back as the display text.
        /// </summary>
        public override string ValueToDisplayText(string value)
        {
            System.Collections.Specialized.StringCollection st = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection st1 = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection st2 = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection st3 = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection st4 = new System.Collections.Specialized.StringCollection();

            StringConvert.DivStringFormat(value, st, st1, st2, st3, st4);
            return StringConvert.JoinStringFormat(st4);
        }

        public override bool IsDialog
        {
            get { return false; }
        }

        public override void ShowDropDown(Control owner, Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
        {
            var dropDownTextBox = new DropDownFormTextBox();
            dropDownTextBox.SetCellData(cellBounds, value, eventHandler);

            dropDownTextBox.Show(owner);
        }
    }
}
