using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The aggregate (拾い集計) settings panel: which of the program's aggregate files to use, the
	/// title written to the report, whether the report opens in Excel, and the template index kept
	/// in the drawing's settings. Written from the Aggregate command that hosts it.
	/// </summary>
	public class AggregatePanel : UserControl, ICommandChildPanel
	{
		private const string SelectIndexKey = "CmdPanel.Drawing.AggregatePanel.SelectIndex";
		private const string ShowExcelKey = "CmdPanel.Drawing.AggregatePanel.ShowExcel";
		private const string TemplateIndexKey = "CmdPanel.Drawing.AggregatePanel.TemplateIndex";

		private ListBox listBoxFiles;
		private TextBox textBoxTitle;
		private CheckBox checkBoxShowExcel;
		private AggregateItemAddDlg pendingItemAddDialog;

		public string DocumentName;
		public SettingsProvider Settings;
		public CustomPropertySettings CustomPropertySettings;
		public ZoneSetting ZoneSetting;
		public LoadedExternalPropertyNames LoadedExternalPropertyNames;
		public AggregateTemplatePanel TemplatePanel;

		/// <summary>Set when the template index kept in the drawing's settings changed.</summary>
		public bool SettingsDirty;

		public event EventHandler List_IndexChanged;
		public event EventHandler ExternalSettingChanged;
		public event EventHandler ItemAddSpuitClicked;

		public AggregatePanel()
		{
			var label = new Label { Text = "集計の設定", AutoSize = true, Location = new Point(3, 3) };
			this.listBoxFiles = new ListBox { Location = new Point(3, 20), Size = new Size(194, 96), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			var labelTitle = new Label { Text = "タイトル", AutoSize = true, Location = new Point(3, 122) };
			this.textBoxTitle = new TextBox { Location = new Point(3, 139), Size = new Size(194, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			this.checkBoxShowExcel = new CheckBox { Text = "出力後にExcelで開く", AutoSize = true, Location = new Point(3, 165) };
			this.listBoxFiles.SelectedIndexChanged += (sender, e) => this.List_IndexChanged?.Invoke(this, e);
			this.Controls.AddRange(new Control[] { label, this.listBoxFiles, labelTitle, this.textBoxTitle, this.checkBoxShowExcel });
			this.Size = new Size(200, 190);
			this.Text = "集計";
			this.AcquireParameters();
		}

		/// <summary>The aggregate file chosen, as an index of Application.AggregateFiles (-1: none).</summary>
		public int SelectIndex
		{
			get { return this.listBoxFiles.SelectedIndex; }
			set { this.listBoxFiles.SelectedIndex = (value >= 0 && value < this.listBoxFiles.Items.Count) ? value : -1; }
		}

		/// <summary>The report title; the drawing's name when left empty.</summary>
		public string Title
		{
			get { return string.IsNullOrEmpty(this.textBoxTitle.Text) ? this.DocumentName : this.textBoxTitle.Text; }
			set { this.textBoxTitle.Text = value; }
		}

		public bool ShowExcel
		{
			get { return this.checkBoxShowExcel.Checked; }
			set { this.checkBoxShowExcel.Checked = value; }
		}

		public virtual void AcquireParameters()
		{
			this.listBoxFiles.Items.Clear();
			for (int i = 0; i < Application.AggregateFiles.Count; i++)
				this.listBoxFiles.Items.Add(System.IO.Path.GetFileNameWithoutExtension(Application.AggregateFiles[i].FileName ?? string.Empty));
			this.SelectIndex = Application.Parameters.GetInt32(SelectIndexKey, 0);
			this.ShowExcel = Application.Parameters.GetBoolean(ShowExcelKey, true);
		}

		public virtual void UpdateParameters()
		{
			Application.Parameters.set_Int32(SelectIndexKey, this.SelectIndex < 0 ? 0 : this.SelectIndex);
			Application.Parameters.set_Boolean(ShowExcelKey, this.ShowExcel);
			if (this.TemplatePanel != null && this.Settings != null)
			{
				int index = this.TemplatePanel.TemplateIndex;
				if (this.Settings.GetInt32(TemplateIndexKey, 0) != index)
				{
					this.Settings.set_Int32(TemplateIndexKey, index);
					this.SettingsDirty = true;
				}
			}
		}

		/// <summary>Puts the template the drawing used last into the template panel.</summary>
		public void SetTemplateIndex()
		{
			if (this.TemplatePanel != null && this.Settings != null)
				this.TemplatePanel.TemplateIndex = this.Settings.GetInt32(TemplateIndexKey, 0);
		}

		/// <summary>Tells the command that the external settings changed, so it merges them again.</summary>
		protected void OnExternalSettingChanged()
		{
			this.ExternalSettingChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Asks the command to pick a part for the item being added.</summary>
		protected void OnItemAddSpuitClicked(AggregateItemAddDlg dialog)
		{
			this.pendingItemAddDialog = dialog;
			this.ItemAddSpuitClicked?.Invoke(this, EventArgs.Empty);
		}

		public bool IsUseableItemAddSpuitEntity(DbEntity entity)
		{
			return AggregateItemAddDlg.IsUseableItemAddSpuitEntity(entity);
		}

		/// <summary>
		/// Ends the pick: the item dialog that asked for it gets the part's information (null:
		/// cancelled) and is shown again.
		/// </summary>
		public void TerminateItemAddSpuit(FacilityEntity entity)
		{
			AggregateItemAddDlg dialog = this.pendingItemAddDialog;
			this.pendingItemAddDialog = null;
			if (dialog == null)
				return;
			if (entity != null)
				dialog.UpdatePartsInformations(entity);
			Application.ModalDialog.Show(dialog);
		}
	}
}
