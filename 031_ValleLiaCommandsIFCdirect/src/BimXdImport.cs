/*
 * Imports BIMXD data into the drawing. After the add-in check and a login through the shared
 * BimXdClient, OnStart shows BimXdDrawingInfoDialog in CSV-download mode. An OK result downloads a
 * file through BimXdStandbyDialog. Any result other than OK or Cancel instead registers a BIMXD
 * report address as an external property, by sending a command string to the document. GetLayouts
 * supplies the dialog with the visible layouts and their viewports.
 */
namespace ValleLia.Commands.IFCdirect
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using Databases;
    using ValleLia.Commands;
    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using ValleLia.Web;
    using ValleLia.Web.BIMXD;

    /// <summary>
    /// Windows/xBIMXDからの取り込みコマンドクラス
    /// </summary>
    public class BimXdImport
        : Command
    {
        /// <summary>
        /// <see cref="BimXdImport" />のコンストラクタ
        /// </summary>
        public BimXdImport()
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
                // Unlike the export command, success returns true directly instead of calling the
                // base initialisation.
                ValleLia.Application.Message.Error("アドインの追加を行ってください。");
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// コマンドの処理を開始する
        /// </summary>
        public override void OnStart()
        {
            // BIMXDダイアログの作成
            List<BimXdBaseFloorSettingDialog.Layout> layouts = this.GetLayouts();
            // The settings and floor heights are taken from this.Database, not from inherited
            // members.
            BimXdDrawingInfoDialog bimXdDrawingInfoDialog = new BimXdDrawingInfoDialog(this.Database.Settings, this.Database.FloorHeightSetting, layouts, this);

            // BIMXDダウンロード時に使用するBimXdClient。使用したインスタンスはService.Managerに保持されているので使いまわす
            BimXdClient bimXdClient = ServiceManager.GetService<BimXdClient>(ValleLia.Application.Parameters);

            // A failed login ends the command before the dialog is shown.
            if (!BimXdDrawingInfoDialog.BimXdClientLogin(bimXdClient, false))
            {
                this.CommandEnd();
                return;
            }

            bimXdDrawingInfoDialog.AcquireParameters();
            bimXdDrawingInfoDialog.BimXdExecutionType = BimXdDrawingInfoDialog.ExecutionType.DownloadCSV;
            bimXdDrawingInfoDialog.BimXdClient = bimXdClient;
            
            // BIMXDダイアログの表示
            DialogResult result = ValleLia.Application.ModalDialog.Show(bimXdDrawingInfoDialog, "Cmd.IFCdirect.BimXdImport.BimXdDrawingInfoDialog");
            // Only Cancel aborts here. UpdateParameters runs for every other result.
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                // キャンセルボタンが押された場合はとりやめ
                this.CommandEnd();
                return;
            }

            bimXdDrawingInfoDialog.UpdateParameters();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The standby dialog downloads into the folder and file name chosen in the dialog,
                // using the selected building code and flow ID. The command then ends whatever the
                // standby result is.
                BimXdStandbyDialog bimXdStandbyDialog = new BimXdStandbyDialog();
                bimXdStandbyDialog.BimXdExecutionType = BimXdDrawingInfoDialog.ExecutionType.DownloadCSV;
                bimXdStandbyDialog.BimXdClient = bimXdDrawingInfoDialog.BimXdClient;
                bimXdStandbyDialog.BuildingCode = bimXdDrawingInfoDialog.SelectedBuildingCode;
                bimXdStandbyDialog.BuildingFlowId = bimXdDrawingInfoDialog.SelectedBuildingFlowId;
                bimXdStandbyDialog.SaveDir = bimXdDrawingInfoDialog.SaveDir;
                bimXdStandbyDialog.SaveFileName = bimXdDrawingInfoDialog.SaveFileName;
                ValleLia.Application.ModalDialog.Show(bimXdStandbyDialog);

                // コマンド終了
                this.CommandEnd();
            }
            else
            {
                // BIMXD ダイアログで確定
                string bimxd = "(BIMXD)"; // 後ろにつける文字列

                // 置換対象の文字列
                string fileName = ".";
                // Dots and vertical bars are stripped from the selected flow name and the suffix
                // is appended, so 'A.B|C' becomes 'ABC(BIMXD)'. Removing the bars keeps the name
                // from adding extra '|' separators to the command string built below.
                string nullstr = "";
                string tubeString = "|";

                // フォルダ名(コマンドファイルに設定)
                string linkTime = bimXdDrawingInfoDialog.SelectedBuildingFlowName.Replace(fileName, nullstr).Replace(tubeString, nullstr) + bimxd;
                // The report address combines the client's request URL with the selected building
                // code and flow ID as query parameters.
                string filePath = string.Format("{0}forge/api/v1/materials/reports/rebro?buildingCode={1}&buildingFlowId={2}", bimXdClient.GetRequestUrl(), bimXdDrawingInfoDialog.SelectedBuildingCode, bimXdDrawingInfoDialog.SelectedBuildingFlowId);

                // コマンドファイルの設定
                fileName = "|";
                // Because the variables are reused, the command sent is
                // 'Cmd.Drawing.ExternalProperty|' followed by the name, '|', and the report
                // address.
                bimxd = "Cmd.Drawing.ExternalProperty|";
                ((ValleLia.Drawing.Document)this.Document).OnCommand(bimxd + linkTime + fileName + filePath);
            }
        }

        /// <summary>
        /// 図面のレイアウト情報の取得
        /// </summary>
        /// <returns>図面のレイアウト情報</returns>
        private List<BimXdBaseFloorSettingDialog.Layout> GetLayouts()
        {
            List<BimXdBaseFloorSettingDialog.Layout> list = new List<BimXdBaseFloorSettingDialog.Layout>();

            // Layouts are listed in tab order. Missing layouts, hidden tabs and viewport-bar
            // layouts are skipped.
            foreach (uint id in this.LayoutOrder)
            {
                ValleLia.Drawing.Layout layout = this.Layouts[id];
                if (layout == null)
                {
                    continue;
                }

                if (layout.TabHide || layout.IsViewportBar)
                {
                    continue;
                }

                BimXdBaseFloorSettingDialog.Layout floor = new BimXdBaseFloorSettingDialog.Layout();
                floor.ID = layout.ID;
                floor.Name = layout.Name;
                floor.TabGroupText = layout.TabGroupText;
                floor.TabColor = layout.TabColor;

                // Viewports are added last to first, so A, B, C is listed as C, B, A. Null entries
                // are skipped.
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
