/*
 * A borderless pop-up form holding one text box that edits a single string. On show, it registers
 * with Application.FormManager as a drop-down, takes Rectangle as its bounds and selects all text.
 * Return closes it normally, while Escape closes it with CancelClose set. On close, it unregisters
 * and raises its own Closed event, so handlers can then read EditText and CancelClose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Drawing
{
    public class EntityTreeTextBoxForm : Form, IHelpTopic
    {
        private TextBox textBox;
        private Container components;

        /// <summary>
        /// Applied to Bounds only in OnShown, so it must be set before the form is shown.
        /// </summary>
        public Rectangle Rectangle;
        private bool isEscape;

        public EntityTreeTextBoxForm()
        {
            // If setup throws, the finally block disposes the base form so a half-built form is
            // not left alive.
            bool initialized = false;

            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                textBox.MaxLength = 32766;
                GC.KeepAlive(this);

                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        private void DisposeComponents()
        {
            Container container = components;

            if (container != null)
                container.Dispose();

            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            textBox = new TextBox();
            SuspendLayout();
            textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            textBox.BorderStyle = BorderStyle.None;

            Point location = new Point(0, 0);

            textBox.Location = location;
            textBox.Name = "textBox";
            Size textBoxSize = new Size(100, 12);

            textBox.Size = textBoxSize;
            textBox.TabIndex = 0;

            SizeF autoScaleDimensions = new SizeF(96f, 96f);

            AutoScaleDimensions = autoScaleDimensions;
            AutoScaleMode = AutoScaleMode.Dpi;

            Color backColor = SystemColors.Window;

            BackColor = backColor;

            Size clientSize = new Size(100, 12);

            ClientSize = clientSize;
            ControlBox = false;

            TextBox control = textBox;

            Controls.Add(control);

            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EntityTreeTextBoxForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Raised from OnClosed, after the form has left FormManager.
        /// </summary>
        public event EventHandler Closed;
        protected void raise_Closed(object value0, EventArgs value1)
        {
            EventHandler handler = Closed;

            if (handler != null)
                handler(value0, value1);
        }

        public bool CancelClose
        {
            get { return isEscape; }
        }

        public string EditText
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public virtual string GetHelpTopic()
        {
            return "Main.EntityTreeBar";
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }

            if (keyData == Keys.Escape)
            {
                // The flag is set before Close so Closed handlers already see CancelClose as true.
                isEscape = true;
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
            Bounds = Rectangle;
            textBox.SelectAll();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
            raise_Closed(this, EventArgs.Empty);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            int textBoxHeight = textBox.Height;

            if (Height > textBoxHeight)
            {
                // Centers the text box vertically: with Height 20 and a 12-pixel box, Top becomes
                // 4. A form no taller than the box leaves Top unchanged.
                int top = (Height - textBoxHeight) / 2;

                textBox.Top = top;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block still disposes the base form even if disposing the components
                // throws.
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
