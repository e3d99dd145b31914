using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// The frame the part's small dialogs share: OK and Cancel at the bottom right (Cancel closes; OK is the caller's,
	/// by its DialogResult or a Click handler), no minimize or maximize box, not in the task bar, centred on the owner.
	/// </summary>
	internal static class DialogLayout
	{
		public static void SetUp(Form form, Button ok, Button cancel, System.Drawing.Size clientSize, bool sizable)
		{
			ok.Text = "OK";
			ok.Name = "buttonOK";
			ok.Location = new System.Drawing.Point(clientSize.Width - 166, clientSize.Height - 34);
			cancel.Text = "Cancel";
			cancel.Name = "buttonCancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new System.Drawing.Point(clientSize.Width - 85, clientSize.Height - 34);
			ok.Anchor = cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.AutoScaleMode = AutoScaleMode.Dpi;
			form.ClientSize = clientSize;
			form.Controls.Add(ok);
			form.Controls.Add(cancel);
			form.FormBorderStyle = sizable ? FormBorderStyle.SizableToolWindow : FormBorderStyle.FixedDialog;
			form.MinimizeBox = false;
			form.MaximizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			form.Name = form.GetType().Name;
		}
	}
}
