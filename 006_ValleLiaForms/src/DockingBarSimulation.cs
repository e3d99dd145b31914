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
    /// シミュレーション バーの概要の説明です。
    /// </summary>
    public class DockingBarSimulation : DockingControl, IHelpTopic
    {
    
      public DockingBarSimulation()
      {
      }

      #region IHelpTopic メンバ

      /// <summary>
      /// Virtual, so a derived bar can return a different topic key.
      /// </summary>
      public virtual string GetHelpTopic()
      {
        return "Main.SimulationBar";
      }

      #endregion
    }
  }
}
