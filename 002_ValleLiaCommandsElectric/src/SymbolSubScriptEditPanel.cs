/*
 * Edits the subscript text of a design symbol through a text box and a drop-down button that opens
 * a history list stored under the "Cmd.DesignSymbolSubscript.Text.History" key. Picking a
 * non-empty history entry writes it into the box. Every text change, whether typed, set in code or
 * picked from the list, raises ParamChanged. UpdateParameters adds non-empty text to that same
 * history, and AcquireParameters loads nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public class SymbolSubScriptEditPanel : UserControl, ICommandChildPanel
    {
        public SymbolSubScriptEditPanel()
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "Contents";
            }
            catch (Exception)
            {
                // If construction fails partway, the controls created so far are disposed before
                // the exception is rethrown, so no half-built panel stays alive.
                Dispose(true);
                throw;
            }

        }

        private TextBoxWithHeadline textBox;
        private FlatButton subscriptDropButton;
        private Container components;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SymbolSubScriptEditPanel));
            this.textBox = new TextBoxWithHeadline();
            this.subscriptDropButton = new FlatButton();
            this.SuspendLayout();
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.TextChanged += new EventHandler(this.TextBox_TextChanged);
            // 
            // subscriptDropButton
            // 
            resources.ApplyResources(this.subscriptDropButton, "subscriptDropButton");
            this.subscriptDropButton.DropDownButton = true;
            this.subscriptDropButton.FlatStyle = false;
            this.subscriptDropButton.Name = "subscriptDropButton";
            this.subscriptDropButton.ButtonClick += new EventHandler(this.subscriptDropButton_Click);
            // 
            // SymbolSubScriptEditPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.subscriptDropButton);
            this.Controls.Add(this.textBox);
            this.Name = "SymbolSubScriptEditPanel";
            this.ResumeLayout(false);
        }

        #region タグ
        public event EventHandler ParamChanged;
        #endregion

        #region プロパティ
        public string SubScriptText
        {
            get { return(this.textBox.Text); }
            set { this.textBox.Text = value; }
        }
        public bool UndecidedSubScriptText
        {
            get { return(string.IsNullOrEmpty(this.textBox.Text)); }
            // Only true has an effect, clearing the text; assigning false leaves the current text
            // as it is.
            set
            {
                if(value)
                {
                    this.textBox.Text = string.Empty;
                }
            }
        }
        #endregion

        #region ICommandChildPanel の実装
        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
            // Empty or null text is never added to the history list.
            if (!(string.IsNullOrEmpty(SubScriptText)))
            {
                DropDownFormPinList.AddParameter("Cmd.DesignSymbolSubscript.Text.History", SubScriptText);
            }
        }
        #endregion

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // The event is raised with null event args, so handlers must not read them.
            this.ParamChanged?.Invoke(this, null);
        }

        private void subscriptDropButton_Click(object sender, EventArgs e)
        {
            StringCollection messages = new StringCollection();

            var boxBounds = textBox.BoxBounds;
            // The box bounds are converted to screen coordinates because the history form is a
            // separate top-level window placed over the text box.
            Rectangle screenBounds = textBox.RectangleToScreen(boxBounds);
            DropDownFormPinList listForm = new DropDownFormPinList("Cmd.DesignSymbolSubscript.Text.History", messages);
            listForm.SetBounds(screenBounds);
            listForm.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(subscriptDropDownHistoryClosed);
            listForm.Show(this);
        }

        private void subscriptDropDownHistoryClosed(string text, List<bool> checkes)
        {
            // A close with no chosen entry (null or empty text) keeps the current subscript. A
            // chosen entry is set through SubScriptText, which fires TextChanged and so
            // ParamChanged.
            if(string.IsNullOrEmpty(text))
            {
                return;
            }
            SubScriptText = text;
        }

    }
}
