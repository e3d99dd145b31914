/*
 * Builds the facility entity for a spot-placed part from createArg and keeps it in fEntity. The
 * entity is created from the part folder's DLL and class, then given its part ID, alignment, pen
 * style and symbol size, three rotations, its parameters, and finally a move to the alignment
 * point. When DiffuserBoxIsCreate is set, the same routine builds the diffuser's box instead: it
 * skips the symbol size and parameter steps and is shifted by the box offset. Only the main part
 * then gets the diffuser mark, the wire hookup and the box.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	// 機器配置（部材の生成）
	public partial class SpotPartsCreate : Command
	{
		/// <summary>
		/// createArg の部材を createArg.SpotPoint に生成し、fEntity に保持します。
		/// DiffuserBoxIsCreate の間は createArg.DiffuserEntity のボックスを生成します。
		/// </summary>
		private void CreateEntity()
		{
			bool isBox = createArg.DiffuserBoxIsCreate;
			PartsItem partsItem = isBox ? createArg.DiffuserBoxPartsItem : createArg.PartsItem;
			// fEntity is cleared first, so an early return (no part item, or a class that is not a
			// FacilityEntity) leaves no entity from an earlier call.
			fEntity = null;
			if (partsItem == null)
				return;

			// エンティティ生成
			PartsFolder folder = partsItem.ParentFolder;
			FacilityEntity entity = CreateEntity(folder.DllName, folder.ClassName) as FacilityEntity;
			if (entity == null)
				return;
			entity.EntityTypeName = folder.EntityTypeName;
			entity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
			entity.BaseFloorName = createArg.FloorName;

			// 基準点
			PartsAlignmentInfo alignmentInfo = new PartsAlignmentInfo();
			alignmentInfo.Point = createArg.SpotPoint;
			// With IsScale off the scale is 1, whatever value Scale holds.
			alignmentInfo.Scale = createArg.IsScale ? createArg.Scale : 1;
			alignmentInfo.ReverseX = createArg.IsXReverse;
			// The alignment starts on the X axis with a Z normal; the rotations below turn it
			// along with the entity.
			alignmentInfo.Vector = Point.XVector;
			alignmentInfo.Normal = Point.ZVector;
			entity.PartsAlignmentInfo = alignmentInfo;

			entity.LayerID = GetLayerID();
			if (DesignPanel != null)
			{
				if (DesignPanel.VisiblePaint)
					entity.Paint = DesignPanel.Paint;
				entity.PenColor = DesignPanel.Color;
				entity.PenWidth = DesignPanel.Width;
				entity.PenPattern = DesignPanel.Pattern;
				entity.SinglePenWidth = DesignPanel.Width;
				entity.SinglePenPattern = DesignPanel.Pattern;
			}
			// Only SingleTypes.Single gives true; None and any other value give false.
			entity.Single = createArg.SingleType == SpotPartsCommandArg.SingleTypes.Single;
			// Only the exact text "TRUE" counts; "true" or an empty string gives false.
			entity.NonAggregate = createArg.NonAggregate == "TRUE";
			if (cmdSelectedPoint != null)
				entity.SetViewportData(cmdSelectedPoint.Viewport);

			// 設計記号：記号サイズ
			Symbol symbol = entity as Symbol;
			// The box is excluded so the diffuser's symbol size and paper mode are not applied to
			// it.
			if (symbol != null && IsDesignSymbolMode() && !isBox)
			{
				symbol.SymbolSize = createArg.SymbolSize;
				symbol.ScaleModePaper = createArg.IsPaperSymbol;
				if (createArg.IsPaperSymbol && cmdSelectedPoint != null && cmdSelectedPoint.Viewport != null)
					symbol.ShowViewportName = cmdSelectedPoint.Viewport.Name;
			}

			// 回転
			RotateArg rotateArg = new RotateArg();
			// The three rotations are applied in a fixed order about the spot point: default
			// matrix, then view matrix, then the user's rotate matrix; matrix rotations do not
			// commute, so reordering them changes the result.
			rotateArg.BasePoint = createArg.SpotPoint;
			rotateArg.RotateMatrix = createArg.DefaultMatrix;
			entity.Rotate(rotateArg);
			rotateArg.RotateMatrix = createArg.ViewMatrix;
			entity.Rotate(rotateArg);
			rotateArg.RotateMatrix = createArg.RotateMatrix;
			entity.Rotate(rotateArg);

			// パラメータを適用（ボックスはディフューザーの値を受け取らない）
			if (!isBox)
			{
				if (createArg.Parameter != null)
					entity.SetSpotPartsParameters(createArg.Parameter, true);
				if (Arg.IsMachineDlg)
				{
					SettingsProvider chainedItems = createArg.ChainedItems;
					if (chainedItems != null)
					{
						foreach (string key in chainedItems.Keys)
							entity.SetParameter(key, chainedItems[key]);
					}
					if (createArg.Properties != null)
						entity.SetPropertiesCache(createArg.Properties);
					entity.PartsCode = createArg.PartsCode;
					entity.PartsSubCode = createArg.PartsSubCode;
				}
			}

			// 移動：配置基準をマウス位置へ、ボックスはディフューザーからのオフセット分
			MoveArg move = new MoveArg();
			Point moveVector = GetAlignmentPoint(entity);
			if (isBox)
				moveVector = moveVector + createArg.DiffuserBoxOffset * createArg.RotateMatrix;
			move.MoveVector = moveVector;
			entity.Move(move);
			// fEntity is set before the box return, so the box also ends up as the stored entity.
			fEntity = entity;
			if (isBox)
				return;

			// 吹出方向マーク
			if (createArg.IsDiffuserMark)
				SetDiffuserMark(entity.PartsAlignmentInfo);

			// 電気設計記号は配線上に配置すると配線に接続する
			if (createArg.IsSpot && createArg.IsElectricParts())
				SpotElectricWire();

			// ディフューザーのボックス
			if (createArg.DiffuserBoxChecked && createArg.DiffuserBoxPartsItem != null)
				CreateSubParts();
		}
	}
}
