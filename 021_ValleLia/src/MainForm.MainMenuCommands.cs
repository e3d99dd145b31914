/*
 * Routes main-menu command ids to per-command handlers, and also answers each item's enabled state
 * and drop-down requests. The dispatcher, the status method and the drop-down method each compare
 * the second part of the id against fixed names and pass cmd and args through unchanged; some
 * handlers also read a third part as a sub-mode. The file handlers here collect OpenDocumentInfo
 * entries or cloud file picks and hand them to the form's open and restore routines. The settings
 * handlers edit Application.Settings or Application.Parameters through a modal dialog.
 * Startup-only Idle variants queue or open documents without showing a file dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Windows.Forms;
using ValleLia.Commands.DWGdirect;
using ValleLia.Commands.Drawing;
using ValleLia.Commands.Fabricate;
using ValleLia.Commands.Facility;
using ValleLia.Commands.IFCdirect;
using ValleLia.Commands.JWWdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms.DockingBar;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web.CloudStorage;
using SpreadsheetGear;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia
{
	/// <summary>
	/// メインフォームの機能を定義する。
	/// </summary>
	public partial class MainForm : ValleLia.Tools.MainForm, IChildFormContainer
	{
		#region メインコマンド処理

		/// <summary>
		/// メインメニューのコマンド処理
		/// </summary>
		private void OnMainCommand(string[] cmd, string[] args)
		{
			// Commands are valvavan-separated ids. cmd[1] picks the handler and some handlers read
			// cmd[2] as a sub-mode. Ids with fewer than two parts, or with no matching name, are
			// ignored.
			if (cmd.Length >= 2) {
				if (cmd[1] == "NewDocument") {
					OnNewDocument(cmd, args);
				} else if (cmd[1] == "OpenDocument") {
					OnOpenDocument(cmd, args);
				} else if (cmd[1] == "OpenCloudDocument") {
					OnOpenCloudDocument(cmd, args);
				} else if (cmd[1] == "Settings") {
					OnSettings(cmd, args);
				} else if (cmd[1] == "Parameters") {
					OnParameters(cmd, args);
				} else if (cmd[1] == "LocalSettings") {
					OnLocalSettings(cmd, args);
				} else if (cmd[1] == "ViewportBarSettings") {
					OnViewportBarSettings(cmd, args);

				} else if (cmd[1] == "LayoutMdi") {
					OnLayoutMdi(cmd, args);
				} else if (cmd[1] == "FloatingMdi") {
					OnFloatingMdi(cmd, args);
				} else if (cmd[1] == "ShadingForm") {
					OnShadingForm(cmd, args);
				} else if (cmd[1] == "ShortcutBar") {
					OnShortcutBar(cmd, args);

				} else if (cmd[1] == "PropertyBar") {
					OnPropertyBar(cmd, args);
				} else if (cmd[1] == "LayerBar") {
					OnLayerBar(cmd, args);
				} else if (cmd[1] == "DocInfoPropertyBar") {
					OnDocInfoPropertyBar(cmd, args);
				} else if (cmd[1] == "ViewportBar") {
					OnViewportBar(cmd, args);
				} else if (cmd[1] == "InterferenceBar") {
					OnInterferenceBar(cmd, args);
				} else if (cmd[1] == "SimulationBar") {
					OnSimulationBar(cmd, args);
				} else if (cmd[1] == "PartsSearchBar") {
					OnPartsSearchBar(cmd, args);
				} else if (cmd[1] == "ZoomBar") {
					OnZoomBar(cmd, args);
				} else if (cmd[1] == "EntityTreeBar") {
					OnEntityTreeBar(cmd, args);
				}

				else if (cmd[1] == "DebugBar") {
					OnDebugBar(cmd, args);
				} else if (cmd[1] == "HvacMeasureBar") {
					OnHvacMeasureBar(cmd, args);
				} else if (cmd[1] == "MarkerBar") {
					OnMarkerBar(cmd, args);
				} else if (cmd[1] == "ProgressManagementBar") {
					OnProgressManagementBar(cmd, args);
				} else if (cmd[1] == "RoomSpecificationBar") {
					OnRoomSpecificationBar(cmd, args);
				} else if (cmd[1] == "SmokeExhaustAreaBar") {
					OnSmokeExhaustAreaBar(cmd, args);
				} else if (cmd[1] == "ShowSmokeExhaustAreaBar") {
					OnShowSmokeExhaustAreaBar(cmd, args);
				} else if (cmd[1] == "MessageBar") {
					OnMessageBar(cmd, args);

				} else if (cmd[1] == "ShowShadingPosition") {
					OnShowShadingPosition(cmd, args);
				} else if (cmd[1] == "DrawWidth") {
					OnDrawWidth(cmd, args);
				} else if (cmd[1] == "BasepointDisplay") {
					OnBasepointDisplay(cmd, args);
				} else if (cmd[1] == "ShowClipHideEntity") {
					OnShowClipHideEntity(cmd, args);
				} else if (cmd[1] == "MeasureRubber") {
					OnMeasureRubber(cmd, args);
				} else if (cmd[1] == "SelectGroup") {
					// SelectGroup has no local handler: it is forwarded as the ordinary command id
					// Cmd.Operation.ChangeSelectGroup, and OnMainCommandStatus forwards the same
					// id for its state, so both behavior and state live with that command.
					OnCommand("Cmd.Operation.ChangeSelectGroup");

				} else if (cmd[1] == "Version") {
					OnVersion(cmd, args);
				} else if (cmd[1] == "Help") {
					OnHelp(cmd, args);

				} else if (cmd[1] == "PlanMode") {
					OnPlanMode(cmd, args);

				} else if (cmd[1] == "Ribbon") {
					OnRibbon(cmd, args);
				} else if (cmd[1] == "QuickAccessToolBar") {
					OnQuickAccessToolBar(cmd, args);
				} else if (cmd[1] == "FloatingQuickAccessToolBar") {
					OnFloatingQuickAccessToolBar(cmd, args);

				} else if (cmd[1] == "ClearCloudStorageCache") {
					OnClearCloudStorageCache(cmd, args);

				} else if (cmd[1] == "Exception") {
					OnException(cmd, args);

				} else if (cmd[1] == "Close") {
					// フォームを閉じる
					Close();

				} else if (cmd[1] == "PrintMultipleProcessing") {
					OnPrintMultipleProcessing(cmd, args);
				} else if (cmd[1] == "ExportDXFMultipleProcessing") {
					OnExportDXFMultipleProcessing(cmd, args);
				} else if (cmd[1] == "ExportDWGMultipleProcessing") {
					OnExportDWGMultipleProcessing(cmd, args);
				} else if (cmd[1] == "ExportJWWMultipleProcessing") {
					OnExportJWWMultipleProcessing(cmd, args);
				} else if (cmd[1] == "ExportPDFMultipleProcessing") {
					OnExportPDFMultipleProcessing(cmd, args);
				} else if (cmd[1] == "AddinSetting") {
					OnAddinSetting(cmd, args);
				} else if (cmd[1] == "UserInfo") {
					OnUserInfo(cmd, args);
				} else if (cmd[1] == "BIMcloudLogin") {
					OnBIMcloudLogin(cmd, args);
				} else if (cmd[1] == "BIMcloudDisplayBrowser") {
					OnBIMcloudDisplayBrowser(cmd, args);
				} else if (cmd[1] == "BIMcloudOpenIFC") {
					OnBIMcloudOpenIFC(cmd, args);
				} else if (cmd[1] == "BimXdLogin") {
					OnBimXdLogin(cmd, args);
				} else if (cmd[1] == "BimXdLogout") {
					OnBimXdLogout(cmd, args);
				} else if (cmd[1] == "CatendaHubBar") {
					OnCatendaHubBar(cmd, args);
				} else if (cmd[1] == "CatendaHubOpenIFC") {
					OnCatendaHubOpenIFC(cmd, args);
				} else if (cmd[1] == "CatendaHubWeb") {
					OnCatendaHubWeb(cmd, args);
				} else if (cmd[1] == "CatendaHubLogin") {
					OnCatendaHubLogin(cmd, args);
				} else if (cmd[1] == "CatendaHubLogout") {
					OnCatendaHubLogout(cmd, args);
				} else if (cmd[1] == "CloudStorageLogin") {
					OnCloudStorageLogin(cmd, args);
				} else if (cmd[1] == "CloudStorageLogout") {
					OnCloudStorageLogout(cmd, args);
				} else if (cmd[1] == "QrespoBrowse") {
					OnQrespoBrowse(cmd, args);

				} else if (cmd[1] == "Debug" && 3 <= cmd.Length) {
					// Debug ids need a third part naming the tool. A two-part Debug id fails the
					// length test and then matches no other branch, so it does nothing.
					if (cmd[2] == "FlagSet") {
						OnDebugSettings(cmd, args);
					} else if (cmd[2] == "Command") {
						OnDebugCommand(cmd, args);
					} else if (cmd[2] == "MemoryInfo") {
						OnDebugMemoryInfo(cmd, args);
					} else if (cmd[2] == "IFCFileEdit") {
						OnDebugIFCFileEdit(cmd, args);
					}
				}
			}
		}

		/// <summary>
		/// メインメニューのコマンド状態設定
		/// </summary>
		private void OnMainCommandStatus(string[] cmd, string[] args, CommandStatus status)
		{
			// Mirrors the OnMainCommand chain so an item's state comes from the same name that
			// runs it. Ids with fewer than two parts, or with a name that has no branch here,
			// leave status as the caller passed it.
			if (cmd.Length >= 2) {
				if (cmd[1] == "NewDocument") {
					OnNewDocumentStatus(cmd, args, status);
				} else if (cmd[1] == "OpenDocument") {
					OnOpenDocumentStatus(cmd, args, status);
				} else if (cmd[1] == "OpenCloudDocument") {
					OnOpenCloudDocumentStatus(cmd, args, status);
				} else if (cmd[1] == "Settings") {
					OnSettingsStatus(cmd, args, status);
				} else if (cmd[1] == "Parameters") {
					OnParametersStatus(cmd, args, status);
				} else if (cmd[1] == "LocalSettings") {
					OnLocalSettingsStatus(cmd, args, status);
				} else if (cmd[1] == "ViewportBarSettings") {
					OnViewportBarSettingsStatus(cmd, args, status);

				} else if (cmd[1] == "LayoutMdi") {
					OnLayoutMdiStatus(cmd, args, status);
				} else if (cmd[1] == "FloatingMdi") {
					OnFloatingMdiStatus(cmd, args, status);
				} else if (cmd[1] == "ShadingForm") {
					OnShadingFormStatus(cmd, args, status);
				} else if (cmd[1] == "ShortcutBar") {
					OnShortcutBarStatus(cmd, args, status);
				} else if (cmd[1] == "PropertyBar") {
					OnPropertyBarStatus(cmd, args, status);
				} else if (cmd[1] == "LayerBar") {
					OnLayerBarStatus(cmd, args, status);
				} else if (cmd[1] == "DebugBar") {
					OnDebugBarStatus(cmd, args, status);
				} else if (cmd[1] == "DocInfoPropertyBar") {
					OnDocInfoPropertyBarStatus(cmd, args, status);
				} else if (cmd[1] == "ViewportBar") {
					OnViewportBarStatus(cmd, args, status);
				} else if (cmd[1] == "InterferenceBar") {
					OnInterferenceBarStatus(cmd, args, status);
				} else if (cmd[1] == "SimulationBar") {
					OnSimulationBarStatus(cmd, args, status);
				} else if (cmd[1] == "PartsSearchBar") {
					OnPartsSearchBarStatus(cmd, args, status);
				} else if (cmd[1] == "ZoomBar") {
					OnZoomBarStatus(cmd, args, status);
				} else if (cmd[1] == "EntityTreeBar") {
					OnEntityTreeBarStatus(cmd, args, status);

				} else if (cmd[1] == "HvacMeasureBar") {
					OnHvacMeasureBarStatus(cmd, args, status);
				} else if (cmd[1] == "MarkerBar") {
					OnMarkerBarStatus(cmd, args, status);
				} else if (cmd[1] == "ProgressManagementBar") {
					OnProgressManagementBarStatus(cmd, args, status);
				} else if (cmd[1] == "RoomSpecificationBar") {
					OnRoomSpecificationBarStatus(cmd, args, status);
				} else if (cmd[1] == "SmokeExhaustAreaBar") {
					OnSmokeExhaustAreaBarStatus(cmd, args, status);
				} else if (cmd[1] == "MessageBar") {
					OnMessageBarStatus(cmd, args, status);

				} else if (cmd[1] == "ShowShadingPosition") {
					OnShowShadingPositionStatus(cmd, args, status);
				} else if (cmd[1] == "DrawWidth") {
					OnDrawWidthStatus(cmd, args, status);
				} else if (cmd[1] == "BasepointDisplay") {
					OnBasepointDisplayStatus(cmd, args, status);
				} else if (cmd[1] == "ShowClipHideEntity") {
					OnShowClipHideEntityStatus(cmd, args, status);
				} else if (cmd[1] == "MeasureRubber") {
					OnMeasureRubberStatus(cmd, args, status);
				} else if (cmd[1] == "SelectGroup") {
					OnCommandStatus("Cmd.Operation.ChangeSelectGroup", status);

				} else if (cmd[1] == "Version") {
					OnVersionStatus(cmd, args, status);
				} else if (cmd[1] == "Help") {
					OnHelpStatus(cmd, args, status);
				} else if (cmd[1] == "PlanMode") {
					OnPlanModeStatus(cmd, args, status);

				} else if (cmd[1] == "Ribbon") {
					OnRibbonStatus(cmd, args, status);
				} else if (cmd[1] == "QuickAccessToolBar") {
					OnQuickAccessToolBarStatus(cmd, args, status);
				} else if (cmd[1] == "FloatingQuickAccessToolBar") {
					OnFloatingQuickAccessToolBarStatus(cmd, args, status);

				} else if (cmd[1] == "ClearCloudStorageCache") {
					OnClearCloudStorageCacheStatus(cmd, args, status);

				} else if (cmd[1] == "Exception") {
					OnExceptionStatus(cmd, args, status);

				} else if (cmd[1] == "Close") {
					// フォームを閉じる
					status.Enabled = true;

				} else if (cmd[1] == "PrintMultipleProcessing") {
					OnPrintMultipleProcessingStatus(cmd, args, status);
				} else if (cmd[1] == "ExportDXFMultipleProcessing") {
					OnExportDXFMultipleProcessingStatus(cmd, args, status);
				} else if (cmd[1] == "ExportDWGMultipleProcessing") {
					OnExportDWGMultipleProcessingStatus(cmd, args, status);
				} else if (cmd[1] == "ExportJWWMultipleProcessing") {
					OnExportJWWMultipleProcessingStatus(cmd, args, status);
				} else if (cmd[1] == "ExportPDFMultipleProcessing") {
					OnExportPDFMultipleProcessingStatus(cmd, args, status);
				} else if (cmd[1] == "AddinSetting") {
					OnAddinSettingStatus(cmd, args, status);
				} else if (cmd[1] == "UserInfo") {
					OnUserInfoStatus(cmd, args, status);
				} else if (cmd[1] == "BIMcloudLogin") {
					OnBIMcloudLoginStatus(cmd, args, status);
				} else if (cmd[1] == "BIMcloudDisplayBrowser") {
					OnBIMcloudDisplayBrowserStatus(cmd, args, status);
				} else if (cmd[1] == "BIMcloudOpenIFC") {
					OnBIMcloudOpenIFCStatus(cmd, args, status);
				} else if (cmd[1] == "BimXdLogin") {
					OnBimXdLoginStatus(cmd, args, status);
				} else if (cmd[1] == "BimXdLogout") {
					OnBimXdLogoutStatus(cmd, args, status);
				} else if (cmd[1] == "CatendaHubBar") {
					OnCatendaHubBarStatus(cmd, args, status);
				} else if (cmd[1] == "CatendaHubOpenIFC") {
					OnCatendaHubOpenIFCStatus(cmd, args, status);
				} else if (cmd[1] == "CatendaHubWeb") {
					OnCatendaHubWebStatus(cmd, args, status);
				} else if (cmd[1] == "CatendaHubLogin") {
					OnCatendaHubLoginStatus(cmd, args, status);
				} else if (cmd[1] == "CatendaHubLogout") {
					OnCatendaHubLogoutStatus(cmd, args, status);
				} else if (cmd[1] == "CloudStorageLogin") {
					OnCloudStorageLoginStatus(cmd, args, status);
				} else if (cmd[1] == "CloudStorageLogout") {
					OnCloudStorageLogoutStatus(cmd, args, status);
				} else if (cmd[1] == "QrespoBrowse") {
					OnQrespoBrowseStatus(cmd, args, status);

				} else if (cmd[1] == "Debug" && 3 <= cmd.Length) {
					if (cmd[2] == "FlagSet") {
						OnDebugSettingsStatus(cmd, args, status);
					} else if (cmd[2] == "Command") {
						OnDebugCommandStatus(cmd, args, status);
					} else if (cmd[2] == "MemoryInfo") {
						OnDebugMemoryInfoStatus(cmd, args, status);
					} else if (cmd[2] == "IFCFileEdit") {
						OnDebugIFCFileEditStatus(cmd, args, status);
					}
				}
			}
		}

		/// <summary>
		/// メインメニュー下部のコマンド項目のドロップメニュー処理
		/// </summary>
		private void OnMainCommandDropDown(
			string[] cmd, string[] args, Rectangle bound, Form owners)
		{
			// Only DrawWidth has a drop-down; bound and owners go unchanged to its handler, and
			// every other id is ignored.
			if (cmd[1] == "DrawWidth") {
				OnDrawWidthDropDown(cmd, args, bound, owners);
			}

		}

		#endregion

		#region Fileメニュー

		/// <summary>
		/// 新規作成コマンド処理
		/// </summary>
		/// <remarks>引数により、テンプレートを指定できる。</remarks>
		private void OnNewDocument(string[] cmd, string[] args)
		{
			// args[0] is the command id, so the template path comes from args[1] when present; a
			// bare command passes null to NewDocument.
			string templateFile = null;
			if (args.Length >= 2) {
				templateFile = args[1];
			}
			NewDocument(templateFile);
		}

		/// <summary>
		/// 新規作成コマンド
		/// </summary>
		private void OnNewDocumentStatus(string[] cmd, string[] args,
			CommandStatus status)
		{
			// New is always available. KeepAlive only keeps the form reachable up to this call and
			// does not affect the result.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 開くコマンド処理
		/// </summary>
		/// <remarks>
		/// <code>
		/// argsは、
		///		args[0] = Command Id
		///		args[1] = 図面のファイル名
		///		args[2] = ユニットチャートのファイル名
		/// </code>
		/// </remarks>
		private void OnOpenDocument(string[] cmd, string[] args)
		{
			// Most branches only collect what to open, and the loop at the end opens everything. A
			// branch that adds nothing therefore opens nothing.
			List<OpenDocumentInfo> openDocumentInfos =
				new List<OpenDocumentInfo>();

			// A third part selects a sub-mode. InfiPoints and Revit are excluded here so that,
			// like a bare Open id, they reach the file dialog below.
			if (cmd.Length >= 3 && cmd[2] != "InfiPoints" && cmd[2] != "Revit") {
				if (cmd[2] == "Recent") {
					//
					// 最近使ったファイルを開く
					//
					if (args.Length >= 2) {
						// Recent opens the single path in args[1]; without it nothing is added.
						openDocumentInfos.Add(new OpenDocumentInfo(args[1],
							true, null, false, false));
					}
				} else if (cmd[2] == "Idle") {
					//
					// Startupのときだけ使われるコマンド
					//
					string connectionString = null;
					// Parts from args[2] onward are rejoined with '|'. For args {id, "a.reb", "x",
					// "y"} the string is "x|y"; with no extra parts it stays null.
					for (int i = 2; i < args.Length; i++) {
						if (connectionString == null) {
							connectionString = args[i];
						} else {
							connectionString += "|" + args[i];
						}
					}

					// Idle requests are queued in idleOpenDocumentInfos instead of the local list.
					// The method then returns early, so the final open loop never sees them.
					idleOpenDocumentInfos.Add(new OpenDocumentInfo(args[1],
						true, connectionString, true, false));

					GC.KeepAlive(this);
					return;
				} else if (cmd[2] == "YUnitChart") {
					//
					// ユニットチャート（空調機設計）データのファイルを開く
					//
					if (args.Length >= 3) {
						// ユニットチャートデータ
						string unitChartFile = args[2];

						// ユニットチャートの図面
						string docName = args[1];

						// The unit-chart data path is appended to the load command after a doubled
						// '|'. For args {id, "plan.reb", "u.dat"} the command becomes
						// "Cmd.Drawing.YUnitChartLoad||u.dat". Fewer than three args adds nothing.
						openDocumentInfos.Add(new OpenDocumentInfo(
							docName, false,
							"Cmd.Drawing.YUnitChartLoad" + "||" + unitChartFile, false, false));
					}
				} else if (cmd[2] == "YUnitChartDuct") {
					//
					// ユニットチャートのダクト鋼板数量⊿作成ウイザードのテンプレートを開く
					//
					if (args.Length >= 2) {
						// The duct template carries a fixed load command with no extra data.
						openDocumentInfos.Add(new OpenDocumentInfo(
							args[1], false,
							"Cmd.Drawing.YUnitChartDuctLoad", false, false));
					}
				} else if (cmd[2] == "YUnitChartSpiralDuct") {
					//
					// ユニットチャートのスパイラルダクト鋼板数量⊿のテンプレートを開く
					//
					if (args.Length >= 2) {
						// This is the same shape as the duct case and differs only in the load
						// command id.
						openDocumentInfos.Add(new OpenDocumentInfo(
							args[1], false,
							"Cmd.Drawing.YUnitChartSpiralDuctLoad", false, false));
					}
				} else if (cmd[2] == "YFabricateDuctChart") {
					//
					// ユニットチャートの生成したデータを開く
					//
					int total = args.Length;
					// args[1] is the document, and each later part is appended with '|'. For
					// example, {id, "d.reb", "p", "q"} yields
					// "Cmd.Drawing.YFabricateDuctChartLoad|p|q".
					if (2 <= total) {
						var loadCommand = "Cmd.Drawing.YFabricateDuctChartLoad";
						for (int argsIndex = 2; argsIndex < args.Length; argsIndex++) {
							loadCommand = loadCommand + "|" + args[argsIndex];
						}
						openDocumentInfos.Add(new OpenDocumentInfo(
							args[1], false, loadCommand, false, false));
					}
				} else if (cmd[2] == "YUnitChartTemplate") {
					//
					// ユニットチャート（空調機設計）新規作成テンプレート
					//
					if (args.Length >= 2) {
						// Template entries pass no load command and set the last flag, which only
						// these two branches do. They also clear firstNewDocument; the null check
						// only skips an assignment that would change nothing.
						openDocumentInfos.Add(new OpenDocumentInfo(
							args[1], false, null, false, true));

						if (firstNewDocument != null) {
							firstNewDocument = null;
						}
					}
				} else if (cmd[2] == "YUnitChartDuctTemplate") {
					//
					// ユニットチャートのダクト鋼板数量⊿作成ウイザードテンプレートを開く
					//
					if (args.Length >= 2) {
						// This is handled the same way as YUnitChartTemplate.
						openDocumentInfos.Add(new OpenDocumentInfo(
							args[1], false, null, false, true));

						if (firstNewDocument != null) {
							firstNewDocument = null;
						}
					}
				} else if (cmd[2] == "Restore" && 2 <= args.Length) {
					//
					// 再びロードしたいドキュメントイメージファイルを開く
					//

					// 一時保管フォルダ内を検索
					List<RecentTemporaryManager.Item> items =
						RecentTemporaryManager.CreateItems(false);
					// Only the first temporary item whose TemporaryFileName equals args[1] is
					// used. It is restored through RestoreDocument rather than the open loop and
					// is then removed from the manager; if nothing matches, nothing happens.
					for (int i = 0; i < items.Count; i++) {
						if (items[i].DocumentInfo.TemporaryFileName == args[1]) {
							RestoreDocument(items[i].DocumentInfo);
							RecentTemporaryManager.Remove(items[i].DocumentInfo);
							break;
						}
					}
				}
			} else {
				//
				// 開くコマンドから呼び出された場合
				// 複数選択されたファイルを開く
				//
				OpenFileDialog dialog = new OpenFileDialog();
				// This path is reached for a bare Open id or for an InfiPoints or Revit sub-mode.
				// The FileOk handler runs the shared file-name length check before the dialog
				// accepts.
				dialog.FileOk +=
					new System.ComponentModel.CancelEventHandler(Application.Tools.CheckFileNameLength);

				// The start folder always comes from Doc.OpenDocumentFolder, including for
				// InfiPoints and Revit.
				dialog.InitialDirectory =
					Application.Parameters.GetDirectory("Doc.OpenDocumentFolder");
				dialog.Filter = "図面ファイル (*.reb)|*.reb";
				dialog.RestoreDirectory = true;
				dialog.Multiselect = true;
				dialog.Title = "図面を開く";
				if (Application.ModalDialog.Show(dialog) == DialogResult.OK) {
					// Each selected file is queued with the same flags as a Recent open.
					foreach (string fileName in dialog.FileNames) {
						openDocumentInfos.Add(new OpenDocumentInfo(fileName, true, null, false, false));
					}

					// With multiple selection, FileName is the first chosen file, so its folder is
					// the one stored. InfiPoints and Revit store it under Doc.OtherDocumentFolder,
					// which leaves the normal open folder unchanged. A cancelled dialog stores
					// nothing.
					if (cmd.Length >= 3) {
						if (cmd[2] == "InfiPoints" || cmd[2] == "Revit") {
							// 別ディレクトリを参照する
							Application.Parameters.set_String(
								"Doc.OtherDocumentFolder",
								System.IO.Path.GetDirectoryName(dialog.FileName));
						} else {
							// 最後に開いた場所を記録する
							Application.Parameters.set_String(
								"Doc.OpenDocumentFolder",
								System.IO.Path.GetDirectoryName(dialog.FileName));
						}
					} else {
						// 最後に開いた場所を記録する
						Application.Parameters.set_String(
							"Doc.OpenDocumentFolder",
							System.IO.Path.GetDirectoryName(dialog.FileName));
					}

				}
			}

			// 開いた図面を開く
			foreach (OpenDocumentInfo openDocumentInfo in openDocumentInfos) {
				// Documents open one at a time in list order.
				OpenDocument(openDocumentInfo);
			}
		}

		/// <summary>
		/// 開くコマンド状態設定
		/// </summary>
		private void OnOpenDocumentStatus(string[] cmd, string[] args,
			CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// クラウド上からファイルを開く
		/// </summary>
		private void OnOpenCloudDocument(string[] cmd, string[] args)
		{
			// Both fileName and connectionString stay null except in the Idle form.
			string fileName = null;
			string connectionString = null;

			string serviceId;
			// The service id comes from one of three places. Idle reads the file name from args[1]
			// and the service id from args[2], and joins args[3] onward with '|'. Any other third
			// part is itself the service id. With no third part, the user picks a service in a
			// dialog titled with the name of command args[0].
			if (cmd.Length >= 3) {
				if (cmd[2] == "Idle") {
					//
					// Startupのときだけ使われるコマンド
					//
					for (int i = 3; i < args.Length; i++) {
						if (connectionString == null) {
							connectionString = args[i];
						} else {
							connectionString += "|" + args[i];
						}
					}
					fileName = args[1];
					serviceId = args[2];
				} else {
					serviceId = cmd[2];
				}
			} else {
				string cmdId = args[0];
				serviceId = CloudStorageSelectDialog.ShowDialog(Application.CommandInfos[cmdId].Name);
				// An empty choice from the selection dialog ends the command.
				if (string.IsNullOrEmpty(serviceId)) {
					GC.KeepAlive(this);
					return;
				}
			}

			// An unknown service id yields no service, and the command ends without a message.
			ICloudStorageService service = CloudStorageManager.GetService(serviceId, Application.Parameters);
			if (service == null) {
				GC.KeepAlive(this);
				return;
			}

			// Services that use OAuth2 must be logged in first. If the login dialog is not
			// confirmed, nothing is opened.
			if (service is ValleLia.Web.OAuth.IOAuth2Client oAuth2Client) {
				if (OAuth2Dialog.ShowDialogIfNeedLogin(oAuth2Client, false, true) != DialogResult.OK) {
					GC.KeepAlive(this);
					return;
				}
			}

			// A named file is looked up directly. Result waits synchronously on the UI thread
			// until the lookup finishes, and a file that is not found is skipped without a
			// message.
			if (!string.IsNullOrEmpty(fileName)) {
				var cloudStorageClient = CloudStorageManager.GetClient(serviceId, Application.Parameters);
				if (cloudStorageClient != null) {
					var file = cloudStorageClient.FindFileAsync(fileName).Result;
					if (file != null) {
						OpenCloudDocument(file, false, connectionString);
					}
				} else {
					// Only a missing client reports an error to the user.
					Application.MessageBox.ShowError($"{fileName}は、開けません。");
					GC.KeepAlive(this);
				}
			} else {
				//図面ファイルだけをフィルタする
				var allowExtensions = new List<string>()
					{ ".reb", ".dwg", ".dxf", ".jww", ".ceq", ".ifc", ".ifczip" };
				if (Application.Info.AcademicOption) {
					allowExtensions.Insert(0, ".areb");
				}

				if (Application.Info.RevitAddin) {
					allowExtensions.Add(".RebroLinkFromRevit");
				}

				if (Application.Info.InfiPointsAddin) {
					allowExtensions.Add(".RebroLinkFromInfiPoints");
				}

				// The picker filters on .reb only. Multiple files can be chosen, and the read-only
				// check box applies to all of them.
				var dialog = new CloudOpenFileDialog(service);
				dialog.Text = $"{service.ServiceName}から開く";
				dialog.ReadOnlyCheckBoxVisible = true;
				dialog.EnableMultiSelect = true;
				dialog.Filters.Add("図面ファイル (*.reb)", new[] { ".reb" });
				if (Application.ModalDialog.Show(dialog) != DialogResult.OK) {
					GC.KeepAlive(this);
					return;
				}

				// Each selected file is opened with the dialog's read-only choice and with the
				// connection string built above, if any.
				foreach (var file in dialog.SelectedFiles) {
					OpenCloudDocument(file, dialog.ReadOnly, connectionString);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// クラウド上からファイルを開く 状態
		/// </summary>
		private void OnOpenCloudDocumentStatus(string[] cmd, string[] args, CommandStatus status)
		{
			// Always enabled.
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		#endregion

		#region Settingsメニュー

		/// <summary>
		/// アプリケーション設定コマンド
		/// </summary>
		private void OnSettings(string[] cmd, string[] args)
		{
			SettingsProviderDialog dialog = new SettingsProviderDialog();
			dialog.Text = "アプリケーション設定（ValleLia::Application::Settings）";
			// FromStatic runs before the dialog is filled, and ToStatic runs only after an OK has
			// replaced Application.Settings. On cancel, neither Clear nor ToStatic runs, so the
			// settings stay as they were after FromStatic.
			Application.LocalSettingsData.FromStatic();
			dialog.SetData(Application.Settings);
			if (Application.ModalDialog.Show(dialog) == DialogResult.OK) {
				// Clearing first makes the dialog's data the whole new content rather than an
				// overlay on old entries.
				Application.Settings.Clear();
				dialog.GetData(Application.Settings);
				Application.LocalSettingsData.ToStatic();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// アプリケーション設定コマンド状態
		/// </summary>
		private void OnSettingsStatus(string[] cmd, string[] args, CommandStatus status)
		{
			// Always enabled.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータコマンド
		/// </summary>
		private void OnParameters(string[] cmd, string[] args)
		{
			// This uses the same edit flow as OnSettings but on Application.Parameters, with no
			// local-settings sync before or after.
			SettingsProviderDialog dialog = new SettingsProviderDialog();
			dialog.Text = "パラメータ（ValleLia::Application::Parameters）";
			dialog.SetData(Application.Parameters);
			if (Application.ModalDialog.Show(dialog) == DialogResult.OK) {
				Application.Parameters.Clear();
				dialog.GetData(Application.Parameters);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータコマンド状態
		/// </summary>
		private void OnParametersStatus(string[] cmd, string[] args, CommandStatus status)
		{
			// Always enabled.
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		#endregion
	}
}
