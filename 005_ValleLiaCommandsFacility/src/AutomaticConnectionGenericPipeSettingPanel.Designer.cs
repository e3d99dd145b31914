namespace ValleLia.Commands.Facility
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.ExceptionServices;
  using System.Security.Permissions;
  using static ValleLia.Application;

  public partial class AutomaticConnectionGenericPipeSettingPanel
  {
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
      this.SuspendLayout();
      // 
      // AutomaticConnectionGenericPipeSettingPanel
      // 
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Name = "AutomaticConnectionGenericPipeSettingPanel";
      this.Size = new Size(200, 150);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
