/*
 * A docking bar that reports a help topic key and always allows its quick-access floating bar to
 * be overridden.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using ValleLia.Forms;
using ValleLia.Forms.Docking;
using ValleLia.Tools;

namespace ValleLia.Forms
{
  namespace DockingBar
  {
    /// <summary>
    /// 拡大縮小バーの概要の説明です。
    /// </summary>
    public class DockingBarZoom : DockingControl, IHelpTopic
    {
    
      public DockingBarZoom()
      {
      }

      /// <summary>
      /// クイックアクセス・フローティングバーを上書きするかどうかを取得する。
      /// true : 容認
      /// </summary>
      public override bool OverrideQuickAccessFloatingBar
      {
        // Always true for this bar, as in the viewport bar.
        get{ return true; }
      }

      // IHelpTopic メンバ

      public virtual string GetHelpTopic()
      {
        return "Main.ZoomBar";
      }
    }
  }
}
