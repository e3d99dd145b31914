/*
 * A command that saves a pipe unit chart in one pass and ends itself as soon as it starts. In
 * academic mode it only opens a fixed PDF path. Otherwise it collects the numbered pipe units and
 * lets the user pick a template, units and display options in a dialog. It then builds a chart
 * document and writes its XML and .reb file into a new temporary folder, with an optional CSV.
 * That folder goes either to a load command that adds it to a foreign document, or with a copied
 * template to the main form to open.
 */
using System;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands.Common;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;
using System.Text;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// ユニット図の保存操作。
	/// </summary>
	public class PipeUnitChartSave : ValleLia.Commands.Common.Copy
	{
		/// <summary>
		/// ユニット図の保存操作を初期化します。
		/// </summary>
		public PipeUnitChartSave() : base()
		{
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Initialization always succeeds, and none of the arguments are read.
			return true;
		}

		/// <summary>
		/// 初期化後通知を受けます。
		/// </summary>
		public override void OnStart()
		{
			// The command ends right after the work runs, whatever the outcome; the bool result is
			// discarded.
			ExecuteCommand();
			CommandEnd();
		}

		/// <summary>
		/// 終了通知を受けます。
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// 実際のコマンドを実行します。
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private bool ExecuteCommand()
		{
			if (Info.AcademicOption == true)
			{
				try
				{
					// Process.Start with a file path opens it in the program associated with the
					// file type.
					System.Diagnostics.Process.Start(Directories.AcademicPipeFabricatePDF.UnitChartExportPDFPath);
				}
				catch (Exception e)
				{
					string caption = "ユニット図";
					// A failure to open is only reported, and the method still returns true.
					ValleLia.Application.MessageBox.ShowError(e.Message, caption);
				}
				// Keeps this instance reachable until this point; every return path repeats the
				// call.
				GC.KeepAlive(this);
				return true;
			}

			NumberingDictionary numbers = NumberingUtility.CreateNumberingDictionary(Database, NumberingKind.Pipe, NumberingClassification.Unit);
			if (numbers.IsEmpty == true)
			{
				Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
			}

			PipeUnitChartSaveDialog form = new PipeUnitChartSaveDialog(DocumentName, FabricateTemplateCommandType.UnitChart, numbers, TemplateUtility.CollectForeignDocumentInfos());
			form.AcquireParameters();
			DialogResult result = ModalDialog.Show(form, "Cmd.Fabricate.PipeUnitChartSaveDialog");
			// This runs before the result is checked, so it also runs when the dialog is
			// cancelled.
			form.UpdateParameters();
			if (result != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}

			// The as-cast gives null when the chosen template is of another kind, and that case
			// ends the command as a cancel.
			TemplateUnitChartRebroFileDocumentInfo info = form.TemplatePanel.SelectedDocumentInfo as TemplateUnitChartRebroFileDocumentInfo;
			if(info == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			
			// Narrows the units to the keys ticked in the dialog, so the chart and the CSV below
			// both use only those units.
			numbers = numbers.GetFilteredDictionary(form.NumberAndAttributePanel.SelectedNumberingKeys);

			PipeUnitChartCreateOption option = new PipeUnitChartCreateOption();
			option.IsOverwriteSameBlock = form.IsOverwriteSummany;
			option.IsDisplayInsulation = form.IsTakeOverInsulation;
			option.IsRouteDottedLine = form.IsDisplayRouteDottedLine;
			option.IsJointDottedLine = form.IsDisplayJointDottedLine;
			option.IsUserPartDottedLine = form.IsDisplayUserPartDottedLine;
			option.IsMachineDottedLine = form.IsDisplayMachineDottedLine;
			option.IsMeasureSideNote = form.IsDisplayMeasureSideNote;
			option.IsValveSideNote = form.IsDisplayValveSideNote;
			option.IsJointSideNote = form.IsDisplayJointSideNote;
			option.IsFlangeSideNote = form.IsDisplayFlangeSideNote;
			option.IsPackingSideNote = form.IsDisplayPackingSideNote;

			string tempFolder = Temporary.CreateFolder();
			ChartCreateDocument chart = new PipeUnitChartCreateUtility().NewChartCreateDocument(Database, numbers, form.TemplatePanel.SelectedDocumentInfo, form.NumberAndAttributePanel.Attributes, option);

			// 作図属性情報のxml文書化、テンポラリ保存
			chart.SaveToXml(tempFolder + "\\ChartAttribute.xml");

			SaveRebroFile(tempFolder + "\\ChartFile.reb", chart);

			if (form.TemplatePanel.IsCsvExport == true)
			{
				string csvFileName;
				if(form.TemplatePanel.IsAddForeignDocument == true)
				{
					// When adding to a foreign document, the CSV name comes from the template's
					// path; otherwise it comes from the chosen save file name.
					csvFileName = StringConvert.GetCSVFilename(form.TemplatePanel.SelectedDocumentInfo.FilePath);
				}
				else
				{
					csvFileName = StringConvert.GetCSVFilename(form.SaveFileName);
				}
				PipeFabricateChartCreateUtility saveUtility = new PipeFabricateChartCreateUtility();
				PipeFabricateChartCreateOption csvOption = new PipeFabricateChartCreateOption();
				// The CSV is built by a separate fabricate chart utility, keyed by unit number.
				csvOption.IsUseUnitNumber = true;
				PipeFabricateChartCreateDocument csvChart = (PipeFabricateChartCreateDocument)saveUtility.NewChartCreateDocument(Database, numbers, form.TemplatePanel.SelectedDocumentInfo, form.NumberAndAttributePanel.Attributes, csvOption);
				// The encoding is looked up by the name chosen in the template panel.
				csvChart.SaveToCsv(csvFileName, Encoding.GetEncoding(form.TemplatePanel.CsvEncodeName), info.PropertyKeys, form.TemplatePanel.IsAddForeignDocument, true);
			}
			if(form.TemplatePanel.IsAddForeignDocument == true)
			{
				// The temporary folder follows the command name after a '|' separator.
				Application.MainForm.OnCommand("Cmd.Fabricate.PipeUnitChartLoad.AddForeignDocument|" + tempFolder, info.FilePath);
			}
			else
			{
				try
				{
					// Overwrites an existing file with the template, then clears attributes such
					// as read-only carried over from the template.
					File.Copy(info.FilePath, form.SaveFileName, true);
					File.SetAttributes(form.SaveFileName, FileAttributes.Normal);
				}
				catch (Exception e)
				{
					ValleLia.Application.MessageBox.Show("テンプレートの複写が出来ませんでした。" + "(" + e.Message + ")", Name);
					GC.KeepAlive(this);
					// Nothing is opened when the copy fails.
					return false;
				}
				// The saved file and the temporary folder are passed as '|'-separated fields for
				// the main form to open.
				Application.MainForm.OnCommand("Main.OpenDocument.PipeUnitChart" + "|" + form.SaveFileName + "|" + tempFolder);
			}
			GC.KeepAlive(this);
			return true;
		}
	}
}
