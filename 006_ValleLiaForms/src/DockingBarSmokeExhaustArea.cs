/*
 * A docking bar that gives a help topic key and, as a debug panel, exposes whatever user control
 * has been placed inside it.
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
    /// DockingBarSmokeExhaustArea の概要の説明です。
    /// </summary>
    public class DockingBarSmokeExhaustArea : DockingControl, IMainFormDebugPanel, IHelpTopic
    {
      public DockingBarSmokeExhaustArea()
      {
      }

      #region IHelpTopic メンバ

      public virtual string GetHelpTopic()
      {
        return "Main.SmokeExhaustAreaBar";
      }

      #endregion

      #region IMainFormDebugPanel メンバ

      public virtual UserControl Panel
      {
          get {
              // Returns the first child only, or null when the bar has no children; if the first
              // child is not a UserControl, the cast throws InvalidCastException.
              foreach(Control s in this.Controls)
              {
                return (UserControl)s;
              }
              return null;}
      }

      #endregion
    }
  }
}
