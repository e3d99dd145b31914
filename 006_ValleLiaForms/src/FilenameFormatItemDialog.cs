/*
 * Lets the user edit one filename format item through an embedded
 * FilenameFormatItemModifiablePanel, with OK and Cancel buttons. Before showing the dialog, the
 * caller sets EditMode and SelectPdfAuto and fills namesForUniqueCheck with the names already in
 * use. On load the panel is initialized. In edit mode, the item's own name is then removed from
 * that set. Closing with OK flushes the panel and validates the item, and any line breaks in it
 * are removed only after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Forms
{
	public class FilenameFormatItemDialog : Form
	{
		private Button buttonOK;

		private Button buttonCancel;

		private FilenameFormatItemModifiablePanel modifiablePanel;

        private System.ComponentModel.IContainer components;

		public bool EditMode;

		public bool SelectPdfAuto;

		/// <summary>
		/// Names that the item must not reuse; the constructor creates it empty, and the private
		/// Validate overload checks the item's name against it.
		/// </summary>
		public HashSet<string> namesForUniqueCheck;

		public bool LocalSettingMode
		{
			get
			{
				return modifiablePanel.LocalSettingMode;
			}
			set
			{
				modifiablePanel.LocalSettingMode = value;
			}
		}

		public FilenameFormatItem Item
		{
			get
			{
                var ret = modifiablePanel.Item;
				return ret;
			}
		}

		public List<FilenameFormatLinkItem> LinkItems
		{
			get
			{
                var ret = modifiablePanel.LinkItems;
				return ret;
			}
		}

		public HashSet<string> UsedNames
		{
			get
			{
				return namesForUniqueCheck;
			}
		}

		public FilenameFormatItemDialog()
		{
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
				// The size that InitializeComponent and the resources produce becomes the minimum,
				// and the form then starts at a DPI-scaled 376 by 150.
				Size fMinSize = base.Size;
				MinimumSize = fMinSize;
				Size dialogSize = new Size(DpiHelper.ToDevice(376), DpiHelper.ToDevice(150));
				base.Size = dialogSize;
				namesForUniqueCheck = new HashSet<string>();
			}
			catch
			{
				// Disposes the partly built form before rethrowing, so a failed constructor leaves
				// no undisposed controls.
				Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FilenameFormatItemDialog));
			buttonOK = new Button();
			buttonCancel = new Button();
			modifiablePanel = new FilenameFormatItemModifiablePanel();
			SuspendLayout();
			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.UseVisualStyleBackColor = true;
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(modifiablePanel, "modifiablePanel");
			modifiablePanel.Name = "modifiablePanel";
			modifiablePanel.NameBoxStyle = ValueBoxStyle.Normal;
			modifiablePanel.NameEnabled = true;
			modifiablePanel.ButtonAddClicked += new System.EventHandler<FilenameFormatLinkClickedArgs>(ModifiablePanel_ButtonAddClicked);
			modifiablePanel.LinkParameterClicked += new System.EventHandler<FilenameFormatLinkClickedArgs>(ModifiablePanel_LinkParameterClicked);
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			CancelButton = buttonCancel;
			Controls.Add(modifiablePanel);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FilenameFormatItemDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			ResumeLayout(false);
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			modifiablePanel.Initialize();
			// Initialize must run before Item.Name is read. Removing the item's own name keeps an
			// unchanged name from failing the duplicate check.
			if (EditMode)
			{
                var tName = modifiablePanel.Item.Name;
				namesForUniqueCheck.Remove(tName);
			}
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			if (SelectPdfAuto)
			{
				modifiablePanel.NameEnabled = false;
				MessageBox.ShowWarning("[ファイル]-[PDFファイルの自動保存]で選択中のため名前の編集はできません。");
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only an OK close is validated; Cancel closes without checks.
			if (DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				modifiablePanel.Flush();
                var tMsg = Validate(modifiablePanel.Item);
                if (!string.IsNullOrEmpty(tMsg))
				{
					// Cancelling the close keeps the dialog open with the user's input intact.
					e.Cancel = true;
					MessageBox.ShowError(tMsg, Text);
					return;
				}
				// Any answer other than Yes keeps the dialog open and leaves the line breaks in
				// place.
				if (modifiablePanel.Item.ContainsCRLF && MessageBox.ShowWarningYesNo("改行を削除して登録しますがよろしいですか？", Text) != System.Windows.Forms.DialogResult.Yes)
				{
					e.Cancel = true;
					return;
				}
                modifiablePanel.Item.RemoveCRLF();
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Runs the checks in order and returns the first failing message, or an empty string if
		/// all pass. A name such as "  " trims to "" and counts as missing. noNameEmptyCheck skips
		/// the name check, and a null names set skips the duplicate check.
		/// </summary>
		private static string Validate(FilenameFormatItem formatItem, bool noNameEmptyCheck, HashSet<string> names)
		{
			if (!noNameEmptyCheck && (string.IsNullOrEmpty(formatItem.Name) || string.IsNullOrEmpty(formatItem.Name.Trim())))
			{
                return "名前が指定されていません。";
			}
			if (names != null && names.Contains(formatItem.Name))
			{
                return "名前が重複しています。";
			}
			if (formatItem.IsFormatEmpty)
			{
                return "フォーマットが空です。";
			}
			if (!formatItem.ExistsLinkItem)
			{
                return "リンク項目が指定されていません。";
			}
            return "";
		}

		private string Validate(FilenameFormatItem formatItem)
		{
            var ret = Validate(formatItem, false, namesForUniqueCheck);
			return ret;
		}

		/// <summary>
		/// Public entry that never performs the duplicate-name check.
		/// </summary>
		public static string Validate(FilenameFormatItem formatItem, bool noNameEmptyCheck)
		{
			return Validate(formatItem, noNameEmptyCheck, null);
		}

		private void ModifiablePanel_LinkParameterClicked(object sender, FilenameFormatLinkClickedArgs e)
		{
			ModalDialog.Show(new FilenameFormatItemComponentDialog(e), this);
		}

		private void ModifiablePanel_ButtonAddClicked(object sender, FilenameFormatLinkClickedArgs e)
		{
			ModalDialog.Show(new FilenameFormatItemComponentDialog(e), this);
		}
	}
}
