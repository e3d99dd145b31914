/*
 * Exports a chosen subset of the local settings to a single settings file. The handler builds a
 * list of exportable pages from fixed entries and from the dialog's settings tree, then lets the
 * user pick pages and the target file. Each checked page then contributes data to a fresh
 * LocalSettingsData: tree panels through ExportSettings and a shared LocalSettingsStatus, and
 * fixed entries by loading their data files into streams or objects. Sharing-folder reads are
 * opened with ReadStart before any data is gathered and closed with the matching ReadEnd calls
 * afterwards. The gathered data is written to the chosen file in one Save call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Tools.IFCdirect;
using ValleLia.Web;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ValleLia.Forms
{
	public partial class LocalSettingsDialog : System.Windows.Forms.Form, ILocalSettingsDialog, IHelpTopic
	{
		/// <summary>
		/// Menu handler for the export command; the whole flow runs on the UI thread, and the
		/// GC.KeepAlive calls on every exit path keep the form reachable until the handler returns.
		/// </summary>
		private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();

			// The starting folder comes from the same parameter key that is updated at the end
			// with the folder of the saved file, so each export opens where the last one was
			// saved.
			dlg.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("SettingFile.Folder");

			dlg.Filter = "設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings";
			dlg.RestoreDirectory = true;
			dlg.DefaultExt = "RebroLocalSettings";
			// Proposes a default file name in the starting folder, passing the default extension
			// so the name matches the filter above.
			dlg.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(dlg.InitialDirectory, "Rebro設定ファイル", dlg.DefaultExt, true, false);
			dlg.Title = this.exportToolStripMenuItem.Text;

			// The three sharing flags passed here are the application's current sharing states;
			// the page dialog later reports back which sharing modes the user chose through its
			// SharingModeDocument, SharingModeLibrary and SharingModeParts properties.
			SettingsPageDialog pageDlg = new SettingsPageDialog(
				ValleLia.Application.SharingSettings.EnabledSharingDocument,
				ValleLia.Application.SharingSettings.EnabledSharingLibrary,
				ValleLia.Application.SharingSettings.EnabledSharingParts);
			// The file dialog is handed to the page dialog, and dlg.FileName is read only after
			// that dialog returns OK, so the target path is chosen through it.
			pageDlg.SaveFileDialog = dlg;
			pageDlg.Text = this.exportToolStripMenuItem.Text;
			pageDlg.Explanation = "ファイルに保存する項目を選択してください。";
			// Each fixed page is registered with an ID, a group caption, a page caption and an
			// image key; the ID is the string later looked up in the checked set and written to
			// local.IDs, so the two spellings must stay identical.
			pageDlg.AddPage("Frames", "テンプレート・コマンド設定", "図枠集", "Cmd.Drawing.FrameSave");
			pageDlg.AddPage("Layouts", "テンプレート・コマンド設定", "レイアウト集", "Cmd.Drawing.LayoutSave");
			// Some pages are added only for certain product options; the export branches below
			// test the same IDs, so a page that was never offered can never be checked.
			if (!ValleLia.Application.Info.ElectricOption)
			{
				pageDlg.AddPage("AutomaticConnectionSettings", "テンプレート・コマンド設定", "自動接続の設定", "Cmd.Facility.AutomaticConnectionCreate");
			}
			pageDlg.AddPage("AggregateFiles", "テンプレート・コマンド設定", "拾い集計の設定", "Cmd.Drawing.Aggregate");
			pageDlg.AddPage("AggregateTemplates", "テンプレート・コマンド設定", "拾い集計テンプレートの設定", "Cmd.Drawing.AggregateTemplate");
			pageDlg.AddPage(nameof(LocalSettingsData.PropertyExportSettings), "テンプレート・コマンド設定", "プロパティの保存の設定", "Cmd.Drawing.PropertyExport");
			pageDlg.AddPage(nameof(LocalSettingsData.PropertyImportSettings), "テンプレート・コマンド設定", "プロパティの読み込みの設定", "Cmd.Drawing.PropertyImport");
			pageDlg.AddPage(nameof(LocalSettingsData.LinkedChartSettings), "テンプレート・コマンド設定", "器具リストの設定", "Cmd.Drawing.LinkedChartCreate");
			pageDlg.AddPage(nameof(LocalSettingsData.DataLinkSettings), "テンプレート・コマンド設定", "データリンクの設定", "Cmd.Drawing.DataLink");
			if (!ValleLia.Application.Info.ElectricOption)
			{
				pageDlg.AddPage("FabricateTemplates", "テンプレート・コマンド設定", "加工テンプレートの設定", "Cmd.Fabricate.PipeFabricateChartExportExcel");
			}
			if (ValleLia.Application.Info.PolykanOption)
			{
				pageDlg.AddPage("PolyPipeTemplates", "テンプレート・コマンド設定", "ポリ管帳票出力テンプレートの設定", "Cmd.Drawing.PolyPipeListup");
			}
			pageDlg.AddPage("ExcludeRoomSettings", "テンプレート・コマンド設定", "ダンパーを挿入する部屋の除外設定", "Cmd.Architecture.FireCompartmentPartsCreateAutoDrawing");
			pageDlg.AddPage("FabricateDuctFilterSettings", "テンプレート・コマンド設定", "角ダクト加工帳票の絞り込み方法の設定", "Cmd.Fabricate.RectDuctChartSave");
			pageDlg.AddPage("SmokeExhaustDiffuserSelectionTableSettings", "テンプレート・コマンド設定", "排煙口の選定表", "Cmd.Parts.SpotPartsCreate.Smoke");
			pageDlg.AddPage("IFCExportSettings", "テンプレート・コマンド設定", "IFC出力の設定", "file_ifc");
			if (ValleLia.Application.Info.RevitAddin)
			{
				pageDlg.AddPage("RevitSettings", "アドインの設定", "Revitの設定", "Main.OpenDocument.Revit");
			}
			if (ValleLia.Application.Info.DordeNoAddin)
			{
				pageDlg.AddPage(nameof(LocalSettingsData.DordeNoImportSettings), "アドインの設定", "SPIDER+からの読み込みの設定", "Cmd.Drawing.PropertyImport.DordeNo");
			}
			if (ValleLia.Application.Info.CheXAddin)
			{
				pageDlg.AddPage("CheXSettings", "アドインの設定", "CheX連携の設定", "Cmd.Drawing.PropertyImport.CheX");
			}
			if (ValleLia.Application.Info.ANDPADAddin)
			{
				pageDlg.AddPage("ANDPADSettings", "アドインの設定", "ANDPAD連携の設定", "Cmd.Drawing.ANDPADExport");
			}
			if (ValleLia.Application.Info.BimXdAddin)
			{
				pageDlg.AddPage("BIMXDSettings", "アドインの設定", "BIMXD連携の設定", "Cmd.IFCdirect.BimXdExport");
			}
			// The five parts-related pages are offered only when the academic option is off; they
			// are the same five IDs counted into partsCount after the dialog closes.
			if (!ValleLia.Application.Info.AcademicOption)
			{
				pageDlg.AddPage("UserParts", "部材の設定", "ユーザー部材", "Cmd.Parts.SpotPartsCreate.UserParts");
				pageDlg.AddPage("SystemParts", "部材の設定", "システム部材情報", "Cmd.Parts.SpotPartsCreateDialogDropDown.Export");
				pageDlg.AddPage("UserDesignSymbol", "部材の設定", "ユーザー記号", "Cmd.Parts.SpotPartsCreate.TabUserDesignSymbol");
				pageDlg.AddPage("SystemDesignSymbol", "部材の設定", "システム記号情報", "Cmd.Parts.SpotPartsCreate.TabSystemDesignSymbol");
				pageDlg.AddPage("PartsLibrary", "部材の設定", "ライブラリ", "Main.ShortcutBar");
			}
			// Walks the settings tree from the last root to the first, three levels deep: each
			// child of a root is a category whose text becomes the group caption; a leaf without
			// children is a page by itself, while a leaf with children acts as a sub-group whose
			// children are the pages.
			for (int i = this.localSettingPageTree.Count - 1; i >= 0; --i)
			{
				var rootNode = this.localSettingPageTree[i];
				foreach (TreeNode node in rootNode.Nodes)
				{
					foreach (TreeNode leaf in node.Nodes)
					{
						if (leaf.FirstNode == null)
						{
							// SkipPanelToTreeView filters which tree pages may be exported; a
							// skipped page is simply not offered.
							if (!this.SkipPanelToTreeView(leaf.Name))
							{
								pageDlg.AddPage(leaf.Name, node.Text, leaf.Text, leaf.ImageKey, true);
							}

							continue;
						}

						foreach (TreeNode twig in leaf.Nodes)
						{
							if (!this.SkipPanelToTreeView(twig.Name))
							{
								// A page under a sub-group gets the sub-group text as an extra
								// caption argument, so it is listed beneath that sub-group.
								pageDlg.AddPage(twig.Name, node.Text, leaf.Text, twig.Text, twig.ImageKey, true);
							}
						}
					}
				}
			}

			if (ValleLia.Application.ModalDialog.Show(pageDlg) == DialogResult.OK)
			{
				var check = pageDlg.GetChecked();
				int partsCount = 0;
				// Counts how many of the five parts pages are checked, for example UserParts plus
				// PartsLibrary gives 2. The count both triggers the warning below when it reaches
				// 5 and sets the progress range further down.
				partsCount = (!check.Contains("UserParts") ? 0 : 1);
				if (check.Contains("SystemParts")) ++partsCount;
				if (check.Contains("UserDesignSymbol")) ++partsCount;
				if (check.Contains("SystemDesignSymbol")) ++partsCount;
				if (check.Contains("PartsLibrary")) ++partsCount;
				// The long-running warning appears only when all five parts pages are checked and
				// the user has not turned it off earlier.
				if (partsCount == 5)
				{
					string saveKey = "LocalSettingsDialog.SavePartsMessage.Ignore";
					if (!ValleLia.Application.Parameters.GetBoolean(saveKey, false))
					{
						using (InfomationYesNoDialog ok = new InfomationYesNoDialog())
						{
							ok.ToOkCancelButton();
							ok.Text = this.exportToolStripMenuItem.Text;
							ok.Message = "「部材の設定」を含めて一括で保存します。\n部材データが多い場合、保存に時間がかかります。";
							DialogResult result = ValleLia.Application.ModalDialog.Show(ok);
							// The "do not show again" choice is stored whether the user confirms
							// or cancels.
							if (ok.Ignore)
							{
								ValleLia.Application.Parameters.set_Boolean("LocalSettingsDialog.SavePartsMessage.Ignore", true);
							}
							// Cancelling here leaves before the cursor, the sharing mode or any
							// file is touched.
							if (result != DialogResult.OK)
							{
								GC.KeepAlive(this);
								return;
							}
						}
					}
				}

				var currentCursor = this.Cursor;
				this.Cursor = ValleLia.Application.Cursors["WaitCursor"];
				// Runs before the tree walk below, which exports only nodes whose Tag is already
				// an ILocalSettingsPanel.
				this.DelayCreatePanels();

				ValleLia.Application.Parameters.set_String("SettingFile.Folder", Path.GetDirectoryName(dlg.FileName));

				// Starts from default data and empties the generic settings and every add-in
				// section, so only the sections filled in below for checked pages end up in the
				// file.
				LocalSettingsData local = ValleLia.Application.LocalSettingsData.GetDefaultData(false);
				local.LocalSettings.Clear();
				local.DordeNoImportSettings = null;
				local.DordeNoImportJSONForIlluminanceSettings = null;
				local.DordeNoImportJSONForPressureSettings = null;
				local.CheXImportSettings = null;
				local.CheXExportSettings = null;
				local.ANDPADExportSettings = null;

				// The sharing mode is switched to the user's document-sharing choice while panels
				// export, and set back either on the early exit after ReadStart or after the
				// sharing reads end.
				bool savedSharingModeChecked = this.SharingModeChecked;
				this.SharingModeChecked = pageDlg.SharingModeDocument;

				// Every checked tree panel writes its part into local and raises flags in status
				// for shared sections it needs; IDs of exported pages are appended in walk order.
				var status = new LocalSettingsStatus();
				for (int i = this.localSettingPageTree.Count - 1; i >= 0; --i)
				{
					var rootNode = this.localSettingPageTree[i];
					foreach (TreeNode node in rootNode.Nodes)
					{
						foreach (TreeNode leaf in node.Nodes)
						{
							if (leaf.FirstNode == null)
							{
								ILocalSettingsPanel panel = leaf.Tag as ILocalSettingsPanel;
								if (panel != null && check.Contains(leaf.Name))
								{
									panel.ExportSettings(local, status);
									local.IDs.Add(leaf.Name);
								}
								continue;
							}

							foreach (TreeNode twig in leaf.Nodes)
							{
								ILocalSettingsPanel panel = twig.Tag as ILocalSettingsPanel;
								if (panel != null && check.Contains(twig.Name))
								{
									panel.ExportSettings(local, status);
									local.IDs.Add(twig.Name);
								}
							}
						}
					}
				}

				// Each shared section that no exported panel flagged is set to null, so the file
				// carries only sections some checked page asked for; for example, if no panel set
				// ExportShortcutKeys, local.ShortcutKeys is dropped.
				if (!status.ExportCustomPatterns) local.CustomPatterns = null;
				if (!status.ExportSingleLineSetting) local.SingleLineSetting = null;
				if (!status.ExportRefrigerantSizeSetting) local.RefrigerantSizeSetting = null;
				if (!status.ExportPartsSubSetCreateItem) local.PartsSubSetCreateItem = null;
				if (!status.ExportPurposeCreateItem) local.PurposeCreateItem = null;
				if (!status.ExportLayerCreateItems) local.LayerCreateItems = null;
				if (!status.ExportLayoutCreateItems) local.LayoutCreateItems = null;
				if (!status.ExportElectricBoardTypeSetting) local.ElectricBoardTypeSetting = null;
				if (!status.ExportArticleMarkSetting) local.ArticleMarkSetting = null;
				else
				{
					// When the article mark section is kept, it also receives the construction
					// name from the current construct division setting.
					local.ArticleMarkSetting.SetConstructionName(GetConstructDivisionSetting());
				}
				if (!status.ExportWiringMarkSetting) local.WiringMarkSetting = null;
				if (!status.ExportWiringHiddenLineSetting) local.WiringHiddenLineSetting = null;
				if (!status.ExportConstructDivisionSetting) local.ConstructDivisionSetting = null;
				if (!status.ExportShortcutKeys) local.ShortcutKeys = null;
				if (!status.ExportContextMenuInfos) local.ContextMenuInfos = null;
				if (!status.ExportQuickAccessToolBarInfo) local.QuickAccessToolBarInfo = null;
				if (!status.ExportCustomRibbonInfo) local.CustomRibbonInfo = null;
				if (!status.ExportSystemColors) local.SystemColors = null;
				// One flag governs both pen widths and pen colors, and one fabrication flag
				// governs all seven fabrication database sections.
				if (!status.ExportPrintPenSettings)
				{
					local.PrintPenWidths = null;
					local.PrintPenColors = null;
				}
				if (!status.ExportPipeInsertLengthSettings) local.PipeInsertLengthSettings = null;
				if (!status.ExportCutLengthSettings) local.CutLengthSettings = null;
				if (!status.ExportWeightSettings) local.WeightSettings = null;
				if (!status.ExportDestinationSettings) local.DestinationSettings = null;
				if (!status.ExportCustomPropertySettings) local.CustomPropertySettings = null;
				if (!status.ExportZoneSetting) local.ZoneSetting = null;
				if (!status.ExportFablicateDBSettings)
				{
					local.WeldDBSettings = null;
					local.FlareDBSettings = null;
					local.GroovingDBSettings = null;
					local.ExpansionDBSettings = null;
					local.ClincherDBSettings = null;
					local.BurringDBSettings = null;
					local.BendDBSettings = null;
				}
				if (!status.ExportFloorHeightSetting) local.FloorHeightSetting = null;
				if (!status.ExportSupportIntervalSettings) local.SupportIntervalSettings = null;
				if (!status.ExportSupportSelectionTable) local.SupportSelectionTableStream = null;
				if (!status.ExportRouteInformationSettings) local.RouteInformationSettings = null;
				bool sharingModeDocFrameAndLayout = false;
				bool sharingModeLibrary = false;
				bool sharingModeParts = false;
				// Decides which sharing areas must be opened for reading: the document area is
				// needed when Frames or Layouts is checked, or when any checked tree page is an
				// ISharingSettingsPanel.
				if (pageDlg.SharingModeDocument)
				{
					if (check.Contains("Frames"))
					{
						sharingModeDocFrameAndLayout = true;
					}
					else if (check.Contains("Layouts"))
					{
						sharingModeDocFrameAndLayout = true;
					}
					else
					{
						for (int i = this.localSettingPageTree.Count - 1; i >= 0; --i)
						{
							var rootNode = this.localSettingPageTree[i];
							foreach (TreeNode node in rootNode.Nodes)
							{
								foreach (TreeNode leaf in node.Nodes)
								{
									if (leaf.FirstNode == null)
									{
										if (leaf.Tag is ISharingSettingsPanel && check.Contains(leaf.Name))
										{
											sharingModeDocFrameAndLayout = true;
											// These breaks end the leaf and root loops once a
											// match is found; other categories under the same root
											// are still visited, but the flag only ever turns
											// true, so the result stays the same.
											break;
										}
										continue;
									}

									foreach (TreeNode twig in leaf.Nodes)
									{
										if (twig.Tag is ISharingSettingsPanel && check.Contains(twig.Name))
										{
											sharingModeDocFrameAndLayout = true;
											break;
										}
									}
									if (sharingModeDocFrameAndLayout) break;
								}
							}
							if (sharingModeDocFrameAndLayout) break;
						}
					}
				}
				if (pageDlg.SharingModeLibrary)
				{
					sharingModeLibrary |= check.Contains("PartsLibrary");
				}
				// The parts area is opened for any of the four parts or symbol pages; PartsLibrary
				// is handled by the library area instead.
				if (pageDlg.SharingModeParts)
				{
					if (
						check.Contains("UserParts") ||
						check.Contains("SystemParts") ||
						check.Contains("UserDesignSymbol") ||
						check.Contains("SystemDesignSymbol"))
					{
						sharingModeParts = true;
					}
				}
				// Opens the selected sharing areas before anything is read from them; if this
				// fails, the cursor and sharing mode are restored and no file is written.
				if (!this.ReadStart(sharingModeDocFrameAndLayout, sharingModeLibrary, sharingModeParts))
				{
					this.Cursor = currentCursor;
					this.SharingModeChecked = savedSharingModeChecked;
					GC.KeepAlive(this);
					return;
				}
				// Frames and Layouts are packed from the shared document folder when document
				// sharing was chosen, otherwise from the local data folder; the folder name is
				// appended to the base path without a separator.
				if (check.Contains("Frames"))
				{
					local.FramesStream = new MemoryStream();
					string topDirectory;
					if (pageDlg.SharingModeDocument)
					{
						topDirectory = ValleLia.Application.SharingSettings.FullPathDocument;
					}
					else
					{
						topDirectory = ValleLia.Application.Directories.LocalDataFiles;
					}
					SectionFileWriter.WriteFiles(local.FramesStream, topDirectory + "Frames");
					local.IDs.Add("Frames");
				}
				if (check.Contains("Layouts"))
				{
					local.LayoutsStream = new MemoryStream();
					string topDirectory;
					if (pageDlg.SharingModeDocument)
					{
						topDirectory = ValleLia.Application.SharingSettings.FullPathDocument;
					}
					else
					{
						topDirectory = ValleLia.Application.Directories.LocalDataFiles;
					}
					SectionFileWriter.WriteFiles(local.LayoutsStream, topDirectory + "Layouts");
					local.IDs.Add("Layouts");
				}
				// Automatic connection settings are always read from the local data file and
				// re-serialized into a memory stream, whatever the sharing mode.
				if (check.Contains("AutomaticConnectionSettings"))
				{
					AutomaticConnectionSettings automaticConnectionSettings = new AutomaticConnectionSettings();
					automaticConnectionSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "AutomaticConnectionSettings.xml");
					MemoryStream strStream = new MemoryStream();
					local.AutomaticConnectionSettingsStream = strStream;
					automaticConnectionSettings.Write(strStream);
					local.IDs.Add("AutomaticConnectionSettings");
				}
				if (check.Contains("AggregateFiles"))
				{
					MemoryStream strStream = new MemoryStream();
					local.AggregateFilesStream = strStream;
					ValleLia.Application.AggregateFiles.Save(strStream);
					local.IDs.Add("AggregateFiles");
				}
				if (check.Contains("AggregateTemplates"))
				{
					local.AggregateTemplatesStream = new MemoryStream();
					SectionFileWriter.WriteFiles(local.AggregateTemplatesStream, ValleLia.Application.Directories.LocalDataFiles + "AggregateTemplate");
					local.IDs.Add("AggregateTemplates");
				}
				// Property export and import settings fall back to the default data folder when
				// the local file's Load returns false; linked chart and data link settings below
				// have no fallback.
				if (check.Contains(nameof(LocalSettingsData.PropertyExportSettings)))
				{
					local.PropertyExportSettings = new PropertyExportSettings();
					if (!local.PropertyExportSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "PropertyExport.dat", ValleLia.Application.EntityInfos))
					{
						local.PropertyExportSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "PropertyExport.dat", ValleLia.Application.EntityInfos);
					}
					local.IDs.Add(nameof(LocalSettingsData.PropertyExportSettings));
				}
				if (check.Contains(nameof(LocalSettingsData.PropertyImportSettings)))
				{
					local.PropertyImportSettings = new PropertyImportSettings();
					if (!local.PropertyImportSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "PropertyImport.dat"))
					{
						local.PropertyImportSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "PropertyImport.dat");
					}
					local.IDs.Add(nameof(LocalSettingsData.PropertyImportSettings));
				}
				if (check.Contains(nameof(LocalSettingsData.LinkedChartSettings)))
				{
					local.LinkedChartSettings = new LinkedChartSettings();
					local.LinkedChartSettings.Read(ValleLia.Application.Directories.LocalDataFiles + "LinkedChartSettings.dat");
					local.IDs.Add(nameof(LocalSettingsData.LinkedChartSettings));
				}
				if (check.Contains(nameof(LocalSettingsData.DataLinkSettings)))
				{
					local.DataLinkSettings = new DataLinkSettings();
					local.DataLinkSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "DataLinkSettings.dat");
					local.IDs.Add(nameof(LocalSettingsData.DataLinkSettings));
				}
				if (check.Contains("FabricateTemplates"))
				{
					local.FabricateTemplatesStream = new MemoryStream();
					SectionFileWriter.WriteFiles(local.FabricateTemplatesStream, ValleLia.Application.Directories.LocalDataFiles + "FabricateTemplate");
					local.IDs.Add("FabricateTemplates");
				}
				if (check.Contains("PolyPipeTemplates"))
				{
					local.PolyPipeTemplatesStream = new MemoryStream();
					SectionFileWriter.WriteFiles(local.PolyPipeTemplatesStream, ValleLia.Application.Directories.LocalDataFiles + "PolyPipeTemplate");
					local.IDs.Add("PolyPipeTemplates");
				}
				if (check.Contains("ExcludeRoomSettings"))
				{
					this.SaveExcludeRoomSettings(local);
					local.IDs.Add("ExcludeRoomSettings");
				}
				if (check.Contains("FabricateDuctFilterSettings"))
				{
					this.SaveFabricateDuctFilterSettings(local);
					local.IDs.Add("FabricateDuctFilterSettings");
				}
				if (check.Contains("SmokeExhaustDiffuserSelectionTableSettings"))
				{
					this.SaveSmokeExhaustDiffuserSelectionTableSettings(local);
					local.IDs.Add("SmokeExhaustDiffuserSelectionTableSettings");
				}
				if (check.Contains("IFCExportSettings"))
				{
					this.SaveIFCExportSettings(local);
					local.IDs.Add("IFCExportSettings");
				}
				// Add-in sections are guarded by the add-in flag as well as the checked set.
				if (ValleLia.Application.Info.RevitAddin && check.Contains("RevitSettings"))
				{
					this.SaveRevitSettings(local);
					local.IDs.Add("RevitSettings");
				}
				// One page ID covers three import settings, each with its own file and its own
				// default fallback.
				if (ValleLia.Application.Info.DordeNoAddin && check.Contains(nameof(LocalSettingsData.DordeNoImportSettings)))
				{
					local.DordeNoImportSettings = new PropertyImportSettings();
					if (!local.DordeNoImportSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "DordeNoImport.dat"))
					{
						local.DordeNoImportSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "DordeNoImport.dat");
					}
					local.DordeNoImportJSONForIlluminanceSettings = new PropertyImportSettings();
					if (!local.DordeNoImportJSONForIlluminanceSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "DordeNoImportJSON.dat"))
					{
						local.DordeNoImportJSONForIlluminanceSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "DordeNoImportJSON.dat");
					}
					local.DordeNoImportJSONForPressureSettings = new PropertyImportSettings();
					if (!local.DordeNoImportJSONForPressureSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "DordeNoImportJSONForPressure.dat"))
					{
						local.DordeNoImportJSONForPressureSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "DordeNoImportJSONForPressure.dat");
					}
					local.IDs.Add(nameof(LocalSettingsData.DordeNoImportSettings));
				}
				if (ValleLia.Application.Info.CheXAddin && check.Contains("CheXSettings"))
				{
					local.CheXImportSettings = new PropertyImportSettings();
					if (!local.CheXImportSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "CheXImport.dat"))
					{
						local.CheXImportSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "CheXImport.dat");
					}
					local.CheXExportSettings = new PropertyExportSettings();
					if (!local.CheXExportSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "CheXExport.dat", ValleLia.Application.EntityInfos))
					{
						local.CheXExportSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "CheXExport.dat", ValleLia.Application.EntityInfos);
					}
					local.IDs.Add("CheXSettings");
				}
				if (ValleLia.Application.Info.ANDPADAddin && check.Contains("ANDPADSettings"))
				{
					local.ANDPADExportSettings = new PropertyExportSettings();
					if (!local.ANDPADExportSettings.Load(ValleLia.Application.Directories.LocalDataFiles + "ANDPADExport.dat", ValleLia.Application.EntityInfos))
					{
						local.ANDPADExportSettings.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + "ANDPADExport.dat", ValleLia.Application.EntityInfos);
					}
					local.IDs.Add("ANDPADSettings");
				}
				if (ValleLia.Application.Info.BimXdAddin && check.Contains("BIMXDSettings"))
				{
					// The BIMXD settings are copied from the application settings into
					// local.LocalSettings, which was emptied earlier, under the same key.
					ExportSettings_Pset pset = new ExportSettings_Pset();
					pset.Load(ValleLia.Application.Settings, "Cmd.IFCdirect.BimXdDrawingInfoDialog");
					pset.Save(local.LocalSettings, "Cmd.IFCdirect.BimXdDrawingInfoDialog");
					local.IDs.Add("BIMXDSettings");
				}
				// Parts are saved under a progress bar whose range is 0 to partsCount. After each
				// of the first four stages PerformStep is called; a true result marks the export
				// as cancelled and skips the remaining stages.
				if (partsCount > 0)
				{
					bool cancel = false;
					string progressTitle = "設定の保存";
					ValleLia.Application.ProgressBar.Start(true, progressTitle, 0, partsCount, 1, 1000, progressTitle, this);
					System.Windows.Forms.Application.DoEvents();
					if (check.Contains("UserParts"))
					{
						// User parts are saved before any cancel check, so they are always
						// included when checked.
						this.SaveUserParts(local, pageDlg.SharingModeParts);
					}
					if (ValleLia.Application.ProgressBar.PerformStep())
					{
						cancel = true;
					}
					else if (check.Contains("SystemParts"))
					{
						this.SaveSystemParts(local, pageDlg.SharingModeParts);
					}
					if (ValleLia.Application.ProgressBar.PerformStep())
					{
						cancel = true;
					}
					else if (!cancel && check.Contains("UserDesignSymbol"))
					{
						this.SaveUserDesignSymbol(local, pageDlg.SharingModeParts);
					}
					if (ValleLia.Application.ProgressBar.PerformStep())
					{
						cancel = true;
					}
					else if (!cancel && check.Contains("SystemDesignSymbol"))
					{
						this.SaveSystemDesignSymbol(local, pageDlg.SharingModeParts);
					}
					if (!ValleLia.Application.ProgressBar.PerformStep() && !cancel && check.Contains("PartsLibrary"))
					{
						// The library is saved with the library sharing mode; the four other parts
						// stages use the parts sharing mode.
						this.SavePartsLibrary(local, pageDlg.SharingModeLibrary);
					}
					ValleLia.Application.ProgressBar.End();
				}

				// Each ReadEnd call pairs with a flag passed to ReadStart, so only areas opened
				// above are closed.
				if (sharingModeDocFrameAndLayout)
				{
					ValleLia.Application.SharingSettings.ReadEndDocument();
				}
				if (sharingModeLibrary)
				{
					ValleLia.Application.SharingSettings.ReadEndLibrary();
				}
				if (sharingModeParts)
				{
					ValleLia.Application.SharingSettings.ReadEndParts();
				}
				// もどす
				this.SharingModeChecked = savedSharingModeChecked;

				// Writes everything to the chosen file; a failure is reported with the exception
				// message instead of being thrown, and the cursor is restored in both cases.
				try
				{
					local.Save(dlg.FileName);
				}
				catch (Exception exc)
				{
					ValleLia.Application.MessageBox.ShowError("ファイルの保存でエラーが発生しました。" + "\n（" + exc.Message + "）", exportToolStripMenuItem.Text);
				}
				this.Cursor = currentCursor;
			}
			// Reached after a normal export and after the page dialog is cancelled.
			GC.KeepAlive(this);
		}
	}
}
