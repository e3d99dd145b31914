/*
 * Switches the dialog's working copy of sharing data between local and shared storage when the
 * data-source radio changes. On a real switch, every sharing panel first exports its edits into
 * data. Then either the current data is swapped with the saved copy for the other side, or it is
 * saved and the target side is loaded fresh from disk. Afterwards every panel re-imports, receives
 * AfterInitialize, and the visible page is updated. The same file also defines the flag bag panels
 * fill on export, the message argument type, and the members of the folder picker that the panels
 * use.
 */
using System;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using SharingDocumentData = ValleLia.Application.SharingDocumentData;

namespace ValleLia.Forms {
	public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic {

        private void RadioButtonData_CheckedChanged(object sender, EventArgs e) {
			// Choosing shared mode while the shared folder is unavailable shows an error and
			// forces both the radio state and the stored mode back to local before the comparison
			// below.
			if (SharingModeChecked && !Application.SharingSettings.EnabledSharingDocument) {
				Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
				SharingModeChecked = false;
				Application.SharingSettings.SharingModeDocument = false;
			}

			// Once SharingModeDocument has been updated below, a later call with the same radio
			// state falls through and does nothing.
			if (data != null && Application.SharingSettings.SharingModeDocument != SharingModeChecked) {
				// カーソルをビジーにする
				var backCursor = Cursor;
				Cursor = Application.Cursors["WaitCursor"];

				var status = new LocalSettingsStatus();
				// Pages are walked from last to first. Under each middle node, a child that has
				// children contributes only its grandchildren's panels, while a leaf child
				// contributes its own Tag. Deeper nodes are not visited.
				for (int index = localSettingPageTree.Count - 1; index >= 0; --index) {
					foreach (TreeNode mid in localSettingPageTree[index].Nodes) {
						foreach (TreeNode childNode in mid.Nodes) {
							if (childNode.FirstNode != null) {
								foreach (TreeNode grandChildNode in childNode.Nodes) {
									if (grandChildNode.Tag is ISharingSettingsPanel panel) {
										// Exporting before any swap keeps edits made under the old
										// mode; without it, they would be lost when data is
										// replaced below.
										panel.ExportSettings(data, status);
									}
								}
							} else {
								if (childNode.Tag is ISharingSettingsPanel panel) {
									panel.ExportSettings(data, status);
								}
							}
						}
					}
				}

				// The new mode is stored before the branch, so IsNeedReadDocument and the read
				// calls below run after the switch.
				Application.SharingSettings.SharingModeDocument = SharingModeChecked;
				//フォルダを切り換え先を取り込む
				if (backSharingData != null && (!SharingModeChecked || !Application.SharingSettings.IsNeedReadDocument())) {
					//データを戻す
					var buffertemp = new SharingDocumentData();
					buffertemp.LayoutCreateItems = backSharingData.LayoutCreateItems;
					buffertemp.LayerCreateItems = backSharingData.LayerCreateItems;
					buffertemp.PurposeCreateItem = backSharingData.PurposeCreateItem;
					buffertemp.PartsSubSetCreateItem = backSharingData.PartsSubSetCreateItem;
					buffertemp.CustomPatterns = backSharingData.CustomPatterns;

					backSharingData.LayoutCreateItems = data.LayoutCreateItems;
					backSharingData.LayerCreateItems = data.LayerCreateItems;
					backSharingData.PurposeCreateItem = data.PurposeCreateItem;
					backSharingData.PartsSubSetCreateItem = data.PartsSubSetCreateItem;
					backSharingData.CustomPatterns = data.CustomPatterns;

					data.LayoutCreateItems = buffertemp.LayoutCreateItems;
					data.LayerCreateItems = buffertemp.LayerCreateItems;
					data.PurposeCreateItem = buffertemp.PurposeCreateItem;
					data.PartsSubSetCreateItem = buffertemp.PartsSubSetCreateItem;
					data.CustomPatterns = buffertemp.CustomPatterns;

					//フォルダ切り替えに伴う、レイアウトやフレームの情報も戻す
					var buffertemplayout = backLayoutInfos;
					backLayoutInfos = layoutInfos;
					layoutInfos = buffertemplayout;

					var buffertempframe = backFrameInfos;
					backFrameInfos = frameInfos;
					frameInfos = buffertempframe;
					//ここまで
				} else {
					// This is the first switch, or the shared side must be re-read. The current
					// state is saved so a later switch back can use the swap branch.
					if (backSharingData == null) {
						backSharingData = new SharingDocumentData();
					}
					backSharingData.LayoutCreateItems = data.LayoutCreateItems;
					backSharingData.PartsSubSetCreateItem = data.PartsSubSetCreateItem;
					backSharingData.PurposeCreateItem = data.PurposeCreateItem;
					backSharingData.LayerCreateItems = data.LayerCreateItems;
					backSharingData.CustomPatterns = data.CustomPatterns;

					//フォルダ切り替えに伴う、レイアウトやフレームの情報も退避しておく
					backLayoutInfos = layoutInfos;
					backFrameInfos = frameInfos;

					//共有フォルダのシートデータが読み込めない場合は何もしない
					if (SharingModeChecked && !Application.SharingSettings.ReadStartDocument()) {
						SetLocalMode();
						return;
					}

					//フォルダを切り換え先を取り込む
					SharingDocumentData startbufferData = Application.LocalSettingsData.GetSharingDocumentData(SharingModeChecked);
					// Only these five lists are taken from the target side; other members of data
					// are kept.
					data.LayoutCreateItems = startbufferData.LayoutCreateItems;
					data.LayerCreateItems = startbufferData.LayerCreateItems;
					data.PurposeCreateItem = startbufferData.PurposeCreateItem;
					data.PartsSubSetCreateItem = startbufferData.PartsSubSetCreateItem;
					data.CustomPatterns = startbufferData.CustomPatterns;

					string basepath;

					//フォルダ切り替えに伴う、レイアウトやフレームの情報も切り替える
					if (SharingModeChecked) {
						basepath = Application.SharingSettings.FullPathDocument;
					} else {
						basepath = Application.Directories.LocalDataFiles;
					}
					// 正しいレイアウトの順序でレイアウト情報を読み込む
					var layoutOrder = new LayoutOrder();
					layoutOrder.Load(basepath + @"Layouts\layoutOrder.xml");
					layoutInfos = new LayoutInfos();
					layoutInfos.Load(basepath + @"Layouts\");
					layoutInfos.Sort(layoutOrder);

					// 正しいフレームの順序でフレーム情報を読み込む
					var frameOrder = new FrameOrder();
					frameOrder.Load(basepath + @"Frames\frameOrder.xml");
					frameInfos = new FrameInfos();
					frameInfos.Load(basepath + @"Frames\");
					frameInfos.Sort(frameOrder);

					//読み込みが発生していれば、読み込みの終了を行う
					if (SharingModeChecked) {
						Application.SharingSettings.ReadEndDocument();
					}
				}

				// すべての画面に最新情報を反映させる
				for (int index = localSettingPageTree.Count - 1; index >= 0; --index) {
					foreach (TreeNode mid in localSettingPageTree[index].Nodes) {
						foreach (TreeNode childNode in mid.Nodes) {
							if (childNode.FirstNode != null) {
								foreach (TreeNode grandChildNode in childNode.Nodes) {
									if (grandChildNode.Tag is ISharingSettingsPanel panel) {
										panel.ImportSettings(data);
									}
								}
							} else {
								if (childNode.Tag is ISharingSettingsPanel panel) {
									panel.ImportSettings(data);
								}
							}
						}
					}
				}

				// 各ページに情報更新メッセージを送る
				var panelActionArgs = new LocalSettingsPanelActionMessageArgs(this, LocalSettingsPanelMessageAction.AfterInitialize);
				for (int index = localSettingPageTree.Count - 1; index >= 0; --index) {
					foreach (TreeNode mid in localSettingPageTree[index].Nodes) {
						foreach (TreeNode childNode in mid.Nodes) {
							if (childNode.FirstNode != null) {
								foreach (TreeNode grandChildNode in childNode.Nodes) {
									if (grandChildNode.Tag is ISharingSettingsPanel panel) {
										panel.OnActionMessage(panelActionArgs);
									}
								}
							} else {
								if (childNode.Tag is ISharingSettingsPanel panel) {
									panel.OnActionMessage(panelActionArgs);
								}
							}
						}
					}
				}

				// 表示中のページだけ個別に更新する
				if (visiblePanel != null) {
					if (visiblePanel is ISharingSettingsPanel panel) {
						panel.UpdatePanel(this);
					}
				}
				// The shared path label shows while in shared mode or while a sharing document is
				// being edited.
				labelSharingPath.Visible = SharingModeChecked || isEditingSharingDocument;

				// カーソルを元へ戻す
				Cursor = backCursor;
			}
		}

		private void TabControlMain_SelectedIndexChanged(object sender, EventArgs e) {
			// Changing tabs re-runs the tree selection for the tree of the newly selected tab.
			TreeView_AfterSelect(SelectTabTree);
		}
	}

	// ローカル設定を終了する際の状態
	public class LocalSettingsStatus
	{
		public bool ExportFile;		// ファイルへのエクスポートした場合はtrue
		public bool RequiredRestart; // 再起動を要求された場合はtrue

		// 次の項目はローカル設定シートを終了する際にtrueを代入してはならない項目
		public bool AllDrawingInvalidate;           // すべての作図を無効子する必要がある場合はtrue
		public bool AllDrawingRedraw;               // すべての作図を再描画する必要がある場合はtrue
		public bool AllDrawingUpdate;               // すべての作図を更新する必要がある場合はtrue
		public bool AllShadingRedraw;               // すべての陰影を再描画する必要がある場合はtrue
		public bool AllShadingUpdate;				// すべての陰影を更新する必要がある場合はtrue
		public bool AllShadingBufferUpdate;          // すべての陰影を更新する必要がある場合はtrue
		public bool AllSimulationLiftingHeightUpdate; // すべての揚程のシミュレーション位置を更新する必要がある場合はtrue
		public bool AllSimulationStaticPressureUpdate; // すべての静水圧のシミュレーション位置を更新する必要がある場合はtrue
		public bool AroundViewDrawingUpdate;        // 周囲の図面ビューを更新する必要がある場合はtrue

		// エクスポート対象
		public bool ExportCustomPatterns;
		public bool ExportSingleLineSetting;
		public bool ExportRefrigerantSizeSetting;
		public bool ExportPartsSubSetCreateItem;
		public bool ExportPurposeCreateItem;
		public bool ExportLayerCreateItems;
		public bool ExportLayoutCreateItems;
		public bool ExportArticleMarkSetting;		// 記事マークのエクスポートが必要な場合はtrue
		public bool ExportWiringMarkSetting;		// 配線の取り回しマークのエクスポートが必要な場合はtrue
		public bool ExportWiringHiddenLineSetting;  // 隠れ線設定のエクスポートが必要な場合はtrue
		public bool ExportConstructDivisionSetting;     // 施工区分設定のエクスポートが必要な場合はtrue
		public bool ExportCustomPropertySettings;		// カスタムプロパティ設定のエクスポートが必要な場合はtrue
		public bool ExportZoneSetting;          // ゾーンプロパティ設定のエクスポートが必要な場合はtrue
		public bool ExportElectricBoardTypeSetting; // MDB006の種類を必要とする場合
		public bool ExportShortcutKeys;		// ショートカットキーのエクスポートが必要な場合はtrue
		public bool ExportContextMenuInfos; // コンテキストメニューのエクスポートが必要な場合はtrue
		public bool ExportQuickAccessToolBarInfo; // クイックアクセスツールバーのエクスポートが必要な場合はtrue
		public bool ExportCustomRibbonInfo; // 拡張リボンのエクスポートが必要な場合はtrue
		public bool ExportSystemColors;		// 表示時点の配色を総合的に設定している場合はtrue
		public bool ExportPrintPenSettings;	// 印刷ペン番号をエクスポートする場合はtrue
		public bool ExportPipeInsertLengthSettings; // 継手差込み寸法設定をエクスポートする場合はtrue
		public bool ExportCutLengthSettings;  // 切断寸法設定をエクスポートする場合はtrue
		public bool ExportWeightSettings; // 質量設定をエクスポートする場合はtrue
		public bool ExportDestinationSettings;
		public bool ExportFablicateDBSettings;
		public bool ExportFloorHeightSetting; // 床高さ情報をエクスポートする場合はtrue
		public bool ExportSupportIntervalSettings; //支持間隔設定設定をエクスポートする場合はtrue
		public bool ExportSupportSelectionTable; //支持部材選定表設定をエクスポートする場合はtrue
		public bool ExportRouteInformationSettings; //経路情報設定設定をエクスポートする場合はtrue

		/// <summary>
		/// Every flag starts false, including RequiredRestart.
		/// </summary>
		public LocalSettingsStatus() {
			RequiredRestart = false;
		}
	}

	// メッセージの種類を指定してローカル設定ページに送る操作を行う
	public class LocalSettingsPanelActionMessageArgs
	{
		public ILocalSettingsDialog Dialog;
		public LocalSettingsPanelMessageAction Action;
		public string[] PageArgs;

		/// <summary>
		/// This constructor fixes Action to PageArgs and carries the page arguments.
		/// </summary>
		public LocalSettingsPanelActionMessageArgs(ILocalSettingsDialog dialog, string[] pageArgs) {
			Dialog = dialog;
			Action = LocalSettingsPanelMessageAction.PageArgs;
			PageArgs = pageArgs;
		}

		/// <summary>
		/// Here PageArgs is null, so receivers must check Action before reading PageArgs.
		/// </summary>
		public LocalSettingsPanelActionMessageArgs(ILocalSettingsDialog dialog, LocalSettingsPanelMessageAction action) {
			Dialog = dialog;
			Action = action;
			PageArgs = null;
		}
	}

	public partial class SelectFolderDialog {
		/// <summary>
		/// The browse handler uses SelectedPath both as the starting folder before showing and as
		/// the chosen folder after OK.
		/// </summary>
		public string SelectedPath;
		public string Title;

		public SelectFolderDialog() {
		}
		/// <summary>
		/// The owner-less overload forwards to the owner overload with a null owner.
		/// </summary>
		public DialogResult ShowDialog() {
			return ShowDialog(null);
		}
	}
}
