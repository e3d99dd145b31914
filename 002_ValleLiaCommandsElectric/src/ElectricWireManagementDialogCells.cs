/*
 * Each setter writes one field of a wire or main line row. It changes the row's management info in
 * wireDisplayRows or mainLineDisplayRows, copies the matching display value into the grid cell,
 * and calls UpdatedWireRow or UpdatedMainLine only when update is true, so callers setting many
 * fields can pass false and update once. Entries that cannot be used, such as an extra length that
 * does not compute or a board name that is not found, stay in the cell as typed with an error
 * mark, while the model gets an empty value. An endpoint is either an entity or a point, and
 * setting one clears the other. A layer is a saved ID or a draft layer, and the draft wins.
 * Construction divisions are held per route, so they are written to every route.
 */
#region Imports

using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using Layer = ValleLia.Drawing.Layer;
using Point = ValleLia.Math.Point;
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
			// The grid indexer takes the column first, then the row.
			dataGridView[columnIndex, rowIndex].Value = value;
		}

		/// <summary>
		/// 入力できなかったセルにエラー印を付ける (false で外す)。印の説明にはセルの文字を出す。
		/// </summary>
		private void SetDataGridViewCellError(System.Windows.Forms.DataGridView dataGridView, int columnIndex, int rowIndex, bool error)
		{
			DataGridViewCell cell = dataGridView[columnIndex, rowIndex];
			// A non-empty ErrorText shows the grid's error mark, using the cell's current value as
			// its text; an empty string removes the mark.
			cell.ErrorText = error ? Convert.ToString(cell.Value) : string.Empty;
		}

		private void SetWireElBoard(int rowIndex, string elBoardName, bool update)
		{
			// The board name is stored as typed, with no lookup; the main line start and end
			// setters differ in this.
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
			// The cell gets the enum value itself; how it is shown is left to the column.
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
			// No material is stored as ID 0, and the cell shows GetMaterialName of null.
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
				// A null construction writes 0 into every route.
				route.ConstructionID = construction != null ? construction.ID : 0;
			}
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.ConstructDivision, rowIndex, GetConstructionDivisionName(construction));
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetMainLineBranchNumber(int rowIndex, string number, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Number = number;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineBranchColumnIndex, rowIndex, number);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineMaterial(int rowIndex, string material, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Material = material;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineMaterialColumnIndex, rowIndex, material);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineSize(int rowIndex, string size, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Size = size;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineSizeColumnIndex, rowIndex, size);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLinePipe(int rowIndex, string pipe, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Pipe = pipe;
			SetDataGridViewCellValue(mainLineDataGridView, MainLinePipeColumnIndex, rowIndex, pipe);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineRemark(int rowIndex, string remark, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Remark = remark;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineRemarkColumnIndex, rowIndex, remark);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 配線の SetWireExtraLength と同じ規則: 計算できない式は保存せず、セルに文字を残してエラー印を付ける
		/// </summary>
		private void SetMainLineExtraLength(int rowIndex, string extraLength, bool update)
		{
			bool error = false;

			// Only whether the expression computes is checked; the computed value is not kept. If
			// Calculate flags an error, the row stores an empty expression while the cell keeps
			// the typed text with the mark. An empty input stores empty and clears the mark.
			if (string.IsNullOrEmpty(extraLength) == false)
			{
				StringConvert.Calculate(extraLength, out error);
			}
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.ExtraLengthExpression = error ? "" : extraLength;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineExtraLengthColumnIndex, rowIndex, extraLength);
			SetDataGridViewCellError(mainLineDataGridView, MainLineExtraLengthColumnIndex, rowIndex, error);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineStartEntity(int rowIndex, EntityKey entity, bool update)
		{
			// The entity and the point exclude each other, so the point is cleared. A valid entity
			// also removes any error mark left by a name that was not found.
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartExternalID = entity.ExternalID;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartEntityID = entity.EntityID;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartPoint = null;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineStartColumnIndex, rowIndex, GetEdgeEntityName(entity));
			SetDataGridViewCellError(mainLineDataGridView, MainLineStartColumnIndex, rowIndex, false);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineEndEntity(int rowIndex, EntityKey entity, bool update)
		{
			// Same rule as the start setter, applied to the end.
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndExternalID = entity.ExternalID;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndEntityID = entity.EntityID;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndPoint = null;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineEndColumnIndex, rowIndex, GetEdgeEntityName(entity));
			SetDataGridViewCellError(mainLineDataGridView, MainLineEndColumnIndex, rowIndex, false);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineStartEntity(int rowIndex, FacilityEntity entity, bool update)
		{
			// Null becomes EntityKey.Empty, which clears the start without an error mark.
			SetMainLineStartEntity(rowIndex, entity != null ? entity.EntityKey : EntityKey.Empty, update);
		}

		private void SetMainLineEndEntity(int rowIndex, FacilityEntity entity, bool update)
		{
			SetMainLineEndEntity(rowIndex, entity != null ? entity.EntityKey : EntityKey.Empty, update);
		}

		/// <summary>
		/// 入力された盤名で始点を付ける。見つからない名前は配線と同じくエラー印付きで残し、始点は外す。
		/// </summary>
		private void SetMainLineStartEntity(int rowIndex, string elBoardName, bool update)
		{
			// An empty name clears the start through the entity overload, with no error. A board
			// that is found becomes the start.
			FacilityEntity elBoard = string.IsNullOrEmpty(elBoardName) ? null : FindElBoard(elBoardName);
			if (elBoard != null || string.IsNullOrEmpty(elBoardName))
			{
				SetMainLineStartEntity(rowIndex, elBoard, update);
				return;
			}
			// A name with no matching board sets both IDs to 0 and the point to null, so the row
			// has no start. The typed name stays visible with the error mark.
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartExternalID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartEntityID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartPoint = null;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineStartColumnIndex, rowIndex, elBoardName);
			SetDataGridViewCellError(mainLineDataGridView, MainLineStartColumnIndex, rowIndex, true);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineEndEntity(int rowIndex, string elBoardName, bool update)
		{
			// Same three cases as the start: an empty name clears, a found board is set, and an
			// unknown name keeps its text with a mark.
			FacilityEntity elBoard = string.IsNullOrEmpty(elBoardName) ? null : FindElBoard(elBoardName);
			if (elBoard != null || string.IsNullOrEmpty(elBoardName))
			{
				SetMainLineEndEntity(rowIndex, elBoard, update);
				return;
			}
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndExternalID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndEntityID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndPoint = null;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineEndColumnIndex, rowIndex, elBoardName);
			SetDataGridViewCellError(mainLineDataGridView, MainLineEndColumnIndex, rowIndex, true);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 幹線の長さを図層の配線方法 (直角かどうか) で計算し直す。UpdateWireLength と同じ規則。
		/// </summary>
		private void UpdateMainLineLength(int rowIndex)
		{
			// A draft layer wins over the saved LayerID. The layer name decides, through
			// IsRightAngleRouting, whether the length is measured with right angles.
			Layer layer = mainLineDisplayRows[rowIndex].DraftLayer;
			string layerName = layer != null ? GetLayerName(layer) : GetLayerName(mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.LayerID);
			bool isRight = IsRightAngleRouting(layerName);
			SetDataGridViewCellValue(mainLineDataGridView, MainLineLengthColumnIndex, rowIndex, GetLengthText(mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem, isRight));
		}

		/// <summary>
		/// 幹線の行を変えた設定がすべて通る。端点・経路・余長・図層のどれが変わっても長さを計算し直す。
		/// </summary>
		private void UpdatedMainLine(int rowIndex)
		{
			// Every main line setter called with update true ends here, so the shown length
			// follows each such change.
			UpdateMainLineLength(rowIndex);
		}

		private void SetMainLineStartPoint(int rowIndex, Point? point, bool update)
		{
			// 点を付けると始点の要素は外れる (SetWireStartPoint と同じ)
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartExternalID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartEntityID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.StartPoint = point;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineStartColumnIndex, rowIndex, GetPointText(point));
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 終点を指定点にする。点が電気ルート上にあれば (routePoint)、幹線の最後の経路もその点で終わる。
		/// </summary>
		private void SetMainLineEndPoint(int rowIndex, Point? point, bool routePoint, bool update)
		{
			var routes = mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Routes;
			// With routePoint false, or with no routes, only the end of the row changes.
			if (routePoint && routes.Count > 0)
			{
				routes[routes.Count - 1].EndPoint = point;
			}
			SetMainLineEndPoint(rowIndex, point, update);
		}

		private void SetMainLineEndPoint(int rowIndex, Point? point, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndExternalID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndEntityID = 0;
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.EndPoint = point;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineEndColumnIndex, rowIndex, GetPointText(point));
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 登録済みの図層を ID で付ける。下書きの図層は外す。
		/// </summary>
		private void SetWireLayer(int rowIndex, uint layerID, bool update)
		{
			// A registered layer replaces any draft layer on the row.
			wireDisplayRows[rowIndex].WireManagementInfo.LayerID = layerID;
			wireDisplayRows[rowIndex].DraftLayer = null;
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Layer, rowIndex, GetLayerName(layerID));
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireLayer(int rowIndex, Layer layer, bool update)
		{
			// Null is stored as layer ID 0.
			SetWireLayer(rowIndex, layer != null ? layer.ID : 0, update);
		}

		/// <summary>
		/// まだ図面にない図層を下書きとして付ける。下書きは保存済みの図層 ID より優先される (UpdateWireLength)。
		/// </summary>
		private void SetWireDraftLayer(int rowIndex, Layer layer, bool update)
		{
			// The saved LayerID is left as it is; setting a layer by ID clears the draft again.
			wireDisplayRows[rowIndex].DraftLayer = layer;
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Layer, rowIndex, GetLayerName(layer));
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetMainLineLayer(int rowIndex, uint layerID, bool update)
		{
			// As with wires, a registered layer drops the draft.
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.LayerID = layerID;
			mainLineDisplayRows[rowIndex].DraftLayer = null;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineLayerColumnIndex, rowIndex, GetLayerName(layerID));
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		private void SetMainLineLayer(int rowIndex, Layer layer, bool update)
		{
			SetMainLineLayer(rowIndex, layer != null ? layer.ID : 0, update);
		}

		private void SetMainLineDraftLayer(int rowIndex, Layer layer, bool update)
		{
			mainLineDisplayRows[rowIndex].DraftLayer = layer;
			SetDataGridViewCellValue(mainLineDataGridView, MainLineLayerColumnIndex, rowIndex, GetLayerName(layer));
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 幹線の施工区を付ける。施工区は経路ごとに持つので、枝の全経路に同じ値を付ける (0 で外す)。
		/// </summary>
		private void SetMainLineConstructDivision(int rowIndex, uint constructionID, bool update)
		{
			foreach (ElectricMainLineManagementInfoRouteItem route in mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Routes)
			{
				// 0 removes the division from every route.
				route.ConstructionID = constructionID;
			}
			SetDataGridViewCellValue(mainLineDataGridView, MainLineConstrColumnIndex, rowIndex, GetConstructionDivisionName(constructionID));
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 系統図の色を付ける。系統図の列は CellContentPainting が描くので、セルを描き直させる。
		/// </summary>
		private void SetMainLineDiagramColor(int rowIndex, short color, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.Color = color;
			// Nothing is written to the cell, so the cell is invalidated to repaint with the new
			// color.
			mainLineDataGridView.InvalidateCell(MainLineDiagramColumnIndex, rowIndex);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 配線の物品符号を付ける。材料の列には物品符号があればその名前、なければ材料の名前を出す。
		/// </summary>
		private void SetWireArticleMark(int rowIndex, uint articleMarkID, bool update)
		{
			ElectricWireManagementInfo info = wireDisplayRows[rowIndex].WireManagementInfo;
			info.ArticleMarkID = articleMarkID;
			// With mark 0 the cell falls back to the name of the stored MaterialID, so clearing
			// the mark shows the material again.
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Material, rowIndex,
				articleMarkID != 0 ? GetArticleMarkName(articleMarkID) : GetMaterialName(info.MaterialID));
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}
		/// <summary>
		/// 材料を ID で付ける (貼り付け・オートフィルは元の行の ID を渡す)。候補にない ID は材料なしになる。
		/// </summary>
		private void SetWireMaterial(int rowIndex, uint materialID, bool update)
		{
			// The result of FindInfo goes to the info overload, which stores 0 when it is null.
			SetWireMaterial(rowIndex, ArticleMarkSetting.MaterialCandidate.FindInfo(materialID), update);
		}

		/// <summary>
		/// 施工区を ID で付ける。SetMainLineConstructDivision と同じく、配線の全経路に同じ ID を付ける。
		/// </summary>
		private void SetWireConstructDivision(int rowIndex, uint constructionID, bool update)
		{
			foreach (ElectricWireManagementInfoRoute route in wireDisplayRows[rowIndex].WireManagementInfo.Routes)
			{
				route.ConstructionID = constructionID;
			}
			SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.ConstructDivision, rowIndex, GetConstructionDivisionName(constructionID));
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		/// <summary>
		/// 材料の列に打たれた名前: 物品記号の名前なら物品記号を、そうでなければ材料の名前として材料を付ける。
		/// </summary>
		private void SetWireArticleMarkOrMaterial(int rowIndex, string name, bool update)
		{
			// Article mark names are tried first, so a name that matches both picks the article
			// mark.
			ArticleMarkInfo articleMark = FindArticleMark(name);
			if (articleMark != null)
			{
				SetWireArticleMark(rowIndex, articleMark.ID, update);
			}
			else
			{
				// The mark is cleared before the material is set, so the row keeps no old mark.
				// FindMaterial's result, even null, goes to SetWireMaterial, which stores ID 0 for
				// null.
				wireDisplayRows[rowIndex].WireManagementInfo.ArticleMarkID = 0;
				SetWireMaterial(rowIndex, FindMaterial(name), update);
			}
		}
		/// <summary>
		/// 幹線の経路を外す (ClearWireRoute と同じ)。
		/// </summary>
		private void ClearMainLineRoute(int rowIndex, bool update)
		{
			mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.ClearRoutes();
			// The route cell is emptied to match the cleared routes.
			SetDataGridViewCellValue(mainLineDataGridView, MainLineRouteColumnIndex, rowIndex, null);
			if (update == true)
			{
				UpdatedMainLine(rowIndex);
			}
		}

		/// <summary>
		/// 選んだ要素から配線の行を作る順: 親盤の名前、次に回路番号の順 (数字の部分は数として比べる)。
		/// </summary>
		private int CompareEntity(FacilityEntity x, FacilityEntity y)
		{
			// Null names compare as empty. When the board names are equal, the circuit numbers
			// decide, and 0 means both match.
			int result = StringConvert.CompareDivideNumber(x.ElParentBoardName ?? "", y.ElParentBoardName ?? "");
			if (result == 0)
			{
				result = StringConvert.CompareDivideNumber(x.ElCircuitNumberName ?? "", y.ElCircuitNumberName ?? "");
			}
			return result;
		}
	}
}
