/*
 * A docking bar that allows its quick-access floating bar to be overridden and passes state
 * refreshes to its child controls. UpdateState does this only while IsShowSelected is true.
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
    /// ビューポートバーの概要の説明です。
    /// </summary>
    public class DockingBarViewport : DockingControl, IHelpTopic
    {
    
      public DockingBarViewport()
      {
      }

      /// <summary>
      /// クイックアクセス・フローティングバーを上書きするかどうかを取得する。
      /// true : 容認
      /// </summary>
      public override bool OverrideQuickAccessFloatingBar
      {
          // Always true for this bar.
          get{ return true; }
      }

      /// <summary>
      /// ビューポートバーの更新処理
      /// </summary>
      public void UpdateState()
      {
        // When the bar is not shown as selected, nothing is refreshed.
        if(this.IsShowSelected)
        {
          foreach(Control s in this.Controls)
          {
            // Children that do not implement IDockingBarViewportChild are skipped without error.
            IDockingBarViewportChild child = s as IDockingBarViewportChild;
            if(null != child)
              child.UpdateState();
          }
        }
      }

      #region IHelpTopic メンバ

      public virtual string GetHelpTopic()
      {
        return "Guide.AroundView";
      }

      #endregion
    }
  }
}
