/*
 * Builds the records written to an external linking file for this command, and handles the export
 * panel's control events. Marker points and pipe routes are moved from model space to paper space
 * through ExportViewport, then Y is measured down from the top of ExportLayout and rounded to two
 * decimals. Distribution board and circuit data become 13-column CSV strings whose last column
 * names the sheet, and each row advances ProgressBar by one step. Entities are grouped by the room
 * zone named in their room parameter, and the matching zone entities are handed back through a
 * list the caller supplies. The event handlers keep selectEntities, the start button state and the
 * highlight in step with the panel, and the start button picks one export routine per export type,
 * which needs ExportLayout and ExportViewport to be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using Viewport = ValleLia.Drawing.Viewport;
using ZoneCategory = ValleLia.Drawing.ZoneCategory;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// SPIDER+連携ファイルをエクスポートする（追加設計用）
	/// </summary>
	/// <remarks>
	/// <list type="bullet">
	/// <item>Name: DORDENOEXPORT</item>
	/// <item>Alias: SEX</item>
	/// <item>Icon: DordeNoExport.png</item>
	/// </list>
	/// </remarks>
	public partial class DordeNoExport : Command
	{
		/// <summary>
		/// マーカー情報を設定する
		/// </summary>
		/// <param name="markerData"></param>
		/// <param name="marker"></param>
		private void SetMarkerData(Marker markerData, Entities.Drawing.Marker marker)
		{
			// Copies the marker's identity and text, then takes the position from the first linked
			// Pin and one route from every linked pipe.
			markerData.GUID = marker.GUID;
			markerData.Number = marker.MarkerNo;			// マーカーNO
			markerData.Type = marker.Type;					// マーカー種別
			markerData.Title = marker.Title;				// 件名
			markerData.Content = marker.ContentText;		// 内容

			// Paper Y is flipped by subtracting it from the layout height, so a point at paper Y
			// 30 on a layout 297 high is written as 267. The height is rounded once, so the marker
			// point and the routes all use the same value.
			double height = ExportLayout.Size.Height;
			height = Calc.Round(height, 2);

			// Only the first linked shape that is a Pin sets PointX and PointY. If no shape is a
			// Pin, those fields keep whatever values markerData already held.
			foreach (uint id in marker.GetLinkedListOnlyShape())
			{
				Pin pin = (FindEntity(id) as Pin);
				if (pin != null)
				{
					Math.Point pt1 = pin.BasePoint;
					Math.Point pt2 = ExportViewport.PointToPaper(pt1);
					double dy = height - pt2.Y;
					pt2.Y = dy;
					markerData.PointX = Calc.Round(pt2.X, 2);
					markerData.PointY = Calc.Round(dy, 2);
					break;
				}
			}

			// count picks the first pipe as the source of the use, material and connection-method
			// fields, and it ends as the number of routes stored in NumberOfJoint.
			int count = 0;
			// Pipes are keyed by EntityKey, so a pipe reached both directly and through a single
			// line gives only one route.
			var pipeDic = GetPipeEntityKeyDictionary(marker);
			var pipeList = pipeDic.Values;
			foreach (Pipe pipe in pipeList)
			{
				if (count == 0)
				{
					markerData.Use = pipe.GetPurposeName();					// 用途（「（アイテム名）」）
					markerData.Material = pipe.MaterialName;				// 材料・部位（「（アイテム名）」）

					/*
					 * まずは、始端側から探して、なければ終端側から探す
					 */

					// 工法（「（アイテム名）」）
					var list = pipe.ChainedItems;
					// Indices 1 and 2 of ChainedItems are read as the start and end sides. A null
					// item or an empty connect-type name falls through to the other side, and
					// finally to an empty string.
					ChainedItem startSide = list[1];
					ChainedItem endSide = list[2];
					if (startSide != null && !string.IsNullOrEmpty(startSide.ConnectTypeName))
						// 始端側
						markerData.ConnectionMethod = startSide.ConnectTypeName;
					else if (endSide != null && !string.IsNullOrEmpty(endSide.ConnectTypeName))
						// 終端側
						markerData.ConnectionMethod = endSide.ConnectTypeName;
					else
						markerData.ConnectionMethod = "";
				}

				// For an external pipe, the center line is shifted by the pipe's ExternalBasePoint
				// before it is projected to paper.
				Math.Line line = pipe.GetRouteCenterLine();
				if (pipe.IsExternal)
				{
					// 外部CADの場合
					Math.Point externalBasePoint = pipe.ExternalBasePoint;
					line += externalBasePoint;
				}
				Math.Point pt1Start = ExportViewport.PointToPaper(line.S);
				Math.Point pt1End = ExportViewport.PointToPaper(line.E);

				// Both ends of the route get the same top-down Y flip as the marker point.
				double dySpt = height - pt1Start.Y;
				double dyEpt = height - pt1End.Y;
				pt1Start.Y = dySpt;
				pt1End.Y = dyEpt;

				DordeNoExport.RouteData rd = new RouteData();
				rd.StartX = Calc.Round(pt1Start.X, 2);
				rd.StartY = Calc.Round(dySpt, 2);
				rd.EndX = Calc.Round(pt1End.X, 2);
				rd.EndY = Calc.Round(dyEpt, 2);
				markerData.RouteList.Add(rd);
				count++;
			}
			// This is zero when the marker has no linked pipes, and the use, material and
			// connection fields are then left as they were.
			markerData.NumberOfJoint = count;
			// GC.KeepAlive keeps the command instance reachable up to this point. The same call
			// closes the other methods here.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// SPIDER+用の出力ベクトル値を取得(X軸は左マイナス、右プラスのため、Y軸逆に変更して)
		/// 小数２位まで四捨五入する
		/// </summary>
		/// <param name="viewport">出力ビューポート</param>
		/// <param name="vector">3次元ベクトル</param>
		/// <returns>画面のベクトル値</returns>
		private Math.Point2D GetOutPutViewVector(Viewport viewport, Math.Point vector)
		{
			// The vector is transformed by the paper matrix and Z is then dropped, so only its
			// direction on paper remains.
			Matrix toViewMatrix = viewport.ToPaperMatrix;
			Math.Point v = vector * toViewMatrix;

			v.Z = 0;

			Math.Point2D retVector;
			// When IsNearXY reports true, the unit X vector is returned as a fallback instead of
			// normalizing.
			if (v.IsNearXY())
				retVector = Math.Point2D.XVector;
			else
			{
				v.Normalize();
				v.Round(2);
				// After normalizing and rounding, Y is negated. For example, a paper direction of
				// (0.6, 0.8) is returned as (0.6, -0.8).
				retVector = new Math.Point2D(v.X, -v.Y);
			}

			GC.KeepAlive(this);
			return retVector;
		}

		/// <summary>
		/// 対象に紐づくパイプエンティティにエンティティキーを付加したストリームリストを取得
		/// </summary>
		private EntityKeyDictionary<Pipe> GetPipeEntityKeyDictionary(Entities.Drawing.Marker marker)
		{
			// Gathers pipes from targets in the host drawing first, then from external-reference
			// targets. A target that is a SingleLine adds every pipe listed in its OnLineIDs.
			EntityKeyDictionary<Pipe> ret = new EntityKeyDictionary<Pipe>();

			foreach (Int32 iId in marker.GetLinkedListOnlyTargetEntity())
			{
				// The linked ID arrives as Int32 and is cast to uint to look it up in the host
				// drawing.
				DbEntity val = FindEntity((uint)iId);
				Pipe pipe = (val as Pipe);
				if (pipe != null)
				{
					EntityKey key = pipe.EntityKey;
					ret[key] = pipe;
				}
				else
				{
					var sngLine = (val as SingleLine);
					if (sngLine != null)
					{
						foreach (uint id in sngLine.OnLineIDs)
						{
							pipe = (FindEntity(id) as Pipe);
							if (pipe != null)
							{
								var key = pipe.EntityKey;
								ret[key] = pipe;
							}
						}
					}
				}
			}

			foreach (var entKey in marker.GetExternalTargetEntities())
			{
				// External targets are looked up by the pair of external ID and entity ID.
				DbEntity val = FindEntity(entKey.ExternalID, entKey.EntityID);
				Pipe pipe = (val as Pipe);
				if (pipe != null)
				{
					EntityKey key = pipe.EntityKey;
					ret[key] = pipe;
				}
				else
				{
					var sngLine = (val as SingleLine);
					if (sngLine != null)
					{
						foreach (uint id in sngLine.OnLineIDs)
						{
							// Pipes on an external single line are looked up in the same external
							// drawing as the line itself.
							pipe = (FindEntity(sngLine.ExternalID, id) as Pipe);
							if (pipe != null)
							{
								var key = pipe.EntityKey;
								ret[key] = pipe;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 分電盤の管理情報を取得
		/// </summary>
		private List<string> GetBoardManagementData(List<DbEntity> dbEntities)
		{
			// The first pass writes one row per board tied to the given entities. The second pass
			// writes one row for each remaining registered board, built without entity data.
			ElectricBoardManagementInfoBoardItem bItem = null;
			List<string> outputList = new List<string>();

			// 受け取ったエンティティから取得
			UInt32Collection boardIds = new UInt32Collection();
			for (int i = 0; i < dbEntities.Count; i++)
			{
				DbEntity entity = dbEntities[i];
				EntityKey key = new EntityKey(entity.ExternalID, entity.ID);
				if (ElectricBoardManagementInfo.ContainsBoardItems(key))
				{
					UInt32Collection tmp = null;
					// TryGetBoardIDs fills tmp with the board IDs registered for this entity key.
					ElectricBoardManagementInfo.TryGetBoardIDs(key, ref tmp);

					foreach (uint boardId in tmp)
					{
						bItem = null;
						ElectricBoardManagementInfo.TryGetBoardItem(boardId, ref bItem);
						string outStr = StringConvert.GetCsvString(GetOutputDataForBoardManagement(entity, bItem));
						outputList.Add(outStr);
						ProgressBar.PerformStep();

						// Board IDs written in the first pass are recorded so the second loop does
						// not write them again.
						if (!boardIds.Contains(bItem.ID))
							boardIds.Add(bItem.ID);
					}
				}
			}

			// 外部CADの分電盤対応
			foreach (var item in ElectricBoardManagementInfo.BoardItems)
			{
				ElectricBoardManagementInfoBoardItem bItem2 = item;
				// Boards carrying the unassigned ID are never output by this loop.
				if (bItem2.ID == 0x80000000)
					// 未割当ID
					continue;

				// When external references are turned off, any board whose key has a nonzero
				// ExternalID is dropped.
				if (exportPanel.IsExternal == false && bItem2.EntityKey.ExternalID != 0)
					// 対象が囲み線、文字の図面の場合で外部分電盤情報は不要
					continue;

				if (boardIds.Contains(bItem2.ID))
					continue;

				// With no entity available, the row is filled from the board item alone.
				string outStr = StringConvert.GetCsvString(GetOutputDataForBoardManagement(null, bItem2));
				outputList.Add(outStr);
				ProgressBar.PerformStep();
			}
			GC.KeepAlive(this);
			return outputList;
		}

		/// <summary>
		/// 分電盤管理情報出力データ取得
		/// </summary>
		private string[] GetOutputDataForBoardManagement(DbEntity dbEntity, ElectricBoardManagementInfoBoardItem item)
		{
			// Column layout: 0 part ID, 1 parent board, 2 main line, 3 unused, 4 name, 5 voltage
			// system, 6 load supply, 7–11 circuit counts and capacity, 12 sheet name.
			string[] dataValues = new string[13];

			if (dbEntity != null)
			{
				// 分電盤エンティティのデータ設定
				string[] values = (dbEntity as ValleLia.Entities.IDordeNoExport).GetDordeNoData(ValleLia.Entities.IDordeNoExport.DordeNoExportType.BoardManagement, ExportLayout, ExportViewport);
				// Entity values are copied only when there are exactly 13 of them. Otherwise the
				// entity columns stay null, but the board columns below are still filled.
				if (values != null && values.Length == 13)
					values.CopyTo(dataValues, 0);
			}
			else
			{
				// 分電盤エンティティが取得できない場合
				dataValues[0] = "";							// 部位ID
				dataValues[4] = item.Name;					// W分3
				dataValues[7] = "";							// Ｌ灯回路数
				dataValues[8] = "";							// Ｌ動回路数
				dataValues[9] = "";							// Ｌ電回路数
				dataValues[10] = "";						// Ｌ予回路数
				dataValues[11] = "";						// Ｌ容
			}

			// This is set after the copy, so any value the entity put in column 3 is always
			// overwritten.
			dataValues[3] = "";								// 主幹容量（未使用）

			// A parent board with the unassigned ID is treated the same as having no parent.
			if (item.ParentBoardItem != null && item.ParentBoardItem.ID != 0x80000000)
			{
				string parentBoardItemName = item.ParentBoardItem.Name;
				dataValues[1] = parentBoardItemName;		// W分2
			}
			else
			{
				dataValues[1] = "";							// W分2
			}

			if (item.ParentMainLineItem != null)
			{
				string mainLineName = item.ParentMainLineItem.Name;
				dataValues[2] = mainLineName;				// W分1
				string voltage = item.ParentMainLineItem.Voltage;
				dataValues[5] = voltage;					// 三相３線/単相３線/単相２線
			}
			else
			{
				dataValues[2] = "";							// W分1
				dataValues[5] = "";							// 三相３線/単相３線/単相２線
			}

			// The kW total is written with the current culture's default number format.
			double sum = item.LoadCapacityAllSum_kW;
			dataValues[6] = sum.ToString();					// Ｌ電供給

			dataValues[12] = "Board";						// sheet

			GC.KeepAlive(this);
			return dataValues;
		}

		/// <summary>
		/// 分電盤回路情報を取得
		/// </summary>
		private List<string> GetCircuitItemData()
		{
			// Writes one 13-column row per circuit, with sheet name "Circuit".
			List<string> outputList = new List<string>();
			foreach (var item in ElectricBoardManagementInfo.CircuitItems)
			{
				ElectricBoardManagementInfoCircuitItem cItem = item;
				if (cItem.ParentBoardItem != null)
				{
					// Circuits of external boards are skipped when external references are turned
					// off. Circuits with no parent board are always kept.
					if (exportPanel.IsExternal == false && cItem.ParentBoardItem.EntityKey.ExternalID != 0)
						// 対象が囲み線、文字の図面の場合で外部分電盤情報は不要
						continue;
				}

				// 分電盤管理情報と出力項目数を一致させる
				string[] dataValues = new string[13];
				dataValues[0] = "";							// 部位ID
				if (cItem.ParentBoardItem != null)
				{
					string parentBoardItemName = cItem.ParentBoardItem.Name;
					dataValues[1] = parentBoardItemName;	// W分2
				}
				else
					dataValues[1] = "";						// W分2

				dataValues[2] = "";							// W分1
				// Unlike board rows, the name goes in column 3 and column 4 stays empty.
				dataValues[3] = cItem.Name;					// W分3
				dataValues[4] = "";							// W分4

				dataValues[5] = "";
				dataValues[6] = "";
				
				if (cItem.ParentBoardItem != null)
				{
					// The ground voltage is written only when the circuit has exactly one voltage.
					// Zero or several voltages leave the column empty.
					if (cItem.Voltages.Count == 1)
					{
						double volt = cItem.Voltages[0];
						dataValues[5] = volt.ToString();	// 対地電圧
					}
					else
						dataValues[5] = "";					// 対地電圧

					// Watts are converted to kilowatts, so 1500 W is written as 1.5. A circuit
					// with no parent board leaves columns 5 and 6 empty.
					double value = cItem.LoadCapacityAllSum_W * 0.001;
					dataValues[6] = value.ToString();		// Ｌ電供給
				}

				dataValues[7] = "";							// Ｌ灯回路数
				dataValues[8] = "";							// Ｌ動回路数
				dataValues[9] = "";							// Ｌ電回路数
				dataValues[10] = "";						// Ｌ予回路数
				dataValues[11] = "";						// Ｌ容

				dataValues[12] = "Circuit";					// sheet

				string outStr = StringConvert.GetCsvString(dataValues);
				outputList.Add(outStr);
				ProgressBar.PerformStep();
			}
			GC.KeepAlive(this);
			return outputList;
		}

		/// <summary>
		/// ゾーン別にエンティティリストで分類する
		/// </summary>
		private Dictionary<string, List<DbEntity>> GetEveryZoneEntity(List<DbEntity> entList, List<DbEntity> zoneEntities)
		{
			// zoneEntities is cleared and refilled as an output. The returned dictionary maps a
			// zone's "ExternalID_ID", or the no-room label, to that zone's entities.
			zoneEntities.Clear();
			List<DbEntity> zoneEntityList = new List<DbEntity>();
			List<ZoneCategory> zoneCategoryList = new List<ZoneCategory>();

			// 部屋情報カテゴリー取得
			ZoneCategory zoneCategory = Zones.GetRoomCategory();
			zoneCategoryList.Add(zoneCategory);
			
			//外部CADのゾーンを含める
			foreach (ValleLia.Databases.ExternalReferenceDatabases.Item edb in Database.ExternalReferenceDatabases)
			{
				ZoneCategory category = edb.Database.Zones.GetRoomCategory();
				if (category == null)
					continue;

				zoneCategoryList.Add(category);
			}

			// 線対象エンティティでいずれかの部屋内に存在しているか把握する
			StringCollection checkdNameList = new StringCollection();
			for (int entIndex = 0; entIndex < entList.Count; entIndex++)
			{
				DbEntity entity = entList[entIndex];
				if (!(entity is Entities.IDordeNoExport))
					continue;

				string parameter = entity.GetParameter("DependZoneProperty____ROOM___");
				if (parameter == ("部屋未設定"))
					continue;

				if (checkdNameList.Contains(parameter))
					continue;

				bool findflg = false;
				for (int categoryIndex = 0; categoryIndex < zoneCategoryList.Count; categoryIndex++)
				{
					ZoneCategory category = zoneCategoryList[categoryIndex];
					if (category == null)
						continue;

					for (int zoneIndex = 0; zoneIndex < category.Count; zoneIndex++)
					{
						ValleLia.Drawing.Zone zone = category[zoneIndex];
						if (zone.ZoneName != parameter)
							continue;

						// A zone whose entity cannot be found is skipped and does not count as a
						// match.
						DbEntity zoneEntity = FindEntity(zone.ExternalID, zone.ID);
						if (zoneEntity == null)
							continue;

						zoneEntityList.Add(zoneEntity);
						findflg = true;
					}

					if (findflg)
						break;
				}
				checkdNameList.Add(parameter);
			}

			// 対象のエンティティを部屋毎に分ける
			var dic = new Dictionary<string, List<DbEntity>>();
			// Second pass: each export entity is placed in at most one bucket.
			for (int i = 0; i < entList.Count; i++)
			{
				DbEntity en = entList[i];
				var ent = (en as Entities.IDordeNoExport);
				if (ent == null)
					continue;

				string key = en.GetParameter("DependZoneProperty____ROOM___");
				// All entities with no room set share the single no-room bucket.
				if (key == "部屋未設定")
				{
					// 部屋未設定
					if (dic.ContainsKey("部屋未設定"))
					{
						dic["部屋未設定"].Add(en);
					}
					else
					{
						List<DbEntity> entities = new List<DbEntity>();
						entities.Add(en);
						dic["部屋未設定"] = entities;
					}
				}
				else
				{
					var ownerEntity = (en as Entity);
					if (ownerEntity != null)
					{
						int zoneIndex;

						// 所属するゾーンを探す
						for (zoneIndex = 0; zoneIndex < zoneEntityList.Count; zoneIndex++)
						{
							DbEntity zoneEn = zoneEntityList[zoneIndex];
							if (zoneEn == null)
								continue;

							var zone = (zoneEn as ValleLia.Entities.General.Zone);
							if (zone.ZoneName != key)
								continue;
							
							// A zone matches only if the entity's base point lies between the
							// zone's lower and upper base heights, with near-equal values counted
							// as inside, and also falls within the zone outline.
							if (ent.DordeNoBasePoint.Z < zone.BasePoint.Z
							 && Calc.IsNearValue(ent.DordeNoBasePoint.Z, zone.BasePoint.Z) == false)
								continue;

							if (ent.DordeNoBasePoint.Z > zone.BasePointOfUpper.Z
							 && Calc.IsNearValue(ent.DordeNoBasePoint.Z, zone.BasePointOfUpper.Z) == false)
								continue;

							if (ownerEntity.IsZoneInnerPoint("___ROOM___", ent.DordeNoBasePoint , zoneEn) == false)
								continue;

							// ゾーンが見つかった
							string str = zoneEn.ExternalID.ToString() + "_" + zoneEn.ID.ToString();
							if (dic.ContainsKey(str))
							{
								dic[str].Add(en);
							}
							else
							{
								List<DbEntity> entities = new List<DbEntity>();
								entities.Add(en);
								dic[str] = entities;
							}
							break;
						}
						// A match ends the loop with break, which leaves zoneIndex below the count
						// and skips the fallback.
						if (zoneIndex < zoneEntityList.Count)
							continue;

						// 持ち主が所属していない場合は、所属ゾーンは不明、かつ部屋が設定されているため
						// 部屋同士の全面一致で所属ゾーンを探す（強制的に所属する）
						for (zoneIndex = 0; zoneIndex < zoneEntityList.Count; zoneIndex++)
						{
							DbEntity zoneEn = zoneEntityList[zoneIndex];
							if (zoneEn == null)
								continue;

							var zone = (zoneEn as Entities.General.Zone);
							if (zone.ZoneName != key)
								continue;

							// Fallback: the first zone with the same name is used, whatever its
							// height or outline. If no zone has that name, or the entity is not an
							// Entity, it is left out of the dictionary.
							string str = zoneEn.ExternalID.ToString() + "_" + zoneEn.ID.ToString();
							if (dic.ContainsKey(str))
							{
								dic[str].Add(en);
							}
							else
							{
								List<DbEntity> entities = new List<DbEntity>();
								entities.Add(en);
								dic[str] = entities;
							}
							break;
						}
					}
				}
			}

			// 呼出元にゾーンエンティティ返却
			zoneEntities.AddRange(SortForSingle(zoneEntityList));

			GC.KeepAlive(this);
			return dic;
		}

		#region コントロールイベント

		/// <summary>
		/// 外部CADチェックボックス変更イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnExternal_CheckedChanged(object sender, EventArgs e)
		{
			// The selection is only updated when selectEntities exists, but the highlight is
			// refreshed either way.
			if (selectEntities != null)
			{
				// 外部参照CADの選択を有効にする
				selectEntities.EnabledSelectExternal = exportPanel.IsExternal;
				var key = selectEntities;
				if (key.EnabledSelectExternal == false)
				{
					// Turning off external selection drops any external entities already in the
					// selection.
					key.ClearExternal();
				}
				// The start button is enabled only when IsEnableEnter allows it.
				exportPanel.SetButtonStartEnable(IsEnableEnter());
			}
			HighlightTargetEntities();
		}

		/// <summary>
		/// ラジオボタン変更イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			SetOperationMessage();

			if (exportPanel.IsCurrentView)
			{
				// 「現在ビューポート」があるレイアウト以外が選択可能なので、クリアして再設定させる
				selectEntities.Clear();
				selectEntityLayout = null;
				selectEntityViewport = null;
			}

			exportPanel.SetButtonStartEnable(IsEnableEnter());
			HighlightTargetEntities();
		}

		/// <summary>
		/// 開始ボタンクリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnButtonStartClick(object sender, EventArgs e)
		{
			// Excel等に出力する情報が登録されているか判断する
			if (ExportLayout != null && ExportViewport != null)
			{
				// The chosen type is stored in exportType before dispatch. A true result ends the
				// command, while false keeps the command running.
				exportType = GetPanelExportType();
				bool resultFlg;
				switch (exportType)
				{
					case DordeNoExportType.AirVolumeTest:
						{
							resultFlg = ExportForAirVolumTest();
						}
						break;

					case DordeNoExportType.ConsentTest:
						{
							resultFlg = ExportForConsentTest();
						}
						break;

					case DordeNoExportType.TrunkLineEquipmentTest:
						{
							resultFlg = ExportForTrunkLineEquipmentTest();
						}
						break;

					case DordeNoExportType.FirePenetrationTest:
						{
							resultFlg = ExportForFirePenetrationCheck();
						}
						break;

					case DordeNoExportType.IlluminanceTest:
						{
							resultFlg = ExportForIlluminanceTest();
						}
						break;

					case DordeNoExportType.SleeveTest:
						{
							resultFlg = ExportForSleeveCheck();
						}
						break;

					case DordeNoExportType.PressureTest:
						{
							resultFlg = ExportForPressureTest();
						}
						break;

					// An unrecognized type returns without showing any message.
					default:
						{
							return;
						}
				}

				if (resultFlg)
				{
					// コマンド終了
					CommandEnd();
				}
			}
			else
			{
				string message = "連携ファイルに出力する情報がありません。";
				MessageBox.ShowError(message, "SPIDER+連携");
			}
			GC.KeepAlive(this);

		}

		/// <summary>
		/// ファイル種別選択コンボボックス変更イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FileTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// 選択エンティティクリア
			selectEntities.Clear();
			// Changing the file type discards the selection, so the highlight is redrawn with
			// nothing selected.
			HighlightTargetEntities();
		}

		/// <summary>
		/// エンティティ設定ボタンクリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TargetButton_ButtonClick(object sender, EventArgs e)
		{
			// ファイル種別毎に出力設定ダイアログ表示を変える
			int fileTypeIndex = exportTypePanel.FileTypeIndex;
			// Only file type indices 0, 1, 2 and 5 open a settings dialog. Any other index just
			// refreshes the highlight.
			switch (fileTypeIndex)
			{
				case 0:
					// 風道(SPIDER_AirDuct)
					ShowExportSettingDialogForAirVolumTest();
					break;

				case 1:
					// 圧力(SPIDER_Pressure)
					ShowExportSettingDialogForPressure();
					break;

				case 2:
					// 防火区画貫通箇所確認(SPIDER_FirePenet)
					ShowExportSettingDialogForFirePenetrationCheck();
					break;

				case 5:
					// 照度(SPIDER_Illuminance)
					ShowExportSettingDialogForIlluminanceTest();
					break;
			}
			// 選択エンティティの再表示
			HighlightTargetEntities();
		}

		/// <summary>
		/// エンティティツリービュー選択後イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnEntityTreeViewAfterSelect(object sender, EventArgs e)
		{
			// トラッカー表示
			ClearTracker();

			// 設定ダイアログ表示中
			var tmp = (sender as DordeNoExportDialog.DordeNoExportData);
			// sender is either a single export data item or a list of fire-penetration items, and
			// the trackers were cleared above in both cases.
			if (tmp != null)
			{
				TrackerHoop tk = new TrackerHoop();
				tk.ClientColorNo = SystemColorNo.BlinkWhiteMagenta; // ピンク
				tk.Type = TrackerType.MouseMove;
				tk.CursorName = "SelectPoint";
				tk.LayoutID = CurrentLayoutID;
				tk.Viewport = CurrentViewport;

				var e2 = tmp.Entity;
				var ent = (e2 as Entities.IDordeNoExport);
				// An entity without IDordeNoExport returns early, which skips the Invalidate at
				// the end.
				if (ent == null)
					return;

				tk.Point = ent.DordeNoBasePoint;
				// トラッカー表示
				AddTracker(tk);
			}

			// 防火区画貫通ダイアログ表示中
			var tmpFire = (sender as List<DordeNoExportDialog.DordeNoExportDataForFirePenetration>);
			if (tmpFire != null)
			{
				for (int i = 0; i < tmpFire.Count; i++)
				{
					var sptFirePenetrationData = tmpFire[i];

					TrackerHoop tkFire = new TrackerHoop();
					tkFire.ClientColorNo = SystemColorNo.BlinkWhiteMagenta; // ピンク
					tkFire.Type = TrackerType.MouseMove;
					tkFire.CursorName = "SelectPoint";
					tkFire.LayoutID = CurrentLayoutID;
					tkFire.Viewport = CurrentViewport;

					// 区画対象のトラッカー
					var e2 = sptFirePenetrationData.Entity;
					var ent = (e2 as Entities.IDordeNoExport);
					// A non-exportable entity ends the method at that item, keeping the trackers
					// already added for earlier items.
					if (ent == null)
						return;

					tkFire.Point = ent.DordeNoBasePoint;
					// トラッカー表示
					AddTracker(tkFire);

					// 区画のトラッカー
					TrackerHoop tkCrossPoint = new TrackerHoop();
					// Each item gets two trackers: pink at the entity's base point and cyan at its
					// crossing point with the fire compartment.
					tkCrossPoint.ClientColorNo = SystemColorNo.BlinkCyanWhite; // シアン
					tkCrossPoint.Type = TrackerType.MouseMove;
					tkCrossPoint.CursorName = "SelectPoint";
					tkCrossPoint.LayoutID = CurrentLayoutID;
					tkCrossPoint.Viewport = CurrentViewport;

					var e3 = sptFirePenetrationData.Firecompartment;
					tkCrossPoint.Point = sptFirePenetrationData.CrossPoint;
					// For an external compartment, the crossing point is shifted by its external
					// base point, in the same way as the pipe routes in SetMarkerData.
					if (e3.IsExternal)
					{
						// 外部CADの場合
						var externalBasePoint = e3.ExternalBasePoint;
						tkCrossPoint.Point += externalBasePoint;
					}
					// トラッカー表示
					AddTracker(tkCrossPoint);
				}
			}
			// Redraws the view so the new trackers appear.
			Invalidate();
		}

		#endregion コントロールイベント
	}
}
