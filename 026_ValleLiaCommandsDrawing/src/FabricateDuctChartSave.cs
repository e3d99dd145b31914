/*
 * Builds a duct chart drawing from a template drawing and hands the result to a chart command.
 * When the dialog's template changes, InputData reads the template and fills inputData with
 * marker-prefixed keys and their last saved values, and fills propertyKeys with formula texts.
 * WriteFile later builds its XML from propertyKeys. OnStart runs CreateFabricateDuctChart, which
 * stores the entered values, either copies the template to a user-chosen file or targets another
 * database, and then dispatches a command string that carries the CSV options.
 * GetFabricateDuctChartFileNames separately scans open documents that have a "Template" layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing {
  [Serializable]
  public class FabricateDuctChartSave : FabricateDuctFPCExport {
    /// <summary>
    /// Maps each key (the text after the "***" marker) to its value; a repeated key overwrites the
    /// earlier one, so each key appears once.
    /// </summary>
    Dictionary<string, string> inputData;
    /// <summary>
    /// Holds the full StringFormat of every text starting with "**[", in scan order and with
    /// duplicates kept; only InputData fills it.
    /// </summary>
    List<string> propertyKeys;

    public FabricateDuctChartSave() {
      inputData = new Dictionary<string, string>();
      propertyKeys = new List<string>();
    }

    public override ExportModes ExportMode {
      get { return ExportModes.Chart; }
    }

    /// <summary>
    /// A failed or cancelled creation removes the temporary XML at GetFileName, and CommandEnd runs
    /// in both cases.
    /// </summary>
    public override void OnStart() {
      if (!CreateFabricateDuctChart()) {
        var fileName = this.GetFileName();
        if (File.Exists(fileName)) {
          File.Delete(fileName);
        }
      }
      CommandEnd();
    }

    /// <summary>
    /// A document is skipped completely, with no entry in either map, if it has no database, no
    /// layouts or no layout named "Template". With no open documents, the result is empty and
    /// systematicNames is left as passed in.
    /// </summary>
    protected override Dictionary<string, List<string>> GetFabricateDuctChartFileNames(ref Dictionary<string, Dictionary<string, string>> systematicNames) {
      var result = new Dictionary<string, List<string>>();

      var docFileNames = Application.MainForm.GetDocumentFileNames();
      if (docFileNames.Count == 0) {
        return result;
      }

      systematicNames = new Dictionary<string, Dictionary<string, string>>();

      const string DevType = "***";
      Layout templateLayout;

      foreach (var docFileName in docFileNames) {
        var doc = Application.MainForm.GetDatabase(docFileName) as Database;
        if (doc == null) {
          continue;
        }

        var layouts = doc.FindEntities(typeof(Layout));
        if (layouts.Count == 0) {
          continue;
        }

        templateLayout = null;
        foreach (Layout layout in layouts.Values) {
          if (layout.Name == "Template") {
            templateLayout = layout;
            break;
          }
        }
        if (templateLayout == null) {
          continue;
        }

        var names = new List<string>();
        result[docFileName] = names;

        var texts = doc.FindEntities(typeof(Text));
        int subLength = DevType.Length;

        // For example, "***Line A" adds "Line A", while a bare "***" leaves an empty suffix and is
        // skipped; duplicate suffixes are all kept.
        foreach (Text text in texts.Values) {
          if (text.StringFormat.StartsWith(DevType)) {
            string teamName = text.StringFormat.Substring(subLength);
            if (!string.IsNullOrEmpty(teamName)) {
              names.Add(teamName);
            }
          }
        }

        var systematicName = new Dictionary<string, string>();

        var viewports = doc.FindEntities(typeof(Viewport));
        if (viewports != null && viewports.Count > 0) {
          foreach (Viewport viewport in viewports.Values) {
            // Unnamed viewports and those named "Template" are excluded; each other name maps to
            // itself, once.
            if (string.IsNullOrEmpty(viewport.Name) || viewport.Name == "Template") { continue; }
            if (!systematicName.ContainsKey(viewport.Name)) {
              systematicName[viewport.Name] = viewport.Name;
            }
          }
        }

        systematicNames[docFileName] = systematicName;
      }

      return result;
    }

    protected override string GetFileName() {
      // Plain concatenation with no separator inserted between the directory and the file name.
      return Application.Directories.Temporary + FPCXmlFileName;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected override bool WriteFile(string fileName) {
      // A null document returns false without creating or touching the file.
      var xml = CreateXmlDocument(propertyKeys);
      if (xml == null) {
        return false;
      }
      return SaveXml(fileName, xml);
    }

    protected override void TemplateChanged(object sender, EventArgs e) {
      // The dialog grid is refreshed only when the template loads; if loading fails, inputData and
      // propertyKeys stay cleared.
      var dlg = this.dlg;
      if (dlg == null) {
        return;
      }
      var template = dlg.CurrentTemplate;
      if (template == null) {
        return;
      }
      if (InputData(template.FullPath)) {
        this.dlg.SetDataGridData(inputData);
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    bool CreateFabricateDuctChart() {
      if (!CreateXml()) {
        return false;
      }

      // The values are persisted so that a later InputData call finds them as defaults under the
      // same "FabricateDuctChart." keys.
      foreach (string key in this.inputData.Keys) {
        Application.Settings["FabricateDuctChart." + key] = this.inputData[key];
      }

      string destFileName = "";
      string csvFilename;

      // The first branch creates a new drawing from the template; the other branch adds to the
      // database chosen in the dialog and derives its CSV name from that file.
      if (!dlg.AddOtherDB)
          {
          string extension = Application.Info.AcademicOption ? "areb" : "reb";
          string title = "风管单品图";
          string filter = "Rebro图形(*." + extension + ")|*." + extension;

          SaveFileDialog saveFileDialog = new SaveFileDialog();
          saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("CreateFabricateDuctChart.SaveFolder");
          saveFileDialog.Filter = filter;
          saveFileDialog.RestoreDirectory = true;
          saveFileDialog.DefaultExt = extension;
          saveFileDialog.FileName = title + "（" + base.DocumentName + "）- " + DateTime.Today.ToString("yyMMdd");
          // The suggested name combines the title, the document name and the date, and is made
          // unique within the starting folder.
          saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);

          // The dialog is shown again only when CSV output is on, the CSV file exists, the drawing
          // file does not, and the user declines to overwrite it.
          do
          {
              if (Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
              {
                  return false;
              }

              csvFilename = GetCSVFilename(saveFileDialog.FileName);
          } while (dlg.OutputCSV && File.Exists(csvFilename) && !File.Exists(saveFileDialog.FileName)
                   && Application.MessageBox.ShowWarningYesNo(string.Format("{0}已经存在。要覆盖吗？", csvFilename), title) != DialogResult.Yes);

          Application.Parameters["CreateFabricateDuctChart.SaveFolder"] = Path.GetDirectoryName(saveFileDialog.FileName);

          destFileName = saveFileDialog.FileName;
          // The extension check ignores case, so "a.REB" is kept and "a" becomes "a.reb".
          if (!destFileName.ToLowerInvariant().EndsWith("." + extension))
          {
              destFileName = destFileName + "." + extension;
          }

          try
          {
              // An existing file is overwritten, and its attributes are reset to Normal so that a
              // read-only template yields a writable copy.
              File.Copy(dlg.CurrentTemplate.FullPath, destFileName, true);
              File.SetAttributes(destFileName, FileAttributes.Normal);
          }
          catch (Exception ex)
          {
              Application.MessageBox.Show("模版无法复制。" + "(" + ex.Message + ")", title);
              return false;
          }
      }
      else
      {
          csvFilename = StringConvert.GetCSVFilename(dlg.OtherDBFilename);
      }

      // The values are also placed in TemporaryParameters, alongside the persistent Settings.
      if (inputData.Count > 0) {
        foreach (string key in this.inputData.Keys) {
          Application.TemporaryParameters[("FabricateDuctChart." + key)] = this.inputData[key];
        }
      }

      string parameter;
      bool sjis = dlg.IsShiftJIS;
      bool csv = dlg.OutputCSV;
      // Booleans format as "True"/"False", so the result looks like "True|D:\out\a.csv|False".
      parameter = csv + "|" + csvFilename + "|" + sjis;

      if (!dlg.AddOtherDB)
        {
            Application.MainForm.OnCommand("Main.OpenDocument.FabricateDuctChart" + "|" + destFileName + "|" + parameter);
      }
      else
      {
          Application.MainForm.OnCommand("Cmd.Drawing.FabricateDuctChartLoad" + "|" + parameter + "|NoSave", dlg.OtherDBFilename);
      }
      return true;
    }

    // テンプレートから入力欄のデータを読み込む
    [return: MarshalAs(UnmanagedType.U1)]
    bool InputData(string filePath)
    {
      // Both collections are cleared before loading, so keys from a previous template never
      // survive, even on failure.
      this.inputData.Clear();
      this.propertyKeys.Clear();

      var doc = this.LoadDatabase(filePath);
      if (doc == null) {
        return false;
      }

      const string DevType = "***";
      // The "**[" test applies only to texts that lack the "***" marker.
      foreach (Text text in doc.Entities[typeof(Text)]) {
        if (text.StringFormat.StartsWith(DevType)) {
          var key = text.StringFormat.Substring(DevType.Length);
          if (!string.IsNullOrEmpty(key)) {
            inputData[key] = Application.Settings.GetString("FabricateDuctChart." + key, "");
          }
        }
        else if (text.StringFormat.StartsWith("**[")) {//数式の場合
          propertyKeys.Add(text.StringFormat);
        }
      }

      // The database is closed once scanning ends, since only the collected strings are kept.
      doc.Close();
      return true;
    }

    /// <summary>
    /// Returns null when the file is missing, loading reports failure or any exception occurs; the
    /// exception message is shown only in debug mode. The stream opens read-only with shared
    /// reading and is closed in finally on every path.
    /// </summary>
    private Database LoadDatabase(string fileName) {
    FileStream fileStream = null;
    Database result = null;
    try
    {
        if (File.Exists(fileName))
        {
            fileStream = new FileInfo(fileName).Open(
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read);

            if (fileStream != null)
            {
                // The database is created without an owning document.
                result = new Database((Document)null);
                if (!result.CompositeLoad(fileStream, "读取合成图纸"))
                {
                    result = null;
                }
            }
        }
    }
    catch (Exception ex) {
        result = null;
        if (Application.Debug) {
          Application.Message.Error(ex.Message);
        }
    }
    finally {
      if (fileStream != null) {
        fileStream.Close();
      }
    }

    return result;
    }

    /// <summary>
    /// Replaces the extension with ".csv" in the same folder, so "D:\out\chart.reb" becomes
    /// "D:\out\chart.csv"; an empty or null name returns "".
    /// </summary>
    private string GetCSVFilename(string filename) {
      if (string.IsNullOrEmpty(filename)) {
        return "";
      }
      return Path.GetDirectoryName(filename) + @"\"
                  + Path.GetFileNameWithoutExtension(filename) + ".csv";
    }
  }
}
