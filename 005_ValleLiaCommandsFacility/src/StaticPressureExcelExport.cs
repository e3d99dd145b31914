/*
 * Builds an Excel report from a SpreadsheetGear template: either a pressure loss (static pressure)
 * calculation per duct system, or a smoke exhaust report with outlet, fan and duct sheets.
 * OnInitialize reads the arguments into commandMode and calledGroup, and OnStart calls ExportExcel
 * once and then ends the command. ExportExcel checks the simulation panel selection, gathers smoke
 * sheet data when needed and asks for a target file. ExportStaticPressureExcel then opens the
 * template, fills copies of its template sheets, deletes the templates and saves. The smoke data
 * carries a dictionary from area ID to the rows of every diffuser in that area, so that diffusers
 * sharing an area are written together under the first one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using SpreadsheetGear;

using ValleLia.Commands.Drawing;
using ValleLia.Commands.DWGdirect;
using ValleLia.Commands.Fabricate;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 静圧計算書Excel出力
	/// </summary>
	public class StaticPressureExcelExport : Command
	{
		/// <summary>Where the export was started from: the simulation panel (the third argument
		/// absent), or for smoke exhaust the simulation panel or the smoke exhaust area panel.</summary>
		private enum CommandMode
		{
			FromSimulationPanel,
			SmokeFromSimulationPanel,
			SmokeFromAreaPanel,
		}

		/// <summary>
		/// Set from the second argument. When true, the duct sheets cover every system the panel
		/// returns as selected; otherwise they cover only the document's single selected system.
		/// </summary>
		bool calledGroup = false;
		/// <summary>
		/// Template file and sheet names, resolved under Directories.Templates. The smoke workbook
		/// supplies an outlet sheet and a duct sheet, while the plain workbook is addressed by one
		/// duct sheet name.
		/// </summary>
		const string bookName_Smoke = "SmokeStaticPressureTemplate.xlsx";
		const string sheetNamea1_Smoke = "SmokeOutletTemplate";
		const string sheetNamea2_Smoke = "SmokeStaticPressureTemplate";
		const string bookName = "StaticPressureTemplate.xlsx";
		const string sheetName = "StaticPressureTemplate";

		/// <summary>
		/// Chosen once in OnInitialize and read by almost every method. It picks the template,
		/// which sheets are built and deleted, and which formulas are written.
		/// </summary>
		CommandMode commandMode;

		private bool IsSmokeMode
		{
			get
			{
				return this.commandMode == CommandMode.SmokeFromSimulationPanel || this.commandMode == CommandMode.SmokeFromAreaPanel;
			}
		}

		/// <summary>
		/// True for both modes started from the simulation panel. These modes require a valid
		/// selected duct group and produce one static pressure sheet per system.
		/// </summary>
		private bool IsSimulationPanel
		{
			get
			{
				return this.commandMode == CommandMode.FromSimulationPanel || this.commandMode == CommandMode.SmokeFromSimulationPanel;
			}
		}

		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
		}

		/// <summary>
		/// Returns false when fewer than two arguments are given. With exactly three, the value
		/// "SmokeFromSimulationPanel" selects that mode and any other third value selects the area
		/// panel mode. Two arguments, or more than three, give the plain simulation panel mode. For
		/// example, { x, "Group" } exports all selected systems in plain mode.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (args.Length < 2)
			{
				return false;
			}
			calledGroup = args[1] == "Group";
			if (args.Length == 3)
			{
				if (args[2] == "SmokeFromSimulationPanel")
				{
					this.commandMode = CommandMode.SmokeFromSimulationPanel;
				}
				else
				{
					this.commandMode = CommandMode.SmokeFromAreaPanel;
				}
			}
			else
			{
				this.commandMode = CommandMode.FromSimulationPanel;
			}
			return true;
		}

		/// <summary>
		/// The export runs synchronously, and the command ends afterwards whether the export
		/// succeeded, was cancelled or failed.
		/// </summary>
		public override void OnStart()
		{
			this.ExportExcel();
			CommandEnd();
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// Fills exportSheets, and through smokeSameAreaDic the area-to-rows map. From the
		/// simulation panel it makes a single sheet from the selected group. From the area panel it
		/// lists only area groups that own at least one enabled diffuser, lets the user pick
		/// groups, and builds one sheet per chosen group. It returns false only when that dialog is
		/// not confirmed.
		/// </summary>
		bool GetExportSmokeExhaustData(ref SmokeExhaustExportData.SmokeSheets exportSheets,
									   ref Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			exportSheets = new SmokeExhaustExportData.SmokeSheets();
			if (commandMode == CommandMode.SmokeFromSimulationPanel)
			{
				var groupSmokeExhaust = Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup as SimulationSystemGroupSmokeExhaust;
				exportSheets.Add(this.GetSmokeSheet(groupSmokeExhaust, ref smokeSameAreaDic));
				return true;
			}

			var diffusersByAreaDic = this.GetDiffusersByAreaDictionary();
			var haveDiffuserAreaByGroupAreaDic = this.GetHaveDiffuserAreaByGroupAreaDictionary(diffusersByAreaDic);

			SmokeExhaustAreaExportExcelDialog dialog = new SmokeExhaustAreaExportExcelDialog();
			List<SmokeExhaustAreaGroup> haveDiffusersAreagroupList = new List<SmokeExhaustAreaGroup>();
			foreach (var group in Document.SmokeExhaustAreaSetting.GetSortedAreaGroups(true))
			{
				if (haveDiffuserAreaByGroupAreaDic.ContainsKey(group.ID))
				{
					haveDiffusersAreagroupList.Add(group);
				}
			}
			dialog.SetDataGridView(haveDiffusersAreagroupList);
			if (ModalDialog.Show(dialog) != DialogResult.OK)
			{
				return false;
			}

			exportSheets.AddRange(this.GetSmokeSheets(dialog.GetSelectedAreaGroupIDs(), 
													  haveDiffuserAreaByGroupAreaDic, 
													  diffusersByAreaDic, ref smokeSameAreaDic));

			return true;
		}

		/// <summary>
		/// Makes one outlet sheet for a smoke exhaust area group, with one row per diffuser in each
		/// listed area, in the area order given. The fan room name is always the unset placeholder,
		/// because no machine is looked up here. Each row is also registered in smokeSameAreaDic,
		/// and the dictionary is created on first use.
		/// </summary>
		SmokeExhaustExportData.SmokeSheet GetSmokeSheet(UInt32 groupdID, List<UInt32> areaIDsInGroup, 
													   Dictionary<UInt32, List<EntityKey>> diffusersByAreaDic,
													   ref Dictionary<UInt32, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			List<EntityKey> diffusers = null;

			SmokeExhaustAreaGroup group = Document.SmokeExhaustAreaSetting.get_AreaGroup(groupdID);

			SmokeExhaustExportData.SmokeSheet sheet = new SmokeExhaustExportData.SmokeSheet();
			sheet.FanCode = group.FanCode;
			sheet.Name = group.Name;
			sheet.FanRoomName = "部屋未設定";
			foreach (var areaID in areaIDsInGroup)
			{
				diffusers = null; 
				diffusersByAreaDic.TryGetValue(areaID, out diffusers);
				var mainSmokeExhaustArea = Document.SmokeExhaustAreas[areaID];
				foreach (EntityKey diffuserKe in diffusers)
				{
					SmokeExhaustExportData.SmokeRow smokeRow = new SmokeExhaustExportData.SmokeRow();
					smokeRow.FixtureEntityKey = diffuserKe;
					sheet.RowList.Add(smokeRow);

					if (smokeSameAreaDic == null)
					{
						smokeSameAreaDic = new Dictionary<uint, SmokeExhaustExportData.SmokeRows>();
					}
					if (smokeSameAreaDic.ContainsKey(areaID))
					{
						smokeSameAreaDic[areaID].Add(smokeRow);
					}
					else
					{
						var systems = new SmokeExhaustExportData.SmokeRows();
						systems.Add(smokeRow);
						smokeSameAreaDic[mainSmokeExhaustArea.ID] = systems;
					}
				}
			}
			return sheet;
		}

		/// <summary>
		/// Makes one sheet from a simulation smoke exhaust group, with one row per system keyed by
		/// the system's fixture entity. The fan room name comes from the first system whose machine
		/// is a smoke exhaust machine placed in a Zone; if none qualifies, the placeholder is used.
		/// Rows are added to smokeSameAreaDic only when the fixture is an enabled smoke diffuser
		/// whose area exists.
		/// </summary>
		SmokeExhaustExportData.SmokeSheet GetSmokeSheet(SimulationSystemGroupSmokeExhaust groupSmokeExhaust,
													   ref Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			SmokeExhaustExportData.SmokeSheet sheet = new SmokeExhaustExportData.SmokeSheet();
			sheet.FanCode = groupSmokeExhaust.FanCode;
			sheet.Name = groupSmokeExhaust.Name;

			var systems = Database.SimulationPanel.SelectedSimulationDocument.GetSystemsInGroup(groupSmokeExhaust.ID);

			for (int i = 0; i < systems.Count; i++)
			{
				SmokeExhaustExportData.SmokeRow smokeRow = new SmokeExhaustExportData.SmokeRow();

				var fixtureEntityKey = systems[i][true];
				smokeRow.FixtureEntityKey = fixtureEntityKey;
				sheet.RowList.Add(smokeRow);

				if (String.IsNullOrEmpty(sheet.FanRoomName))
				{
					var machineEntityKey = systems[i].get_MachineEntityKey(true);
					if (this.FindEntity(machineEntityKey) is ISmokeExhaustMachine iSmokeExhaustMachine)
					{
						var belongRoomEntktyKey = iSmokeExhaustMachine.BelongRoomEntktyKey;
						if (this.FindEntity(belongRoomEntktyKey) is Zone zone)
						{
							sheet.FanRoomName = zone.ZoneName;
						}
					}
				}

				var entityKey = smokeRow.FixtureEntityKey;

				if (this.FindEntity(entityKey) is ISmokeExhaustDiffuser iSmokeExhaustDiffuser && iSmokeExhaustDiffuser.IsEnabledSmokeExhaustArea &&
					iSmokeExhaustDiffuser.SmokeExhaustAreaID != 0)
				{
					var mainSmokeExhaustArea = Document.SmokeExhaustAreas[iSmokeExhaustDiffuser.SmokeExhaustAreaID];
					if (mainSmokeExhaustArea != null)
					{
						if (smokeSameAreaDic == null)
						{
							smokeSameAreaDic = new Dictionary<uint, SmokeExhaustExportData.SmokeRows>();
						}
						if (smokeSameAreaDic.ContainsKey(mainSmokeExhaustArea.ID))
						{
							smokeSameAreaDic[mainSmokeExhaustArea.ID].Add(smokeRow);
						}
						else
						{
							var systemSameAreaList = new SmokeExhaustExportData.SmokeRows();
							systemSameAreaList.Add(smokeRow);
							smokeSameAreaDic[mainSmokeExhaustArea.ID] = systemSameAreaList;
						}
					}
				}
			}

			if (String.IsNullOrEmpty(sheet.FanRoomName))
			{
				sheet.FanRoomName = "部屋未設定";
			}

			return sheet;
		}

		/// <summary>
		/// Makes one sheet per selected group ID, in the order the dialog returns them. For each
		/// group, the area list is looked up in the group-to-areas map built by
		/// GetHaveDiffuserAreaByGroupAreaDictionary.
		/// </summary>
		SmokeExhaustExportData.SmokeSheets GetSmokeSheets(List<uint> selectedAreaGroupIDs, 
														Dictionary<UInt32, List<UInt32>> haveDiffuserAreaByAreaGroupDic,
														Dictionary<UInt32, List<EntityKey>> diffusersByAreaDic,
														 ref Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			List<UInt32> areaIDs = null;
			SmokeExhaustExportData.SmokeSheets sheets = new SmokeExhaustExportData.SmokeSheets();
			
			foreach (UInt32 groupID in selectedAreaGroupIDs)
			{
				areaIDs = null;
				haveDiffuserAreaByAreaGroupDic.TryGetValue(groupID, out areaIDs);
				sheets.Add(this.GetSmokeSheet(groupID, areaIDs, diffusersByAreaDic, ref smokeSameAreaDic));
			}
			return sheets;
		}

		/// <summary>
		/// Groups the entity keys of every smoke diffuser that is enabled for a smoke exhaust area
		/// and has a non-zero area ID, keyed by that area ID. Within each list, keys stay in the
		/// order FindEntities returns them.
		/// </summary>
		Dictionary<UInt32, List<EntityKey>> GetDiffusersByAreaDictionary()
		{
			Dictionary<UInt32, List<EntityKey>> diffusersByAreaDic = new Dictionary<uint, List<EntityKey>>();
			foreach (DbEntity entity in FindEntities(typeof(ISmokeExhaustDiffuser)))
			{
				var iSmokeExhaustDiffuser = entity as ISmokeExhaustDiffuser;
				if (iSmokeExhaustDiffuser != null && iSmokeExhaustDiffuser.IsEnabledSmokeExhaustArea &&
					iSmokeExhaustDiffuser.SmokeExhaustAreaID != 0)
				{
					if (diffusersByAreaDic.ContainsKey(iSmokeExhaustDiffuser.SmokeExhaustAreaID))
					{
						var entityKey = entity.EntityKey;
						diffusersByAreaDic[iSmokeExhaustDiffuser.SmokeExhaustAreaID].Add(entityKey);
					}
					else
					{
						var diffuserList = new List<EntityKey>();
						var entityKey = entity.EntityKey;
						diffuserList.Add(entityKey);
						diffusersByAreaDic[iSmokeExhaustDiffuser.SmokeExhaustAreaID] = diffuserList;
					}
				}
			}

			return diffusersByAreaDic;
		}

		/// <summary>
		/// Maps each area group ID to the IDs of its areas that have at least one diffuser in
		/// diffusersByAreaDic. Areas are visited in the sorted order from GetSortedAreas, so each
		/// list keeps that order; areas without diffusers are left out.
		/// </summary>
		Dictionary<UInt32, List<UInt32>> GetHaveDiffuserAreaByGroupAreaDictionary(Dictionary<UInt32, List<EntityKey>> diffusersByAreaDic)
		{
			Dictionary<UInt32, List<UInt32>> haveDiffuserAreaByAreaGroupDic = new Dictionary<uint, List<UInt32>>();

			foreach (ValleLia.Tools.SmokeExhaustArea area in Document.SmokeExhaustAreaSetting.GetSortedAreas())
			{
				if (diffusersByAreaDic.ContainsKey(area.ID))
				{
					if (haveDiffuserAreaByAreaGroupDic.ContainsKey(area.GroupID))
					{
						haveDiffuserAreaByAreaGroupDic[area.GroupID].Add(area.ID);
					}
					else
					{
						var areaIDs = new List<UInt32>();
						areaIDs.Add(area.ID);
						haveDiffuserAreaByAreaGroupDic[area.GroupID] = areaIDs;
					}
				}
			}
			return haveDiffuserAreaByAreaGroupDic;
		}

		/// <summary>
		/// Returns false only when a simulation document is selected, its selected group is a
		/// SimulationSystemGroupDuct, and that group contains at least one system. Every other case
		/// counts as an error.
		/// </summary>
		bool IsSimulationPanelError()
		{
			if (Database.SimulationPanel.SelectedSimulationDocument != null &&
				Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup != null)
			{
				var selectedSystemGroup = Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup;
				if (!(selectedSystemGroup is SimulationSystemGroupDuct))
				{
					return true;
				}
				if (Database.SimulationPanel.SelectedSimulationDocument.GetSystemsInGroup(selectedSystemGroup.ID).Count == 0)
				{
					return true;
				}
			}
			else
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Shows the save dialog and returns the chosen path through exportFileName. On cancel it
		/// returns false and leaves exportFileName unchanged. Both FileOk handlers run before the
		/// dialog may close.
		/// </summary>
		bool SaveFileDialog(string systemNameforFile, ref string exportFileName)
		{
			string defaultTitleFormat = "圧力損失計算（{0} - {1}）- ";
			if (this.IsSmokeMode)
			{
				defaultTitleFormat = "排煙計算（{0} - {1}）- ";
			}
			// ファイルの保存外ダイアログを構成する			
			var dialog = new System.Windows.Forms.SaveFileDialog();
			dialog.FileOk += ValleLia.Application.Tools.CheckFileNameLength;
			String paramName = "Cmd.SimulationPanel.StaticPressureExcelExport";

			dialog.InitialDirectory = Parameters.GetDirectory(paramName);
			dialog.DefaultExt = "xlsx";
			dialog.Filter = "Microsoft Ofiice Excel ブック (*.xlsx)|*.xlsx";

			dialog.RestoreDirectory = true;
			dialog.FilterIndex = 0;

			// The name is the mode's title filled with the document name and the system name,
			// followed by today's date as six digits. For example: 圧力損失計算（Doc - Supply1）- followed
			// by that date.
			string defaultFileName = String.Format(defaultTitleFormat, this.DocumentName, systemNameforFile) + DateTime.Today.ToString("yyMMdd");

			// Proposes a name built from the initial directory, the default name and the
			// extension, rather than the bare default name.
			dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, defaultFileName, dialog.DefaultExt);
			dialog.FileOk += ValleLia.Application.Tools.CheckExcelFileName;

			if (ModalDialog.Show(dialog) != DialogResult.OK) return false;

			exportFileName = dialog.FileName;
			return true;
		}

		/// <summary>
		/// エクスポートExcelテンプレートファイルのパスを取得する。
		/// </summary>
		/// <returns></returns>
		private string GetTemplatePath()
		{
			if (IsSmokeMode)
			{
				String fileName = bookName_Smoke;
				return Directories.Templates + fileName;
			}
			
			{
				String fileName = bookName;
				return Directories.Templates + fileName;
			}
		}

		/// <summary>
		/// ダクトの気流計算書のシート名を取得する
		/// </summary>
		/// <returns></returns>
		private string GetSheetNameDuctCalculation()
		{
			if (IsSmokeMode)
			{
				return sheetNamea2_Smoke;
			}
			return sheetName;
		}

		/// <summary>
		/// Excelファイルを出力する
		/// </summary>
		/// <returns>出力成功の可否</returns>
		bool ExportExcel()
		{
			// 静圧計算書の出力は、シミュレーションパネルで出力するので、選択状態でないと出力できないを許可しない
			if (this.IsSimulationPanel && this.IsSimulationPanelError())
			{
				return false;
			}

			// Both stay null outside smoke mode. ExportStaticPressureExcel only reads them on the
			// smoke branches.
			SmokeExhaustExportData.SmokeSheets smokeSheets = null;
			Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic = null;
			// In smoke mode, a cancelled area dialog stops the export here, before any file dialog
			// is shown.
			if (this.IsSmokeMode && !this.GetExportSmokeExhaustData(ref smokeSheets, ref smokeSameAreaDic))
			{
				return false;
			}

			// The selected system group is read only outside smoke mode, where the smoke sheet
			// names below supply the file name instead.
			var systemNameforFile = this.IsSmokeMode ? "" : this.Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup.Name;
			if (this.IsSmokeMode)
			{
				// The file name part is the first sheet's name, or "first - last" when there are
				// two or more sheets. For example, groups A, B and C give "A - C".
				systemNameforFile = smokeSheets[0].Name;
				if (smokeSheets.Count >= 2)
				{
					systemNameforFile = systemNameforFile + " - " + smokeSheets[smokeSheets.Count - 1].Name;
				}
			}
			
			string exportFileName = null;
			//Excelの保存ダイアログを構成する
			if (!SaveFileDialog(systemNameforFile, ref exportFileName)) return false;

			// The chosen folder is stored as the next initial directory, and the file is opened,
			// only when writing succeeded.
			if (ExportStaticPressureExcel(exportFileName, smokeSheets, smokeSameAreaDic))
			{
				String paramName = "Cmd.SimulationPanel.StaticPressureExcelExport";
				Parameters.set_String(paramName, Path.GetDirectoryName(exportFileName));
				ValleLia.Application.Tools.OpenFile(exportFileName);
			}
			// Returns true once a file name was chosen, whether or not writing the workbook
			// succeeded.
			return true;
		}

		/// <summary>
		/// 静圧計算書のExcelを出力する。
		/// </summary>
		/// <param name="exportFileName"> 出力ファイル名 </param>
		/// <param name="smokeSheets"> 排煙シート情報リスト </param>
		/// <param name="smokeSameAreaDic"> 同一区画の排煙行情報 </param>
		/// <returns>成功したらtrue、それ以外false</returns>
		bool ExportStaticPressureExcel(String exportFileName, SmokeExhaustExportData.SmokeSheets smokeSheets, Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			// Any exception during the fill or save is reported to the user as a generic error,
			// with its message sent to the debug log, and the method returns false. The workbook
			// is closed in every case once it was opened.
			bool isSuccess = false;
			SpreadsheetGear.IWorkbook book = null;
			try
			{
				var path = GetTemplatePath();
				book = Factory.GetWorkbook(path);

				if (IsSmokeMode)
				{
					// From the simulation panel, the outlet sheet template itself is filled with
					// the single smoke sheet and kept in the output.
					if (this.commandMode == CommandMode.SmokeFromSimulationPanel)
					{
						String copyFromSheetName = sheetNamea1_Smoke;
						this.CreateSmokeOutletSheetForSimulationPanel(book.Worksheets[copyFromSheetName], smokeSheets, smokeSameAreaDic);
					}
					else if (this.commandMode == CommandMode.SmokeFromAreaPanel)
					{
						// From the area panel, filled copies are made after the outlet template,
						// and then both template sheets are removed. Since IsSimulationPanel is
						// false in this mode, no duct sheets are added.
						String sheetNameSmoke = sheetNamea1_Smoke;
						this.CreateSmokeOutletSheetForAreaPanel(book.Worksheets[sheetNameSmoke], smokeSheets, smokeSameAreaDic);
						String sheetAName = sheetNamea1_Smoke;
						book.Worksheets[sheetAName].Delete();
						String sheetName = sheetNamea2_Smoke;
						book.Worksheets[sheetName].Delete();
					}
				}

				if (IsSimulationPanel)
				{
					// Command.SearialCommandの作りのために、こんなコードになった。
					var selectedSystems = new List<SimulationSystem>();

					// A group call takes every system the panel reports as selected. A single call
					// wraps the selected system in a one-item list.
					if (this.calledGroup) // グループから呼ばれた場合
					{
						selectedSystems = this.Database.SimulationPanel.GetSelectedSystems(true);
					}
					else
					{
						selectedSystems.Add(this.Database.SimulationPanel.SelectedSimulationDocument.SelectedSystem);
					}

					var copyFromSheetName = this.GetSheetNameDuctCalculation();

					// The template sheet is deleted even when there were no systems, so the output
					// then holds only the remaining sheets.
					if (selectedSystems.Count > 0) 
					{
						this.CreateStaticPressureSheet(book.Worksheets[copyFromSheetName], selectedSystems);
					}

					book.Worksheets[copyFromSheetName].Delete();
				}

				// Activates the first remaining sheet so that the saved file opens on it.
				book.Worksheets[0].Select();
				book.SaveAs(exportFileName, FileFormat.OpenXMLWorkbook);
				isSuccess = true;
			}
			catch (Exception ex)
			{
				ValleLia.Application.Message.Error("帳票の出力に失敗しました。");
				ValleLia.Application.Message.Debug(ex.Message);
				isSuccess = false;
			}
			finally
			{
				if (book != null)
				{
					book.Close();
				}
			}

			return isSuccess;
		}

		void CreateSmokeOutletSheetForSimulationPanel(IWorksheet worksheet, 
													  SmokeExhaustExportData.SmokeSheets smokeSheets,
												      Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			// Only the first smoke sheet is used; in this mode GetExportSmokeExhaustData produces
			// exactly one.
			this.CreateSmokeOutletSheet(worksheet, smokeSheets[0], smokeSameAreaDic);
		}

		void CreateSmokeOutletSheetForAreaPanel(IWorksheet worksheet, 
												SmokeExhaustExportData.SmokeSheets smokeSheets,
												Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			IWorksheet lastSheet = null;
			// Each copy is placed after the previous one, so the sheet tabs follow the order of
			// smokeSheets. Each copy is renamed to its sheet's Name.
			for (int i = 0; i < smokeSheets.Count; i++)
			{
				if (lastSheet == null)
				{
					lastSheet = (IWorksheet)worksheet.CopyAfter(worksheet);
				}
				else
				{
					lastSheet = (IWorksheet)worksheet.CopyAfter(lastSheet);
				}
				lastSheet.Name = smokeSheets[i].Name;
			}

			// The copies are looked up again by name before filling. A name with no matching sheet
			// is skipped.
			for (int i = 0; i < smokeSheets.Count; i++)
			{
				var sheet = worksheet.Workbook.Worksheets[smokeSheets[i].Name];
				if (sheet != null)
				{
					this.CreateSmokeOutletSheet(sheet, smokeSheets[i], smokeSameAreaDic);
				}
			}
		}

		void CreateSmokeOutletSheet(IWorksheet worksheet,
									SmokeExhaustExportData.SmokeSheet smokeSheet,
									Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			// The compartment section is filled first and the machine section second, on the same
			// worksheet.
			this.CreateSmokeOutletSheetForCompartment(worksheet, smokeSheet, smokeSameAreaDic);
			this.CreateSmokeOutletSheetForMachine(worksheet, smokeSheet);
		}

		void CreateSmokeOutletSheetForCompartment(IWorksheet worksheet, 
												  SmokeExhaustExportData.SmokeSheet smokeSheet,
												  Dictionary<uint, SmokeExhaustExportData.SmokeRows> smokeSameAreaDic)
		{
			IRange cells = worksheet.Cells;

			// The index object reads the template's column positions and its master and end rows
			// from the sheet. Output rows start just below the master row.
			SmokeStaticPressureTemplateIndexForCompartment indexForCompartment = new SmokeStaticPressureTemplateIndexForCompartment(worksheet);
			var maxRow = indexForCompartment.RowIndexMaster;
			var nextRow = maxRow + 1;
			var rowIndexEnd = indexForCompartment.RowIndexEnd;

			// When no row refers to an enabled smoke diffuser, only the master row's summary cells
			// are blanked and no data rows are written.
			if (!this.IsContainDiffuserInSmokeRows(smokeSheet.RowList))
			{
				// 風量合計
				string volumeSum = "";
				cells[maxRow, indexForCompartment.ColIndexCompartmentAirVolumeSum].Value = volumeSum;

				// 開口面積
				string smokeOpeningArea = "";
				cells[maxRow, indexForCompartment.ColIndexSmokeOutletOpeningArea].Value = smokeOpeningArea;

				// 必要開口面積
				string smokeRequiredArea = "";
				cells[maxRow, indexForCompartment.ColIndexSmokeOutletRequiredArea].Value = smokeRequiredArea;

				// 備考
				string remarks1 = "";
				cells[maxRow, indexForCompartment.ColIndexRemarks].Value = remarks1;

				return;
			}

			
			// The master row is copied one row down to format the first data row. That row also
			// receives the fan code and the system name.
			var rangeFrom = cells[maxRow, 2].EntireRow;
			var rangeTo = cells[nextRow, 2].EntireRow;
			rangeFrom.Copy(rangeTo);
			cells[nextRow, indexForCompartment.ColIndexMachineMark].Value = smokeSheet.FanCode;
			cells[nextRow, indexForCompartment.ColIndexMachineSystem].Value = smokeSheet.Name;

			 // checkSystems holds the diffusers already written beneath another diffuser of the
			 // same area, so that they are not written again as leading rows. The first leading
			 // row reuses nextRow; each later one is placed two rows further on.
			 bool isFirst = true;
			var checkSystems = new List<EntityKey>();
			foreach(var smokeRow in smokeSheet.RowList)
			{
                if (!checkSystems.Contains(smokeRow.FixtureEntityKey))
                {
					var iSmokeExhaustDiffuser = this.FindEntity(smokeRow.FixtureEntityKey) as ISmokeExhaustDiffuser;
					if (iSmokeExhaustDiffuser != null && iSmokeExhaustDiffuser.IsEnabledSmokeExhaustArea)
					{
						if (!isFirst)
						{
							this.AddRowsFromRange(2, ref nextRow, rowIndexEnd, cells, rangeFrom);
						}
						isFirst = false;

						var smokeExhaustArea = this.Document.SmokeExhaustAreas[iSmokeExhaustDiffuser.SmokeExhaustAreaID];
						this.ExportSmokeOutletRow(cells, nextRow, indexForCompartment, iSmokeExhaustDiffuser, smokeExhaustArea);

						// When two or more rows share this diffuser's area, each of the other
						// diffusers gets a follow-on row directly below. That row is formatted
						// from the master row and filled by ExportSmokeOutletRowForSameArea.
						if (smokeSameAreaDic != null && smokeExhaustArea != null && smokeSameAreaDic.ContainsKey(smokeExhaustArea.ID) && smokeSameAreaDic[smokeExhaustArea.ID].Count >= 2)
						{
							var diffusers = new SmokeExhaustExportData.SmokeRows();
							smokeSameAreaDic.TryGetValue(smokeExhaustArea.ID, out diffusers);
							foreach (var d in diffusers)
							{
								if (! (smokeRow.FixtureEntityKey == d.FixtureEntityKey))
								{
									checkSystems.Add(d.FixtureEntityKey);
									nextRow = nextRow + 1;
									// Near the end marker, a row is inserted before the master
									// format is copied, so that the rows below it move down
									// instead of being overwritten.
									if (nextRow >= rowIndexEnd - 2)
									{
										var rangeToLast = cells[nextRow, 2].EntireRow;
										rangeToLast.Insert();
										rangeFrom.Copy(rangeToLast);
									}
									else
									{
										var rangeToMiddle = cells[nextRow, 2].EntireRow;
										rangeFrom.Copy(rangeToMiddle);
									}
									var iSmokeExhaustDiffuser1 = this.FindEntity(d.FixtureEntityKey) as ISmokeExhaustDiffuser;
									if (iSmokeExhaustDiffuser1 != null && iSmokeExhaustDiffuser1.IsEnabledSmokeExhaustArea)
									{
										var smokeExhaustArea1 = this.Document.SmokeExhaustAreas[iSmokeExhaustDiffuser1.SmokeExhaustAreaID];
										this.ExportSmokeOutletRowForSameArea(cells, nextRow, indexForCompartment, iSmokeExhaustDiffuser1, smokeExhaustArea1);
									}
								}
							}
						}
					}
				}
			}

			//// 風量合計
			string smokeOutlet_sumOfAirVolume = "";
			// After the data rows are written, the master row's summary cells are blanked, as in
			// the empty case above.
			cells[maxRow, indexForCompartment.ColIndexCompartmentAirVolumeSum].Value = smokeOutlet_sumOfAirVolume;

			string smokeOutlet_continuousOpeningArea = "";
			cells[maxRow, indexForCompartment.ColIndexSmokeOutletOpeningArea].Value = smokeOutlet_continuousOpeningArea;

			string smokeOutlet_requiredOpeningArea = "";
			cells[maxRow, indexForCompartment.ColIndexSmokeOutletRequiredArea].Value = smokeOutlet_requiredOpeningArea;

			// 備考
			string remarks = "";
			cells[maxRow, indexForCompartment.ColIndexRemarks].Value = remarks;
		}

		/// <summary>
		/// Returns true as soon as one row's entity is a smoke diffuser enabled for a smoke exhaust
		/// area. An empty list returns false.
		/// </summary>
		bool IsContainDiffuserInSmokeRows(SmokeExhaustExportData.SmokeRows systemList)
		{
			foreach (var row in systemList)
			{
				var entityKey = row.FixtureEntityKey;
				var iSmokeExhaustDiffuser = this.FindEntity(entityKey) as ISmokeExhaustDiffuser;
				if (iSmokeExhaustDiffuser != null && iSmokeExhaustDiffuser.IsEnabledSmokeExhaustArea)
				{
					return true;
				}
			}
			return false;
		}

		void ExportSmokeOutletRow(IRange cells, 
								  Int32 row, 
								  SmokeStaticPressureTemplateIndexForCompartment indexForCompartment,
								  ISmokeExhaustDiffuser iSmokeExhaustDiffuser,
								  ValleLia.Tools.SmokeExhaustArea mainSmokeExhaustArea)
		{
			// Without an area, the row gets a room placeholder, zero area and volume, and a speed
			// of 8.0. The floor cell is only read, so it keeps whatever the copied master row
			// holds.
			if (mainSmokeExhaustArea == null)
			{
				var dummy1 = cells[row, indexForCompartment.ColIndexCompartmentFloor].Value;
				String surroundedAreaRoom1 = "部屋未設定";
				cells[row, indexForCompartment.ColIndexCompartmentRoom].Value = surroundedAreaRoom1;
				String surroundedAreaSize1 = "0.0";
				cells[row, indexForCompartment.ColIndexCompartmentArea].Value = surroundedAreaSize1;
				String surroundedAreaVolume1 = "0.0";
				cells[row, indexForCompartment.ColIndexCompartmentVolume].Value = surroundedAreaVolume1;
				String surroundedAreaVelocity1 = "8.0";
				cells[row, indexForCompartment.ColIndexSmokeOutletAirVelocity].Value = surroundedAreaVelocity1;
			}
            else
            {
				cells[row, indexForCompartment.ColIndexCompartmentFloor].Value = mainSmokeExhaustArea.BaseFloorName;
				cells[row, indexForCompartment.ColIndexCompartmentRoom].Value = mainSmokeExhaustArea.Name;
				// The area is rounded to two places. The volume is three times the area, also
				// rounded; for example, an area of 20.5 gives a volume of 61.5.
				var surroundedAreaSize = ValleLia.Math.Calc.Round(mainSmokeExhaustArea.AreaSize, 2);
				cells[row, indexForCompartment.ColIndexCompartmentArea].Value = surroundedAreaSize.ToString();
				var surroundedAreaVolume = ValleLia.Math.Calc.Round(mainSmokeExhaustArea.AreaSize * 3, 2);
				cells[row, indexForCompartment.ColIndexCompartmentVolume].Value = surroundedAreaVolume.ToString();
				cells[row, indexForCompartment.ColIndexSmokeOutletAirVelocity].Value = mainSmokeExhaustArea.PassingAirSpeed;
			}

			// Every leading row gets a unit air volume of 1.0. The kind and the rounded aperture
			// ratio come from the diffuser; cells that are only read keep the master row content.
			String airVolumeUnit1 = "1.0";
			cells[row, indexForCompartment.ColIndexCompartmentAirVolumeUnit].Value = airVolumeUnit1;
			var dummy2 = cells[row, indexForCompartment.ColIndexCompartmentAirVolumeSum].Value; 
			cells[row, indexForCompartment.ColIndexSmokeOutletKind].Value = iSmokeExhaustDiffuser.SmokeExhaustDiffuserKind;
			var dummy4 = cells[row, indexForCompartment.ColIndexSmokeOutletOpeningArea].Value;
			cells[row, indexForCompartment.ColIndexSmokeOutletApertureRatio].Value = ValleLia.Math.Calc.Round(iSmokeExhaustDiffuser.SmokeExhaustDiffuserApertureRatio, 2);
			var dummy5 = cells[row, indexForCompartment.ColIndexSmokeOutletRequiredArea].Value;
			var dummy6 = cells[row, indexForCompartment.ColIndexRemarks].Value;
		}

		void ExportSmokeOutletRowForSameArea(IRange cells,
											 Int32 row,
											 SmokeStaticPressureTemplateIndexForCompartment indexForCompartment,
											  ISmokeExhaustDiffuser iSmokeExhaustDiffuser,
											  ValleLia.Tools.SmokeExhaustArea smokeExhaustArea)
		{
			// Follow-on rows leave floor and room as copied, and write zero area and volume with a
			// speed of 8.0, so only the leading row carries the area's figures.
			var dummy2 = cells[row, indexForCompartment.ColIndexCompartmentFloor].Value;
			var dummy3 = cells[row, indexForCompartment.ColIndexCompartmentRoom].Value;
			cells[row, indexForCompartment.ColIndexCompartmentArea].Value = "0.0";
			cells[row, indexForCompartment.ColIndexCompartmentVolume].Value = "0.0";
			String smokeOutlet_allowableAirspeed = "8.0";
			cells[row, indexForCompartment.ColIndexSmokeOutletAirVelocity].Value = smokeOutlet_allowableAirspeed;
			// The aperture ratio cell is written here from the area's original size, but the later
			// writes in this method replace it. The diffuser's rounded ratio is what remains.
			cells[row, indexForCompartment.ColIndexSmokeOutletApertureRatio].Value = ValleLia.Math.Calc.Round(smokeExhaustArea.OriginalAreaSize, 2);
			String airVolumeUnit2 = "1.0";
			cells[row, indexForCompartment.ColIndexCompartmentAirVolumeUnit].Value = airVolumeUnit2;
			var dummy4 = cells[row, indexForCompartment.ColIndexCompartmentAirVolumeSum].Value;
			cells[row, indexForCompartment.ColIndexSmokeOutletKind].Value = iSmokeExhaustDiffuser.SmokeExhaustDiffuserKind;
			var dummy6 = cells[row, indexForCompartment.ColIndexSmokeOutletOpeningArea].Value;
			cells[row, indexForCompartment.ColIndexSmokeOutletApertureRatio].Value = ValleLia.Math.Calc.Round(iSmokeExhaustDiffuser.SmokeExhaustDiffuserApertureRatio, 2);
			var dummy7 = cells[row, indexForCompartment.ColIndexSmokeOutletRequiredArea].Value;
			var dummy8 = cells[row, indexForCompartment.ColIndexRemarks].Value;

			cells[row, indexForCompartment.ColIndexSmokeOutletKind].Value = iSmokeExhaustDiffuser.SmokeExhaustDiffuserKind;
			cells[row, indexForCompartment.ColIndexSmokeOutletApertureRatio].Value = ValleLia.Math.Calc.Round(iSmokeExhaustDiffuser.SmokeExhaustDiffuserApertureRatio, 2);
		}

		void CreateSmokeOutletSheetForMachine(IWorksheet worksheet, 
											  SmokeExhaustExportData.SmokeSheet smokeSheet)
		{
			IRange cells = worksheet.Cells;

			// The machine block uses the named ranges M_MachineMark (master row), MachineMark and
			// End. The master row is copied one row down, and that row is filled with this sheet's
			// fan data.
			SmokeStaticPressureTemplateIndexForMachine indexForMachine = new SmokeStaticPressureTemplateIndexForMachine(worksheet);

			String rangeNameMaster = "M_MachineMark";
			var maxRow = worksheet.Cells[rangeNameMaster].Row;
			var indexRow = maxRow + 1;

			var rangeFrom = cells[maxRow, 2].EntireRow;
			var rangeTo = cells[indexRow, 2].EntireRow;
			rangeFrom.Copy(rangeTo);

			int index = 0;
			// シーケンシャル番号
			index = indexForMachine.colIndexMachineMark;
			cells[indexRow, index].Value = smokeSheet.FanCode;
			// 系統名
			index = indexForMachine.colIndexMachineSystem;
			cells[indexRow, index].Value = smokeSheet.Name;
			// 居室面積係数
			index = indexForMachine.colIndexMacnineRoomCoefficient;
			String roomCoefficient = "1.1";
			cells[indexRow, index].Value = roomCoefficient;
			// 機械室名称
			index = indexForMachine.colIndexMachineRoom;
			cells[indexRow, index].Value = smokeSheet.FanRoomName;
			String rangeNameStart = "MachineMark";
			// IRange.Row is zero-based, so adding one gives the A1 row number of that same named
			// cell. For example, MachineMark at index 5 and End at index 20 give =MAX(F6:F21).
			var nextRow = worksheet.Cells[rangeNameStart].Row + 1;
			String rangeNameEnd = "End";
			var prevRow = worksheet.Cells[rangeNameEnd].Row + 1;
			// 必要量（NVSL）
			index = indexForMachine.colIndexMachineSmokeproofArea;
			String machine_necessaryVolume = "=MAX({0}{1}:{0}{2})";
			cells[indexRow, index].Value = String.Format(machine_necessaryVolume, "F", nextRow.ToString(), prevRow.ToString());
			// 排煙口
			index = indexForMachine.colIndexSmokeOutletKind;
			// The fixed outlet defaults are a louver, an allowable speed of 5.0 and an effective
			// aperture ratio of 0.30.
			String smokeOutlet_kind = "ガラリ";
			cells[indexRow, index].Value = smokeOutlet_kind;
			// 排煙口許容風速
			index = indexForMachine.colIndexSmokeOutletAirVelocity;
			String smokeOutlet_allowableAirspeed = "5.0";
			cells[indexRow, index].Value = smokeOutlet_allowableAirspeed;
			// ガラリ有効開口率
			index = indexForMachine.colIndexSmokeOutletApertureRatio;
			String machine_effectiveAspirationRate = "0.30";
			cells[indexRow, index].Value = machine_effectiveAspirationRate;

			//// 風量合計
			index = indexForMachine.colIndexMacnineAirVolumeSum;
			String machine_sumOfAirVolume = "";
			// These summary cells are blanked on the master row, not on the data row filled above.
			cells[maxRow, index].Value = machine_sumOfAirVolume;

			// 計算風量合計
			index = indexForMachine.colIndexMacnineAirVolumeCalc;
			String machine_sumOfAirVolumeCalc = "";
			cells[maxRow, index].Value = machine_sumOfAirVolumeCalc;
			// 開口面積
			index = indexForMachine.colIndexSmokeOutletOpeningArea;
			String smokeOutlet_continuousOpeningArea = "";
			cells[maxRow, index].Value = smokeOutlet_continuousOpeningArea;

			// 必要開口面積
			index = indexForMachine.colIndexSmokeOutletRequiredArea;
			String smokeOutlet_requiredOpeningArea = "";
			cells[maxRow, index].Value = smokeOutlet_requiredOpeningArea;

			// 系統風量
			index = indexForMachine.colIndexSystemAirVolume;
			String machine_airVolume = "";
			cells[maxRow, index].Value = machine_airVolume;
		}

		/// <summary>
		/// For a smoke system, sets the input air volume to zero on the smoke diffusers that share
		/// the fixture's container but fall outside the fixture's area neighbourhood, then
		/// recalculates volumes and the panel. It returns true only when this change was made. It
		/// returns false when the fixture, its container or its area is missing, or when the
		/// fixture is not an enabled smoke diffuser.
		/// </summary>
		bool CreateStaticPressureSheet_SetUpdateAirVolumeZeroForSmokeExhaustSimulation(SimulationSystemDuct systemDuct)
		{
			var fixtureEntityKey = systemDuct[true];
			if (!(this.FindEntity(fixtureEntityKey) is FacilityEntity fixture))
			{
				return false;
			}
			if (fixture.GetContainer() == null)
			{
				return false;
			}

			if (fixture is ISmokeExhaustDiffuser iSmokeExhaustDiffuser && iSmokeExhaustDiffuser.IsEnabledSmokeExhaustArea &&
				iSmokeExhaustDiffuser.SmokeExhaustAreaID != 0)
			{
				var smokeExhaustArea = Document.SmokeExhaustAreas[iSmokeExhaustDiffuser.SmokeExhaustAreaID];
				if (smokeExhaustArea == null)
				{
					return false;
				}

				// The neighbourhood starts with the fixture's area and its synchronous areas.
				UInt32Collection synchronousSmokeExhaustAreaIDs = new UInt32Collection();
				synchronousSmokeExhaustAreaIDs.Add(smokeExhaustArea.ID);
				foreach(var anotherAreaID in smokeExhaustArea.SynchronousAreaIDs)
				{
					synchronousSmokeExhaustAreaIDs.Add(anotherAreaID);
				}

				var searchedSmokeExhaustAreaIDs = synchronousSmokeExhaustAreaIDs.Clone();

				// For each of those areas, every adjacent area is added, along with the adjacent
				// area's own synchronous areas. For example: A is synchronous with B, A is
				// adjacent to C, and C is synchronous with D, giving {A, B, C, D}. The search
				// stops at that depth.
				foreach (var synchronousSmokeExhaustAreaID in synchronousSmokeExhaustAreaIDs)
				{
					var synchronousSmokeExhaustArea = Document.SmokeExhaustAreas[synchronousSmokeExhaustAreaID];
					if (synchronousSmokeExhaustArea == null)
					{
						continue;
					}
					// 区画草で隣接する区画IDを取得
					foreach (UInt32 id in synchronousSmokeExhaustArea.AdjacentAreaIDs)
					{
						// 一度リストに加わっていたら再度の演算は行わない
						if (!searchedSmokeExhaustAreaIDs.Contains(id))
						{
							searchedSmokeExhaustAreaIDs.Add(id);
						}

						var adjacentArea = Document.SmokeExhaustAreas[id];
						if (adjacentArea == null)
						{
							continue;
						}
						// 隣接した区画草と自身と中間区画で一緒に相殺するのもすべて計算に含める
						foreach (var areaID in adjacentArea.SynchronousAreaIDs)
						{
							// 一度リストに加わっていたら再度の演算は行わない
							if (!searchedSmokeExhaustAreaIDs.Contains(areaID))
							{
								searchedSmokeExhaustAreaIDs.Add(areaID);
							}
						}
					}
				}

				UInt32 containerID = fixture.ContainerID;

				// Only smoke edge entities in the same container are considered. A diffuser whose
				// area is in the neighbourhood keeps its air volume; other enabled ones are set to
				// zero.
				foreach (var smokeDiffuserEntityKey in Document.GetSmokeExhaustEdgeEntityKeys())
				{
					var iSmokeExhaustDiffuser1 = this.FindEntity(smokeDiffuserEntityKey) as FacilityEntity;
					if (iSmokeExhaustDiffuser1.ContainerID != containerID)
					{
						continue;
					}

					// 制気口にペアがいたら
					if (iSmokeExhaustDiffuser1 is ISmokeExhaustDiffuser iSmokeExhaustDiffuser2 && iSmokeExhaustDiffuser2.IsEnabledSmokeExhaustArea &&
					iSmokeExhaustDiffuser2.SmokeExhaustAreaID != 0)
					{
						var containMap = searchedSmokeExhaustAreaIDs.Contains(iSmokeExhaustDiffuser2.SmokeExhaustAreaID);
						if (containMap)
						{
							continue;
						}

						iSmokeExhaustDiffuser1.AirVolumeInput = 0.0;
					}
				}

				 // The recalculation must run before the caller reads the static pressure set, so
				 // that the exported figures reflect the zeroed volumes.
				 this.Calc_UpdateVolumeData(2, fixture.GetContainer());
				this.Calc_UpdateSimulationPanel(Command.CalcType.ToStaticPressure);
				return true;
			}
			return false;
		}

		void CreateStaticPressureSheet_CancelUpdateAirVolumeZeroForSmokeExhaustSimulation(SimulationSystemDuct systemDuct)
		{
			// Discards the pending entity changes and recalculates the same container, so the
			// panel returns to its state before the zeroing. The caller invokes this whenever
			// isChange is true, which includes every non-smoke export.
			CancelUpdateEntities();
			var fixtureEntityKey = systemDuct[true];
			if (!(this.FindEntity(fixtureEntityKey) is FacilityEntity fixture))
			{
				return;
			}

			var container = fixture.GetContainer();
			if (container == null)
			{
				return;
			}

			this.Calc_UpdateVolumeData(2, container);
			this.Calc_UpdateSimulationPanel(CalcType.ToStaticPressure);
		}

		void CreateStaticPressureSheet(IWorksheet worksheet, List<SimulationSystem> systems)
		{
			// First, one copy of the template is placed per system, in list order, and named after
			// the system. The copies are filled in a second pass.
			ISheet eachworkSheet = null;
			foreach (var systemExport in systems)
			{
				if (eachworkSheet == null)
				{
					eachworkSheet = worksheet.CopyAfter(worksheet);
				}
                else
                {
					eachworkSheet = worksheet.CopyAfter(eachworkSheet);
                }

				eachworkSheet.Name = systemExport.Name;
			}

			// Row and column indices are read once from the template and reused for every copy,
			// whose layout matches because each is a copy. Systems that are not duct systems, or
			// whose sheet name cannot be found, are skipped.
			StaticPressureTemplateIndex indexForDuct = new StaticPressureTemplateIndex(worksheet);
			var maxRow = indexForDuct.rowIndexMaster;
			// Passed on to each interval's GetResultSum and applied identically to every system.
			var isSumSameParts = Database.SimulationPanel.IsSumSameParts;
			foreach (SimulationSystem systemExport in systems)
			{
				var nextRow = maxRow + 1;
				var rowIndexEnd = indexForDuct.rowIndexEnd;

				SimulationSystemDuct systemDuct = systemExport as SimulationSystemDuct;
				if (systemDuct != null)
				{
					var sheet = worksheet.Workbook.Worksheets[systemExport.Name];
					if (sheet != null)
					{
						bool isChange = true;
						if (this.commandMode == CommandMode.SmokeFromSimulationPanel)
						{
							// Only the smoke simulation mode zeroes the other diffusers first. In
							// other modes, isChange stays true, so the cancel step below still
							// recalculates.
							isChange = this.CreateStaticPressureSheet_SetUpdateAirVolumeZeroForSmokeExhaustSimulation(systemDuct);
						}

						// The master row is copied one row down to start the interval rows.
						// CreateInterval advances nextRow as it adds rows.
						IRange from_Cells = sheet.Cells;
						var from_rangeFrom = from_Cells[maxRow, 2].EntireRow;
						var from_rangeTo = from_Cells[nextRow, 2].EntireRow;
						from_rangeFrom.Copy(from_rangeTo);

						var staticPressureSet = systemDuct.GetStaticPressureSet();
						CreateInterval(from_Cells, ref nextRow, rowIndexEnd, indexForDuct, from_rangeFrom, staticPressureSet, isSumSameParts);

						var index = indexForDuct.colIndexSystemName;
						var row = indexForDuct.rowIndexSystemName;
						from_Cells[row, index].Value = staticPressureSet.Name;

						// The fixed blowout method text is written only outside smoke mode, into
						// the column of the named cell BlowoutMethod on the system name row.
						if (!this.IsSmokeMode)
						{
							// 吹出方式
							String noteName = "BlowoutMethod";
							var col = sheet.Cells[noteName].Column;
							var row1 = indexForDuct.rowIndexSystemName;
							String blowoutMode = "天井吹出";
							from_Cells[row1, col].Value = blowoutMode;
						}

						// 余裕率
						String allowanceName = "D_Allowance";
						var rowAllowance = sheet.Cells[allowanceName].Row;

						// 装置抵抗
						String machineDragStartName = "D_MachineDrag";
						int rowMachineDragStart = sheet.Cells[machineDragStartName].Row;

						// 動圧
						String dynamicPressureName = "D_DynamicPressure";
						var rowDynamicPressure = sheet.Cells[dynamicPressureName].Row;

						var index1 = indexForDuct.colIndexAllowance;
						from_Cells[rowAllowance, index1].Value = staticPressureSet.Allowance;

						// 装置抵抗
						for (int i = 0; i < staticPressureSet.MachineCount; i++)
						{
							// Machine rows start at the row of D_MachineDrag and move down one row
							// per machine. A machine's drag is written only when it has a
							// non-empty name.
							if (i > 0)
							{
								rowMachineDragStart++;
							}
							var index11 = indexForDuct.colIndexMachineName;
							var value = staticPressureSet.get_Machine(i).Name;
							from_Cells[rowMachineDragStart, index11].Value = value;
							
							if (!string.IsNullOrEmpty(staticPressureSet.get_Machine(i).Name))
							{
								var index111 = indexForDuct.colIndexMachineDrag;
								var value1 = staticPressureSet.get_Machine(i).Drag;
								from_Cells[rowMachineDragStart, index111].Value = value1;
							}
						}

						var index2 = indexForDuct.colIndexDynamicPressure;
						String dynamicPressure = "0.0";
						from_Cells[rowDynamicPressure, index2].Value = dynamicPressure;
						// Plain mode deletes the master row after use. Smoke mode keeps it and
						// blanks its route and static pressure cells instead.
						if (this.commandMode == CommandMode.FromSimulationPanel)
						{
							from_rangeFrom.Delete();
						}
						else
						{
							var index21 = indexForDuct.colIndexRouteStaticPressure;
							String dummy1 = "";
							from_Cells[maxRow, index21].Value = dummy1;
							var index22 = indexForDuct.colIndexStaticPressure;
							String dummy2 = "";
							from_Cells[maxRow, index22].Value = dummy2;
						}

						if (isChange)
						{
							this.CreateStaticPressureSheet_CancelUpdateAirVolumeZeroForSmokeExhaustSimulation(systemDuct);
						}
					}
				}
			}
		}

		void CreateInterval(IRange cells, ref Int32 row, Int32 rowEnd, 
							StaticPressureTemplateIndex indexForDuct, 
							IRange rangeFrom,
							StaticPressureSet set,
							Boolean isSumSameParts)
		{
			// The inlet row is written at most once, for the first interval that has results and
			// only if the set has a non-empty inlet. Intervals without results are skipped
			// entirely.
			bool isDiffuseir = true;
			for (int i = 0; i < set.IntervalCount; i++)
			{
				var interval = set.get_Interval(i);

				if (interval.GetAllResultList().Count == 0)
				{
					continue;
				}

				// lastRow remembers the interval's first row, which holds the interval name and
				// later the interval's total formula.
				int lastRow = row;
				var index = indexForDuct.colIndexInterval;
				cells[row, index].Value = interval.Name;

				// 吸込口
				if (isDiffuseir && set.DiffuserIn != null && !set.DiffuserIn.IsEmpty())
				{
					var index1 = indexForDuct.colIndexKind;
					String kind = "吸込口";
					cells[row, index1].Value = kind;
					var index2 = indexForDuct.colIndexAirVolume;
					var value = interval.AirVolume.ToString();
					cells[row, index2].Value = value;
					var index3 = indexForDuct.colIndexCircleSize;
					var value1 = set.DiffuserIn.Name;
					cells[row, index3].Value = value1;
					var index4 = indexForDuct.colIndexBranchStaticPressure;
					var value2 = set.DiffuserIn.Drag;
					cells[row, index4].Value = value2;

					// index枠の1行の下にRangeを設置
					this.AddRowsFromRange(1, ref row, rowEnd, cells, rangeFrom);
				}
				isDiffuseir = false;

				this.CreateStaticPressureResultSum(cells, ref row, rowEnd, indexForDuct, rangeFrom, interval, isSumSameParts);

				// footerRow is the row after the last result. When the final interval has a
				// non-empty outlet, the outlet is written on that row and footerRow moves one
				// further on, so the formula includes it.
				var footerRow = row;
				// 吹出口
				if (i == set.IntervalCount - 1 && set.DiffuserOut != null && !set.DiffuserOut.IsEmpty())
				{
					footerRow = footerRow + 1;

					var index1 = indexForDuct.colIndexKind;
					String kind = "吹出口";
					cells[row, index1].Value = kind;

					var airvol = interval.AirVolume;
					var index2 = indexForDuct.colIndexAirVolume;
					var value = airvol.ToString();
					cells[row, index2].Value = value;

					var index3 = indexForDuct.colIndexCircleSize;
					var value1 = set.DiffuserOut.Name;
					cells[row, index3].Value = value1;

					var index4 = indexForDuct.colIndexBranchStaticPressure;
					var value2 = set.DiffuserOut.Drag;
					cells[row, index4].Value = value2;
				}

				if (this.commandMode == CommandMode.FromSimulationPanel)
				{
					index = indexForDuct.colIndexStaticPressure;
					// Rows are zero-based, while A1 references are one-based, so the formula spans
					// the interval's own row through the last written row. For example, with
					// lastRow 10, results on rows 10 and 11 and no outlet, footerRow is 12 and the
					// formula is J11:J12 plus L11:L12.
					var formula = "=SUM(SUM(J{0}:J{1}),SUM(L{0}:L{1}))";
					cells[lastRow, index].Value = String.Format(formula, lastRow + 1, footerRow);
				}
				else
				{
					index = indexForDuct.colIndexStaticPressure;
					// Smoke mode sums the K through L block over the same row span, then leaves a
					// two-row gap before the next interval.
					var formula = "=SUM(K{0}:L{1})";
					cells[lastRow, index].Value = String.Format(formula, lastRow + 1, footerRow);
					this.AddRowsFromRange(2, ref row, rowEnd, cells, rangeFrom);
				}
			}
		}


		void CreateStaticPressureResultSum(IRange cells, ref Int32 row, Int32 rowEnd,
							StaticPressureTemplateIndex indexForDuct,
							IRange rangeFrom,
							StaticPressureInterval interval,
							Boolean isSumSameParts)
		{
			// Writes one row per result sum that is not hidden. Each row is advanced by one
			// through AddRowsFromRange, so row ends just past the last result.
			foreach (StaticPressureResultSum resultSum in interval.GetResultSum(isSumSameParts))
			{
				if (resultSum.Hide)
				{
					continue;
				}
				var index = indexForDuct.colIndexKind;
				cells[row, index].Value = resultSum.DisplayName;

				// 風量
				if (resultSum.IsSetAirVolume)
				{
					// A result's own air volume is used when it is set; otherwise the interval's
					// air volume is used.
					var vol = resultSum.AirVolume;
					var index1 = indexForDuct.colIndexAirVolume;
					cells[row, index1].Value = vol.ToString();
				}
				else
				{
					var vol1 = interval.AirVolume;
					var index2 = indexForDuct.colIndexAirVolume;
					cells[row, index2].Value = vol1.ToString();
				}
				
				var index11 = indexForDuct.colIndexAirVelocity;
				cells[row, index11].Value = resultSum.Velocity;
				
				// A fixed size goes into the rectangular column, or into the round column wrapped
				// in parentheses with φ. An unfixed size writes the unset-size text in red, in the
				// opposite column from its shape.
				if (!resultSum.IsSizeEmpty() && !resultSum.UnfixedSize)
				{
					if (resultSum.IsRectSize())
					{
						var index12 = indexForDuct.colIndexRectSize;
						cells[row, index12].Value = resultSum.GetRectSizeString(false);
					}
					else
					{
						var index13 = indexForDuct.colIndexCircleSize;
						String value = "({0}φ)";
						cells[row, index13].Value = String.Format(value, (resultSum.GetCircleSizeString(false)));
					}
				}
				else if (resultSum.UnfixedSize)
				{
					if (resultSum.IsRectSize())
					{
						var index12 = indexForDuct.colIndexCircleSize;
						var value = "サイズ未定";
						cells[row, index12].Value = value;
						var index13 = indexForDuct.colIndexCircleSize;
						cells[row, index13].Font.Color = SpreadsheetGear.Colors.Red;
					}
					else
					{
						var index12 = indexForDuct.colIndexRectSize;
						var value = "サイズ未定";
						cells[row, index12].Value = value;
						var index13 = indexForDuct.colIndexRectSize;
						cells[row, index13].Font.Color = SpreadsheetGear.Colors.Red;
					}
				}

				// The coefficient and friction columns are red when the pressure is zero, blue
				// when the pressure was overwritten, and black otherwise.
				var color = SpreadsheetGear.Colors.Black;
				if (resultSum.GetPressure() == 0)
				{
					color = SpreadsheetGear.Colors.Red;
				}
				else if (resultSum.IsOverwritedPressure())
				{
					color = SpreadsheetGear.Colors.Blue;
				}

				var index14 = indexForDuct.colIndexCoefficient;
				cells[row, index14].Font.Color = color;
				var index15 = indexForDuct.colIndexFrictionalResistance;
				cells[row, index15].Font.Color = color;

				// Duct rows show the friction per unit, the total length and the remark, and leave
				// the coefficient cell as it is.
				if (resultSum.IsDuct())
				{
					var index151 = indexForDuct.colIndexCoefficient;
					var coefficientValue = cells[row, index151].Value;
					var index152 = indexForDuct.colIndexFrictionalResistance;
					cells[row, index152].Value = resultSum.PressureLossUnit;
					var index153 = indexForDuct.colIndexLength;
					cells[row, index153].Value = resultSum.GetAllLength();
					var index154 = indexForDuct.colIndexRemarks;
					cells[row, index154].Value = resultSum.Remark;
				}
				else if (resultSum.Count > 1)
				{
					// Repeated parts show the total coefficient, and the remark gains the
					// breakdown. For example, a coefficient of 0.5 with a count of 3 gives 1.5 and
					// "ζ=0.50×3".
					var index1 = indexForDuct.colIndexCoefficient;
					var conut = resultSum.Count;
					var coefficient = resultSum.Coefficient * conut;
					cells[row, index1].Value = coefficient;
					String remark = resultSum.Remark;
					if (!String.IsNullOrEmpty(remark))
					{
						remark = remark + " ";
					}
					String value = "ζ={0:0.00}×{1}";
					remark = remark + String.Format(value, resultSum.Coefficient, resultSum.Count);
					var index2 = indexForDuct.colIndexRemarks;
					cells[row, index2].Value = remark;
				}
				else
				{
					var index1 = indexForDuct.colIndexCoefficient;
					cells[row, index1].Value = resultSum.Coefficient;
					var index2 = indexForDuct.colIndexRemarks;
					cells[row, index2].Value = resultSum.Remark;
				}
				this.AddRowsFromRange(1, ref row, rowEnd, cells, rangeFrom);
			}
		}

		/// <summary>
		/// Advances row by addRows and formats the new row from rangeFrom. When the new row comes
		/// within addRows of rowEnd, addRows rows are first inserted after the old row, pushing the
		/// end section down. rowEnd is not changed, so every later call also inserts. For example,
		/// with rowEnd 12 and addRows 1: row 8 becomes 9 and is only copied, while row 10 becomes
		/// 11, which meets 11, so a row is inserted first.
		/// </summary>
		void AddRowsFromRange(int addRows, ref Int32 row, Int32 rowEnd, IRange cells, IRange rangeFrom)
		{
			var rowOld = row;
			row = row + addRows;
			if ((row) >= (rowEnd - addRows))
			{
				// Excelファイルの行数制限超過回避の挿入
				var rangeToLast = cells[rowOld + 1, 2].EntireRow;
				for (int rowsCount = 0; rowsCount < addRows; rowsCount++)
				{
					rangeToLast.Insert();
				}

				var rangeToMiddle = cells[row, 2].EntireRow;
				rangeFrom.Copy(rangeToMiddle);
			}
			else
			{
				var rangeToMiddle = cells[row, 2].EntireRow;
				rangeFrom.Copy(rangeToMiddle);
			}
		}
	}
}
