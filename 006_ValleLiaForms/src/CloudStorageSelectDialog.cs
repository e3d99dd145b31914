/*
 * Lists the cloud storage services that CloudStorageManager knows and returns the key of the one
 * the user picks, or null on cancel. Each row holds a ServiceItem, which pairs the key with the
 * name shown. The first service is selected in advance, and a double-click on a row works like OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Web.CloudStorage;

namespace ValleLia.Forms
{
	/// <summary>
	/// クラウド・ストレージのサービスを選ぶダイアログ
	/// </summary>
	public class CloudStorageSelectDialog : Form
	{
		private ListBox listBox;
		private Button buttonOK;
		private Button buttonCancel;

		private CloudStorageSelectDialog(string title)
		{
			listBox = new ListBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			listBox.SetBounds(12, 12, 260, 100);
			// A double-click closes the dialog with OK only when a row is selected. A double-click
			// on the empty area does nothing.
			listBox.DoubleClick += (sender, e) => { if (listBox.SelectedIndex >= 0) { DialogResult = DialogResult.OK; } };
			foreach (string key in CloudStorageManager.GetServiceKeys())
				listBox.Items.Add(new ServiceItem(key, CloudStorageManager.GetServiceName(key)));
			if (listBox.Items.Count > 0)
				listBox.SelectedIndex = 0;
			buttonOK.Text = LanguageText.InfomationDialog.Text02;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(116, 120, 75, 24);
			buttonCancel.Text = LanguageText.InfomationDialog.Text03;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(197, 120, 75, 24);
			Text = title;
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(284, 156);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.Add(listBox);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			ResumeLayout(false);
		}

		/// <summary>
		/// サービスを選ばせて、そのキーを返す。キャンセルなら null。
		/// </summary>
		public static string ShowDialog(string title)
		{
			return ShowDialog(title, false);
		}

		/// <summary>
		/// サービスを選ばせて、そのキーを返す。キャンセルなら null。
		/// </summary>
		/// <param name="title">タイトル</param>
		/// <param name="centerScreen">画面の中央に出すかどうか（呼び出し元のダイアログを隠している時）</param>
		public static string ShowDialog(string title, bool centerScreen)
		{
			using (CloudStorageSelectDialog dialog = new CloudStorageSelectDialog(title))
			{
				if (centerScreen)
					dialog.StartPosition = FormStartPosition.CenterScreen;
				if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
					return null;
				ServiceItem item = dialog.listBox.SelectedItem as ServiceItem;
				// When the list is empty, no item is selected and the result is null even after
				// OK.
				return item != null ? item.Key : null;
			}
		}

		private sealed class ServiceItem
		{
			public readonly string Key;
			private readonly string name;

			public ServiceItem(string key, string name)
			{
				Key = key;
				this.name = name;
			}

			public override string ToString()
			{
				// A service whose name is null or empty is listed under its key.
				return string.IsNullOrEmpty(name) ? Key : name;
			}
		}
	}
}
