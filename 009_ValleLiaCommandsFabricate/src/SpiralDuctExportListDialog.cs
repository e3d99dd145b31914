/*
 * Lets the user pick a chart template and the numbering and attribute options, then asks where to
 * save the Excel list when the dialog is closed with OK. The constructor places two child panels
 * and sets the title from the command type. FormClosing compares that title again to choose the
 * file name prefix and filter. AcquireParameters and UpdateParameters load and store the panels'
 * settings together with the auto-open flag. A template change passes the selected document info
 * to the numbering panel and enables OK, while the edit button closes the dialog with Abort.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
	public class SpiralDuctExportListDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox autoOpenExcelCheckBox;
		private System.Windows.Forms.Panel numberAndAttributeContainerPanel;
		private System.Windows.Forms.Panel templateContainerPanel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.ComponentModel.Container components = null;

		private string documentName;
		/// <summary>
		/// Assigned only in FormClosing after a file is chosen; it stays null on every other path.
		/// </summary>
		private string saveFileName;

		private ChartCreateTemplatePanel templatePanel;
		private ChartCreateNumberAndAttributePanel numberAndAttributePanel;

		private NumberingDictionary fabricateNumberingDictionary;

		public SpiralDuctExportListDialog(string documentName, FabricateTemplateCommandType commandType, NumberingDictionary fabricateNumberingDictionary)
		{
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				FormBorderStyle = FormBorderStyle.Sizable;

				{
					templatePanel = new ChartCreateTemplatePanel(commandType, null);
					templatePanel.Dock = DockStyle.Fill;
					templateContainerPanel.Controls.Add(templatePanel);
					templatePanel.TemplateChanged += new EventHandler(ChartCreateTemplatePanel_TemplateChanged);
					templatePanel.TemplateEditClicked += new EventHandler(ChartCreateTemplatePanel_TemplateEditClicked);
				}

				{
					numberAndAttributePanel = new ChartCreateNumberAndAttributePanel(commandType);
					numberAndAttributePanel.Dock = DockStyle.Fill;
					numberAndAttributeContainerPanel.Controls.Add(numberAndAttributePanel);
					numberAndAttributePanel.SetNumberingDictionary(fabricateNumberingDictionary);
				}

				this.documentName = documentName;
				// The title set here also acts as the key FormClosing uses to pick the file name
				// head and filter, so these strings must change in both places together.
				if (commandType == FabricateTemplateCommandType.SpiralDuctSpanList)
				{
					Text = "直管リスト";
				}
				else if (commandType == FabricateTemplateCommandType.SpiralDuctFittingList)
				{
					Text = "継手リスト";
				}
				else
				{
					Text = "フレキシブルダクトリスト";
				}

				// Called once by hand so that the OK button and the numbering panel reflect the
				// initial template before any TemplateChanged event; the handler does not read its
				// EventArgs, so null is passed.
				ChartCreateTemplatePanel_TemplateChanged(this, null);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpiralDuctExportListDialog));
			this.autoOpenExcelCheckBox = new System.Windows.Forms.CheckBox();
			this.numberAndAttributeContainerPanel = new System.Windows.Forms.Panel();
			this.templateContainerPanel = new System.Windows.Forms.Panel();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// autoOpenExcelCheckBox
			// 
			resources.ApplyResources(this.autoOpenExcelCheckBox, "autoOpenExcelCheckBox");
			this.autoOpenExcelCheckBox.Name = "autoOpenExcelCheckBox";
			this.autoOpenExcelCheckBox.UseVisualStyleBackColor = true;
			// 
			// numberAndAttributeContainerPanel
			// 
			resources.ApplyResources(this.numberAndAttributeContainerPanel, "numberAndAttributeContainerPanel");
			this.numberAndAttributeContainerPanel.Name = "numberAndAttributeContainerPanel";
			// 
			// templateContainerPanel
			// 
			resources.ApplyResources(this.templateContainerPanel, "templateContainerPanel");
			this.templateContainerPanel.Name = "templateContainerPanel";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.autoOpenExcelCheckBox);
			this.Controls.Add(this.numberAndAttributeContainerPanel);
			this.Controls.Add(this.templateContainerPanel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpiralDuctExportListDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SpiralDuctExportListDialog_FormClosing);
			this.ResumeLayout(false);

		}

		#region プロパティ

		/// <summary>
		/// エクスポートファイル名
		/// </summary>
		public string SaveFileName
		{
			get { return saveFileName; }
		}

		/// <summary>
		/// テンプレート選択パネル
		/// </summary>
		public ChartCreateTemplatePanel TemplatePanel
		{
			get { return templatePanel; }
		}

		/// <summary>
		/// チャート番号と属性項目を編集するパネル
		/// </summary>
		public ChartCreateNumberAndAttributePanel NumberAndAttributePanel
		{
			get { return numberAndAttributePanel; }
		}

		/// <summary>
		/// Excelを開くか
		/// </summary>
		public bool IsAutoOpenExcel
		{
			get { return autoOpenExcelCheckBox.Checked; }
			set { autoOpenExcelCheckBox.Checked = value; }
		}
		#endregion

		#region public

		/// <summary>
		/// Loads the panels' settings first and then the check box, passing true as the fallback
		/// value.
		/// </summary>
		public void AcquireParameters()
		{
			templatePanel.AcquireParameters();
			numberAndAttributePanel.AcquireParameters();

			string id = "Cmd.Fabricate.SpiralDuctExportListDialog.IsAutoOpenExcel";
			IsAutoOpenExcel = Parameters.GetBoolean(id, true);
		}

		/// <summary>
		/// Mirrors AcquireParameters and writes under the same key.
		/// </summary>
		public void UpdateParameters()
		{
			templatePanel.UpdateParameters();
			numberAndAttributePanel.UpdateParameters();

			string id = "Cmd.Fabricate.SpiralDuctExportListDialog.IsAutoOpenExcel";
			Parameters.set_Boolean(id, IsAutoOpenExcel);
		}

		/// <summary>
		/// CSV出力を使用しない
		/// </summary>
		public void NotUseCSVExport()
		{
			templatePanel.NotUseCSVExport();
		}

		#endregion

		#region テンプレートパネルイベント

		/// <summary>
		/// テンプレートが変更されたときに呼び出される
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChartCreateTemplatePanel_TemplateChanged(object sender, EventArgs e)
		{
			numberAndAttributePanel.SetTemplateDocumentInfo(templatePanel.SelectedDocumentInfo);
			// OK stays disabled while no template document is selected.
			okButton.Enabled = templatePanel.SelectedDocumentInfo != null;
		}

		/// <summary>
		/// テンプレートが編集ボタンがクリックされたときに呼び出される
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChartCreateTemplatePanel_TemplateEditClicked(object sender, EventArgs e)
		{
			// Setting DialogResult closes the modal form. Abort lets the caller tell an edit
			// request apart from OK or Cancel, and FormClosing skips its checks because the result
			// is not OK.
			DialogResult = DialogResult.Abort;
		}
		#endregion

		#region フォームイベント

		/// <summary>
		/// フォームが閉じようとするときに呼ばれる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SpiralDuctExportListDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancel, Abort and the close box all skip validation and the file prompt.
			if (DialogResult != DialogResult.OK)
			{
				return;
			}
			// テンプレートが選ばれていない場合はスルーする
			if (templatePanel.SelectedTemplateInfo == null)
			{
				// Without template info the dialog closes with OK and SaveFileName stays null.
				return;
			}
			// 系統が選ばれていなかったらエラーとする
			if (numberAndAttributePanel.SelectedNumberingKeys.Count == 0)
			{
				// Cancelling the close keeps the dialog open so that a system can be selected.
				Application.MessageBox.ShowError("出力する系統を選択してください", Text);
				e.Cancel = true;
				return;
			}

            // Excelがインストールされているかチェックする
            if (!Forms.Controls.ExcelReportCtrl.IsExcelInstall())
            {
                // Without Excel the dialog closes with OK without asking for a file, so
                // SaveFileName stays null.
                return;
            }

			// Drops the leading valvavan, so ".xlsx" becomes "xlsx". Any extension other than xlsx
			// falls back to the xls filter.
			string extension = templatePanel.SelectedTemplateInfo.Extension.Substring(1);
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.InitialDirectory = Parameters.GetDirectory("PipeFabricateChartExportExcel.SaveFolder");
				dlg.RestoreDirectory = true;
				dlg.DefaultExt = extension;
				string filter;
				if (Text == "直管リスト")
				{
					string head = "丸ダクト直管リスト";
					if (extension == "xlsx")
					{
						filter = "丸ダクト直管リストファイル (*.xlsx)|*.xlsx";
					}
					else
					{
						filter = "丸ダクト直管リストファイル (*.xls)|*.xls";
					}
					dlg.Filter = filter;
					// The default name is the head, then the document name in parentheses, then "
					// - " and today's date as yyMMdd; GetUniqueFileName then adjusts it against
					// the initial directory and the extension.
					dlg.FileName = head + "(" + documentName + ") - " + System.DateTime.Today.ToString("yyMMdd");
					dlg.FileName = StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);
				}
				else if (Text == "継手リスト")
				{
					string head = "丸ダクト継手リスト";
					if (extension == "xlsx")
					{
						filter = "丸ダクト継手リストファイル (*.xlsx)|*.xlsx";
					}
					else
					{
						filter = "丸ダクト継手リストファイル (*.xls)|*.xls";
					}
					dlg.Filter = filter;
					dlg.FileName = head + "(" + documentName + ") - " + System.DateTime.Today.ToString("yyMMdd");
					dlg.FileName = StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);
				}
				else
				{
					string head = "フレキシブルダクトリスト";
					if (extension == "xlsx")
					{
						filter = "フレキシブルダクトリストファイル (*.xlsx)|*.xlsx";
					}
					else
					{
						filter = "フレキシブルダクトリストファイル (*.xls)|*.xls";
					}
					dlg.Filter = filter;
					dlg.FileName = head + "(" + documentName + ") - " + System.DateTime.Today.ToString("yyMMdd");
					dlg.FileName = StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);
				}

				// The handler is attached to FileOk, whose CancelEventArgs can keep the file
				// dialog open when a name is rejected.
				dlg.FileOk += new CancelEventHandler(Application.Tools.CheckExcelFileName);

				// The file dialog is shown again when the user declines to overwrite an existing
				// CSV file; cancelling the file dialog also cancels the closing of this form.
				while (true)
				{
					if (ModalDialog.Show(dlg) != DialogResult.OK)
					{
						e.Cancel = true;
						return;
					}

					string csvFile = StringConvert.GetCSVFilename(dlg.FileName);
				
					// The CSV question is asked only when CSV export is on, the CSV file exists
					// and the Excel file does not; when the Excel file exists, no question is
					// asked here.
					if (TemplatePanel.IsCsvExport && File.Exists(csvFile) && !File.Exists(dlg.FileName) &&
						Application.MessageBox.ShowWarningYesNo(
						string.Format("{0}はすでに存在します。上書きしますか？", csvFile), Text) != DialogResult.Yes)
					{
						continue;
					}
					break;
				}

				saveFileName = dlg.FileName;

				// The chosen folder becomes the initial directory for the next export under the
				// same key.
				Parameters.set_String(
					"PipeFabricateChartExportExcel.SaveFolder",
					Path.GetDirectoryName(dlg.FileName));
			}
		}

		#endregion
	}
}
