/*
 * Imports 3D shapes from an archive the user picks into the current layout and viewport, as a
 * command that only runs when a beta flag is set. OnStart gets a path from OpenFile,
 * ImportFigure3D unpacks the archive into a temporary folder, ReadJSON deserializes the JSON file
 * inside into FileData, and CreateFigure3D turns each Shape into an entity through the Create
 * method for its type. Each entity is checked, placed on one shared layer, and then kept or
 * deleted; triangle faces are held back and merged into a single polygon mesh by
 * ConvertToPolygonMesh. The batch is committed with FlushUpdateEntities when at least one shape
 * succeeds, otherwise CancelUpdateEntities is called, and after a success the viewport is fitted.
 * The nested classes mirror the JSON layout, and the "type" property selects the Shape subclass.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Drawing.Layer;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Web.Json;
using Layout = ValleLia.Drawing.Layout;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 3D図形を読み込み
    /// Figure3DImportクラスを定義
    /// </summary>
    public class Figure3DImport : Command
    {
#pragma warning disable 0169, 0219, 0168

        /// <summary>
        /// Figure3DImportクラスのコンストラクタ
        /// </summary>
        public Figure3DImport()
        {
        }


        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">選択状態/引数</param>
        /// <param name="selectEntity">選択図形</param>
        /// <returns>初期化の成否。BETA版の機能が無効な場合は失敗。</returns>
        /// <remarks>
        /// BETA版の機能のため、BETA版のコマンドが有効な場合のみ使用できる
        /// </remarks>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The command proceeds only when the EasterEggs.RebroBetaCmd flag is set; cmd, args
            // and selectEntity are never read, so initialization depends on nothing but this flag.
            if (!EasterEggs.RebroBetaCmd)
            {
                Message.Error("BETA版の機能のため使用できません。");
                // With the flag off, the user sees an error message and false reports a failed
                // initialization.
                return false;
            }
            return true;
        }


        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            // ビューポートが有効な場合のみ実行
            if ((CurrentLayout != null) && (CurrentViewport != null))
            {
                // 読み込みに成功した場合はビューポートに合わせて表示
                if (ImportFigure3D() && Database.CurrentViewportID != 0)
                {
                    // The fit request goes out as a single command string, the command name and
                    // the viewport ID joined by '|', e.g. "Cmd.Drawing.ViewportFit|12" for
                    // viewport 12. It is sent only when the import reports success and the ID is
                    // non-zero, so a cancelled dialog or a failed read leaves the view unchanged.
                    ValleLia.Application.MainForm.OnCommand("Cmd.Drawing.ViewportFit" + "|" + Database.CurrentViewportID.ToString());
                }
            }
            // CommandEnd runs on every path, including when there is no current layout or viewport
            // and no import is attempted, so each start of the command makes one attempt at most
            // and then ends.
            CommandEnd();
        }


        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// 指定したファイルからJSONデータを読み込み、図形を作成
        /// </summary>
        /// <param name="filePath">読み込み対象のファイルパス</param>
        /// <returns>成功時はtrue、失敗時はfalse</returns>
        private bool ImportFigure3D(string filePath)
        {
            // ret stays false unless CreateFigure3D reports at least one accepted shape; every
            // other outcome, exceptions included, returns false.
            bool ret = false;

            // The temporary folder is created before the try block so the finally clause can
            // remove it; if creating it throws, nothing has been unpacked and the exception leaves
            // this method.
            string dirpath = Temporary.CreateFolder();

            // Unpacking, reading and entity creation all sit in one try, so a bad archive, a
            // missing JSON file, malformed JSON or an exception inside CreateFigure3D all end in
            // the same catch.
            try
            {
                // 解凍処理
                Zip.Decompress(filePath, dirpath, "<ZIP_PASSWORD>", null);

                // ファイル名を直接書いているので、修正したらここも修正すること。
                string path = System.IO.Path.Combine(dirpath, "Rebro3DShape.json");

                // The JSON is read from the unpacked folder under the fixed name
                // Rebro3DShape.json; if the archive has no such file, File.Open in ReadJSON throws
                // and the whole import goes to the catch.
                FileData fileData = ReadJSON(path);
                // CreateFigure3D returns true when at least one shape became an entity, even if
                // others were skipped, so a partly valid file is still committed.
                if (CreateFigure3D(fileData))
                {
                    // FlushUpdateEntities is called only on success, after CreateFigure3D has
                    // already grouped the entities and shown its messages.
                    FlushUpdateEntities();
                    // Success here means at least one shape was accepted, not that every shape in
                    // the file was.
                    ret = true;
                }
                else
                {
                    // No shape was accepted, so CancelUpdateEntities is called instead;
                    // CreateFigure3D has already shown the counts and error list before this
                    // point.
                    CancelUpdateEntities();
                    // Returning false keeps OnStart from requesting the viewport fit.
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                // ファイル読み込みに失敗しました。
                MessageBox.ShowError(string.Format("3D図形データの読み込み中にエラーが発生しました。({0})", ex.Message), Name);
                // The exception message is shown with the command Name as caption, and
                // CancelUpdateEntities is called just as on the no-success path, so an exception
                // partway through creating shapes ends the same way as a file with no valid
                // shapes.
                CancelUpdateEntities();
                ret = false;
            }
            finally
            {
                // The unpacked files are deleted on every outcome; by this point ReadJSON has
                // already closed its stream and returned the deserialized data.
                Temporary.DeleteFolder(dirpath);
            }
            // Returns the outcome to OnStart, which uses it only to decide whether to fit the
            // viewport.
            return ret;
        }

        /// <summary>
        /// ロードする図形のファイルを指定して図形を作成する
        /// </summary>
        /// <returns>成功時はtrue、失敗時はfalse</returns>
        private bool ImportFigure3D()
        {
            string filePath = null;
            filePath = string.Empty;
            // filePath starts empty and OpenFile fills it through ref only when the user confirms
            // a file.
            if (!OpenFile(ref filePath))
            {
                // Cancelling the dialog returns false before any temporary folder or entity is
                // created, and OnStart then skips the viewport fit.
                return false;
            }
            // The selected file is treated as an archive to unpack, not as JSON.
            return ImportFigure3D(filePath);
        }

        /// <summary>
        /// ファイルを開くダイアログボックスによりファイルを選択する。
        /// </summary>
        /// <param name="filePath">選択したファイルパス</param>
        /// <returns>ファイル選択の成否</returns>
        private bool OpenFile(ref string filePath)
        {
            // ダイアログボックスのインスタンス化
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();

            // 初期表示するディレクトリ
            openFileDialog.InitialDirectory = Parameters.GetDirectory("Figure3DImport.Folder");
            // Only files with the .Rebro3DShape extension are offered in the dialog.
            openFileDialog.Filter = "Rebro3D汎用図形専用ファイル" + "(*.Rebro3DShape)|*.Rebro3DShape";
            // RestoreDirectory makes the dialog restore the process's current directory when it
            // closes, so browsing in the dialog does not change the working directory used
            // elsewhere.
            openFileDialog.RestoreDirectory = true;

            // ダイアログボックスを表示して、戻り値がOK以外の場合は終了
            if (ModalDialog.Show(openFileDialog) != System.Windows.Forms.DialogResult.OK)
            {
                // Any result other than OK, such as Cancel, leaves filePath as the caller set it
                // and reports that no file was selected.
                return false;
            }

            // 選択したファイル名をセット。
            string fileName = openFileDialog.FileName;
            // The full path of the chosen file is passed back through the ref parameter.
            filePath = fileName;

            //　指定したフォルダを保存
            Parameters.Dictionary["Figure3DImport.Folder"] = System.IO.Path.GetDirectoryName(fileName);

            // Just before this, the chosen file's folder was stored under Figure3DImport.Folder,
            // the same key read for InitialDirectory, so the next import opens in the folder the
            // last file came from.
            return true;
        }

        /// <summary>
        /// 指定したファイルからJSONデータを読み込み、図形を作成
        /// </summary>
        /// <param name="fileData">読み込んだデータ</param>
        /// <returns>成功時はtrue、失敗時はfalse</returns>
        private bool CreateFigure3D(FileData fileData)
        {
            // entities collects every accepted entity that is not a triangle face, plus the merged
            // mesh, and is the list passed to Grouping.
            DbEntities entities = new DbEntities();
            // faces holds accepted TriangleFace entities only; they are never grouped directly but
            // merged into one mesh after the loop.
            DbEntities faces = new DbEntities();
            // errs is a flat list of strings; shape numbers, headers and individual messages are
            // separate entries, shown together at the end.
            StringCollection errs = new StringCollection();
            int i = 0;
            // Each shape increments exactly one of errorCount and successCount, so after the loop
            // their sum equals the number of shapes in the file.
            int errorCount = 0;
            int successCount = 0;
            // Every imported entity, the merged mesh included, goes on this one layer, which
            // GetLayerID returns once before the loop for the Facilization category and the names
            // and values given here.
            uint layerID = GetLayerID(LayerCategory.Facilization, "図形", "汎用", 7, 9, 1, 0, 0, 0, "");
            // Shapes are handled in file order, and i + 1 is used in messages so the user sees
            // 1-based positions. A null Shapes array throws at Length and ends the import in
            // ImportFigure3D's catch.
            for (i = 0; i <= fileData.Shapes.Length - 1; i++)
            {
                // A null entry in the array throws at GetType below; that exception also ends the
                // whole import in the caller's catch instead of skipping one shape.
                Shape shape = fileData.Shapes[i];
                // entity stays null for any type that is not matched below, and also when
                // CreateCubeVarious or CreateCylinderVarious reject an unknown ShapeType.
                CommonEntity entity = null;
                // 汎用図形専用ファイル
                switch (shape.GetType())
                {
                    // Cases compare exact runtime types, and only these thirteen classes are
                    // matched. A JSON element whose "type" discriminator is not registered on
                    // Shape is read as a plain Shape, because unrecognized discriminators are
                    // ignored, and it falls to default.
                    case Type s when s == typeof(Cube):
                        entity = CreateCube((Cube)shape);
                        break;
                    // The CubeLean data is handed to CreateCobeLean, which builds the entity of
                    // the same name.
                    case Type s when s == typeof(CubeLean):
                        entity = CreateCobeLean((CubeLean)shape);
                        break;
                    // CubeBend, CubeVarious, CylinderBend and CylinderVarious are the four cases
                    // whose Create methods also rotate the entity after building it.
                    case Type s when s == typeof(CubeBend):
                        entity = CreateCubeBend((CubeBend)shape);
                        break;
                    // This case can yield null when ShapeType is not one of the seven recognized
                    // names.
                    case Type s when s == typeof(CubeVarious):
                        entity = CreateCubeVarious((CubeVarious)shape);
                        break;
                    // PolyfaceSolid ignores the data's BasePoint and takes its position from its
                    // edge points.
                    case Type s when s == typeof(PolyfaceSolid):
                        entity = CreatePolyfaceSolid((PolyfaceSolid)shape);
                        break;
                    // Cylinder, CylinderHalf and Lens are plain copies of base point, axes, Radius
                    // and Depth.
                    case Type s when s == typeof(Cylinder):
                        entity = CreateCylinder((Cylinder)shape);
                        break;
                    case Type s when s == typeof(CylinderLean):
                        entity = CreateCylinderLean((CylinderLean)shape);
                        break;
                    // TrianglePrism and TriangleFace are built from the same width, height and gap
                    // recipe; only the face is later merged into the mesh.
                    case Type s when s == typeof(TrianglePrism):
                        entity = CreateTrianglePrism((TrianglePrism)shape);
                        break;
                    case Type s when s == typeof(CylinderHalf):
                        entity = CreateCylinderHalf((CylinderHalf)shape);
                        break;
                    case Type s when s == typeof(CylinderBend):
                        entity = CreateCylinderBend((CylinderBend)shape);
                        break;
                    // Like CubeVarious, this case can yield null for an unknown ShapeType.
                    case Type s when s == typeof(CylinderVarious):
                        entity = CreateCylinderVarious((CylinderVarious)shape);
                        break;
                    case Type s when s == typeof(Lens):
                        entity = CreateLens((Lens)shape);
                        break;
                    // Entities from this case are sent to faces further down rather than to
                    // entities.
                    case Type s when s == typeof(TriangleFace):
                        entity = CreateTriangleFace((TriangleFace)shape);
                        break;
                    // Plain Shape instances from unrecognized discriminators land here with entity
                    // still null.
                    default:
                        break;
                }
                if (entity == null)
                {
                    // The 1-based index and the message are added as two separate entries; e.g. an
                    // unreadable third shape adds "3" and then the message.
                    errs.Add((i + 1).ToString());
                    errs.Add("読み込み可能な種類が指定されていません。");
                    errorCount += 1;
                    // No entity was created for this shape, so there is nothing to delete before
                    // moving on.
                    continue;
                }
                // 図形データチェック
                int entityErrCount = errs.Count;
                // The geometry check runs before the if, so its messages are always collected even
                // when a failed CheckParameters short-circuits the condition; both checks can
                // report for the same shape.
                bool geometryOk = CheckShapeGeometry(shape, errs);
                // The shape is rejected if either the entity's own parameter check or the axis
                // check fails; both append their messages to errs.
                if (!entity.CheckParameters(errs) || !geometryOk)
                {
                    // The header is inserted at the count saved before the checks, so it comes
                    // before this shape's messages; e.g. a fourth shape of type Cube that fails
                    // both checks gives "4:Type:Cube" followed by its messages.
                    errs.Insert(entityErrCount, (i + 1).ToString() + ":Type:" + shape.GetType().Name);
                    // The rejected entity was already created through CreateEntity, so it is
                    // deleted here and does not stay in the drawing.
                    entity.Delete();
                    errorCount += 1;
                    continue;
                }
                // The shared layer is set only on accepted entities.
                entity.LayerID = layerID;
                string status = "";
                // Each accepted entity gets SetCommonMode with the current layout and viewport and
                // ModelMode.All before it is filed; the last argument is an empty string.
                entity.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.All, status);
                // 平面の場合はポリメッシュに結合する必要があるため、一旦配列に格納しておく
                if (shape.GetType() == typeof(TriangleFace))
                {
                    // Triangle faces are held back because ConvertToPolygonMesh copies their
                    // corners into one mesh and then deletes them.
                    faces.Add(entity);
                }
                else
                {
                    entities.Add(entity);
                }
                // Triangle faces count one by one, so ten accepted faces report ten shapes read
                // even though they end up as one mesh.
                successCount += 1;
            }

            // PlaneがあればPolgonMeshに変換して追加
            if (faces.Count > 0)
            {
                // The layer ID is passed as int and cast back to uint inside ConvertToPolygonMesh.
                ValleLia.Entities.General.PolygonMesh mesh = ConvertToPolygonMesh(faces, (int)layerID);
                // Every triangle entity in faces has been deleted inside ConvertToPolygonMesh
                // whether or not a mesh comes back, so a null result adds nothing to the drawing.
                if (mesh != null)
                {
                    // The mesh joins entities so it is grouped with the other imported shapes.
                    entities.Add(mesh);
                }
            }

            // グループ化
            Grouping(entities);

            // Grouping has just been called on the collected list, even when it is empty because
            // every shape was skipped. msg starts empty and receives the read sentence, the
            // skipped sentence, or both; with no shapes at all it stays empty and an empty
            // information box is shown.
            string msg = string.Empty;
            // 正常に読み込んだ件数
            if (successCount > 0)
            {
                // e.g. five accepted shapes give the read sentence with 5.
                msg = string.Format("{0}件の3D図形を読み込みました。", successCount);
            }
            // 読み込みをスキップした件数
            if (errorCount > 0)
            {
                // e.g. five read and two skipped give both sentences joined with no separator
                // between them.
                msg = msg + string.Format("{0}件の3D図形の読み込みをスキップしました。", errorCount);
            }
            // The information box appears whether the import succeeded or not, before the caller
            // chooses between FlushUpdateEntities and CancelUpdateEntities.
            MessageBox.ShowInformation(msg, Name);

            // エラーリストがあれば表示
            if (errs.Count > 0)
            {
                // All collected numbers, headers and messages go to the user in one call.
                Message.Error(errs);
            }

            // 非表示の図形があれば警告
            if (IsLayerDisplay(layerID, CurrentViewport) == false)
            {
                // This check runs after creation and only warns; entities placed on a hidden layer
                // are kept.
                Message.Error("非表示のレイヤーに作図しました。");
            }

            // 成功件数が1件以上ならTrue
            return successCount > 0;
        }

        /// <summary>
        /// JSONファイルを読み込み
        /// </summary>
        /// <param name="fileName">ファイルパス</param>
        /// <returns>ファイルデータを返す</returns>
        private FileData ReadJSON(string fileName)
        {
            // fileStream starts null so the finally block can tell whether File.Open succeeded
            // before it closes anything.
            Stream fileStream = null;
            FileData fileData;
            try
            {
                // FileShare.ReadWrite lets the file open even while another handle has it open for
                // reading or writing; FileMode.Open throws if the file does not exist.
                fileStream = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // Exceptions from malformed JSON are not caught here; they pass through the
                // finally block and reach the catch in ImportFigure3D.
                fileData = ValleLia.Web.Json.JsonSerializer<FileData>.Deserialize(fileStream, System.Text.Json.JsonSerializerOptions.Default);

            }
            finally
            {
                if (fileStream != null)
                {
                    // The stream is closed in every case, including when deserialization throws.
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            // Deserialization has finished and the stream is closed, so the returned data no
            // longer depends on the file, which ImportFigure3D then deletes.
            return fileData;
        }

        /// <summary>
        /// 図形データ妥当性チェック
        /// </summary>
        /// <param name="shape">チェック対象の図形</param>
        /// <param name="errs">エラーの場合はエラーメッセージを格納したstringCollection</param>
        /// <returns>エラーならFalse/妥当性OKならTrue</returns>
        private bool CheckShapeGeometry(Shape shape, StringCollection errs = null)
        {
            // ret starts true and a failed rule only clears it, so all three rules always run and
            // each failure adds its own message.
            bool ret = true;

            // 単位ベクトルチェック
            if (!ValleLia.Math.Point.IsUnitVector(shape.Normal.X, shape.Normal.Y, shape.Normal.Z))
            {
                // Normal is the shape's local Z axis, which is why its message refers to the Z
                // vector.
                ret = false;
                // Zベクトルは単位ベクトルを設定してください。
                if (errs != null)
                {
                    // When errs is null, only the returned flag reports the failure.
                    errs.Add("Zベクトルは単位ベクトルを設定してください。");
                }
            }
            // 単位ベクトルチェック
            if (!ValleLia.Math.Point.IsUnitVector(shape.Vector.X, shape.Vector.Y, shape.Vector.Z))
            {
                // Vector is the local X axis and is reported as the X vector.
                ret = false;
                // Xベクトルは単位ベクトルを設定してください。
                if (errs != null)
                {
                    errs.Add("Xベクトルは単位ベクトルを設定してください。");
                }
            }

            // Normal点をコピー
            ValleLia.Math.Point normalPoint = new ValleLia.Math.Point(shape.Normal.X, shape.Normal.Y, shape.Normal.Z);
            // Vector点をコピー
            ValleLia.Math.Point vectorPoint = new ValleLia.Math.Point(shape.Vector.X, shape.Vector.Y, shape.Vector.Z);
            // 直角チェック
            if (!normalPoint.IsVertical(vectorPoint))
            {
                // The perpendicularity test runs even when a vector has already failed the unit
                // check, so one shape can add up to three messages here; Normal (0,0,1) with
                // Vector (1,0,0) is the kind of pair all three rules ask for.
                ret = false;
                // XベクトルとZベクトルは、直交する値を設定してください。
                if (errs != null)
                {
                    errs.Add("XベクトルとZベクトルは直交する値を設定してください。");
                }
            }

            // CreateFigure3D combines this result with the entity's CheckParameters result to
            // decide whether the shape is rejected.
            return ret;
        }

        /// <summary>
        /// 図形の変換処理
        /// </summary>
        /// <param name="triangleFaces">三角形面の図形</param>
        /// <param name="layerID">レイヤーID</param>
        /// <returns>ポリゴンメッシュ図形。面が無い場合はnull</returns>
        private ValleLia.Entities.General.PolygonMesh ConvertToPolygonMesh(DbEntities triangleFaces, int layerID)
        {
            // Plane図形を非分解でまとめてPolyMesh図形に変換

            // polyfaceMeshにまとまったデータを格納
            ValleLia.Entities.General.PolygonMesh polygonMesh = (ValleLia.Entities.General.PolygonMesh)CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
            // polyMath is the geometry of the newly created mesh entity; faces are added to it and
            // written back with SetShape only after the loop.
            ValleLia.Math.PolygonMesh polyMath = polygonMesh.GetShape();

            // plainをpolyfaceMeshに変換
            foreach (ValleLia.Entities.General.TriangleFace triangleFace in triangleFaces)
            {
                // Each triangle contributes its pass points in order 0, 1, 2, converted to PointF
                // for AddVertex; the values AddVertex returns are what the face is built from.
                PointF firstPoint = (PointF)triangleFace.get_PassPoint(0);
                var buf1 = polyMath.AddVertex(firstPoint, true);
                PointF secondPoint = (PointF)triangleFace.get_PassPoint(1);
                var buf2 = polyMath.AddVertex(secondPoint, true);
                PointF thirdPoint = (PointF)triangleFace.get_PassPoint(2);
                var buf3 = polyMath.AddVertex(thirdPoint, true);
                // Each face gets four vertex slots, with the first vertex repeated as the fourth,
                // so a, b, c become a, b, c, a. The first three edge flags are InvisibleEdgeFlag
                // and only the fourth is VisibleEdge.
                polyMath.AddFace(buf1, buf2, buf3, buf1, ValleLia.Math.Mesh.FaceEdgeFlags.InvisibleEdgeFlag, ValleLia.Math.Mesh.FaceEdgeFlags.InvisibleEdgeFlag, ValleLia.Math.Mesh.FaceEdgeFlags.InvisibleEdgeFlag, ValleLia.Math.Mesh.FaceEdgeFlags.VisibleEdge);

                // The source triangle entity is deleted once its corners are copied, so triangles
                // survive only as faces of the mesh.
                triangleFace.Delete();
            }

            // 分解されていたら再構築データを作らない
            if (polyMath.FaceCount == 0)
            {
                // With no faces, the method returns null before SetShape, the layer or
                // SetCommonMode are applied to the mesh entity.
                return null;
            }

            // PolygonMeshを普通のプロパティでセット
            polygonMesh.SetShape(polyMath);

            // The int is cast back to uint, which gives the mesh the same layer as every other
            // imported entity.
            polygonMesh.LayerID = (uint)layerID;
            string cmd = "";
            // The mesh gets the same SetCommonMode call as the other entities, with an empty
            // string as the last argument.
            polygonMesh.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.All, cmd);

            // The caller adds the returned mesh to the list that is grouped.
            return polygonMesh;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cube">Cubeクラス図形データ</param>
        /// <returns>Cube図形を返す</returns>
        private ValleLia.Entities.General.Cube CreateCube(Cube cube)
        {
            // Each Create method follows the same pattern: CreateEntity builds an entity of the
            // target type, which is cast and then filled field by field from the JSON data. Axis
            // validity is not checked here but afterwards in CreateFigure3D.
            ValleLia.Entities.General.Cube entity = (ValleLia.Entities.General.Cube)CreateEntity(typeof(ValleLia.Entities.General.Cube));
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cube.BasePoint.X, cube.BasePoint.Y, cube.BasePoint.Z);
            // JSON points use a separate struct, so each point is converted into a
            // ValleLia.Math.Point one component at a time.
            entity.Normal = new ValleLia.Math.Point(cube.Normal.X, cube.Normal.Y, cube.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cube.Vector.X, cube.Vector.Y, cube.Vector.Z);
            // Dimensions are copied as given with no range check here; any rejection of these
            // values is left to the entity's CheckParameters call in CreateFigure3D.
            entity.Height = cube.Height;
            entity.Width = cube.Width;
            entity.Depth = cube.Depth;

            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cubeLean">CubeLeanクラス図形データ</param>
        /// <returns>CubeLean図形を返す</returns>
        private ValleLia.Entities.General.CubeLean CreateCobeLean(CubeLean cubeLean)
        {
            // Built like CreateCube: each JSON property is copied to the entity property with the
            // same name, with no rotation afterwards.
            ValleLia.Entities.General.CubeLean entity = (ValleLia.Entities.General.CubeLean)CreateEntity(typeof(ValleLia.Entities.General.CubeLean));
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cubeLean.BasePoint.X, cubeLean.BasePoint.Y, cubeLean.BasePoint.Z);
            entity.Normal = new ValleLia.Math.Point(cubeLean.Normal.X, cubeLean.Normal.Y, cubeLean.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cubeLean.Vector.X, cubeLean.Vector.Y, cubeLean.Vector.Z);
            entity.HeightOfUpper = cubeLean.HeightOfUpper;
            entity.WidthOfUpper = cubeLean.WidthOfUpper;
            entity.HeightOfLower = cubeLean.HeightOfLower;
            entity.WidthOfLower = cubeLean.WidthOfLower;
            entity.Depth = cubeLean.Depth;
            entity.StraightOfUpper = cubeLean.StraightOfUpper;
            entity.StraightOfLower = cubeLean.StraightOfLower;
            // The X and Y offsets are passed through unchanged.
            entity.OffsetOfXVector = cubeLean.OffsetOfXVector;
            entity.OffsetOfYVector = cubeLean.OffsetOfYVector;

            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cubeBend">CubeBendクラス図形データ</param>
        /// <returns>CubeBend図形を返す</returns>
        private ValleLia.Entities.General.CubeBend CreateCubeBend(CubeBend cubeBend)
        {
            // ここで生成できるのは、Zベースの図形のみであり、
            // 下端が半円などのXベースの図形が存在しない状態になっているため、向きを変更する必要がある

            ValleLia.Entities.General.CubeBend entity = (ValleLia.Entities.General.CubeBend)CreateEntity(typeof(ValleLia.Entities.General.CubeBend));
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cubeBend.BasePoint.X, cubeBend.BasePoint.Y, cubeBend.BasePoint.Z);
            // Normal and Vector are set from the data before the rotation, so the rotation below
            // acts on an entity that already has the data's axes.
            entity.Normal = new ValleLia.Math.Point(cubeBend.Normal.X, cubeBend.Normal.Y, cubeBend.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cubeBend.Vector.X, cubeBend.Vector.Y, cubeBend.Vector.Z);
            // Theta is copied unchanged; the data class documents it in degrees.
            entity.Theta = cubeBend.Theta;
            entity.Height = cubeBend.Height;
            entity.Width = cubeBend.Width;
            entity.StraightOfUpper = cubeBend.StraightOfUpper;
            entity.StraightOfLower = cubeBend.StraightOfLower;
            entity.Deflection = cubeBend.Deflection;

            // 2次元をXy方向を3次元Xz方向に変換する必要がある。
            RotateArg arg = new RotateArg();
            // The rotation pivots on the entity's BasePoint, so the point read from the file stays
            // fixed while the body turns around it.
            arg.BasePoint = entity.BasePoint;
            // The angle given to Matrix.RotationX is -90 about the X axis, the same value used in
            // the other three rotating Create methods.
            Matrix transMatrix = Matrix.RotationX(-1 * 90);
            // Multiplying by Identity leaves transMatrix unchanged, so the final matrix is just
            // the X rotation.
            Matrix matrix = ValleLia.Math.Matrix.Identity * transMatrix;
            arg.RotateMatrix = matrix;
            // Rotate is the last step, so every dimension set above is part of the shape it turns.
            entity.Rotate(arg);
            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cubeVarious">CubeVariousクラス図形データ</param>
        /// <returns>CubeVarious図形を返す</returns>
        private ValleLia.Entities.General.CubeVarious CreateCubeVarious(CubeVarious cubeVarious)
        {
            // ここで生成できるのは、Zベースの図形のみであり、
            // 下端が半円などのXベースの図形が存在しない状態になっているため、向きを変更する必要がある

            ValleLia.Entities.General.CubeVarious entity = (ValleLia.Entities.General.CubeVarious)CreateEntity(typeof(ValleLia.Entities.General.CubeVarious));
            // ShapeType is compared by exact, case-sensitive string equality with seven names;
            // e.g. "curve" in lower case matches none of them.
            string type = "Corner";
            if (cubeVarious.ShapeType == type)
            {
                // "Corner" maps to the CornerCyllinder flag.
                entity.Type = ValleLia.Primitives.CubeVarious.TypeFlag.CornerCyllinder;
            }
            else
            {
                type = "Curve";
                if (cubeVarious.ShapeType == type)
                {
                    entity.Type = ValleLia.Primitives.CubeVarious.TypeFlag.Curve;
                }
                else
                {
                    type = "Straight";
                    if (cubeVarious.ShapeType == type)
                    {
                        entity.Type = ValleLia.Primitives.CubeVarious.TypeFlag.Straight;
                    }
                    else
                    {
                        type = "StraightCorner";
                        if (cubeVarious.ShapeType == type)
                        {
                            entity.Type = ValleLia.Primitives.CubeVarious.TypeFlag.StraightCorner;
                        }
                        else
                        {
                            type = "StraightCurve";
                            if (cubeVarious.ShapeType == type)
                            {
                                // "StraightCurve" maps to the flag named StraitCurve.
                                entity.Type = ValleLia.Primitives.CubeVarious.TypeFlag.StraitCurve;
                            }
                            else
                            {
                                type = "CornerCurve";
                                if (cubeVarious.ShapeType == type)
                                {
                                    entity.Type = ValleLia.Primitives.CubeVarious.TypeFlag.CornerCurve;
                                }
                                else
                                {
                                    type = "CurveCorner";
                                    if (cubeVarious.ShapeType == type)
                                    {
                                        entity.Type = ValleLia.Primitives.CubeVarious.TypeFlag.CurveCorner;
                                    }
                                    else
                                    {
                                        // それ以外の形は生成しない
                                        entity.Delete();
                                        // An unknown or null ShapeType deletes the newly created
                                        // entity and returns null, which CreateFigure3D reports as
                                        // an unreadable type rather than a parameter error.
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cubeVarious.BasePoint.X, cubeVarious.BasePoint.Y, cubeVarious.BasePoint.Z);
            entity.Normal = new ValleLia.Math.Point(cubeVarious.Normal.X, cubeVarious.Normal.Y, cubeVarious.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cubeVarious.Vector.X, cubeVarious.Vector.Y, cubeVarious.Vector.Z);
            entity.Theta = cubeVarious.Theta;
            entity.HeightOfUpper = cubeVarious.HeightOfUpper;
            entity.WidthOfUpper = cubeVarious.WidthOfUpper;
            entity.HeightOfLower = cubeVarious.HeightOfLower;
            entity.WidthOfLower = cubeVarious.WidthOfLower;
            entity.StraightOfUpper = cubeVarious.StraightOfUpper;
            entity.StraightOfLower = cubeVarious.StraightOfLower;
            entity.OffsetOfYVector = cubeVarious.OffsetOfYVector;
            entity.DeflectionOfLower = cubeVarious.DeflectionOfLower;
            entity.DeflectionOfUpper = cubeVarious.DeflectionOfUpper;
            // The inside radius is copied only for Curve and CurveCorner; for the other types the
            // new entity keeps its initial value.
            if ((entity.Type == ValleLia.Primitives.CubeVarious.TypeFlag.Curve) || (entity.Type == ValleLia.Primitives.CubeVarious.TypeFlag.CurveCorner))
            {
                entity.CurveRadiusOfInside = cubeVarious.CurveRadiusOfInside;
            }
            // The outside radius is copied only for Curve, StraitCurve and CornerCurve, so e.g. a
            // CurveCorner shape gets the inside radius but not the outside one.
            if ((entity.Type == ValleLia.Primitives.CubeVarious.TypeFlag.Curve) || (entity.Type == ValleLia.Primitives.CubeVarious.TypeFlag.StraitCurve) || (entity.Type == ValleLia.Primitives.CubeVarious.TypeFlag.CornerCurve))
            {
                entity.CurveRadiusOfOutside = cubeVarious.CurveRadiusOfOutside;
            }

            // 2次元をXy方向を3次元Xz方向に変換する必要がある。
            RotateArg arg = new RotateArg();
            // The same -90 X rotation about BasePoint as in CreateCubeBend, applied after the type
            // and every dimension are set.
            arg.BasePoint = entity.BasePoint;
            Matrix transMatrix = Matrix.RotationX(-1 * 90);
            Matrix matrix = ValleLia.Math.Matrix.Identity * transMatrix;
            arg.RotateMatrix = matrix;
            entity.Rotate(arg);
            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="polyfaceSolid">PolyfaceSolidクラス図形データ</param>
        /// <returns>PolyfaceSolid図形を返す</returns>
        private ValleLia.Entities.General.PolyfaceSolid CreatePolyfaceSolid(PolyfaceSolid polyfaceSolid)
        {
            // Unlike most Create methods, no BasePoint is taken from the data; the position is
            // computed from the edge points.
            ValleLia.Entities.General.PolyfaceSolid entity = (ValleLia.Entities.General.PolyfaceSolid)CreateEntity(typeof(ValleLia.Entities.General.PolyfaceSolid));

            entity.Normal = new ValleLia.Math.Point(polyfaceSolid.Normal.X, polyfaceSolid.Normal.Y, polyfaceSolid.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(polyfaceSolid.Vector.X, polyfaceSolid.Vector.Y, polyfaceSolid.Vector.Z);
            PointArray pointArray = new PointArray();
            // Edge points are copied in file order into pointArray; a null EdgePoints array throws
            // at Length and ends the whole import in ImportFigure3D's catch.
            for (int i = 0, loopTo = polyfaceSolid.EdgePoints.Length - 1; i <= loopTo; i++)
            {
                ref var p1 = ref polyfaceSolid.EdgePoints[i];
                ref var p2 = ref polyfaceSolid.EdgePoints[i];
                ref var p3 = ref polyfaceSolid.EdgePoints[i];
                // p1, p2 and p3 all refer to element i, so the new point takes its X, Y and Z from
                // that one edge point.
                ValleLia.Math.Point point = new ValleLia.Math.Point(p3.X, p2.Y, p1.Z);
                pointArray.Add(point);
            }

            // base
            ValleLia.Math.Point bottom = pointArray.Minimum();
            // top
            ValleLia.Math.Point top = pointArray.Maximum();
            // PolyfaceSolidの原点は、Zに厚みを持った時の厚みの中心となる
            // なので、baseとtop の平均値をセットする
            ValleLia.Math.Point originPoint = new ValleLia.Math.Point((top.X + bottom.X) * 0.5, (top.Y + bottom.Y) * 0.5, (top.Z + bottom.Z) * 0.5);
            // originPoint is the midpoint of what pointArray.Minimum and Maximum return; e.g. for
            // (0,0,0) and (10,20,0) it is (5,10,0). The same value is used as the polyface point,
            // the lower plane point and the entity BasePoint.
            ValleLia.Math.Point basePoint = originPoint;
            // The polyface is read from the entity, given the origin, axes and edge points, and
            // then assigned back to entity.Polyface, so the entity holds the updated polyface
            // whether or not the property returns a copy.
            ValleLia.Math.Polyface polyface = entity.Polyface;
            polyface.Point = basePoint;
            polyface.Normal = entity.Normal;
            polyface.Vector = entity.Vector;
            polyface.SetPoints(pointArray, false);
            entity.Polyface = polyface;
            Plane plane = default;
            plane.Point = basePoint;
            plane.Normal = entity.Normal;
            // The lower plane passes through the origin and uses the shape's normal.
            entity.PlaneOfLower = plane;
            // The upper plane is the origin moved by Normal times Depth; e.g. origin (5,10,0),
            // normal (0,0,1) and depth 50 put it at (5,10,50).
            ValleLia.Math.Point topdiff = entity.Normal * polyfaceSolid.Depth;
            ValleLia.Math.Point topPoint = originPoint + topdiff;
            plane.Point = topPoint;
            plane.Normal = entity.Normal;
            entity.PlaneOfUpper = plane;
            entity.BasePoint = originPoint;
            // Depth is stored on the entity after both planes are derived from it.
            entity.Depth = polyfaceSolid.Depth;

            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cylinder">Cylinderクラス図形データ</param>
        /// <returns>Cylinder図形を返す</returns>
        private ValleLia.Entities.General.Cylinder CreateCylinder(Cylinder cylinder)
        {
            // Plain copy of base point, axes, Radius and Depth with no rotation;
            // CreateCylinderHalf and CreateLens do the same for their types.
            ValleLia.Entities.General.Cylinder entity = (ValleLia.Entities.General.Cylinder)CreateEntity(typeof(ValleLia.Entities.General.Cylinder));

            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cylinder.BasePoint.X, cylinder.BasePoint.Y, cylinder.BasePoint.Z);
            entity.Normal = new ValleLia.Math.Point(cylinder.Normal.X, cylinder.Normal.Y, cylinder.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cylinder.Vector.X, cylinder.Vector.Y, cylinder.Vector.Z);
            entity.Radius = cylinder.Radius;
            entity.Depth = cylinder.Depth;

            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cylinderLean">CylinderLeanクラス図形データ</param>
        /// <returns>CylinderLean図形を返す</returns>
        private ValleLia.Entities.General.CylinderLean CreateCylinderLean(CylinderLean cylinderLean)
        {
            // Mirrors CreateCobeLean, with upper and lower radii in place of the upper and lower
            // widths and heights.
            ValleLia.Entities.General.CylinderLean entity = (ValleLia.Entities.General.CylinderLean)CreateEntity(typeof(ValleLia.Entities.General.CylinderLean));
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cylinderLean.BasePoint.X, cylinderLean.BasePoint.Y, cylinderLean.BasePoint.Z);
            entity.Normal = new ValleLia.Math.Point(cylinderLean.Normal.X, cylinderLean.Normal.Y, cylinderLean.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cylinderLean.Vector.X, cylinderLean.Vector.Y, cylinderLean.Vector.Z);
            entity.RadiusOfLower = cylinderLean.RadiusOfLower;
            entity.RadiusOfUpper = cylinderLean.RadiusOfUpper;
            entity.Depth = cylinderLean.Depth;
            entity.StraightOfUpper = cylinderLean.StraightOfUpper;
            entity.StraightOfLower = cylinderLean.StraightOfLower;
            entity.OffsetOfXVector = cylinderLean.OffsetOfXVector;
            entity.OffsetOfYVector = cylinderLean.OffsetOfYVector;

            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="trianglePrism">TrianglePrismクラス図形データ</param>
        /// <returns>TrianglePrism図形を返す</returns>
        private ValleLia.Entities.General.TrianglePrism CreateTrianglePrism(TrianglePrism trianglePrism)
        {
            // Axes and depth are set first, because the corner points below are computed from
            // entity.Vector and entity.YVector.
            ValleLia.Entities.General.TrianglePrism entity = (ValleLia.Entities.General.TrianglePrism)CreateEntity(typeof(ValleLia.Entities.General.TrianglePrism));
            entity.Normal = new ValleLia.Math.Point(trianglePrism.Normal.X, trianglePrism.Normal.Y, trianglePrism.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(trianglePrism.Vector.X, trianglePrism.Vector.Y, trianglePrism.Vector.Z);
            entity.Depth = trianglePrism.Depth;

            // The triangle is built relative to Point.Empty as origin, not at the data's
            // BasePoint.
            ValleLia.Math.Point origin = ValleLia.Math.Point.Empty;
            ValleLia.Math.Point widthDiff = entity.Vector * trianglePrism.Width;
            // The width corner lies Width along Vector, the local X axis, from the origin.
            ValleLia.Math.Point width = origin + widthDiff;
            ValleLia.Math.Point heightDiff = entity.YVector * trianglePrism.Height;
            ValleLia.Math.Point gapDiff = entity.Vector * trianglePrism.Gap;
            // The apex is offset Gap along Vector and Height along YVector; e.g. with Vector
            // (1,0,0), a YVector of (0,1,0), Width 100, Height 40 and Gap 30, the corners are
            // origin, origin + (100,0,0) and origin + (30,40,0).
            ValleLia.Math.Point height = origin + gapDiff + heightDiff;
            ValleLia.Math.Point normal = entity.Normal;
            ValleLia.Math.Point vector = entity.Vector;
            // SetPoint takes the axes first, then the origin, the apex and the width corner, in
            // that order.
            entity.SetPoint(vector, normal, origin, height, width);

            // 図形情報
            ValleLia.Math.Point basePoint = new ValleLia.Math.Point(trianglePrism.BasePoint.X, trianglePrism.BasePoint.Y, trianglePrism.BasePoint.Z);
            // The data's BasePoint is assigned only after SetPoint, so the triangle is first
            // defined around Point.Empty and the file's position is applied last.
            entity.BasePoint = basePoint;
            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cylinderHalf">CylinderHalfクラス図形データ</param>
        /// <returns>CylinderHalf図形を返す</returns>
        private ValleLia.Entities.General.CylinderHalf CreateCylinderHalf(CylinderHalf cylinderHalf)
        {
            ValleLia.Entities.General.CylinderHalf entity = (ValleLia.Entities.General.CylinderHalf)CreateEntity(typeof(ValleLia.Entities.General.CylinderHalf));
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cylinderHalf.BasePoint.X, cylinderHalf.BasePoint.Y, cylinderHalf.BasePoint.Z);
            entity.Normal = new ValleLia.Math.Point(cylinderHalf.Normal.X, cylinderHalf.Normal.Y, cylinderHalf.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cylinderHalf.Vector.X, cylinderHalf.Vector.Y, cylinderHalf.Vector.Z);
            // Radius and Depth are copied unchanged, as in CreateCylinder.
            entity.Radius = cylinderHalf.Radius;
            entity.Depth = cylinderHalf.Depth;

            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cylinderBend">CylinderBendクラス図形データ</param>
        /// <returns>CylinderBend図形を返す</returns>
        private ValleLia.Entities.General.CylinderBend CreateCylinderBend(CylinderBend cylinderBend)
        {
            // ここで生成できるのは、Zベースの図形のみであり、
            // 下端が半円などのXベースの図形が存在しない状態になっているため、向きを変更する必要がある

            ValleLia.Entities.General.CylinderBend entity = (ValleLia.Entities.General.CylinderBend)CreateEntity(typeof(ValleLia.Entities.General.CylinderBend));
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cylinderBend.BasePoint.X, cylinderBend.BasePoint.Y, cylinderBend.BasePoint.Z);
            // The same pattern as CreateCubeBend, including the closing -90 X rotation about
            // BasePoint, with Radius in place of width and height.
            entity.Normal = new ValleLia.Math.Point(cylinderBend.Normal.X, cylinderBend.Normal.Y, cylinderBend.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cylinderBend.Vector.X, cylinderBend.Vector.Y, cylinderBend.Vector.Z);
            entity.Radius = cylinderBend.Radius;
            entity.Deflection = cylinderBend.Deflection;
            entity.Theta = cylinderBend.Theta;
            entity.StraightOfUpper = cylinderBend.StraightOfUpper;
            entity.StraightOfLower = cylinderBend.StraightOfLower;

            // 2次元をXy方向を3次元Xz方向に変換する必要がある。
            RotateArg arg = new RotateArg();
            arg.BasePoint = entity.BasePoint;
            Matrix transMatrix = Matrix.RotationX(-1 * 90);
            // Identity times the X rotation leaves the rotation unchanged.
            Matrix matrix = Matrix.Identity * transMatrix;
            arg.RotateMatrix = matrix;
            // The rotation is applied last, after every dimension above is set.
            entity.Rotate(arg);
            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="cylinderVarious">CylinderVariousクラス図形データ</param>
        /// <returns>CylinderVarious図形を返す</returns>
        private ValleLia.Entities.General.CylinderVarious CreateCylinderVarious(CylinderVarious cylinderVarious)
        {
            // ここで生成できるのは、Zベースの図形のみであり、
            // 下端が半円などのXベースの図形が存在しない状態になっているため、向きを変更する必要がある

            ValleLia.Entities.General.CylinderVarious entity = (ValleLia.Entities.General.CylinderVarious)CreateEntity(typeof(ValleLia.Entities.General.CylinderVarious));

            // Accepts the same seven ShapeType names as CreateCubeVarious, with the same exact
            // comparison, written as an else-if chain.
            string type = "Corner";
            if (cylinderVarious.ShapeType == type)
            {
                entity.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.CornerCyllinder;
            }
            else if (cylinderVarious.ShapeType == "Curve")
            {
                entity.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Curve;
            }
            else if (cylinderVarious.ShapeType == "Straight")
            {
                entity.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Straight;
            }
            else if (cylinderVarious.ShapeType == "StraightCorner")
            {
                entity.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.StraightCorner;
            }
            else if (cylinderVarious.ShapeType == "StraightCurve")
            {
                // "StraightCurve" again maps to the StraitCurve flag.
                entity.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.StraitCurve;
            }
            else if (cylinderVarious.ShapeType == "CornerCurve")
            {
                entity.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.CornerCurve;
            }
            else if (cylinderVarious.ShapeType == "CurveCorner")
            {
                entity.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.CurveCorner;
            }
            else
            {
                // それ以外の形は生成しない
                entity.Delete();
                // CreateFigure3D counts null from here as an unreadable type.
                return null;
            }

            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(cylinderVarious.BasePoint.X, cylinderVarious.BasePoint.Y, cylinderVarious.BasePoint.Z);
            entity.Normal = new ValleLia.Math.Point(cylinderVarious.Normal.X, cylinderVarious.Normal.Y, cylinderVarious.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(cylinderVarious.Vector.X, cylinderVarious.Vector.Y, cylinderVarious.Vector.Z);
            // Unlike CreateCubeVarious, no curve radius is copied; RadiusOfUpper and RadiusOfLower
            // are copied for every accepted type.
            entity.RadiusOfUpper = cylinderVarious.RadiusOfUpper;
            entity.RadiusOfLower = cylinderVarious.RadiusOfLower;
            entity.Theta = cylinderVarious.Theta;
            entity.StraightOfUpper = cylinderVarious.StraightOfUpper;
            entity.StraightOfLower = cylinderVarious.StraightOfLower;
            entity.OffsetOfYVector = cylinderVarious.OffsetOfYVector;
            entity.DeflectionOfLower = cylinderVarious.DeflectionOfLower;
            entity.DeflectionOfUpper = cylinderVarious.DeflectionOfUpper;

            // 2次元をXy方向を3次元Xz方向に変換する必要がある。
            RotateArg arg = new RotateArg();
            arg.BasePoint = entity.BasePoint;
            Matrix transMatrix = Matrix.RotationX(-1 * 90);
            Matrix matrix = ValleLia.Math.Matrix.Identity * transMatrix;
            arg.RotateMatrix = matrix;
            // The same -90 X rotation about BasePoint as the other bent and various shapes,
            // applied after all fields are set.
            entity.Rotate(arg);
            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="lens">Lensクラス図形データ</param>
        /// <returns>Lens図形を返す</returns>
        private ValleLia.Entities.General.Lens CreateLens(Lens lens)
        {
            // A plain copy like CreateCylinder; nothing is rotated.
            ValleLia.Entities.General.Lens entity = (ValleLia.Entities.General.Lens)CreateEntity(typeof(ValleLia.Entities.General.Lens));
            // 図形情報
            entity.BasePoint = new ValleLia.Math.Point(lens.BasePoint.X, lens.BasePoint.Y, lens.BasePoint.Z);
            entity.Normal = new ValleLia.Math.Point(lens.Normal.X, lens.Normal.Y, lens.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(lens.Vector.X, lens.Vector.Y, lens.Vector.Z);
            entity.Radius = lens.Radius;
            entity.Depth = lens.Depth;

            return entity;
        }

        /// <summary>
        /// 図形の作成
        /// </summary>
        /// <param name="triangleFace">TriangleFaceクラス図形データ</param>
        /// <returns>TriangleFace図形を返す</returns>
        private ValleLia.Entities.General.TriangleFace CreateTriangleFace(TriangleFace triangleFace)
        {
            // Uses the same corner recipe as CreateTrianglePrism but sets no Depth.
            ValleLia.Entities.General.TriangleFace entity = (ValleLia.Entities.General.TriangleFace)CreateEntity(typeof(ValleLia.Entities.General.TriangleFace));
            // 図形情報
            entity.Normal = new ValleLia.Math.Point(triangleFace.Normal.X, triangleFace.Normal.Y, triangleFace.Normal.Z);
            entity.Vector = new ValleLia.Math.Point(triangleFace.Vector.X, triangleFace.Vector.Y, triangleFace.Vector.Z);

            ValleLia.Math.Point origin = ValleLia.Math.Point.Empty;
            ValleLia.Math.Point widthDiff = entity.Vector * triangleFace.Width;
            ValleLia.Math.Point width = origin + widthDiff;
            ValleLia.Math.Point heightDiff = entity.YVector * triangleFace.Height;
            ValleLia.Math.Point gapDiff = entity.Vector * triangleFace.Gap;
            ValleLia.Math.Point height = origin + gapDiff + heightDiff;
            ValleLia.Math.Point normal = entity.Normal;
            ValleLia.Math.Point vector = entity.Vector;
            // Corners are set relative to Point.Empty, in the same argument order as in
            // CreateTrianglePrism.
            entity.SetPoint(vector, normal, origin, height, width);

            ValleLia.Math.Point point = new ValleLia.Math.Point(triangleFace.BasePoint.X, triangleFace.BasePoint.Y, triangleFace.BasePoint.Z);
            // The data's BasePoint becomes CenterPoint here rather than BasePoint, and it is again
            // applied after SetPoint.
            entity.CenterPoint = point;

            // The returned face is held in faces by CreateFigure3D and later deleted once
            // ConvertToPolygonMesh has copied its corners.
            return entity;
        }

        /// <summary>
        /// CADファイル情報クラス定義
        /// </summary>
        public class FileInfo
        {
            /// <summary>
            /// CADファイルのフォーマットバージョン 「記録可能な情報が増減する等の互換性を損なう変更を行ったとき」にインクリメントする。
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("format_version")]
            public int FormatVersion { get; set; }
            /// <summary>
            /// CADファイルのフォーマットリビジョン 「互換性を損なわない定義の追記、微修正等を行ったとき」にインクリメントする。
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("format_revision")]
            public int FormatRevision { get; set; }
            /// <summary>
            /// 作成ソフトウェア情報 保存を行ったアプリケーション名
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("app_name")]
            public string AppName { get; set; }
            /// <summary>
            /// 作成ソフトウェア情報 保存を行ったアプリケーションのバージョン情報
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("app_version")]
            public string AppVersion { get; set; }
        }

        /// <summary>
        /// 3D座標構造体定義
        /// </summary>
        public struct Point
        {
            /// <summary>
            /// X座標
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("x")]
            public double X { get; set; }

            /// <summary>
            /// Y座標
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("y")]
            public double Y { get; set; }

            /// <summary>
            /// Z座標
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("z")]
            public double Z { get; set; }
        }

        /// <summary>
        /// 図形基底クラス定義
        /// </summary>
        [JsonPolymorphic(TypeDiscriminatorPropertyName = "type", IgnoreUnrecognizedTypeDiscriminators = true)]
        [JsonDerivedType(typeof(Cube), "cube")]
        [JsonDerivedType(typeof(CubeLean), "cubeLean")]
        [JsonDerivedType(typeof(PolyfaceSolid), "polyfaceSolid")]
        [JsonDerivedType(typeof(Cylinder), "cylinder")]
        [JsonDerivedType(typeof(CubeVarious), "cubeVarious")]
        [JsonDerivedType(typeof(TrianglePrism), "trianglePrism")]
        [JsonDerivedType(typeof(CylinderHalf), "cylinderHalf")]
        [JsonDerivedType(typeof(CylinderLean), "cylinderLean")]
        [JsonDerivedType(typeof(CylinderBend), "cylinderBend")]
        [JsonDerivedType(typeof(CylinderVarious), "cylinderVarious")]
        [JsonDerivedType(typeof(Lens), "lens")]
        [JsonDerivedType(typeof(TriangleFace), "triangleFace")]
        [JsonDerivedType(typeof(CubeBend), "cubeBend")]
        public class Shape
        {
            /// <summary>
            /// 座標（基本図形の名称「point」を踏襲）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("point")]
            public Point BasePoint { get; set; }

            /// <summary>
            /// 図形が立っている平面の法線（ローカル座標系のZ軸）単位ベクトルで指示
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("normal")]
            public Point Normal { get; set; }

            /// <summary>
            /// 正面方向（ローカル座標系のX軸）単位ベクトルで指示
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("vector")]
            public Point Vector { get; set; }
        }

        /// <summary>
        /// 箱（直方体）1枚の図形（基本図形の名称を踏襲
        /// </summary>
        public class Cube : Shape
        {
            /// <summary>
            /// 幅（X軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("width")]
            public double Width { get; set; }
            /// <summary>
            /// 高さ（Y軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("height")]
            public double Height { get; set; }
            /// <summary>
            /// 厚み（Z軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }
        }

        /// <summary>
        /// 箱（直方体）1枚の図形で片側端面が台形のもの（基本図形の名称を踏襲）
        /// </summary>
        public class CubeLean : Shape
        {
            /// <summary>
            /// 上端幅（X軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("heightOfUpper")]
            public double HeightOfUpper { get; set; }
            /// <summary>
            /// 上端高さ（Y軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("widthOfUpper")]
            public double WidthOfUpper { get; set; }
            /// <summary>
            /// 下端幅（X軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("heightOfLower")]
            public double HeightOfLower { get; set; }

            /// <summary>
            /// 下端高さ（Y軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("widthOfLower")]
            public double WidthOfLower { get; set; }
            /// <summary>
            /// 厚み（Z軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }
            /// <summary>
            /// 上部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfUpper")]
            public double StraightOfUpper { get; set; }
            /// <summary>
            /// 下部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfLower")]
            public double StraightOfLower { get; set; }
            /// <summary>
            /// X方向にずれ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("offsetOfXVector")]
            public double OffsetOfXVector { get; set; }
            /// <summary>
            /// Y方向にずれ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("offsetOfYVector")]
            public double OffsetOfYVector { get; set; }
        }

        /// <summary>
        /// 直方体が両端で横に曲がった形状の図形（基本図形の名称を踏襲）
        /// </summary>
        public class CubeBend : Shape
        {
            /// <summary>
            /// 曲げ角度（単位：°）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("theta")]
            public double Theta { get; set; }
            /// <summary>
            /// 高さ（Z軸方向寸法）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("height")]
            public double Height { get; set; }
            /// <summary>
            /// 幅
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("width")]
            public double Width { get; set; }
            /// <summary>
            /// 天板
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfUpper")]
            public double StraightOfUpper { get; set; }
            /// <summary>
            /// 底板
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfLower")]
            public double StraightOfLower { get; set; }
            /// <summary>
            /// 下部ストレート（直方体部の長さ）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("deflection")]
            public double Deflection { get; set; }
        }

        /// <summary>
        /// 直方体が両端で横に曲がった形状の図形で折れや曲線化している図形（基本図形の名称を踏襲）
        /// </summary>
        public class CubeVarious : Shape
        {
            /// <summary>
            /// 曲げ角度（単位：°）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("theta")]
            public double Theta { get; set; }
            /// <summary>
            /// 上端高さ（Z座標方向寸法）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("heightOfUpper")]
            public double HeightOfUpper { get; set; }
            /// <summary>
            /// 上端幅（Y座標方向寸法）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("widthOfUpper")]
            public double WidthOfUpper { get; set; }
            /// <summary>
            /// 下端高さ（Z座標方向寸法）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("heightOfLower")]
            public double HeightOfLower { get; set; }
            /// <summary>
            /// 下端幅（Y座標方向寸法）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("widthOfLower")]
            public double WidthOfLower { get; set; }
            /// <summary>
            /// 上部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfUpper")]
            public double StraightOfUpper { get; set; }
            /// <summary>
            /// 下部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfLower")]
            public double StraightOfLower { get; set; }
            /// <summary>
            /// Y方向にずれ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("offsetOfYVector")]
            public double OffsetOfYVector { get; set; }
            /// <summary>
            /// 内側R
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("curveRadiusOfInside")]
            public double CurveRadiusOfInside { get; set; }
            /// <summary>
            /// 外側R
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("curveRadiusOfOutside")]
            public double CurveRadiusOfOutside { get; set; }
            /// <summary>
            /// 底板天端
            /// 直方体部の長さ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("deflectionOfLower")]
            public double DeflectionOfLower { get; set; }
            /// <summary>
            /// 天板天端
            /// 直方体部の長さ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("deflectionOfUpper")]
            public double DeflectionOfUpper { get; set; }
            /// <summary>
            /// 種別フラグ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("shapeType")]
            public string ShapeType { get; set; }
        }

        /// <summary>
        /// 比較的三角形を含むような図形（基本図形の名称を踏襲）
        /// </summary>
        public class PolyfaceSolid : Shape
        {
            /// <summary>
            /// 図形の実際の頂点の位置を指定する三次元点のリスト
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("edgePoints")]
            public Point[] EdgePoints { get; set; }
            /// <summary>
            /// 厚み（Z軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }
        }

        /// <summary>
        /// 円筒（円柱）（基本図形の名称を踏襲）
        /// </summary>
        public class Cylinder : Shape
        {
            /// <summary>
            /// 半径
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radius")]
            public double Radius { get; set; }
            /// <summary>
            /// 厚み（Z軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }
        }
        /// <summary>
        /// 円筒（円柱）で端面が斜め形状（基本図形の名称を踏襲）
        /// </summary>
        public class CylinderLean : Shape
        {
            /// <summary>
            /// 半径（上端）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radiusOfUpper")]
            public double RadiusOfUpper { get; set; }
            /// <summary>
            /// 半径（下端）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radiusOfLower")]
            public double RadiusOfLower { get; set; }
            /// <summary>
            /// 厚み（Z軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }

            /// <summary>
            /// 上部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfUpper")]
            public double StraightOfUpper { get; set; }
            /// <summary>
            /// 下部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfLower")]
            public double StraightOfLower { get; set; }
            /// <summary>
            /// X方向にずれ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("offsetOfXVector")]
            public double OffsetOfXVector { get; set; }
            /// <summary>
            /// Y方向にずれ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("offsetOfYVector")]
            public double OffsetOfYVector { get; set; }
        }

        /// <summary>
        /// 三角柱
        /// </summary>
        public class TrianglePrism : Shape
        {
            /// <summary>
            /// 幅
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("width")]
            public double Width { get; set; }
            /// <summary>
            /// 高さ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("height")]
            public double Height { get; set; }
            /// <summary>
            /// 厚み
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }
            /// <summary>
            /// 矩形との隙間の高さ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("gap")]
            public double Gap { get; set; }
        }
        /// <summary>
        /// 円筒を垂直方向に半分にした形状（基本図形の名称を踏襲）
        /// </summary>
        public class CylinderHalf : Shape
        {
            /// <summary>
            /// 半径
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radius")]
            public double Radius { get; set; }
            /// <summary>
            /// 厚み（Z軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }
        }

        /// <summary>
        /// 円筒が両端で横に曲がった図形（基本図形の名称を踏襲）
        /// </summary>
        public class CylinderBend : Shape
        {
            /// <summary>
            /// 半径
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radius")]
            public double Radius { get; set; }
            /// <summary>
            /// 下部ストレート（円柱の長さ）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("deflection")]
            public double Deflection { get; set; }
            /// <summary>
            /// 曲げ角度（単位：°）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("theta")]
            public double Theta { get; set; }
            /// <summary>
            /// 上部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfUpper")]
            public double StraightOfUpper { get; set; }
            /// <summary>
            /// 下端ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfLower")]
            public double StraightOfLower { get; set; }
        }

        /// <summary>
        /// 円筒が両端で横に曲がった図形で折れや曲線化している図形（基本図形の名称を踏襲）
        /// </summary>
        public class CylinderVarious : Shape
        {
            /// <summary>
            /// 半径（上端）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radiusOfUpper")]
            public double RadiusOfUpper { get; set; }
            /// <summary>
            /// 半径（下端）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radiusOfLower")]
            public double RadiusOfLower { get; set; }
            /// <summary>
            /// 曲げ角度（単位：°）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("theta")]
            public double Theta { get; set; }
            /// <summary>
            /// 上部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfUpper")]
            public double StraightOfUpper { get; set; }
            /// <summary>
            /// 下部ストレート
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("straightOfLower")]
            public double StraightOfLower { get; set; }
            /// <summary>
            /// Y方向にずれ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("offsetOfYVector")]
            public double OffsetOfYVector { get; set; }
            /// <summary>
            /// 底板天端
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("deflectionOfLower")]
            public double DeflectionOfLower { get; set; }
            /// <summary>
            /// 天板天端
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("deflectionOfUpper")]
            public double DeflectionOfUpper { get; set; }
            /// <summary>
            /// 種別フラグ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("shapeType")]
            public string ShapeType { get; set; }
        }

        /// <summary>
        /// 図形としてlensが含まれている
        /// </summary>
        public class Lens : Shape
        {
            /// <summary>
            /// 半径
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("radius")]
            public double Radius { get; set; }
            /// <summary>
            /// 厚み（Z軸方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("depth")]
            public double Depth { get; set; }
        }

        /// <summary>
        /// 三角形1枚（基本図形の名称を踏襲）
        /// </summary>
        public class TriangleFace : Shape
        {
            /// <summary>
            /// 底辺（三角形の横方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("width")]
            public double Width { get; set; }
            /// <summary>
            /// 高さ（三角形の縦方向）
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("height")]
            public double Height { get; set; }
            /// <summary>
            /// 矩形との隙間の高さ
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("gap")]
            public double Gap { get; set; }
        }

        /// <summary>
        /// ファイル情報クラス定義
        /// </summary>
        public class FileData
        {
            /// <summary>
            /// CADファイル情報
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("file_info")]
            public FileInfo fileInfo { get; set; }
            /// <summary>
            /// 図形のリストShape
            /// </summary>
            [JsonInclude()]
            [JsonPropertyName("shapes")]
            public Shape[] Shapes { get; set; }
        }

#pragma warning restore 0169, 0219, 0168
    }
}
