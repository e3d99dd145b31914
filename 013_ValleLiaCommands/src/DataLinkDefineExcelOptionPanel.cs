/*
 * Provides a drop-down option panel with two layouts: one with a single flat button, and one with
 * two check boxes. SetMode shows the matching panel at the form's origin and sizes the form to it,
 * and SetBounds then places the form by a given control. User actions are forwarded as events with
 * the panel as sender. The button closes the panel first, while the check boxes report each change
 * and leave it open. The form registers with Application.FormManager while shown.
 */
namespace ValleLia.Commands
{
    public class DataLinkDefineExcelOptionPanel : System.Windows.Forms.Form
    {
        private ValleLia.Forms.Controls.FlatButton flatButton;
        private System.Windows.Forms.CheckBox checkBoxFloor;
        private System.Windows.Forms.Panel panelMapping;
        private System.Windows.Forms.Panel panelFloor;
        private System.Windows.Forms.CheckBox checkBoxDrawing;
        private System.ComponentModel.Container components;
        public DataLinkDefineExcelOptionPanel()
        {
            bool initialized = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                // Starts in the one-button layout, so the form takes the mapping panel's size even
                // if SetMode is never called.
                SetMode(DataLinkDefineExcelOptionPanel.ModeFlag.OneButton);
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

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            var resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelOptionPanel));
            flatButton = new ValleLia.Forms.Controls.FlatButton();
            checkBoxFloor = new System.Windows.Forms.CheckBox();
            panelMapping = new System.Windows.Forms.Panel();
            panelFloor = new System.Windows.Forms.Panel();
            checkBoxDrawing = new System.Windows.Forms.CheckBox();
            panelMapping.SuspendLayout();
            panelFloor.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(flatButton, "flatButton");
            flatButton.Name = "flatButton";
            flatButton.ButtonClick += new System.EventHandler(FlatButtonMapping_ButtonClick);
            resources.ApplyResources(checkBoxFloor, "checkBoxFloor");
            checkBoxFloor.Name = "checkBoxFloor";
            checkBoxFloor.UseVisualStyleBackColor = true;
            checkBoxFloor.CheckedChanged += new System.EventHandler(CheckBoxFloor_CheckedChanged);
            resources.ApplyResources(panelMapping, "panelMapping");
            panelMapping.Controls.Add(flatButton);
            panelMapping.Name = "panelMapping";
            resources.ApplyResources(panelFloor, "panelFloor");
            panelFloor.Controls.Add(checkBoxDrawing);
            panelFloor.Controls.Add(checkBoxFloor);
            panelFloor.Name = "panelFloor";
            resources.ApplyResources(checkBoxDrawing, "checkBoxDrawing");
            checkBoxDrawing.Name = "checkBoxDrawing";
            checkBoxDrawing.UseVisualStyleBackColor = true;
            checkBoxDrawing.CheckedChanged += new System.EventHandler(CheckBoxDrawing_CheckedChanged);
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ControlBox = false;
            Controls.Add(panelFloor);
            Controls.Add(panelMapping);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DataLinkDefineExcelOptionPanel";
            ShowIcon = false;
            ShowInTaskbar = false;
            panelMapping.ResumeLayout(false);
            panelFloor.ResumeLayout(false);
            panelFloor.PerformLayout();
            ResumeLayout(false);
        }

        public enum ModeFlag
        {
            OneButton,
            PartsCount
        }

        public event System.EventHandler FlatButtonClicked;
        protected void raise_FlatButtonClicked(object value0, System.EventArgs value1)
        {
            // The local copy guards against the handler list changing between the check and the
            // call. The other two raise methods use the same pattern.
            var flatButtonClicked = FlatButtonClicked;
            if (flatButtonClicked != null)
            {
                flatButtonClicked(value0, value1);
            }
        }

        public event System.EventHandler FloorSettingCheckedChanged;
        protected void raise_FloorSettingCheckedChanged(object value0, System.EventArgs value1)
        {
            var floorSettingCheckedChanged = FloorSettingCheckedChanged;
            if (floorSettingCheckedChanged != null)
            {
                floorSettingCheckedChanged(value0, value1);
            }
        }

        public event System.EventHandler FromDrawingCheckedChanged;
        protected void raise_FromDrawingCheckedChanged(object value0, System.EventArgs value1)
        {
            var fromDrawingCheckedChanged = FromDrawingCheckedChanged;
            if (fromDrawingCheckedChanged != null)
            {
                fromDrawingCheckedChanged(value0, value1);
            }
        }

        public bool EnabledFlatButton
        {
            set
            {
                flatButton.Enabled = value;
            }
        }

        public string FlatButtonText
        {
            set
            {
                flatButton.ButtonText = value;
            }
        }
        public bool EnabledFloorCheckButton
        {
            set
            {
                checkBoxFloor.Enabled = value;
            }
        }
        /// <summary>
        /// Setting a different value raises CheckedChanged and so FloorSettingCheckedChanged, just
        /// as a user click would.
        /// </summary>
        public bool CheckedFloorCheckButton
        {
            get
            {
                return checkBoxFloor.Checked;
            }
            set
            {
                checkBoxFloor.Checked = value;
            }
        }
        /// <summary>
        /// Setting a different value likewise raises FromDrawingCheckedChanged.
        /// </summary>
        public bool CheckedFromDrawingCheckButton
        {
            get
            {
                return checkBoxDrawing.Checked;
            }
            set
            {
                checkBoxDrawing.Checked = value;
            }
        }
        public void SetBounds(System.Windows.Forms.Control control)
        {
            // The control must have a parent, because its bounds are relative to that parent and
            // are converted to screen coordinates there. The current form size is passed on, so
            // SetMode has to run first whenever the layout changes.
            var parent = control.Parent;
            Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(parent.RectangleToScreen(control.Bounds), base.Size,
                true);
        }

        public void SetMode(ModeFlag flag)
        {
            // Layout is suspended so that hiding, moving and resizing happen in one pass.
            SuspendLayout();
            if (flag == ModeFlag.PartsCount)
            {
                flatButton.Visible = false;
                panelFloor.Visible = true;
                // The floor panel moves to the origin and the form takes exactly its size, leaving
                // only the check boxes in view.
                System.Drawing.Point location = new System.Drawing.Point(0, 0);
                panelFloor.Location = location;
                System.Drawing.Size size = panelFloor.Size;
                Size = size;
            }
            else
            {
                // The hidden state of flatButton is reset here, so switching back from
                // PartsCount shows the button again inside the visible mapping panel.
                flatButton.Visible = true;
                panelMapping.Visible = true;
                panelFloor.Visible = false;
                var location2 = new System.Drawing.Point(0, 0);
                panelMapping.Location = location2;
                var size2 = panelMapping.Size;
                Size = size2;
            }

            ResumeLayout(false);
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Enter and Escape close the panel and are consumed.
            if (keyData == System.Windows.Forms.Keys.Return)
            {
                Close();
                return true;
            }

            if (keyData == System.Windows.Forms.Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // Registered here and removed again in OnClosed.
            Application.FormManager.AddDropDown(this);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }

        private void FlatButtonMapping_ButtonClick(object sender, System.EventArgs e)
        {
            // The panel is closed before the event is raised. The sender is this panel and the
            // arguments are null.
            Close();
            raise_FlatButtonClicked(this, null);
        }

        private void CheckBoxFloor_CheckedChanged(object sender, System.EventArgs e)
        {
            // Fires on every change of the check box, including changes made through
            // CheckedFloorCheckButton, and the panel stays open.
            raise_FloorSettingCheckedChanged(this, null);
        }

        private void CheckBoxDrawing_CheckedChanged(object sender, System.EventArgs e)
        {
            raise_FromDrawingCheckedChanged(this, null);
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(disposing);
        }
    }
}
