namespace ValleLia.Commands.Facility {
    
    
    public partial class AutomaticShaftRouteCreatePanel {
        
        private ValleLia.Forms.Controls.FlatButton shaftCreateButton;
        
        private ValleLia.Forms.Controls.ValueBox flowSelectValueBox;
        
        private ValleLia.Forms.Controls.FlatButton shaftCreateOptionButton;
        
        private System.ComponentModel.Container components = null;
        
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreatePanel));
            this.shaftCreateButton = new ValleLia.Forms.Controls.FlatButton();
            this.flowSelectValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.shaftCreateOptionButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // shaftCreateButton
            // 
            resources.ApplyResources(this.shaftCreateButton, "shaftCreateButton");
            this.shaftCreateButton.ButtonImageKey = "Enter";
            this.shaftCreateButton.FlatStyle = false;
            this.shaftCreateButton.Name = "shaftCreateButton";
            this.shaftCreateButton.ShowImage = true;
            this.shaftCreateButton.ButtonClick += new System.EventHandler(this.ShaftCreateButton_ButtonClick);
            // 
            // flowSelectValueBox
            // 
            resources.ApplyResources(this.flowSelectValueBox, "flowSelectValueBox");
            this.flowSelectValueBox.Name = "flowSelectValueBox";
            this.flowSelectValueBox.OwnerDrawItem = true;
            this.flowSelectValueBox.OwnerDropDown = true;
            this.flowSelectValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NoneButton;
            this.flowSelectValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.FlowSelectValueBox_DrawItem);
            this.flowSelectValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.FlowSelectValueBox_MeasureItem);
            this.flowSelectValueBox.PrevItem += new System.EventHandler(this.FlowSelectValueBox_PrevItem);
            this.flowSelectValueBox.NextItem += new System.EventHandler(this.FlowSelectValueBox_NextItem);
            this.flowSelectValueBox.DropDown += new System.EventHandler(this.FlowSelectValueBox_DropDown);
            // 
            // shaftCreateOptionButton
            // 
            resources.ApplyResources(this.shaftCreateOptionButton, "shaftCreateOptionButton");
            this.shaftCreateOptionButton.ButtonImageKey = "Enter";
            this.shaftCreateOptionButton.FlatStyle = false;
            this.shaftCreateOptionButton.Name = "shaftCreateOptionButton";
            this.shaftCreateOptionButton.ButtonClick += new System.EventHandler(this.ShaftCreateOptionButton_ButtonClick);
            // 
            // AutomaticShaftRouteCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.shaftCreateOptionButton);
            this.Controls.Add(this.flowSelectValueBox);
            this.Controls.Add(this.shaftCreateButton);
            this.Name = "AutomaticShaftRouteCreatePanel";
            this.ResumeLayout(false);
        }
    }
}
