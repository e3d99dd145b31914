#region Imports

using System;
using System.Windows.Forms;
using ValleLia.Tools;

#endregion

namespace ValleLia.Commands.Electric
{
	public partial class ElectricWireManagementDialog : Form
	{
		/// <summary>
		/// グリッドのセルに表示値を書き込む
		/// </summary>
		private void SetDataGridViewCellValue(System.Windows.Forms.DataGridView dataGridView, int columnIndex, int rowIndex, object value)
		{
			dataGridView[columnIndex, rowIndex].Value = value;
		}

		/// <summary>
		/// 入力できなかったセルにエラー印を付ける (false で外す)。印の説明にはセルの文字を出す。
		/// </summary>
		private void SetDataGridViewCellError(System.Windows.Forms.DataGridView dataGridView, int columnIndex, int rowIndex, bool error)
		{
			DataGridViewCell cell = dataGridView[columnIndex, rowIndex];
			cell.ErrorText = error ? Convert.ToString(cell.Value) : string.Empty;
		}

		private void SetWireElBoard(int rowIndex, string elBoardName, bool update)
		{
			wireDisplayRows[rowIndex].WireManagementInfo.ParentBoardName = elBoardName;
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.ElBoard, rowIndex, elBoardName);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireFloor(int rowIndex, string floorName, bool update)
		{
			wireDisplayRows[rowIndex].WireManagementInfo.BaseFloorName = floorName;
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Floor, rowIndex, floorName);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireCType(int rowIndex, ElectricCircuitType circuitType, bool update)
		{
			wireDisplayRows[rowIndex].WireManagementInfo.CircuitType = circuitType;
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.CType, rowIndex, circuitType);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireCNumber(int rowIndex, string circuitNumber, bool update)
		{
			wireDisplayRows[rowIndex].WireManagementInfo.CircuitNumber = circuitNumber;
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.CNumber, rowIndex, circuitNumber);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireMaterial(int rowIndex, WiringMaterialInfo material, bool update)
		{
			wireDisplayRows[rowIndex].WireManagementInfo.MaterialID = material != null ? material.ID : 0;
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Material, rowIndex, GetMaterialName(material));
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireConstructDivision(int rowIndex, ConstructDivisionInfo construction, bool update)
		{
			// 施工区は経路ごとに持つので、配線の全経路に同じ施工区を付ける
			foreach (ElectricWireManagementInfoRoute route in wireDisplayRows[rowIndex].WireManagementInfo.Routes)
			{
				route.ConstructionID = construction != null ? construction.ID : 0;
			}
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.ConstructDivision, rowIndex, GetConstructionDivisionName(construction));
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}
	}
}
