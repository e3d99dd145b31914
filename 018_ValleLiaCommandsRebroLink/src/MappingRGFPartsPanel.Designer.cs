namespace ValleLia.Commands.RebroLink {
	partial class MappingRGFPartsPanel {

		private System.Windows.Forms.Label partsTreeLabel;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.partsTreeLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // partsTreeLabel
            // 
            this.partsTreeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.partsTreeLabel.AutoEllipsis = true;
            this.partsTreeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.partsTreeLabel.Location = new System.Drawing.Point(22, 3);
            this.partsTreeLabel.Name = "partsTreeLabel";
            this.partsTreeLabel.Size = new System.Drawing.Size(341, 20);
            this.partsTreeLabel.TabIndex = 9;
            this.partsTreeLabel.Text = "型番";
            this.partsTreeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MappingRGFPartsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.partsTreeLabel);
            this.Name = "MappingRGFPartsPanel";
            this.Size = new System.Drawing.Size(387, 224);
            this.ResumeLayout(false);

		}

		#endregion

    }
}
