namespace ValleLia.Commands.Facility
{
  using System;
  using System.Resources;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.ExceptionServices;
  using System.Security.Permissions;
  using static ValleLia.Application;
  using ValleLia.Forms.Controls;
  using ValleLia.Tools;

  public partial class AutomaticConnectionRefrigerantOrDrainProcessPanel
  {
    private ValleLia.Forms.Controls.ValueBox materialValueBox;

    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private Container components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false。</param>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          if (this.components != null)
          {
            ((IDisposable) this.components).Dispose();
          }
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

    #region コンポーネント デザイナで生成されたコード

    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(AutomaticConnectionRefrigerantOrDrainProcessPanel));

      this.materialValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.SuspendLayout();
      // 
      // materialValueBox
      // 
      resources.ApplyResources(this.materialValueBox, "materialValueBox");
      this.materialValueBox.Name = "materialValueBox";
      this.materialValueBox.ReadOnly = true;
      // 
      // AutomaticConnectionRefrigerantOrDrainProcessPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.materialValueBox);
      this.Name = "AutomaticConnectionRefrigerantOrDrainProcessPanel";
      this.ResumeLayout(false);
    }

    #endregion
  }
}
