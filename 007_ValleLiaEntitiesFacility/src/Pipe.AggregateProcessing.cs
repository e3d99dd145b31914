/*
 * Builds the aggregation data for a pipe, duct or electric conduit entity. A group key is chosen
 * from the electric part kind or the entity type string. A record is then filled with layer,
 * floor, purpose, custom properties, size, material and other fields chosen by entity type. The
 * collection overload of GetAggregatePipeDivideData walks each route entity and works out its
 * real-pipe line and center line, swapping both when the purpose reverses the flow. For every zone
 * it starts the recursive overload at filter index 0. That recursion narrows the lines one zone
 * filter at a time; at the last filter it adds lengths to zone.Sum and, for a PropertySaveZone,
 * stores a segment record that GetAggregateProcessingMethod and its weld and flare helpers
 * annotate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// Pipe は配管のクラスです。
	/// </summary>
	public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		/// <summary>
		/// 集計グループ化キーの取得
		/// </summary>
		/// <returns></returns>
		private string GetAggregateGroupKey()
		{
			// Stays empty when no branch below matches, so unmatched entity types get an empty
			// group key.
			string key = "";
			if (IsElectric())
			{
				// The order of these checks decides the key. A part that is thick and also Thick2
				// skips the ElThick branch and can still be caught by the cable-pipe check before
				// it reaches ElThick2.
				if (IsElPipeThin() == true)
				{
					key = "ElPipe.ElThin";
				}
				else if ((IsElPipeThick() == true) && (PartsID.IsElPipeThick2() == false))
				{
					key = "ElPipe.ElThick";
				}
				else if (IsElCablePipe() == true)
				{
					key = "ElCablePipe";
				}
				else if (PartsID.IsElPipeThick2() == true)
				{
					key = "ElPipe.ElThick2";
				}
				else if (PartsID.IsElPipe1() == true)
				{
					key = "ElPipe.ElPipe1";
				}
				else if (PartsID.IsElPipe2() == true)
				{
					key = "ElPipe.ElPipe2";
				}
				else if (PartsID.IsElPipe3() == true)
				{
					key = "ElPipe.ElPipe3";
				}
				else if (PartsID.IsElPipe4() == true)
				{
					key = "ElPipe.ElPipe4";
				}
				else if (PartsID.IsElPipe5() == true)
				{
					key = "ElPipe.ElPipe5";
				}
				else if (PartsID.IsElPipe6() == true)
				{
					key = "ElPipe.ElPipe6";
				}
				else if (PartsID.IsElPipe7() == true)
				{
					key = "ElPipe.ElPipe7";
				}
				else if (PartsID.IsElPipe8() == true)
				{
					key = "ElPipe.ElPipe8";
				}
				else if (PartsID.IsElPipe9() == true)
				{
					key = "ElPipe.ElPipe9";
				}
				else if (PartsID.IsElPipe10() == true)
				{
					key = "ElPipe.ElPipe10";
				}
				else if (PartsID.IsElPipe11() == true)
				{
					key = "ElPipe.ElPipe11";
				}
				else if (PartsID.IsElPipe12() == true)
				{
					key = "ElPipe.ElPipe12";
				}
				else if (PartsID.IsElPipe13() == true)
				{
					key = "ElPipe.ElPipe13";
				}
				else if (PartsID.IsElPipe14() == true)
				{
					key = "ElPipe.ElPipe14";
				}
				else
				{
					// Any electric pipe that matches none of the checks above falls into the
					// flexible group.
					key = "ElPipe.ElFlexible";
				}
			}
			else if (IsNeck())
			{
				key = "Neck";
			}
			else if ((EntityType == "Facility.Pipe.Pipe") || (EntityType == "Facility.Pipe.FlexiblePipe")
				|| (EntityType == "Facility.Pipe.RefrigerantPipe"))
			{
				// Only the exact Pipe type keeps the Pipe key; FlexiblePipe and RefrigerantPipe
				// both become FlexiblePipe.
				key = "Pipe";
				if (EntityType != "Facility.Pipe.Pipe")
				{
					key = "FlexiblePipe";
				}
			}
			else if (EntityType == "Facility.Pipe.CircleDuct")
			{
				key = "CircleDuct";
			}
			else if (EntityType == "Facility.Pipe.SpiralDuct")
			{
				key = "SpiralDuct";
			}
			else if (EntityType == "Facility.Pipe.PipeDuct")
			{
				key = "PipeDuct";
			}
			else if (EntityType == "Facility.Pipe.FlexibleDuct")
			{
				key = "FlexibleDuct";
			}
			else if (IsPolygonCardboardDuct() == true)
			{
				key = "CardboardDuct";
			}
			return key;
		}

		/// <summary>
		/// 集計用の配管曲がりが含まれているかを調べます。
		/// </summary>
		/// <returns>true:集計する場合 / false:集計しない場合</returns>
		private bool IsContainAggregatePipeBend(DbEntities dbEntities)
		{
			// Counts PipeBend entries only for Pipe and FlexiblePipe entities with a non-empty
			// aggregate size name. For any other case the count stays 0 and the result is false.
			int count = 0;
			string sizeName = Size.GetAggregateName();
			if (EntityType == "Facility.Pipe.Pipe" || EntityType == "Facility.Pipe.FlexiblePipe")
			{
				if (string.IsNullOrEmpty(sizeName) != true)
				{
					foreach (DbEntity entity in dbEntities.Values)
					{
						if (entity is PipeBend)
						{
							count++;
						}
					}
				}
			}
			// GC.KeepAlive keeps this instance reachable up to this point, as in several methods
			// below.
			GC.KeepAlive(this);
			return (count > 0) ? true : false;
		}

		/// <summary>
		/// 集計用の配管ダクト名称データを取得します。
		/// </summary>
		/// <param name="arg">[in] 集計引数</param>
		/// <param name="dbEntities">[in] 配管系のエンティティリスト</param>
		/// <returns>配管ダクト名称データ</returns>
		private AggregateDataPipeDuct GetAggregateDataPipeDuct(AggregateArg arg, DbEntities dbEntities)
		{
			// Fields that no branch below sets keep the record's defaults. For example,
			// Destination is never set for a neck.
			AggregateDataPipeDuct data = new AggregateDataPipeDuct();

			// 集計データグループキー
			data.GroupKey = GetAggregateGroupKey();
			// 集計データ階層グループ
			data.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
			// レイヤ
			Layer layer = FindLayer(LayerID);
			// Falls back to an empty layer name when LayerID has no matching layer.
			string layerName = "";
			if (layer != null)
			{
				layerName = layer.Name;
			}
			data.Layer = layerName;
			// 階層
			data.Floor = BaseFloorAggregate;
			// 用途
			Purpose purpose = GetPurpose();
			// システム用途
			data.SystemPurpose = (purpose == null) ? "未設定" : purpose.DisplayPurposeType;
			// 図面用途
			data.Purpose = (purpose == null) ? "未設定" : purpose.Name;
			// 用途キー
			data.PurposeKey = (purpose == null) ? "" : purpose.Category + "|" + purpose.PurposeType;
			// 用途順位
			data.PurposeOrder = (purpose == null) ? 0 : Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
			// カスタム属性
			foreach (CustomPropertySetting setting in CustomPropertySettings)
			{
				// Only settings that apply to this EntityType are copied. Each value is stored
				// under the setting's UniqueKey and read by category and property name.
				if (setting.ContainsEntityType(EntityType) == true)
				{
					data.set_CustomProperty(setting.UniqueKey
						, get_CustomProperty(setting.CategoryName, setting.PropertyName));
				}
			}
			// 完全品番
			data.FullID = PartsID.FullID;
			// 単位重量
			if (IsPipe() == true)
			{
				// Unit weight is filled only for IsPipe entities; other types leave it unset.
				data.UnitWeight = UnitWeight.ToString();
			}
			// 保温保冷
			data.Insulation = GetAggregateInsulation();
			// 以下 アイテムによって集計対象項目が異なる
			if (IsNeck())
			{
				// A neck is reported as a translated short-pipe item. Its size string joins the
				// formatted size, "×", and the rounded real-line length with an "L" suffix, so a
				// rounded length of 150 ends in "150L".
				data.Item = GetPartsIDLanguageTranslateText("Facility.ShortPipe.ShortPipe");
				data.Size = FormatedSize + "×" + (Calc.Round(LengthRealLines) + "L");
			}
			else
			{
				data.Item = PartsName;
				// For the variable (poly) pipe, the size is the parts item name, or a fixed
				// placeholder while the size is still unfixed.
				if (IsPolyPipe())
				{
					// 可変品の場合
					if (UnfixedSize == true)
					{
						// サイズ未設定時
						data.Size = "[サイズ未定]";
					}
					else
					{
						data.Size = PartsItemName;
					}
				}
				else
				{
					data.Size = FormatedSize;
				}
				data.Destination = Destination;
				// General pipe types take their material name from the parts tree, not from the
				// item name.
				if ((EntityType == "Facility.Pipe.Pipe") || (EntityType == "Facility.Pipe.FlexiblePipe")
					|| (EntityType == "Facility.Pipe.RefrigerantPipe"))
				{
					// 汎用部品の場合
					PartsItem parts = GetPartsItem();
					if (parts != null)
					{
						SpotPartsTreeLanguage language = Application.SpotPartsTreeDefaultLanguage;
						// FolderFullID is split on backslashes. When the first segment is "GUID"
						// and a second one exists, the second segment picks the tree language;
						// otherwise the application default language is kept.
						string[] folderIDs = parts.FolderFullID.Split('\\');
						if (folderIDs.Length > 1)
						{
							if (folderIDs[0] == "GUID")
							{
								language = PartsSheet.GetLanguage(folderIDs[1]);
							}
						}
						// 名称項目にパーツ名が入っていないので、パーツ項目にフォルダルートで取得したツリー名のリス
						// トから優先指定の名称を取得して設定
						SpotPartsTreeItem item = Application.get_SpotPartsTreeItemsSystem(language)
							.FindRoute(parts.FolderFullID);
						// The tree item is looked up by the folder route. The name of its parent's
						// ParentTreeList is mapped through the "PartsSubSetOrder.GroupName" value
						// list, and PipeMaterial is set only when that mapping gives a non-empty
						// name.
						if (item != null)
						{
							string propertyName = "PartsSubSetOrder.GroupName";
							ValueList valuelist = Application.get_ValueLists(language)[propertyName];
							SpotPartsTree itemParent = item.Parent;
							string name = valuelist.get_ValueOfName(itemParent.ParentTreeList.Name);
							if (string.IsNullOrEmpty(name) != true)
							{
								data.PipeMaterial = name;
							}
						}
					}
				}
				else if (EntityType == "Facility.Pipe.CircleDuct")
				{
					// Circle duct: the part name moves to Construction and Item is replaced by the
					// material name from the parts system data. Thickness and a fixed material
					// label are added.
					data.Construction = PartsName;
					// 材料名で集計
					data.Item = get_PartsSystemData("材料名");
					data.Size = FormatedSize;
					data.Thickness = GetDuctThickness();
					data.PipeMaterial = "円形ダクト";
				}
				else if (EntityType == "Facility.Pipe.SpiralDuct")
				{
					// Same handling as the circle duct, with a spiral-duct material label.
					data.Construction = PartsName;
					// 材料名で集計
					data.Item = get_PartsSystemData("材料名");
					data.Size = FormatedSize;
					data.Thickness = GetDuctThickness();
					data.PipeMaterial = "スパイラルダクト";
				}
				else if (EntityType == "Facility.Pipe.PipeDuct")
				{
					// Only the material label is set here; Item and Size keep the part name and
					// formatted size set above.
					data.PipeMaterial = "換気用配管";
				}
				else if (EntityType == "Facility.Pipe.FlexibleDuct")
				{
					// For flexible duct the size is folded into the item name, while Size still
					// holds the formatted size.
					data.Item = PartsName + " " + FormatedSize;
				}
				else if (IsPolygonCardboardDuct() == true)
				{
					// Unlike the circle and spiral ducts, the material name goes to Construction
					// and Item keeps the part name.
					data.Construction = get_PartsSystemData("材料名");
					data.Item = PartsName;
					data.Size = FormatedSize;
					data.Thickness = GetDuctThickness();
					data.PipeMaterial = "ダンボールダクト";
				}
			}
			GC.KeepAlive(this);
			return data;
		}

		/// <summary>
		/// 集計用の配管分割データを取得します。（再帰処理）
		/// </summary>
		/// <param name="entity">[in] エンティティ</param>
		/// <param name="isLengthCenterDuct">[in] センターライン長さにダクトを挿入した長さを使用するかどうか</param>
		/// <param name="realLine">[in] 実管のライン</param>
		/// <param name="centerLine">[in] 芯ずれ値を除いたアイソメラインのライン</param>
		/// <param name="zone">[in] ゾーンのタイプ</param>
		/// <param name="index">[in] 検索したゾーンのインデックス</param>
		/// <param name="zoneLinesCache">[in] ゾーンのラインキャッシュ</param>
		/// <param name="isContainExternal">[in] 配管曲がりの外縁寸法を含めるかどうか</param>
		private void GetAggregatePipeDivideData(DbEntity entity, bool isLengthCenterDuct, Line realLine
			, Line centerLine, AggregateZone zone, int index, ZoneLinesCache zoneLinesCache
			, bool isContainExternal)
		{
			// Each recursion level handles one filter. zone[index] is the filter name at this
			// depth and zone[filterName] is the zone name the pieces must match. Lengths are
			// recorded only at the last index (zone.Count - 1).
			string filterName = zone[index];
			string zoneName = zone[filterName];
			if (entity is Pipe)
			{
				Pipe pipe = entity as Pipe;
				ZoneLines zoneLines = null;
				// The cache is keyed by filter name plus the center line's endpoints. Zones that
				// share a filter over the same line reuse the split instead of computing it again.
				if (zoneLinesCache != null)
				{
					zoneLines = zoneLinesCache.Find(filterName, centerLine.S, centerLine.E);
					if (zoneLines == null)
					{
						zoneLines = pipe.GetZoneInnerLinesWithOutsideLine(filterName
							, centerLine.S, centerLine.E, isContainExternal);
						zoneLinesCache.Add(filterName, centerLine.S, centerLine.E, zoneLines);
					}
				}
				else
				{
					zoneLines = pipe.GetZoneInnerLinesWithOutsideLine(filterName
							, centerLine.S, centerLine.E, isContainExternal);
				}
				int zoneLineCount = zoneLines.Count;
				foreach (ZoneLine zoneLine in zoneLines)
				{
					// Keeps only the pieces whose zone name equals the wanted one, treating null
					// and empty as the same "no zone" value.
					if ((((string.IsNullOrEmpty(zoneLine.ZoneName) == true) && (string.IsNullOrEmpty(zoneName) == true))
						|| (zoneLine.ZoneName == zoneName)) == false)
					{
						// 条件外
						continue;
					}
					Line line = zoneLine.Line;
					// Zero-length pieces add nothing and produce no record.
					if (Calc.IsNearZero(line.Length()) == true)
					{
						// 条件外
						continue;
					}
					if (index == (zone.Count - 1))
					{
						// 分割データの保存領域
						PropertySaveZone zone1 = zone as PropertySaveZone;
						// A record is built only when the zone is a PropertySaveZone; plain zones
						// get only their Sum updated.
						PropertySaveZoneData data = null;
						if (zone1 != null)
						{
							data = new PropertySaveZoneData();
							data.StartPoint = line.S;
							data.EndPoint = line.E;
						}
						double centerLength = 0;
						// 仮設定長さ使用時
						if (HaveFakedLength() == true)
						{
							// With a faked length, each segment gets a share of FakedLengthLines
							// in proportion to its real length. For example, a faked length of
							// 1000 over a real bend-route length of 4000 gives a 1000-long segment
							// 250. When the route's real length is near zero, nothing is added.
							double bendLength = GetBendLengthRealLinesWithoutFakedLength(GetBendRouteEntities());
							if (Calc.IsNearZero(bendLength) == false)
							{
								double realLineLength;
								// With a single zone piece, the whole real line is used; otherwise
								// only the part of the real line that matches this center-line
								// piece.
								if (zoneLineCount == 1)
								{
									// 配管全体の実管のライン
									realLineLength = realLine.Length();
								}
								else
								{
									// 実管のライン
									Line centerZoneRealLine = GetAggregateRealLineFromCenterLine(realLine, line);
									realLineLength = centerZoneRealLine.Length();
								}
								double fakedLength = FakedLengthLines * realLineLength / bendLength;
								// 仮設定長さ使用時は、芯ずれなし（アイソメライン）の長さが仮設定長さ。
								zone.Sum += fakedLength;
								if (data != null)
								{
									data.CenterLength = fakedLength;
									data.RealLength = fakedLength;
									data.FakeLength = fakedLength;
								}
							}
						}
						// 通常入力時
						else
						{
							// The center (isometric) length is computed when center lengths are
							// requested or when a record is being saved.
							if ((isLengthCenterDuct == true) || (data != null))
							{
								// 芯ずれなし（アイソメライン）
								centerLength = line.Length();
								// When bends are measured by real length, the lengths of chained
								// items 1 and 2 are added if they are bend-type and their center
								// point touches either end of this piece.
								if (pipe.IsCenterLengthBendByRealLength() == true)
								{
									// 芯ずれ未対応（アイソメライン）
									if (pipe.get_ChainedItem(1) != null &&
										pipe.get_ChainedItem(1).IsBendConnectType() == true)
									{
										Point point = pipe.get_ChainedItem(1).CenterPoint;
										if (point.IsNear(line.S) || point.IsNear(line.E))
										{
											centerLength += pipe.get_ChainedItem(1).Length;
										}
									}
									if (pipe.get_ChainedItem(2) != null &&
										pipe.get_ChainedItem(2).IsBendConnectType() == true)
									{
										Point point = pipe.get_ChainedItem(2).CenterPoint;
										if (point.IsNear(line.S) || point.IsNear(line.E))
										{
											centerLength += pipe.get_ChainedItem(2).Length;
										}
									}
								}
								if (data != null && Calc.IsNearZero(centerLength) == false)
								{
									data.CenterLength = centerLength;
								}
							}
							// When a record is saved, this block also runs after the center block
							// and overwrites centerLength. In that case Sum accumulates the real
							// length even if isLengthCenterDuct is true.
							if ((isLengthCenterDuct == false) || (data != null))
							{
								// 実管のライン
								double realLineLength;
								if (zoneLineCount == 1)
								{
									// 配管全体の実管のライン
									realLineLength = realLine.Length();
								}
								else
								{
									// 実管のライン
									Line centerZoneRealLine = GetAggregateRealLineFromCenterLine(realLine, line);
									realLineLength = centerZoneRealLine.Length();
								}
								centerLength = realLineLength;
								if (data != null && Calc.IsNearZero(realLineLength) == false)
								{
									data.RealLength = realLineLength;
								}
							}
						}
						// On the faked-length path centerLength stays 0, so Sum is not increased a
						// second time here.
						if (Calc.IsNearZero(centerLength) == false)
						{
							zone.Sum += centerLength;
						}
						if (data != null)
						{
							// Joining, weld and flare details are attached only to a saved record,
							// using this zone piece as the segment.
							GetAggregateProcessingMethod(pipe, line, zone, data);
						}
						if (zone1 != null)
						{
							zone1.Add(data);
						}
					}
					else
					{
						// 実管
						Line centerZoneRealLine = realLine;
						// Before descending, the real line is narrowed to the part matching this
						// piece. That piece then becomes the center line for the next filter
						// level.
						if (zoneLineCount != 1)
						{
							// 実管のライン
							centerZoneRealLine = pipe.GetAggregateRealLineFromCenterLine(realLine, line);
						}
						GetAggregatePipeDivideData(entity, isLengthCenterDuct, centerZoneRealLine, line
							, zone, index + 1, zoneLinesCache, isContainExternal);
					}
				}
			}
			else
			{
				// Entities that are not Pipe are handled here. Only PipeBend and ElPipeBend add
				// length; other types add nothing.
				PropertySaveZone zone1 = zone as PropertySaveZone;
				PropertySaveZoneData data = null;
				if (zone1 != null)
				{
					data = new PropertySaveZoneData();
				}
				// Bends are processed only when something uses them: a saved record, a faked
				// length, real-length mode, or bends measured by real length.
				if ((data != null) || (HaveFakedLength() == true) 
					|| (isLengthCenterDuct == false) || (IsCenterLengthBendByRealLength() == true))
				{
					PipeBend bend = entity as PipeBend;
					// ElPipeBend is handled only without a faked length, because the faked length
					// already covers the whole route.
					if (bend == null)
					{
						// 仮設定長さ使用時は、エルボ無視
						if (HaveFakedLength() == false)
						{
							ElPipeBend bendX = entity as ElPipeBend;
							if (bendX != null)
							{
								// The whole bend is assigned to the one zone GetDependOnZone
								// returns for this filter; it is never split.
								string anotherZoneName = bendX.GetDependOnZone(filterName, isContainExternal);
								if (((string.IsNullOrEmpty(anotherZoneName) == true) &&
									(string.IsNullOrEmpty(zoneName) == true)) || (anotherZoneName == zoneName))
								{
									if (index == (zone.Count - 1))
									{
										double bendLength;
										bendLength = bendX.Length;
										zone.Sum += bendLength;
										if (data != null)
										{
											data.IsBend = true;
											data.StartPoint = bendX.BasePoint;
											// A bend record is a point at the base point with
											// equal start and end, carrying its length and radius.
											data.EndPoint = bendX.BasePoint;
											data.RealLength = bendLength;
											data.Radius = bendX.BendRadius;
											if (zone1 != null)
											{
												zone1.Add(data);
											}
										}
									}
									else
									{
										GetAggregatePipeDivideData(bendX, isLengthCenterDuct, realLine, centerLine
											, zone, index + 1, zoneLinesCache, isContainExternal);
									}
								}
							}
						}
					}
					else
					{
						string anotherZoneName = bend.GetDependOnZone(filterName, isContainExternal);
						if (((string.IsNullOrEmpty(anotherZoneName) == true) &&
							(string.IsNullOrEmpty(zoneName) == true)) || (anotherZoneName == zoneName))
						{
							if (index == (zone.Count - 1))
							{
								double bendLength = bend.Length;
								// 仮設定長さ使用時は、仮設定長さをゾーン毎の長さに案分する
								if (HaveFakedLength() == true)
								{
									// The faked length is shared out by bend length. For example,
									// a 200-long bend with a faked length of 1000 over a real
									// route length of 4000 gets 50.
									double bendRealLength = GetBendLengthRealLinesWithoutFakedLength(GetBendRouteEntities());
									// 仮設定長さの集計処理
									if (Calc.IsNearZero(bendRealLength) == true)
									{
										// 条件外
										GC.KeepAlive(this);
										return;
									}
									bendLength = (bend.Length * FakedLengthLines) / bendRealLength;
								}
								zone.Sum += bendLength;
								if (data != null)
								{
									data.IsBend = true;
									data.StartPoint = bend.BasePoint;
									data.EndPoint = bend.BasePoint;
									data.RealLength = bendLength;
									// 仮設定長さ使用時は、芯ずれなし（アイソメライン）の長さが仮設定長さ。
									if (HaveFakedLength() == true)
									{
										data.CenterLength = bendLength;
										data.FakeLength = bendLength;
									}
									else if (IsCenterLengthBendByRealLength() == true)
									{
										// 芯ずれ未対応（アイソメライン）
										data.CenterLength = bendLength;
									}
									data.Radius = bend.BendRadius;
									// Bends in the fabrication DB get bend processing data, using
									// a zero-length line at the base point as the segment.
									if (bend.CheckFabricateDB() == true)
									{
										// ベンド中心線
										Point p2 = bend.BasePoint;
										Point p1 = bend.BasePoint;
										Line zoneLine = new Line(p1, p2);
										GetAggregateProcessingMethodBend(bend, zoneLine, zone, data);
									}
									if (zone1 != null)
									{
										zone1.Add(data);
									}
								}
							}
							else
							{
								// Higher filter levels keep the same lines, since a bend is not
								// split between zones.
								GetAggregatePipeDivideData(bend, isLengthCenterDuct, realLine, centerLine
									, zone, index + 1, zoneLinesCache, isContainExternal);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 集計用の配管分割データを取得します。
		/// </summary>
		/// <param name="dbEntities">[in] エンティティのリスト</param>
		/// <param name="isLengthCenterDuct">[in] センターライン長さにダクトを挿入した長さを使用するかどうか</param>
		/// <param name="zones">[in] ゾーンのリスト</param>
		/// <param name="isContainExternal">[in] 配管曲がりの外縁寸法を含めるかどうか</param>
		private void GetAggregatePipeDivideData(DbEntities dbEntities, bool isLengthCenterDuct
			, AggregateZones zones, bool isContainExternal)
		{
			// Zone sums accumulate over every entity in the list and are rounded only after the
			// loop.
			foreach (DbEntity entity in dbEntities)
			{
				// 実管のライン
				Line realLine = GetBendLengthRealLine(entity);
				// （集計処理時のみ）用途で方向が反転していた場合の対応
				bool isReverseLine = false;
				// When the purpose reverses the flow, the real line and later the center lines are
				// swapped, so start and end follow the flow direction.
				FacilityEntity fEntity = entity as FacilityEntity;
				if (fEntity != null)
				{
					Purpose purpose = fEntity.GetPurpose();
					if (purpose != null && purpose.IsFlowReverse() == true)
					{
						realLine.Swap();
						isReverseLine = true;
					}
				}
				// In T16 mode the route center lines come as two lists. Pass 0 sends lines1 to
				// zones with AggregateZoneT16 false, and pass 1 sends lines2 to zones with it
				// true. Both passes share one cache.
				if (isLengthCenterDuct == true && IsUseT16() == true)
				{
					List<Line> lines1 = null;
					List<Line> lines2 = null;
					// T16センターライン
					GetRouteCenterLineWithT16(ref lines1, ref lines2);
					List<Line> centerLines = lines1;
					ZoneLinesCache zoneLineCache = new ZoneLinesCache();
					for (int k = 0; k < 2; k++)
					{
						foreach (Line line in centerLines)
						{
							Line centerLine = line;
							if (isReverseLine == true)
							{
								centerLine.Swap();
							}
							foreach (AggregateZone zone in zones)
							{
								// 0ルート:（T16区画でないもの）を処理
								bool chk = false;
								if (k == 1)
								{
									// 1ルート:（T16区画であるもの）を処理
									chk = true;
								}
								if (zone.AggregateZoneT16 == chk)
								{
									// 分割処理
									GetAggregatePipeDivideData(entity, isLengthCenterDuct, realLine, centerLine
										, zone, 0, zoneLineCache, isContainExternal);
								}
							}
						}
						centerLines = lines2;
					}
					// Skips the isometric center-line path for this entity, since its T16 lines
					// have already been split.
					continue;
				}
				// アイソメラインを分割
				Line centerLineX = GetBendLengthCenterLine(entity);
				// Otherwise the center line is this entity's bend-length center line, swapped the
				// same way as the real line.
				if (isReverseLine == true)
				{
					centerLineX.Swap();
				}
				// A fresh cache for each entity, so cached splits never cross entities.
				ZoneLinesCache zoneLinesCache = new ZoneLinesCache();
				foreach (AggregateZone zone in zones)
				{
					// 分割処理
					GetAggregatePipeDivideData(entity, isLengthCenterDuct, realLine, centerLineX
						, zone, 0, zoneLinesCache, isContainExternal);
				}
			}
			// 限流ベント管かつ仮設定長さ使用時は、切り上げ設定を反映しません。
			if (IsPolyPipe() == true && HaveFakedLength() == false)
			{
				// Rounding is skipped for non-poly pipes and when a faked length is set. It is on
				// unless the setting says false.
				string key = "PolyCenterLengthSettings.PolyRoundUp10mm";
				if (Application.Settings.GetBoolean(key, true) == true)
				{
					foreach (AggregateZone zone in zones)
					{
						if (Calc.IsNearZero(zone.Sum) == false)
						{
							// Each non-zero sum is rounded up at the tens digit, for example
							// 1234.2 becomes 1240. Zero sums are left as they are.
							zone.Sum = Calc.RoundUp(zone.Sum, -1);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 集計用の工法区間区分を取得します。
		/// </summary>
		/// <param name="fEntity">[in] エンティティ</param>
		/// <param name="centerZoneLine">[in] ゾーンラインの中心線</param>
		/// <param name="zone">[in] 集計用のゾーン情報</param>
		/// <param name="propSvZoneData">[in] プロパティ保存用のゾーン情報</param>
		private void GetAggregateProcessingMethod(FacilityEntity fEntity, Line centerZoneLine
			, AggregateZone zone, PropertySaveZoneData propSvZoneData)
		{
			// Without a record there is nothing to annotate.
			if (propSvZoneData != null)
			{
				Pipe pipe = fEntity as Pipe;
				// Start and end joining methods are written only for pipes with
				// EnablePropertyPipeFabricate set.
				if ((pipe != null) && (fEntity.EnablePropertyPipeFabricate == true))
				{
					{
						// The returned id names the entity that holds the route's start point. The
						// method is written only when that entity is this pipe and the point lies
						// on this segment.
						uint id = 0;
						Point pipeP1 = pipe.GetBendStartPoint(ref id);
						if ((pipe.ID == id) && (centerZoneLine.IsOnLine(pipeP1) == true))
						{
							string newValue = null;
							PartsSubSetPipeJoiningMethod method = null;
							// 取付方法（配管）
							if (pipe.GetPartsSubSetPipeJoiningMethodP(ref method) == true && method != null)
							{
								string valueListName = "ChainedProcessingMethod.Pipe";
								ValueList valueList = Application.ValueLists[valueListName];
								if (valueList != null)
								{
									// The joining method's ProcessingMethod value is mapped to a
									// display name through the value list.
									newValue = valueList.get_NameOfValue(method.ProcessingMethod);
								}
							}
							// Falls back to a fixed label when there is no method, no value list,
							// or an empty name.
							if (string.IsNullOrEmpty(newValue) == true)
							{
								newValue = "切放し";
							}
							propSvZoneData.ProcessingMethodS = newValue;
						}
						// The same id variable is reused for the end point, which takes the B-side
						// joining method instead of the P side.
						Point pipeP2 = pipe.GetBendEndPoint(ref id);
						if ((pipe.ID == id) && (centerZoneLine.IsOnLine(pipeP2) == true))
						{
							string newValue = null;
							PartsSubSetPipeJoiningMethod method = null;
							// 取付方法（配管）
							if (pipe.GetPartsSubSetPipeJoiningMethodB(ref method) == true && method != null)
							{
								string valueListName = "ChainedProcessingMethod.Pipe";
								ValueList valueList = Application.ValueLists[valueListName];
								if (valueList != null)
								{
									newValue = valueList.get_NameOfValue(method.ProcessingMethod);
								}
							}
							if (string.IsNullOrEmpty(newValue) == true)
							{
								newValue = "切放し";
							}
							propSvZoneData.ProcessingMethodE = newValue;
						}
					}
				}
				// For fabrication-DB entities, each helper below adds its own method values to the
				// same record, in this order.
				if (fEntity.CheckFabricateDB() == true)
				{
					{
						GetAggregateProcessingMethodWeld(fEntity, centerZoneLine, zone, propSvZoneData);
					}
					{
						GetAggregateProcessingMethodFlare(fEntity, centerZoneLine, zone, propSvZoneData);
					}
					{
						GetAggregateProcessingMethodGrooving(fEntity, centerZoneLine, zone, propSvZoneData);
					}
					{
						GetAggregateProcessingMethodExpansion(fEntity, centerZoneLine, zone, propSvZoneData);
					}
					{
						GetAggregateProcessingMethodClincher(fEntity, centerZoneLine, zone, propSvZoneData);
					}
					{
						GetAggregateProcessingMethodBend(fEntity, centerZoneLine, zone, propSvZoneData);
					}
					{
						GetAggregateProcessingMethodBurring(fEntity, centerZoneLine, zone, propSvZoneData);
					}
				}
			}
		}

		/// <summary>
		/// 集計用の溶接工法区間区分を取得します。
		/// </summary>
		/// <param name="fEntity">[in] エンティティ</param>
		/// <param name="centerZoneLine">[in] ゾーンラインの中心線</param>
		/// <param name="zone">[in] 集計用のゾーン情報</param>
		/// <param name="propSvZoneData">[in] プロパティ保存用のゾーン情報</param>
		private void GetAggregateProcessingMethodWeld(FacilityEntity fEntity, Line centerZoneLine
				, AggregateZone zone, PropertySaveZoneData propSvZoneData)
		{
			Pipe pipe = fEntity as Pipe;
			if (pipe != null)
			{
				List<KeyValuePair<uint, Point>> list = new List<KeyValuePair<uint, Point>>();
				// 溶接
				List<double> weldList = pipe.GetMethodWeldDB(false, true, list);
				// Returns when there are no welds.
				if (weldList.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}
				uint id = 0;
				// When the counts match, each weld value pairs with the point at the same index.
				if (weldList.Count == list.Count)
				{
					// 通常の配管
					for (int k = 0; k < weldList.Count; k++)
					{
						Point pipeP2;
						pipeP2 = list[k].Value;
						uint id2;
						id2 = list[k].Key;
						// A weld counts only if it belongs to this pipe and lies on the segment. A
						// weld at a segment end is counted only when IsPointInZone also accepts
						// it, so a shared endpoint is not claimed by every adjacent piece.
						if ((pipe.ID == id2) && (centerZoneLine.IsOnLine(pipeP2) == true))
						{
							// ゾーンラインの端点以外にあるか、ゾーン内にあるかを調べる
							if ((centerZoneLine.S.IsNear(pipeP2) != true
								&& centerZoneLine.E.IsNear(pipeP2) != true)
								|| pipe.IsPointInZone(zone, pipeP2, true) == true)
							{
								propSvZoneData.AddMethodWeld(weldList[k], false);
							}
						}
					}
				}
				else
				{
					// When the counts differ, only the first weld value is applied, at the route
					// start point, with the flag set to true.
					Point pipeP1 = pipe.GetBendStartPoint(ref id);
					if ((pipe.ID == id) && (centerZoneLine.IsOnLine(pipeP1) == true))
					{
						// ゾーンラインの端点以外にあるか、ゾーン内にあるかを調べる
						if ((centerZoneLine.S.IsNear(pipeP1) != true
							&& centerZoneLine.E.IsNear(pipeP1) != true)
							|| pipe.IsPointInZone(zone, pipeP1, true) == true)
						{
							propSvZoneData.AddMethodWeld(weldList[0], true);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 集計用のフレア工法区間区分を取得します。
		/// </summary>
		/// <param name="fEntity">[in] エンティティ</param>
		/// <param name="centerZoneLine">[in] ゾーンラインの中心線</param>
		/// <param name="zone">[in] 集計用のゾーン情報</param>
		/// <param name="propSvZoneData">[in] プロパティ保存用のゾーン情報</param>
		private void GetAggregateProcessingMethodFlare(FacilityEntity fEntity
			, Line centerZoneLine, AggregateZone zone, PropertySaveZoneData propSvZoneData)
		{
			List<KeyValuePair<uint, Point>> list = new List<KeyValuePair<uint, Point>>();
			Pipe pipe = fEntity as Pipe;
			// An empty MethodDBFlare means per-point default flares are used; otherwise the stored
			// string is parsed as one value.
			string strDBFlare = fEntity.MethodDBFlare;
			if (string.IsNullOrEmpty(strDBFlare) == true)
			{
				List<double> defaultFlares = pipe.GetAllDefaultMethodFlare(list);
				if (defaultFlares.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}
				if (pipe != null)
				{
					// Default flare values pair with list points by index, with the same
					// ownership, on-line and endpoint-zone tests as the welds.
					for (int k = 0; k < list.Count; k++)
					{
						Point pipeP2;
						pipeP2 = list[k].Value;
						uint id2;
						id2 = list[k].Key;
						if ((pipe.ID == id2) && (centerZoneLine.IsOnLine(pipeP2) == true))
						{
							// ゾーンラインの端点以外にあるか、ゾーン内にあるかを調べる
							if ((centerZoneLine.S.IsNear(pipeP2) != true
								&& centerZoneLine.E.IsNear(pipeP2) != true)
								|| pipe.IsPointInZone(zone, pipeP2, true) == true)
							{
								propSvZoneData.AddMethodFlare(defaultFlares[k], false);
							}
						}
					}
				}
			}
			else
			{
				// フレア値が設定されている場合
				double method = StringConvert.ToDouble(strDBFlare);
				// A stored flare value is applied once, at the route start point, with the flag
				// set to true.
				if (pipe != null)
				{
					uint id = 0;
					Point pipeP1 = pipe.GetBendStartPoint(ref id);
					if ((pipe.ID == id) && (centerZoneLine.IsOnLine(pipeP1) == true))
					{
						// ゾーンラインの端点以外にあるか、ゾーン内にあるかを調べる
						if ((centerZoneLine.S.IsNear(pipeP1) != true
							&& centerZoneLine.E.IsNear(pipeP1) != true)
							|| pipe.IsPointInZone(zone, pipeP1, true) == true)
						{
							propSvZoneData.AddMethodFlare(method, true);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
	}
}
