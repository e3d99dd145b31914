/*
 * Imports plant data derived from point clouds into the current drawing as piping, ducts, images,
 * textured surfaces and CAD geometry. The command gets a file path from its arguments or from a
 * file dialog, and ShowDialog then branches on the extension. A plain XML file goes to
 * LoadXMpLantFile and a PNG goes to LoadOrthoImage. A packed InfiPoints file is extracted to a
 * temporary folder, where LoadFiles walks the root, ortho and Texture folders. XML items are
 * size-corrected, turned one by one into CEQItem records by the SetCEQItem overloads, and created
 * in one batch before layers are reassigned by piping purpose. The loaders read the base point,
 * colours and correction options from the dialog held in dlgMain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;
using static ValleLia.Application;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.RebroLink
{
    public partial class XMpLantImport : Import
    {
        /// <summary>
        /// The options dialog is created once, on first use in ShowDialog, and reused when the
        /// dialog is shown again after a point pick or OnBack. The loaders read the base point,
        /// colours, language, paint flag and size-correction options from this instance.
        /// </summary>
        private XMpLantImportDialog dlgMain;
        /// <summary>
        /// Holds the path of the local file to import. It is set from args[1] in OnInitialize or
        /// from the file dialog in OnStart, and its extension picks the import branch in
        /// ShowDialog.
        /// </summary>
        private string filename;
        // InfiPointsから設定したクラウドファイルのパス
        private string cloudFilePath;
        // InfiPointsから設定したファイル名
        private string layerFilename;
        /// <summary>
        /// Collects the base point the user picks in the drawing. It is handed to the framework
        /// through SelectItem when the dialog closes with a result other than OK or Cancel, and it
        /// is read back in OnSelectChangedPoint.
        /// </summary>
        private SelectPoint selectPoint;
        // 新規ファイルを開いたか
        private bool isNewFile = false;

        /// <summary>
        /// This is the archive password that LoadRebroLinkFromInfiPoints passes to
        /// Application.Zip.Decompress when it extracts the packed InfiPoints file.
        /// </summary>
        private const string Password = "XXXXXXXX";

        /// <summary>
        /// Holds outside diameters loaded in OnInitialize and filtered by the piping standard. It
        /// is passed to XMpLantItems.CorrectSize for every imported item group.
        /// </summary>
        private OutsideSizeTable outsideSizeTable;

        #region アドインヘッダー Initialize
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">
        /// Params.
        /// Cmd[0] : コマンド呼び出し元のアドイン番号
        /// Cmd[1] : コマンドアドイン番号
        /// Cmd[2] : コマンドアドイン説明
        /// Cmd[3] : "FromCloud" or ""
        /// Args[0] : メニュー文字列(任意)
        /// Args[1] : ファイル名文字列(任意)
        /// Args[2] : クラウドファイルのパス(任意)
        /// Args[3] : 空文字(任意)
        /// Args[4] : 空文字(任意)
        /// Args[5] : 空文字(任意)
        /// Args[6] : 空文字(任意)
        /// </param>
        /// <param name="args">
        /// </param>
        /// <param name="selectEntity"></param>
        /// <returns>
        /// 初期化の成否(true:成功、false:失敗)
        /// </returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The command refuses to start unless the InfiPoints add-in is registered. It returns
            // false before any table or field is set.
            if (!Application.Info.InfiPointsAddin) {
                Application.Message.Error("アドインの追加を行ってください。");
                GC.KeepAlive(this);
                return false;
            }
            // The outside-size table is loaded from the application's shared files folder. It is
            // then trimmed to the steel-pipe sizes that the piping standard allows.
            outsideSizeTable = new OutsideSizeTable();

            string strFileName = "OutsideSizeTable.xml";
            outsideSizeTable.Load(Application.Directories.Files + strFileName);

            #region [配管基準機能対応]
            UnusedSizeTable unusedTable = new UnusedSizeTable();
            unusedTable.Load(Application.Settings);
            // When a size is removed, i is decremented so that the loop re-reads the same index,
            // which now holds the next entry. Without the decrement, every entry after a removed
            // one would be skipped. For example, with sizes [15, 20, 25] where 20 is not allowed,
            // removing index 1 and stepping back lets index 1 (now 25) be checked.
            for (int i = 0; i < outsideSizeTable.Count; i++) {
                double outSize = outsideSizeTable[i].Size;

                if (!unusedTable.CanUse("鋼管系", outSize)) {
                    outsideSizeTable.RemoveAt(i);
                    i--;
                }
            }
            // If the piping standard rejects every steel size, the file is loaded again. Load is
            // called a second time rather than leaving CorrectSize with no sizes to work with.
            if (outsideSizeTable.Count == 0) {
                strFileName = "OutsideSizeTable.xml";
                outsideSizeTable.Load(Application.Directories.Files + strFileName);
            }
            #endregion [配管基準機能対応]
            
            // The filename is cleared first so that OnStart shows the file dialog when no file
            // argument is given.
            filename = null;

            // args[1] is optional. When it is present, the command treats the import as opening a
            // file passed in from outside, and OnStart sets isNewFile to true.
            if (1 < args.Length)
            {
                this.filename = args[1];
            }
            // The cloud path is used only when the caller marks the call with "FromCloud" and
            // supplies args[2]. It then replaces the local file name as the source of the layer
            // group name in OnStart.
            if (3 < cmd.Length && cmd[3] == "FromCloud" && 2 < args.Length)
            {
                // クラウドファイルの場合はクラウド側のパスを使用
                this.cloudFilePath = args[2];
            }

            // The selector is limited to single points. OnSelectChangedPoint reads only index 0 as
            // the import base point.
            this.selectPoint = new SelectPoint();
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;

            GC.KeepAlive(this);
            return true;
        }
        #endregion // アドインヘッダー Initialize

        #region アドインヘッダー OnStart
        /// <summary>
        /// アドインヘッダー OnStart
        /// </summary>
        public override void OnStart()
        {
            // No filename from the arguments means the user picks one here. isNewFile is then
            // false, which XMpLantImportDialog receives when it is constructed.
            if (string.IsNullOrEmpty(this.filename))
            {
                this.isNewFile = false;
                OpenFileDialog ofdPath = new OpenFileDialog();
                ofdPath.FileOk += Application.Tools.CheckFileNameLength;

                ofdPath.InitialDirectory = Application.Parameters.GetDirectory("Doc.OtherDocumentFolder");

                // Debug builds also offer raw XMpLant XML and orthophoto PNG files. Release builds
                // accept only the packed InfiPoints format.
                if (Application.Debug)
                {
                    ofdPath.Filter = "InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)|*.RebroLinkFromInfiPoints|XMpLantファイル (*.xml)|*.xml|オルソ画像ファイル (*.png)|*.png";
                }
                else
                {
                    ofdPath.Filter = "InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)|*.RebroLinkFromInfiPoints";
                }

                ofdPath.RestoreDirectory = true;

                // Cancelling the file dialog ends the command at once, before the folder setting
                // is saved or any dialog is shown.
                if (Application.ModalDialog.Show(ofdPath) != DialogResult.OK)
                {
                    this.CommandEnd();
                    return;
                }
                this.filename = ofdPath.FileName;
            }
            else
            {
                this.isNewFile = true;
            }

            // The chosen folder is saved so that the next file dialog opens there.
            Application.Parameters.set_String("Doc.OtherDocumentFolder", Path.GetDirectoryName(this.filename));
            // layerFilename becomes the layer group name and the layer file name for every created
            // entity. The cloud path's name is preferred, so a file fetched from the cloud is
            // grouped under its cloud name rather than a temporary local name.
            if (string.IsNullOrEmpty(this.cloudFilePath))
            {
                this.layerFilename = Path.GetFileName(this.filename);
            }
            else
            {
                this.layerFilename = Path.GetFileName(this.cloudFilePath);
            }

            ShowDialog(false);
        }
        #endregion // アドインヘッダー OnStart

        #region アドインヘッダー OnEnd
        /// <summary>
        /// アドインヘッダー OnEnd
        /// </summary>
        public override void OnEnd()
        {
        }
        #endregion // アドインヘッダー OnEnd

        #region アドインヘッダー OnEnterStatus
        /// <summary>
        /// アドインヘッダー OnEnterStatus(入力状態ステータス)
        /// </summary>
        /// <param name="status">
        /// <see cref="CommandStatus"/>
        /// </param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;

            GC.KeepAlive(this);
        }
        #endregion // アドインヘッダー OnEnterStatus

        #region アドインヘッダー OnBack
        /// <summary>
        /// アドインヘッダー OnBack(前へ戻るコマンド)
        /// </summary>
        public override void OnBack()
        {
            this.selectPoint.Clear();
            ShowDialog(false);
        }
        #endregion // アドインヘッダー OnBack

        #region アドインヘッダー OnBackStatus
        /// <summary>
        /// アドインヘッダー OnBackStatus(前へ戻るコマンドの有効/無効ステータス)
        /// </summary>
        /// <param name="status">
        /// <see cref="CommandStatus"/>
        /// </param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }
        #endregion // アドインヘッダー OnBackStatus

        #region アドインヘッダー OnSelectChangedPoint
        /// <summary>
        /// アドインヘッダー OnSelectChangedPoint(選択が変更された時)
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (0 < selectPoint.Count)
            {
                if (this.dlgMain != null)
                {
                    this.dlgMain.BasePoint = this.selectPoint[0].Point;
                    this.selectPoint.Clear();
                }
                ShowDialog(true);
            }
        }
        #endregion // アドインヘッダー OnSelectChangedPoint

        #region ShowDialog
        /// <summary>
        /// ダイアログボックスの表示
        /// </summary>
        /// <param name="restore">[in] 選択を復元するならtrue、クリアするならfalse</param>
        private void ShowDialog(bool restore)
        {
            // The lower-cased extension selects the import path. Any other extension skips both
            // dialogs and falls through to CommandEnd.
            string ext = Path.GetExtension(this.filename).ToLower();

            // Raw XMpLant XML is imported directly after the options dialog returns OK. Fit view
            // and the entity flush run only when LoadXMpLantFile reports success.
            if (ext == ".xml")
            {
                if (this.dlgMain == null)
                {
                    this.dlgMain = new XMpLantImportDialog(this.isNewFile, Colors);
                }
                dlgMain.Restore = restore;
                // The dialog can close with OK, Cancel or another result. The other result means
                // the user asked to pick a base point in the drawing.
                DialogResult dialogResult = Application.ModalDialog.Show(dlgMain);
                if (dialogResult == DialogResult.OK)
                {
                    if (this.LoadXMpLantFile(this.filename))
                    {
                        if (this.dlgMain.FitView)
                        {
                            this.SetViewFit();
                        }
                        this.FlushUpdateEntities();
                    }
                }
                else if (dialogResult == DialogResult.Cancel)
                {
                    this.CommandEnd();
                }
                else
                {
                    // Handing selectPoint to SelectItem and returning without CommandEnd keeps the
                    // command alive for the pick. OnSelectChangedPoint later reopens this dialog
                    // with restore set to true.
                    this.SelectItem = this.selectPoint;
                    return;
                }
            }
            else if (ext == ".png")
            {
                // Orthophoto PNG files load without showing the options dialog.
                if (this.LoadOrthoImage(this.filename))
                {
                    this.FlushUpdateEntities();
                }
            }
            else if (ext == ".rebrolinkfrominfipoints")
            {
                // InfiPoints専用ファイルをリブロリンクへ取込む
                if (this.dlgMain == null)
                {
                    this.dlgMain = new XMpLantImportDialog(this.isNewFile, Colors);
                }

                // ダイアログ初期化・表示
                dlgMain.Restore = restore;
                // This is the same three-way dialog handling as the XML branch, but the OK path
                // runs the full package extraction in LoadRebroLinkFromInfiPoints.
                DialogResult dialogResult = Application.ModalDialog.Show(dlgMain);
                if (dialogResult == DialogResult.OK)
                {
                    // インフィポイントから取り込む場合
                    if (this.LoadRebroLinkFromInfiPoints(this.filename) == true)
                    {
                        if (this.dlgMain.FitView)
                        {
                            this.SetViewFit();
                        }
                        this.FlushUpdateEntities();
                    }
                }
                else if (dialogResult == DialogResult.Cancel)
                {
                    // A cancelled package import is flagged through OpenImportError on the base
                    // Import class before the command ends.
                    base.OpenImportError = true;
                    this.CommandEnd();
                }
                else
                {
                    this.SelectItem = selectPoint;
                    return;
                }
            }

            // Every path that does not return early ends the command here, including successful
            // imports and failed loads.
            this.CommandEnd();
        }
        #endregion // ShowDialog

        #region LoadRebroFromInfiPoints 専用xmlファイルから取込む
        /// <summary>
        /// ファイルからXMPLant情報を読み込む
        /// </summary>
        /// <param name="filename">
        /// ファイルパス
        /// </param>
        /// <returns>
        /// 取込みに成功したらtrue、失敗したらfalse
        /// </returns>
        private bool LoadRebroLinkFromInfiPoints(string filename)
        {
            // テンポラリフォルダ作成
            string tempPath = Application.Temporary.CreateFolder();

            // isCompleted stays false if extraction or loading throws. The caller then sees a
            // failed import and does not fit the view or flush entities.
            bool isCompleted = false;
            // 解凍処理
            try {
                // Extracts the whole package into the fresh temporary folder using the fixed
                // password. The last two arguments give the progress range for the status message.
                Application.Zip.Decompress(filename, tempPath, Password, "InfiPoints専用レブロリンクファイルを展開中", 0, 100);
                // The extracted folder is passed to LoadFiles, which imports every supported file
                // inside it. The result is true if at least one file loaded.
                isCompleted = this.LoadFiles(tempPath);
            } catch (Exception) {
            }

            // テンポラリフォルダ削除
            Application.Temporary.DeleteFolder(tempPath);

            GC.KeepAlive(this);

            // The temporary folder has already been deleted whether or not loading succeeded,
            // because every exception is caught above.
            return isCompleted;
        }
        #endregion // LoadRebroLinkFromInfiPoints

        #region LoadFiles
        /// <summary>
        /// Scans the extracted package in three passes over fixed folders and counts the files that
        /// import successfully. Pass 0 reads the root folder for XMpLant XML, DWG and IFC files.
        /// Pass 1 reads ortho for PNG images. Pass 2 reads Texture for texture XML. A missing
        /// folder is skipped without error. The result is true only if the count is above zero. For
        /// example, a package with one failed XML and two loaded PNGs returns true.
        /// </summary>
        private bool LoadFiles(string dir)
        {
            // ファイル処理個数
            int fileCount = 0;

            // IFC取込み時のレイヤグループ名
            string targetFilename = Path.GetFileNameWithoutExtension(layerFilename);

            //
            // 対象ディレクトリ
            // ルート    : xml(配管取込み)、dwg・ifc(配管以外の取込み)
            // ortho     : png(オルソ画像)
            // Texture   : xml(テクスチャ)
            //

            string extension;
            // pathDir starts at the root folder and is moved to the next subfolder at the end of
            // each pass.
            string pathDir = dir;

            // The pass order means piping and CAD geometry are imported before images and
            // textures.
            for (int loop = 0; loop < 3; loop++)
            {
                // ディレクトリが存在するか
                if (Directory.Exists(pathDir) == true)
                {
                    // Files are taken in the order Directory.EnumerateFiles returns them. Every
                    // matching file in a folder is imported, not only the first.
                    foreach (string file in Directory.EnumerateFiles(pathDir))
                    {
                        extension = Path.GetExtension(file).ToLower();

                        if (loop == 0)
                        {
                            if (extension == ".xml")
                            {
                                // Root XML files are treated as piping data. The same extension in
                                // the Texture folder is read as texture definitions instead.
                                if (this.LoadXMpLantFile(file) == true)
                                {// 取込成功
                                    fileCount++;
                                }
                            }
                            else if (extension == ".dwg")
                            {
                                // dwgはファイルが複数ある可能性があるので全部取込む
                                if (LoadDwgFile(file) == true)
                                {// 取込成功
                                    fileCount++;
                                }
                            }
                            else if (extension == ".ifc")
                            {
                                // ifcファイルはファイルが複数ある可能性があるので全部取込む
                                if (LoadIFCFile(file, targetFilename) == true)
                                {// 取込成功
                                    fileCount++;
                                }
                            }

                        }
                        else if (loop == 1)
                        {
                            if (extension == ".png")
                            {
                                if (this.LoadOrthoImage(file) == true)
                                {// 取込成功
                                    fileCount++;
                                }
                            }
                        }
                        else
                        {
                            if (extension == ".xml")
                            {
                                if (this.LoadTexture(file) == true)
                                {// 取込成功
                                    fileCount++;
                                }
                            }
                        }
                    }
                }

                // After each pass, the next folder to scan is chosen. After the third pass pathDir
                // is not changed, and the loop ends.
                if (loop == 0)
                {
                    pathDir = dir + @"\ortho\";
                }
                else if (loop == 1)
                {
                    pathDir = dir + @"\Texture\";
                }
            }

            // The import type is set to InfiPoints even when no file loaded, before the success
            // count is returned.
            base.SetImportFileType(ValleLia.Entities.Entity.ImportFileTypes.InfiPoints);
            return fileCount > 0 ? true : false;
        }
        #endregion // LoadFiles

        #region LoadXMpLantFile
        /// <summary>
        /// XMLファイルからXMPLant情報を読み込む
        /// </summary>
        /// <param name="filename">
        /// ファイルパス
        /// </param>
        /// <returns>
        /// 取込みに成功したらtrue、失敗したらfalse
        /// </returns>
        private bool LoadXMpLantFile(string filename)
        {   
            // Each group from the creator is assigned to items before it is corrected and
            // converted.
            XMpLantItems items;

            // The piping ID map is optional. It stays null when no PipingIDToDataMap.csv sits next
            // to the XML file, which turns off every CSV-based override below.
            PipingIDInfos pipingIDInfos = null;
            CSVDocument csv = new CSVDocument();
            if (csv.Load(Path.GetDirectoryName(filename) + @"\PipingIDToDataMap.csv", false)) {
                // The map is built against the drawing's Purpose entities and the spiral-duct
                // parts subset, so CSV rows can be resolved to those entities.
                pipingIDInfos = new PipingIDInfos(this.FindEntities(typeof(Purpose)), GetSpiralPartsSubsetID());
                pipingIDInfos.AddRange(csv);
            }

            // The XML is split into item groups keyed by integer. A null result means the file
            // could not be read, and it is the only failure this method reports.
            Dictionary<int, XMpLantItems> xslItemsCollction = XMpLantItemsCreator.Create(filename);

            if (xslItemsCollction == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            foreach (XMpLantItems items2 in xslItemsCollction.Values)
            {
                items = items2;

                // マップCSVの内容で上書き対象管径を補正
                if (pipingIDInfos != null) {
                    // CSV sizes are written into the items before CorrectSize runs, so the
                    // correction works from the mapped diameters.
                    SetPipingIDInfo(items, pipingIDInfos);
                }

                // 補正前データ出力
                if (Application.DebugFlags.get_Flag("XMpLantImport")) {
                    // With the debug flag on, the items are shown once before correction and once
                    // after, so the effect of the corrections can be compared.
                    Application.ModalDialog.Show(new XMpLantImportDebugDialog(items));
                }

                // スパイラルダクトのフィルター
                int[] filterIDs = GetSpiralDuctPipingIDInfos(pipingIDInfos);
                // filterIDs lists the piping IDs whose mapped subset is a duct, and CorrectSize
                // receives it with the dialog's options. The flag pipingIDInfos != null tells
                // CorrectSize whether a CSV map is in effect.
                items.CorrectSize(outsideSizeTable, Application.SizeTable, this.dlgMain.UseInsulationThickness, this.dlgMain.UseMaxSize, this.dlgMain.EpsAngle, pipingIDInfos != null, filterIDs);

                // Pipe-run correction can be turned off with a debug flag. Handle-vector
                // correction below always runs.
                if (Application.DebugFlags.get_Flag("XMpLantImport.NoCorrect") == false) {
                    items.CorrectPipe(this.dlgMain.EpsAngle, this.dlgMain.UseTilt, this.dlgMain.UseMaxSize);
                }
                items.CorrectHandleVector(this.dlgMain.EpsAngle);
                if (Application.DebugFlags.get_Flag("XMpLantImport")) {
                    XMpLantImportDebugDialog debugDialog = new XMpLantImportDebugDialog(items);
                    debugDialog.Text = "補正後";
                    Application.ModalDialog.Show(debugDialog);
                }

                // Cad描画
                string layerGrpName = Path.GetFileNameWithoutExtension(filename);
                // Each corrected group becomes drawing entities in its own batch through
                // CreateRebroEntities.
                this.CreateRebroEntities(items, layerGrpName, pipingIDInfos);
            }

            // Success is reported even when the creator returned no groups. Only a null result
            // from the creator counts as failure.
            return true;
        }

        /// <summary>
        /// 画像ファイルからオルソ画像(plane)を取り込む
        /// </summary>
        /// <param name="fileName">取込むファイルのパス</param>
        /// <returns>成功した場合：true、失敗した場合：false</returns>
        private bool LoadOrthoImage(string fileName)
        {
            ValleLia.Entities.General.Image image;

            // These values are filled in by GetImageData from the sidecar text file. A default
            // Point counts as empty in the checks below.
            Point basepoint = new Point();
            Point normal = new Point();
            Point imagePlus = new Point();
            double height = 0.0;
            double width = 0.0;

            //ファイルの各種情報を取得
            if (GetImageData(fileName, ref basepoint, ref normal, ref imagePlus, ref width, ref height) == false)
            {
                return false;
            }

            System.Drawing.Bitmap bmp = null;

            // ファイルが存在する場合
            if (string.IsNullOrEmpty(fileName) == false)
            {
                // A missing file or a decoding exception leaves bmp null, and the method then
                // reports failure.
                if (File.Exists(fileName) == true)
                {
                    try
                    {
                        bmp = Application.Tools.CreateImage(fileName);
                    }
                    catch (Exception)
                    {
                        bmp = null;
                    }
                }
            }

            if (bmp == null)
            {
                GC.KeepAlive(this);
                return false;
            }


            // With the debug flag set, the colour of the top-left pixel becomes transparent
            // everywhere in the image. Any error here is ignored and the image keeps its pixels.
            if (Application.DebugFlags.get_Flag("XMpLantImport.AutoTransparent"))
            {
                try
                {
                    System.Drawing.Color c = bmp.GetPixel(0, 0);
                    bmp.MakeTransparent(c);
                }
                catch (Exception)
                {
                }
            }

            //　画像生成
            image = (ValleLia.Entities.General.Image)this.CreateEntity(typeof(ValleLia.Entities.General.Image));
            // The image is placed on a layer named after layerFilename. This groups it with the
            // other entities from the same package.
            image.SetCommonMode(this.CurrentLayout, this.CurrentViewport, ModelMode.Default);
            string filename = this.layerFilename;

            image.LayerID = this.GetLayerID("画像", filename, 7, 1, 1, filename);

            //ビットマップ読み込み
            image.Bitmap = bmp;

            //法線セット
            image.Normal = normal;
            // When the sidecar gives no image direction, the horizontal vector is derived from the
            // normal with Vertical(). It is then flipped if that would make the image's Y axis
            // point downward by more than 0.001, so the picture is not upside down.
            if (imagePlus.IsEmpty())
            {
                Point plus = normal.Vertical();

                //水平ベクトルセット
                image.Vector = plus;

                if (image.YVector.Z < -0.001)
                {
                    //エンティティを裏返す
                    Point p = image.Vector * -1.0;

                    image.Vector = p;
                }
            }
            else
            {
                image.Vector = imagePlus;
            }

            // The dialog's base point shifts the image, so everything from one package moves by
            // the same offset. For example, a camera position of (1000, 0, 0) with a base point of
            // (0, 500, 0) places the image at (1000, 500, 0).
            Point dlg = this.dlgMain.BasePoint;
            Point point2 = basepoint + dlg;

            //ベースポイント(挿入基点)
            image.BasePoint = point2;

            //ロック
            image.Lock = false;

            //高さ
            image.Height = height;

            //幅
            image.Width = width;

            // Front is false and HideBack is true, so the image is drawn only from its front side.
            image.Front = false;

            image.HideBack = true;

            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// テクスチャファイルからファイルを取り込む
        /// </summary>
        /// <param name="fileName">取込むファイルのパス</param>
        /// <returns>成功した場合：true、失敗した場合：false</returns>
        private bool LoadTexture(string fileName)
        {
            // xmlファイルから情報を読み込む
            XMpLantTextureItems items = new XMpLantTextureItems();
            // A texture file that fails to load returns false, and LoadFiles does not count it.
            if (items.Load(fileName) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            string path = Path.GetDirectoryName(fileName);

            foreach (XMpLantTextureItem item in items)
            {
                ValleLia.Entities.General.Face sFaceData;
                ValleLia.Entities.General.Cylinder sCylinderData;

                System.Drawing.Bitmap bitmap = null;
                
                string filePath;
                // 最初にDetailに探しに行く
                filePath = path + @"\Detail\" + item.Image;
                if (string.IsNullOrEmpty(filePath) == false && File.Exists(filePath) == true)
                {
                    try
                    {
                        bitmap = Application.Tools.CreateImage(filePath);
                    }
                    catch (Exception)
                    {
                        bitmap = null;
                    }
                }
                else
                {
                    // Detailにない場合Simpleで取りに行く
                    filePath = path + @"\Simple\" + item.Image;
                    if (string.IsNullOrEmpty(filePath) == false) 
                    {
                        if (File.Exists(filePath) == true)
                        {
                            try
                            {
                                bitmap = Application.Tools.CreateImage(filePath);
                            }
                            catch (Exception)
                            {
                                bitmap = null;
                            }
                        }
                    }
                }

                // An item can match the plane type, the cylinder type or neither. An item matching
                // neither creates nothing even when its bitmap loaded.
                if (bitmap != null)
                {
                    XMpLantTexturePlane FaceData = item as XMpLantTexturePlane;
                    if (FaceData != null)
                    {
                        Point dlg = this.dlgMain.BasePoint;
                        // The base-point offset is added to the item's own BasePoint, so the
                        // corner points computed below already include it.
                        FaceData.BasePoint += dlg;

                        //エンティティを作る
                        sFaceData = (ValleLia.Entities.General.Face)this.CreateEntity(typeof(ValleLia.Entities.General.Face));
                        sFaceData.SetCommonMode(this.CurrentLayout, this.CurrentViewport, ModelMode.Default);
                        filePath = this.layerFilename;

                        sFaceData.LayerID = this.GetLayerID("テクスチャ", filePath, 82, 1, 1, filePath);
                        
                        //ビットマップ読み込み
                        sFaceData.Bitmap = bitmap;
                        
                        //ベースポイント(挿入基点)
                        sFaceData.BasePoint = FaceData.BasePoint;

                        // The four corners come from the base point and the two edge vectors. m_1
                        // = base + X, m_2 = base, m_3 = base + Y and m_4 = base + X + Y. For
                        // example, base (0,0,0) with XVector (1,0,0) × 100 and YVector (0,0,1) ×
                        // 50 gives (100,0,0), (0,0,0), (0,0,50) and (100,0,50).
                        Point m_X_Way = FaceData.XVector * FaceData.XLength;
                        Point m_1 = FaceData.BasePoint + m_X_Way;

                        Point m_2 = FaceData.BasePoint;

                        Point m_Y_Way = FaceData.YVector * FaceData.YLength;
                        Point m_3 = FaceData.BasePoint + m_Y_Way;

                        Point m_Y_Way_Point = FaceData.YVector * FaceData.YLength;
                        Point m_X_Way_Point = FaceData.XVector * FaceData.XLength;
                        Point m_4 = FaceData.BasePoint + m_X_Way_Point + m_Y_Way_Point;

                        sFaceData.SetPoint(m_1, m_2, m_3, m_4);
                    }

                    XMpLantTextureCylinder CylinderData = item as XMpLantTextureCylinder;
                    if (CylinderData != null)
                    {
                        Point dlg = this.dlgMain.BasePoint;
                        // The base point offset is applied to the cylinder item before its
                        // insertion point is derived.
                        CylinderData.BasePoint += dlg;

                        //エンティティを作る
                        sCylinderData = (ValleLia.Entities.General.Cylinder)this.CreateEntity(typeof(ValleLia.Entities.General.Cylinder));
                        sCylinderData.SetCommonMode(this.CurrentLayout, this.CurrentViewport, ModelMode.Default);
                        filePath = this.layerFilename;
                        sCylinderData.LayerID = this.GetLayerID("テクスチャ", filePath, 82, 1, 1, filePath);
                        //ビットマップ読み込み
                        sCylinderData.Bitmap = bitmap;
                        //ベースポイント(挿入基点)
                        Point m_Shori = CylinderData.ZVector * CylinderData.Height;
                        // The insertion point is moved to the far end of the axis, and the normal
                        // below is reversed. The cylinder then runs back from that end toward the
                        // original base over Depth = Height. For example, base (0,0,0), ZVector
                        // (0,0,1) and Height 300 give an insertion point at (0,0,300) with a
                        // normal of (0,0,-1).
                        Point point2 = CylinderData.BasePoint + m_Shori;

                        sCylinderData.BasePoint = point2;

                        //水平方向
                        sCylinderData.Vector = CylinderData.XVector;

                        //法線方向
                        Point zVector = -CylinderData.ZVector;
                        sCylinderData.Normal = zVector;

                        sCylinderData.Radius = CylinderData.Radius;

                        sCylinderData.Depth = CylinderData.Height;
                    }
                }
            }

            GC.KeepAlive(this);

            // Returns true once the texture XML has loaded, even if some images were missing and
            // produced no entity.
            return true;
        }

        /// <summary>
        /// DWGファイルからファイルを取り込む
        /// </summary>
        /// <param name="fileName">取込むファイルのパス</param>
        /// <returns>成功した場合：true、失敗した場合：false</returns>
        private bool LoadDwgFile(string fileName)
        {
            // The DWG services are set up before loading and released right after, around the
            // single LoadInfiPointsDwg call.
            base.ServicesInit();

            //取込み
            DbEntities entities;
            Point basepoint = this.dlgMain.BasePoint;
            string layerName = this.layerFilename;
            // Entities are placed using the dialog's DWG colour and base point, and their layers
            // are named after layerFilename.
            entities = this.LoadInfiPointsDwg(fileName, layerName, this.dlgMain.DwgColorNo, basepoint);

            base.ServicesUninit();

            // The file counts as loaded only if it produced at least one entity. A readable but
            // empty DWG is reported as a failure.
            if (entities != null && 0 < entities.Count)
            {
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// IFCファイルからファイルを取り込む
        /// </summary>
        /// <param name="fileName">取込むファイルのパス</param>
        /// <param name="layerName">レイヤのグループ名</param>
        /// <returns>
        /// 成功した場合：true、失敗した場合：false
        /// </returns>
        private bool LoadIFCFile(string fileName, string layerName)
        {
            // Builds the seven fields that the IFC import command expects, in a fixed order: path,
            // pipe colour, DWG colour, language code, layer group, paint flag and base point.
            string[] cmdInfo = new string[7];

            cmdInfo[0] = fileName;
            // 配管の色,DWGの色,LanguageType
            cmdInfo[1] = this.dlgMain.PipeColorNo.ToString();
            cmdInfo[2] = this.dlgMain.DwgColorNo.ToString();
            // Only EN and CN get their own code. Every other language value is sent as JP.
            if (this.dlgMain.LanguageType == ValleLia.Tools.SpotPartsTreeLanguage.EN)
            {
                cmdInfo[3] = "EN";
            }
            else if (this.dlgMain.LanguageType == ValleLia.Tools.SpotPartsTreeLanguage.CN)
            {
                cmdInfo[3] = "CN";
            }
            else
            {
                cmdInfo[3] = "JP";
            }

            // レイヤのグループ名
            cmdInfo[4] = layerName;

            // 塗装を施すかのフラグ
            if (this.dlgMain.PaintPipe == true)
            {
                cmdInfo[5] = "true";
            }
            else
            {
                cmdInfo[5] = "false";
            }

            // 基準点
            cmdInfo[6] = this.dlgMain.BasePoint.ToString();


            // 送るファイル情報などが保存された文字列を作る
            // "Cmd.IFCdirect.Import.XMpLantImport|ファイルパス|色番号|..." という文字列になり、
            // 次に遷移する先でこの文字列からファイルパスと色番号を取る
            string nowIfcCommand = "Cmd.IFCdirect.Import.XMpLantImport|";

            // The fields are joined with '|' after the command prefix and with no trailing
            // separator. For example, fields a.ifc, 3, 7, JP, site, true and the base point text
            // give "Cmd.IFCdirect.Import.XMpLantImport|a.ifc|3|7|JP|site|true|" followed by the
            // point text.
            for (int loop = 0; loop < cmdInfo.Length; loop++)
            {
                nowIfcCommand += cmdInfo[loop];
                if (loop != cmdInfo.Length - 1)
                {
                    nowIfcCommand += "|";
                }
            }

            // 自身の状態と入力終了状態を保存して、次のコマンドを呼ぶ
            this.Document.OnInterruptCommand(nowIfcCommand);

            // Returns true as soon as the IFC command has been queued. The actual import and its
            // success happen in the interrupting command.
            GC.KeepAlive(this);
            return true;
        }
        #endregion // LoadXMpLantFile

        #region CreateRebroEntities
        /// <summary>
        /// インフィポイントの部材を生成する
        /// </summary>
        /// <param name="items">XMPLantの配管配置, ダクト配置情報</param>
        /// <param name="layerName">レイヤグループ名</param>
        /// <param name="pipingIDInfos">配管属性情報マップCSV情報</param>
        /// <returns>
        /// 成功したらtrue、失敗したらfalse
        /// </returns>
        private bool CreateRebroEntities(XMpLantItems items, string layerName, PipingIDInfos pipingIDInfos)
        {
            // リブロリンク取込みデータ
            CEQImportFile file = new CEQImportFile();


            //配管、ダクトに付いている属性情報リスト
            List<Purpose> purposeList = new List<Purpose>();
            // All Purpose entities in the drawing are copied into the import file, so the batch
            // creation can resolve piping attributes.
            foreach (Purpose entity in this.FindEntities(typeof(Purpose)))
            {
                purposeList.Add(entity);
            }
            file.Purposes = purposeList;


            //部品図ファイルのエンティティリスト取得
            file.PartsSubSets = this.FindEntities(typeof(PartsSubSet));

            // The import file gets a fixed version of 100.0 and the InfiPoints flags that mark
            // this as a point-cloud import with layer purposes.
            file.Version = 100.0;

            // 属性情報をレイヤに付与する
            file.IsLayerPurpose = true;

            file.IsInfiPointsLoad = true;

            // ツリーのグループ名をレイヤグループ名と一致させる
            file.LayerGrpName = layerFilename;

            // 配管の色
            file.InfiPointsPipeColorNo = this.dlgMain.PipeColorNo;

            // その他の色
            file.InfiPointsEtcColorNo = this.dlgMain.EtcColorNo;

            // ツリー言語
            file.SpotPartsTreeLanguage = this.dlgMain.LanguageType;

            // 基準点
            Point basePoint = this.dlgMain.BasePoint;
            file.BasePoint = basePoint;

            // 塗装を施す
            if (this.dlgMain.PaintPipe == true)
            {
                // The paint option switches on painting for both pipes and ducts. When the option
                // is off, the file's defaults are left unchanged.
                file.PaintPipe = ValleLia.Drawing.PaintFlags.Enabled;
                file.PaintDuct = ValleLia.Drawing.PaintFlags.Enabled;
            }


            // The subsets and the document size table are fetched once and shared by every
            // attribute override in the loop.
            Databases.DbEntities partsSubSets = FindEntities(typeof(PartsSubSet));
            SizeTable sizeTable = Size.GetSizeTable(this.DocumentSettings);

            foreach (XMpLantItem item in items.Values)
            {
                // CreateCeqItem returns null for item types with no mapping. Those items are
                // silently left out of the import.
                CEQItem ceqItem = this.CreateCeqItem(item, pipingIDInfos);
                #region GetAttribute
                if (ceqItem != null)
                {
                    if (pipingIDInfos != null)
                    {
                        // The CSV overrides an item's attributes only when its piping ID is in the
                        // map and the mapped row has a positive PurposeID.
                        if (pipingIDInfos.Infos.ContainsKey((uint)item.PipingInfoID) 
                        && 0 < pipingIDInfos.Infos[(uint)item.PipingInfoID].PurposeID)
                        {
                            this.PipingAttributeInfoFromCodeReconfigure(item, ceqItem, pipingIDInfos, sizeTable, partsSubSets);
                        }
                    }

                    // Each item goes to the pipe or duct list of the import file, according to
                    // IsPipeItem on the CEQ item.
                    if (ceqItem.IsPipeItem == true)
                    {
                        file.PipeItems.Add(ceqItem);
                    }
                    else
                    {
                        file.DuctItems.Add(ceqItem);
                    }
                }
                #endregion
            }

            // All pipe and duct items are created together, so the NextCEQNo references between
            // items can be resolved within one batch.
            this.CEQImport_CreateItemsAll(file);

            // INFI-POINTS画層
            DbEntities layerEntities = this.FindEntities();
            // The Layer entities are gathered into their own collection and passed with all
            // drawing entities to AddLayerPurpose.
            DbEntities bulb = this.FindEntities(typeof(ValleLia.Entities.Drawing.Layer));
            DbEntities dbentities = new DbEntities();
            foreach (DbEntity dbentity3 in bulb.Values)
            {
                ValleLia.Entities.Drawing.Layer layer = dbentity3 as ValleLia.Entities.Drawing.Layer;
                if (layer != null)
                {
                    dbentities.Add(layer);
                }
            }
            this.AddLayerPurpose(layerEntities, dbentities);

            // 配管属性に合わせてレイヤを付け替える
            ReconfigureToLayer(layerEntities);


            if (Application.Debug)
            {
                // In debug builds a summary of the import file is shown after creation.
                this.CEQImport_ShowMsg(file);
            }

            return true;
        }

        /// <summary>
        /// Converts one XMpLant item into a CEQItem. Spiral-duct items get a Duct part and all
        /// others get a Pipe part, because the SetCEQItem overloads write to one or the other.
        /// Shared facility data is filled in first. The type-specific overload then sets BE code
        /// parts, sizes, axes, connection points and base point. The BE code string and purpose
        /// code are built last from those parts. Unmapped item types return null.
        /// </summary>
        private ValleLia.Entities.FacilityItems.CEQItem CreateCeqItem(XMpLantItem item, PipingIDInfos pipingIDInfos)
        {
            CEQItem ceqItem = new CEQItem();
            if (item.IsSpiralDuct == true)
            {
                ceqItem.Duct = new CEQDuctItem();
            }
            else
            {
                ceqItem.Pipe = new CEQPipeItem();
            }

            // 施設共通データ
            ceqItem.Facility = new CEQFacilityItem();

            // インフィポイント読込では具色配置角度を反映しない 
            ceqItem.IsInfiPointsLoad = false;


            // 通し番号
            ceqItem.CEQNo = item.ID.ToString();

            // INFI-POINTSの画層
            ceqItem.LayerID = 1;

            // 系統記号
            ceqItem.Facility.SystemNo = item.GroupID.ToString();

            // 部品名
            ceqItem.BlockName = item.StandardName;

            // 保温厚
            ceqItem.Facility.InsulationThickness = item.InsulationThickness;


            // The item's type tag chooses which overload the item is cast to. The cast matches the
            // tag, so a wrong tag would throw here.
            if (item.XMpLantItemType == XMpLantItemTypes.Pipe)
            {
                XMpLantPipe pipeData = (XMpLantPipe)item;
                this.SetCEQItem(ceqItem, pipeData);
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.Bend)
            {
                #region Bend
                XMpLantPipeBend ductData = (XMpLantPipeBend)item;
                this.SetCEQItem(ceqItem, ductData);
                #endregion
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.Tee)
            {
                XMpLantTee ductData = (XMpLantTee)item;
                this.SetCEQItem(ceqItem, ductData);
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.Flange)
            {
                #region Flange
                XMpLantFlange ductData = (XMpLantFlange)item;
                this.SetCEQItem(ceqItem, ductData);
                #endregion
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.Block)
            {
                #region Block
                XMpLantBlock ductData = (XMpLantBlock)item;
                this.SetCEQItem(ceqItem, ductData);
                #endregion
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.Socket)
            {
                XMpLantSocket ductData = (XMpLantSocket)item;
                this.SetCEQItem(ceqItem, ductData);
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.Reducer)
            {
                XMpLantReducer ductData = (XMpLantReducer)item;
                this.SetCEQItem(ceqItem, ductData);
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.Valve)
            {
                XMpLantValve valve = (XMpLantValve)item;
                this.SetCEQItem(ceqItem, valve);
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.SpiralDuct)
            {
                #region SpiralDuct
                XMpLantSpiralDuct xmpLantSpiralDuct = (XMpLantSpiralDuct)item;
                this.SetCEQItem(ceqItem, xmpLantSpiralDuct);
                #endregion
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.SpiralDuctBend)
            {
                #region BendSpiralDuct
                XMpLantSpiralDuctBend xmpLantSpiralDuctBend = (XMpLantSpiralDuctBend)item;
                this.SetCEQItem(ceqItem, xmpLantSpiralDuctBend);
                #endregion
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.SpiralDuctTee)
            {
                #region Tee
                XMpLantSpiralDuctTee ductData = (XMpLantSpiralDuctTee)item;
                this.SetCEQItem(ceqItem, ductData);
                #endregion
            }
            else if (item.XMpLantItemType == XMpLantItemTypes.SpiralDuctReducer)
            {
                XMpLantSpiralDuctReducer xmpLantSpiralDuctReducer = (XMpLantSpiralDuctReducer)item;
                this.SetCEQItem(ceqItem, xmpLantSpiralDuctReducer);
            }
            else
            {
                // 対応していない部材
                return null;
            }


            // 用途コード
            if (item.IsSpiralDuct == true)
            {
                // Spiral ducts get purpose code "0" and pipes get "A00". The CSV override may
                // later replace either with the mapped code.
                ceqItem.Facility.PurposeCode = "0";
            }
            else
            {
                ceqItem.Facility.PurposeCode = "A00";
            }

            // BECODE
            int becode;
            // The spiral-duct code is two two-digit numbers, L then S, with no type letter. For
            // example, a straight spiral duct with L = 13 and S = 1 gives "1301".
            if (item.IsSpiralDuct == true)
            {
                int s = ceqItem.BECodeS;
                int l = ceqItem.BECodeL;

                string sFormat = "00";
                string lFormat = "00";

                becode = l;
                string v = becode.ToString(sFormat);
                becode = s;

                string becodeStr = v + becode.ToString(lFormat);

                // BECODE
                ceqItem.BECode = becodeStr;
            }
            else
            {
                // The pipe code is the type letter followed by L, M and S as two digits each. For
                // example, a tee with T = "B", L = 1, M = 5 and S = 9 gives "B010509", and a
                // flexible pipe gives "A010101".
                int s = ceqItem.BECodeS;
                int m = ceqItem.BECodeM;
                int l = ceqItem.BECodeL;

                string sFormat = "00";
                string mFormat = "00";
                string lFormat = "00";

                becode = l;
                string v = becode.ToString(lFormat);
                becode = m;

                string check = ceqItem.BECodeT + v + becode.ToString(mFormat);
                becode = s;
                check = check + becode.ToString(sFormat);

                // BECODE
                ceqItem.BECode = check;

                // 配管材料
                ceqItem.Pipe.Maker = "0";
            }


            // 有効
            ceqItem.Facility.IsSingle = false;

            GC.KeepAlive(this);

            return ceqItem;
        }

        #region Shape

        /// <summary>
        /// Maps a spiral-duct reducer to BE code L 13, S 2. DA is the reducer diameter and DB is
        /// the diameter from Radius2. Both connection points sit at the item location. The base
        /// point is halfway along the axis. For example, location (0,0,0), axis (1,0,0) and length
        /// 200 give a base point of (100,0,0).
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantSpiralDuctReducer spiralDuctReducer)
        {
            ceqItem.BECodeL = 13;
            ceqItem.BECodeS = 2;


            // Da・Db（カタログ指定経）
            ceqItem.Duct.ShapeDatas.set_Double("DA", spiralDuctReducer.ReducerDiameter);
            ceqItem.Duct.ShapeDatas.set_Double("DB", spiralDuctReducer.Radius2 * 2.0);

            // 座標
            ceqItem.Facility.MajorVector = spiralDuctReducer.Position.Axis;
            ceqItem.Facility.MinorVector = spiralDuctReducer.Position.Axis.Vertical();
            // The normal is the unit cross product of the axis and its perpendicular, which
            // completes a right-handed frame for the part.
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = spiralDuctReducer.Position.Location;
            connectItem2.Point = spiralDuctReducer.Position.Location;
            connectItem1.NextCEQNo = (spiralDuctReducer.Connections[0]).ToString();
            connectItem2.NextCEQNo = (spiralDuctReducer.Connections[1]).ToString();
            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point point = spiralDuctReducer.Position.Axis * spiralDuctReducer.Length * 0.5;
            Point basePoint = spiralDuctReducer.Position.Location + point;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps a spiral-duct socket to BE code L 18, S 2 with one diameter. The base point and
        /// both connection points are at the item location.
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantSpiralDuctSocket spiralDuctSocket)
        {
            ceqItem.BECodeL = 18;
            ceqItem.BECodeS = 2;

            // Da（カタログ指定経）
            ceqItem.Duct.ShapeDatas.set_Double("DA", spiralDuctSocket.Size);

            // 座標
            ceqItem.Facility.MajorVector = spiralDuctSocket.Position.Axis;
            ceqItem.Facility.MinorVector = spiralDuctSocket.Position.Axis.Vertical();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = spiralDuctSocket.Position.Location;
            connectItem2.Point = spiralDuctSocket.Position.Location;
            connectItem1.NextCEQNo = (spiralDuctSocket.Connections[0]).ToString();
            connectItem2.NextCEQNo = (spiralDuctSocket.Connections[1]).ToString();
            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point basePoint = spiralDuctSocket.Position.Location;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps a spiral-duct tee to BE code L 15, S 1. DA and DC take the main size and DB the
        /// branch size. The minor axis points along the branch.
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantSpiralDuctTee spiralDuctTee)
        {
            ceqItem.BECodeL = 15;
            ceqItem.BECodeS = 1;

            // Da・Db・Dc（カタログ指定経）
            ceqItem.Duct.ShapeDatas.set_Double("DA", spiralDuctTee.SizeM);
            ceqItem.Duct.ShapeDatas.set_Double("DB", spiralDuctTee.SizeB);
            ceqItem.Duct.ShapeDatas.set_Double("DC", spiralDuctTee.SizeM);

            // 座標
            ceqItem.Facility.MajorVector = spiralDuctTee.Position.Axis;
            ceqItem.Facility.MinorVector = spiralDuctTee.Axis3.UnitVector();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            CEQConnectItem connectItem3 = new CEQConnectItem(ceqItem, 2);
            // The connection slots are reordered from the source. Slot 0 is the end point (source
            // connection 1), slot 1 is the branch (source 2) and slot 2 is the start point (source
            // 0). Each connection's direction is set to match its point.
            connectItem1.Point = spiralDuctTee.EndPoint;
            connectItem2.Point = spiralDuctTee.BrunchPoint;
            connectItem3.Point = spiralDuctTee.StartPoint;
            connectItem1.NextCEQNo = (spiralDuctTee.Connections[1]).ToString();
            connectItem2.NextCEQNo = (spiralDuctTee.Connections[2]).ToString();
            connectItem3.NextCEQNo = (spiralDuctTee.Connections[0]).ToString();

            connectItem1.Vector = -spiralDuctTee.Position.Axis;
            connectItem2.Vector = ceqItem.Facility.MinorVector;
            connectItem3.Vector = spiralDuctTee.Position.Axis;

            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;
            ceqItem.Facility.ConnectItems[2] = connectItem3;

            // 基準点
            Point basePoint = spiralDuctTee.CenterPoint;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps a spiral-duct bend to BE code L 11, S 1. Both legs get the same size and the length
        /// Length1, and RA takes the bend angle.
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantSpiralDuctBend spiralDuctBend)
        {
            ceqItem.BECodeL = 11;
            ceqItem.BECodeS = 1;

            // Da・Db（カタログ指定経）
            ceqItem.Duct.ShapeDatas.set_Double("DA", spiralDuctBend.Size);
            ceqItem.Duct.ShapeDatas.set_Double("LA", spiralDuctBend.Length1);
            ceqItem.Duct.ShapeDatas.set_Double("DB", spiralDuctBend.Size);
            ceqItem.Duct.ShapeDatas.set_Double("LB", spiralDuctBend.Length1);

            ceqItem.Duct.ShapeDatas.set_Double("RA", spiralDuctBend.Angle);

            // 座標
            ceqItem.Facility.MajorVector = spiralDuctBend.Position.Axis;
            ceqItem.Facility.MinorVector = spiralDuctBend.Axis2.UnitVector();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = spiralDuctBend.Position.Location;
            Point point = spiralDuctBend.Position.Axis * spiralDuctBend.Length1;
            // The second connection is the corner point plus Axis2 as a full leg vector, not
            // normalised. For example, location (0,0,0), axis (1,0,0), Length1 100 and Axis2
            // (0,100,0) give a corner at (100,0,0) and an end at (100,100,0).
            Point point2 = spiralDuctBend.Position.Location + point + spiralDuctBend.Axis2;
            connectItem2.Point = point2;
            connectItem1.NextCEQNo = (spiralDuctBend.Connections[0]).ToString();
            connectItem2.NextCEQNo = (spiralDuctBend.Connections[1]).ToString();

            connectItem1.Vector = -spiralDuctBend.Position.Axis;
            connectItem2.Vector = ceqItem.Facility.MinorVector;

            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            point = spiralDuctBend.Position.Axis * spiralDuctBend.Length1;
            // The base point is the corner where the two legs meet, at the location plus Length1
            // along the axis.
            Point basePoint = spiralDuctBend.Position.Location + point;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps a straight spiral duct to BE code L 13, S 1. It has end points from the item and a
        /// base point at their midpoint. For example, (0,0,0) to (1000,0,0) gives (500,0,0).
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantSpiralDuct spiralDuct)
        {
            ceqItem.BECodeL = 13;
            ceqItem.BECodeS = 1;

            // Da（カタログ指定経）
            ceqItem.Duct.ShapeDatas.set_Double("DA", spiralDuct.Size);

            // 座標
            ceqItem.Facility.MajorVector = spiralDuct.Vector;
            ceqItem.Facility.MinorVector = ceqItem.Facility.MajorVector.Vertical();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = spiralDuct.StartPoint;
            connectItem2.Point = spiralDuct.EndPoint;
            connectItem1.NextCEQNo = (spiralDuct.Connections[0]).ToString();
            connectItem2.NextCEQNo = (spiralDuct.Connections[1]).ToString();

            connectItem1.Vector = -spiralDuct.Vector;
            connectItem2.Vector = spiralDuct.Vector;

            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point basePoint = (connectItem1.Point + connectItem2.Point) * 0.5;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// バルブの初期化
        /// </summary>
        /// <param name="ceqItem">CEQアイテム</param>
        /// <param name="valve">バルブ</param>
        private void SetCEQItem(CEQItem ceqItem, XMpLantValve valve) 
        {
            // バルブのコードを取得
            int[] valveCEQCode = valve.GetValveCEQCode();
            // Valves use type letter "C". The three code parts come from GetValveCEQCode in the
            // order L, M, S.
            ceqItem.BECodeT = "C";
            ceqItem.BECodeL = valveCEQCode[0];
            ceqItem.BECodeM = valveCEQCode[1];
            ceqItem.BECodeS = valveCEQCode[2];


            // 座標
            ceqItem.Facility.MajorVector = (valve.Axis2.UnitVector());
            ceqItem.Facility.MinorVector = (valve.AxisHandle.UnitVector());
            ceqItem.Facility.NormalVector = (Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector());

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = valve.Position.Location;
            connectItem2.Point = valve.Position.Location;
            connectItem1.NextCEQNo = (valve.Connections[0]).ToString();
            connectItem2.NextCEQNo = (valve.Connections[1]).ToString();
            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point point = valve.Position.Axis * valve.Length1;
            // The base point lies Length1 along the axis from the valve location.
            Point basePoint = valve.Position.Location + point;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }
 
        /// <summary>
        /// レデューサの初期化
        /// </summary>
        /// <param name="ceqItem">CEqアイテム</param>
        /// <param name="reducer">レデューサ</param>
        private void SetCEQItem(CEQItem ceqItem, XMpLantReducer reducer)
        {
            // Da1・Da2（カタログ指定経）
            ceqItem.Pipe.Size1.Add(reducer.ReducerDiameter);
            ceqItem.Pipe.Size1.Add(reducer.ReducerDiameter);
            ceqItem.Pipe.Size2.Add(reducer.Radius2 * 2.0);
            ceqItem.Pipe.Size2.Add(reducer.Radius2 * 2.0);

            // Equal diameters within tolerance are coded like a socket, S 3. Different diameters
            // use S 4. For example, 50 and 50 give "B010103", while 50 and 40 give "B010104".
            if (Calc.IsNearValue(reducer.ReducerDiameter, reducer.Radius2 * 2.0) == true)
            {
                ceqItem.BECodeT = "B";
                ceqItem.BECodeL = 1;
                ceqItem.BECodeM = 1;
                ceqItem.BECodeS = 3;
            }
            else
            {
                ceqItem.BECodeT = "B";
                ceqItem.BECodeL = 1;
                ceqItem.BECodeM = 1;
                ceqItem.BECodeS = 4;
            }

            // 座標
            ceqItem.Facility.MajorVector = reducer.Position.Axis;
            ceqItem.Facility.MinorVector = reducer.Position.Axis.Vertical();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = reducer.Position.Location;
            connectItem2.Point = reducer.Position.Location;
            connectItem1.NextCEQNo = (reducer.Connections[0]).ToString();
            connectItem2.NextCEQNo = (reducer.Connections[1]).ToString();
            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point point = reducer.Position.Axis * reducer.Length * 0.5;
            Point basePoint = reducer.Position.Location + point;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ソケットの初期化
        /// </summary>
        /// <param name="ceqItem">ceqアイテム</param>
        /// <param name="socket">ソケット</param>
        private void SetCEQItem(CEQItem ceqItem, XMpLantSocket socket)
        {
            // Sockets use code B, L 1, M 1, S 3. Both size lists get the same diameter twice, and
            // the base point and both connection points are at the item location.
            ceqItem.BECodeT = "B";
            ceqItem.BECodeL = 1;
            ceqItem.BECodeM = 1;
            ceqItem.BECodeS = 3;

            // Da1・Da2（カタログ指定経）
            double size = socket.Size;
            ceqItem.Pipe.Size1.Add(size);
            ceqItem.Pipe.Size1.Add(size);
            ceqItem.Pipe.Size2.Add(size);
            ceqItem.Pipe.Size2.Add(size);

            // 座標
            ceqItem.Facility.MajorVector = socket.Position.Axis;
            ceqItem.Facility.MinorVector = socket.Position.Axis.Vertical();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = socket.Position.Location;
            connectItem2.Point = socket.Position.Location;
            connectItem1.NextCEQNo = (socket.Connections[0]).ToString();
            connectItem2.NextCEQNo = (socket.Connections[1]).ToString();
            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point basePoint = socket.Position.Location;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ブロックの初期化
        /// </summary>
        /// <param name="ceqItem">ＣＥＱ情報</param>
        /// <param name="block">ブロック情報</param>
        private void SetCEQItem(CEQItem ceqItem, XMpLantBlock block)
        {
            // Blocks get an all-zero code and are marked IsOther. Size1 lists 0 followed by Ylen,
            // Zlen and Xlen.
            ceqItem.BECodeT = "B";
            ceqItem.BECodeL = 0;
            ceqItem.BECodeM = 0;
            ceqItem.BECodeS = 0;

            // サイズ（カタログ指定経）
            ceqItem.Pipe.Size1.Add(0);
            ceqItem.Pipe.Size1.Add(block.Ylen);
            ceqItem.Pipe.Size1.Add(block.Zlen);
            ceqItem.Pipe.Size1.Add(block.Xlen);

            // 座標
            ceqItem.Facility.MajorVector = block.Position.Axis;
            ceqItem.Facility.MinorVector = block.Axis2.UnitVector();
            ceqItem.Facility.NormalVector = block.Axis3.UnitVector();

            // 接続点を作ってから接続する
            if (0 < block.Connections.Count)
            {
                for (int connectNo = 0; connectNo < 4; connectNo++)
                {
                    CEQConnectItem connectItem = new CEQConnectItem(ceqItem, connectNo);

                    connectItem.Point = block.Position.Location;
                    connectItem.NextCEQNo = block.Connections[connectNo].ToString();


                    ceqItem.Facility.ConnectItems[connectNo] = connectItem;

                    if (block.Connections.Count <= connectNo + 1)
                    {
                        break;
                    }
                }
            }

            // 基準点
            Point p2 = block.Axis3.UnitVector() * block.Zlen * 0.5;
            Point p1 = block.Axis2.UnitVector() * block.Ylen * 0.5;
            Point p0 = block.Position.Axis * block.Xlen * 0.5;

            // The base point is the centre of the box spanned from the location by half of each
            // length along its axis. For example, lengths X 100, Y 50 and Z 20 on unit axes put it
            // at location + (50,25,10).
            Point basePoint = block.Position.Location + p0 + p1 + p2;
            ceqItem.Facility.BasePoint = basePoint;

            ceqItem.IsOther = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps a flange to code B, L 1, M 1, S 12. The first connection is at the location, the
        /// second is Length along the axis, and the base point is at their midpoint.
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantFlange flange)
        {
            ceqItem.BECodeT = "B";
            ceqItem.BECodeL = 1;
            ceqItem.BECodeM = 1;
            ceqItem.BECodeS = 12;

            // Da1・Da2（カタログ指定経）
            double size = flange.Size;
            ceqItem.Pipe.Size1.Add(size);
            ceqItem.Pipe.Size1.Add(size);
            ceqItem.Pipe.Size2.Add(size);
            ceqItem.Pipe.Size2.Add(size);

            // 座標
            ceqItem.Facility.MajorVector = flange.Position.Axis;
            ceqItem.Facility.MinorVector = flange.Position.Axis.Vertical();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = flange.Position.Location;
            Point point = flange.Position.Axis * flange.Length;
            Point point2 = flange.Position.Location + point;
            connectItem2.Point = point2;

            connectItem1.NextCEQNo = (flange.Connections[0]).ToString();
            connectItem2.NextCEQNo = (flange.Connections[1]).ToString();

            connectItem1.Vector = -flange.Position.Axis;
            connectItem2.Vector = flange.Position.Axis;

            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point point3 = flange.Position.Axis * flange.Length * 0.5;
            Point basePoint = flange.Position.Location + point3;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps a tee to code B, L 1, M 5, S 9 with main, branch and main diameters. The connection
        /// slot order is end, branch, start, the same as the spiral-duct tee.
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantTee tee)
        {
            ceqItem.BECodeT = "B";
            ceqItem.BECodeL = 1;
            ceqItem.BECodeM = 5;
            ceqItem.BECodeS = 9;

            // Da1、Da2、Da3（カタログ指定経）
            ceqItem.Pipe.Size1.Add(tee.SizeM);
            ceqItem.Pipe.Size1.Add(tee.SizeB);
            ceqItem.Pipe.Size1.Add(tee.SizeM);

            // 座標
            ceqItem.Facility.MajorVector = tee.Position.Axis;
            ceqItem.Facility.MinorVector = tee.Axis3.UnitVector();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            CEQConnectItem connectItem3 = new CEQConnectItem(ceqItem, 2);
            connectItem1.Point = tee.EndPoint;
            connectItem2.Point = tee.BrunchPoint;
            connectItem3.Point = tee.StartPoint;
            connectItem1.NextCEQNo = (tee.Connections[1]).ToString();
            connectItem2.NextCEQNo = (tee.Connections[2]).ToString();
            connectItem3.NextCEQNo = (tee.Connections[0]).ToString();

            connectItem1.Vector = -tee.Position.Axis;
            connectItem2.Vector = ceqItem.Facility.MinorVector;
            connectItem3.Vector = tee.Position.Axis;

            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;
            ceqItem.Facility.ConnectItems[2] = connectItem3;

            // 基準点
            Point basePoint = tee.CenterPoint;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps a pipe bend to code B, L 1, M 5. The S part depends on the angle and size, and odd
        /// angles become a flexible pipe.
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantPipeBend bend)
        {
            ceqItem.BECodeT = "B";
            ceqItem.BECodeL = 1;
            ceqItem.BECodeM = 5;

            // A 90° elbow uses S 1, or S 2 below size 25. A 45° elbow uses S 5, or S 6 below size
            // 32. For example, a 20 mm 90° elbow gets "B010502" and a 40 mm 45° elbow gets
            // "B010505".
            if (bend.IsElbow90() == true)
            {
                ceqItem.BECodeS = 1;

                if (bend.Size < 25.0)
                {
                    ceqItem.BECodeS = 2;                
                }

            }
            else if (bend.IsElbow45() == true)
            {
                ceqItem.BECodeS = 5;
                if (bend.Size< 32.0)
                {
                    ceqItem.BECodeS = 6;
                }
            }
            else
            {
                // それ以外のエルボは、フレキシブル管に置き換える
                ceqItem.BECodeT = "A";
                ceqItem.BECodeL = 1;
                ceqItem.BECodeM = 1;
                ceqItem.BECodeS = 1;
              
            }


            // Da1・Da2（カタログ指定経）
            ceqItem.Pipe.Size1.Add(bend.Size);
            ceqItem.Pipe.Size2.Add(bend.Size);

            // 座標
            ceqItem.Facility.MajorVector = bend.Position.Axis;
            ceqItem.Facility.MinorVector = bend.Axis2.UnitVector();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // フレキシブル位置情報を作る
            if (ceqItem.BECodeT == "A")
            {
                ceqItem.Facility.FlexiblePoints = new PointRArray();

                ceqItem.Facility.FlexiblePoints.Add(bend.Position.Location, 0.0);

                Point point = bend.Position.Axis * bend.Length1;
                Point point2 = bend.Position.Location + point;
                ceqItem.Facility.FlexiblePoints.Add(point2, bend.Radius);

                Point point3 = bend.Position.Axis * bend.Length1;
                Point point4 = bend.Position.Location + point3 + bend.Axis2;
                ceqItem.Facility.FlexiblePoints.Add(point4, 0.0);
            }

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = bend.Position.Location;
            Point point5 = bend.Position.Axis * bend.Length1;
            // The end connection is the corner plus the unnormalised Axis2 leg. The base point
            // below is the corner itself.
            Point point6 = bend.Position.Location + point5 + bend.Axis2;
            connectItem2.Point = point6;
            connectItem1.NextCEQNo = (bend.Connections[0]).ToString();
            connectItem2.NextCEQNo = (bend.Connections[1]).ToString();

            connectItem1.Vector = -bend.Position.Axis;
            connectItem2.Vector = ceqItem.Facility.MinorVector;

            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point point7 = bend.Position.Axis * bend.Length1;
            Point basePoint = bend.Position.Location + point7;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Straight pipes are always coded as flexible pipe A 1 1 1. They get one size in Size1 and
        /// Size2, a zero in Size3, and a base point at the midpoint of the two end points.
        /// </summary>
        private void SetCEQItem(CEQItem ceqItem, XMpLantPipe pipe)
        {
            // フレキシブル A'1'1'1
            ceqItem.BECodeT = "A";
            ceqItem.BECodeL = 1;
            ceqItem.BECodeM = 1;
            ceqItem.BECodeS = 1;


            // Da1・Da2・Da3（カタログ指定経）
            ceqItem.Pipe.Size1.Add(pipe.Size);
            ceqItem.Pipe.Size2.Add(pipe.Size);
            ceqItem.Pipe.Size3.Add(0.0);

            // 座標
            ceqItem.Facility.MajorVector = pipe.Vector;
            ceqItem.Facility.MinorVector = ceqItem.Facility.MajorVector.Vertical();
            ceqItem.Facility.NormalVector = Point.Cross(ceqItem.Facility.MajorVector, ceqItem.Facility.MinorVector).UnitVector();

            // 接続点
            CEQConnectItem connectItem1 = new CEQConnectItem(ceqItem, 0);
            CEQConnectItem connectItem2 = new CEQConnectItem(ceqItem, 1);
            connectItem1.Point = pipe.StartPoint;
            connectItem2.Point = pipe.EndPoint;
            connectItem1.NextCEQNo = (pipe.Connections[0]).ToString();
            connectItem2.NextCEQNo = (pipe.Connections[1]).ToString();

            connectItem1.Vector = -pipe.Vector;
            connectItem2.Vector = pipe.Vector;

            ceqItem.Facility.ConnectItems[0] = connectItem1;
            ceqItem.Facility.ConnectItems[1] = connectItem2;

            // 基準点
            Point basePoint = (connectItem1.Point + connectItem2.Point) * 0.5;
            ceqItem.Facility.BasePoint = basePoint;

            GC.KeepAlive(this);
        }
        #endregion // Shape

        /// <summary>
        /// 材料コードから配管属性情報を上書きする
        /// </summary>
        /// <param name="item">XMpLantアイテム</param>
        /// <param name="ceqItem">CEQアイテム</param>
        /// <param name="pipingIDInfos">配管属性情報マップCSV情報</param>
        /// <param name="sizeTable">サイズテーブル</param>
        /// <param name="partsSubsets">部品図のエンティティリスト</param>
        private void PipingAttributeInfoFromCodeReconfigure(XMpLantItem item, CEQItem ceqItem, PipingIDInfos pipingIDInfos, SizeTable sizeTable, DbEntities partsSubsets)
        {
            // The purpose code from the CSV row is applied before the subset lookup, so it is kept
            // even when the subset is not found and the method returns early.
            ceqItem.Facility.PurposeCode = pipingIDInfos.Infos[(uint)item.PipingInfoID].BeBridgeCode;

            PartsSubSet partsSubSet = this.FindEntity(pipingIDInfos.Infos[(uint)item.PipingInfoID].SubSetID) as PartsSubSet;
            if (partsSubSet == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 取込んだ配管はインフィポイント配管扱い
            ceqItem.IsInfiPointsLoad = true;
            ceqItem.Facility.PartsSubSet = partsSubSet;

            // 経路のとき
            if (item.IsRoute == true)
            {
                #region 冷媒系
                // 冷媒系は単体の冷媒配管の部品図に置き換える
                if (item.XMpLantItemType == XMpLantItemTypes.Pipe)
                {
                    // A straight route mapped to a refrigerant pair or triple subset is switched
                    // to a single copper refrigerant subset from the single-pipe folder. The first
                    // match in iteration order is used. If there is none, the subset stays null
                    // and the size and insulation steps are skipped.
                    if (partsSubSet.Pipes[0].PipeSizeCategory == "冷媒ペア管系" ||
                        partsSubSet.Pipes[0].PipeSizeCategory == "冷媒トリプル管系")
                    {
                        ceqItem.Facility.PartsSubSet = null;
                        foreach (DbEntity dbEntity in partsSubsets.Values)
                        {
                            var partsSubsetItem = dbEntity as ValleLia.Entities.Facility.PartsSubSet;
                            if (partsSubsetItem != null && Size.IsCopperRefrigerantPipeCategory(partsSubsetItem.Pipes[0].PipeSizeCategory))
                            {
                                // 取り出した部品図が「単体部材」フォルダにあるものでなければcontinueする
                                if (partsSubsetItem.Pipes[0].SheetID != PartsID.GetRefrigerantSinglePipeFolderPartsID().SheetID) continue;

                                ceqItem.Facility.PartsSubSet = partsSubsetItem;
                                break;
                            }
                        }
                    }
                }
                #endregion

                # region サイズテーブルからサイズ取得
                if (sizeTable != null && ceqItem.Facility.PartsSubSet != null)
                {
                    var pipe = item as XMpLantPipe;
                    if (pipe != null)
                    {
                        // 鋼管系の場合はサイズ調整を行なわない。
                        if (item.XMpLantItemType == XMpLantItemTypes.Pipe)
                        {
                            // Steel-pipe subsets keep their corrected sizes. Other categories have
                            // their size lists rebuilt from the item's size. Copper and
                            // refrigerant categories get 0 as the second size.
                            if (ceqItem.Facility.PartsSubSet.Pipes[0].PipeSizeCategory != "鋼管系")
                            {
                                ceqItem.Pipe.Size1.Clear();
                                ceqItem.Pipe.Size1.Add(pipe.Size);
                                ceqItem.Pipe.Size2.Clear();
                                if (ceqItem.Facility.PartsSubSet.Pipes[0].PipeSizeCategory == "銅管（冷媒）系"
                                    || ceqItem.Facility.PartsSubSet.Pipes[0].PipeSizeCategory == "冷媒ペア管系"
                                    || ceqItem.Facility.PartsSubSet.Pipes[0].PipeSizeCategory == "冷媒トリプル管系")
                                {
                                    ceqItem.Pipe.Size2.Add(0);
                                }
                                else
                                {
                                    ceqItem.Pipe.Size2.Add(pipe.Size);
                                }
                                ceqItem.Pipe.Size3.Clear();
                                ceqItem.Pipe.Size3.Add(0);
                            }
                        }

                        // 保温厚を再計算する
                        if (this.dlgMain.UseInsulationThickness)
                        {
                            // The outside diameter for the item's inside size is looked up in the
                            // subset. Insulation is half the difference between the nominal and
                            // outside diameters, rounded to whole units. For example, 80 and 60
                            // give 10. Zero or negative results leave the existing thickness.
                            var size = new Size();
                            size.Category = ceqItem.Facility.PartsSubSet.Pipes[0].PipeSizeCategory;
                            size.Inside = pipe.Size;
                            ceqItem.Facility.PartsSubSet.FindPipeSize(size);
                            var sideSize = pipe.NominalDiameter;
                            var thickness = Calc.Round((sideSize - size.Outside) * 0.5, 0);
                            if (0 < thickness)
                            {
                                ceqItem.Facility.InsulationThickness = thickness;
                            }
                        }
                    }
                }
                #endregion
            }
            // 曲がりのとき
            else if (item.XMpLantItemType == XMpLantItemTypes.Bend || item.XMpLantItemType == XMpLantItemTypes.SpiralDuctBend)
            {
                // 保温厚を再計算する
                if (this.dlgMain.UseInsulationThickness)
                {
                    var bend = item as XMpLantPipeBend;
                    if (bend != null)
                    {
                        var size = new Size();
                        size.Category = ceqItem.Facility.PartsSubSet.Pipes[0].PipeSizeCategory;
                        size.Inside = bend.Size;
                        ceqItem.Facility.PartsSubSet.FindPipeSize(size);
                        var sideSize = bend.NominalDiameter;
                        var thickness = Calc.Round((sideSize - size.Outside) * 0.5, 0);
                        if (0 < thickness)
                        {
                            ceqItem.Facility.InsulationThickness = thickness;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管属性情報を使用して付与された属性情報に合わせてレイヤを付け替える。
        /// </summary>
        /// <param name="entities">対象エンティティ</param>
        private void ReconfigureToLayer(DbEntities entities)
        {
            // すべてのエンティティについて
            foreach (DbEntity dbentity in entities.Values)
            {
                // 作成対象ならば
                if (dbentity.IsStatusCreate == true)
                {
                    // Only entities created in this import are considered. An entity is moved when
                    // its own purpose name differs from the purpose of its current layer.
                    var facility = dbentity as FacilityEntity;
                    var layer = FindEntity(dbentity.LayerID) as ValleLia.Entities.Drawing.Layer;

                    // 作業対象が配管属性所有エンティティ、レイヤエンティティならば
                    if (facility != null && layer != null)
                    {
                        // 配管属性エンティティを取り出し
                        var purpose = FindEntity(facility.PurposeID) as Purpose;
                        var purpose2 = FindEntity(layer.PurposeID) as Purpose;
                        if (purpose != null && purpose2 != null && purpose.Name != purpose2.Name) {
                            // 配管属性名で一致するレイヤを取得する
                            ValleLia.Entities.Drawing.Layer collectLayer = FindLayerEntity(purpose.Name, layer.Filename);

                            // レイヤエンティティが見つかれば
                            if (collectLayer != null)
                            {
                                facility.LayerID = collectLayer.ID;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        #endregion // CreateRebroEntities

        #region XMpLantImport私的メソッド
        /// <summary>
        /// Writes mapped sizes from the CSV onto matching items. A size of -1 in the map means the
        /// item keeps its own size.
        /// </summary>
        private void SetPipingIDInfo(XMpLantItems items, PipingIDInfos pipingIDInfos)
        {
            if (pipingIDInfos != null) {
                foreach (XMpLantItem item in items.Values) {
                    if (pipingIDInfos.Infos.ContainsKey((uint)item.PipingInfoID)
                    && -1 != pipingIDInfos[(uint)item.PipingInfoID].Size) {
                        item.Size = pipingIDInfos[(uint)item.PipingInfoID].Size;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// テキストファイルからオルソ画像の情報を取り出す
        /// </summary>
        /// <param name="fileName">ファイルパス</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="normal">法線</param>
        /// <param name="imageDirection">image方向</param>
        /// <param name="width">ファイルの幅</param>
        /// <param name="height">ファイルの高さ</param>
        private bool GetImageData(string fileName, ref Point basePoint, ref Point normal, ref Point imageDirection, ref double width, ref double height)
        {
            string line;
            string tag;
            string val;
            bool bMete = false;
            bool bInch = false;
            bool baseV = false;
            StreamReader sr;
            //パスを変更する
            {
                // The sidecar text file has the same base name as the image with a .txt extension,
                // in the same folder.
                string a = System.IO.Path.GetFileNameWithoutExtension(fileName) + ".txt";

                string filepath = Path.GetDirectoryName(fileName) + @"\" + a;
                fileName = filepath;
            }

            Point p = new Point();

            //ファイルが存在するかどうか
            if (string.IsNullOrEmpty(fileName) == false)
            {
                if (File.Exists(fileName) == true)
                {
                    try
                    {
                        sr = new StreamReader(new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read), Encoding.GetEncoding("UTF-8"));
                        line = "";
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Lines without a colon are ignored. Each other line is split at the
                            // first colon into a tag and a value, both trimmed.
                            if (line.Contains(":") == false) continue;
                            tag = line.Substring(0, line.IndexOf(":")).Trim();
                            val = line.Substring(line.IndexOf(":") + 1).Trim();
                            bMete = false;
                            bInch = false;
                            // " mm" is removed first, so millimetre values stay unscaled. Any
                            // remaining "m" marks metres and is scaled by 1000, and "in" marks
                            // inches and is scaled by 25.4. For example, "1.5 m x 2 m" becomes
                            // "1.5, 2" with the metre flag set.
                            val = val.Replace(" mm", "");
                            if (val.Contains("m"))
                            {
                                val = val.Replace(" m", "");
                                bMete = true;
                            }
                            else if (val.Contains("in"))
                            {
                                val = val.Replace(" in", "");
                                bInch = true;
                            }
                            val = val.Replace(" x", ",");

                            if (tag == "Image Dimensions")
                            {
                                // Width is the number before the first comma and height the part
                                // after it. Both are converted to millimetres by the unit flag set
                                // for this line.
                                width = StringConvert.ToDouble(val.Substring(0, val.IndexOf(",")));
                                height = StringConvert.ToDouble(val.Substring(val.IndexOf(",") + 1));

                                if (bMete)
                                {
                                    width = width * 1000d;
                                    height = height * 1000d;
                                }
                                else if (bInch)
                                {
                                    width = width * 25.4;
                                    height = height * 25.4;
                                }
                            }
                            else if (tag == "Camera Position")
                            {
                                // Camera Position sets the base point, but a later or earlier
                                // Image Position replaces it once the whole file has been read.
                                Point point = Point.Parse(val);
                                basePoint = point;

                                if (bMete)
                                {
                                    basePoint = basePoint * 1000d;
                                }
                                else if (bInch)
                                {
                                    basePoint = basePoint * 25.4;
                                }
                            }
                            else if (tag == "Image Position")
                            {
                                p = Point.Parse(val);
                                if (bMete)
                                {
                                    p = p * 1000d;
                                }
                                else if (bInch)
                                {
                                    p = p * 25.4;
                                }
                                baseV = true;
                            }
                            else if (tag == "Image Direction")
                            {
                                Point point2 = Point.Parse(val);
                                imageDirection = point2;
                            }
                            else if (tag == "Camera Direction")
                            {
                                // The camera direction is reversed to give the image normal, so
                                // the image faces back toward the camera.
                                Point point3 = Point.Parse(val) * -1.0;
                                normal = point3;
                            }
                        }
                        sr.Close();
                        sr.Dispose();
                        sr = null;
                    }
                    catch (Exception)
                    {
                        GC.KeepAlive(this);
                        // A read or parse error on any line makes the whole image fail. Values
                        // read before the error are not used.
                        return false;
                    }

                    // image位置情報があったら代入する
                    if (baseV == true)
                    {
                        basePoint = p;
                    }

                    // 幅・高さ・法線が有効な時のみ成功
                    if (Calc.IsNearZero(width) == false && Calc.IsNearZero(height) == false && normal.IsEmpty() == false)
                    {
                        return true;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            return false;
        }
        #endregion // XMpLantImport私的メソッド

        #region [配管基準機能対応]

        #region GetSpiralDuctPipingIDInfos
        /// <summary>
        /// Collects the piping IDs whose mapped parts subset is a duct, for the duct filter in
        /// CorrectSize. A null map or one without duct entries gives an empty array.
        /// </summary>
        private int[] GetSpiralDuctPipingIDInfos(PipingIDInfos pipingIDInfos)
        {
            List<int> list = new List<int>();

            if (pipingIDInfos != null) {
                foreach (uint key in pipingIDInfos.Infos.Keys) {
                    var info = pipingIDInfos.Infos[key];
                    if (info != null) {
                        PartsSubSet subSet = this.FindEntity(info.SubSetID) as PartsSubSet;
                        if (subSet != null && subSet.IsDuct()) {
                            list.Add((int)info.ID);
                        }
                    }
                }
            }

            int[] filter = list.ToArray();
            GC.KeepAlive(this);
            return filter;
        }
        #endregion

        #region GetSpiralPartsSubsetID
        /// <summary>
        /// Chooses the subset for the spiral-duct size category, following the document's subset
        /// order. The result is null if the returned ID does not resolve to a PartsSubSet.
        /// </summary>
        private PartsSubSet GetSpiralPartsSubsetID()
        {
            var partsSubSetOrder = new ValleLia.Tools.PartsSubSetOrder();
            partsSubSetOrder.Load(this.DocumentSettings);

            uint spiralSubSetID = ValleLia.Entities.Facility.Container.GetSubsetToSizeCategory(this.FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "スパイラルダクト系", 1);
            GC.KeepAlive(this);
            return this.FindEntity(spiralSubSetID) as PartsSubSet;
        }
        #endregion
        #endregion // [配管基準機能対応]
    }
}
