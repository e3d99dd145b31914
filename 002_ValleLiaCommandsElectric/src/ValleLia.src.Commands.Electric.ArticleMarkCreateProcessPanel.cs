/*
 * A WinForms panel lets the user pick one of six mark-editing modes and a center-position option,
 * and keeps those choices in the owning command's settings. The six flat buttons act as one radio
 * group, and the Radio property is the single path that changes which button is checked. Each
 * change of mode refreshes the center checkbox and raises RadioChanged. AcquireParameters loads
 * the mode and checkbox from the settings, and UpdateParameters writes them back. Listeners learn
 * of changes through the three public events.
 */
namespace ValleLia.Commands.Electric
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using CheckBox = System.Windows.Forms.CheckBox;
    using Label = System.Windows.Forms.Label;

    public class ArticleMarkCreateProcessPanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// The Checked states of these six buttons are the only record of the current mode. No
        /// separate field holds it, so Radio always reads it back from the buttons.
        /// </summary>
        private FlatButton addMarkButton;
        private FlatButton deleteMarkButton;
        private FlatButton moveMarkButton;
        private FlatButton modifyMarkButton;
        private FlatButton turnMarkButton;
        private FlatButton sizeMarkButton;
        private Label label1;
        private CheckBox checkBoxCenterPosition;

        private Container components;
        private Command command;
        /// <summary>
        /// This starts as true in the constructor. When it is false, UpdateParameters leaves the
        /// stored mode unchanged but still saves CenterPosition.
        /// </summary>
        private bool isUpdateParameter;

        public event EventHandler RadioChanged;

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void raise_RadioChanged(object value0, EventArgs value1)
        {
            EventHandler handler = RadioChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public event EventHandler SelectChanged;

        protected void raise_SelectChanged(object value0, EventArgs value1)
        {
            EventHandler handler = SelectChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        /// <summary>
        /// This is raised on every CheckedChanged of the center checkbox. That includes changes
        /// made through the CenterPosition setter and AcquireParameters, not just user clicks.
        /// </summary>
        public event EventHandler PositionChanged;

        protected void raise_PositionChanged(object value0, EventArgs value1)
        {
            EventHandler handler = PositionChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        /// <summary>
        /// UpdateParameters stores the member names as text through ToString, and AcquireParameters
        /// reads them back with GetEnum. Renaming a member changes which stored values are
        /// recognised.
        /// </summary>
        public enum RadioType
        {
            Add,
            Move,
            Delete,
            Modify,
            Turn,
            Size
        }

        /// <summary>
        /// If InitializeComponent or the font setup throws, initialized stays false and the finally
        /// block disposes the base control. This releases whatever child controls were already
        /// created.
        /// </summary>
        public ArticleMarkCreateProcessPanel(Command command)
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "Editing method";
                this.command = command;
                isUpdateParameter = true;
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The getter tests the buttons in a fixed order and the first checked one wins. If none is
        /// checked, for example before any value has been set, it reports Add.
        /// </summary>
        public ArticleMarkCreateProcessPanel.RadioType Radio
        {
            get
            {
                if (addMarkButton.Checked)
                {
                    return ArticleMarkCreateProcessPanel.RadioType.Add;
                }
                if (moveMarkButton.Checked)
                {
                    return ArticleMarkCreateProcessPanel.RadioType.Move;
                }
                if (deleteMarkButton.Checked)
                {
                    return ArticleMarkCreateProcessPanel.RadioType.Delete;
                }
                if (modifyMarkButton.Checked)
                {
                    return ArticleMarkCreateProcessPanel.RadioType.Modify;
                }
                if (turnMarkButton.Checked)
                {
                    return ArticleMarkCreateProcessPanel.RadioType.Turn;
                }
                if (sizeMarkButton.Checked)
                {
                    return ArticleMarkCreateProcessPanel.RadioType.Size;
                }
                return ArticleMarkCreateProcessPanel.RadioType.Add;
            }
            set
            {
                // Every button is cleared before one is set, so at most one stays checked. A value
                // outside the six cases leaves all of them cleared, and the getter then falls back
                // to Add.
                addMarkButton.Checked = false;
                moveMarkButton.Checked = false;
                deleteMarkButton.Checked = false;
                modifyMarkButton.Checked = false;
                turnMarkButton.Checked = false;
                sizeMarkButton.Checked = false;

                switch (value)
                {
                    case ArticleMarkCreateProcessPanel.RadioType.Add:
                        {
                            addMarkButton.Checked = true;
                            break;
                        }
                    case ArticleMarkCreateProcessPanel.RadioType.Move:
                        {
                            moveMarkButton.Checked = true;
                            break;
                        }
                    case ArticleMarkCreateProcessPanel.RadioType.Delete:
                        {
                            deleteMarkButton.Checked = true;
                            break;
                        }
                    case ArticleMarkCreateProcessPanel.RadioType.Modify:
                        {
                            modifyMarkButton.Checked = true;
                            break;
                        }
                    case ArticleMarkCreateProcessPanel.RadioType.Turn:
                        {
                            turnMarkButton.Checked = true;
                            break;
                        }
                    case ArticleMarkCreateProcessPanel.RadioType.Size:
                        {
                            sizeMarkButton.Checked = true;
                            break;
                        }
                }

                // UpdateCheckBox runs after the buttons change so that it reads the new mode.
                // RadioChanged fires on every set, even when the mode is unchanged, and its
                // EventArgs is null.
                this.UpdateCheckBox();
                this.raise_RadioChanged(this, null);
            }
        }

        public bool CenterPosition
        {
            get
            {
                bool result = checkBoxCenterPosition.Checked;
                return result;
            }
            set
            {
                checkBoxCenterPosition.Checked = value;
            }
        }

        /// <summary>
        /// The setter only has an effect while the mode is Move and is silently ignored otherwise.
        /// The next Radio assignment recomputes Enabled through UpdateCheckBox and overrides it.
        /// </summary>
        public bool EnableCenterPosition
        {
            get
            {
                bool result = checkBoxCenterPosition.Enabled;
                return result;
            }
            set
            {
                if (this.Radio == ArticleMarkCreateProcessPanel.RadioType.Move)
                {
                    checkBoxCenterPosition.Enabled = value;
                }
            }
        }

        public bool IsUpdateParameter
        {
            get
            {
                return isUpdateParameter;
            }
            set
            {
                isUpdateParameter = value;
            }
        }

        /// <summary>
        /// The mode is read first, which raises RadioChanged and refreshes the checkbox; the center
        /// flag is read after it. The defaults are Add and false when nothing is stored.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string valueName = "CmdPanel.Electric.ArticleMarkCreatePanel.Radio";
            Radio = command.Settings.GetEnum(valueName, ArticleMarkCreateProcessPanel.RadioType.Add);

            valueName = "CmdPanel.Electric.ArticleMarkCreatePanel.CenterPosition";
            this.CenterPosition = command.Settings.GetBoolean(valueName, false);
        }

        public virtual void UpdateParameters()
        {
            if (IsUpdateParameter)
            {
                string valueName = "CmdPanel.Electric.ArticleMarkCreatePanel.Radio";
                // The enum's name is written as a string, for example "Move", which is the form
                // GetEnum reads back in AcquireParameters.
                command.Settings.set_String(valueName, ((ArticleMarkCreateProcessPanel.RadioType)Radio).ToString());
            }

            string valueName2 = "CmdPanel.Electric.ArticleMarkCreatePanel.CenterPosition";
            command.Settings.set_Boolean(valueName2, CenterPosition);
        }

        private void UpdateCheckBox()
        {
            // The checkbox is usable only in Add and Move modes. Disabling it, for example in
            // Delete mode, keeps its Checked value, so CenterPosition can still report true.
            checkBoxCenterPosition.Enabled = (Radio == ArticleMarkCreateProcessPanel.RadioType.Add || Radio == ArticleMarkCreateProcessPanel.RadioType.Move);
            // Only Move gets the track wording. Every other mode shows the wire wording, including
            // modes where the checkbox is disabled.
            if (Radio == ArticleMarkCreateProcessPanel.RadioType.Move)
            {
                checkBoxCenterPosition.Text = "Move to the center of the track";
            }
            else
            {
                checkBoxCenterPosition.Text = "Add to the center of the wire";
            }
        }

        /// <summary>
        /// Each click handler goes through the Radio setter, so exclusivity, the checkbox refresh
        /// and RadioChanged all happen in one place.
        /// </summary>
        private void AddMarkButton_ButtonClick(object sender, EventArgs e)
        {
            Radio = ArticleMarkCreateProcessPanel.RadioType.Add;
        }

        private void MoveMarkButton_ButtonClick(object sender, EventArgs e)
        {
            Radio = ArticleMarkCreateProcessPanel.RadioType.Move;
        }

        private void DeleteMarkButton_ButtonClick(object sender, EventArgs e)
        {
            Radio = ArticleMarkCreateProcessPanel.RadioType.Delete;
        }

        private void ModifyMarkButton_ButtonClick(object sender, EventArgs e)
        {
            Radio = ArticleMarkCreateProcessPanel.RadioType.Modify;
        }

        private void TurnMarkButton_ButtonClick(object sender, EventArgs e)
        {
            Radio = ArticleMarkCreateProcessPanel.RadioType.Turn;
        }

        private void SizeMarkButton_ButtonClick(object sender, EventArgs e)
        {
            Radio = ArticleMarkCreateProcessPanel.RadioType.Size;
        }

        /// <summary>
        /// This raises SelectChanged with null EventArgs, the same pattern as the other event
        /// relays.
        /// </summary>
        private void CheckBoxAllSelect_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_SelectChanged(this, null);
        }

        private void CheckBoxCenterPosition_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_PositionChanged(this, null);
        }

        /// <summary>
        /// When disposing, the component container is released first, and base.Dispose runs in
        /// finally so it still happens if that throws. On the finalizer path only the base is told
        /// to release.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Each control takes its layout and text from the resource entry matching its name. The
        /// buttons then get their image keys and click handlers. Layout is suspended while controls
        /// are added and resumed at the end, so it is computed once. The Controls.Add order sets
        /// the z-order, so the checkbox is first and topmost.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(
                typeof(ArticleMarkCreateProcessPanel));
            addMarkButton = new ValleLia.Forms.Controls.FlatButton();
            deleteMarkButton = new ValleLia.Forms.Controls.FlatButton();
            moveMarkButton = new ValleLia.Forms.Controls.FlatButton();
            modifyMarkButton = new ValleLia.Forms.Controls.FlatButton();
            turnMarkButton = new ValleLia.Forms.Controls.FlatButton();
            sizeMarkButton = new ValleLia.Forms.Controls.FlatButton();
            label1 = new Label();
            checkBoxCenterPosition = new CheckBox();
            this.SuspendLayout();
            // 
            // addMarkButton
            // 
            resources.ApplyResources(this.addMarkButton, "addMarkButton");
            this.addMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Add";
            this.addMarkButton.Name = "addMarkButton";
            this.addMarkButton.ShowImage = true;
            this.addMarkButton.ButtonClick += new System.EventHandler(this.AddMarkButton_ButtonClick);
            // 
            // deleteMarkButton
            // 
            resources.ApplyResources(this.deleteMarkButton, "deleteMarkButton");
            this.deleteMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Delete";
            this.deleteMarkButton.Name = "deleteMarkButton";
            this.deleteMarkButton.ShowImage = true;
            this.deleteMarkButton.ButtonClick += new System.EventHandler(this.DeleteMarkButton_ButtonClick);
            // 
            // moveMarkButton
            // 
            resources.ApplyResources(this.moveMarkButton, "moveMarkButton");
            this.moveMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Move";
            this.moveMarkButton.Name = "moveMarkButton";
            this.moveMarkButton.ShowImage = true;
            this.moveMarkButton.ButtonClick += new System.EventHandler(this.MoveMarkButton_ButtonClick);
            // 
            // modifyMarkButton
            // 
            resources.ApplyResources(this.modifyMarkButton, "modifyMarkButton");
            this.modifyMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Modify";
            this.modifyMarkButton.Name = "modifyMarkButton";
            this.modifyMarkButton.ShowImage = true;
            this.modifyMarkButton.ButtonClick += new System.EventHandler(this.ModifyMarkButton_ButtonClick);
            // 
            // turnMarkButton
            // 
            resources.ApplyResources(this.turnMarkButton, "turnMarkButton");
            this.turnMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Turn";
            this.turnMarkButton.Name = "turnMarkButton";
            this.turnMarkButton.ShowImage = true;
            this.turnMarkButton.ButtonClick += new System.EventHandler(this.TurnMarkButton_ButtonClick);
            // 
            // sizeMarkButton
            // 
            resources.ApplyResources(this.sizeMarkButton, "sizeMarkButton");
            this.sizeMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Size";
            this.sizeMarkButton.Name = "sizeMarkButton";
            this.sizeMarkButton.ShowImage = true;
            this.sizeMarkButton.ButtonClick += new System.EventHandler(this.SizeMarkButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            label1.BackColor = System.Drawing.SystemColors.ControlDark;
            label1.Name = "label1";
            // 
            // checkBoxCenterPosition
            // 
            resources.ApplyResources(this.checkBoxCenterPosition, "checkBoxCenterPosition");
            checkBoxCenterPosition.Name = "checkBoxCenterPosition";
            checkBoxCenterPosition.CheckedChanged += new System.EventHandler(this.CheckBoxCenterPosition_CheckedChanged);
            // 
            // ArticleMarkCreateProcessPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(checkBoxCenterPosition);
            Controls.Add(label1);
            Controls.Add(sizeMarkButton);
            Controls.Add(turnMarkButton);
            Controls.Add(modifyMarkButton);
            Controls.Add(moveMarkButton);
            Controls.Add(addMarkButton);
            Controls.Add(deleteMarkButton);
            Name = "ArticleMarkCreateProcessPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
