/*
 * Upgrades entities from older documents, and entities brought in by composite drawing or library
 * paste, to the current model. Each ConvertDrawing entry point either searches the whole database
 * with FindEntities or takes the newEntities passed in, then hands them to a shared worker that
 * edits, replaces or deletes entities in place. The workers move electric wire ends onto the link
 * points of their linked facilities, replace or rebuild data-link charts, retype dummy machines,
 * convert joints, add or rename parts subsets, and swap old plates for steel plates. In the
 * database path, one UInt32Dictionary is shared by the plate, bracket and support converters, and
 * ReplaceNewEntityID applies it only after all three have run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using static ValleLia.Tools.Xml;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using SpreadsheetGear;
using ValleLia.Web;
using Point = ValleLia.Math.Point;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Line = ValleLia.Math.Line;

namespace ValleLia.Commands
{
	/// <summary>
	/// コマンドクラスです。
	/// </summary>
	public abstract partial class Command
	{
		//implicit
		private void ConvertElectricWireForLinkRealScaleDesignSymbol01050100(
			DbEntities entities)
		{
			// A null or empty set skips all work, so no wire is changed.
			if (null != entities && 0 != entities.Count)
			{
				foreach (DbEntity entity in entities.Values)
				{
					// The as-cast gives null for entities that are not wires, so those are
					// skipped.
					ElectricWire electricWire = (entity as ElectricWire);
					if (null != electricWire)
					{
						// newPoint is shared by the start and end halves, and each half resets it
						// to Point.Empty before GetLinkPoint fills it by ref.
						Point newPoint;

						//始点↓
						FacilityEntity startEntity = electricWire.GetLinkageEntity(true);
						// A wire end is moved only when it is linked to an entity that is not in
						// SinglePaperMode.
						if (null != startEntity && false == startEntity.SinglePaperMode)
						{
							//接続情報から始点接続先にリンクするゲートを探す。
							LinkageItem startLinkageItem = electricWire.GetConnectLinkageItem(true);
							newPoint = Point.Empty;
							// Parameter1 of the connecting linkage item is passed to GetLinkPoint
							// as the item ID to look up among the linked entity's electric design
							// symbol primitives.
							string electricDesignSymbolItemID = startLinkageItem.Parameter1;
							// When GetLinkPoint returns false, the start point is left unchanged.
							if (true == electricWire.GetLinkPoint(
								startEntity.GetPrimitivesElectricDesignSymbol(electricWire.OwnerDrawingSurface, false),
								electricDesignSymbolItemID,
								startEntity,
								electricWire.OwnerDrawingSurface,
								ref newPoint))
							{
								// An end that is already near the link point is left alone, so its
								// vertices and article marks are not rewritten.
								if (false == electricWire.StartPoint.IsNear(newPoint))
								{
									// Article mark positions are saved before any vertex moves and
									// are applied again at the end through ReNewArticleMarkPoints.
									ElectricWire.ArticleMarkPoints backup = electricWire.BackupArticleMarkPoints();
									// With three or more points, Points[1] is moved so the first
									// segment keeps its direction but starts at newPoint, while
									// Points[1] stays on the second segment's line. For example,
									// points (0,0),(10,0),(10,10) with newPoint (0,2) give the
									// lines y=2 and x=10, so Points[1] becomes (10,2).
									if (2 < electricWire.Points.Count)
									{
										//2点目の線分と指定点

										Point ptS = electricWire.StartPoint;
										// This is the direction of the first segment, used for the
										// line through newPoint.
										Point line1VectorUnit = (electricWire.Points[1] - ptS).UnitVector();
										Point ptN1 = electricWire.Points[1];
										// This is the direction of the second segment, used for
										// the line through Points[2].
										Point line2VectorUnit = (electricWire.Points[2] - ptN1).UnitVector();

										Point crossPoint = new Point();
										// Points[2] and Points[2] plus the unit vector define the
										// second segment's line.
										Point ptN1N = electricWire.Points[2] + line2VectorUnit;
										Point ptN1p = electricWire.Points[2];
										Point ptSp = newPoint + line1VectorUnit;
										// The intersection is taken in XY. When it fails,
										// Points[1] is not moved, but the start still moves below.
										if (true == Line.GetCrossPointXY(newPoint, ptSp, ptN1p, ptN1N, ref crossPoint))
										{
											//始点は恒久延長するので、Z情報は必要無い。
											crossPoint.Z = electricWire.StartPoint.Z;

											// Points[1] is assigned through the indexer; its Z is
											// taken from the start point.
											electricWire.Points[1] = crossPoint;
										}
									}
									else if (2 == electricWire.Points.Count)
									{
										// A two-point wire is shifted as a whole. The line through
										// newPoint parallel to the segment meets the line through
										// EndPoint in the direction of the start's move, so the
										// end moves by the same offset. For example, (0,0)-(10,0)
										// with newPoint (0,2) gives the end (10,2).
										Point ptS = electricWire.StartPoint;
										Point line1VectorUnit = (electricWire.EndPoint - ptS).UnitVector();
										Point ptN1 = electricWire.StartPoint;
										Point line2VectorUnit = (newPoint - ptN1).UnitVector();

										Point crossPoint = new Point();
										Point ptN1N = electricWire.EndPoint + line2VectorUnit;
										Point ptN1p = electricWire.EndPoint;
										Point ptSp = newPoint + line1VectorUnit;
										if (true == Line.GetCrossPointXY(newPoint, ptSp, ptN1p, ptN1N, ref crossPoint))
										{
											//最終点は恒久延長するので、Z情報は必要無い。
											crossPoint.Z = electricWire.StartPoint.Z;

											// The new end takes the start's Z, not the old end's
											// Z.
											electricWire.EndPoint = crossPoint;
										}
									}
									// Only X and Y are taken from newPoint, in two assignments;
									// the start's existing Z is kept.
									electricWire.StartPoint = new Point(newPoint.X, electricWire.StartPoint.Y, electricWire.StartPoint.Z);
									electricWire.StartPoint = new Point(electricWire.StartPoint.X, newPoint.Y, electricWire.StartPoint.Z);

									// This runs after every vertex change, so the marks are placed
									// against the final geometry.
									electricWire.ReNewArticleMarkPoints(backup);
								}
							}
						}

						//終点↓
						FacilityEntity endEntity = electricWire.GetLinkageEntity(false);
						// The end half mirrors the start half, using the linkage on the end side.
						if (null != endEntity && false == endEntity.SinglePaperMode)
						{
							LinkageItem endLinkageItem = electricWire.GetConnectLinkageItem(false);
							newPoint = Point.Empty;
							string electricDesignSymbolItemID = endLinkageItem.Parameter1;
							if (true == electricWire.GetLinkPoint(
								endEntity.GetPrimitivesElectricDesignSymbol(electricWire.OwnerDrawingSurface, false),
								electricDesignSymbolItemID,
								endEntity,
								electricWire.OwnerDrawingSurface,
								ref newPoint))
							{
								if (false == electricWire.EndPoint.IsNear(newPoint))
								{
									ElectricWire.ArticleMarkPoints backup = electricWire.BackupArticleMarkPoints();
									// With three or more points, the next-to-last vertex (Count-2)
									// moves to the intersection of a line through newPoint
									// parallel to the last segment and the line of the segment
									// before it. For example, (0,10),(0,0),(10,0) with newPoint
									// (10,3) moves Points[1] to (0,3).
									if (2 < electricWire.Points.Count)
									{
										//最終の線分と指定点
										int index1 = electricWire.Points.Count - 3;//最終点-2番号
										Point pt01 = electricWire.Points[index1];
										int index2 = electricWire.Points.Count - 2;//最終点-1番号
										// This is the direction from Count-3 to Count-2, the
										// segment before the last.
										Point line1VectorUnit = (electricWire.Points[index2] - pt01).UnitVector();

										int index3 = electricWire.Points.Count - 2;//最終点-1
										Point pt02 = electricWire.Points[index3];
										// This is the direction of the last segment, used for the
										// line through newPoint.
										Point line2VectorUnit = (electricWire.EndPoint - pt02).UnitVector();

										Point crossPoint = new Point();
										int index4 = electricWire.Points.Count - 3;//最終点-2番号
										Point ptN1N = electricWire.Points[index4] + line1VectorUnit;
										int index5 = electricWire.Points.Count - 3;//最終点-2番号
										Point ptN1p = electricWire.Points[index5];
										Point ptSp = newPoint + line2VectorUnit;
										// When the intersection fails, Points[Count-2] stays put,
										// but EndPoint still moves below.
										if (true == Line.GetCrossPointXY(newPoint, ptSp, ptN1p, ptN1N, ref crossPoint))
										{
											//終点は恒久延長するので、Z情報は必要無い。
											crossPoint.Z = electricWire.EndPoint.Z;

											int index6 = electricWire.Points.Count - 2;//最終点-1番号
											electricWire.Points[index6] = crossPoint;
										}
									}
									else if (2 == electricWire.Points.Count)
									{
										// A two-point wire is shifted as a whole by the end's
										// offset. For example, (0,0)-(10,0) with newPoint (10,2)
										// moves the start to (0,2).
										Point ptS = electricWire.StartPoint;
										Point line1VectorUnit = (electricWire.EndPoint - ptS).UnitVector();
										Point ptN1 = electricWire.EndPoint;
										Point line2VectorUnit = (newPoint - ptN1).UnitVector();

										Point crossPoint = new Point();
										Point ptN1N = electricWire.StartPoint + line2VectorUnit;
										Point ptN1p = electricWire.StartPoint;
										Point ptSp = newPoint + line1VectorUnit;
										if (true == Line.GetCrossPointXY(newPoint, ptSp, ptN1p, ptN1N, ref crossPoint))
										{
											//始点は恒久延長するので、Z情報は必要無い。
											crossPoint.Z = electricWire.EndPoint.Z;

											electricWire.StartPoint = crossPoint;
										}
									}
									// Only X and Y are taken from newPoint, and the end's Z is
									// kept.
									electricWire.EndPoint = new Point(newPoint.X, electricWire.EndPoint.Y, electricWire.EndPoint.Z);
									electricWire.EndPoint = new Point(electricWire.EndPoint.X, newPoint.Y, electricWire.EndPoint.Z);

									electricWire.ReNewArticleMarkPoints(backup);
								}
							}
						}
					}
				}
			}

			// GC.KeepAlive(this) keeps this command reachable until the conversion has finished;
			// the same call closes the other workers.
			GC.KeepAlive(this);
		}

		//implicit
		private void ConvertDrawing06000001ForDatabaseConvert()
		{
			//v3.11.0.0以前の文書で、データリンクチャートで図面記号を参照している場合、
			//v6.0で、参照図面記号情報が更新出来ないので、
			//データリンクチャートを削除し、遊び部品に変換する。
			ConvertDataLinkChartWithElBoard06000001(
				this.FindEntities(typeof(Chart)));

			GC.KeepAlive(this);
		}

		//implicit
		private void ConvertDrawing06000001ForCompositeDrawing(DbEntities newEntities)
		{
			//v3.11.0.0以前の文書で、データリンクチャートで図面記号を参照している場合、
			//v6.0で、参照図面記号情報が更新出来ないので、
			//データリンクチャートを削除し、遊び部品に変換する。
			ConvertDataLinkChartWithElBoard06000001(newEntities);
		}

		/// <summary>
		/// Only charts that have a workbook and an ElBoardLink without HasSettingFrom2020 are
		/// replaced. A chart missing any link in the DataLinkSetting, ExcelSetting and ElBoardLink
		/// chain is left as it is.
		/// </summary>
		private void ConvertDataLinkChartWithElBoard06000001(DbEntities entities)
		{
			if (null != entities)
			{
				foreach (DbEntity entity in entities.Values)
				{
					Chart chart = entity as Chart;
					if (null != chart && true == chart.HaveWorkBook())
					{
						ChartForm chartForm = chart.ChartForm;
						// The && chain checks each level for null before it reads the next one.
						if (null != chartForm.DataLinkSetting && null != chartForm.DataLinkSetting.ExcelSetting
							 && null != chartForm.DataLinkSetting.ExcelSetting.ElBoardLink
							 && false == chartForm.DataLinkSetting.ExcelSetting.ElBoardLink.HasSettingFrom2020())
						{
							List<DbEntities> convertEntitiesList = new List<DbEntities>();
							// ConvertToChartEntity fills the list with entity sets. Each non-null
							// set is grouped, and then the source chart is deleted.
							chart.ConvertToChartEntity(convertEntitiesList);
							foreach (DbEntities convertEntities in convertEntitiesList)
							{
								if (null != convertEntities)
								{
									Grouping(convertEntities);
								}
							}
							chart.Delete();
						}
					}
				}
				// This call runs only when entities is not null.
				GC.KeepAlive(this);
			}
		}

		//implicit
		private void ConvertDrawing06000004ForDatabaseConvert()
		{
			//v6.0.0.0以前の文書で、旧データリンクチャートが存在する場合、
			//データリンクチャートのインスタンスを再構築する。
			RecoverLinkagesInDataLinkChart06000004(this.FindEntities(typeof(Chart)));

			GC.KeepAlive(this);
		}

		//implicit
		private void ConvertDrawing06000004ForCompositeDrawing(DbEntities newEntities)
		{
			//v6.0.0.0以前の文書で、旧データリンクチャートが存在する場合、
			//データリンクチャートのインスタンスを再構築する。
			RecoverLinkagesInDataLinkChart06000004(newEntities);
		}

		/// <summary>
		/// Matching charts are collected first and then passed together to RebuildDataLinkCharts
		/// with false.
		/// </summary>
		private void RecoverLinkagesInDataLinkChart06000004(DbEntities entities)
		{
			if (null != entities)
			{
				//変換対象を探す
				List<Chart> convertList = new List<Chart>();
				foreach (DbEntity entity in entities.Values)
				{
					Chart chart = entity as Chart;
					// A chart qualifies only when it has a workbook and CountLinkageItem returns
					// zero or less.
					if (null != chart && true == chart.HaveWorkBook() && 0 >= chart.CountLinkageItem())
					{
						ChartForm chartForm = chart.ChartForm;
						// This is the reverse of the chart test in
						// ConvertDataLinkChartWithElBoard06000001: here any null in the setting
						// chain makes the chart a candidate.
						if (null == chartForm.DataLinkSetting || null == chartForm.DataLinkSetting.ExcelSetting
							 || null == chartForm.DataLinkSetting.ExcelSetting.ElBoardLink)
						{
							convertList.Add(chart);
						}
					}
				}

				// RebuildDataLinkCharts is not called when no chart qualified.
				if (0 < convertList.Count)
				{
					//変換対象のインスタンスを再構築する。
					RebuildDataLinkCharts(convertList, false);
				}
			}
		}

		//implicit
		private void ConvertDrawing06000005ForDatabaseConvert()
		{
			//AggregateGroupKeyが"Dummy"のダミー機器の種別を変更し、
			//AggregateGroupKeyを空にする。
			ConvertForReviseEmptyAggregateElectricDesignSymbol06000005(
				this.FindEntities(typeof(Machine)));

			GC.KeepAlive(this);
		}

		private void ConvertDrawing06000005ForCompositeDrawing(DbEntities newEntities)
		{
			//AggregateGroupKeyが"Dummy"のダミー機器の種別を変更し、
			//AggregateGroupKeyを空にする。
			ConvertForReviseEmptyAggregateElectricDesignSymbol06000005(newEntities);
		}

		/// <summary>
		/// Any FacilityEntity for which IsDummy is true and whose AggregateGroupKey equals the
		/// literal "Dummy" gets EntityTypeName "Facility.Machine.Dummy" and an AggregateGroupKey
		/// property set to the empty string.
		/// </summary>
		private void ConvertForReviseEmptyAggregateElectricDesignSymbol06000005(DbEntities entities)
		{
			if (null != entities)
			{
				List<FacilityEntity> emptyMachineList = new List<FacilityEntity>();
				foreach (DbEntity entity in entities.Values)
				{
					// The cast is to FacilityEntity, so in the composite path any facility entity
					// in the set is checked, not only Machine.
					FacilityEntity machine = entity as FacilityEntity;
					if (null != machine && true == machine.IsDummy())
					{
						//集合電気記号を更新
						string empty = "Dummy";
						// The local named empty holds "Dummy", so only that exact key matches.
						if (empty == machine.AggregateGroupKey)
						{
							machine.EntityTypeName = "Facility.Machine.Dummy";
							machine.SetPropertyValue("AggregateGroupKey", "ElectricalAppliances", "", PartsDataTypes.ReadWrite);
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		//implicit
		private void ConvertDrawing06000008ForDatabaseConvert(string language)
		{
			// Joints are converted for every language. The article mark setting is converted only
			// when language is "JP".
			Convert06000008(this.FindEntities(typeof(Joint)));

			if ("JP" == language)
			{
				ValleLia.Entities.Facility.ArticleMarkSetting setting = (ValleLia.Entities.Facility.ArticleMarkSetting)FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting));
				if (null != setting)
				{
					// The setting is read with Get, converted, and written back with Set.
					ValleLia.Tools.ArticleMarkSetting info = setting.Get();
					info.Convert06000008();
					setting.Set(info);
				}
			}

			GC.KeepAlive(this);
		}

		//implicit
		private void ConvertDrawing06000008ForCompositeDrawing(DbEntities newEntities)
		{
			Convert06000008(newEntities);
		}

		private void Convert06000008(DbEntities entities)
		{
			if (null != entities)
			{
				// GetContainerEntities groups the given entities by container ID.
				Dictionary<uint, DbEntities> containeredEntities = Container.GetContainerEntities(entities);

				foreach (uint containerID in containeredEntities.Keys)
				{
					// When the ID resolves to a Container in this database, the container rebuilds
					// the whole group by route. Otherwise each Joint in the group is converted on
					// its own.
					Container container = FindEntity(containerID) as Container;
					if (null != container)
					{
						//新規の電線管ルートで変換用の処理
						container.JointChangeByRouteReMakeConvertContainer(containeredEntities[containerID]);
					}
					else
					{
						//単純な注記意匠を変更する。
						foreach (DbEntity entity in containeredEntities[containerID].Values)
						{
							Joint joint = entity as Joint;
							if (null != joint)
							{
								joint.Convert06000008();
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		//implicit
		private void ConvertDrawing06000100ForDatabaseConvert(
			DatabaseConvertOpenMode openMode, ref string convertMessage)
		{
			// The plate, bracket and support converters fill this dictionary; the plate converter
			// stores new ID to old ID.
			UInt32Dictionary replacements = new UInt32Dictionary();
			this.ConvertInsertEntity06000100(this.FindEntities(typeof(Insert)));
			this.ConvertPlateEntity06000100(this.FindEntities(typeof(Plate)), replacements);
			this.ConvertBracketEntity06000100(this.FindEntities(typeof(Bracket)), replacements);
			// Support conversion is given every entity, not a set filtered by type.
			this.ConvertSupportEntity06000100(this.FindEntities(), replacements);
			this.CreateSupportLayer060001000();
			// A message line is added only when some IDs were replaced and the document is opened
			// as New. The newline keeps it apart from any earlier message text.
			if (0 < replacements.Count && Command.DatabaseConvertOpenMode.New == openMode)
			{
				if (false == string.IsNullOrEmpty(convertMessage))
				{
					convertMessage += "\n";
				}
				convertMessage += "・プレート、ボルト穴、配管架台、支持金物";
			}
			// The collected replacements are applied once, after all three converters that fill
			// them have run.
			this.database.ReplaceNewEntityID(replacements);
			this.database.ResetTemporary = true;
			// Charts are converted after the ID replacement has been applied.
			this.ConvertDataLinkChartWithSupport06000100(this.FindEntities(typeof(Chart)));
			this.AddWiringUnitWeight06000100();
		}

		//implicit
		private void ConvertDrawing06000100ForCompositeDrawing(DbEntities newEntities)
		{
			// Null is passed instead of a replacement dictionary, so the plate converter keeps its
			// pairs in a local list. This path also skips the layer creation, the message,
			// ReplaceNewEntityID and the wiring weight step.
			this.ConvertInsertEntity06000100(newEntities);
			this.ConvertPlateEntity06000100(newEntities, null);
			this.ConvertBracketEntity06000100(newEntities, null);
			this.ConvertSupportEntity06000100(newEntities, null);
			this.ConvertDataLinkChartWithSupport06000100(newEntities);
		}

		//implicit
		private void ConvertDrawing06000100ForLibraryPaste(DbEntities newEntities)
		{
			// A library paste runs the same sequence as a composite drawing.
			this.ConvertInsertEntity06000100(newEntities);
			this.ConvertPlateEntity06000100(newEntities, null);
			this.ConvertBracketEntity06000100(newEntities, null);
			this.ConvertSupportEntity06000100(newEntities, null);
			this.ConvertDataLinkChartWithSupport06000100(newEntities);
		}

		//implicit
		private void ConvertDrawing06000104ForDatabaseConvert(string language)
		{
			// The article mark setting is converted only for "JP" documents.
			if ("JP" == language)
			{
				ValleLia.Entities.Facility.ArticleMarkSetting setting = (ValleLia.Entities.Facility.ArticleMarkSetting)FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting));
				if (null != setting)
				{
					ValleLia.Tools.ArticleMarkSetting info = setting.Get();
					info.Convert06000104();
					setting.Set(info);
				}
			}

			GC.KeepAlive(this);
		}

		//implicit
		private void ConvertDrawing06000107ForDatabaseConvert()
		{
			Convert06000107();
		}

		/// <summary>
		/// Entry 0 of the name list is used to look up the joining-method info. Entries 1 and later
		/// are old names that are compared with each PartsSubSet.
		/// </summary>
		private void Convert06000107()
		{
			//名称変更前の施行管名リスト作成
			PartsSubSetCreateItem partsSubSetInfos = new PartsSubSetCreateItem();
			string fileName = "PartsSubSetInfos.dat";
			partsSubSetInfos.Load(Application.Directories.DefaultLocalDataFiles + fileName);

			List<string> oldSubSetNameList = partsSubSetInfos.GetTuscalJointPathAndSubSetNames();
			PartsSubSetPipeJoiningMethodInfo info = partsSubSetInfos.GetPartsSubSetPipeJoiningMethod(oldSubSetNameList[0]);
			// When no info is found, no subset is changed.
			if (null == info)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (DbEntity entity in FindEntities(typeof(PartsSubSet)))
			{
				PartsSubSet partsSubSet = entity as PartsSubSet;
				if (null == partsSubSet)
				{
					continue;
				}
				// The loop starts at 1 because entry 0 is used only for the info lookup. break
				// stops after the first matching name.
				for (int i = 1; i < oldSubSetNameList.Count; i++)
				{
					if (oldSubSetNameList[i] == partsSubSet.Name)
					{
						partsSubSet.EntityConvert06000107(info);
						break;
					}
				}
			}

			GC.KeepAlive(this);
		}

		//implicit
		private void Convert06000100(SettingsProvider documentSettings)
		{
			// Each key is the subset to add, and its value is the existing name after which it is
			// placed in the order.
			Dictionary<string, string> convertSubSetNames = new Dictionary<string, string>();
			convertSubSetNames["断熱ドレンパイプ＋断熱ドレン継手"] = "ACドレンパイプ+ACドレン継手";

			//現在使用しているPartsSubSetの名称取得
			StringCollection currentSubSetNames = new StringCollection();
			// Names of existing subsets are collected without duplicates so that name clashes can
			// be found.
			foreach (DbEntity entity in this.FindEntities(typeof(PartsSubSet)))
			{
				PartsSubSet subset = entity as PartsSubSet;
				if (null == subset)
				{
					continue;
				}
				if (false == currentSubSetNames.Contains(subset.Name))
				{
					currentSubSetNames.Add(subset.Name);
				}
			}

			PartsSubSetCreateItem partsSubSetInfo = new PartsSubSetCreateItem();
			string fileName = "PartsSubSetInfos.dat";
			partsSubSetInfo.Load(Application.Directories.DefaultLocalDataFiles + fileName);
			PartsSubSetOrder subSetOrder = new PartsSubSetOrder();
			subSetOrder.Load(documentSettings);

			foreach (string subSetName in convertSubSetNames.Keys)
			{
				// A subset is created only when the data file defines it.
				if (true == partsSubSetInfo.PartsSubSetInfos.Infos.ContainsKey(subSetName))
				{
					PartsSubSet partsSubset = (PartsSubSet)this.CreateEntity(typeof(PartsSubSet));
					partsSubset.SetPartsSubSetInfo(partsSubSetInfo.PartsSubSetInfos.Infos[subSetName]);
					string name = partsSubset.Name;
					int sequenceNumber = 2;
					// A clashing name gets a suffix starting at (2). Each try appends the suffix
					// to the base name again. For example, with "X" and "X(2)" already taken, the
					// name becomes "X(3)".
					if (true == currentSubSetNames.Contains(name))
					{
						while (true == currentSubSetNames.Contains(name))
						{
							string end = ")";
							string start = "(";
							name = partsSubset.Name + start + sequenceNumber + end;
							sequenceNumber++;
						}
					}
					partsSubset.Name = name;

					// The new name goes right after the mapped name, or at the end of the order
					// when that name is absent.
					int index = subSetOrder.IndexOf(convertSubSetNames[subSetName]);
					if (-1 != index)
					{
						subSetOrder.Insert(index + 1, partsSubset.Name);
					}
					else
					{
						subSetOrder.Add(partsSubset.Name);
					}
				}
			}
			// The updated order is saved back to the document settings.
			subSetOrder.Save(documentSettings);

			GC.KeepAlive(this);
		}

		//implicit
		private void ConvertInsertEntity06000100(DbEntities entities)
		{
			// Only M10, M12 and M16 inserts are remapped, to Cross4, Cross1 and Cross5 with the
			// matching rectangle sizes; any other insert is left unchanged.
			if (null != entities)
			{
				foreach (DbEntity entity in entities.Values)
				{
					Insert insert = entity as Insert;
					if (null != insert)
					{
						string m10 = "M10";
						if (m10 == insert.PartsItemID)
						{
							// PartsID is read, its ItemID is changed, and it is assigned back
							// through the property.
							PartsID boltHoleID = insert.PartsID;
							boltHoleID.ItemID = "Cross4";
							insert.PartsID = boltHoleID;
							insert.InsertSize = IInsert.InsertSizes.Rectangle10;
						}
						else
						{
							string m12 = "M12";
							if (m12 == insert.PartsItemID)
							{
								PartsID boltHoleID = insert.PartsID;
								boltHoleID.ItemID = "Cross1";
								insert.PartsID = boltHoleID;
								insert.InsertSize = IInsert.InsertSizes.Rectangle12;
							}
							else
							{
								string m16 = "M16";
								if (m16 == insert.PartsItemID)
								{
									PartsID boltHoleID = insert.PartsID;
									boltHoleID.ItemID = "Cross5";
									insert.PartsID = boltHoleID;
									insert.InsertSize = IInsert.InsertSizes.Rectangle16;
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		//implicit
		private void ConvertPlateEntity06000100(DbEntities entities, UInt32Dictionary replaceIDs)
		{
			// Each Plate is replaced. A private-viewport plate becomes general entities built from
			// its shaded primitives; any other plate becomes a SteelPlate. The old plate is then
			// deleted.
			if (null != entities)
			{
				// This local list stores pairs as old ID then new ID. It is later applied to
				// viewport masks and interference excludes.
				UInt32PairList replacementIDs = new UInt32PairList();

				// The new entities are added to the caller's set at the end, so later converters
				// that get the same set also see them.
				DbEntities newPlates = new DbEntities();
				foreach (DbEntity entity in entities.Values)
				{
					Plate oldPlate = entity as Plate;
					if (null != oldPlate)
					{
						// This branch runs when IsPrivateViewport is true.
						if (false != oldPlate.IsPrivateViewport)
						{
							PrimitiveList primitives1 =
								oldPlate.GetPrimitives(new ShadingDrawingSurface());
							DbEntities newProtheses = this.PlateAndBracketToGeneral06000100(oldPlate, primitives1);

							// Every generated entity is paired with the old ID, so one old ID can
							// map to several new IDs.
							foreach (DbEntity prosthesis in newProtheses)
							{
								replacementIDs.Add(entity.ID, prosthesis.ID);
							}

							// The plate is deleted only after its ID has been recorded.
							oldPlate.Delete();
							newPlates.Add(newProtheses);
						}
						else
						{
							//初期ID
							PartsID newModelID;
							// The model is chosen by plate type: Gusset, RectifyingFlux, or any
							// other type.
							if (Plate.PlateType.Gusset == oldPlate.Type)
							{
								newModelID = new PartsID("GUID\\2-03-13-02-001\\100\\ガセットプレート");
							}
							else if (Plate.PlateType.RectifyingFlux == oldPlate.Type)
							{
								newModelID = new PartsID(@"GUID\2-03-13-02-002\100\リブプレート(四角)");
							}
							else
							{
								newModelID = new PartsID(@"GUID\2-03-13-02-003\100\リブプレート(三角)");
							}
							//ユーザーの言語に変更。
							//画面表示で使用する言語設定名を使用する。
							newModelID = newModelID.GetPartsIDByLanguage(PartsID.GetDefinLanguage());
							PartsItem newModelItem = this.database.CachePartsSheets.GetPartsItem(newModelID);

							PartsFolder partsFolder = newModelItem.ParentFolder;
							// The steel plate class is created from the parts folder's DLL and
							// class names.
							SteelPlate newSteelPlate = this.CreateEntity(
								partsFolder.DllName, partsFolder.ClassName) as SteelPlate;

							// Copy runs first, and the assignments below then set type, parts ID,
							// placement, pen, paint and sizes from the old plate.
							newSteelPlate.Copy(oldPlate);

							newSteelPlate.EntityTypeName = newModelItem.ParentFolder.EntityTypeName;
							newSteelPlate.SetPartsID(newModelItem.PartsID, newModelItem.SheetRevisionID);
							newSteelPlate.NonAggregate = oldPlate.NonAggregate;

							PartsAlignmentInfo partsAlignmentInfo = new PartsAlignmentInfo();
							// The alignment is anchored at RightTopPointOfLower with the old
							// plate's Vector and Normal, at scale 1.0.
							Point pos = oldPlate.RightTopPointOfLower;
							partsAlignmentInfo.Point = pos;
							Point vector = oldPlate.Vector;
							partsAlignmentInfo.Vector = vector;
							Point normal = oldPlate.Normal;
							partsAlignmentInfo.Normal = normal;
							partsAlignmentInfo.Scale = 1.0;
							newSteelPlate.PartsAlignmentInfo = partsAlignmentInfo;
							newSteelPlate.Single = false;

							newSteelPlate.LayerID = oldPlate.LayerID;
							newSteelPlate.PenColor = oldPlate.PenColor;
							newSteelPlate.PenWidth = oldPlate.PenWidth;
							newSteelPlate.PenPattern = oldPlate.PenPattern;
							newSteelPlate.HatchStyle = oldPlate.HatchStyle;
							newSteelPlate.Paint = oldPlate.Paint;
							newSteelPlate.CGColor = oldPlate.CGColor;
							newSteelPlate.BaseFloorName = oldPlate.BaseFloorName;
							newSteelPlate.Width1 = oldPlate.Width1;
							newSteelPlate.Width2 = oldPlate.Width2;
							newSteelPlate.Height1 = oldPlate.Height1;
							newSteelPlate.Height2 = oldPlate.Height2;
							newSteelPlate.Thickness = oldPlate.Thickness;

							// This is called while both the old and the new plate still exist,
							// before oldPlate.Delete.
							this.ReplacementLinkingEntities06000100(oldPlate, newSteelPlate);

							// With a shared dictionary the entry is keyed by the new ID; otherwise
							// the local list stores the old ID first.
							if (null != replaceIDs)
							{
								replaceIDs[newSteelPlate.ID] = oldPlate.ID;
							}
							else
							{
								replacementIDs.Add(oldPlate.ID, newSteelPlate.ID);
							}

							oldPlate.Delete();
							newPlates.Add(newSteelPlate);
						}
					}
				}

				// In the database path, only private-viewport pairs reach the local list, because
				// steel-plate pairs go into replaceIDs.
				if (0 < newPlates.Count)
				{
					this.ConvertViewportEntityMask(replacementIDs);
					// Interference excludes are searched across the whole database, not only the
					// given set.
					DbEntities entities1 = this.FindEntities(typeof(InterferenceExclude));
					this.ConvertInterferenceExclude(replacementIDs, entities1, false);

					entities.Add(newPlates);
				}

				GC.KeepAlive(this);
			}
		}
	}
}
