/*
 * A small modal dialog that lists args.LinkItems and preselects the component's current link item.
 * On OK it writes the chosen item back to the component and calls args.Apply.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ListBox = System.Windows.Forms.ListBox;

namespace ValleLia.Forms
{
	/// <summary>
	/// Chooses the link item of one filename format component; OK puts the component into the
	/// panel that asked (FilenameFormatLinkClickedArgs.Apply).
	/// </summary>
	public class FilenameFormatItemComponentDialog : Form
	{
		/// <summary>
		/// Supplies the list contents and receives the choice when the dialog closes with OK.
		/// </summary>
		private readonly FilenameFormatLinkClickedArgs args;
		private ListBox linkListBox;
		private Button buttonOK;
		private Button buttonCancel;

		public FilenameFormatItemComponentDialog(FilenameFormatLinkClickedArgs args)
		{
			this.args = args;
			linkListBox = new ListBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			linkListBox.SetBounds(12, 12, 260, 160);
			// Double-clicking a row sets DialogResult to OK, which closes a modal dialog just as
			// the OK button does; a double click with nothing selected does nothing.
			linkListBox.DoubleClick += (sender, e) => { if (linkListBox.SelectedIndex >= 0) { DialogResult = DialogResult.OK; } };
			foreach (FilenameFormatLinkItem linkItem in args.LinkItems)
			{
				int index = linkListBox.Items.Add(linkItem);
				// Preselects the entry equal to the component's current link item. With no match
				// the first entry is chosen, and an empty list leaves nothing selected.
				if (args.Component.LinkItem != null && args.Component.LinkItem.Equals(linkItem))
					linkListBox.SelectedIndex = index;
			}
			if (linkListBox.SelectedIndex < 0 && linkListBox.Items.Count > 0)
				linkListBox.SelectedIndex = 0;
			buttonOK.Text = LanguageText.InfomationDialog.Text02;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(116, 180, 75, 24);
			buttonCancel.Text = LanguageText.InfomationDialog.Text03;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(197, 180, 75, 24);
			// The title depends on whether the component is being added or changed.
			Text = args.IsNew ? "項目の追加" : "項目の変更";
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(284, 216);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { linkListBox, buttonOK, buttonCancel });
			ResumeLayout(false);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Runs after the base FormClosed handling. The component changes only on OK with a
			// selection: it gets a Clone of the listed item, not the item itself, and its text is
			// cleared before Apply.
			FilenameFormatLinkItem linkItem = linkListBox.SelectedItem as FilenameFormatLinkItem;
			if (DialogResult == DialogResult.OK && linkItem != null)
			{
				args.Component.LinkItem = linkItem.Clone();
				args.Component.Text = string.Empty;
				args.Apply();
			}
		}
	}
}
