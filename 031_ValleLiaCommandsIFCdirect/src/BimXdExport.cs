/*
 * Exports the current drawing to IFC files and uploads them to BIMXD. OnStart logs in through the
 * shared BimXdClient and shows BimXdDrawingInfoDialog so the user can choose the files. For each
 * chosen file it rewrites the inherited exportSettings and calls StartProcess, which fills a
 * settings clone from BIMXD.xml, copies the dialog's choices into exportSettings and saves the
 * file. GetExportEntities is the hook the base export reads entities through, and it follows the
 * selection OnStart set for the current file. Once every file has been written, a
 * BimXdStandbyDialog uploads them and the temporary folder holding them is deleted.
 */
namespace ValleLia.Commands.IFCdirect
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using Databases;
    using ValleLia.Forms;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using ValleLia.Web;
    using ValleLia.Web.BIMXD;

    /// <summary>
    /// Windows/xBIMXDへの出力コマンドクラス
    /// </summary>
    public class BimXdExport
        : Export
    {
        /// <summary>
        /// Created in OnStart and read again by SetExportSettings during each StartProcess call, so
        /// StartProcess depends on OnStart having set it first.
        /// </summary>
        private BimXdDrawingInfoDialog bimXdDrawingInfoDialog;
 
        /// <summary>
        /// <see cref="BimXdExport" />のコンストラクタ
        /// </summary>
        public BimXdExport()
            : base()
        {
        }

        /// <summary>
        /// コマンドの初期化。（現在スタックマネージャが機能していないのでなるべく軽い処理のみここで処理する）
        /// </summary>
        /// <param name="cmd">cmd[0]:コマンドレイヤー名、cmd[1]-:ファイル種</param>
        /// <param name="args">コマンド引数</param>
        ///<param name="selectEntity">初期選択エンティティ</param>
        /// <returns>コマンドの実行</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // アドイン無効時の処理はパレット表示から行う
            if (!ValleLia.Application.Info.BimXdAddin)
            {
                // Without the BIMXD add-in the command refuses to start: the error is shown and
                // false is returned instead of running the base initialisation.
                ValleLia.Application.Message.Error("アドインの追加を行ってください。");
                return false;
            }
            else
            {
                return base.OnInitialize(cmd, args, selectEntity);
            }
        }

        /// <summary>
        /// アップロード時のコマンド開始
        /// </summary>
        /// <remarks>
        /// ModalDialogが入っているのでコマンドスタックで実行してください
        /// </remarks>
        public override void OnStart()
        {
            // BIMXDダイアログの作成
            List<BimXdBaseFloorSettingDialog.Layout> layouts = this.GetLayouts();
            // The dialog receives the inherited drawing settings, the floor heights, the visible
            // layouts with their viewports, and this command.
            this.bimXdDrawingInfoDialog = new BimXdDrawingInfoDialog(this.Settings, this.FloorHeightSetting, layouts, this);

            // BIMXDアップロード時に使用するBimXdClient。使用したインスタンスはService.Managerに保持されているので使いまわす
            BimXdClient bimXdClient = ServiceManager.GetService<BimXdClient>(ValleLia.Application.Parameters);

            // If the login fails the command ends here, before the temporary folder is created, so
            // there is nothing to clean up.
            if (!BimXdDrawingInfoDialog.BimXdClientLogin(bimXdClient, false))
            {
                this.CommandEnd();
                return;
            }

            // アップロードするファイルの一時保存ディレクトリパス
            string saveFileDir = ValleLia.Application.Temporary.CreateFolder();
            // Before it is shown, the dialog is set up for IFC upload and given the logged-in
            // client and the temporary folder.
            this.bimXdDrawingInfoDialog.AcquireParameters();
            this.bimXdDrawingInfoDialog.BimXdExecutionType = BimXdDrawingInfoDialog.ExecutionType.UploadIFC;
            this.bimXdDrawingInfoDialog.BimXdClient = bimXdClient;
            this.bimXdDrawingInfoDialog.SaveDir = saveFileDir; // エクスポート時は保存先指定はしない

            // Any result other than OK abandons the export, and the temporary folder just created
            // is deleted before the command ends.
            if (ValleLia.Application.ModalDialog.Show(this.bimXdDrawingInfoDialog, "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog") != System.Windows.Forms.DialogResult.OK)
            {
                ValleLia.Application.Temporary.DeleteFolder(saveFileDir);
                this.CommandEnd();
                return;
            }

            this.bimXdDrawingInfoDialog.UpdateParameters();

            // Each entry describes one IFC file to write: its path, the file ID it is uploaded
            // under, and either a floor list or a viewport ID. Paths and IDs are collected in
            // parallel lists, so index i of each list belongs to the same file.
            List<BimXdDrawingInfoDialog.UploadFileData> uploadFileDatas = this.bimXdDrawingInfoDialog.GetUploadFileData();
            List<string> uploadFilePaths = new List<string>(); // アップロードファイルパスのリスト
            List<string> uploadFileIDs = new List<string>(); // アップロードファルIDのリスト

            // Files are written one at a time through the same exportSettings object, and the
            // empty-file flags are reset at the start of each pass.
            for (int index = 0; index < uploadFileDatas.Count; index++)
            {
                //フラグ初期化処理
                this.AllowEmptyFile = false;
                this.ShowEmptyFileMessage = false;

                string filePath = uploadFileDatas[index].FilePath;
                this.exportSettings.FileName = filePath;
                // Both selections are reset before each file, so a floor list or viewport from the
                // previous file cannot carry over into this one.
                this.exportSettings.SelectFloorNames.Clear();
                this.exportSettings.SelectViewport = null;

                // A floor selection exports the listed floors. Otherwise the file is tied to one
                // viewport, looked up by its ID in the drawing's viewports.
                if (uploadFileDatas[index].IsSelectFloor)
                {
                    this.exportSettings.SelectType = ExportSettings.SelectTypes.Floor;
                    List<string> floorNameList = uploadFileDatas[index].FloorNameList;
                    this.exportSettings.SelectFloorNames.AddRange(floorNameList);
                }
                else
                {
                    this.exportSettings.SelectType = ExportSettings.SelectTypes.Viewport;
                    uint vpId = uploadFileDatas[index].ViewportID;
                    ValleLia.Drawing.Viewport viewport = this.Viewports[vpId];
                    this.exportSettings.SelectViewport = viewport;
                }

                // StartProcess is called with false so the command stays alive for the next file.
                // A failure empties both lists and stops the loop, so a partial set is never
                // uploaded: with three files where the second fails, nothing is uploaded and the
                // error below is shown instead.
                if (this.StartProcess(false) == false)
                {
                    uploadFilePaths.Clear();
                    uploadFileIDs.Clear();
                    break;
                }

                uploadFilePaths.Add(uploadFileDatas[index].FilePath);
                uploadFileIDs.Add(uploadFileDatas[index].FileID);
            }

            // The lists are non-empty only when at least one file was requested and every file was
            // saved. An empty selection from the dialog also ends in the error message.
            if (uploadFilePaths.Count > 0)
            {
                BimXdStandbyDialog bimXdStandbyDialog = new BimXdStandbyDialog();
                bimXdStandbyDialog.BimXdExecutionType = BimXdDrawingInfoDialog.ExecutionType.UploadIFC;
                bimXdStandbyDialog.BimXdClient = this.bimXdDrawingInfoDialog.BimXdClient;
                bimXdStandbyDialog.UploadFilePaths = uploadFilePaths.ToArray();
                bimXdStandbyDialog.UploadFileIDs = uploadFileIDs.ToArray();
                // Success is announced only on OK, because the standby dialog reports cancellation
                // and failures itself.
                if (ValleLia.Application.ModalDialog.Show(bimXdStandbyDialog) == System.Windows.Forms.DialogResult.OK)
                {
                    ValleLia.Application.MessageBox.ShowInformation("ファイルのアップロードが完了しました。");
                }
            }
            else
            {
                ValleLia.Application.MessageBox.ShowError("保存する要素が存在しません。\n処理を中止しました。");
            }

            // Reached on both branches, so the written IFC files are removed whether or not the
            // upload succeeded.
            ValleLia.Application.Temporary.DeleteFolder(saveFileDir);
            this.SetDirty();
            this.CommandEnd();
        }

        /// <summary>
        /// エクスポート
        /// </summary>
        /// <param name="isCommandEnd">処理を行うコマンドの終了</param>
        /// <returns>判定</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected override bool StartProcess([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isCommandEnd)
        {
            // The export values are assembled on the clone returned by Settings.Clone().
            // OverrideExportSettings fills the clone from BIMXD.xml, and SetExportSettings then
            // reads from it.
            SettingsProvider settingsProvider = ValleLia.Application.Settings.Clone();
            this.OverrideExportSettings(settingsProvider);
            this.SetExportSettings(settingsProvider);

            // ファイルの出力
            bool isOk = this.SaveFile(this.exportSettings.FileName);

            // ファイルが存在しない場合にも図面の読み込み処理が終了するので
            // SaveFile()関数の中でCancelUpdateEntities()関数を呼び出さなくていいようにした。
            this.CancelUpdateEntities();

            // OnStart passes false here, which leaves CommandEnd to OnStart once all files are
            // written.
            if (isCommandEnd)
            {
                this.CommandEnd();
            }

            return isOk;
        }

        /// <summary>
        /// 出力する要素を取得
        /// </summary>
        /// <returns>出力する要素のリスト。</returns>
        protected override List<DbEntities> GetExportEntities()
        {
            // The result holds one entity collection per database: the current drawing first, then
            // one per external reference when EnableExternal is set. With two external references
            // the list has three entries.
            List<DbEntities> entitiesList = new List<DbEntities>();

            ExportSettings settings = this.exportSettings;
            // A viewport selection gathers the entities of the viewport OnStart stored for the
            // current file. Otherwise FindEntities is used.
            if (settings.SelectType == ExportSettings.SelectTypes.Viewport)
            {
                // ビューポート設定
                ValleLia.Drawing.Viewport viewport = settings.SelectViewport;
                entitiesList.Add(this.FindViewportEntitiesNotUseDrawEntities(this.Database, viewport));
            }
            else
            {
                entitiesList.Add(this.FindEntities());
            }

            // 外部参照を含む場合
            if (this.exportSettings.EnableExternal)
            {
                // Each external database is searched with the same selection type and viewport as
                // the main drawing.
                foreach (ValleLia.Databases.ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
                {
                    var externalSettings = this.exportSettings;
                    if (externalSettings.SelectType == ExportSettings.SelectTypes.Viewport)
                    {
                        entitiesList.Add(this.FindViewportEntitiesNotUseDrawEntities(item.Database, externalSettings.SelectViewport));
                    }
                    else
                    {
                        entitiesList.Add(item.Database.FindEntities());
                    }
                }
            }

            return entitiesList;
        }

        /// <summary>
        /// Export Setting Override
        /// </summary>
        /// <param name="settingsProvider">設定</param>
        private void OverrideExportSettings(ValleLia.Tools.SettingsProvider settingsProvider)
        {
            // Values are read from BIMXD.xml in the local data directory. The path is formed by
            // plain concatenation, with no separator inserted.
            string fileName = "BIMXD.xml";
            string bimxdFile = ValleLia.Application.Directories.LocalDataFiles + fileName;
            SettingsProvider setProvider = new SettingsProvider();
            // If the file cannot be loaded, the clone is left as it was and SetExportSettings
            // falls back to the clone's own values or its defaults.
            if (!setProvider.Load(bimxdFile))
            {
                // 読み込み失敗
                return;
            }

            string psetVersionKey = "Cmd.IFCdirect.BimXdExport.DefaultExportSettings.PsetVersion";
            // Each key is copied from the file into the clone, with a default used when the file
            // lacks it. These defaults (1.3, Ifc2x3, true, 3, true, false) match those in
            // SetExportSettings, so a missing key gives the same value on either path.
            settingsProvider.set_Double(psetVersionKey, setProvider.GetDouble(psetVersionKey, 1.3));

            string schemaVersionKey = "Cmd.IFCdirect.BimXdExport.DefaultExportSettings.IFCSchemaVersion";
            settingsProvider.SetValue(schemaVersionKey, setProvider.GetEnum(schemaVersionKey, IfcSchemaVersionInfo.Versions.Ifc2x3));

            string enableColorKey = "Cmd.IFCdirect.BimXdExport.DefaultExportSettings.EnableCGColor";
            settingsProvider.set_Boolean(enableColorKey, setProvider.GetBoolean(enableColorKey, true));

            string divideLevelKey = "Cmd.IFCdirect.BimXdExport.DefaultExportSettings.DivideLevel";
            settingsProvider.set_Int32(divideLevelKey, setProvider.GetInt32(divideLevelKey, 3));

            string sweptTypeKey = "Cmd.IFCdirect.BimXdExport.DefaultExportSettings.ShapeTypeSwept";
            settingsProvider.set_Boolean(sweptTypeKey, setProvider.GetBoolean(sweptTypeKey, true));

            string strTypeKey = "Cmd.IFCdirect.BimXdExport.DefaultExportSettings.StringTypeSJis";
            settingsProvider.set_Boolean(strTypeKey, setProvider.GetBoolean(strTypeKey, false));
        }

        /// <summary>
        /// Setの設定
        /// </summary>
        /// <param name="settingsProvider">設定</param>
        private void SetExportSettings(ValleLia.Tools.SettingsProvider settingsProvider)
        {
            // 出力カテゴリー選択
            this.exportSettings.EnableExternal = this.bimXdDrawingInfoDialog.EnableExternal;
            // The category switches come straight from the dialog, so every file in one upload
            // gets the same categories.
            this.exportSettings.EnablePipe = this.bimXdDrawingInfoDialog.EnablePipe;
            this.exportSettings.EnableDuct = this.bimXdDrawingInfoDialog.EnableDuct;
            this.exportSettings.EnableDiffuser = this.bimXdDrawingInfoDialog.EnableDiffuser;
            this.exportSettings.EnableElectric = this.bimXdDrawingInfoDialog.EnableElectric;
            this.exportSettings.EnableMachine = this.bimXdDrawingInfoDialog.EnableMachine;
            this.exportSettings.EnableArchitecture = this.bimXdDrawingInfoDialog.EnableArchitecture;
            this.exportSettings.EnableSleeve = this.bimXdDrawingInfoDialog.EnableSleeve;
            this.exportSettings.EnableSteel = this.bimXdDrawingInfoDialog.EnableSteel;
            this.exportSettings.Enable3DGeneral = this.bimXdDrawingInfoDialog.Enable3DGeneral;
            this.exportSettings.EnableSpace = this.bimXdDrawingInfoDialog.EnableSpace;
            this.exportSettings.EnableFireCompartment = this.bimXdDrawingInfoDialog.EnableFireCompartment;

            // Export Setting設定
            this.exportSettings.PsetVersion = settingsProvider.GetDouble("Cmd.IFCdirect.BimXdExport.DefaultExportSettings.PsetVersion", 1.3);
            // The format values come from the settings clone, which OverrideExportSettings has
            // just filled from BIMXD.xml when the file loaded.
            this.exportSettings.IFCSchemaVersion = settingsProvider.GetEnum("Cmd.IFCdirect.BimXdExport.DefaultExportSettings.IFCSchemaVersion", IfcSchemaVersionInfo.Versions.Ifc2x3);
            this.exportSettings.EnableCGColor = settingsProvider.GetBoolean("Cmd.IFCdirect.BimXdExport.DefaultExportSettings.EnableCGColor", true);
            this.exportSettings.DivideLevel = settingsProvider.GetInt32("Cmd.IFCdirect.BimXdExport.DefaultExportSettings.DivideLevel", 3);
            this.exportSettings.ShapeTypeSwept = settingsProvider.GetBoolean("Cmd.IFCdirect.BimXdExport.DefaultExportSettings.ShapeTypeSwept", true);
            this.exportSettings.StringTypeSJis = settingsProvider.GetBoolean("Cmd.IFCdirect.BimXdExport.DefaultExportSettings.StringTypeSJis", false);
            
            // BIMXD用出力設定（ダイアログから取得）
            this.exportSettings.PsetSettings = this.bimXdDrawingInfoDialog.ExportSettingsPset;
        }
            
        /// <summary>
        /// 図面のレイアウト情報の取得
        /// </summary>
        /// <returns>図面のレイアウト情報</returns>
        private List<BimXdBaseFloorSettingDialog.Layout> GetLayouts()
        {
            // Builds the layout and viewport tree shown in BimXdDrawingInfoDialog, following the
            // drawing's tab order.
            List<BimXdBaseFloorSettingDialog.Layout> list = new List<BimXdBaseFloorSettingDialog.Layout>();

            foreach (uint id in this.LayoutOrder)
            {
                ValleLia.Drawing.Layout layout = this.Layouts[id];
                if (layout == null)
                {
                    continue;
                }

                // Missing layouts, hidden tabs and viewport-bar layouts are left out of the list.
                if (layout.TabHide || layout.IsViewportBar)
                {
                    continue;
                }

                BimXdBaseFloorSettingDialog.Layout floor = new BimXdBaseFloorSettingDialog.Layout();
                floor.ID = layout.ID;
                floor.Name = layout.Name;
                floor.TabGroupText = layout.TabGroupText;
                floor.TabColor = layout.TabColor;

                // Viewports are walked from the end, so a ViewportList of A, B, C appears as C, B,
                // A. Null entries are skipped.
                for (int j = layout.ViewportList.Count - 1; j >= 0; j--)
                {
                    ValleLia.Drawing.Viewport viewport = layout.ViewportList[j];
                    if (viewport != null)
                    {
                        BimXdBaseFloorSettingDialog.Viewport vp = new BimXdBaseFloorSettingDialog.Viewport();
                        vp.ID = viewport.ID;
                        vp.Name = viewport.Name;

                        floor.Viewports.Add(vp);
                    }
                }

                list.Add(floor);
            }

            return list;
        }

    }
}
