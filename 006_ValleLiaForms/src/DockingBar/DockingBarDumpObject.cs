/*
 * Docking bar that hosts a DumpObjectPanel and provides static entry points for showing objects in
 * the main form's "DumpObject" debug panel. The static methods look that panel up by key each
 * time. When the entry is missing or is not a DumpObjectPanel, they fall back to a new modeless
 * DumpObjectDialog.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms.Docking;

namespace ValleLia.Forms.DockingBar
{
	/// <summary>
  /// オブジェクト ルックアップ
	/// </summary>
	public class DockingBarDumpObject : DockingControl, IMainFormDebugPanel, IHelpTopic
	{
		#region Lifecycle

		public DockingBarDumpObject()
		{
			try
			{
				// パネル追加
				SetChildControl(new DumpObjectPanel(true));

			}
			catch
			{
				// Disposing before rethrowing releases the partly built bar if the panel
				// constructor or SetChildControl throws.
				Dispose(true);
        throw;
			}
		}

		#endregion

		#region Public Methods

    public static void ShowObject(object object1)
    {
      // With no second object the panel shows object1 alone, and the compare flags are not used on
      // that path.
      ShowObjects(object1, null, DumpObjectPanel.CompareFlags.None);
    }

    /// <summary>
    /// With add, adds the object under the name to the docked panel's rows and selects it;
    /// otherwise (or with no docked panel) shows it as ShowObject does.
    /// </summary>
    public static void ShowObject(object object1, string name, bool add)
    {
      // Without add, panel stays null and the call falls through; a missing entry or a panel of
      // another type also leads to the plain ShowObject path.
      DumpObjectPanel panel = add ? Application.MainForm["DumpObject"]?.Panel as DumpObjectPanel : null;
      if (panel != null)
      {
        panel.AddObjectWithSelect(object1, name);
        return;
      }
      ShowObject(object1);
    }

    public static void ShowObjects(object object1, object object2, DumpObjectPanel.CompareFlags compareFlags)
    {
      // 結果表示欄の取得
      IMainFormDebugPanel debugPanel = Application.MainForm["DumpObject"];
      // A null entry or a non-DumpObjectPanel falls to the dialog below, docked right on screen 1,
      // the first non-primary screen; with a single monitor no screen matches and the dialog keeps
      // its default centered placement.
      if (debugPanel != null)
      {
        DumpObjectPanel panel = debugPanel.Panel as DumpObjectPanel;
        if (panel != null)
        {
          // 見つかったら、そこに表示します。
          if (object2 != null)
          {
            panel.SetObject(object1, object2, compareFlags);
          }
          else
          {
            panel.SetObject(object1);
          }
          return;
        }
      }

      // 見つからなかったら、モードレスなダイアログを表示して、そこに表示する。
      DumpObjectDialog.ShowObject(object1, object2, "", compareFlags, DockStyle.Right, 1);

    }

    #endregion

    #region IHelpTopic メンバー

    /// <summary>
    /// GetHelpTopic
    /// </summary>
    /// <returns>string</returns>
    public virtual string GetHelpTopic()
    {
      return "Guide.DumpObject";
    }

    #endregion

		#region Properties

    public virtual UserControl Panel
    {
      get
      {
        foreach(var control in Controls)
        {
          // Returns the first child cast to UserControl, or null when there are no children; the
          // cast throws if that first child is not a UserControl.
          return (UserControl)control;
        }
        return null;
      }
    }

		#endregion
	}
}
