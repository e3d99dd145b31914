/*
 * Exports the drawing as a glTF file with a binary buffer file beside it. OnInitialize chooses the
 * output path and prepares a ShadingDocument with an empty device. OnStart then writes the files
 * and ends the command. SaveFile turns each entity of the current drawing and of every external
 * reference database into a shading entity. Each shading entity appends its data to one shared
 * binary writer and to the GLTFDocument. The total byte count is then registered as a buffer
 * before the glTF document is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Group = ValleLia.Entities.Drawing.Group;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
    public class GLTFExport : Command
    {
        /// <summary>
        /// Output path chosen in OnInitialize and read by OnStart.
        /// </summary>
        string argFileName;
        private string filePath;
        private string binFilePath;

        public GLTFExport()
            : base()
        {
        }

        /// <summary>
        /// 初期化処理(return false:中断 true:継続)
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (selectEntity != null)
                selectEntity.Clear();  //選択エンティティのクリア

            if (args.Length < 2)
            {
                SaveFileDialog sfd = new SaveFileDialog();
                string key = @"Cmd.GLTFExport";
                sfd.InitialDirectory = Parameters.GetDirectory(key);
                sfd.DefaultExt = @"gltf";
                sfd.Filter = "glTFファイル (*.gltf)|*.gltf";
                sfd.RestoreDirectory = true;
                sfd.FilterIndex = 0;
                sfd.Title = @"glTFファイルの保存";
                string wk = string.Concat(@".gltf");
                sfd.FileName = string.Concat(DocumentName, wk);
                // Cancelling returns false, so the command stops before any shading document is
                // built.
                if (ModalDialog.Show(sfd) != DialogResult.OK)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                key = @"Cmd.GLTFExport";
                // Stores the chosen folder under the same key read for InitialDirectory, so the
                // next dialog opens there.
                Parameters.set_String(key, Path.GetDirectoryName(sfd.FileName));
                argFileName = sfd.FileName;
            }
            else
            {
                string arg = args[1];
                this.argFileName = arg;
                // The empty value is already stored in argFileName, but returning false stops the
                // command before SaveFile uses it.
                if (string.IsNullOrEmpty(arg))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // CreateShadingEntity in SaveFile needs this shading document, so it must exist before
            // OnStart runs.
            shadingDocument = new ShadingDocument();
            shadingDocument.Settings = Application.ShadingSettings;
            shadingDocument.ShadingPanel = new ShadingPanel();
            shadingDocument.ShadingPanel.InitializeEmptyDevice();

            GC.KeepAlive(this);
            return true;
        }

        private ShadingDocument shadingDocument;
        /// <summary>
        /// 開始イベント
        /// </summary>
        public override void OnStart()
        {
            SaveFile(argFileName);//保存

            CommandEnd();
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// ファイルの作成
        /// </summary>
        private void SaveFile(string fileName)
        {
            string filePath = fileName;
            // Drops the last four characters and appends "bin", so "scene.gltf" becomes
            // "scene.bin" with the dot kept.
            string binFilePath = string.Concat(fileName.Remove(fileName.Length - 4), "bin");

            GLTFDocument gltfDocument = new GLTFDocument();

            // FileMode.Create replaces any existing binary file of that name.
            FileStream fs = File.Open(binFilePath, FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(fs);


            foreach (Entity dbEntity in this.get_Entities(typeof(Entity)))
            {
                ShadingEntity shadingEntity = ((DbEntity)dbEntity).CreateShadingEntity(shadingDocument);
                if (shadingEntity != null)
                {
                    // Entities of the current drawing are written with no offset.
                    Point basePoint = Point.Empty;
                    shadingEntity.WriteGLTF(gltfDocument, writer, basePoint);
                    (shadingEntity as IDisposable)?.Dispose();
                }
            }
            foreach(ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
            {
                // Entities of an external reference are written relative to that reference's base
                // point.
                Point basePoint = item.SettingItem.BasePoint;
                foreach (Entities.Entity dbEntity in item.Database.get_Entities(typeof(Entities.Entity)))
                {
                    ShadingEntity shadingEntity = ((DbEntity)dbEntity).CreateShadingEntity(shadingDocument);
                    if (shadingEntity != null)
                    {
                        shadingEntity.WriteGLTF(gltfDocument, writer, basePoint);
                        (shadingEntity as IDisposable)?.Dispose();
                    }
                }
            }


            // The stream position after all writes is the buffer's byte length; it is read before
            // Close because closing the writer also closes the stream.
            long contentLength = fs.Position;
            writer.Close();

            string binFileName = Path.GetFileName(binFilePath);
            // Only the file name is passed, not the full path.
            gltfDocument.AddBuffer(binFileName, contentLength);
            gltfDocument.Save(filePath);

            GC.KeepAlive(this);
        }
    }
}
