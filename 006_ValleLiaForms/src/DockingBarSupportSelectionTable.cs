/*
 * A docking bar that gives a help topic key and, as a debug panel, exposes whatever user control
 * has been placed inside it.
 */
using ValleLia.Forms;
using ValleLia.Forms.Docking;
using ValleLia.Tools;

namespace ValleLia.Forms
{
  namespace DockingBar
  {
    /// <summary>
    /// サポートセレクションテーブルバーの概要の説明です。
    /// </summary>
    public class DockingBarSupportSelectionTable : DockingControl, IMainFormDebugPanel, IHelpTopic
    {
    
      public DockingBarSupportSelectionTable()
      {
      }

      #region IHelpTopic メンバ

      public virtual string GetHelpTopic()
      {
        return "Guide.DumpDatabase";
      }

      #endregion

      #region IMainFormDebugPanel メンバ

      public virtual System.Windows.Forms.UserControl Panel
      {
          get {
              // The loop exits on its first pass, so only the first child is returned; with no
              // children the result is null, and a first child that is not a UserControl throws on
              // the cast.
              foreach(System.Windows.Forms.Control s in this.Controls)
              {
                  return (System.Windows.Forms.UserControl)s;
              }
              return null;
          }
      }

      #endregion
    }
  }
}
