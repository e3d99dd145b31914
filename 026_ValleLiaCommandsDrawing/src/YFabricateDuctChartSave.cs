/*
 * Creates a duct piece chart drawing from a template and starts the command that fills it. OnStart
 * calls CreateFabricateDuctChart and deletes the temporary XML file when that fails. Choosing a
 * template calls InputData, which reads the template drawing: texts starting with "***" become
 * named input fields, prefilled from settings and shown in the dialog grid, and texts starting
 * with "**[" become the property keys that WriteFile hands to CreateXmlDocument.
 * CreateFabricateDuctChart stores the inputs, gets a target file and then sends a command string
 * with the CSV options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Math;
// The Y duct export stands on the plain FPC export and its dialog (one copy of each is built).
using YFabricateDuctFPCExport = ValleLia.Commands.Drawing.FabricateDuctFPCExport;
using YFabricateDuctExportDialog = ValleLia.Commands.Drawing.FabricateDuctExportDialog;

namespace ValleLia.Commands.Drawing
{
    using Databases;
    using Entities.Drawing;
    using Entities.General;

    /// <summary>
    /// ダクト単品図形を含むRebro図面を保存するエクスポートダイアログを表示するクラス
    /// </summary>
    [Serializable]
    public class YFabricateDuctChartSave : YFabricateDuctFPCExport
    {
        #region --- メンバー変数 ---

        /// <summary>
        /// Field names taken from "***" template texts, each mapped to the value last stored under
        /// "FabricateDuctChart." plus that name; InputData rebuilds it on every template change.
        /// </summary>
        private Dictionary<string, string> inputData;
        /// <summary>
        /// Whole format strings of the template texts that start with "**[", in drawing order;
        /// WriteFile passes them to CreateXmlDocument.
        /// </summary>
        private List<string> propertyKeys;

        #endregion

        #region -- public　メンバー関数 --

        /// <summary>
        /// Both collections start empty, so WriteFile before any template choice builds its
        /// document from an empty key list.
        /// </summary>
        public YFabricateDuctChartSave()
        {
            inputData = new Dictionary<string, string>();
            propertyKeys = new List<string>();
        }

        #endregion

        #region --- オーバーライド メンバー関数 ---

        public override ExportModes ExportMode => ExportModes.Chart;

        /// <summary>
        /// CreateFabricateDuctChart returns false on cancel, on a failed template copy or when
        /// CreateXml fails; the temporary XML is then removed so no stale file remains. CommandEnd
        /// runs on both paths.
        /// </summary>
        public override void OnStart()
        {
            if (!CreateFabricateDuctChart())
            {
                var fileName = GetFileName();

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }

            CommandEnd();
        }

        /// <summary>
        /// With no open documents the result is empty and systematicNames keeps the caller's value;
        /// otherwise it is replaced. Only documents holding a layout named "Template" get entries.
        /// A text "***Floor" yields "Floor", while a bare "***" leaves an empty name and is
        /// skipped.
        /// </summary>
        protected override Dictionary<string, List<string>> GetFabricateDuctChartFileNames(
            ref Dictionary<string, Dictionary<string, string>> systematicNames)
        {
            var result = new Dictionary<string, List<string>>();
            var docs = Application.MainForm.GetDocumentFileNames();

            if (docs.Count == 0)
            {
                return result;
            }

            systematicNames = new Dictionary<string, Dictionary<string, string>>();

            const string key = "***";
            var len = key.Length;

            foreach (var doc in docs)
            {
                if (!(Application.MainForm.GetDatabase(doc) is Database db))
                {
                    continue;
                }

                var layouts = db.FindEntities(typeof(Layout));

                if (layouts.Count == 0)
                {
                    continue;
                }

                // The first "Template" layout is enough; a document without one gets no entry in
                // either dictionary.
                Layout model = null;

                foreach (var entity in layouts.Values)
                {
                    var layout = (Layout)entity;

                    if (layout.Name != "Template")
                    {
                        continue;
                    }

                    model = layout;
                    break;
                }

                if (model == null)
                {
                    continue;
                }

                var names = new List<string>();

                // The entry is added before the texts are scanned, so a template document with no
                // "***" texts still appears with an empty list.
                result[doc] = names;

                var texts = db.FindEntities(typeof(Text));

                foreach (var entity in texts.Values)
                {
                    var text = (Text)entity;
                    var formats = text.StringFormat;

                    if (!formats.StartsWith(key))
                    {
                        continue;
                    }

                    var name = formats.Substring(len);

                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }

                    names.Add(name);
                }

                // Viewport names other than empty and "Template" map to themselves; a repeated
                // name keeps its first entry.
                var systNames = new Dictionary<string, string>();
                var entities = db.FindEntities(typeof(Viewport));

                if (entities != null && entities.Count != 0)
                {
                    foreach (var entity in entities.Values)
                    {
                        var viewport = (Viewport)entity;

                        if (string.IsNullOrEmpty(viewport.Name))
                        {
                            continue;
                        }

                        if (viewport.Name == "Template")
                        {
                            continue;
                        }

                        if (!systNames.ContainsKey(viewport.Name))
                        {
                            systNames[viewport.Name] = viewport.Name;
                        }
                    }
                }

                systematicNames[doc] = systNames;
            }
            return result;
        }

        /// <summary>
        /// 一時フォルダ内のXMLファイル名を返す
        /// </summary>
        /// <returns>一時フォルダ内のXMLファイル名</returns>
        protected override string GetFileName()
        {
            // The path is built by plain concatenation, so it is correct only when the temporary
            // directory ends with a separator.
            var fpcFileName = FPCXmlFileName;
            var fileName = Application.Directories.Temporary + fpcFileName;

            return fileName;
        }

        /// <summary>
        /// 出力先のxmlファイルにデータを出力する
        /// </summary>
        /// <param name="fileName">出力先のxmlファイル名</param>
        /// <returns>出力に成功した場合はtrue</returns>
        protected override bool WriteFile(string fileName)
        {
            // Uses the property keys from the latest InputData call; a null document or a failed
            // save both give false.
            var xmlDoc = CreateXmlDocument(propertyKeys);

            if (xmlDoc == null)
            {
                return false;
            }

            if (!SaveXml(fileName, xmlDoc))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// テンプレートが選択された時の処理
        /// </summary>
        protected override void TemplateChanged(object sender, EventArgs e)
        {
            // dlg can be null when no dialog exists yet. If the template cannot be loaded,
            // inputData is already cleared but the grid keeps its previous rows.
            var template = dlg?.CurrentTemplate;

            if (template == null)
            {
                return;
            }

            if (InputData(template.FullPath))
            {
                dlg.SetDataGridData(inputData);
            }
        }

        #endregion

        #region --- メンバー関数 ---

        /// <summary>
        /// ダクト単品図形を含むRebro図面を保存するエクスポートダイアログを表示する
        /// </summary>
        private bool CreateFabricateDuctChart()
        {
            // If CreateXml fails, nothing is stored and no file is created.
            if (!CreateXml())
            {
                return false;
            }

            foreach (var name in inputData.Keys)
            {
                // Stored values prefill the same fields the next time InputData reads a template.
                Application.Settings.set_String("FabricateDuctChart." + name, inputData[name]);
            }

            var fileName = "";
            var csvFileName = "";

            //出力先データベース情報を使わない場合は、保存フォームを開く
            if (!dlg.AddOtherDB)
            {
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog();

                string ext;

                // The academic option changes the drawing extension, which then drives the filter,
                // the default extension and the suffix check below.
                if (Application.Info.AcademicOption)
                {
                    ext = "areb";
                }
                else
                {
                    ext = "reb";
                }

                saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("CreateFabricateDuctChart.SaveFolder");
                saveFileDialog.Filter = "Rebro図面ファイル (*." + ext + ")|*." + ext;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.DefaultExt = ext;

                saveFileDialog.FileName = "ダクト単品図" + "（" + DocumentName + "）- " + System.DateTime.Today.ToString("yyMMdd");
                // The suggested name combines the document name and today's date as yyMMdd, then
                // is made unique inside the initial folder.
                saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);

                // The dialog is shown again until a path is accepted. The loop breaks when no CSV
                // is written, when no CSV exists at that path or when the drawing file itself
                // exists. Only the remaining case asks first: for "x.reb" with an existing "x.csv"
                // but no "x.reb", answering No reopens the dialog.
                while (true)
                {
                    if (Application.ModalDialog.Show(saveFileDialog) != System.Windows.Forms.DialogResult.OK)
                    {
                        return false;
                    }

                    csvFileName = GetCSVFilename(saveFileDialog.FileName);

                    //CSVファイルのみが既に存在する場合は上書きを確認する
                    if (!dlg.OutputCSV || !File.Exists(csvFileName) || File.Exists(saveFileDialog.FileName))
                    {
                        break;
                    }

                    if (Application.MessageBox.ShowWarningYesNo(string.Format("{0}はすでに存在します。上書きしますか？", csvFileName), "ダクト単品図") == System.Windows.Forms.DialogResult.Yes)
                    {
                        break;
                    }
                }

                // The folder is remembered before the copy, so it is kept even if the copy fails.
                Application.Parameters.set_String("CreateFabricateDuctChart.SaveFolder", Path.GetDirectoryName(saveFileDialog.FileName));

                fileName = saveFileDialog.FileName;

                //保存ファイルの拡張子はrebであることが必須
                if (!fileName.ToLowerInvariant().EndsWith("." + ext))
                {
                    fileName += "." + ext;
                }

                try
                {
                    // The copy overwrites any existing file, and the attributes are reset so a
                    // read-only template does not give a read-only drawing.
                    File.Copy(dlg.CurrentTemplate.FullPath, fileName, true);
                    File.SetAttributes(fileName, FileAttributes.Normal);
                }
                catch (Exception ex)
                {
                    Application.MessageBox.Show("テンプレートの複写が出来ませんでした。" + "(" + ex.Message + ")", "ダクト単品図");

                    return false;
                }
            }
            else
            {
                // With another database as target, no template is copied and the CSV name comes
                // from that database's file name.
                csvFileName = StringConvert.GetCSVFilename(dlg.OtherDBFilename);
            }

            // The same values also go to the temporary parameters under the same keys.
            if (inputData.Count > 0)
            {
                foreach (var name in inputData.Keys)
                {
                    Application.TemporaryParameters["FabricateDuctChart." + name] = inputData[name];
                }
            }

            var outputCSV = dlg.OutputCSV;
            var isShiftJIS = dlg.IsShiftJIS;

            // Booleans format as "True" or "False", so p looks like "True|D:\out\chart.csv|False":
            // CSV flag, CSV path, Shift JIS flag.
            var p = outputCSV + "|" + csvFileName + "|" + isShiftJIS.ToString();

            //出力先データベース情報を使わない場合は、保存したファイルを開く
            if (!dlg.AddOtherDB)
            {
                // Opens the copied drawing with the file name followed by p.
                Application.MainForm.OnCommand("Main.OpenDocument.YFabricateDuctChart" + "|" + fileName + "|" + p);
            }
            else
            {
                // Runs the load command on the other database with p and the "NoSave" flag.
                Application.MainForm.OnCommand("Cmd.Drawing.YFabricateDuctChartLoad" + "|" + p + "|NoSave", dlg.OtherDBFilename);
            }

            return true;
        }

        /// <summary>
        /// Clears both collections before loading, so the previous template's fields never carry
        /// over. It returns false only when the drawing cannot be loaded. A "***" text becomes an
        /// input key, and a "**[" text is kept whole.
        /// </summary>
        private bool InputData(string filePath)
        {
            inputData.Clear();
            propertyKeys.Clear();

            const string key = "***";
            var len = key.Length;

            var db = LoadDatabase(filePath);

            if (db == null)
            {
                return false;
            }

            foreach (var entity in db.get_Entities(typeof(Text)))
            {
                var text = (Text)entity;
                var str = text.StringFormat;

                if (str.StartsWith(key))
                {
                    var name = str.Substring(len);

                    if (!string.IsNullOrEmpty(name))
                    {
                        // A name seen twice keeps a single entry, reloaded from settings with an
                        // empty default.
                        inputData[name] = Application.Settings.GetString("FabricateDuctChart." + name, "");
                    }
                }
                else
                {
                    const string propertyKey = "**[";

                    if (str.StartsWith(propertyKey))
                    {
                        propertyKeys.Add(text.StringFormat);
                    }
                }
            }

            // The loaded database is closed once all texts have been read.
            db.Close();

            return true;
        }

        /// <summary>
        /// Returns null for a missing file, a failed composite load or any exception, and shows the
        /// exception message only in debug mode. The stream is closed in the finally block on every
        /// path, including after a successful load.
        /// </summary>
        private Database LoadDatabase(string fileName)
        {
            FileStream fileStream = null;
            Database db = null;

            try
            {
                if (File.Exists(fileName))
                {
                    fileStream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);

                    if (fileStream != null)
                    {
                        db = new Database(null);

                        if (!db.CompositeLoad(fileStream, "合成図面の読み込み"))
                        {
                            db = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                db = null;
                if (Application.Debug)
                {
                    Application.Message.Error(ex.Message);
                }
            }
            finally
            {
                fileStream?.Close();
            }

            return db;
        }

        /// <summary>
        /// Keeps the folder and base name and swaps the extension: "D:\out\chart.reb" gives
        /// "D:\out\chart.csv"; a null or empty name gives "".
        /// </summary>
        private string GetCSVFilename(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return "";
            }

            return System.IO.Path.GetDirectoryName(filename) + @"\" + System.IO.Path.GetFileNameWithoutExtension(filename) + ".csv";
        }

        #endregion
    }
}
