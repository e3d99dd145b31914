/*
 * Exports the drawing's 3D geometry, including that of externally referenced databases, to an STL
 * file in ASCII or binary form. OnInitialize takes the output path from the arguments, and OnStart
 * opens a modal dialog. The dialog's Retry result switches to point picking, and
 * OnSelectChangedPoint makes the picked point the origin before showing the dialog again. On OK,
 * each entity is turned into export primitives on a 3D surface for the chosen viewport, each
 * non-2D primitive is meshed, and each mesh face is written as up to two triangles offset by the
 * origin. A failed or empty export deletes the output file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using ValleLia.Math;
using static ValleLia.Math.Mesh;
using ValleLia.Entities;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// The framework drives this command through the callbacks below; its state lives in three
    /// fields so the dialog can be reopened after a point pick without losing its settings.
    /// </summary>
    public class STLExport : Command
    {
        /// <summary>
        /// Created on first display and then reused, so the chosen viewport, format, division level
        /// and origin survive a Retry round trip.
        /// </summary>
        STLExportDialog? dialog = null;

        /// <summary>
        /// Point picker limited to database points; it is handed to SelectItem only while the user
        /// chooses the origin.
        /// </summary>
        SelectPoint? selectPoint = null;

        /// <summary>
        /// Output path taken from args[1]; both save paths write to it, and it is deleted on
        /// failure or when no triangle is written.
        /// </summary>
        string? argFileName = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public STLExport()
        {
        }

        /// <summary>
        /// [public]     コマンド初期化
        /// </summary>
        /// <param name="cmd">コマンド文字列(配列)</param>
        /// <param name="args">コマンド引数(ファイル名)</param>
        /// <param name="selectEntity">選択要素</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity? selectEntity)
        {
            if (selectEntity != null)
            {
                selectEntity.Clear();
            }

            // The file name must be at index 1, so fewer than two arguments rejects the command.
            if (args.Length < 2)
            {
                return false;
            }

            string argFileName = args[1];

            // Stored before the empty check, but an empty name still makes initialization return
            // false below.
            this.argFileName = argFileName;

            if (string.IsNullOrEmpty(argFileName))
            {
                return false;
            }

            //--- セレクトクラスの作成
            selectPoint = new SelectPoint();
            // Only database points can be picked, which is what the origin pick needs.
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.DbPoint;

            return true;
        }

        /// <summary>
        /// [public] コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // Export needs a layout with at least one viewport, because the dialog lists those
            // viewports and the surface is based on the selected one.
            if ((CurrentLayout != null) && (CurrentLayout.ViewportList.Count > 0))
            {
                ShowExportDialog();
            }
            else
            {
                ValleLia.Application.MessageBox.ShowError(
                    "レイアウトまたは、ビューが存在しません。","STL形式で保存");

                CommandEnd();
            }
        }

        /// <summary>
        /// [public override]   コマンド復帰
        /// </summary>
        public override void OnBack()
        {
            // Going back leaves point-pick mode and shows the dialog again with its earlier
            // settings.
            SelectItem = null;

            ShowExportDialog();
        }

        /// <summary>
        /// [public override] コマンド復帰の場合のステータス確認
        /// </summary>
        /// <param name="status">確認するステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is offered only while a point pick is in progress.
            status.Enabled = (SelectItem != null);
        }
  
        /// <summary>
        /// [public override]
        ///  選択の変更通知
        /// </summary> 
        public override void OnSelectChangedPoint()
        {
            //--- 点だけを選択中の場合は行基点を設定
            if ((selectPoint!.Count == 1))
            {
                // Runs only with exactly one picked point, whose position becomes the export
                // origin; dialog is set here because picking starts only from the dialog's Retry
                // result.
                var p = selectPoint[0].Point;
                dialog!.Origin = p;
                
                // The picker is emptied so that a later Retry starts a fresh pick.
                selectPoint.Clear();

                SelectItem = null;

                ShowExportDialog();
            }
        }

        /// <summary>
        /// 作図画面に出力するダイアログを表示
        /// </summary>
        private void ShowExportDialog()
        {
            //--- ダイアログ表示
            if (dialog == null)
            {
                // On first display only: load the stored parameters, list the current layout's
                // viewports and preselect the current viewport.
                dialog = new STLExportDialog();
                dialog.AcquireParameters();
                dialog.SetViewport(CurrentLayout!.ViewportList.List);
                dialog.SelectedViewport = CurrentViewport;
            }
            // There are three outcomes: OK exports, Retry starts origin picking, and any other
            // result ends the command.
            var result = ModalDialog.Show(dialog);
            //--- ダイアログ終了が出力の場合
            if (result == DialogResult.OK)
            {
                //--- ダイアログの結果を反映
                dialog.UpdateParameters();
                //--- 対象のDB要素数を取得
                var count = FindEntities().Count;

                // The progress total is the entity count of the main database plus that of every
                // external reference, matching one PerformStep per entity in the save loops.
                foreach (var item in ExternalReferenceDatabases)
                {
                    count += item.Database.FindEntities().Count;
                }
                //--- 進捗状況表示の開始
                string caption = "STL形式で保存";

                ValleLia.Application.ProgressBar.Start(false, caption, 0, count, 1, 1000);
                try
                {
                    int resultCount;
                    if (dialog.IsTextFormat == true)
                    {
                        resultCount = StlSaveText();
                    }
                    else
                    {
                        resultCount = StlSaveBinary();
                    }
                    //--- 要素が存在しない場合
                    if (resultCount <= 0)
                    {
                        // When no triangle was written the file holds only its header and footer,
                        // so it is removed and the user is told there was nothing to save.
                        File.Delete(argFileName!);
                        ValleLia.Application.MessageBox.ShowError("保存する要素が存在しません。", caption);
                    }
                }
                catch (Exception)
                {
                    // Exceptions from either save path arrive here after the save routine has
                    // already closed and deleted the partial file; the command still ends below.
                    ValleLia.Application.MessageBox.ShowError("ファイルの保存に失敗しました。", caption);
                }
                //--- 進捗状況表示の終了
                ValleLia.Application.ProgressBar.End();
                //--- コマンド終了
                CommandEnd();
            }
            else if (result == DialogResult.Retry)
            {
                //--- 行先行基点の選択
                SelectItem = selectPoint;
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// STLを保存（テキスト形式）
        /// </summary>
        /// <param name="writer">ファイルストリーム</param>
        /// <param name="entities">対象となるエンティティ</param>
        /// <returns>保存したエンティティの数</returns>
        private int StlSaveText(StreamWriter writer, DbEntities entities)
        {
            // Counts triangles written, not entities: each mesh face adds zero, one or two.
            int count = 0;
            //--- 3D用の作図画面を作成
            var surface = new ValleLia.Drawing.Export3DDrawingSurface();
            // Export primitives are generated against the viewport chosen in the dialog.
            surface.BaseViewport = dialog!.SelectedViewport;
            //--- 面分割数の取得 
            var setting = new DivideSetting();

            var ShadingSettings = ValleLia.Application.ShadingSettings;
            // Fills setting from the dialog's division level; the setting controls how finely each
            // primitive is meshed.
            ValleLia.Tools.ShadingSettings.SetDivideSetting(dialog.DivideLevel, setting); ;

            //--- 行基点
            var origin = (ValleLia.Math.PointF)dialog.Origin;

            foreach (DbEntity item in entities)
            {
                // Stepped before the type check, so skipped entities still advance the bar toward
                // the total set in ShowExportDialog.
                ValleLia.Application.ProgressBar.PerformStep();
                //--- 要素の取得
                if (item is not Entity entity)
                {
                    continue;
                }
                //--- 要素の出力オブジェクト取得
                var primitives = entity.GetExportPrimitives(surface);
                if (primitives == null)
                {
                    continue;
                }
                //--- 取得したオブジェクトをメッシュデータに変換
                foreach (var primitive in primitives)
                {
                    //--- 2Dの要素はスキップ
                    if (primitive.Is2D == true)
                    {
                        // Only 3D primitives produce triangles; 2D ones contribute nothing to the
                        // file.
                        continue;
                    }
                    //--- メッシュデータの取得
                    var mesh = primitive.CreateMesh(setting);
                    if (mesh == null)
                    {
                        continue;
                    }
                    //--- メッシュデータをSTL形式で保存
                    foreach (var face in mesh.Faces)
                    {
                        var vertexs = face.Vertexs;
                        // Fans the face from vertex 0: i=0 gives triangle (0,1,2) and i=1 gives
                        // (0,2,3), so a quad A,B,C,D is written as A-B-C and A-C-D.
                        for (int i = 0; i < 2; i++)
                        {
                            var v1 = vertexs[0];
                            // A null vertex skips only the current triangle, not the rest of the
                            // face.
                            if (v1 == null) { continue; }
                            var v2 = vertexs[i + 1];
                            if (v2 == null) { continue; }
                            var v3 = vertexs[i + 2];
                            if (v3 == null) { continue; }

                            // Triangles with two coincident corners, judged by IsNear, are
                            // degenerate and not written; for example, if C is near A, both
                            // triangles of A,B,C,D are skipped.
                            if (v1.Point.IsNear(v2.Point)) continue;

                            if (vertexs[0].Point.IsNear(vertexs[i + 2].Point)) continue;

                            if (vertexs[i + 1].Point.IsNear(vertexs[i + 2].Point)) continue;

                            var normal = face.Normal;
                            // Coordinates are shifted so that the picked origin becomes zero:
                            // origin (100,50,0) and vertex (110,50,5) are written as 10 50-50=0 5,
                            // that is 10 0 5.
                            var p0 = face.Vertexs[0].Point - origin;
                            var p1 = face.Vertexs[i + 1].Point - origin;
                            var p2 = face.Vertexs[i + 2].Point - origin;

                            // Each triangle becomes one facet block, and both triangles of a face
                            // share that face's normal.
                            writer.WriteLine("facet normal {0} {1} {2}", normal.X, normal.Y, normal.Z);
                            writer.WriteLine("outer loop");
                            writer.WriteLine("vertex {0} {1} {2}", p0.X, p0.Y, p0.Z);
                            writer.WriteLine("vertex {0} {1} {2}", p1.X, p1.Y, p1.Z);
                            writer.WriteLine("vertex {0} {1} {2}", p2.X, p2.Y, p2.Z);
                            writer.WriteLine("endloop");
                            writer.WriteLine("endfacet");
                            count++;
                        }
                    }
                }
            }
            // Keeps this command instance reachable until the export loops have finished.
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// STLを保存（テキスト形式）
        /// </summary>
        /// <returns>保存したエンティティの数</returns>
        private int StlSaveText()
        {
            // Declared outside the try so the catch can close it.
            StreamWriter? writer = null;

            try
            {
                //--- ファイルストリームのオープン
                var encode = Encoding.GetEncoding(932);

                // Overwrites any existing file (append is false) and encodes the text with code
                // page 932.
                writer = new StreamWriter(argFileName!, false, encode);
                //--- ファイルに書き込めるか確認
                writer.WriteLine("solid Rebro");

                //--- STLデータを保存
                int count = StlSaveText(writer, FindEntities());
                //--- 外部参照のSTLデータを保存
                foreach (var item in ExternalReferenceDatabases)
                {
                    // Entities from external references go into the same solid after the main
                    // database, with the same origin and division settings.
                    count += StlSaveText(writer, item.Database.FindEntities());
                }
                // Closes the single solid opened by the header line.
                writer.WriteLine("endsolid Rebro");
                //--- ファイルストリームのクローズ
                writer.Close();
                return count;
            }
            catch (Exception)
            {
                //--- ファイルストリームのクローズ
                if (writer != null)
                {
                    // Closing first releases the file so it can be deleted; the exception is then
                    // rethrown to ShowExportDialog.
                    writer.Close();
                    //--- ファイルの削除
                    if (File.Exists(argFileName!))
                    {
                        File.Delete(argFileName!);
                    }
                }
                //--- 例外の再発生
                throw;
            }
        }

        /// <summary>
        /// STLを保存（バイナリ形式）
        /// </summary>
        /// <param name="writer">ファイルストリーム</param>
        /// <param name="entities">対象となるエンティティ</param>
        /// <returns>保存したエンティティの数</returns>
        private int StlSaveBinary(BinaryWriter writer, DbEntities entities)
        {
            // Mirrors the text version, with the same filtering, triangle fan and origin shift;
            // only the output form differs.
            int count = 0;
            //--- 3D用の作図画面を作成
            var surface = new ValleLia.Drawing.Export3DDrawingSurface();
            surface.BaseViewport = dialog!.SelectedViewport;
            //--- 分割図の取得
            var setting = new DivideSetting();

            var ShadingSettings = ValleLia.Application.ShadingSettings;
            ValleLia.Tools.ShadingSettings.SetDivideSetting(dialog.DivideLevel, setting); ;

            //--- 行基点
            var origin = (PointF)dialog.Origin;

            foreach (DbEntity item in entities)
            {
                // One step per entity, whether or not it yields any geometry.
                ValleLia.Application.ProgressBar.PerformStep();
                //--- 要素の取得
                if (item is not Entity entity)
                {
                    continue;
                }
                //--- 要素の出力オブジェクト取得
                var primitives = entity.GetExportPrimitives(surface);
                if (primitives == null)
                {
                    continue;
                }
                //--- 取得したオブジェクトをメッシュデータに変換
                foreach (var primitive in primitives)
                {
                    //--- 2Dの要素はスキップ
                    if (primitive.Is2D == true)
                    {
                        continue;
                    }
                    //--- メッシュデータの取得
                    var mesh = primitive.CreateMesh(setting);
                    if (mesh == null)
                    {
                        continue;
                    }
                    //--- メッシュデータをSTL形式で保存
                    foreach (var face in mesh.Faces)
                    {
                        var vertexs = face.Vertexs;
                        // Same fan split and degenerate-triangle checks as the text export, so
                        // both formats contain the same triangles.
                        for (int i = 0; i < 2; i++)
                        {
                            var v1 = vertexs[0];
                            if (v1 == null) { continue; }
                            var v2 = vertexs[i + 1];
                            if (v2 == null) { continue; }
                            var v3 = vertexs[i + 2];
                            if (v3 == null) { continue; }

                            if (v1.Point.IsNear(v2.Point)) continue;

                            if (vertexs[0].Point.IsNear(vertexs[i + 2].Point)) continue;

                            if (vertexs[i + 1].Point.IsNear(vertexs[i + 2].Point)) continue;

                            var normal = face.Normal;
                            var p0 = face.Vertexs[0].Point - origin;
                            var p1 = face.Vertexs[i + 1].Point - origin;
                            var p2 = face.Vertexs[i + 2].Point - origin;
                            //--- 平面情報
                            writer.Write(normal.X);
                            writer.Write(normal.Y);
                            writer.Write(normal.Z);
                            //--- 頂点情報
                            writer.Write(p0.X);
                            writer.Write(p0.Y);
                            writer.Write(p0.Z);
                            //--- 頂点情報
                            writer.Write(p1.X);
                            writer.Write(p1.Y);
                            writer.Write(p1.Z);
                            //--- 頂点情報
                            writer.Write(p2.X);
                            writer.Write(p2.Y);
                            writer.Write(p2.Z);
                            //--- 予約済み
                            writer.Write((ushort)0);

                            // Each record holds the normal, the three shifted vertices and a
                            // two-byte zero attribute field, and one record is counted per
                            // triangle.
                            count++;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// STLを保存（バイナリ形式）
        /// </summary>
        /// <returns>保存したエンティティの数</returns>
        private int StlSaveBinary()
        {
            // Both streams are tracked so the catch can close each one before deleting the file.
            FileStream? file = null;
            BinaryWriter? writer = null;
            try
            {
                //--- ファイルストリームのオープン
                file = new FileStream(argFileName!, FileMode.Create, FileAccess.Write);

                writer = new BinaryWriter(file);
                //--- ファイルに書き込めるか確認
                var encode = Encoding.GetEncoding(932);
                // The header text is the product name and version text, encoded with code page
                // 932.
                var line1 = Info.ProductName + " " + Info.VersionText;
                var bytes1 = encode.GetBytes(line1);
                var bytes = new byte[80];
                // Copied into a zero-filled 80-byte header and truncated if longer; for example,
                // 30 bytes of text leave bytes 30 to 79 as zero.
                Buffer.BlockCopy(bytes1, 0, bytes, 0, System.Math.Min(bytes1.Length, bytes.Length));
                writer.Write(bytes);
                // Placeholder for the triangle count at offset 80, since the count is known only
                // after all records are written.
                writer.Write((uint)0);
                //--- STLを保存
                int count = StlSaveBinary(writer, FindEntities());
                //--- 外部参照のSTLを保存
                foreach (var item in ExternalReferenceDatabases)
                {
                    count += StlSaveBinary(writer, item.Database.FindEntities());
                }
                // Seeks back to the placeholder and writes the real triangle count, which must
                // equal the number of records for readers to parse the file.
                writer.Seek(80, SeekOrigin.Begin);
                writer.Write((uint)count);
                //--- ファイルストリームのクローズ
                writer.Close();
                return count;
            }
            catch (Exception)
            {
                //--- ファイルストリームのクローズ
                if (writer != null)
                {
                    writer.Close();
                }
                if (file != null)
                {
                    // The file stream is closed as well before the partial file is deleted; the
                    // exception is then rethrown to ShowExportDialog.
                    file.Close();
                    //--- ファイルの削除
                    if (File.Exists(argFileName!))
                    {
                        File.Delete(argFileName!);
                    }
                }
                //--- 例外の再発生
                throw;
            }
        }
    }
}
