namespace ValleLia.Forms
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  using ValleLia.Forms.Controls;
  using Label = System.Windows.Forms.Label;
  using RadioButton = System.Windows.Forms.RadioButton;

  /// <summary>
  /// A control that allows the user to configure file settings associated with the cloud storage.
  /// </summary>
  public partial class CloudStorageFileSettings
  {
    private FlatButton clearCacheButton;
    private GroupBox groupBox1;
    private GroupBox groupBox2;
    private Label label1;
    private Label label2;
    private Label label3;
    private RadioButton dontForceLoadRadioButton;
    private RadioButton forceLoadRadioButton;
    private RadioButton useGlobalCacheRadioButton;
    private RadioButton useLocalCacheRadioButton;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private Container components = null;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloudStorageFileSettings));
      this.clearCacheButton = new ValleLia.Forms.Controls.FlatButton();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.useGlobalCacheRadioButton = new System.Windows.Forms.RadioButton();
      this.useLocalCacheRadioButton = new System.Windows.Forms.RadioButton();
      this.forceLoadRadioButton = new System.Windows.Forms.RadioButton();
      this.dontForceLoadRadioButton = new System.Windows.Forms.RadioButton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
      // 
      // clearCacheButton
      // 
      resources.ApplyResources(this.clearCacheButton, "clearCacheButton");
      this.clearCacheButton.FlatStyle = false;
      this.clearCacheButton.Name = "clearCacheButton";
      this.clearCacheButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.clearCacheButton.ButtonClick += new System.EventHandler(this.ClearCacheButton_ButtonClick);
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
      // useGlobalCacheRadioButton
      // 
      resources.ApplyResources(this.useGlobalCacheRadioButton, "useGlobalCacheRadioButton");
      this.useGlobalCacheRadioButton.Name = "useGlobalCacheRadioButton";
      this.useGlobalCacheRadioButton.TabStop = true;
      this.useGlobalCacheRadioButton.UseVisualStyleBackColor = true;
      // 
      // useLocalCacheRadioButton
      // 
      resources.ApplyResources(this.useLocalCacheRadioButton, "useLocalCacheRadioButton");
      this.useLocalCacheRadioButton.Name = "useLocalCacheRadioButton";
      this.useLocalCacheRadioButton.TabStop = true;
      this.useLocalCacheRadioButton.UseVisualStyleBackColor = true;
      this.useLocalCacheRadioButton.CheckedChanged += new System.EventHandler(this.UseLocalCacheRadioButton_CheckedChanged);
      // 
      // forceLoadRadioButton
      // 
      resources.ApplyResources(this.forceLoadRadioButton, "forceLoadRadioButton");
      this.forceLoadRadioButton.Name = "forceLoadRadioButton";
      this.forceLoadRadioButton.TabStop = true;
      this.forceLoadRadioButton.UseVisualStyleBackColor = true;
      // 
      // dontForceLoadRadioButton
      // 
      resources.ApplyResources(this.dontForceLoadRadioButton, "dontForceLoadRadioButton");
      this.dontForceLoadRadioButton.Name = "dontForceLoadRadioButton";
      this.dontForceLoadRadioButton.TabStop = true;
      this.dontForceLoadRadioButton.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.useLocalCacheRadioButton);
      this.groupBox1.Controls.Add(this.useGlobalCacheRadioButton);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.dontForceLoadRadioButton);
      this.groupBox2.Controls.Add(this.forceLoadRadioButton);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // CloudStorageFileSettings
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.clearCacheButton);
      this.Controls.Add(this.groupBox1);
      this.Name = "CloudStorageFileSettings";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
