/*
 * A docking bar with no behaviour of its own beyond reporting a fixed help topic key through
 * IHelpTopic.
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
    /// エンティティの集約ビューの概要の説明です。
    /// </summary>
    public class DockingBarEntityTree : DockingControl, IHelpTopic
    {
    
      public DockingBarEntityTree()
      {
      }

      #region IHelpTopic メンバ

      /// <summary>
      /// Virtual, so a derived bar can return a different topic key.
      /// </summary>
      public virtual string GetHelpTopic()
      {
        return "Main.EntityTreeBar";
      }

      #endregion
    }
  }
}
