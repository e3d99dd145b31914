/*
 * Builds a unit chart for numbered spiral duct routes and either saves it as a new file or adds it
 * to an external document. OnStart runs ExecuteCommand and then CommandEnd. ExecuteCommand
 * collects unit numbering, shows a modal save dialog, and turns the selected numbers, attributes
 * and display options into a chart document. It writes that document as XML and as a .reb file
 * into a fresh temporary folder, plus an optional CSV. That folder path is then passed in a
 * pipe-separated command string to the main form, which loads or opens the result.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using static ValleLia.Application;
using ValleLia.Commands.Common;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	public partial class SpiralDuctUnitChartSave : Copy
	{
		//************************************************************
		// Constructor
		//************************************************************
		public SpiralDuctUnitChartSave()
		{
		}

        //************************************************************
        // Initialize(Public Method)
        //************************************************************
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }
           

        //************************************************************
        // OnStart(Public Method)
        //************************************************************
        public override void OnStart()
        {
            this.ExecuteCommand();
            // CommandEnd runs whether ExecuteCommand returned true or false.
            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }
          
        private bool ExecuteCommand()
        {
            NumberingDictionary numberingDictionary = NumberingUtility.CreateNumberingDictionary(Database, NumberingKind.SpiralDuct, NumberingClassification.Unit);
            if (numberingDictionary.IsEmpty)
            {
                ValleLia.Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
            }

            PipeUnitChartSaveDialog dialog = new PipeUnitChartSaveDialog(this.DocumentName, FabricateTemplateCommandType.SpiralDuctUnitChartSave, numberingDictionary, TemplateUtility.CollectForeignDocumentInfos());
            // AcquireParameters runs before the dialog is shown. UpdateParameters runs after it
            // closes, before the result is checked, so it is reached on cancel as well as OK.
            dialog.AcquireParameters();

            DialogResult result;
            result = ModalDialog.Show(dialog, "Cmd.Fabricate.SpiralDuctUnitChartSaveDialog");
            dialog.UpdateParameters();
            if (result != DialogResult.OK)
            {
                // GC.KeepAlive keeps this command object reachable up to this point, and every
                // return path below repeats it.
                GC.KeepAlive(this);
                return false;
            }

            // The as-cast yields null when nothing is selected or the selection is another kind of
            // document info. In that case the command stops without a message.
            TemplateUnitChartRebroFileDocumentInfo templateFileInfo = dialog.TemplatePanel.SelectedDocumentInfo as TemplateUnitChartRebroFileDocumentInfo;
            if (templateFileInfo == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // From here on, only the numbering keys ticked in the dialog are used, both for the
            // chart and for the CSV.
            numberingDictionary = numberingDictionary.GetFilteredDictionary(dialog.NumberAndAttributePanel.SelectedNumberingKeys);
            // The chart options are copied one-for-one from the dialog's check boxes.
            ChartCreateOption option = new ChartCreateOption();
            option.IsOverwriteSameBlock = dialog.IsOverwriteSummany;
            option.IsDisplayInsulation = dialog.IsTakeOverInsulation;
            option.IsRouteDottedLine = dialog.IsDisplayRouteDottedLine;
            option.IsJointDottedLine = dialog.IsDisplayJointDottedLine;
            option.IsUserPartDottedLine = dialog.IsDisplayUserPartDottedLine;
            option.IsMachineDottedLine = dialog.IsDisplayMachineDottedLine;
            option.IsMeasureSideNote = dialog.IsDisplayMeasureSideNote;
            option.IsJointSideNote = dialog.IsDisplayJointSideNote;

            // The temporary folder receives ChartAttribute.xml and ChartFile.reb. Its path is
            // later handed on through the OnCommand string rather than read back here.
            var tempDirectory = Temporary.CreateFolder();
            SpiralDuctUnitChartCreateUtility utility = new SpiralDuctUnitChartCreateUtility();
            var chartCreateDocument = utility.NewChartCreateDocument(Database, numberingDictionary, dialog.TemplatePanel.SelectedDocumentInfo, dialog.NumberAndAttributePanel.Attributes, option);
            chartCreateDocument.SaveToXml($@"{tempDirectory}\ChartAttribute.xml");
            SaveRebroFile($"{tempDirectory}\\ChartFile.reb", chartCreateDocument);

            if (dialog.TemplatePanel.IsCsvExport == true)
            {
                // A separate fabrication chart is built from the same filtered numbering and
                // attributes, with IsUseUnitNumber set.
                SpiralDuctFabricateChartCreateOption fabOption = new SpiralDuctFabricateChartCreateOption();
                fabOption.IsUseUnitNumber = true;
                SpiralDuctFabricateChartCreateUtility fabUtility = new SpiralDuctFabricateChartCreateUtility();
                var fabDocument = (SpiralDuctFabricateChartCreateDocument)fabUtility.NewChartCreateDocument(Database, numberingDictionary, dialog.TemplatePanel.SelectedDocumentInfo, dialog.NumberAndAttributePanel.Attributes, fabOption);
                string extension = ".csv";
                string foldername = @"\";
                // The CSV sits beside the save file (or the external document when adding to one)
                // with the same base name, e.g. C:\work\A1.reb gives C:\work\A1.csv.
                string csvBaseFile = dialog.TemplatePanel.IsAddForeignDocument ? templateFileInfo.FilePath : dialog.SaveFileName;
                // The encoding is looked up by the name chosen in the panel, and the column keys
                // come from the selected template's PropertyKeys.
                fabDocument.SaveToCsv(Path.GetDirectoryName(csvBaseFile) + foldername + Path.GetFileNameWithoutExtension(csvBaseFile) + extension, Encoding.GetEncoding(dialog.TemplatePanel.CsvEncodeName), templateFileInfo.PropertyKeys, dialog.TemplatePanel.IsAddForeignDocument, true);
            }

            if (dialog.TemplatePanel.IsAddForeignDocument == true)
            {
                // The trailing pipe separates the command name from the temporary folder path
                // appended on the next line. The template file path goes as a second argument.
                string command = "Cmd.Fabricate.SpiralDuctUnitChartLoad.AddForeignDocument|";
                Application.MainForm.OnCommand(command + tempDirectory, templateFileInfo.FilePath);
            }
            else
            {
                try
                {
                    // Passing true to File.Copy overwrites an existing file of that name.
                    // Resetting the attributes to Normal clears flags such as read-only that the
                    // copy carried over from the template.
                    File.Copy(templateFileInfo.FilePath, dialog.SaveFileName, true);
                    File.SetAttributes(dialog.SaveFileName, FileAttributes.Normal);
                }
                catch (Exception ex)
                {
                    // On a copy failure the exception text is shown under the command's Name, and
                    // nothing is opened.
                    ValleLia.Application.MessageBox.Show("テンプレートの複写が出来ませんでした。(" + ex.Message + ")", Name);
                    GC.KeepAlive(this);
                    return false;
                }

                // The open command is pipe-separated as command name, save file path, then
                // temporary folder.
                Application.MainForm.OnCommand("Main.OpenDocument.SpiralDuctUnitChart" + "|" + dialog.SaveFileName + "|" + tempDirectory);
            }

            GC.KeepAlive(this);
            return true;
        }
	}
}
