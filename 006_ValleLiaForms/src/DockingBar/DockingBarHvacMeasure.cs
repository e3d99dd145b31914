/*
 * Declares a docking bar whose only code of its own is the IHelpTopic implementation; the
 * constructor adds no controls.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ValleLia.Web;
using ValleLia.Tools;
using ValleLia.Forms.Docking;

namespace ValleLia.Forms.DockingBar
{
	/// <summary>
	/// 空調計測バー
	/// </summary>
	public class DockingBarHvacMeasure : DockingControl, IHelpTopic
	{
		#region Lifecycle

		public DockingBarHvacMeasure()
		{
		}

    #endregion

    #region IHelpTopic メンバー

    /// <summary>
    /// GetHelpTopic
    /// </summary>
    /// <returns>string</returns>
    public virtual string GetHelpTopic()
    {
      // A fixed key, so every instance reports the same topic unless a subclass overrides this
      // virtual method.
      return "Main.HvacMeasureBar";
    }

    #endregion
  }
}
