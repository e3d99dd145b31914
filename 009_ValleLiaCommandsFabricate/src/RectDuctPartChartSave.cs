/*
 * Runs the rectangular-duct part chart save command from start to end in one pass. It builds the
 * fabrication numbering dictionary and shows the save dialog with it. It then creates the chart
 * document in a fresh temporary folder, as an attribute XML file and a .reb file. Optionally it
 * writes a CSV file. Finally it either asks the main form to add the result to an external
 * document, or copies the template to the chosen save file and opens that. OnInitialize accepts
 * every call, and OnStart ends the command whatever ExecuteCommand returns.
 */
using ValleLia.Entities.Facility;
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Commands.Common;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 矩形ダクト部材表作成(保存)
	/// </summary>
	public partial class RectDuctPartChartSave : Copy
	{
		public RectDuctPartChartSave()
			: base()
		{
		}

		/// <summary>
		/// 初期化の試行
		/// </summary>
		/// <param name="cmd">(代替名1,代替名2,...,標準名)</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">対象アイテムかどうかの判定</param>
		/// <returns>実行可能か</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// No check is made here, so the command can always start.
			return true;
		}

		public override void OnStart()
		{
			// The success flag of ExecuteCommand is not used; CommandEnd runs after a cancel or
			// failure as well.
			this.ExecuteCommand();

            this.CommandEnd();
		}

		public override void OnEnd()
		{

		}

		/// <summary>
		/// 実行
		/// </summary>
		/// <remarks>
		/// チャート作成テンプレートパネルで選択した各種パラメータにて矩形ダクト部材図を作成しテンプレートに従いRebro図データに出力します。
		/// </remarks>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ExecuteCommand()
		{
			NumberingDictionary numberingDictionary = NumberingUtility.CreateNumberingDictionary(this.Database, NumberingKind.RectDuct, NumberingClassification.Fabricate);
			if (numberingDictionary.IsEmpty)
			{
				ValleLia.Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
			}
			RectDuctPartChartSaveDialog dialog = new RectDuctPartChartSaveDialog(this.DocumentName, FabricateTemplateCommandType.RectDuctPartChartMap, numberingDictionary, TemplateUtility.CollectForeignDocumentInfos());
			// Stored defaults are loaded into both panels before the dialog is shown.
			dialog.AcquireParameters();
			DialogResult result = ModalDialog.Show(dialog, "Cmd.Fabricate.RectDuctPartChartSaveDialog");

            // UpdateParameters runs before the result is checked, so the user's choices are stored
            // even when the dialog is cancelled or closed with Abort.
            dialog.UpdateParameters();
            // Cancel and the Abort result raised by the template edit button both end the command
            // here without output.
            if (result != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return false;
            }

            TemplateDocumentInfo templateDocumentInfo = dialog.TemplatePanel.SelectedDocumentInfo;
            if (templateDocumentInfo == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // The temporary folder receives ChartAttribute.xml and ChartFile.reb, and its path is
            // handed to the main form by both commands below.
            string currentTemp = Temporary.CreateFolder();
            // Only the numbering entries whose keys were selected in the dialog go into the chart,
            // together with the chosen template and attributes.
            RectDuctPartChartCreateDocument chartCreateDocument = (RectDuctPartChartCreateDocument)(new RectDuctPartChartCreateUtility()).NewChartCreateDocument(this.Database, numberingDictionary.GetFilteredDictionary(dialog.NumberAndAttributePanel.SelectedNumberingKeys), dialog.TemplatePanel.SelectedDocumentInfo, dialog.NumberAndAttributePanel.Attributes, null);
            chartCreateDocument.SaveToXml(currentTemp + "\\ChartAttribute.xml");
            SaveRebroFile(currentTemp + "\\ChartFile.reb", chartCreateDocument);

			if (dialog.TemplatePanel.IsCsvExport)
			{
				// The CSV sits beside the chosen save file (or the external document when adding to
				// one) with the same base name and a .csv extension, written in the encoding picked
				// in the template panel.
				string csvBaseFile = dialog.TemplatePanel.IsAddForeignDocument ? templateDocumentInfo.FilePath : dialog.SaveFileName;
				chartCreateDocument.SaveToCsv(System.IO.Path.GetDirectoryName(csvBaseFile) + "\\" + System.IO.Path.GetFileNameWithoutExtension(csvBaseFile) + ".csv", Encoding.GetEncoding(dialog.TemplatePanel.CsvEncodeName), templateDocumentInfo.PropertyKeys, dialog.TemplatePanel.IsAddForeignDocument);
			}
            if (dialog.TemplatePanel.IsAddForeignDocument)
            {
                // When adding to an external document, the temporary folder travels in the command
                // string and the template path as a separate argument, and no save file is copied.
                Application.MainForm.OnCommand("Cmd.Fabricate.RectDuctPartChartLoad.AddForeignDocument|" + currentTemp, templateDocumentInfo.FilePath);
            }
            else
            {
                try
                {
                    // The template file becomes the save file, overwriting any file already there,
                    // and its attributes are reset to Normal.
                    System.IO.File.Copy(templateDocumentInfo.FilePath, dialog.SaveFileName, true);
                    System.IO.File.SetAttributes(dialog.SaveFileName, System.IO.FileAttributes.Normal);
                }
                catch (Exception Ex)
                {
                    // The copy error is shown and the command stops before any document is opened.
                    ValleLia.Application.MessageBox.Show("テンプレートの複写が出来ませんでした。" + "(" + Ex.Message + ")", this.Name);
                    GC.KeepAlive(this);
                    return false;
                }
                // The command string has the form "Main.OpenDocument.RectDuctPartChart|<save
                // file>|<temporary folder>".
                Application.MainForm.OnCommand("Main.OpenDocument.RectDuctPartChart" + "|" + dialog.SaveFileName + "|" + currentTemp);
            }

			GC.KeepAlive(this);
			return true;
		}
	}
}
