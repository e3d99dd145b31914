namespace ValleLia.Commands.General {
	partial class ChartFormatContext {

		#region -- Component Designer generated code --
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// This method is used by Visual Designer.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartFormatContext));
			this.appendModeButton = new ValleLia.Forms.Controls.FlatButton();
			this.clearSelectionButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// appendModeButton
			// 
			resources.ApplyResources(this.appendModeButton, "appendModeButton");
			this.appendModeButton.FlatStyle = false;
			this.appendModeButton.Name = "appendModeButton";
			this.appendModeButton.ShowImage = true;
			this.appendModeButton.Click += new System.EventHandler(this.appendModeButton_Click);
			// 
			// clearSelectionButton
			// 
			resources.ApplyResources(this.clearSelectionButton, "clearSelectionButton");
			this.clearSelectionButton.FlatStyle = false;
			this.clearSelectionButton.Name = "clearSelectionButton";
			this.clearSelectionButton.ShowImage = true;
			this.clearSelectionButton.Click += new System.EventHandler(this.clearSelectionButton_Click);
			// 
			// ChartFormatContext
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.appendModeButton);
			this.Controls.Add(this.clearSelectionButton);
			this.Name = "ChartFormatContext";
			this.ResumeLayout(false);
		}
		#endregion

		private ValleLia.Forms.Controls.FlatButton appendModeButton;
		private ValleLia.Forms.Controls.FlatButton clearSelectionButton;
	}
}
