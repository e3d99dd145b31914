/*
 * Shows a small tool window holding one pickup button and reports the button's click to its owner.
 * The form registers itself with Application.FormManager as a drop-down when shown and removes
 * itself in OnClosed, so closing it by Enter, Escape or the button also ends that registration.
 */
namespace ValleLia.Commands
{
    public class DataLinkDefineExcelMappingPanel : System.Windows.Forms.Form
    {
        private ValleLia.Forms.Controls.FlatButton flatButtonPickup;
        private System.ComponentModel.Container components;
        public DataLinkDefineExcelMappingPanel()
        {
            // Stays false if setup throws, so the finally block disposes the partly built form.
            bool initialized = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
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
                new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelMappingPanel));
            flatButtonPickup = new ValleLia.Forms.Controls.FlatButton();
            SuspendLayout();
            resources.ApplyResources(flatButtonPickup, "flatButtonPickup");
            flatButtonPickup.Name = "flatButtonPickup";
            flatButtonPickup.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            flatButtonPickup.Click += new System.EventHandler(FlatButtonPickup_Click);
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ControlBox = false;
            Controls.Add(flatButtonPickup);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DataLinkDefineExcelMappingPanel";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }


        public event System.EventHandler PickupButtonClicked;
        protected void raise_PickupButtonClicked(object value0, System.EventArgs value1)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            var pickupButtonClicked = PickupButtonClicked;
            if (pickupButtonClicked != null)
            {
                pickupButtonClicked(value0, value1);
            }
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Enter and Escape both close the panel and report the key as handled, so neither
            // reaches other controls.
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
            // Paired with the Remove call in OnClosed.
            Application.FormManager.AddDropDown(this);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }

        private void FlatButtonPickup_Click(object sender, System.EventArgs e)
        {
            // The panel is closed before the event is raised, and handlers receive null for both
            // sender and arguments, so they must not rely on either.
            Close();
            raise_PickupButtonClicked(null, null);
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
