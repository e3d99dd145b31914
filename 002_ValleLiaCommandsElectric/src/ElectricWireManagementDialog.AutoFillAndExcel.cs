/*
 * Copies one wire row's value into neighbouring rows of the wire grid, builds numbered sequences
 * for that fill, keeps the default construction ID and a remark history, and writes or reads the
 * main line table as a SpreadsheetGear workbook. SaveExcelFile and LoadExcelFile show a file
 * dialog, store the chosen folder under the same parameter key, then pick the main line or wire
 * routine by MainLineMode. The main line save gives every column a range name, and the main line
 * load finds its columns through those names. The methods share the dialog's row lists
 * (wireDisplayRows, mainLineRows), its grids and remarkHistory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using SpreadsheetGear;

using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	public partial class ElectricWireManagementDialog : Form
	{
		/// <summary>
		/// Copies the value of grid column columnIndex from the seed row at rowIndex into count
		/// rows: rows rowIndex+1 through rowIndex+count when forward, or rowIndex-1 down to
		/// rowIndex-count when not. For example, rowIndex 4 and count 2 fill rows 5 and 6 going
		/// forward, or rows 3 and 2 going back. Rows are indexed directly, so the caller must keep
		/// that range inside wireDisplayRows. Column indices without a case, such as 11, change
		/// nothing.
		/// </summary>
		private void AutoFillWire(int columnIndex, int rowIndex, int count, bool forward)
		{
			var seedRow = this.wireDisplayRows[rowIndex];

			switch (columnIndex)
			{
			case 0:
				{
					if (forward)
					{
						for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
						{
							this.SetWireElBoard(counter, seedRow.WireManagementInfo.ParentBoardName, false);
						}
					}
					else
					{
						for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
						{
							this.SetWireElBoard(counter, seedRow.WireManagementInfo.ParentBoardName, false);
						}
					}
					break;
				}
			case 1:
				{
					if (forward)
					{
						for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
						{
							this.SetWireFloor(counter, seedRow.WireManagementInfo.BaseFloorName, false);
						}
					}
					else
					{
						for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
						{
							this.SetWireFloor(counter, seedRow.WireManagementInfo.BaseFloorName, false);
						}
					}
					break;
				}
			case 2:
				{
					if (forward)
					{
						for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
						{
							this.SetWireCType(counter, seedRow.WireManagementInfo.CircuitType, false);
						}
					}
					else
					{
						for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
						{
							this.SetWireCType(counter, seedRow.WireManagementInfo.CircuitType, false);
						}
					}
					break;
				}
			case 3:
				{
					// The circuit number is not copied as it is but continued as a sequence. With
					// seed "C-07", count 2 and forward, rows rowIndex+1 and rowIndex+2 get "C-08"
					// and "C-09".
					var values = ElectricWireManagementDialog.GetAutoFillValues(seedRow.WireManagementInfo.CircuitNumber, count, forward);
					if (forward)
					{
						var baseindex = 1 + rowIndex;
						for (var j = 0; j < count; j++)
						{
							// values[j] goes to the j-th row away from the seed, so the first
							// generated value always lands on the row next to the seed, in either
							// direction.
							this.SetWireCNumber(baseindex + j, values[j], false);
						}
					}
					else
					{
						var baseindex = -1 + rowIndex;
						for (var j = 0; j < count; j++)
						{
							this.SetWireCNumber(baseindex - j, values[j], false);
						}
					}
					break;
				}
			case 4:
				{
					// A row that carries a draft layer passes that object on. Only rows without
					// one fall back to copying the stored layer ID.
					if (seedRow.DraftLayer != null)
					{
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								this.SetWireDraftLayer(counter, seedRow.DraftLayer, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								this.SetWireDraftLayer(counter, seedRow.DraftLayer, false);
							}
						}
					}
					else
					{
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								this.SetWireLayer(counter, seedRow.WireManagementInfo.LayerID, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								this.SetWireLayer(counter, seedRow.WireManagementInfo.LayerID, false);
							}
						}
					}
					break;
				}
			case 5:
				{
					// A nonzero article mark ID takes precedence. The material ID is copied only
					// when the seed has no article mark.
					if (seedRow.WireManagementInfo.ArticleMarkID != 0)
					{
						// The case there the value is article mark
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								this.SetWireArticleMark(counter, seedRow.WireManagementInfo.ArticleMarkID, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								this.SetWireArticleMark(counter, seedRow.WireManagementInfo.ArticleMarkID, false);
							}
						}
					}
					else
					{
						// The case there the value is material
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								this.SetWireMaterial(counter, seedRow.WireManagementInfo.MaterialID, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								this.SetWireMaterial(counter, seedRow.WireManagementInfo.MaterialID, false);
							}
						}
					}
					break;
				}
			case 6:
				{
					// Only the first route's construction ID is copied. A seed with no routes
					// spreads 0.
					var id = seedRow.WireManagementInfo.Routes.Count >= 1 ? seedRow.WireManagementInfo.Routes[0].ConstructionID : 0;
					if (forward)
					{
						for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
						{
							this.SetWireConstructDivision(counter, id, false);
						}
					}
					else
					{
						for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
						{
							this.SetWireConstructDivision(counter, id, false);
						}
					}
					break;
				}
			case 7:
				{
					// A nonzero start entity ID means the wire starts at an entity, so its key is
					// copied. Otherwise the wire starts at a free point, and the point is copied.
					if (seedRow.WireManagementInfo.StartEntityID != 0)
					{
						// The case where the value is a start entity.
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								var key = seedRow.WireManagementInfo.StartEntityKey;
								this.SetWireStartEntity(counter, key, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								var key = seedRow.WireManagementInfo.StartEntityKey;
								this.SetWireStartEntity(counter, key, false);
							}
						}
					}
					else
					{
						// The case where the value is a start point.
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								var point = seedRow.WireManagementInfo.StartPoint;
								this.SetWireStartPoint(counter, point, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								var point = seedRow.WireManagementInfo.StartPoint;
								this.SetWireStartPoint(counter, point, false);
							}
						}
					}
					break;
				}
			case 8:
				{
					// The end side follows the same rule as the start: an entity key when
					// EndEntityID is nonzero, otherwise the end point.
					if (seedRow.WireManagementInfo.EndEntityID != 0)
					{
						// The case where the value is an end entity.
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								var key = seedRow.WireManagementInfo.EndEntityKey;
								this.SetWireEndEntity(counter, key, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								var key = seedRow.WireManagementInfo.EndEntityKey;
								this.SetWireEndEntity(counter, key, false);
							}
						}
					}
					else
					{
						// The case where the value is an end point.
						if (forward)
						{
							for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
							{
								var point = seedRow.WireManagementInfo.EndPoint;
								this.SetWireEndPoint(counter, point, false);
							}
						}
						else
						{
							for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
							{
								var point = seedRow.WireManagementInfo.EndPoint;
								this.SetWireEndPoint(counter, point, false);
							}
						}
					}
					break;
				}
			case 9:
				{
					if (forward)
					{
						for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
						{
							var targetRow = this.wireDisplayRows[counter];
							// Routes have no setter here. The whole route list is copied into the
							// target's info, and only grid cell 9 is rewritten with the new route
							// text, so this column does not go through a SetWire* method.
							targetRow.WireManagementInfo.CopyRoutes(seedRow.WireManagementInfo);

							var gridView = this.wireDataGridView;
							this.SetDataGridViewCellValue(gridView, 9, counter, this.GetRoutesText(targetRow.WireManagementInfo));
						}
					}
					else
					{
						for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
						{
							var targetRow = this.wireDisplayRows[counter];
							targetRow.WireManagementInfo.CopyRoutes(seedRow.WireManagementInfo);

							var gridView = this.wireDataGridView;
							this.SetDataGridViewCellValue(gridView, 9, counter, this.GetRoutesText(targetRow.WireManagementInfo));
						}
					}
					break;
				}
			case 10:
				{
					if (forward)
					{
						for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
						{
							this.SetWireExtraLength(counter, seedRow.WireManagementInfo.ExtraLengthExpression, false);
						}
					}
					else
					{
						for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
						{
							this.SetWireExtraLength(counter, seedRow.WireManagementInfo.ExtraLengthExpression, false);
						}
					}
					break;
				}
			case 12:
				{
					if (forward)
					{
						for (var counter = rowIndex + 1; counter <= rowIndex + count; counter++)
						{
							this.SetWireRemark(counter, seedRow.WireManagementInfo.Remark, false);
						}
					}
					else
					{
						for (var counter = rowIndex - 1; counter >= rowIndex - count; counter--)
						{
							this.SetWireRemark(counter, seedRow.WireManagementInfo.Remark, false);
						}
					}
					break;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns auto fill values sequence for the specified seed string.
		/// </summary>
		/// <param name="seed">Seed string</param>
		/// <param name="count">Number of sequence</param>
		/// <param name="forward">Boolean value which determines whether the sequence goes to the increment (forward) direction or the decrement (backward) direction.</param>
		/// <returns>Auto fill string array</returns>
		public static string[] GetAutoFillValues(string seed, int count, bool forward)
		{
			var values = new string[count];

			if (seed == null)
			{
				return values;
			}

			// The lazy prefix and the anchored suffix of non-digits make the number group the last
			// run of digits. For "A12B34" the prefix is "A12B", the number is "34" and the suffix
			// is empty. For "A-09B" they are "A-", "09" and "B".
			var match = Regex.Match(seed, @"(?<prefix>.*?)(?<number>[0-9]+)(?<suffix>[^0-9]*)$");
			if (match.Success)
			{
				var prefix = match.Groups["prefix"].Value;
				var suffix = match.Groups["suffix"].Value;
				var number = match.Groups["number"].Value;

				// If the digit run is longer than int can hold, int.Parse throws, and the
				// exception reaches the caller.
				var numbervalue = int.Parse(number);
				// The format is one zero per original digit, so leading zeros survive: "09" counts
				// on as "10", "11". A carry may lengthen the number, as "9" becomes "10", since
				// the format only sets a minimum width.
				var format = new string('0', number.Length);

				var index = 0;
				if (forward)
				{
					if (0 < values.Length)
					{
						do
						{
							numbervalue++;
							values[index] = prefix + numbervalue.ToString(format) + suffix;
							index++;
						} while (index < values.Length);
					}
				}
				else
				{
					if (0 < values.Length)
					{
						// Counting down stops once the number reaches 0. The do loop below then
						// fills the rest by counting up from there. For seed "C2" and count 3
						// going back, the loop writes "C1" and "C0", and the remaining slot gets
						// "C1".
						for (; numbervalue > 0;)
						{
							numbervalue--;
							values[index] = prefix + numbervalue.ToString(format) + suffix;
							index++;
							if (index >= values.Length)
							{
								break;
							}
						}
					}
					if (index < values.Length)
					{
						do
						{
							numbervalue++;
							values[index] = prefix + numbervalue.ToString(format) + suffix;
							index++;
						} while (index < values.Length);
					}
				}
			}
			else
			{
				// A seed with no digits cannot be counted, so every slot repeats it unchanged. A
				// null seed returns count null entries instead, as the early return above shows.
				var index = 0;
				if (0 < values.Length)
				{
					do
					{
						values[index] = seed;
						index++;
					} while (index < values.Length);
				}
			}
			return values;
		}

		/// <summary>
		/// Returns the default construction ID.
		/// </summary>
		/// <returns>The default construction ID.</returns>
		private uint GetDefaultConstructionID()
		{
			// The stored parameter is only kept while the current construction division setting
			// still contains that ID. A missing parameter reads as 0.
			var id = (uint)Parameters.GetUInt32(
				@"Cmd.Electric.ElectricWireManagement.DefaultConstr",
				0
			);
			if (this.ConstructDivisionSetting.Contains(id))
			{
				GC.KeepAlive(this);
				return id;
			}
			// Fallback order: the first ID in the setting's Order list, then the first info
			// yielded by enumerating Infos.Values. The method returns 0 only when Infos is empty.
			if (1 <= this.ConstructDivisionSetting.Infos.Count)
			{
				if (1 <= this.ConstructDivisionSetting.Order.Count)
				{
					id = this.ConstructDivisionSetting.Order[0];
					GC.KeepAlive(this);
					return id;
				}
				else
				{
					// The loop returns on its first pass, so it only takes the first entry of the
					// enumeration.
					foreach (var info in this.ConstructDivisionSetting.Infos.Values)
					{
						id = info.ID;
						GC.KeepAlive(this);
						return id;
					}
				}
			}

			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// Sets the default construction ID.
		/// </summary>
		/// <param name="id">The default construction ID.</param>
		private void SetDefaultConstructionID(uint id)
		{
			Parameters.set_UInt32(
				@"Cmd.Electric.ElectricWireManagement.DefaultConstr",
				id
			);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets the remark history.
		/// </summary>
		/// <param name="remark">The remark.</param>
		private void SetRemarkHistory(string remark)
		{
			// Removing the remark before inserting it keeps each remark once and moves a repeated
			// remark to the front as the newest.
			this.remarkHistory.Remove(remark);
			this.remarkHistory.Insert(0, remark);

			// The list keeps at most the 20 newest entries. At 21 entries, count is 1 and the
			// entry at index 20, the oldest, is dropped.
			if (this.remarkHistory.Count > 20)
			{
				var count = this.remarkHistory.Count - 20;
				this.remarkHistory.RemoveRange(20, count);
			}

			// Column 19 of the main line grid and column 12 of the wire grid are the remark
			// columns (the wire auto fill also treats 12 as the remark). Their drop-down buttons
			// are turned on so the history can be offered there.
			var mainLineColumn = this.mainLineDataGridView.Columns[19] as DataGridViewCustomTextColumn;
			var wireColumn = this.wireDataGridView.Columns[12] as DataGridViewCustomTextColumn;

			mainLineColumn.ShowDropDownButton = true;
			wireColumn.ShowDropDownButton = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Saves main line management Excel file.
		/// </summary>
		private void SaveExcelFile()
		{
			var dialog = new SaveFileDialog();
			dialog.Title = "Saving of control wire";
			dialog.Filter = "Microsoft Excel Workbook (*.xlsx;*.xlsm)|*.xlsx;*.xlsm";
			dialog.RestoreDirectory = true;
			// AddExtension appends the filter's extension when the user types a bare name. The
			// suggested name comes from GetUniqueFileName in the stored folder.
			dialog.AddExtension = true;
			dialog.InitialDirectory = Parameters.GetDirectory(@"Cmd.Electric.ElectricWireManagement.Folder");
			dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, "Control wire (Main line)", "xlsx", true, true);
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}
			// The chosen folder is stored before the save is attempted, so it is remembered even
			// when writing the file then fails.
			Parameters.set_String(@"Cmd.Electric.ElectricWireManagement.Folder", Path.GetDirectoryName(dialog.FileName));

			var path = dialog.FileName;
			try
			{
				if (this.MainLineMode)
				{
					this.SaveExcelFile_MainLine(path);
				}
				else
				{
					this.SaveExcelFile_Wire(path);
				}
				// Explorer is opened only after the writer returns. Any exception skips it and
				// reaches the catch below.
				ValleLia.Application.Tools.OpenExplorer(path);
			}
			catch (Exception exception)
			{
				var line = "\r\n";
				// Any failure in the chosen writer, including SpreadsheetGear I/O errors, is shown
				// as an information message with the dialog's title as caption. Nothing is
				// rethrown.
				ValleLia.Application.MessageBox.ShowInformation(
					$"Error occurred during saving of file." + line + exception.Message,
					this.Text
				);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Saves the main line Excel file.
		/// </summary>
		/// <param name="path">The file path.</param>
		private void SaveExcelFile_MainLine(string path)
		{
			// The workbook is created with the current UI culture. Row 0 holds the headers, and
			// data row i holds mainLineRows[i - 1].
			var workbook = Factory.GetWorkbook(System.Threading.Thread.CurrentThread.CurrentUICulture);
			var sheet = workbook.Worksheets[0];
			sheet.Name = "MainLine";

			// 書式
			sheet.Cells[0, 0, 0, 18].NumberFormat = "@";

			sheet.Cells[0, 0].Value = "Switchboard";
			sheet.Cells[0, 1].Value = "Main line number";
			sheet.Cells[0, 2].Value = "System";
			sheet.Cells[0, 3].Value = "No";
			sheet.Cells[0, 4].Value = "Main line branch number";
			sheet.Cells[0, 5].Value = "Board name";
			sheet.Cells[0, 6].Value = "Floor";
			sheet.Cells[0, 7].Value = "Class";
			sheet.Cells[0, 8].Value = "Main line type";
			sheet.Cells[0, 9].Value = "Main line weigth";
			sheet.Cells[0, 10].Value = "Pipe";
			sheet.Cells[0, 11].Value = "how to install";
			sheet.Cells[0, 12].Value = "Start";
			sheet.Cells[0, 13].Value = "End";
			sheet.Cells[0, 14].Value = "Route";
			sheet.Cells[0, 15].Value = "Extra len.";
			sheet.Cells[0, 16].Value = "Length";
			sheet.Cells[0, 17].Value = "Load capacity[kVA]";
			sheet.Cells[0, 18].Value = "Load capacity[kW]";
			sheet.Cells[0, 19].Value = "Remarks";
			// The "@" number format makes the cells text cells, so values such as branch numbers
			// with leading zeros are written as given.
			for (var i = 1; i <= mainLineRows.Count; i++)
			{
				var row = mainLineRows[i - 1];
				sheet.Cells[i, 0, i, 18].NumberFormat = "@";

				// The switchboard and main line names are written only on the row whose sequence
				// number is 1. Following rows of the same main line leave these cells empty, so
				// each name appears once per group.
				sheet.Cells[i, 0].Value = (row.SequenceNumber == 1) ? row.BoardManagementInfoBoardItem.Name : "";
				sheet.Cells[i, 1].Value = (row.SequenceNumber == 1) ? row.BoardManagementInfoMainLineItem.Name : "";
				sheet.Cells[i, 2].Value = ElectricBoardManagementSystemDiagram.ToString(row.BoardManagementSecondaryTableRow.GetSystemDiagramShapes(), true);
				sheet.Cells[i, 3].Value = row.SequenceNumber;
				sheet.Cells[i, 4].Value = row.MainLineManagementInfoBranchItem.Number;
				sheet.Cells[i, 5].Value = (row.BoardManagementInfoChildBoardItem != null) ? row.BoardManagementInfoChildBoardItem.Name : "";
				// The floor is looked up from the child board's entity. Rows without a child board
				// get empty board name and floor cells.
				sheet.Cells[i, 6].Value = (row.BoardManagementInfoChildBoardItem != null) ? this.GetEntityFloor(row.BoardManagementInfoChildBoardItem.EntityKey) : "";
				sheet.Cells[i, 7].Value = this.GetLayerName(row.MainLineManagementInfoBranchItem.LayerID);
				sheet.Cells[i, 8].Value = row.MainLineManagementInfoBranchItem.Material;
				sheet.Cells[i, 9].Value = row.MainLineManagementInfoBranchItem.Size;
				sheet.Cells[i, 10].Value = row.MainLineManagementInfoBranchItem.Pipe;
				sheet.Cells[i, 11].Value = (row.MainLineManagementInfoBranchItem.Routes.Count >= 1) ? this.GetConstructionDivisionName(row.MainLineManagementInfoBranchItem.Routes[0].ConstructionID) : "";
				sheet.Cells[i, 12].Value = (row.MainLineManagementInfoBranchItem.StartEntityID != 0) ? this.GetEdgeEntityName(row.MainLineManagementInfoBranchItem.StartEntityKey) : this.GetPointText(row.MainLineManagementInfoBranchItem.StartPoint);
				sheet.Cells[i, 13].Value = (row.MainLineManagementInfoBranchItem.EndEntityID != 0) ? this.GetEdgeEntityName(row.MainLineManagementInfoBranchItem.EndEntityKey) : this.GetPointText(row.MainLineManagementInfoBranchItem.EndPoint);
				sheet.Cells[i, 14].Value = this.GetRoutesText(row.MainLineManagementInfoBranchItem);
				sheet.Cells[i, 15].Value = row.MainLineManagementInfoBranchItem.ExtraLengthExpression;
				// The length text depends on the main line info's RightAngleRouting flag, so the
				// exported length follows the routing mode of the whole table, not of the row.
				sheet.Cells[i, 16].Value = this.GetLengthText(row.MainLineManagementInfoBranchItem, mainLineManagementInfo.RightAngleRouting);
				sheet.Cells[i, 17].Value = this.GetLoadCapacityTextVA(row.BoardManagementSecondaryTableRow);
				sheet.Cells[i, 18].Value = this.GetLoadCapacityText(row.BoardManagementSecondaryTableRow);
				sheet.Cells[i, 19].Value = row.MainLineManagementInfoBranchItem.Remark;
			}

			// The data area spans sheet rows 1 through mainLineRows.Count, because row 0 is the
			// header. With three main line rows, every range name below covers rows 1 to 3.
			var lastrow = this.mainLineRows.Count;

			// Range name
			sheet.Names.Add("ValueArea", $"=MainLine!{sheet.Cells[1, 0, lastrow, 18].Address}");

			// LoadExcelFile_MainLine finds its columns through these names via GetExcelColumn, so
			// renaming one here breaks that lookup unless the fallback position still matches.
			sheet.Names.Add("ParentBoardName", $"=MainLine!{sheet.Cells[1, 0, lastrow, 0].Address}");
			sheet.Names.Add("MainLineNumber", $"=MainLine!{sheet.Cells[1, 1, lastrow, 1].Address}");
			sheet.Names.Add("SystemDiagram", $"=MainLine!{sheet.Cells[1, 2, lastrow, 2].Address}");
			sheet.Names.Add("SequenceNumber", $"=MainLine!{sheet.Cells[1, 3, lastrow, 3].Address}");
			sheet.Names.Add("BranchNumber", $"=MainLine!{sheet.Cells[1, 4, lastrow, 4].Address}");
			sheet.Names.Add("BoardName", $"=MainLine!{sheet.Cells[1, 5, lastrow, 5].Address}");
			sheet.Names.Add("Floor", $"=MainLine!{sheet.Cells[1, 6, lastrow, 6].Address}");
			sheet.Names.Add("Layer", $"=MainLine!{sheet.Cells[1, 7, lastrow, 7].Address}");
			sheet.Names.Add("Material", $"=MainLine!{sheet.Cells[1, 8, lastrow, 8].Address}");
			sheet.Names.Add("Weight", $"=MainLine!{sheet.Cells[1, 9, lastrow, 9].Address}");
			sheet.Names.Add("Pipe", $"=MainLine!{sheet.Cells[1, 10, lastrow, 10].Address}");
			sheet.Names.Add("Construction", $"=MainLine!{sheet.Cells[1, 11, lastrow, 11].Address}");
			sheet.Names.Add("Start", $"=MainLine!{sheet.Cells[1, 12, lastrow, 12].Address}");
			sheet.Names.Add("End", $"=MainLine!{sheet.Cells[1, 13, lastrow, 13].Address}");
			sheet.Names.Add("Routes", $"=MainLine!{sheet.Cells[1, 14, lastrow, 14].Address}");
			sheet.Names.Add("ExtraLength", $"=MainLine!{sheet.Cells[1, 15, lastrow, 15].Address}");
			sheet.Names.Add("Length", $"=MainLine!{sheet.Cells[1, 16, lastrow, 16].Address}");
			sheet.Names.Add("LoadCapacityVA", $"=MainLine!{sheet.Cells[1, 17, lastrow, 17].Address}");
			sheet.Names.Add("LoadCapacity", $"=MainLine!{sheet.Cells[1, 18, lastrow, 18].Address}");
			sheet.Names.Add("Remark", $"=MainLine!{sheet.Cells[1, 19, lastrow, 19].Address}");

			// The format follows the extension the user chose: a macro-enabled workbook for .xlsm
			// (case-insensitive), a plain Open XML workbook otherwise.
			if (path.EndsWith(".xlsm", StringComparison.OrdinalIgnoreCase))
			{
				workbook.SaveAs(path, SpreadsheetGear.FileFormat.OpenXMLWorkbookMacroEnabled);
			}
			else
			{
				workbook.SaveAs(path, SpreadsheetGear.FileFormat.OpenXMLWorkbook);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads back a file SaveExcelFile_MainLine wrote: its data row i is main line row i-1 (the
		/// same order), and each column is found through the range name the save gave it (by its
		/// position when the name is missing). The columns typed in the grid come back: branch
		/// number, main line type, weight, pipe, extra length (an expression that does not
		/// calculate is dropped, as in the grid) and remarks; rows past the file's end are kept.
		/// </summary>
		private void LoadExcelFile_MainLine(string path)
		{
			var workbook = Factory.GetWorkbook(path);
			var sheet = workbook.Worksheets[0];
			int branchColumn = GetExcelColumn(workbook, "BranchNumber", 4);
			int materialColumn = GetExcelColumn(workbook, "Material", 8);
			int weightColumn = GetExcelColumn(workbook, "Weight", 9);
			int pipeColumn = GetExcelColumn(workbook, "Pipe", 10);
			int extraLengthColumn = GetExcelColumn(workbook, "ExtraLength", 15);
			int remarkColumn = GetExcelColumn(workbook, "Remark", 19);
			// UsedRange.Row is zero-based, so a used range starting at row 0 with 5 rows gives
			// lastRow 4, and rows 1 to 4 are read. The loop also stops at the number of main line
			// rows, so extra sheet rows are ignored.
			int lastRow = sheet.UsedRange.Row + sheet.UsedRange.RowCount - 1;
			for (var i = 1; i <= mainLineRows.Count && i <= lastRow; i++)
			{
				var item = mainLineRows[i - 1].MainLineManagementInfoBranchItem;
				// Text is the cell's displayed text, so whatever number format a cell has, the
				// grid receives the string shown in the sheet.
				item.Number = sheet.Cells[i, branchColumn].Text;
				item.Material = sheet.Cells[i, materialColumn].Text;
				item.Size = sheet.Cells[i, weightColumn].Text;
				item.Pipe = sheet.Cells[i, pipeColumn].Text;
				var extraLength = sheet.Cells[i, extraLengthColumn].Text;
				bool error = false;
				if (string.IsNullOrEmpty(extraLength) == false)
				{
					// The result of Calculate is discarded. The call only checks that the
					// expression evaluates. An empty cell skips it, so error stays false and the
					// empty string is stored.
					StringConvert.Calculate(extraLength, out error);
				}
				item.ExtraLengthExpression = error ? "" : extraLength;
				item.Remark = sheet.Cells[i, remarkColumn].Text;
			}
			// The grid is refreshed once, after every row's info has been updated.
			UpdateMainLineDataGridView();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// SaveExcelFile_Wire writes no wire sheet, so there is nothing to read back: the wires are
		/// left as they are.
		/// </summary>
		private void LoadExcelFile_Wire(string path)
		{
		}

		/// <summary>
		/// Returns the zero-based column of the range a defined name refers to. When the name is
		/// missing or does not resolve to a range, it returns the given position, which matches the
		/// column SaveExcelFile_MainLine writes.
		/// </summary>
		private static int GetExcelColumn(SpreadsheetGear.IWorkbook workbook, string name, int column)
		{
			var definedName = workbook.Names[name];
			if (definedName != null && definedName.RefersToRange != null)
			{
				return definedName.RefersToRange.Column;
			}
			return column;
		}

		/// <summary>
		/// Saves the control disconnection wire Excel file.
		/// </summary>
		/// <param name="path">The file path.</param>
		private void SaveExcelFile_Wire(string path)
		{
		}

		/// <summary>
		/// Loads main line management Excel file.
		/// </summary>
		private void LoadExcelFile()
		{
			// Mirrors SaveExcelFile. It uses the same filter and folder parameter, but sets no
			// AddExtension, because the file must already exist.
			var dialog = new OpenFileDialog();
			dialog.Title = "Reading of control wire";
			dialog.Filter = "Microsoft Excel Workbook (*.xlsx;*.xlsm)|*.xlsx;*.xlsm";
			dialog.RestoreDirectory = true;
			dialog.InitialDirectory = Parameters.GetDirectory(@"Cmd.Electric.ElectricWireManagement.Folder");
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}
			// The folder is stored as soon as a file is chosen, before reading, so a file that
			// fails to load still updates the remembered folder.
			Parameters.set_String(@"Cmd.Electric.ElectricWireManagement.Folder", Path.GetDirectoryName(dialog.FileName));

			var path = dialog.FileName;
			try
			{
				// In wire mode LoadExcelFile_Wire is called, which leaves the wires unchanged.
				// Only main line mode reads anything from the file.
				if (this.MainLineMode)
				{
					this.LoadExcelFile_MainLine(path);
				}
				else
				{
					this.LoadExcelFile_Wire(path);
				}
			}
			catch (Exception exception)
			{
				var line = "\r\n";
				// Read errors, such as a file that is not a workbook, are shown the same way as
				// save errors. Main line rows updated before the failure keep their new values,
				// because LoadExcelFile_MainLine refreshes the grid only after its loop completes.
				ValleLia.Application.MessageBox.ShowInformation(
					$"Error occurred during reading of file." + line + exception.Message,
					this.Text
				);
			}

			GC.KeepAlive(this);
		}
	}
}
