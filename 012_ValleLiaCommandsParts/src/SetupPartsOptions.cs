/*
 * A command opens a modal dialog that shows parts option flags as checkboxes, and it can start
 * when either the office license or the parts option flag is set. When the dialog is shown it
 * reads each flag from Application.PartsOptionSettings. When it closes it writes every checkbox
 * back, whichever way the form was closed. Each item's text is also its lookup key, so names,
 * GetCheckState and SetCheckState must use identical strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Entities;

namespace ValleLia.Commands.Parts
{
	public class SetupPartsOptions : Command
	{
		public SetupPartsOptions()
		{
		}

		public override bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
		{
			return Application.Info.OfficeLicense || Application.Info.PartsOption;
		}

		public override void OnStart()
		{
			Application.ModalDialog.Show(new SetupPartsOptionsDialog(), "Cmd.Parts.SetupPartsOptions.SetupPartsOptionsDialog");
			CommandEnd();
		}

		public override void OnEnd()
		{
		}
	}

	public class SetupPartsOptionsDialog : Form
	{
		String[]	names;
		private Button buttonOK;
		private ListView listViewFlags;
		private System.Windows.Forms.ColumnHeader columnOptions;
		private System.ComponentModel.Container components;

		public SetupPartsOptionsDialog()
		{
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				// The list view sorts ascending, so the order here does not set the display order.
				// A new option needs an entry here and a matching branch in both GetCheckState and
				// SetCheckState.
				names = new string[] { "ShowPaintArea", "すべての部材プロパティを表示", "ツールチップ_情報拡張", "図面の言語確認をしない", "部材の3Dを重ねる" };
				// This runs after InitializeComponent, so it overrides the designer's None border.
				FormBorderStyle = FormBorderStyle.Sizable;
			}
			catch
			{
				// Releases the partly built form before the exception is rethrown.
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager _resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupPartsOptionsDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.listViewFlags = new System.Windows.Forms.ListView();
			this.columnOptions = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			_resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// listViewFlags
			// 
			_resources.ApplyResources(this.listViewFlags, "listViewFlags");
			this.listViewFlags.CheckBoxes = true;
			this.listViewFlags.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnOptions});
			this.listViewFlags.FullRowSelect = true;
			this.listViewFlags.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewFlags.HideSelection = false;
			this.listViewFlags.MultiSelect = false;
			this.listViewFlags.Name = "listViewFlags";
			this.listViewFlags.ShowGroups = false;
			this.listViewFlags.ShowItemToolTips = true;
			this.listViewFlags.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewFlags.UseCompatibleStateImageBehavior = false;
			this.listViewFlags.View = System.Windows.Forms.View.Details;
			// 
			// columnOptions
			// 
			_resources.ApplyResources(this.columnOptions, "columnOptions");
			// 
			// SetupPartsOptionsDialog
			// 
			_resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonOK;
			this.Controls.Add(this.listViewFlags);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupPartsOptionsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				// Items.Add returns the new item, so its checkbox can be set from the current
				// setting in the same step.
				listViewFlags.Items.Add(name).Checked = GetCheckState(name);
			}
			// Runs after all items are added, so the column fits the longest name.
			listViewFlags.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
		}
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);

			// The cancel button is also buttonOK, so closing with Escape saves the checkboxes too.
			foreach (ListViewItem item in listViewFlags.Items)
				SetCheckState(item.Text, item.Checked);
		}
		private bool GetCheckState(string name)
		{
			if (name == "ShowPaintArea")
				return Application.PartsOptionSettings.ShowPaintArea;
			else if (name == "すべての部材プロパティを表示")
				return Application.PartsOptionSettings.ShowAllPartsProperties;
			else if (name == "ツールチップ_情報拡張")
				return Application.PartsOptionSettings.ExtendedInfoToolTip;
			else if (name == "図面の言語確認をしない")
				return Application.PartsOptionSettings.IgnoreDrawingLanguageCheck;
			else if (name == "部材の3Dを重ねる")
				return Application.PartsOptionSettings.OverlapParts3D;

			// An unknown name reads as unchecked, and SetCheckState ignores it.
			return false;
		}
		private void SetCheckState(string name, bool value)
		{
			if (name == "ShowPaintArea")
				Application.PartsOptionSettings.ShowPaintArea = value;
			else if (name == "すべての部材プロパティを表示")
				Application.PartsOptionSettings.ShowAllPartsProperties = value;
			else if (name == "ツールチップ_情報拡張")
				Application.PartsOptionSettings.ExtendedInfoToolTip = value;
			else if (name == "図面の言語確認をしない")
				Application.PartsOptionSettings.IgnoreDrawingLanguageCheck = value;
			else if (name == "部材の3Dを重ねる")
				Application.PartsOptionSettings.OverlapParts3D = value;
		}
	}
}
