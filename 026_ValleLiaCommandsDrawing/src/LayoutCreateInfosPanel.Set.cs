/*
 * Writes and reads the layout set file as a sequence of named sections. Export writes one section
 * for each layout and each frame, holding that file's own bytes. Import first extracts every
 * section into a temporary folder and parses each layout or frame file into an info plus its data,
 * keyed by the temporary path. It then hands them to the layout and frame import steps and appends
 * the sets under unused names. The temporary folder is deleted at the end, so everything read from
 * it must be used before ImportLayoutSetFile returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using static ValleLia.Application;
using ValleLia.Tools;
using DatabaseFile = ValleLia.Databases.DatabaseFile;
using DbEntities = ValleLia.Databases.DbEntities;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// The layout set file (*.RebroLayoutSet): the section "LayoutCreateInfos" holds the sets, then
    /// one section "Layout" a layout file and one section "Frame" a frame file that the sets use,
    /// each as the file's own bytes (a layout file: its info, viewports, layers and other entities;
    /// a frame file: its info and its drawing).
    /// </summary>
    public partial class LayoutCreateInfosPanel
    {
        private const string LayoutSection = "Layout";
        private const string FrameSection = "Frame";

        private static void ExportLayoutSetFileLayouts(SectionFileWriter writer, LayoutInfos layoutInfos)
        {
            foreach (LayoutInfo info in layoutInfos)
            {
                writer.BeginSection(LayoutSection);
                // The file at info.FileName is copied as raw bytes into the section, so one
                // section carries exactly one file.
                SectionFileWriter.WriteFile(writer.Stream, info.FileName);
                writer.EndSection();
            }
        }

        private static void ExportLayoutSetFileFrames(SectionFileWriter writer, FrameInfos frameInfos)
        {
            foreach (FrameInfo info in frameInfos)
            {
                writer.BeginSection(FrameSection);
                SectionFileWriter.WriteFile(writer.Stream, info.FileName);
                writer.EndSection();
            }
        }

        /// <summary>
        /// Reads a layout set file: its sets are added under names not yet used (a number is
        /// appended to a name that is), and the layouts and frames they use that this machine lacks
        /// by name are copied in. The user is told which layouts and frames were added.
        /// </summary>
        private void ImportLayoutSetFile(SectionFileReader reader)
        {
            // The sets, infos and data read from the file are collected first, and nothing is
            // merged until every section has been read.
            LayoutCreateItems importItems = new LayoutCreateItems();
            LayoutInfos fileLayoutInfos = new LayoutInfos();
            FrameInfos fileFrameInfos = new FrameInfos();
            var fileLayoutDatas = new Dictionary<string, DatabaseFile>();
            var fileFrameDatas = new Dictionary<string, DatabaseFile>();
            // A GUID makes the folder name unique, so two imports never share extracted files.
            string tempFolder = Path.Combine(Path.GetTempPath(), "LayoutSet" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);
            try
            {
                string section;
                // The extracted files get sequential numbers (0.dat, 1.dat and so on), whatever
                // their names were when exported.
                int fileNo = 0;
                // Reading stops at the first empty or null section name.
                while (!string.IsNullOrEmpty(section = reader.BeginSection()))
                {
                    if (section == "LayoutCreateInfos")
                    {
                        importItems.Read(reader.Stream);
                    }
                    else if (section == LayoutSection || section == FrameSection)
                    {
                        string fileName = Path.Combine(tempFolder, (fileNo++).ToString() + ".dat");
                        SectionFileReader.ReadFile(reader.Stream, fileName);
                        if (section == LayoutSection)
                        {
                            this.ReadLayoutFile(fileName, fileLayoutInfos, fileLayoutDatas);
                        }
                        else
                        {
                            this.ReadFrameFile(fileName, fileFrameInfos, fileFrameDatas);
                        }
                    }
                    // EndSection is called for every section, whether its name is known or not.
                    reader.EndSection();
                }

                string layoutMessage = "";
                string frameMessage = "";
                // These steps run inside the try block, while the extracted files still exist. A
                // negative count is reported below as a save failure, and a positive count is
                // reported together with the names they collect.
                int layoutCount = this.ImportLayoutSetFileLayouts(importItems, fileLayoutInfos, fileLayoutDatas, ref layoutMessage);
                int frameCount = this.ImportLayoutSetFileFrames(importItems, fileFrameInfos, fileFrameDatas, ref frameMessage);

                var names = this.GetExistSettingNames();
                foreach (LayoutCreateItem item in importItems.Items)
                {
                    LayoutCreateItem newItem = item.Clone();
                    string name = newItem.Name;
                    // The suffix is always built from the original name. If "A" and "A(2)" are
                    // both taken, the loop stops at "A(3)", not "A(2)(3)".
                    for (int i = 2; names.Contains(newItem.Name); i++)
                    {
                        newItem.Name = name + "(" + i + ")";
                    }
                    // The new name is added here, so two imported sets with the same name also get
                    // distinct names.
                    names.Add(newItem.Name);
                    this.layoutCreateItems.Items.Add(newItem);
                }
                if (importItems.Items.Count > 0)
                {
                    // The imported sets are appended, so this is the index of the first one. For
                    // example, 5 old sets plus 2 imported gives a count of 7 and an index of 5.
                    this.SelectedLayoutSetIndex = this.layoutCreateItems.Items.Count - importItems.Items.Count;
                    this.SetGridView();
                }

                // A failure in either step outranks the added-items message.
                if (layoutCount < 0 || frameCount < 0)
                {
                    Application.MessageBox.ShowError("レイアウトまたは図枠の保存に失敗しました。", "レイアウトセットの読み込み");
                }
                else if (layoutCount > 0 || frameCount > 0)
                {
                    string message = "";
                    if (layoutCount > 0)
                    {
                        message += "レイアウト「" + layoutMessage + "」を追加しました。\n";
                    }
                    if (frameCount > 0)
                    {
                        message += "図枠「" + frameMessage + "」を追加しました。\n";
                    }
                    Application.MessageBox.ShowInformation(message.TrimEnd('\n'), "レイアウトセットの読み込み");
                }
            }
            finally
            {
                try
                {
                    // A failure to delete the folder is ignored, so cleanup never hides the
                    // import's own outcome.
                    Directory.Delete(tempFolder, true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>A layout file's info and entities; the data is keyed by the info's file name.</summary>
        private void ReadLayoutFile(string fileName, LayoutInfos infos, Dictionary<string, DatabaseFile> datas)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // A layout file is one LayoutInfo followed by exactly three entity collections,
                // which are merged into one.
                LayoutInfo info = (LayoutInfo)formatter.Deserialize(stream);
                DbEntities entities = new DbEntities();
                for (int i = 0; i < 3; i++)
                {
                    foreach (var entity in ((DbEntities)formatter.Deserialize(stream)).Values)
                    {
                        entities.Add(entity);
                    }
                }
                // The info's file name becomes the temporary path, which is also the key of its
                // data in the dictionary.
                info.FileName = fileName;
                DatabaseFile data = ((ValleLia.Databases.ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
                data.Entities = entities;
                infos.Add(info);
                datas[fileName] = data;
            }
        }

        /// <summary>A frame file's info and drawing; the drawing is keyed by the info's file name.</summary>
        private void ReadFrameFile(string fileName, FrameInfos infos, Dictionary<string, DatabaseFile> datas)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                FrameInfo info = new FrameInfo();
                if (!info.Load(stream))
                {
                    // A frame whose info or drawing cannot be read is left out without any
                    // message.
                    return;
                }
                DatabaseFile data = ((ValleLia.Databases.ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
                if (data.Read(stream, false, false, null, true, true, false) != DatabaseFile.ReadResult.OK)
                {
                    return;
                }
                info.FileName = fileName;
                infos.Add(info);
                datas[fileName] = data;
            }
        }
    }
}
