using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;

public partial class EdgeMarkLabel : Label
{
  /// <summary>
  /// 必要なデザイナ変数です。
  /// </summary>
  private System.ComponentModel.Container components = null;

  /// <summary>
  /// 使用されているリソースに対してクリーンアップを実行します。
  /// </summary>
  /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      components?.Dispose();
    }
    base.Dispose(disposing);
  }
}
