using System.Windows.Forms;

namespace ValleLia.Forms
{
	public partial class SelectFolderDialog
	{
		/// <summary>
		/// Lets the user pick a folder, starting at SelectedPath and showing Title; OK puts the
		/// chosen folder in SelectedPath, any other result leaves it as it was.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = Title;
				dialog.SelectedPath = SelectedPath;
				DialogResult result = dialog.ShowDialog(owner);
				if (result == DialogResult.OK)
					SelectedPath = dialog.SelectedPath;
				return result;
			}
		}
	}
}
