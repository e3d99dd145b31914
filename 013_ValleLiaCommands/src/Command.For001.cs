namespace ValleLia.Commands
{
    using System.Windows.Forms;

    /// <summary>
    /// How a command's panel is shown (the architecture commands add their size panels as floating).
    /// </summary>
    public enum PanelType
    {
        /// <summary>On the command's ribbon page</summary>
        Docked = 0,
        /// <summary>Floating over the drawing</summary>
        Floating = 1,
    }

    /// <summary>
    /// Members of Command that the architecture commands call.
    /// </summary>
    public partial class Command
    {
        /// <summary>
        /// パネルの追加
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <param name="type">表示の種類</param>
        public void AddPanel(Control control, PanelType type) {
            // The command's ribbon page holds no floating windows: a floating panel takes its
            // place on the page as a docked one does.
            InsertPanel(-1, control, false, true);
        }
    }
}
