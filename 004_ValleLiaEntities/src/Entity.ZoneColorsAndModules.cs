/*
 * Provides the part of Entity that builds axis-move trackers for a drawing view and works out a
 * rotate tracker's angle. It also splits clipped line segments at zone boundaries to give
 * check-mode colors and clip-mark bits, lists wiring material names, and copies aggregate, custom
 * and zone properties from another entity. Finally, it turns this entity into a module base and
 * releases it again, working through the shared moduleID and moduleData fields. The module methods
 * call Backup before changing those fields. Linkage items taken from a pipe module's name and
 * number formats are removed before moduleData is replaced and registered again after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities
{
	public abstract partial class Entity : DbEntity
	{
		/// <summary>
		/// Hands a pipe-separated info string to CreateBasicTracker under the
		/// "Cmd.Common.ModifyOnAxis" command, then sets its color, cursor, mode and tooltip. After
		/// "TrackerInfo" the string holds eight fields: name, base point, vector, layout ID,
		/// viewport ID, a literal 0, the center key and sizeCenterPoint. A null from the view check
		/// or from CreateBasicTracker is passed straight back.
		/// </summary>
		protected Tracker CreateModifyOnAxisTrackerForHanger(IDrawingSurface drawingSurface, string name, Point trackerPoint, Point basePoint, Point vector, bool visible, bool length, TrackerMode mode, Point sizeCenterPoint)
		{
			Point checkPoint = vector;
			checkPoint *= drawingSurface.TransformMatrix;

			if (checkPoint.IsNearXY())
			{
				//平面視ではZ軸は回転軸を保持しているので
				GC.KeepAlive(this);
				return null;
			}

			string keyCenter;
			// visible takes priority over length. visible=false gives "Non" whatever length is,
			// visible=true with length=true gives "StaticIsCenter", and visible=true with
			// length=false gives "Def".
			if (visible == false)
			{
				keyCenter = "Non";
			}
			else if (length == true)
			{
				keyCenter = "StaticIsCenter";
			}
			else
			{
				keyCenter = "Def";
			}

			string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|0|{5}|{6}",
			name,
			basePoint,
			vector,
			drawingSurface.LayoutID,
			drawingSurface.ViewportID,
			keyCenter,
			sizeCenterPoint);

			Tracker tracker = this.CreateBasicTracker(drawingSurface, trackerPoint, "Cmd.Common.ModifyOnAxis", trackerInfo);

			if (tracker == null)
			{
				return null;
			}

			tracker.ClientColorNo = SystemColorNo.Animal77;
			tracker.CursorName = "ModifyOnAxis";
			tracker.Mode = mode;
			string tooltip = tracker.ToolTipText;
			// The basic tracker's tooltip is used as a format template, and its {0} is filled with
			// the display name for name. A template with a higher placeholder such as {1} would
			// make string.Format throw.
			tracker.ToolTipText = string.Format(tooltip, Application.get_Names(name));

			GC.KeepAlive(this);
			return tracker;
		}
		/// <summary>
		/// Works the same way as the hanger variant, with two differences: the center key is "Non",
		/// "True" or "False", and the info string stops after that key, with no size center field.
		/// </summary>
		protected Tracker CreateModifyOnAxisTrackerForForAirConAntiSwayBracket(IDrawingSurface drawingSurface, string name, Point trackerPoint, Point basePoint, Point vector, bool visible, bool length, TrackerMode mode)
		{
			Point checkPoint = vector;
			checkPoint *= drawingSurface.TransformMatrix;

			if (checkPoint.IsNearXY())
			{
				//平面視ではZ軸は回転軸を保持しているので
				GC.KeepAlive(this);
				return null;
			}

			string keyCenter;
			if (visible == false)
			{
				keyCenter = "Non";
			}
			else if (length == true)
			{
				keyCenter = "True";
			}
			else
			{
				keyCenter = "False";
			}

			string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|0|{5}",
			name,
			basePoint,
			vector,
			drawingSurface.LayoutID,
			drawingSurface.ViewportID,
			keyCenter);

			Tracker tracker = this.CreateBasicTracker(drawingSurface, trackerPoint, "Cmd.Common.ModifyOnAxis", trackerInfo);

			if (tracker == null)
			{
				return null;
			}

			tracker.ClientColorNo = SystemColorNo.Animal77;
			tracker.CursorName = "ModifyOnAxis";
			tracker.Mode = mode;
			string tooltip = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(tooltip, Application.get_Names(name));

			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// トラッカーの角度を求める 
		/// </summary>
		/// <param name="normal">法線</param>
		/// <param name="vector">基点からトラッカーへのベクトル</param>
		/// <param name="drawingSurface">変換先の図面</param>
		/// <returns></returns>
		protected double GetRotateTrackerAngle(Point normal, Point vector, IDrawingSurface drawingSurface)
		{
			// With a null surface, both vectors are used in model coordinates without any
			// transform.
			if (drawingSurface != null)
			{
				normal *= drawingSurface.TransformMatrix;
				vector *= drawingSurface.TransformMatrix;
			}

			double ret;
			// A normal with no Z part after the transform gives its own XY angle. Otherwise the
			// angle comes from the cross product, which is perpendicular to both inputs. For
			// example, normal (0,0,1) and vector (1,0,0) give a cross of (0,1,0), so the result is
			// the XY angle of +Y.
			if (Calc.IsNearZero(normal.Z) == true)
			{
				ret = normal.AngleXY();
			}
			else
			{
				Point cross = Point.Cross(normal, vector);
				ret = cross.AngleXY();
			}

			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// Returns one color per clipped segment. In recolor mode it inserts split pieces directly
		/// into the caller's clipLineResults and keeps ret and clipMarkVisibleList parallel to it.
		/// Each mark value uses bit 1 for a start mark and bit 2 for an end mark.
		/// </summary>
		protected List<Color> GetZoneColors(
			ZoneLines zoneLines,
			ViewportClipBox.ClipLineResultList clipLineResults,
			ref List<int> clipMarkVisibleList)
		{
			ViewportClipBox.ClipLineResult resultData1 = null;
			ViewportClipBox.ClipLineResult resultData2 = null;
			ViewportClipBox.ClipLineResult resultData3 = null;
			ViewportClipBox.ClipLineResult resultData4 = null;
			ViewportClipBox.ClipLineResult resultData5 = null;
			ViewportClipBox.ClipLineResult resultData6 = null;

			// Returns before clipMarkVisibleList is replaced, so the caller's list is left as it
			// was.
			if (this.CheckMode == false)
			{
				return null;
			}

			List<Color> ret = new List<Color>();
			clipMarkVisibleList = new List<int>();

			Color col = new Color();
			bool recolor;
			// Only two cases split and recolor: zone check mode for an entity with no zone
			// property in the current category, and floor check mode. Any other case paints every
			// segment with GetDisplayCheckColor and does no splitting.
			if (CheckModeSetting.IsZoneCheckMode() == true && string.IsNullOrEmpty(this.get_ZoneProperty(CheckModeSetting.GetZoneCategory()))== true)
			{
				col = Application.SystemColors.CheckModeUnsetEntity;
				recolor = true;
			}
			else if (CheckModeSetting.IsFloorCheckMode() == true)
			{
				col = Application.SystemColors.CheckModeUnsetEntity;
				recolor = true;
			}
			else
			{
				col = this.GetDisplayCheckColor();
				recolor = false;
			}

			//クリップした結果の色とクリップマーク配列の設定
			for (int cp = 0; cp < clipLineResults.Count; cp++)
			{
				//クリップした線分の色の設定
				ret.Add(col);

				//クリップマークの設定
				//判定対象の線分は先頭と末尾をマークする
				clipMarkVisibleList.Add(3);
			}

			// i walks the segment list as it grows. Each split adds one to i, so the loop carries
			// on from the later piece, and the i++ after the zone loop moves to the next segment
			// that has not been looked at yet.
			if (recolor == true)
			{
				//領域ラインでの分割も判定する
				int i = 0;

				//クリップした結果の数だけ繰り返し
				while (i < clipLineResults.Count)
				{
					//各領域の数だけ繰り返し
					for (int j = 0; j < zoneLines.Count; j++)
					{
						// The segment is read again on every zone because a split in an earlier
						// zone may have moved i onto a new piece.
						ViewportClipBox.ClipLineResult lineData = clipLineResults[i];
						// The break below relies on zoneLines being ordered by ascending
						// DistanceS.
						double zoneStart = zoneLines[j].DistanceS;
						double zoneEnd = zoneLines[j].DistanceE;
						double lineStart = lineData.lenS;
						double lineEnd = lineData.lenE;

						//対象の領域が線分にかからない場合、これ以降も次の領域もかからない
						if (zoneStart > lineEnd)
						{
							break;
						}

						//対象の領域が線分より手前だったらスキップ
						if (zoneEnd < lineStart)
						{
							continue;
						}

						//領域の開始をまたいでいる場合と
						bool startHold = zoneLines[j].Contains(lineStart);

						//終端をまたいでいる場合は線分を分割
						bool endHold = zoneLines[j].Contains(lineEnd);

						if (startHold == true)
						{
							if (endHold == true)
							{
								//線分全体が領域に含まれる場合は領域の色を割り当てる
								ret[i] = zoneLines[j].Color;
								break;
							}

							//開始をまたいでいて、終了はまたいでいない場合
							//線分を分割して色を割り当て
							resultData1 = null;
							resultData2 = null;
							// This case has the start inside the zone and the end outside it, so
							// the split is made at the zone's end point. The inside piece is
							// inserted at i with the zone color, and the outside piece replaces
							// i+1 in the unset color.
							if (lineData.Divide(zoneLines[j].Line.E, ref resultData1, ref resultData2))
							{
								// A piece end is flagged as a zone line only when it is not near
								// either end point of the zone's Line. The same rule is used for
								// every piece below.
								if (!(resultData1.S.IsNear(zoneLines[j].Line.S) || resultData1.S.IsNear(zoneLines[j].Line.E)))
								{
									resultData1.IsZoneLineS = true;
								}
								if (!(resultData1.E.IsNear(zoneLines[j].Line.S) || resultData1.E.IsNear(zoneLines[j].Line.E)))
								{
									resultData1.IsZoneLineE = true;
								}

								clipLineResults.Insert(i, resultData1);
								ret.Insert(i, zoneLines[j].Color);

								//mark
								int bitTemp = clipMarkVisibleList[i] & 1;
								clipMarkVisibleList.Insert(i, bitTemp);
								bitTemp = clipMarkVisibleList[i + 1] & 2;
								clipMarkVisibleList[i + 1] = bitTemp;

								////追加した場合は、2番目の線分のStatus見直し
								if (!(resultData2.S.IsNear(zoneLines[j].Line.S) || resultData2.S.IsNear(zoneLines[j].Line.E)))
								{
									resultData2.IsZoneLineS = true;
								}

								if (!(resultData2.E.IsNear(zoneLines[j].Line.S) || resultData2.E.IsNear(zoneLines[j].Line.E)))
								{
									resultData2.IsZoneLineE = true;
								}

								clipLineResults[i + 1] = resultData2;

								Color color2 = Application.SystemColors.CheckModeUnsetEntity;
								ret[i + 1] = color2;

								i++;
							}
						}
						else
						{
							//開始をまたいでなくて終了はまたいでいる場合
							if (endHold == true)
							{
								resultData5 = null;
								resultData6 = null;
								// This case has the start outside the zone and the end inside it,
								// so the split is made at the zone's start point. The color stays
								// at i, and the inserted slot at i+1 is then overwritten with the
								// zone color. The result is that the outside piece keeps its
								// earlier color and the inside piece gets the zone's color.
								if (clipLineResults[i].Divide(zoneLines[j].Line.S, ref resultData5, ref resultData6))
								{
									//線分を切る
									if (!(resultData5.S.IsNear(zoneLines[j].Line.S) || resultData5.S.IsNear(zoneLines[j].Line.E)))
									{
										resultData5.IsZoneLineS = true;
									}
									if (!(resultData5.E.IsNear(zoneLines[j].Line.S) || resultData5.E.IsNear(zoneLines[j].Line.E)))
									{
										resultData5.IsZoneLineE = true;
									}

									clipLineResults.Insert(i, resultData5);
									Color color5 = Application.SystemColors.CheckModeUnsetEntity;
									ret.Insert(i + 1, color5);

									//MaRK
									int bitTemp = clipMarkVisibleList[i] & 1;
									clipMarkVisibleList.Insert(i, bitTemp);
									bitTemp = clipMarkVisibleList[i + 1] & 2;
									clipMarkVisibleList[i + 1] = bitTemp;

									////追加した場合は、2番目の線分のStatus見直し
									if (!(resultData6.S.IsNear(zoneLines[j].Line.S) || resultData6.S.IsNear(zoneLines[j].Line.E)))
									{
										resultData6.IsZoneLineS = true;
									}
									if (!(resultData6.E.IsNear(zoneLines[j].Line.S) || resultData6.E.IsNear(zoneLines[j].Line.E)))
									{
										resultData6.IsZoneLineE = true;

									}
									clipLineResults[i + 1] = resultData6;
									ret[i + 1] = zoneLines[j].Color;

									i++;
								}
								// The zone loop ends here whether or not the split succeeded.
								break;
							}

							//開始と終了にまたがれていない場合
							if (zoneLines[j].DistanceS > clipLineResults[i].lenS && zoneLines[j].DistanceS < clipLineResults[i].lenE)
							{
								//領域の開始位置が線分の途中にある場合に線分を切る
								resultData3 = null;
								resultData4 = null;
								if (clipLineResults[i].Divide(zoneLines[j].Line.S, ref resultData3, ref resultData4))
								{
									if (!(resultData3.S.IsNear(zoneLines[j].Line.S) || resultData3.S.IsNear(zoneLines[j].Line.E)))
									{
										resultData3.IsZoneLineS = true;
									}
									if (!(resultData3.E.IsNear(zoneLines[j].Line.S) || resultData3.E.IsNear(zoneLines[j].Line.E)))
									{
										resultData3.IsZoneLineE = true;
									}

									//挿入のため
									clipLineResults.Insert(i, resultData3);

									Color color3 = Application.SystemColors.CheckModeUnsetEntity;
									ret.Insert(i, color3);


									//マーク計算
									int bitTemp = clipMarkVisibleList[i] & 1;
									clipMarkVisibleList.Insert(i, bitTemp);
									bitTemp = clipMarkVisibleList[i + 1] & 2;
									clipMarkVisibleList[i + 1] = bitTemp;

									i++;
								}
								else
								{
									// If the first cut fails, the whole segment is used for the
									// cut at the zone's end.
									resultData4 = clipLineResults[i];
								}

								// resultData4 is both the object being divided and an output of
								// the call. The call runs on the segment it pointed to before the
								// call. The middle piece is inserted with the zone color, and the
								// tail keeps the color already at that slot.
								if (resultData4.Divide(zoneLines[j].Line.E, ref resultData3, ref resultData4))
								{
									if (!(resultData3.S.IsNear(zoneLines[j].Line.S) || resultData3.S.IsNear(zoneLines[j].Line.E)))
									{
										resultData3.IsZoneLineS = true;
									}

									if (!(resultData3.E.IsNear(zoneLines[j].Line.S) || resultData3.E.IsNear(zoneLines[j].Line.E)))
									{
										resultData3.IsZoneLineE = true;
									}

									clipLineResults.Insert(i, resultData3);
									ret.Insert(i, zoneLines[j].Color);

									//MaRK
									int bitTemp = clipMarkVisibleList[i] & 1;
									clipMarkVisibleList.Insert(i, bitTemp);
									bitTemp = clipMarkVisibleList[i + 1] & 2;
									clipMarkVisibleList[i + 1] = bitTemp;

									////追加した場合は、2番目の線分のStatus見直し
									if (!(resultData4.S.IsNear(zoneLines[j].Line.S) || resultData4.S.IsNear(zoneLines[j].Line.E)))
									{
										resultData4.IsZoneLineS = true;
									}

									if (!(resultData4.E.IsNear(zoneLines[j].Line.S) || resultData4.E.IsNear(zoneLines[j].Line.E)))
									{
										resultData4.IsZoneLineE = true;
									}

									clipLineResults[i + 1] = resultData4;

									i++;
								}
							}
						}
					}
					i++;
				}
			}

			//クリップした結果の数と、色の配列の長さが異なる場合
			int countClip;
			// If the three lists do not all end up the same length, null is returned instead of a
			// color list that does not line up with the segments.
			if (ret.Count != clipLineResults.Count || ret.Count != (countClip =clipMarkVisibleList.Count))
			{
				if (Application.Debug == true)
				{
					Application.MessageBox.ShowError("ゾーンによる分割で色の設定と領域の設定の数が異なる");
				}
				ret = null;
			}

			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// Use this overload when the caller does not need the clip-mark bits.
		/// </summary>
		protected List<Color> GetZoneColors(ZoneLines zoneLines, ViewportClipBox.ClipLineResultList clipLineResults)
		{
			List<int> clipMarkVisibleList2 = null;
			return GetZoneColors(zoneLines, clipLineResults, ref clipMarkVisibleList2);
		}

		/// <summary>
		/// Always returns at least one element. For a known info, it collects the non-empty names
		/// of its non-zero material IDs in order, keeping any repeats; with none, it falls back to
		/// the info's own name. An unknown ID gives a one-element placeholder.
		/// </summary>
		protected string[] GetWiringMaterials(uint articleMarkInfoID)
		{
			if (this.ArticleMarkSetting.Infos.Contains(articleMarkInfoID))
			{
				List<string> listMaterials = new List<string>();

				ArticleMarkInfo info = this.ArticleMarkSetting.Infos[articleMarkInfoID];
				List<uint> materialIDs = info.MaterialIDs;
				if (materialIDs.Count > 0)
				{
					foreach (uint materialID in materialIDs)
					{
						if (materialID != 0)
						{
							WiringMaterialInfo materialInfo = this.ArticleMarkSetting.GetWiringMaterialInfo(materialID);
							if (!string.IsNullOrEmpty(materialInfo.MaterialName))
							{
								listMaterials.Add(materialInfo.MaterialName);
							}
						}
					}
				}

				if (listMaterials.Count > 0)
				{
					string[] ret = listMaterials.ToArray();
					GC.KeepAlive(this);
					return ret;
				}
				else
				{
					string[] ret = new string[1] { info.Name };
					GC.KeepAlive(this);
					return ret;
				}
			}

			return new string[1] { "[未設定]" };
		}


		protected void CopyEntityMember(Entity entity)
		{
			// NonAggregate is copied only when this entity allows aggregation, and no Backup is
			// taken for it.
			if (this.EnableAggregate == true)
			{
				this.NonAggregate = entity.NonAggregate;
			}

			if (this.EnableCustomProperty == true && this.CustomPropertySettings != null)
			{
				// The reference comparison skips both the backup and the clone when the two
				// entities already share one instance. A null source clears this entity's value.
				if (this.customProperties != entity.customProperties)
				{
					this.Backup();

					CustomProperties s1 = entity.customProperties;
					if (s1 != null)
					{
						this.customProperties = s1.Clone();
					}
					else
					{
						this.customProperties = null;
					}
				}
			}

			if (this.EnableZoneProperty == true && this.zoneProperties != entity.zoneProperties)
			{
				this.Backup();

				ZoneProperties z1 = entity.zoneProperties;
				if (z1 != null)
				{
					this.zoneProperties = z1.Clone();
				}
				else
				{
					this.zoneProperties = null;
				}
			}
		}

		/// <summary>
		/// 指定されたデータをモジュールに変換する
		/// </summary>
		/// <param name="moduleData"></param>
		/// <param name="childEntities"></param>
		public void ConvertModule(ModuleData moduleData, DbEntities childEntities, bool editing)
		{
			// Order matters here. Any earlier module is released first, which also detaches its
			// members. The base then takes its own ID as moduleID, and ClearBadModuleData treats
			// only that state as valid. The children are tagged next, and the linkage is added
			// last, because UpdateLinkNameOfModuleData keeps links only to entities whose ModuleID
			// already equals this ID.
			this.Backup();

			if (this.IsModuleBase == true)
			{
				this.ReleaseModule();
			}

			this.moduleID = this.ID;
			this.moduleData = moduleData.Clone();

			foreach (DbEntity dbEntity in childEntities)
			{
				if (dbEntity.ID == this.ID)
				{
					continue;
				}

				Entity subEntity = dbEntity as Entity;
				if (subEntity == null)
				{
					continue;
				}

				// A child that is itself a module base is released first, so its own members are
				// detached before it joins this module.
				if (subEntity.IsModuleBase == true)
				{
					subEntity.ReleaseModule();
				}

				subEntity.ModuleID = ID;
				subEntity.EditingModule = editing;
			}

			this.AddLinkageItemOfModuleData();
		}

		/// <summary>
		/// 指定されたデータをモジュールに変換する
		/// </summary>
		/// <param name="moduleData"></param>
		/// <param name="childEntities"></param>
		public void ConvertModule(ModuleData moduleData, DbEntities childEntities)
		{
			this.ConvertModule(moduleData, childEntities, false);
		}

		/// <summary>
		/// モジュールのモジュール設定を解除する
		/// </summary>
		public void ReleaseModule()
		{
			// Does nothing when moduleData is null, even if moduleID is set.
			if (this.moduleData == null)
			{
				return;
			}

			this.Backup();

			// The linkage must be removed while moduleData still holds the formats it was
			// registered from.
			this.DeleteLinkageItemOfModuleData();

			this.moduleID = 0;
			this.moduleData = null;
			this.editingModule = false;

			// The loop compares against ID rather than moduleID because moduleID has already been
			// cleared. Every entity of type Entity in the database is scanned.
			foreach (Entity ent in this.Database.get_Entities(typeof(Entity)))
			{
				if (ent.ModuleID == this.ID)
				{
					ent.ModuleID = 0;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// モジュールの付属データを取得する
		/// </summary>
		/// <returns></returns>
		public ModuleData GetModuleData()
		{
			if (this.moduleData == null)
			{
				return null;
			}

			// Returns a clone rather than the stored instance, so the caller works on a separate
			// object.
			ModuleData ret = this.moduleData.Clone();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// モジュールの付属データを設定する
		/// </summary>
		/// <param name="moduleData"></param>
		public void SetModuleData(ModuleData moduleData)
		{
			this.Backup();

			// The old formats are unregistered before the new data is stored, and the new data's
			// formats are registered after.
			this.DeleteLinkageItemOfModuleData();

			this.moduleData = moduleData.Clone();
			this.AddLinkageItemOfModuleData();
		}

		/// <summary>
		/// 不正なモジュールデータを削除する。
		/// ここではモジュールIDがIDと異なるもののモジュールデータを破棄する。
		/// </summary>
		public void ClearBadModuleData()
		{
			// Module data on an entity whose ModuleID is not its own ID is treated as invalid. The
			// data and its linkage are dropped, but moduleID is left unchanged.
			if (this.moduleData != null && this.ModuleID != this.ID)
			{
				this.Backup();

				this.DeleteLinkageItemOfModuleData();

				this.moduleData = null;
			}
		}

		/// <summary>
		/// 指定したエンティティのモジュールデータがNull化または似ているかどうかを判別する
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public bool IsNearModuleData(Entity entity)
		{
			ModuleData myModuleData = this.moduleData;
			// Two nulls count as near and one null counts as not near. Only when both are present
			// is IsNear consulted.
			if (myModuleData == null && entity.moduleData == null)
			{
				return true;
			}
			if (myModuleData != null && entity.moduleData != null)
			{
				bool ret = myModuleData.IsNear(entity.moduleData);
				GC.KeepAlive(this);
				return ret;
			}
			else
			{
				return false;
			}
		}

		#region PrivateMethod

		/// <summary>
		/// リンク可能ならばモジュールパターンデータのリンク設定に登録する
		/// </summary>
		private void AddLinkageItemOfModuleData()
		{
			if (this.moduleData != null)
			{
				// Only pipe module data has linkage. The rewritten formats are written back into
				// the stored data so that DeleteLinkageItemOfModuleData later removes exactly the
				// strings that were registered.
				if (this.moduleData.DataType == ModuleData.DataTypes.Pipe)
				{
					PipeModuleData pipeModuleData = (PipeModuleData)this.moduleData;
					if (!string.IsNullOrEmpty(pipeModuleData.NameFormat))
					{
						string stringFormat = this.UpdateLinkNameOfModuleData(pipeModuleData.NameFormat, "Module.ModelName");
						pipeModuleData.NameFormat = stringFormat;
						this.AddLinkageItemOfStringFormat(stringFormat);
					}

					if (!string.IsNullOrEmpty(pipeModuleData.NumberFormat))
					{
						string stringFormat = this.UpdateLinkNameOfModuleData(pipeModuleData.NumberFormat, "Module.ModelNumber");
						pipeModuleData.NumberFormat = stringFormat;
						this.AddLinkageItemOfStringFormat(stringFormat);
					}
				}
			}
		}


		/// <summary>
		/// リンク可能ならばモジュールパターンデータのリンク設定から削除する
		/// </summary>
		private void DeleteLinkageItemOfModuleData()
		{
			if (this.moduleData != null)
			{
				if (this.moduleData.DataType == ModuleData.DataTypes.Pipe)
				{
					PipeModuleData pipeModuleData = (PipeModuleData)this.moduleData;
					if (!string.IsNullOrEmpty(pipeModuleData.NameFormat))
					{
						this.DeleteLinkageItemOfStringFormat(pipeModuleData.NameFormat);
					}

					if (!string.IsNullOrEmpty(pipeModuleData.NumberFormat))
					{
						this.DeleteLinkageItemOfStringFormat(pipeModuleData.NumberFormat);
					}
				}
			}
		}


		/// <summary>
		/// モジュール設備名称の文字列書式のリンク名を取得する
		/// </summary>
		/// <param name="stringFormat"></param>
		/// <param name="linkName"></param>
		/// <returns></returns>
		private string UpdateLinkNameOfModuleData(string stringFormat, string linkName)
		{
			// Splits the format into parallel prefix, number, number-format, suffix and link-name
			// collections and reads each number entry as an entity ID. A prefix that refers to a
			// member of this module is renamed to linkName plus its index, so index 2 with
			// "Module.ModelName" becomes "Module.ModelName(2)". Any other non-null prefix has its
			// prefix, number, number format and suffix set to null before the pieces are joined
			// again.
			StringCollection prefixes = new StringCollection();
			StringCollection numbers = new StringCollection();
			StringCollection suffixes;
			StringCollection numberFormats = new StringCollection();

			suffixes = new StringCollection();
			StringCollection linkNames = new StringCollection();

			StringConvert.DivStringFormat(stringFormat, prefixes, numbers, numberFormats, suffixes, linkNames);

			for (int i = 0; i < prefixes.Count; i++)
			{
				if (prefixes[i] != null)
				{
					Entity linkEntity = this.FindEntity(StringConvert.ToUInt32(numbers[i])) as Entity;
					if (linkEntity != null && linkEntity.ModuleID == this.ID)
					{
						prefixes[i] = linkName + string.Format("({0})", i);
					}
					else
					{
						prefixes[i] = null;
						numbers[i] = null;
						numberFormats[i] = null;
						suffixes[i] = null;
					}
				}
			}

			string ret = StringConvert.JoinStringFormat(prefixes, numbers, numberFormats, suffixes, linkNames);
			GC.KeepAlive(this);
			return ret;
		}

		#endregion

	}
}
