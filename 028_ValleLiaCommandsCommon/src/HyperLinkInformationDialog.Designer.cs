using System.ComponentModel;

namespace ValleLia.Commands.Common
{
  public partial class HyperLinkInformationDialog :
    System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button noButton;
    private System.Windows.Forms.Button yesButton;
    private System.Windows.Forms.Label messageLabel2;
    private System.Windows.Forms.CheckBox eternalCheckBox;
    private System.Windows.Forms.Label messageLabel1;

    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private Container components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region コンポーネント デザイナで生成されたコード

    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HyperLinkInformationDialog));
      this.noButton = new System.Windows.Forms.Button();
      this.yesButton = new System.Windows.Forms.Button();
      this.messageLabel2 = new System.Windows.Forms.Label();
      this.eternalCheckBox = new System.Windows.Forms.CheckBox();
      this.messageLabel1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // noButton
      // 
      resources.ApplyResources(this.noButton, "noButton");
      this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
      this.noButton.Name = "noButton";
      this.noButton.UseVisualStyleBackColor = true;
      // 
      // yesButton
      // 
      resources.ApplyResources(this.yesButton, "yesButton");
      this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this.yesButton.Name = "yesButton";
      this.yesButton.UseVisualStyleBackColor = true;
      // 
      // messageLabel2
      // 
      resources.ApplyResources(this.messageLabel2, "messageLabel2");
      this.messageLabel2.Name = "messageLabel2";
      // 
      // eternalCheckBox
      // 
      resources.ApplyResources(this.eternalCheckBox, "eternalCheckBox");
      this.eternalCheckBox.Name = "eternalCheckBox";
      this.eternalCheckBox.UseVisualStyleBackColor = true;
      // 
      // messageLabel1
      // 
      resources.ApplyResources(this.messageLabel1, "messageLabel1");
      this.messageLabel1.Name = "messageLabel1";
      // 
      // HyperLinkInformationDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AcceptButton = this.yesButton;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.noButton;
      this.Controls.Add(this.messageLabel1);
      this.Controls.Add(this.eternalCheckBox);
      this.Controls.Add(this.messageLabel2);
      this.Controls.Add(this.noButton);
      this.Controls.Add(this.yesButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "HyperLinkInformationDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
