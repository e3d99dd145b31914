/*
 * Exports a smoke-exhaust system group to an Excel workbook built from a template: one outlet
 * sheet for the whole group and one static-pressure sheet per chosen system. OnInitialize reads
 * the fourth command token, which decides whether the per-system sheets cover all selected systems
 * or only the current one. OnStart checks the selection and asks for a file name, and
 * ExportSmokeStaticPressureExcel loads the template, fills it and saves it. The outlet sheet is
 * filled in two passes that share the smoke exhaust machine found in the first pass.
 * Static-pressure rows are written by passing a row cursor by reference through CreateInterval,
 * CreateStaticPressureResultSum and AddRowsFromRange, which copies a template row onto each new
 * row and inserts rows when the cursor nears the end row.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Math;
using Directories = ValleLia.Application.Directories;
using Message = ValleLia.Application.Message;
using ModalDialog = ValleLia.Application.ModalDialog;
using static ValleLia.Application;
using SpreadsheetGear;
using System.Drawing;
using Application = ValleLia.Application;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 空調設計 静圧計算ExcelのExport
	/// </summary>
	public class SmokeStaticPressureExcelExport : Command
	{
		/// <summary>
		/// Template workbook file name, appended directly to the templates directory path when the
		/// book is loaded.
		/// </summary>
		private const string bookName = "SmokeStaticPressureTemplate.xlsx";
		/// <summary>
		/// Sheet that receives the group-wide outlet and machine rows and is kept in the saved
		/// book.
		/// </summary>
		private const string sheetNamea1 = "SmokeOutletTemplate";
		/// <summary>
		/// Sheet that serves only as the source for the per-system copies; it is deleted before
		/// saving.
		/// </summary>
		private const string sheetNamea2 = "SmokeStaticPressureTemplate";

		/// <summary>
		/// Set by OnInitialize: true makes the static-pressure sheets cover every selected system,
		/// false only the document's currently selected system.
		/// </summary>
		private bool calledGroup = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeStaticPressureExcelExport"/> class.
		/// </summary>
		public SmokeStaticPressureExcelExport()
		{
		}

		/// <summary>
		/// コマンドの状態
		/// </summary>
		/// <param name="selectEntity">SelectEntity class.</param>
		/// <param name="status">Command status.</param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
		}

		/// <summary>
		/// Executes the command from the menu. 
		/// </summary>
		/// <param name="cmd">Command argument list.</param>
		///	<param name="args">"Excel.Smoke.All" or "Excel.Smoke.Group"</param>
		/// <param name="selectEntity">SelectEntity class.</param>
		/// <returns>
		///  true : OnStart process performed.
		/// </returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The mode token is read from cmd[3], so at least four elements are required; shorter
			// lists stop the command before OnStart.
			if (3 >= cmd.Length)
				return false;

			// Any token other than exactly "Group" selects single-system mode.
			this.calledGroup = (cmd[3] == "Group");

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// コマンドから実行
		/// </summary>
		public override void OnStart()
		{
			bool cancel = false;
			if (null == this.Database.SimulationPanel.SelectedSimulationDocument
				|| null == this.Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup)
			{
				cancel = true;
			}
			if (cancel)
			{
				this.CommandEnd();
				return;
			}

			var tgroup = this.Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup;

			// cancel is still false here, so only a smoke-exhaust group keeps it false; any other
			// group type ends the command below.
			cancel = (tgroup is SimulationSystemGroupSmokeExhaust) ? cancel : true;

			var systems = this.Database.SimulationPanel.SelectedSimulationDocument.GetSystemsInGroup(tgroup.ID);
			// An empty group ends the command without showing the dialog.
			if (0 == systems.Count || cancel)
			{
				this.CommandEnd();
				return;
			}

			DateTime dt = DateTime.Today;
			String dtStr = dt.ToString("MMddyyyy");
			// The default name joins the document name, the group name and today's date as month,
			// day, year, e.g. "...(Doc - G1) - 03152024".
			string defFileName = string.Format("Smoke control calculation ({0} - {1}) - ", this.DocumentName, tgroup.Name) + dtStr;

			var sfd = new SaveFileDialog();
			// FileOk handlers receive a CancelEventArgs and can keep the dialog open; two are
			// attached, one here and one after the file name is set.
			sfd.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
			string settingPara = "Cmd.SimulationPanel.SmokeStaticPressureExcelExport";
			// Reads the directory stored under the same key that is written after a successful
			// export, so the dialog reopens where the last file was saved.
			sfd.InitialDirectory = Parameters.GetDirectory(settingPara);
			sfd.DefaultExt = "xlsx";
			sfd.Filter = "Microsoft Ofiice Excel Work (*.xlsx)|*.xlsx";
			sfd.RestoreDirectory = true;
			sfd.FilterIndex = 0;
			// The suggested name is made unique within the initial directory so the dialog does
			// not start on an existing file.
			sfd.FileName = StringConvert.GetUniqueFileName(sfd.InitialDirectory, (string)defFileName, sfd.DefaultExt);
			sfd.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckExcelFileName);
			//保存ダイアログ
			if (ModalDialog.Show(sfd) != DialogResult.OK)
			{
				this.CommandEnd();
				return;
			}
			string exportFileName = sfd.FileName;

			// The directory is remembered and the file opened only when the export reports
			// success; on failure the error has already been shown.
			if (this.ExportSmokeStaticPressureExcel(exportFileName, tgroup, systems))
			{
				Parameters.set_String(settingPara, Path.GetDirectoryName(exportFileName));
				ValleLia.Application.Tools.OpenFile(exportFileName);
			}

			this.CommandEnd();
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// 排煙静圧計算Excelを出力する
		/// </summary>
		/// <param name="exportFileName"></param>
		/// <param name="group"></param>
		/// <param name="systems"></param>
		/// <returns>成功したらtrue</returns>
		private bool ExportSmokeStaticPressureExcel(string exportFileName, SimulationSystemGroup group, List<SimulationSystem> systems)
		{
			bool isSucceed = false;
			IWorkbook book = null;
			try
			{
				//テンプレートの読み込み
				string browsPath = ValleLia.Application.Directories.Templates + bookName;
				// The template is opened from disk each time, so the saved file is a filled copy
				// and the template itself is only written by SaveAs to the new path.
				book = Factory.GetWorkbook(browsPath);


				//System passage end form template
				var sheetName1 = sheetNamea1;
				var worksheet1 = book.Worksheets[sheetName1];
				// The outlet sheet is filled from the whole group, independent of the system
				// selection used for the second sheet.
				CreateSmokeOutletSheet(worksheet1, group, systems);

				//Component passage end form template
				var systemsPassageEne = new List<SimulationSystem>();
				if (this.calledGroup)
				{
					// In group mode the static-pressure sheets follow the panel's selected
					// systems, which may differ from the group's system list.
					systemsPassageEne = this.Database.SimulationPanel.GetSelectedSystems(true);
				}
				else
				{
					systemsPassageEne.Add(this.Database.SimulationPanel.SelectedSimulationDocument.SelectedSystem);
				}

				// When no system is chosen, no copies are made and the book ends up with only the
				// outlet sheet.
				if (0 != systemsPassageEne.Count)
				{
					//静圧計算シートの作成
					var sheetName2 = sheetNamea2;
					var worksheet2 = book.Worksheets[sheetName2];
					CreateSmokeStaticPressureSheet(worksheet2, group, systemsPassageEne);
				}

				var sheetName = sheetNamea2;
				// The template sheet is removed after its copies exist, so only the per-system
				// sheets remain.
				book.Worksheets[sheetName].Delete();//消さないと
				var sheetNamebase = sheetNamea1;
				// Selecting the outlet sheet makes it the active sheet when the saved file is
				// opened.
				book.Worksheets[sheetNamebase].Select();
				//名前をつけて保存
				book.SaveAs(exportFileName, FileFormat.OpenXMLWorkbook);
				isSucceed = true;
			}
			catch (Exception exception)
			{
				// Any failure while loading, filling or saving is reported to the user once, with
				// the exception text sent only to the debug output.
				Message.Error("The form could not be saved.");
				Message.Debug(exception.Message);
				isSucceed = false;
			}
			finally
			{
				if (null != book)
				{
					// The workbook is closed whether or not saving succeeded, releasing the
					// template file.
					book.Close();
				}
			}

			GC.KeepAlive(this);
			return isSucceed;
		}

		/// <summary>
		/// 送風機Excelを出力する
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="systems"></param>
		private void CreateSmokeOutletSheet(IWorksheet worksheet, SimulationSystemGroup group, List<SimulationSystem> systems)
		{
			// The cast assumes the caller passed a smoke-exhaust group, which OnStart checks
			// before exporting.
			var groupSmokeExhaust = (SimulationSystemGroupSmokeExhaust)group;
			ISmokeExhaustMachine iSmokeExhaustMachine = null;

			// Order matters: the compartment pass finds the machine through the ref parameter, and
			// the machine pass then reads it for the machine's room name.
			this.CreateSmokeOutletSheetForCompartment(worksheet, groupSmokeExhaust, systems, ref iSmokeExhaustMachine);
			this.CreateSmokeOutletSheetForMachine(worksheet, groupSmokeExhaust, systems, iSmokeExhaustMachine);
		}

		private void CreateSmokeOutletSheetForCompartment(IWorksheet worksheet,
			SimulationSystemGroupSmokeExhaust groupSmokeExhaust,
			List<SimulationSystem> systemsInGroup,
			ref ISmokeExhaustMachine iSmokeExhaustMachine)
		{
			var index = new SmokeStaticPressureTemplateIndexForCompartment(worksheet);
			IRange cells = worksheet.Cells;
			int rowMaster = index.RowIndexMaster;

			int row = rowMaster + 1;
			int rowEnd = index.RowIndexEnd;

			// Groups systems by the room of their smoke exhaust diffuser so that later systems in
			// the same room can be written directly under the first one; systems without a
			// diffuser or room are left out of this map.
			Dictionary<EntityKey, List<SimulationSystem>> existRoom = new Dictionary<EntityKey, List<SimulationSystem>>();
			//排煙装置がない場合はない								
			foreach (var setSystem in systemsInGroup)
			{
				var setDevice = this.FindEntity(setSystem[true]) as ISmokeExhaustDiffuser;
				if (null == setDevice)
					continue;
				var setZone = this.FindEntity(setDevice.BelongRoomEntktyKey) as Zone;
				if (null == setZone)
					continue;
				if (existRoom.ContainsKey(setZone.EntityKey))
				{
					existRoom[setZone.EntityKey].Add(setSystem);
				}
				else
				{
					var newlist = new List<SimulationSystem>();
					newlist.Add(setSystem);
					existRoom[setZone.EntityKey] = newlist;
				}
			}

			// Row rowMaster holds the template formatting and formulas; it is copied onto the
			// first data row and reused for every row added below.
			var groupTemplateRows = cells[rowMaster, 2].EntireRow;
			var insertRows = cells[row, 2].EntireRow;
			groupTemplateRows.Copy(insertRows);

			// Fan code and group name are written only on the first data row.
			cells[row, index.ColIndexMachineMark].Value = groupSmokeExhaust.FanCode;
			cells[row, index.ColIndexMachineSystem].Value = groupSmokeExhaust.Name;
			iSmokeExhaustMachine = null;
			bool isbegine = true;
			//使用した系統は出さないようにする
			List<string> usedsystem = new List<string>();

			// Walks systems in group order; each room's systems appear as a block, led by the
			// first system of that room that is met.
			foreach (var systemInGroup in systemsInGroup)
			{
				// Systems already written as followers of an earlier room are skipped; matching is
				// by name, so systems sharing a name count as the same.
				if (usedsystem.Contains(systemInGroup.Name))
					continue;

				if (!isbegine)
				{
					// Each new block starts two rows below the current row, leaving one template
					// row between blocks.
					this.AddRowsFromRange(2, ref row, rowEnd, cells, groupTemplateRows);
				}
				isbegine = false;

				// The machine is taken from the first system that has one; later systems do not
				// replace it.
				if (null == iSmokeExhaustMachine)
				{
					var setMachine = this.FindEntity(systemInGroup.get_MachineEntityKey(true));
					var ifMachine = setMachine as ISmokeExhaustMachine;
					if (null != ifMachine)
					{
						iSmokeExhaustMachine = ifMachine;
					}
				}

				var smokeExhaustDiffuser = this.FindEntity(systemInGroup[true]) as ISmokeExhaustDiffuser;
				// Without a diffuser only the default unit air volume and velocity are written,
				// and the row is kept before moving to the next system.
				if (null == smokeExhaustDiffuser)
				{
					cells[row, index.ColIndexCompartmentAirVolumeUnit].Value = "1.0";
					cells[row, index.ColIndexSmokeOutletAirVelocity].Value = "8.0";
					continue;
				}

				var setZone = this.FindEntity(smokeExhaustDiffuser.BelongRoomEntktyKey) as Zone;
				if (null != setZone)
				{
					this.ExportSmokeOutletRow(cells, row, index, smokeExhaustDiffuser, setZone.ZoneName, setZone);

					//Collect the other systems that belong to the same room.
					var nextsystem = new List<SimulationSystem>();
					// The map always has this room, since this system's diffuser and zone were
					// resolved the same way when the map was built.
					existRoom.TryGetValue(setZone.EntityKey, out nextsystem);

					//If not used, output rows
					foreach (var tempnextsystem in nextsystem)
					{
						// The leading system is already written on the current row, so only the
						// other systems of the room get extra rows.
						if (systemInGroup.Name == tempnextsystem.Name)
						{
							continue;
						}
						usedsystem.Add(tempnextsystem.Name);
						row++;
						// Near the end marker a fresh row is inserted before the template is
						// copied, pushing the rows below down; otherwise the existing row is
						// overwritten with the template.
						if (row >= rowEnd - 2)
						{
							var newRows = cells[row, 2].EntireRow;
							newRows.Insert();
							groupTemplateRows.Copy(newRows);
						}
						else
						{
							var collows = cells[row, 2].EntireRow;
							groupTemplateRows.Copy(collows);
						}
						var domachineKey = tempnextsystem[true];
						var machineDevice = (ISmokeExhaustDiffuser)this.FindEntity(domachineKey);
						// Follower rows pass no zone, so their room name is empty and area and
						// volume show 0.0.
						ExportSmokeOutletRow(cells, row, index, machineDevice, string.Empty, null);
					}
				}
				else
				{
					// A diffuser whose room cannot be resolved still gets a row, labelled with the
					// placeholder room name and zero area and volume.
					this.ExportSmokeOutletRow(cells, row, index, smokeExhaustDiffuser, "RoomUnset", null);
				}
			}
			// The template row's own sum, area, required area and remarks cells are emptied once
			// all rows have been copied from it.
			cells[rowMaster, index.ColIndexCompartmentAirVolumeSum].Value = "";
			cells[rowMaster, index.ColIndexSmokeOutletOpeningArea].Value = "";
			cells[rowMaster, index.ColIndexSmokeOutletRequiredArea].Value = "";
			cells[rowMaster, index.ColIndexRemarks].Value = "";
			GC.KeepAlive(this);
		}

		private void ExportSmokeOutletRow(IRange cells,
			int row,
			SmokeStaticPressureTemplateIndexForCompartment indexForCompartment,
			ISmokeExhaustDiffuser iSmokeExhaustDiffuser,
			string roomName,
			Zone room)
		{
			var floorName = cells[row, indexForCompartment.ColIndexCompartmentFloor].Value;
			// Without a zone the floor cell keeps whatever the template row copied into it.
			if (room == null)
			{
				cells[row, indexForCompartment.ColIndexCompartmentRoom].Value = roomName;
				var strdata = "0.0";
				cells[row, indexForCompartment.ColIndexCompartmentArea].Value = strdata;
				strdata = "0.0";
				cells[row, indexForCompartment.ColIndexCompartmentVolume].Value = strdata;
			}
			else
			{
				cells[row, indexForCompartment.ColIndexCompartmentFloor].Value = room.BaseFloorName;
				cells[row, indexForCompartment.ColIndexCompartmentRoom].Value = roomName;
				// Area is divided by 1,000,000 and rounded to two places, e.g. 25,500,000 becomes
				// 25.5.
				var roundValue = Calc.Round(room.SpaceArea / 1000000, 2);
				cells[row, indexForCompartment.ColIndexCompartmentArea].Value = roundValue.ToString();
				// Volume is scaled by 10^-9 and rounded to two places, e.g. 76,500,000,000 becomes
				// 76.5.
				roundValue = Calc.Round(room.SpaceVolume * 0.000000001, 2);
				cells[row, indexForCompartment.ColIndexCompartmentVolume].Value = roundValue.ToString();
			}
			// Unit air volume and outlet air velocity are fixed texts written on every row, not
			// values read from the model.
			var strunitVal = "1.0";
			cells[row, indexForCompartment.ColIndexCompartmentAirVolumeUnit].Value = strunitVal;
			var airamount = cells[row, indexForCompartment.ColIndexCompartmentAirVolumeSum].Value;
			cells[row, indexForCompartment.ColIndexSmokeOutletKind].Value = iSmokeExhaustDiffuser.SmokeExhaustDiffuserKind;
			var strvelocity = "8.0";
			cells[row, indexForCompartment.ColIndexSmokeOutletAirVelocity].Value = strvelocity;
			var arear = cells[row, indexForCompartment.ColIndexSmokeOutletOpeningArea].Value;
			// The aperture ratio is the only outlet value taken from the diffuser besides its
			// kind, rounded to two places.
			var wariaiData = Calc.Round(iSmokeExhaustDiffuser.SmokeExhaustDiffuserApertureRatio, 2);
			cells[row, indexForCompartment.ColIndexSmokeOutletApertureRatio].Value = wariaiData;
			var arear2 = cells[row, indexForCompartment.ColIndexSmokeOutletRequiredArea].Value;
			var aim = cells[row, indexForCompartment.ColIndexRemarks].Value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 送風機Excelを出力する
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="systemsInGroup"></param>
		private void CreateSmokeOutletSheetForMachine(IWorksheet worksheet,
			SimulationSystemGroupSmokeExhaust groupSmokeExhaust,
			List<SimulationSystem> systemsInGroup,
			ISmokeExhaustMachine iSmokeExhaustMachine)
		{
			// The column positions come from the index object, but the template row is found
			// through the "M_MachineMark" named cell.
			var index = new SmokeStaticPressureTemplateIndexForMachine(worksheet);

			var machineMarkCell = "M_MachineMark";
			IRange machineMarkRange =
				worksheet.Cells[machineMarkCell];
			int rowMaster = machineMarkRange.Row;
			int row = rowMaster + 1;
			IRange cells = worksheet.Cells;

			var groupTemplateRows = cells[rowMaster, 2].EntireRow;
			var insertRows = cells[row, 2].EntireRow;
			groupTemplateRows.Copy(insertRows);

			int colIndexMachineMark = index.colIndexMachineMark;
			cells[row, colIndexMachineMark].Value = groupSmokeExhaust.FanCode;
			int colIndexSystemMark = index.colIndexMachineSystem;
			cells[row, colIndexSystemMark].Value = groupSmokeExhaust.Name;
			int colIndexROOM = index.colIndexMacnineRoomCoefficient;
			// The room coefficient is a fixed "1.1" rather than a model value.
			var strunitVal = "1.1";
			cells[row, colIndexROOM].Value = strunitVal;

			// The placeholder stays when no machine was found by the compartment pass or its room
			// cannot be resolved.
			var roomName = "RoomUnset";
			if (null != iSmokeExhaustMachine)
			{
				var setZone = this.FindEntity(iSmokeExhaustMachine.BelongRoomEntktyKey) as Zone;
				if (null != setZone)
				{
					roomName = setZone.ZoneName;
				}
			}

			int colIndexMachineRoom = index.colIndexMachineRoom;
			cells[row, colIndexMachineRoom].Value = roomName;

			IRange staticPressureMarkRange =
				worksheet.Cells["MachineMark"];
			// SpreadsheetGear row indexes are zero-based while A1 references are one-based, so
			// adding one converts; with "MachineMark" at row 9 and "End" at row 29 the formula is
			// =MAX(F10:F30).
			int startStaticPressure = staticPressureMarkRange.Row;
			IRange endRange =
				worksheet.Cells["End"];
			int endStaticPressure = endRange.Row + 1;
			var startcell = startStaticPressure + 1;
			int colIndexSmokeArea = index.colIndexMachineSmokeproofArea;
			cells[row, colIndexSmokeArea].Value =
				string.Format("=MAX(F{0}:F{1})", startcell.ToString(), endStaticPressure.ToString());

			int colIndexSmokeKind = index.colIndexSmokeOutletKind;
			// Machine-side outlet kind, velocity and aperture ratio are fixed defaults, not values
			// read from the model.
			var strkind = "Louver";
			cells[row, colIndexSmokeKind].Value = strkind;
			int colIndexSmokeVelocity = index.colIndexSmokeOutletAirVelocity;
			var strvelocity = "5.0";
			cells[row, colIndexSmokeVelocity].Value = strvelocity;
			int colIndexSmokeaperratio = index.colIndexSmokeOutletApertureRatio;
			var straperratio = "0.30";
			cells[row, colIndexSmokeaperratio].Value = straperratio;
			int colIndexMachinSum = index.colIndexMacnineAirVolumeSum;
			var stramount = "";
			// These cells are cleared on the template row after its copy, leaving values only on
			// the data row.
			cells[rowMaster, colIndexMachinSum].Value = stramount;
			int colIndexMachinCalc = index.colIndexMacnineAirVolumeCalc;
			var stramount2 = "";
			cells[rowMaster, colIndexMachinCalc].Value = stramount2;
			int colIndexSmokeOpenArea = index.colIndexSmokeOutletOpeningArea;
			var strarea = "";
			cells[rowMaster, colIndexSmokeOpenArea].Value = strarea;
			int colIndexRequiredArea = index.colIndexSmokeOutletRequiredArea;
			var strarea2 = "";
			cells[rowMaster, colIndexRequiredArea].Value = strarea2;
			int colIndexSystemVolume = index.colIndexSystemAirVolume;
			var straitem = "";
			cells[rowMaster, colIndexSystemVolume].Value = straitem;

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 静圧計算Excelを出力する
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="systems"></param>
		private void CreateSmokeStaticPressureSheet(IWorksheet worksheet, SimulationSystemGroup group, List<SimulationSystem> systems)
		{
			//系統名のシートを作成する
			ISheet sheet = null;
			// Each copy is placed after the previous one, so the sheets appear in system order,
			// each named after its system.
			foreach (var system in systems)
			{
				if (null == sheet)
				{
					sheet = worksheet.CopyAfter(worksheet);
				}
				else
				{
					sheet = worksheet.CopyAfter(sheet);
				}
				sheet.Name = system.Name;
			}

			// Positions come from the template sheet; the copies share its layout, so the same
			// indexes are used on every copy.
			var index = new SmokeStaticPressureTemplateIndexForDuct(worksheet);

			var rowMaster = index.rowIndexMaster;
			var sumSame = this.Database.SimulationPanel.IsSumSameParts;
			//行を追加して入力する
			foreach (var system in systems)
			{
				// The row cursor restarts for each sheet because every system has its own copied
				// sheet.
				int row = rowMaster + 1;
				int rowEnd = index.rowIndexEnd;
				var systemSmokeExhaust = system as SimulationSystemSmokeExhaust;
				// Only smoke-exhaust systems are filled; any other copy keeps the bare template
				// content.
				if (null == systemSmokeExhaust)
					continue;
				var isheet = worksheet.Workbook.Worksheets[system.Name];
				if (null == isheet)
					continue;

				var cells = isheet.Cells;
				var groupTemplateRows = cells[rowMaster, 2].EntireRow;
				var insertRows = cells[row, 2].EntireRow;
				groupTemplateRows.Copy(insertRows);
				var staticPressureSet = systemSmokeExhaust.GetStaticPressureSet();

				// Writes all interval rows and leaves row past the last one written.
				this.CreateInterval(cells, ref row, rowEnd, index, groupTemplateRows, staticPressureSet, sumSame);
				//System.Name
				int colIndexSystemName = index.colIndexSystemName;
				int rowIndexSystemName = index.rowIndexSystemName;
				cells[rowIndexSystemName, colIndexSystemName].Value = staticPressureSet.Name;

				//Allowance
				var rowAllowance = isheet.Cells["D_Allowance"].Row;
				var rowMachine = isheet.Cells["D_MachineDrag"].Row;
				var rowDynamic = isheet.Cells["D_DynamicPressure"].Row;
				int colIndexAllowence = index.colIndexAllowance;
				cells[rowAllowance, colIndexAllowence].Value = staticPressureSet.Allowance;
				for (int i = 0; i < staticPressureSet.MachineCount; i++)
				{
					// Machines fill consecutive rows starting at the "D_MachineDrag" row.
					if (0 < i)
					{
						rowMachine++;
					}
					int colIndexMachineName = index.colIndexMachineName;
					var machine = staticPressureSet.get_Machine(i).Name;
					cells[rowMachine, colIndexMachineName].Value = machine;
					int colIndexMachineDrag = index.colIndexMachineDrag;
					// A machine with an empty name gets a name cell but no drag value.
					if (!string.IsNullOrEmpty(staticPressureSet.get_Machine(i).Name))
					{
						var machineDrag = staticPressureSet.get_Machine(i).Drag;
						cells[rowMachine, colIndexMachineDrag].Value = machineDrag;
					}
				}
				int colIndexDynamicPressure = index.colIndexDynamicPressure;
				var strDynamicPressure = "0.0";
				cells[rowDynamic, colIndexDynamicPressure].Value = strDynamicPressure;

				int colindexTotalResistance = index.colIndexRouteStaticPressure;
				var strRouteStaticPressure = "";
				// The template row's route and system static pressure cells are cleared on each
				// copy once its rows are written.
				cells[rowMaster, colindexTotalResistance].Value = strRouteStaticPressure;
				int colindexSystemResistance = index.colIndexStaticPressure;
				var strStaticPressure = "";
				cells[rowMaster, colindexSystemResistance].Value = strStaticPressure;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 静圧計算Excelを出力する
		/// </summary>
		private void CreateInterval(IRange cells, ref int row, int rowEnd, SmokeStaticPressureTemplateIndexForDuct indexForDuct, IRange rangeFrom, StaticPressureSet set, Boolean isSumSameParts)
		{
			// The suction outlet row is written only for the first interval; the flag is cleared
			// after that interval whatever it wrote.
			bool dif = true;
			for (int i = 0; i < set.IntervalCount; i++)
			{
				var inter = set.get_Interval(i);
				// Remembers the interval's first row so the total formula can be placed there
				// after the component rows are written.
				int firstRoom = row;

				{
					int colIndexMachineDrag = indexForDuct.colIndexInterval;
					cells[row, colIndexMachineDrag].Value = inter.Name;
				}

				if (dif && null != set.DiffuserIn && !set.DiffuserIn.IsEmpty())
				{
					{
						var index = indexForDuct.colIndexKind;
						var str = "Suction outlet";
						cells[row, index].Value = str;
					}

					{
						var index = indexForDuct.colIndexAirVolume;
						var airVolume = inter.AirVolume;
						cells[row, index].Value = airVolume.ToString();
					}

					{
						var index = indexForDuct.colIndexCircleSize;
						var str = set.DiffuserIn.Name;
						cells[row, index].Value = str;
					}

					{
						var index = indexForDuct.colIndexBranchStaticPressure;
						var value = set.DiffuserIn.Drag;
						cells[row, index].Value = value;
					}

					// The suction outlet takes a row of its own; the component rows start on the
					// next row.
					this.AddRowsFromRange(1, ref row, rowEnd, cells, rangeFrom);
				}
				dif = false;

				this.CreateStaticPressureResultSum(cells, ref row, rowEnd, indexForDuct, rangeFrom, inter, isSumSameParts);

				// After the sums, row is the first unused row, so as a one-based reference it
				// names the last written row.
				int endRowStaticPressureCalc = row;
				if (i == set.IntervalCount - 1
					&& null != set.DiffuserOut && !set.DiffuserOut.IsEmpty())
				{
					endRowStaticPressureCalc++;

					{
						var index = indexForDuct.colIndexKind;
						var str = "Supply air outlet";
						cells[row, index].Value = str;
					}

					{
						var index = indexForDuct.colIndexAirVolume;
						var airVolume = inter.AirVolume;
						cells[row, index].Value = airVolume.ToString();
					}

					{
						var index = indexForDuct.colIndexCircleSize;
						var str = set.DiffuserOut.Name;
						cells[row, index].Value = str;
					}

					{
						var index = indexForDuct.colIndexBranchStaticPressure;
						var value = set.DiffuserOut.Drag;
						cells[row, index].Value = value;
					}
				}
				{
					var index = indexForDuct.colIndexStaticPressure;
					// Sums columns K to L from the interval's first row to its last written row:
					// starting at zero-based row 20 with a suction row and two component rows, the
					// formula is =SUM(K21:L23).
					cells[firstRoom, index].Value =
						string.Format("=SUM(K{0}:L{1})", (firstRoom + 1).ToString(), endRowStaticPressureCalc.ToString());
				}

				// Advancing two rows leaves one template row between intervals; if the supply
				// outlet was written, that outlet row takes its place.
				this.AddRowsFromRange(2, ref row, rowEnd, cells, rangeFrom);
			}
		}

		/// <summary>
		/// 出力
		/// </summary>
		/// <param name="cells"></param>
		/// <param name="row"></param>
		/// <param name="rowEnd"></param>
		/// <param name="indexForDuct"></param>
		/// <param name="rangeFrom"></param>
		/// <param name="interval"></param>
		private void CreateStaticPressureResultSum(IRange cells, ref int row, int rowEnd, SmokeStaticPressureTemplateIndexForDuct indexForDuct, IRange rangeFrom, StaticPressureInterval interval, Boolean isSumSameParts)
		{
			// Hidden entries are skipped without taking a row; each shown entry gets exactly one
			// row.
			foreach (var sum in interval.GetResultSum(isSumSameParts))
			{
				if (!sum.Hide)
				{
					{
						var index = indexForDuct.colIndexKind;
						cells[row, index].Value = sum.DisplayName;
					}

					// Entries without their own air volume show the interval's air volume.
					if (sum.IsSetAirVolume)
					{
						var index = indexForDuct.colIndexAirVolume;
						var airVolume = sum.AirVolume;
						cells[row, index].Value = airVolume.ToString();
					}
					else
					{
						var index = indexForDuct.colIndexAirVolume;
						var airVolume = interval.AirVolume;
						cells[row, index].Value = airVolume.ToString();
					}

					{
						var index = indexForDuct.colIndexAirVelocity;
						cells[row, index].Value = sum.Velocity;
					}

					// A known, fixed size goes to the rectangular or round size column depending
					// on its shape.
					if (!sum.IsSizeEmpty() && !sum.UnfixedSize)
					{
						if (sum.IsRectSize())
						{
							var index = indexForDuct.colIndexRectSize;
							cells[row, index].Value = sum.GetRectSizeString(false);
						}
						else
						{
							var index = indexForDuct.colIndexCircleSize;
							cells[row, index].Value = sum.GetCircleSizeString(false);
						}
					}
					else if (sum.UnfixedSize)
					{
						if (sum.IsRectSize())
						{
							var index = indexForDuct.colIndexCircleSize;
							var text = "Size undecided";
							cells[row, index].Value = text;
							index = indexForDuct.colIndexCircleSize;
							cells[row, index].Font.Color = SpreadsheetGear.Colors.Red;
						}
						else
						{
							var index = indexForDuct.colIndexRectSize;
							var text = "Size undecided";
							cells[row, index].Value = text;
							index = indexForDuct.colIndexRectSize;
							cells[row, index].Font.Color = SpreadsheetGear.Colors.Red;
						}
					}

					SpreadsheetGear.Color cellColor = SpreadsheetGear.Colors.Black;
					// A zero pressure shows red even when it was overwritten; blue marks an
					// overwritten nonzero pressure; the colour applies to the coefficient and
					// friction columns.
					if (sum.GetPressure() == 0)
					{
						cellColor = SpreadsheetGear.Colors.Red;
					}
					else if (sum.IsOverwritedPressure())
					{
						cellColor = SpreadsheetGear.Colors.Blue;
					}
					{
						var index = indexForDuct.colIndexCoefficient;
						cells[row, index].Font.Color = cellColor;
					}
					{
						var index = indexForDuct.colIndexFrictionalResistance;
						cells[row, index].Font.Color = cellColor;
					}

					// Duct entries show friction loss per unit and total length instead of a
					// coefficient.
					if (sum.IsDuct())
					{
						{
							var index = indexForDuct.colIndexCoefficient;
							var value = cells[row, index].Value;
						}
						{
							var index = indexForDuct.colIndexFrictionalResistance;
							cells[row, index].Value = sum.PressureLossUnit;
						}

						{
							var index = indexForDuct.colIndexLength;
							cells[row, index].Value = sum.GetAllLength();
						}
						{
							var index = indexForDuct.colIndexRemarks;
							cells[row, index].Value = sum.Remark;
						}
					}
					else if (sum.Count > 1)
					{
						{
							var index = indexForDuct.colIndexCoefficient;
							var setcount = sum.Count;
							// Repeated fittings show the combined coefficient, e.g. 0.50 with
							// count 3 writes 1.5 and adds "ζ=0.50×3" to the remarks.
							var setcoefficient = sum.Coefficient * setcount;
							cells[row, index].Value = setcoefficient;
						}
						var value = sum.Remark;
						if (!string.IsNullOrEmpty(value))
						{
							value += " ";
						}
						value += string.Format("ζ={0:0.00}×{1}", sum.Coefficient, sum.Count);

						{
							var index = indexForDuct.colIndexRemarks;
							cells[row, index].Value = value;
						}
					}
					else
					{
						{
							var index = indexForDuct.colIndexCoefficient;
							cells[row, index].Value = sum.Coefficient;
						}
						{
							var index = indexForDuct.colIndexRemarks;
							cells[row, index].Value = sum.Remark;
						}
					}

					// Moves the cursor to the next row and prepares it from the template for the
					// next entry.
					this.AddRowsFromRange(1, ref row, rowEnd, cells, rangeFrom);
				}
			}
		}

		//Excelシートに行を追加する
		private void AddRowsFromRange(int addRows, ref int row, int rowEnd, IRange cells, IRange rangeFrom)
		{
			int startRow = row;
			int endRow = row;
			// The cursor moves by addRows; only the landing row receives the template, and rows in
			// between keep their current content.
			row = endRow + addRows;
			// Rows are inserted when the new position is within addRows of rowEnd: with addRows 2,
			// row 10 and rowEnd 14, row becomes 12 and two rows are inserted below row 10; with
			// rowEnd 20 the template is just copied onto row 12.
			if (row >= rowEnd - addRows)
			{
				var newRows = cells[startRow + 1, 2].EntireRow;
				for (int i = addRows; 0 < i; i--)
				{
					// Inserting whole rows shifts the rows below, including any end marker,
					// downward.
					newRows.Insert();
				}
				var setrowdData = cells[row, 2].EntireRow;
				rangeFrom.Copy(setrowdData);
			}
			else
			{
				var collows = cells[row, 2].EntireRow;
				rangeFrom.Copy(collows);
			}
			GC.KeepAlive(this);
		}
	}
}
