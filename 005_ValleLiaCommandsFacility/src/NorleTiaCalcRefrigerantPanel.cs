/*
 * Four WinForms panels that implement ICommandChildPanel: a start panel with one button, a target
 * panel with three radio buttons, a wait panel with a cancel button, and a result panel with
 * update and cancel buttons. Each constructor builds its controls from the class's resources,
 * applies the default font and sets Text, and disposes the control if setup throws. Button clicks
 * and radio selections are re-raised as the panel's own events, with the panel as sender and
 * EventArgs.Empty, so a host subscribes to the panel rather than to the inner controls. Only the
 * target panel does anything in AcquireParameters and UpdateParameters: it loads an integer
 * application parameter into the radio buttons and saves the checked button back under the same
 * key.
 */
namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Holds no state beyond its controls; StartButtonEnabled lets the host toggle the button, and
    /// a click is passed on as StartButtonClicked.
    /// </summary>
    public class NorleTiaCalcRefrigerantPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton startButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// DisposeComponents disposes this container only when it is non-null.
        /// </summary>
        private System.ComponentModel.Container components;

        public NorleTiaCalcRefrigerantPanel()
        {
            // constructed becomes true only after setup has finished. If InitializeComponent or the font
            // setup throws, the finally block disposes the partly built control, so its child
            // controls and handle are not left behind when the exception leaves the constructor.
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "冷媒選定";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// System.GC.KeepAlive keeps the panel reachable until the container has been disposed.
        /// </summary>
        private void DisposeComponents()
        {
            System.ComponentModel.Container container = this.components;
            if (container != null)
            {
                ((System.IDisposable)container).Dispose();
            }
            System.GC.KeepAlive(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The finally block makes base.Dispose(true) run even if disposing the container
            // throws, so child controls and the window handle are still released; the finalizer
            // path (disposing false) goes straight to the base class.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    System.GC.KeepAlive(this);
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
        /// Resources keyed by each control's name supply text, location and size. SuspendLayout and
        /// ResumeLayout(false) keep WinForms from laying out the panel after each property change
        /// and skip the immediate layout pass at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaCalcRefrigerantPanel));
            this.startButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // startButton
            // 
            this.startButton.ButtonImageKey = "Cmd.Operation.Enter";
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.FlatStyle = false;
            this.startButton.Name = "startButton";
            this.startButton.ShowImage = true;
            this.startButton.ButtonClick += new System.EventHandler(this.StartButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // NorleTiaCalcRefrigerantPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.startButton);
            this.Name = "NorleTiaCalcRefrigerantPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raised only from StartButton_ButtonClick, once per click of startButton.
        /// </summary>
        public event System.EventHandler StartButtonClicked;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_StartButtonClicked(object sender, System.EventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation; with no subscribers the click is ignored.
            System.EventHandler inner = this.StartButtonClicked;
            if (inner != null)
            {
                inner(sender, e);
            }
        }

        /// <summary>
        /// Reads and writes startButton.Enabled directly, so the value always matches what the user
        /// sees.
        /// </summary>
        public bool StartButtonEnabled
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool Return_Value = this.startButton.Enabled;
                System.GC.KeepAlive(this);
                return Return_Value;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.startButton.Enabled = value;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Empty because the start panel has no saved setting; it exists to satisfy
        /// ICommandChildPanel.
        /// </summary>
        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        private void StartButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Handlers receive the panel as sender, not the FlatButton that was clicked.
            this.raise_StartButtonClicked(this, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// Maps three radio buttons to an integer mode (0 drawing, 1 current view, 2 selected
    /// entities), stored under one application parameter key, and raises TargetChanged when a new
    /// button becomes checked.
    /// </summary>
    public class NorleTiaCalcRefrigerantTargetPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.RadioButton drawingRadioButton;
        private System.Windows.Forms.RadioButton currentViewRadioButton;
        private System.Windows.Forms.RadioButton selectedEntitiesRadioButton;
        private System.ComponentModel.Container components;

        public NorleTiaCalcRefrigerantTargetPanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "対象範囲";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            System.ComponentModel.Container container = this.components;
            if (container != null)
            {
                ((System.IDisposable)container).Dispose();
            }
            System.GC.KeepAlive(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    System.GC.KeepAlive(this);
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaCalcRefrigerantTargetPanel));
            this.drawingRadioButton = new System.Windows.Forms.RadioButton();
            this.currentViewRadioButton = new System.Windows.Forms.RadioButton();
            this.selectedEntitiesRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // drawingRadioButton
            // 
            resources.ApplyResources(this.drawingRadioButton, "drawingRadioButton");
            this.drawingRadioButton.Name = "drawingRadioButton";
            this.drawingRadioButton.TabStop = true;
            this.drawingRadioButton.UseVisualStyleBackColor = true;
            this.drawingRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // currentViewRadioButton
            // 
            resources.ApplyResources(this.currentViewRadioButton, "currentViewRadioButton");
            this.currentViewRadioButton.Name = "currentViewRadioButton";
            this.currentViewRadioButton.TabStop = true;
            this.currentViewRadioButton.UseVisualStyleBackColor = true;
            this.currentViewRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // selectedEntitiesRadioButton
            // 
            resources.ApplyResources(this.selectedEntitiesRadioButton, "selectedEntitiesRadioButton");
            this.selectedEntitiesRadioButton.Name = "selectedEntitiesRadioButton";
            this.selectedEntitiesRadioButton.TabStop = true;
            this.selectedEntitiesRadioButton.UseVisualStyleBackColor = true;
            this.selectedEntitiesRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // NorleTiaCalcRefrigerantTargetPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.selectedEntitiesRadioButton);
            this.Controls.Add(this.currentViewRadioButton);
            this.Controls.Add(this.drawingRadioButton);
            this.Name = "NorleTiaCalcRefrigerantTargetPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Setting true checks drawingRadioButton, and WinForms then unchecks the other radio
        /// buttons in the panel; setting false only unchecks this one and can leave no button
        /// checked.
        /// </summary>
        public bool IsDrawing
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool Return_Value = this.drawingRadioButton.Checked;
                System.GC.KeepAlive(this);
                return Return_Value;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.drawingRadioButton.Checked = value;
                System.GC.KeepAlive(this);
            }
        }

        public bool IsCurrentView
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool Return_Value = this.currentViewRadioButton.Checked;
                System.GC.KeepAlive(this);
                return Return_Value;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.currentViewRadioButton.Checked = value;
                System.GC.KeepAlive(this);
            }
        }

        public bool IsSelectedEntities
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool Return_Value = this.selectedEntitiesRadioButton.Checked;
                System.GC.KeepAlive(this);
                return Return_Value;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.selectedEntitiesRadioButton.Checked = value;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Fires once per change of selection, because RadioButton_CheckedChanged skips the button
        /// that was just unchecked.
        /// </summary>
        public event System.EventHandler TargetChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_TargetChanged(object sender, System.EventArgs e)
        {
            System.EventHandler inner = this.TargetChanged;
            if (inner != null)
            {
                inner(sender, e);
            }
        }

        /// <summary>
        /// A stored 0, 1 or 2 checks the matching button; any other value, such as 5 or -1, falls
        /// back to the drawing button. Checking a button that was not already checked raises
        /// CheckedChanged, so this method can also raise TargetChanged.
        /// </summary>
        public virtual void AcquireParameters()
        {
            int targetMode = 0;
            string text = "Cmd.Facility.NorleTiaCalcRefrigerant.Target";
            // GetInt32 is called with 0 as its second argument.
            targetMode = ValleLia.Application.Parameters.GetInt32(text, 0);
            switch (targetMode)
            {
                case 0:
                    this.IsDrawing = true;
                    break;
                case 1:
                    this.IsCurrentView = true;
                    break;
                case 2:
                    this.IsSelectedEntities = true;
                    break;
                default:
                    this.IsDrawing = true;
                    break;
            }
        }

        /// <summary>
        /// Reverses the mapping used by AcquireParameters. For example, with
        /// selectedEntitiesRadioButton checked, 2 is saved, and the next AcquireParameters checks
        /// that button again.
        /// </summary>
        public virtual void UpdateParameters()
        {
            int targetMode = 0;
            if (this.IsDrawing)
            {
                targetMode = 0;
            }
            else if (this.IsCurrentView)
            {
                targetMode = 1;
            }
            else
            {
                // If no button is checked, targetMode keeps its initial 0 and the whole drawing is saved.
                targetMode = this.IsSelectedEntities ? 2 : targetMode;
            }
            // This key must stay identical to the one in AcquireParameters, or a saved mode will
            // not be read back.
            string text = "Cmd.Facility.NorleTiaCalcRefrigerant.Target";
            ValleLia.Application.Parameters.set_Int32(text, targetMode);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// All three radio buttons share this handler, so any selection change ends up here.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            System.Windows.Forms.RadioButton radioButton = sender as System.Windows.Forms.RadioButton;
            // Unchecking a button also raises CheckedChanged; only the newly checked button passes
            // this test, which avoids a second TargetChanged per change.
            if (radioButton != null && radioButton.Checked)
            {
                this.raise_TargetChanged(this, System.EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Shown with a cancel button and three labels; its only behaviour is passing a cancel click on
    /// as CancelButtonClicked.
    /// </summary>
    public class NorleTiaCalcRefrigerantWaitPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton cancelButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components;

        public NorleTiaCalcRefrigerantWaitPanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "冷媒選定";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            System.ComponentModel.Container container = this.components;
            if (container != null)
            {
                ((System.IDisposable)container).Dispose();
            }
            System.GC.KeepAlive(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    System.GC.KeepAlive(this);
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaCalcRefrigerantWaitPanel));
            this.cancelButton = new ValleLia.Forms.Controls.FlatButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.FlatStyle = false;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.cancelButton.ButtonClick += new System.EventHandler(this.CancelButton_ButtonClick);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // NorleTiaCalcRefrigerantWaitPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "NorleTiaCalcRefrigerantWaitPanel";
            this.ResumeLayout(false);
        }

        public event System.EventHandler CancelButtonClicked;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_CancelButtonClicked(object sender, System.EventArgs e)
        {
            // With no subscriber, clicking cancel has no effect.
            System.EventHandler inner = this.CancelButtonClicked;
            if (inner != null)
            {
                inner(sender, e);
            }
        }

        /// <summary>
        /// Empty because the wait panel has no saved setting.
        /// </summary>
        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        private void CancelButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Handlers receive the panel, not the FlatButton, as sender.
            this.raise_CancelButtonClicked(this, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// Offers an update button and a cancel button and passes each click on as its own event; it
    /// saves no parameters.
    /// </summary>
    public class NorleTiaCalcRefrigerantResultPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.FlatButton updateButton;
        private ValleLia.Forms.Controls.FlatButton cancelButton;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Raised only from UpdateButton_ButtonClick; kept separate from CancelButtonClicked so the
        /// host can tell the two choices apart.
        /// </summary>
        public event System.EventHandler UpdateButtonClicked;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_UpdateButtonClicked(object sender, System.EventArgs e)
        {
            System.EventHandler inner = this.UpdateButtonClicked;
            if (inner != null)
            {
                inner(sender, e);
            }
        }

        /// <summary>
        /// Same name as the wait panel's event, but the two are separate events on separate panel
        /// types, and each needs its own subscription.
        /// </summary>
        public event System.EventHandler CancelButtonClicked;

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_CancelButtonClicked(object sender, System.EventArgs e)
        {
            System.EventHandler inner = this.CancelButtonClicked;
            if (inner != null)
            {
                inner(sender, e);
            }
        }

        public NorleTiaCalcRefrigerantResultPanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "冷媒選定";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            System.ComponentModel.Container container = this.components;
            if (container != null)
            {
                ((System.IDisposable)container).Dispose();
            }
            System.GC.KeepAlive(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    System.GC.KeepAlive(this);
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaCalcRefrigerantResultPanel));
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.updateButton = new ValleLia.Forms.Controls.FlatButton();
            this.cancelButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // updateButton
            // 
            resources.ApplyResources(this.updateButton, "updateButton");
            this.updateButton.FlatStyle = false;
            this.updateButton.Name = "updateButton";
            this.updateButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.updateButton.ButtonClick += new System.EventHandler(this.UpdateButton_ButtonClick);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.FlatStyle = false;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.cancelButton.ButtonClick += new System.EventHandler(this.CancelButton_ButtonClick);
            // 
            // NorleTiaCalcRefrigerantResultPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "NorleTiaCalcRefrigerantResultPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Empty because the result panel has no saved setting.
        /// </summary>
        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        /// <summary>
        /// Each button has its own handler, so a click on one button never raises the other
        /// button's event.
        /// </summary>
        private void UpdateButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.raise_UpdateButtonClicked(this, System.EventArgs.Empty);
        }

        private void CancelButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.raise_CancelButtonClicked(this, System.EventArgs.Empty);
        }
    }
}
