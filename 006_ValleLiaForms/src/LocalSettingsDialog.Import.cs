/*
 * Imports a saved settings file into the local settings dialog, letting the user choose which
 * items to take over. The chosen file is loaded into a fresh default LocalSettingsData, with empty
 * memory streams for its binary sections. Older panel IDs are mapped to their newer ones, and a
 * SettingsPageDialog lists the items the file contains. The shared areas that the selected items
 * touch are locked by EnterEditModeAndWriteStart. Panels then import their data, file-based
 * sections are written to the local data folder, and parts data is staged and moved under a
 * progress bar. The finally block releases the locks, and the application's caches and visible
 * panel are then refreshed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Tools.IFCdirect;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Forms
{
	public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic
	{
		/// <summary>
		/// Handler for the import menu item. Every early return before EnterEditModeAndWriteStart
		/// succeeds happens before any panel import or settings file write. Some things are already
		/// changed by then: the remembered folder and ignore parameters, and the shortcut bar's
		/// local mode when the file offers a library in sharing mode.
		/// </summary>
		private void ImportToolStripMenuItem_Click( object sender, EventArgs e )
		{
			OpenFileDialog dialog = new OpenFileDialog();

			// The folder used last time is read from the "SettingFile.Folder" parameter. The same
			// key is updated once a file is picked, so the next import opens in that folder.
			dialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory( "SettingFile.Folder" );
			// The filter shows one label but accepts three extensions, so local, master and
			// environment settings files can all be picked from the same list.
			dialog.Filter = "設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings;*.RebroMasterSettings;*.RebroEnvironment";
			// RestoreDirectory puts the process's current directory back after the dialog closes,
			// so picking a file does not change where relative paths resolve.
			dialog.RestoreDirectory = true;
			dialog.Title = this.importToolStripMenuItem.Text;
			if ( ValleLia.Application.ModalDialog.Show( dialog ) != DialogResult.OK )
			{
				// GC.KeepAlive keeps this form reachable up to each early return. The same call is
				// repeated at the other exits that leave before any import work.
				GC.KeepAlive( this );
				return;
			}

			ValleLia.Application.Parameters.set_String( "SettingFile.Folder", System.IO.Path.GetDirectoryName( dialog.FileName ) );

			// Loading starts from the default data, so any section the file does not contain keeps
			// its default value rather than being left empty.
			LocalSettingsData settings = ValleLia.Application.LocalSettingsData.GetDefaultData( false );

			// Each binary section gets its own empty MemoryStream before Load. The import steps
			// further down set Position back to 0 before reading one, because the stream is left
			// at its end after being filled.
			settings.LibraryStream = new MemoryStream();
			settings.OldAutoConnectionSettingsStream = new MemoryStream();
			settings.AutomaticConnectionSettingsStream = new MemoryStream();
			settings.AggregateFilesStream = new MemoryStream();
			settings.AggregateTemplatesStream = new MemoryStream();
			settings.FabricateTemplatesStream = new MemoryStream();
			settings.FramesStream = new MemoryStream();
			settings.LayoutsStream = new MemoryStream();
			settings.PolyPipeTemplatesStream = new MemoryStream();
			settings.RevitMEPMappingsStream = new MemoryStream();
			settings.SmokeExhaustDiffuserSelectionTableStream = new MemoryStream();
			settings.UserPartsStream = new MemoryStream();
			settings.SystemPartsStream = new MemoryStream();
			settings.UserDesignSymbolStream = new MemoryStream();
			settings.SystemDesignSymbolStream = new MemoryStream();
			settings.PartsLibraryStream = new MemoryStream();

			int version;
			try
			{
				// Load returns a version number. Negative values mark older file formats and are
				// handled just below. The value is checked again later: -1 picks the older library
				// path, and any negative value picks the older fabricate template path.
				version = settings.Load( dialog.FileName, ValleLia.Application.EntityInfos );
			}
			catch ( Exception exception )
			{
				// A load failure shows the exception message in parentheses after the error text
				// and returns. Nothing has been imported at this point.
				ValleLia.Application.MessageBox.ShowError( "ファイルの読み込みでエラーが発生しました。" + "\n（" + exception.Message + "）", this.importToolStripMenuItem.Text );
				GC.KeepAlive( this );
				return;
			}

			if ( version < 0 )
			{
				// For -3 only a message is shown. For -2 the pipe insert length and cut length
				// settings are first converted through PathConvertInfos, read from
				// "PartsPathConvertGUID.txt" in the parts program folder. Any other negative
				// value, such as -1, shows the same message as -2 without converting.
				if ( version == -3 )
				{
					ValleLia.Application.MessageBox.ShowInformation( "Rebro2011 BETA1 の設定ファイルが選択されました。", this.importToolStripMenuItem.Text );
				}
				else if ( version == -2 )
				{
					PathConvertInfos infos = new PathConvertInfos();
					infos.Load( ValleLia.Application.Directories.Parts.ProgramFiles + "PartsPathConvertGUID.txt" );
					settings.PipeInsertLengthSettings.Convert( infos );
					settings.CutLengthSettings.Convert( infos );
					ValleLia.Application.MessageBox.ShowInformation( "Rebro2008 の設定ファイルが選択されました。", this.importToolStripMenuItem.Text );
				}
				else
				{
					ValleLia.Application.MessageBox.ShowInformation( "Rebro2008 の設定ファイルが選択されました。", this.importToolStripMenuItem.Text );
				}
			}
			// These three conversions run on every loaded file, whatever its version, before the
			// ID checks below look at settings.IDs.
			ConvertRouteInfomationFormatKeys( settings.LocalSettings );
			ConvertRouteInfomationFormatSettings( settings );
			AddFloatingQuickAccessToolBarSetting( settings );
			// Each block below adds a newer panel ID when the file holds the older one, so the
			// newer panel is listed and takes the data. The old ID stays in IDs. For example, a
			// file containing "PrintPenWidths" also gets "Commands.Drawing.PrintPenSettingPanel",
			// and "Commands.Facility.OptionDrawingPipePanel" brings in two newer IDs.
			if ( settings.IDs.Contains("Commands.Architecture.SleeveSettingPanel2") )
			{
				settings.IDs.Add( "Entities.Architecture.SleeveSettingPanel2" );
			}
			if ( settings.IDs.Contains( "Commands.Facility.OptionWeldDBPanel" ) ) // この設定は「OptionFabricateDBPanel」にモード設定が含まれたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Facility.OptionFablicateDBPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Facility.OptionDrawingPipePanel" ) ) // そのユーザーの設定も反映するためここで追加を行う
			{
				settings.IDs.Add( "Commands.Facility.OptionDrawingPipe2Panel" );
				settings.IDs.Add( "Commands.Facility.OptionDrawingRulePanel" );
			}
			if ( settings.IDs.Contains( "PrintPenWidths" ) ) // この設定は「PrintPenSettingPanel」に拡張されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Drawing.PrintPenSettingPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionFabricateDuctOpeningPanel" ) ) // この設定は「OptionRectDuctOpeningPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Fabricate.OptionRectDuctOpeningPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionFabricateInsertLengthPanel" ) ) // この設定は「OptionPipeInsertLengthPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Fabricate.OptionPipeInsertLengthPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionBurringPanel" ) ) // この設定は「OptionBurringPanel」に移譲されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Fabricate.OptionBurringPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionFabricateListupPanel" ) ) // この設定は「OptionPipeLengthAccuracyPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Fabricate.OptionPipeLengthAccuracyPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionUnitChartPanel" ) ) // この設定は「OptionUnitChartPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Fabricate.OptionUnitChartPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionFabricateDuctChartPanel" ) ) // この設定は「OptionRectDuctChartPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Fabricate.OptionRectDuctChartPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionFabricateDuctMethodPanel" ) ) // この設定は「OptionRectDuctMethodPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Fabricate.OptionRectDuctMethodPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionFabricateTextPanel" ) ) // この設定は「Commands.Drawing.YOptionFabricateTextPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Drawing.YOptionFabricateTextPanel" );
			}
			if ( settings.IDs.Contains( "Commands.Drawing.OptionFabricateDuctTextPanel" ) ) // この設定は「Commands.Drawing.YOptionFabricateDuctTextPanel」に改名されたため、ユーザーが設定していれば既存の設定を落とさない
			{
				settings.IDs.Add( "Commands.Drawing.YOptionFabricateDuctTextPanel" );
			}

			// The returned collection is passed to IsConvertOldSettings in the main import loop.
			// It decides whether a panel takes the whole settings through ImportSettings or only
			// the local settings through ImportDatabaseSettings.
			System.Collections.Specialized.StringCollection oldIDs = ConvertOldIDs( settings );

			// The page gets the three sharing-enabled flags. Its SharingModeDocument,
			// SharingModeLibrary and SharingModeParts properties, read after it closes, decide
			// which shared areas are locked and how parts are reloaded.
			SettingsPageDialog page = new SettingsPageDialog( ValleLia.Application.SharingSettings.EnabledSharingDocument, ValleLia.Application.SharingSettings.EnabledSharingLibrary, ValleLia.Application.SharingSettings.EnabledSharingParts );
			page.Text = this.importToolStripMenuItem.Text;
			page.Explanation = "読み込む項目を選択してください。";

			// The warning text and IsImportSettings are set when the file holds an item that is
			// applied as soon as it is read. Parts items count only outside the academic option.
			// Both blocks set the same text, so either one is enough.
			if ( !ValleLia.Application.Info.AcademicOption )
			{
				if ( settings.IDs.Contains( "UserParts" ) || settings.IDs.Contains( "SystemParts" ) || settings.IDs.Contains( "UserDesignSymbol" ) || settings.IDs.Contains( "SystemDesignSymbol" ) || settings.IDs.Contains( "PartsLibrary" ) )
				{
					page.Explanation = "読み込む項目を選択してください。" + "\n" + "※一部の設定は読み込みと同時に反映されます。\n" + "※反映されると現在の内容は失われます。";
					page.IsImportSettings = true;
				}
			}
			if ( settings.IDs.Contains( "Frames" ) || settings.IDs.Contains( "Layouts" ) || settings.IDs.Contains( "Library" ) || settings.IDs.Contains( "AutoConnectionSettings" ) || settings.IDs.Contains( "AutomaticConnectionSettings" ) || settings.IDs.Contains( "AggregateFiles" ) || settings.IDs.Contains( "PropertyExportSettings" ) || settings.IDs.Contains( "PropertyImportSettings" ) || settings.IDs.Contains( "LinkedChartSettings" ) || settings.IDs.Contains( "DataLinkSettings" ) || settings.IDs.Contains( "FabricateTemplates" ) || settings.IDs.Contains( "PolyPipeTemplates" ) || settings.IDs.Contains( "ExcludeRoomSettings" ) || settings.IDs.Contains( "FabricateDuctFilterSettings" ) || settings.IDs.Contains( "SmokeExhaustDiffuserSelectionTableSettings" ) || settings.IDs.Contains( "RevitSettings" ) || settings.IDs.Contains( "DordeNoImportSettings" ) || settings.IDs.Contains( "CheXSettings" ) || settings.IDs.Contains( "ANDPADSettings" ) || settings.IDs.Contains( "AggregateTemplates" ) || settings.IDs.Contains( "Forms.LocalFileSaveDirectorySettingPanel" ) )
			{
				page.Explanation = "読み込む項目を選択してください。" + "\n" + "※一部の設定は読み込みと同時に反映されます。\n" + "※反映されると現在の内容は失われます。";
				page.IsImportSettings = true;
			}

			// Each fixed item is offered only when the file contains its ID, and some only under a
			// product option or add-in flag. The first AddPage argument is the ID that GetChecked
			// returns later and that the import steps test.
			if ( settings.IDs.Contains( "Frames" ) )
			{
				page.AddPage( "Frames", "テンプレート・コマンド設定", "図枠集", "Cmd.Drawing.FrameSave" );
			}
			if ( settings.IDs.Contains( "Layouts" ) )
			{
				page.AddPage( "Layouts", "テンプレート・コマンド設定", "レイアウト集", "Cmd.Drawing.LayoutSave" );
			}
			if ( settings.IDs.Contains( "Library" ) )
			{
				page.AddPage( "Library", "ライブラリの設定", "Main.ShortcutBar" );

				// In library sharing mode the user is told that library settings load locally, and
				// the shortcut bar is switched to local mode at once. This happens while the list
				// is still being built, so it stays switched even if the page is then cancelled.
				if ( ValleLia.Application.SharingSettings.SharingModeLibrary )
				{
					ValleLia.Application.MessageBox.ShowInformation( "ライブラリの設定はローカルに読み込まれます。", "設定の読み込み" );
					ValleLia.Application.MainForm.ShortcutBar.SetLocalMode();
				}
			}
			if ( !ValleLia.Application.Info.ElectricOption )
			{
				// The old and new auto-connection IDs share one label, so a file holding both
				// shows two entries. Neither is offered under the electric option.
				if ( settings.IDs.Contains( "AutoConnectionSettings" ) )
				{
					page.AddPage( "AutoConnectionSettings", "テンプレート・コマンド設定", "自動接続の設定", "Cmd.Facility.AutomaticConnectionCreate" );
				}
				if ( settings.IDs.Contains( "AutomaticConnectionSettings" ) )
				{
					page.AddPage( "AutomaticConnectionSettings", "テンプレート・コマンド設定", "自動接続の設定", "Cmd.Facility.AutomaticConnectionCreate" );
				}
			}
			if ( settings.IDs.Contains( "AggregateFiles" ) )
			{
				page.AddPage( "AggregateFiles", "テンプレート・コマンド設定", "拾い集計の設定", "Cmd.Drawing.Aggregate" );
			}
			if ( settings.IDs.Contains( "AggregateTemplates" ) )
			{
				page.AddPage( "AggregateTemplates", "テンプレート・コマンド設定", "拾い集計テンプレートの設定", "Cmd.Drawing.AggregateTemplate" );
			}
			if ( settings.IDs.Contains( "PropertyExportSettings" ) )
			{
				page.AddPage( "PropertyExportSettings", "テンプレート・コマンド設定", "プロパティの保存の設定", "Cmd.Drawing.PropertyExport" );
			}
			if ( settings.IDs.Contains( "PropertyImportSettings" ) )
			{
				page.AddPage( "PropertyImportSettings", "テンプレート・コマンド設定", "プロパティの読み込みの設定", "Cmd.Drawing.PropertyImport" );
			}
			if ( settings.IDs.Contains( "LinkedChartSettings" ) )
			{
				page.AddPage( "LinkedChartSettings", "テンプレート・コマンド設定", "器具リストの設定", "Cmd.Drawing.LinkedChartCreate" );
			}
			if ( settings.IDs.Contains( "DataLinkSettings" ) )
			{
				page.AddPage( "DataLinkSettings", "テンプレート・コマンド設定", "データリンクの設定", "Cmd.Drawing.DataLink" );
			}
			if ( !ValleLia.Application.Info.ElectricOption ) // ITools.ICommands.GetCommand で電気情報が追加できなかった時に例外
			{
				if ( settings.IDs.Contains( "FabricateTemplates" ) )
				{
					page.AddPage( "FabricateTemplates", "テンプレート・コマンド設定", "加工テンプレートの設定", "Cmd.Fabricate.PipeFabricateChartExportExcel" );
				}
			}
			// The poly pipe template page needs PolykanOption, and each add-in page below needs
			// its add-in flag. The same flags guard the matching import steps further down.
			if ( ValleLia.Application.Info.PolykanOption )
			{
				if ( settings.IDs.Contains( "PolyPipeTemplates" ) )
				{
					page.AddPage( "PolyPipeTemplates", "テンプレート・コマンド設定", "ポリ管帳票出力テンプレートの設定", "Cmd.Drawing.PolyPipeListup" );
				}
			}
			if ( settings.IDs.Contains( "ExcludeRoomSettings" ) )
			{
				page.AddPage( "ExcludeRoomSettings", "テンプレート・コマンド設定", "ダンパーを挿入する部屋の除外設定", "Cmd.Architecture.FireCompartmentPartsCreateAutoDrawing" );
			}
			if ( settings.IDs.Contains( "FabricateDuctFilterSettings" ) )
			{
				page.AddPage( "FabricateDuctFilterSettings", "テンプレート・コマンド設定", "角ダクト加工帳票の絞り込み方法の設定", "Cmd.Fabricate.RectDuctChartSave" );
			}
			if ( settings.IDs.Contains( "SmokeExhaustDiffuserSelectionTableSettings" ) )
			{
				page.AddPage( "SmokeExhaustDiffuserSelectionTableSettings", "テンプレート・コマンド設定", "排煙口の選定表", "Cmd.Parts.SpotPartsCreate.Smoke" );
			}
			if ( settings.IDs.Contains( "IFCExportSettings" ) )
			{
				page.AddPage( "IFCExportSettings", "テンプレート・コマンド設定", "IFC出力の設定", "file_ifc" );
			}
			if ( ValleLia.Application.Info.RevitAddin )
			{
				if ( settings.IDs.Contains( "RevitSettings" ) )
				{
					page.AddPage( "RevitSettings", "アドインの設定", "Revitの設定", "Main.OpenDocument.Revit" );
				}
			}
			if ( ValleLia.Application.Info.DordeNoAddin )
			{
				if ( settings.IDs.Contains( "DordeNoImportSettings" ) )
				{
					page.AddPage( "DordeNoImportSettings", "アドインの設定", "SPIDER+からの読み込みの設定", "Cmd.Drawing.PropertyImport.DordeNo" );
				}
			}
			if ( ValleLia.Application.Info.CheXAddin )
			{
				if ( settings.IDs.Contains( "CheXSettings" ) )
				{
					page.AddPage( "CheXSettings", "アドインの設定", "CheX連携の設定", "Cmd.Drawing.PropertyImport.CheX" );
				}
			}
			if ( ValleLia.Application.Info.ANDPADAddin )
			{
				if ( settings.IDs.Contains( "ANDPADSettings" ) )
				{
					page.AddPage( "ANDPADSettings", "アドインの設定", "ANDPAD連携の設定", "Cmd.Drawing.ANDPADExport" );
				}
			}
			if ( ValleLia.Application.Info.BimXdAddin )
			{
				if ( settings.IDs.Contains( "BIMXDSettings" ) )
				{
					page.AddPage( "BIMXDSettings", "アドインの設定", "BIMXD連携の設定", "Cmd.IFCdirect.BimXdExport" );
				}
			}
			// Parts pages are offered only outside the academic option, matching the warning check
			// above. Each one is counted later toward the parts progress bar.
			if ( !ValleLia.Application.Info.AcademicOption )
			{
				if ( settings.IDs.Contains( "UserParts" ) )
				{
					page.AddPage( "UserParts", "部材の設定", "ユーザー部材", "Cmd.Parts.SpotPartsCreate.UserParts" );
				}
				if ( settings.IDs.Contains( "SystemParts" ) )
				{
					page.AddPage( "SystemParts", "部材の設定", "システム部材情報", "Cmd.Parts.SpotPartsCreateDialogDropDown.Import" );
				}
				if ( settings.IDs.Contains( "UserDesignSymbol" ) )
				{
					page.AddPage( "UserDesignSymbol", "部材の設定", "ユーザー記号", "Cmd.Parts.SpotPartsCreate.TabUserDesignSymbol" );
				}
				if ( settings.IDs.Contains( "SystemDesignSymbol" ) )
				{
					page.AddPage( "SystemDesignSymbol", "部材の設定", "システム記号情報", "Cmd.Parts.SpotPartsCreate.TabSystemDesignSymbol" );
				}
				if ( settings.IDs.Contains( "PartsLibrary" ) )
				{
					page.AddPage( "PartsLibrary", "部材の設定", "ライブラリ", "Main.ShortcutBar" );
				}
			}

			// Walks every root of the settings tree from last to first. A panel with child nodes
			// offers only its children, listed under the block, panel and child texts. A panel
			// without children offers itself. When the file contains "OptionSettings", every panel
			// in the tree is offered, whatever its own ID.
			for ( int i = this.localSettingPageTree.Count - 1; i >= 0; i-- )
			{
				foreach ( TreeNode block in this.localSettingPageTree[i].Nodes )
				{
					foreach ( TreeNode panel in block.Nodes )
					{
						if ( panel.FirstNode != null )
						{
							foreach ( TreeNode panel2 in panel.Nodes )
							{
								if ( !settings.IDs.Contains( panel2.Name ) && !settings.IDs.Contains( "OptionSettings" ) )
								{
									continue;
								}
								page.AddPage( panel2.Name, block.Text, panel.Text, panel2.Text, panel2.ImageKey, true );
							}
							continue;
						}
						if ( !settings.IDs.Contains( panel.Name ) && !settings.IDs.Contains( "OptionSettings" ) )
						{
							continue;
						}
						page.AddPage( panel.Name, block.Text, panel.Text, panel.ImageKey, true );
					}
				}
			}
			// Cancelling the selection returns before any lock is taken or any setting is written.
			if ( ValleLia.Application.ModalDialog.Show( page ) != DialogResult.OK )
			{
				GC.KeepAlive( this );
				return;
			}

			// numberOfProcess counts the selected parts items, from 0 to 5, and later sizes the
			// parts progress bar. The confirmation is asked only when all five are selected and
			// the ignore parameter is not yet set.
			StringCollection ids = page.GetChecked();
			int numberOfProcess = 0;
			if ( ids.Contains( "UserParts" ) ) numberOfProcess++;
			if ( ids.Contains( "SystemParts" ) ) numberOfProcess++;
			if ( ids.Contains( "UserDesignSymbol" ) ) numberOfProcess++;
			if ( ids.Contains( "SystemDesignSymbol" ) ) numberOfProcess++;
			if ( ids.Contains( "PartsLibrary" ) ) numberOfProcess++;

			if ( numberOfProcess == 5 )
			{
				if ( !ValleLia.Application.Parameters.GetBoolean( "LocalSettingsDialog.LoadPartsMessage.Ignore", false ) )
				{
					InfomationYesNoDialog dlg = new InfomationYesNoDialog();
					dlg.ToOkCancelButton();
					dlg.Text = exportToolStripMenuItem.Text;
					dlg.Message = "「部材の設定」を含めて一括で読み込みます。\n部材データが多い場合、読み込みに時間がかかります。";
					DialogResult result = ValleLia.Application.ModalDialog.Show( dlg );
					// The ignore choice is saved before the result is checked, so it sticks even
					// when the user cancels this confirmation.
					if ( dlg.Ignore ) ValleLia.Application.Parameters.set_Boolean( "LocalSettingsDialog.LoadPartsMessage.Ignore", true );
					if ( result != DialogResult.OK )
					{
						GC.KeepAlive( this );
						return;
					}
				}
			}

			Cursor oldCursor = this.Cursor;
			// The wait cursor is undone at every later exit: after a failed write start, in the
			// catch before the rethrow, and at the end of the method.
			this.Cursor = ValleLia.Application.Cursors[ "WaitCursor" ];

			// Called before the tree is walked again for ISharingSettingsPanel and
			// ILocalSettingsPanel tags on its nodes.
			this.DelayCreatePanels();

			// writeStart, libraryWriteStart and partsWriteStart are passed to
			// EnterEditModeAndWriteStart. The three writeStartX flags decide which WriteEnd calls
			// the finally block makes. Frames and layouts set both document flags. A sharing panel
			// sets only writeStart, so it alone does not lead to WriteEndDocument.
			bool writeStart = false;
			bool libraryWriteStart = false;
			bool partsWriteStart = false;
			bool writeStartDocument = false;
			bool writeStartLibrary = false;
			bool writeStartParts = false;
			if ( page.SharingModeDocument ) // ドキュメントの共有あり
			{
				if ( ids.Contains( "Frames" ) )
				{
					writeStart = true;
					writeStartDocument = true;
				}
				if ( ids.Contains( "Layouts" ) )
				{
					writeStart = true;
					writeStartDocument = true;
				}
				// In document sharing mode, any selected node whose Tag is an
				// ISharingSettingsPanel sets writeStart. Children are checked for panels that have
				// them, and the panel itself for those that don't.
				for ( int i = this.localSettingPageTree.Count - 1; i >= 0; i-- )
				{
					foreach ( TreeNode block in this.localSettingPageTree[i].Nodes )
					{
						foreach ( TreeNode panel in block.Nodes )
						{
							if ( panel.FirstNode != null )
							{
								foreach ( TreeNode panel2 in panel.Nodes )
								{
									if ( panel2.Tag is ISharingSettingsPanel && ids.Contains( panel2.Name ) )
									{
										writeStart = true;
										break;
									}
								}
								continue;
							}
							if ( panel.Tag is ISharingSettingsPanel && ids.Contains( panel.Name ) )
							{
								writeStart = true;
								break;
							}
						}
					}
				}
			}
			if ( page.SharingModeLibrary ) // 汎用の共有あり
			{
				if ( ids.Contains( "PartsLibrary" ) )
				{
					libraryWriteStart = true;
					writeStartLibrary = true;
				}
			}
			// Any of the four parts items, but not PartsLibrary, needs the parts lock.
			// PartsLibrary is covered by the library sharing flags above.
			if ( page.SharingModeParts ) // 部材情報の共有あり
			{
				if ( ids.Contains( "UserParts" ) || ids.Contains( "SystemParts" ) || ids.Contains( "UserDesignSymbol" ) || ids.Contains( "SystemDesignSymbol" ) )
				{
					partsWriteStart = true;
					writeStartParts = true;
				}
			}

			// SharingModeChecked follows the page's document mode for the import. The previous
			// value is restored on every path that follows.
			bool oldSharingModeChecked = this.SharingModeChecked;
			this.SharingModeChecked = page.SharingModeDocument;
			// When the write start fails, only the cursor and sharing mode are restored. No
			// WriteEnd or Unlock call is made, because the try whose finally makes them has not
			// been entered yet.
			if ( !this.EnterEditModeAndWriteStart( writeStart, libraryWriteStart, partsWriteStart, writeStartDocument, writeStartLibrary, writeStartParts ) )
			{
				this.Cursor = oldCursor;
				this.SharingModeChecked = oldSharingModeChecked;
				return;
			}

			// The catch restores the cursor and sharing mode and rethrows. The finally then still
			// ends the writes and unlocks, but the refresh steps after it run only when nothing
			// was thrown.
			try
			{
			// The construct division is imported first, searching only the second root of the
			// tree. A LoadVersion below 2 (for example 1) is converted against the default
			// "ConstructDivisionSetting.dat" first. The parent panel's ImportSettings receives the
			// data, and both loops stop after the first match.
			bool importConstructDivision = false;
			foreach ( TreeNode block in localSettingPageTree[ 1 ].Nodes )
			{
				foreach ( TreeNode panel in block.Nodes )
				{
					if ( panel.FirstNode != null )
					{
						ILocalSettingsPanel lsp = panel.Tag as ILocalSettingsPanel;
						if ( lsp != null )
						{
							foreach ( TreeNode child in panel.Nodes )
							{
								if ( ids.Contains( child.Name ) )
								{
									if ( child.Name == "Commands.Electric.ConstructDivisionSettingPanel" )
									{
										if ( 2 > settings.ConstructDivisionSetting.LoadVersion ) // 今回読み込んで変換を行う設定は施工区分があれば上書きを行う
										{
											ConstructDivisionSetting dest = new ConstructDivisionSetting();
											dest.Load( ValleLia.Application.Directories.DefaultLocalDataFiles + "ConstructDivisionSetting.dat" );
											settings.ConstructDivisionSetting.Convert( dest );
										}
										ReplaceConstructID( settings.ConstructDivisionSetting );
										lsp.ImportSettings( settings );
										importConstructDivision = true;
										break;
									}
								}
							}
						}
					}
				}
				if ( importConstructDivision ) break;
			}
			// A RefrigerantSizeSetting with LoadVersion below 3, for example 2, is converted here,
			// before the main loop passes settings to its panel.
			if ( ids.Contains( "Commands.Facility.RefrigerantSizeSettingPanel" ) )
			{
				if ( 3 > settings.RefrigerantSizeSetting.LoadVersion ) // 読み込みで古いバージョルの場合は変換を行う
				{
					settings.RefrigerantSizeSetting.Convert2025();
				}
			}
			// Selecting any one of these three options builds the electric materials and purposes
			// from fresh default data and "ElectricMaterials.xml". This happens before the panels
			// import.
			if ( ids.Contains( "Commands.Drawing.OptionLayersSettingPanel" ) || ids.Contains( "Commands.Facility.OptionPurposeConfigurePanel" ) || ids.Contains( "Commands.OptionPartsSubsetPanel" ) ) // ElectricMaterials経由の同時処理が必要なオプション
			{
				ElectricMaterials electricMaterials = ElectricMaterials.Load( ValleLia.Application.Directories.Files + "ElectricMaterials.xml" );
				LocalSettingsData defaultData = ValleLia.Application.LocalSettingsData.GetDefaultData( false );
				settings.CreateElectricMaterialAndPurpose( defaultData, electricMaterials );
			}
			if ( ids.Contains( "Forms.LocalFileSaveDirectorySettingPanel" ) )
			{
				LocalFileSaveDirectorySetting directorys = new LocalFileSaveDirectorySetting( ValleLia.Application.Info.CompanyName, ValleLia.Application.Info.ProductName, ValleLia.Application.Info.AcademicOption );
				// When this load reports true, a restart is marked as required for the directory
				// settings panel through the dialog's restart condition and status.
				if ( directorys.RoadRebroLocalSettings( settings, ValleLia.Application.Directories.CommonData, ValleLia.Application.Directories.LocalData, ValleLia.Application.Directories.Temporary ) )
				{
					this.data.RestartCondition.AddRestartRequiredClass( "Forms.LocalFileSaveDirectorySettingPanel" );
					this.status.RequiredRestart = true;
				}
			}
			// The main import uses the same traversal as the listing. A selected node tagged
			// ILocalSettingsPanel gets ImportSettings with the whole data, unless
			// IsConvertOldSettings matches it through oldIDs. In that case only an
			// IDrawingExpressionPanel receives the local settings, and any other panel gets
			// nothing.
			for ( int i = this.localSettingPageTree.Count - 1; i >= 0; i-- )
			{
				foreach ( TreeNode block in this.localSettingPageTree[i].Nodes )
				{
					foreach ( TreeNode panel in block.Nodes )
					{
						if ( panel.FirstNode != null )
						{
							foreach ( TreeNode panel2 in panel.Nodes )
							{
								ILocalSettingsPanel lsp = panel2.Tag as ILocalSettingsPanel;
								if ( lsp != null && ids.Contains( panel2.Name ) )
								{
									// 古い形式の設定読み込みは新パネルで処理を行う
									if ( !this.IsConvertOldSettings( oldIDs, panel2 ) )
									{
										lsp.ImportSettings( settings );
									}
									else
									{
										// 一式ごとの読み込みはダイアログに対応する設定があるとき実行する
										IDrawingExpressionPanel dbPanel = panel2.Tag as IDrawingExpressionPanel;
										if ( dbPanel != null )
										{
											dbPanel.ImportDatabaseSettings( settings.LocalSettings );
										}
									}
								}
							}
							continue;
						}
						ILocalSettingsPanel lsp2 = panel.Tag as ILocalSettingsPanel;
						if ( lsp2 != null && ids.Contains( panel.Name ) )
						{
							// 上ですでに処理を行った施工区分は変換をしない
							if ( panel.Name != "Commands.Electric.ConstructDivisionSettingPanel" )
							{
								// Article marks are converted only when
								// GetConstructDivisionSetting returns a setting. A LoadVersion
								// below 5, for example 4, gets the full conversion against the
								// default "ArticleMarkSetting.dat" plus the wiring material
								// property conversions. Version 5 or above only has its
								// construction IDs updated. With no construct setting, the panel
								// imports the data unconverted.
								if ( panel.Name == "Commands.Electric.ArticleMarkSettingPanel" )
								{
									ConstructDivisionSetting construct = GetConstructDivisionSetting();
									if ( construct != null )
									{
										if ( 5 > settings.ArticleMarkSetting.LoadVersion )
										{
											ArticleMarkSetting articleMark = new ArticleMarkSetting();
											articleMark.Load( ValleLia.Application.Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat" );
											settings.ArticleMarkSetting.Convert( articleMark, construct );
											settings.ArticleMarkSetting.ConvertWiringMaterialProperty2020( articleMark );
											settings.ArticleMarkSetting.ConvertWiringMaterialProperty2021();
										}
										else
										{
											settings.ArticleMarkSetting.UpdateConstructionID( construct );
										}
									}
								}

								// 古い形式の設定読み込みは新パネルで処理を行う
								if ( !this.IsConvertOldSettings( oldIDs, panel ) )
								{
									lsp2.ImportSettings( settings );
								}
								else
								{
									// 一式ごとの読み込みはダイアログに対応する設定があるとき実行する
									IDrawingExpressionPanel dbPanel2 = panel.Tag as IDrawingExpressionPanel;
									if ( dbPanel2 != null )
									{
										dbPanel2.ImportDatabaseSettings( settings.LocalSettings );
									}
								}
							}
						}
					}
				}
			}

			// パターンの情報が必要なので後で処理を行なう
			if ( ids.Contains( "Frames" ) )
			{
				this.LoadFrames( settings );
			}
			if ( ids.Contains( "Layouts" ) )
			{
				this.LoadLayouts( settings );
			}
			if ( ids.Contains( "Library" ) )
			{
				// A version of -1 hands ShortcutPanelInfo, when present, to the shortcut bar.
				// Every other version rewinds the library stream and imports from it.
				if ( version == -1 )
				{
					if ( settings.ShortcutPanelInfo != null )
					{
						ValleLia.Application.MainForm.ShortcutBar.SetShortcutPanelInfo( settings.ShortcutPanelInfo );
					}
				}
				else
				{
					settings.LibraryStream.Position = 0;
					ValleLia.Application.MainForm.ShortcutBar.Import( settings.LibraryStream );
				}
			}
			if ( ids.Contains( "AutoConnectionSettings" ) )
			{
				// Both auto-connection IDs write the same "AutomaticConnectionSettings.xml". If
				// both are selected, the newer one below runs second and its file is the one that
				// stays.
				AutomaticConnectionSettings setting = new AutomaticConnectionSettings();
				settings.OldAutoConnectionSettingsStream.Position = 0;
				setting.LoadOldVersion( settings.OldAutoConnectionSettingsStream );
				setting.Save( ValleLia.Application.Directories.LocalDataFiles + "AutomaticConnectionSettings.xml" );
			}
			if ( ids.Contains( "AutomaticConnectionSettings" ) )
			{
				AutomaticConnectionSettings setting = new AutomaticConnectionSettings();
				settings.AutomaticConnectionSettingsStream.Position = 0;
				setting.Read( settings.AutomaticConnectionSettingsStream );
				setting.Save( ValleLia.Application.Directories.LocalDataFiles + "AutomaticConnectionSettings.xml" );
			}
			if ( ids.Contains( "AggregateFiles" ) )
			{
				settings.AggregateFilesStream.Position = 0;
				// The application's live AggregateFiles object is loaded and then saved, so the
				// in-memory list and its file both hold the imported data.
				ValleLia.Application.AggregateFiles.Load( settings.AggregateFilesStream, ValleLia.Application.AggregateInfos );
				ValleLia.Application.AggregateFiles.Save( ValleLia.Application.Directories.LocalDataFiles + "AggregateFiles.dat" );
			}
			if ( ids.Contains( "AggregateTemplates" ) )
			{
				// The import is read into a separate folder first, so the current templates stay
				// when reading fails; then the folder is replaced, so templates missing from the
				// imported file do not survive the import.
				string directory = ValleLia.Application.Directories.LocalDataFiles + "AggregateTemplate";
				// A leftover "_import" folder is deleted first, so the staged folder holds only
				// files from this stream. The target is removed before Directory.Move, because
				// Move throws when the destination already exists.
				if ( Directory.Exists( directory + "_import" ) )
				{
					Directory.Delete( directory + "_import", true );
				}
				settings.AggregateTemplatesStream.Position = 0;
				ValleLia.Tools.SectionFileReader.ReadFiles( settings.AggregateTemplatesStream, directory + "_import" );
				if ( Directory.Exists( directory ) )
				{
					Directory.Delete( directory, true );
				}
				Directory.Move( directory + "_import", directory );
			}
			if ( ids.Contains( "PropertyExportSettings" ) )
			{
				settings.PropertyExportSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "PropertyExport.dat" );
			}
			if ( ids.Contains( "PropertyImportSettings" ) )
			{
				settings.PropertyImportSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "PropertyImport.dat", false ); // 読み込まない
			}
			if ( ids.Contains( "LinkedChartSettings" ) )
			{
				settings.LinkedChartSettings.Write( ValleLia.Application.Directories.LocalDataFiles + "LinkedChartSettings.dat" );
			}
			if ( ids.Contains( "DataLinkSettings" ) )
			{
				settings.DataLinkSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "DataLinkSettings.dat" );
				settings.IDs.Add( "DataLinkSettings" );
			}
			if ( ids.Contains( "FabricateTemplates" ) )
			{
				string directory2 = ValleLia.Application.Directories.LocalDataFiles + "FabricateTemplate";
				// Older formats start from the templates currently saved in the local data folder.
				// The old stream is read into that object, and the result is saved back there,
				// with no staging folder.
				if ( version < 0 )
				{
					YFabricateTemplates loadTemplate = new YFabricateTemplates();
					loadTemplate.Load( ValleLia.Application.Directories.LocalDataFiles );
					settings.FabricateTemplatesStream.Position = 0;
					loadTemplate.ReadOldVersion( settings.FabricateTemplatesStream, directory2 );
					loadTemplate.Save( ValleLia.Application.Directories.LocalDataFiles );
				}
				else
				{
					// Read into a separate folder first, so a failed read keeps the current templates.
					if ( Directory.Exists( directory2 + "_import" ) )
					{
						Directory.Delete( directory2 + "_import", true );
					}
					settings.FabricateTemplatesStream.Position = 0;
					ValleLia.Tools.SectionFileReader.ReadFiles( settings.FabricateTemplatesStream, directory2 + "_import" );
					if ( Directory.Exists( directory2 ) )
					{
						Directory.Delete( directory2, true );
					}
					Directory.Move( directory2 + "_import", directory2 );
				}
			}
			if ( ids.Contains( "PolyPipeTemplates" ) )
			{
				string directory3 = ValleLia.Application.Directories.LocalDataFiles + "PolyPipeTemplate";
				// Read into a separate folder first, so a failed read keeps the current templates.
				if ( Directory.Exists( directory3 + "_import" ) )
				{
					Directory.Delete( directory3 + "_import", true );
				}
				settings.PolyPipeTemplatesStream.Position = 0;
				ValleLia.Tools.SectionFileReader.ReadFiles( settings.PolyPipeTemplatesStream, directory3 + "_import" );
				if ( Directory.Exists( directory3 ) )
				{
					Directory.Delete( directory3, true );
				}
				Directory.Move( directory3 + "_import", directory3 );
			}
			if ( ids.Contains( "ExcludeRoomSettings" ) )
			{
				// Each of these four Load methods takes the whole loaded data and handles its own
				// section.
				this.LoadExcludeRoomSettings( settings );
			}
			if ( ids.Contains( "FabricateDuctFilterSettings" ) )
			{
				this.LoadFabricateDuctFilterSettings( settings );
			}
			if ( ids.Contains( "SmokeExhaustDiffuserSelectionTableSettings" ) )
			{
				this.LoadSmokeExhaustDiffuserSelectionTableSettings( settings );
			}
			if ( ids.Contains( "IFCExportSettings" ) )
			{
				this.LoadIFCExportSettings( settings );
			}
			// Each add-in section is saved only when its add-in flag is on and its ID was
			// selected, the same condition used when listing it.
			if ( ValleLia.Application.Info.RevitAddin )
			{
				if ( ids.Contains( "RevitSettings" ) )
				{
					this.LoadRevitSettings( settings );
				}
			}
			if ( ValleLia.Application.Info.DordeNoAddin )
			{
				if ( ids.Contains( "DordeNoImportSettings" ) )
				{
					// PropertyImport.DordeNo側は上で読み込み
					settings.DordeNoImportSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "DordeNoImport.dat", true ); // 読み込み後に補正を行う
					settings.DordeNoImportJSONForIlluminanceSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "DordeNoImportJSON.dat", true );
					settings.DordeNoImportJSONForPressureSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "DordeNoImportJSONForPressure.dat", true );
				}
			}
			if ( ValleLia.Application.Info.CheXAddin )
			{
				if ( ids.Contains( "CheXSettings" ) )
				{
					// PropertyImport.CheX側は上で読み込み
					settings.CheXImportSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "CheXImport.dat", false ); // 上で読み込んでいるので自動で補正しない
					settings.CheXExportSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "CheXExport.dat" );
				}
			}
			if ( ValleLia.Application.Info.ANDPADAddin )
			{
				if ( ids.Contains( "ANDPADSettings" ) )
				{
					settings.ANDPADExportSettings.Save( ValleLia.Application.Directories.LocalDataFiles + "ANDPADExport.dat" );
				}
			}
			if ( ValleLia.Application.Info.BimXdAddin )
			{
				if ( ids.Contains( "BIMXDSettings" ) )
				{
					// This section has no file of its own. It is copied from the loaded local
					// settings into this dialog's data.LocalSettings under the same dialog key.
					ExportSettings_Pset bimXdSettings = new ExportSettings_Pset();
					bimXdSettings.Load( settings.LocalSettings, "Cmd.IFCdirect.BimXdDrawingInfoDialog" );
					bimXdSettings.Save( data.LocalSettings, "Cmd.IFCdirect.BimXdDrawingInfoDialog" );
				}
			}

			// The progress bar's maximum is one more than the selected parts count, so three
			// selected items give a maximum of 4. Each Load method returns pairs of destination
			// (Item1) and staged source (Item2), which are moved only afterwards. PartsLibrary
			// uses the library sharing mode, and the others use the parts sharing mode.
			if ( numberOfProcess > 0 )
			{
				List<Tuple<string, string>> moveFiles = new List<Tuple<string, string>>();
				numberOfProcess++;
				string title = "設定の読み込み";
				ValleLia.Application.ProgressBar.Start( true, title, 0, numberOfProcess, 1, 1000, title, this );
				System.Windows.Forms.Application.DoEvents();
				bool stepResult = false;
				if ( ids.Contains( "UserParts" ) ) // ここから
				{
					moveFiles.AddRange( this.LoadUserParts( settings, page.SharingModeParts ) );
					stepResult = ValleLia.Application.ProgressBar.PerformStep();
				}
				// Each later parts step runs only while the previous PerformStep call returned
				// false, so once PerformStep returns true the remaining parts steps are skipped
				// and the file moves below are not run.
				if ( !stepResult && ids.Contains( "SystemParts" ) )
				{
					moveFiles.AddRange( this.LoadSystemParts( settings, page.SharingModeParts ) );
					stepResult = ValleLia.Application.ProgressBar.PerformStep();
				}
				if ( !stepResult && ids.Contains( "UserDesignSymbol" ) )
				{
					moveFiles.AddRange( this.LoadUserDesignSymbol( settings, page.SharingModeParts ) );
					stepResult = ValleLia.Application.ProgressBar.PerformStep();
				}
				if ( !stepResult && ids.Contains( "SystemDesignSymbol" ) )
				{
					moveFiles.AddRange( this.LoadSystemDesignSymbol( settings, page.SharingModeParts ) );
					stepResult = ValleLia.Application.ProgressBar.PerformStep();
				}
				if ( !stepResult && ids.Contains( "PartsLibrary" ) )
				{
					moveFiles.AddRange( this.LoadPartsLibrary( settings, page.SharingModeLibrary ) );
					stepResult = ValleLia.Application.ProgressBar.PerformStep();
				} // ここで参照されている画像を移動・削除して良いかの判定を行う

				// The queued moves run only when the last PerformStep returned false. Whether or
				// not they run, the parent folders of every staged path are still deleted in the
				// loop after this block.
				if ( !stepResult )
				{
					ValleLia.Application.ProgressBar.End();

					string title2 = "設定の読み込み";
					// A second bar is started with one step per queued pair, and each pair steps
					// it once, whatever was done for it.
					ValleLia.Application.ProgressBar.Start( false, title2, 0, moveFiles.Count, 1, 1000, title2, this );
					System.Windows.Forms.Application.DoEvents();
					foreach ( Tuple<string, string> info in moveFiles )
					{
						if ( Directory.Exists( info.Item2 ) )
						{
							// A staged LibraryImages folder is merged into the destination file by
							// file. Because File.Copy does not overwrite by default, an image
							// already present throws, is skipped, and keeps its current content.
							if ( info.Item2.EndsWith( "\\LibraryImages" ) )
							{
								string[] ary = Directory.GetFiles( info.Item2, "*" );
								foreach ( string key in ary )
								{
									try
									{
										File.Copy( key, info.Item1 + @"\" + System.IO.Path.GetFileName( key ) );
									}
									catch ( Exception )
									{
									}
								}
							}
							else
							{
								// Other folders replace the destination entirely. Directory.Move
								// only works within one volume, so a destination on a different
								// root is filled by DirectoryCopy instead.
								if ( Directory.Exists( info.Item1 ) ) Directory.Delete( info.Item1, true );
								if ( StringConvert.IsSameRoot( info.Item2, info.Item1 ) )
								{
									Directory.Move( info.Item2, info.Item1 );
								}
								else
								{
									ValleLia.Application.Directories.DirectoryCopy( info.Item2, info.Item1, true );
								}
							}
						}
						else if ( File.Exists( info.Item2 ) )
						{
							// A staged single file replaces the destination by deleting it and
							// then copying.
							if ( File.Exists( info.Item1 ) ) File.Delete( info.Item1 );
							File.Copy( info.Item2, info.Item1 );
						}
						ValleLia.Application.ProgressBar.PerformStep();
					}
				}

				foreach ( Tuple<string, string> info in moveFiles )
				{
					// Several pairs can share a parent folder. The existence check means only the
					// first one deletes it, through Temporary.DeleteFolder.
					string parentDirectory = Directory.GetParent( info.Item2 ).ToString() + "";
					if ( Directory.Exists( parentDirectory ) )
					{
						ValleLia.Application.Temporary.DeleteFolder( parentDirectory );
					}
				}
				// When the moves ran, this ends the second bar. Otherwise it ends the one started
				// for the parts steps.
				ValleLia.Application.ProgressBar.End();
			} // ここまで
			}
			catch
			{
				this.Cursor = oldCursor;
				this.SharingModeChecked = oldSharingModeChecked;
				throw;
			}
			finally
			{

			// Each WriteEnd call is made only for an area that was started. The library and parts
			// unlocks follow the write ends, on both normal and exception exits.
			if ( writeStartDocument )
			{
				ValleLia.Application.SharingSettings.WriteEndDocument();
			}

			if ( writeStartLibrary )
			{
				ValleLia.Application.SharingSettings.WriteEndLibrary();
			}
			if ( writeStartParts )
			{
				ValleLia.Application.SharingSettings.WriteEndParts();
			}
			if ( libraryWriteStart )
			{
				ValleLia.Application.SharingSettings.UnlockLibrary();
			}
			if ( partsWriteStart )
			{
				ValleLia.Application.SharingSettings.UnlockParts();
			}
			}
			// After the locks are released, the parts caches are reloaded for each selected item,
			// choosing the sharing or local reset by the page's parts mode. PartsLibrary reloads
			// the shortcut bar.
			if ( ids.Contains( "UserParts" ) )
			{
				if ( page.SharingModeParts ) ValleLia.Application.ResetSpotPartsUserSharing();
				else ValleLia.Application.ResetSpotPartsUserLocal();
			}
			if ( ids.Contains( "SystemParts" ) ) ValleLia.Application.ResetSpotPartsSystem();
			if ( ids.Contains( "UserDesignSymbol" ) )
			{
				if ( page.SharingModeParts ) ValleLia.Application.ResetSpotPartsUserDesignSymbolSharing();
				else ValleLia.Application.ResetSpotPartsUserDesignSymbolLocal();
			}
			if ( ids.Contains( "SystemDesignSymbol" ) ) ValleLia.Application.ResetSpotPartsSystem();
			if ( ids.Contains( "PartsLibrary" ) ) ValleLia.Application.MainForm.ShortcutBar.Load();
			// Layouts and frames are refreshed and every panel gets the AfterImport message. The
			// visible panel, when it is an ILocalSettingsPanel, is updated so it shows the
			// imported values before the sharing mode and cursor are restored.
			this.UpdateLayoutsAndFrames();
			this.SendActionMessage( new LocalSettingsPanelActionMessageArgs( this, LocalSettingsPanelMessageAction.AfterImport ) );
			if ( this.visiblePanel != null )
			{
				ILocalSettingsPanel localSettingsPanel = this.visiblePanel as ILocalSettingsPanel;
				if ( localSettingsPanel != null )
				{
					localSettingsPanel.UpdatePanel( this );
				}
			}
			this.SharingModeChecked = oldSharingModeChecked;
			this.Cursor = oldCursor;
		}
	}
}
