using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// The IFC export command: writes the drawing's elements (with the external references when
    /// the settings say so) to an .ifc file, or an .ifczip holding one, with the stored export
    /// settings (the set "Cmd.IFCdirect.ExportSettingsDialog"; a batch run's settings file args[2]).
    /// args[1] names the file; without it the file is picked. The cloud and web exports set
    /// ExportSettingsFileName and run StartProcess themselves.
    /// </summary>
    public class Export : CommandCommon
    {
        protected ExportSettings exportSettings;

        /// <summary>Writes the file even when no element is exported.</summary>
        public bool AllowEmptyFile;
        /// <summary>Says so when no element is exported (and no file is written).</summary>
        public bool ShowEmptyFileMessage = true;

        public string ExportSettingsFileName
        {
            get { return this.exportSettings.FileName; }
            set { this.exportSettings.FileName = value; }
        }

        public Export()
        {
            this.exportSettings = new ExportSettings();
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (selectEntity != null)
            {
                selectEntity.Clear();
            }
            this.exportSettings.FileName = args.Length > 1 ? args[1] : null;
            this.exportSettings.FloorHeightSetting = this.FloorHeightSetting;
            ValleLia.Tools.IFCdirect.ExportSaveSet saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet();
            saveSet.Load("Cmd.IFCdirect.ExportSettingsDialog", ValleLia.Application.Settings);
            // the batch run (/ToIFC) hands a settings file, as the settings dialog saves one
            if (this.IsBatchRun && args.Length > 2 && !string.IsNullOrEmpty(args[2]) && !saveSet.Load(args[2]))
            {
                this.BatchError = -3;
                return false;
            }
            this.exportSettings.SetSaveSet(saveSet);
            return true;
        }

        public override void OnStart()
        {
            if (string.IsNullOrEmpty(this.exportSettings.FileName))
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
                saveFileDialog.Filter = "IFCファイル (*.ifc)|*.ifc|IFCZIPファイル (*.ifczip)|*.ifczip";
                saveFileDialog.Title = "書き出し";
                saveFileDialog.InitialDirectory = this.Parameters.GetDirectory("Doc.OtherDocumentFolder");
                if (ValleLia.Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
                {
                    this.CommandEnd();
                    return;
                }
                this.exportSettings.FileName = saveFileDialog.FileName;
                this.Parameters.set_String("Doc.OtherDocumentFolder", Path.GetDirectoryName(saveFileDialog.FileName));
            }
            this.StartProcess(true);
        }

        /// <summary>Writes the file named by the settings; false when nothing was written.</summary>
        protected virtual bool StartProcess(bool isCommandEnd)
        {
            bool isOk = this.SaveFile(this.exportSettings.FileName);
            if (!isOk)
            {
                this.BatchError = -4;
            }
            if (isCommandEnd)
            {
                this.CommandEnd();
            }
            return isOk;
        }

        /// <summary>The drawing's entities, and the external references' when the settings take them.</summary>
        protected virtual List<DbEntities> GetExportEntities()
        {
            List<DbEntities> entitiesList = new List<DbEntities>();
            entitiesList.Add(this.FindEntities());
            if (this.exportSettings.EnableExternal)
            {
                foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
                {
                    entitiesList.Add(item.Database.FindEntities());
                }
            }
            return entitiesList;
        }

        /// <summary>
        /// Writes every exported element with its placement, shape and property sets. An .ifczip
        /// holds the .ifc of the same name. False, with no file, when no element is exported and
        /// AllowEmptyFile is off.
        /// </summary>
        protected bool SaveFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            this.exportSettings.FloorHeightSetting = this.FloorHeightSetting;
            bool isZip = string.Compare(Path.GetExtension(fileName), ".ifczip", true) == 0;
            string folder = isZip ? ValleLia.Application.Temporary.CreateFolder() : null;
            string ifcPath = isZip ? Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + ".ifc") : fileName;

            IfcFileExport ifcFile = new IfcFileExport(this);
            ifcFile.ExportSettings = this.exportSettings;
            ifcFile.FloorHeightSetting = this.FloorHeightSetting;
            if (!ifcFile.CreateFileInstance(ifcPath))
            {
                return false;
            }
            int count = 0;
            List<DbEntities> entitiesList = this.GetExportEntities();
            for (int i = 0; i < entitiesList.Count; i++)
            {
                uint externalID = i == 0 ? 0u : this.ExternalReferenceDatabases[i - 1].ID;
                foreach (DbEntity dbEntity in entitiesList[i])
                {
                    Entity entity = dbEntity as Entity;
                    if (entity == null || !entity.IsStatusEnable || !ifcFile.IsExportEntity(entity))
                    {
                        continue;
                    }
                    IfcExportData expData = new IfcExportData();
                    expData.BasePoint = entity.BasePoint;
                    expData.ExternalID = externalID;
                    expData.ExternalBasePoint = new ValleLia.Math.Point(0, 0, 0);
                    expData.BaseFloorName = entity.BaseFloor;
                    expData.Divide = ifcFile.Divide;
                    if (ifcFile.CreateEntityInstance(entity, expData, false, i > 0, null, null, null, false) != null)
                    {
                        count++;
                    }
                }
            }
            if (count == 0 && !this.AllowEmptyFile)
            {
                if (this.ShowEmptyFileMessage && !this.IsBatchRun)
                {
                    ValleLia.Application.MessageBox.ShowError("保存する要素が存在しません。\n処理を中止しました。");
                }
                ifcFile.SaveFile();
                File.Delete(ifcPath);
                return false;
            }
            ifcFile.CreateSpatialStructure();
            bool isOk = ifcFile.SaveFile();
            if (isOk && isZip)
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                ZipFile.CreateFromDirectory(folder, fileName);
                ValleLia.Application.Temporary.DeleteFolder(folder);
            }
            return isOk && File.Exists(fileName);
        }
    }
}
