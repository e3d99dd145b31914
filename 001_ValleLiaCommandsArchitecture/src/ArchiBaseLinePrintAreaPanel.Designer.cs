namespace ValleLia.Commands.Architecture
{
    partial class ArchiBaseLinePrintAreaPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    // enssure call of dispose of base class
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiBaseLinePrintAreaPanel));
            this.twoPointsButton = new ValleLia.Forms.Controls.FlatButton();
            this.rectangleButton = new ValleLia.Forms.Controls.FlatButton();
            this.resetButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // twoPointsButton
            // 
            resources.ApplyResources(this.twoPointsButton, "twoPointsButton");
            this.twoPointsButton.ButtonImageKey = "Cmd.Architecture.ArchiBaseLinePrintArea.TwoPoints";
            this.twoPointsButton.LargeImage = true;
            this.twoPointsButton.Name = "twoPointsButton";
            this.twoPointsButton.ShowImage = true;
            this.twoPointsButton.Vertical = true;
            this.twoPointsButton.ButtonClick += new System.EventHandler(this.TwoPointsButton_ButtonClick);
            // 
            // rectangleButton
            // 
            resources.ApplyResources(this.rectangleButton, "rectangleButton");
            this.rectangleButton.ButtonImageKey = "Cmd.Architecture.ArchiBaseLinePrintArea.Rectangle";
            this.rectangleButton.LargeImage = true;
            this.rectangleButton.Name = "rectangleButton";
            this.rectangleButton.ShowImage = true;
            this.rectangleButton.Vertical = true;
            this.rectangleButton.ButtonClick += new System.EventHandler(this.RectangleButton_ButtonClick);
            // 
            // resetButton
            // 
            resources.ApplyResources(this.resetButton, "resetButton");
            this.resetButton.ButtonImageKey = "Cmd.Architecture.ArchiBaseLinePrintArea.Reset";
            this.resetButton.LargeImage = true;
            this.resetButton.Name = "resetButton";
            this.resetButton.ShowImage = true;
            this.resetButton.Vertical = true;
            this.resetButton.ButtonClick += new System.EventHandler(this.ResetButton_ButtonClick);
            // 
            // ArchiBaseLinePrintAreaPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.twoPointsButton);
            this.Controls.Add(this.rectangleButton);
            this.Controls.Add(this.resetButton);
            this.Name = "ArchiBaseLinePrintAreaPanel";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
