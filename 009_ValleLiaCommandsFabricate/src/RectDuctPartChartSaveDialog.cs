/*
 * Modal form that collects the choices for saving a rectangular-duct part chart. It docks a
 * template panel and a number-and-attribute panel in two designer container panels. Each template
 * change is passed to the attribute panel, and OK is enabled only while a template is selected.
 * The template edit button closes the form with Abort. When it closes with OK in save mode, it
 * checks that a route is selected, asks for a .reb file name, confirms overwriting of an existing
 * CSV, and remembers the folder. AcquireParameters and UpdateParameters forward to both panels.
 */
using ValleLia.Drawing;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using static ValleLia.Application;
using Container = System.ComponentModel.Container;

namespace ValleLia.Commands.Fabricate
{
	public class RectDuctPartChartSaveDialog : Form
	{
		private Panel numberAndAttributeContainerPanel;
		private Panel templateContainerPanel;
		private Button okButton;
		private Button cancelButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components;
		private String documentName;
		/// <summary>
		/// Set only when the form closes with OK outside add-to-external-document mode; otherwise
		/// it keeps its previous value, null for a new dialog.
		/// </summary>
		private String saveFileName;

		private ChartCreateTemplatePanel templatePanel;
		private ChartCreateNumberAndAttributePanel numberAndAttributePanel;

		/// <summary>
		/// チャート作成(保存)ダイアログを構築します。
		/// </summary>
		public RectDuctPartChartSaveDialog(String documentName, FabricateTemplateCommandType commandType, NumberingDictionary numberingDictionary, TemplateForeignDocumentInfos templateForeignDocumentInfos)
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
                // Overrides the borderless style set by the designer, so the dialog can be
                // resized.
                this.FormBorderStyle = FormBorderStyle.Sizable;

				templatePanel = new ChartCreateTemplatePanel(commandType, templateForeignDocumentInfos);
				templatePanel.Dock = DockStyle.Fill;
				templateContainerPanel.Controls.Add(templatePanel);

				templatePanel.TemplateChanged += new EventHandler(ChartCreateTemplatePanel_TemplateChanged);
				templatePanel.TemplateEditClicked += new EventHandler(ChartCreateTemplatePanel_TemplateEditClicked);

				numberAndAttributePanel = new ChartCreateNumberAndAttributePanel(commandType);
				numberAndAttributePanel.Dock = DockStyle.Fill;
				numberAndAttributeContainerPanel.Controls.Add(numberAndAttributePanel);
				numberAndAttributePanel.SetNumberingDictionary(numberingDictionary);

				this.documentName = documentName;
				// Running the handler once after both panels exist brings the attribute panel and
				// the OK button in line with the initial template.
				this.ChartCreateTemplatePanel_TemplateChanged(this, null);
			}
			catch
			{
				// The form is disposed if any setup step throws, and the exception is rethrown.
				this.Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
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

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RectDuctPartChartSaveDialog));
            this.numberAndAttributeContainerPanel = new System.Windows.Forms.Panel();
            this.templateContainerPanel = new System.Windows.Forms.Panel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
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
            // RectDuctPartChartSaveDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.numberAndAttributeContainerPanel);
            this.Controls.Add(this.templateContainerPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RectDuctPartChartSaveDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RectDuctPartChartSaveDialog_FormClosing);
            this.ResumeLayout(false);
        }
		#endregion
        /// <summary>
        /// Runs on every close; checks apply only to an OK close, and setting e.Cancel keeps the
        /// form open.
        /// </summary>
        private void RectDuctPartChartSaveDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(this.DialogResult == DialogResult.OK)
			{
                // In add-to-external-document mode no selection check is made and no file name is
                // asked for.
                if (this.templatePanel.IsAddForeignDocument)
                {
                    ;
                }
                else if(this.numberAndAttributePanel.SelectedNumberingKeys.Count == 0)
				{
					ValleLia.Application.MessageBox.ShowError("出力する系統を選択してください", this.Text);
					e.Cancel = true;
				}
				else
				{
					System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
					var Fileext = "reb";
					var RebFileext = "Rebro図面ファイル (*." + Fileext + ")|*." + Fileext;
					// The start folder comes from the stored parameter, and the suggested name
					// joins the document name with today's date in yyMMdd form.
					dlg.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("RectDuctPartChartSave.SaveFolder");
					dlg.Filter = RebFileext;
					dlg.RestoreDirectory = true;
					dlg.DefaultExt = Fileext;
					dlg.FileName = "ダクト部材図" + " (" + this.documentName + ") - " + DateTime.Today.ToString("yyMMdd");
					// The suggested name is adjusted so it does not clash with a .reb file already
					// in that folder.
					dlg.FileName = StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);
					while (true)
					{
						// Cancelling the file dialog also cancels the close, returning the user to
						// this form.
						if(ModalDialog.Show(dlg) != DialogResult.OK)
						{
							e.Cancel = true;
							return;
						}
						var csvfilename = StringConvert.GetCSVFilename(dlg.FileName);
						// The loop stops at once unless CSV export is on, the matching CSV already
						// exists, and the .reb file does not; only that case asks about
						// overwriting.
						if (!this.TemplatePanel.IsCsvExport || !System.IO.File.Exists(csvfilename) || System.IO.File.Exists(dlg.FileName))
						{
							break;
						}
						// Answering No reopens the file dialog to let the user choose another
						// name.
						if (ValleLia.Application.MessageBox.ShowWarningYesNo(System.String.Format("{0}はすでに存在します。上書きしますか？", csvfilename), this.Text) == System.Windows.Forms.DialogResult.Yes)
						{
							break;
						}
					}
					this.saveFileName = dlg.FileName;
					// The chosen folder becomes the start folder the next time.
					ValleLia.Application.Parameters.set_String("RectDuctPartChartSave.SaveFolder", System.IO.Path.GetDirectoryName(dlg.FileName));
				}
			}
		}

		/// <summary>
		/// 保存ファイル名
		/// </summary>
		public String SaveFileName
		{
			get
			{
				return this.saveFileName;
			}
		}

		/// <summary>
		/// チャート作成テンプレートパネル
		/// </summary>
		public ChartCreateTemplatePanel TemplatePanel
		{
			get
			{
				return this.templatePanel;
			}
		}

		/// <summary>
		/// チャート作成番号属性パネル
		/// </summary>
		public ChartCreateNumberAndAttributePanel NumberAndAttributePanel
		{
			get
			{
				return this.numberAndAttributePanel;
			}
		}

		/// <summary>
		/// ダイアログボックスの初期値を取得します
		/// </summary>
		public void AcquireParameters()
		{
			this.templatePanel.AcquireParameters();
			this.numberAndAttributePanel.AcquireParameters();
		}

		/// <summary>
		/// ダイアログボックスの初期値を更新します
		/// </summary>
		public void UpdateParameters()
		{
			this.templatePanel.UpdateParameters();
			this.numberAndAttributePanel.UpdateParameters();
		}

		private void ChartCreateTemplatePanel_TemplateChanged(object sender, EventArgs e)
		{
			this.numberAndAttributePanel.SetTemplateDocumentInfo(this.templatePanel.SelectedDocumentInfo);
			// With no template selected, OK stays disabled, so the caller never gets OK without a
			// template.
			this.okButton.Enabled = (this.templatePanel.SelectedDocumentInfo != null);
		}

		private void ChartCreateTemplatePanel_TemplateEditClicked(object sender, EventArgs e)
		{
			// Setting DialogResult closes the modal form, and the caller treats Abort like a
			// cancel.
			this.DialogResult = DialogResult.Abort;
		}
	}
}
