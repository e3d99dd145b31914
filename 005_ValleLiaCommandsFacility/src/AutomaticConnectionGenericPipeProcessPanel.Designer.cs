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
  using ValleLia.Forms.Controls;
  using ValleLia.Tools;

  public partial class AutomaticConnectionGenericPipeProcessPanel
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
      this.materialValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.SuspendLayout();
      // 
      // materialValueBox
      // 
      this.materialValueBox.Location = new Point(0, 0);
      this.materialValueBox.Name = "materialValueBox";
      this.materialValueBox.ReadOnly = true;
      this.materialValueBox.Size = new Size(300, 22);
      this.materialValueBox.TabIndex = 8;
      this.materialValueBox.Title = "材料";
      this.materialValueBox.TitleWidth = 40;
      this.materialValueBox.Value = "自動(レイヤーの材料)";
      // 
      // AutomaticConnectionGenericPipeProcessPanel
      // 
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.materialValueBox);
      this.Name = "AutomaticConnectionGenericPipeProcessPanel";
      this.Size = new Size(300, 22);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
