/*
 * Computes the check results that the parts search panel shows for a drawing, in one of two modes
 * the panel selects: beam penetration checks for sleeves through beams, and fire compartment
 * penetration checks for facility entities. Recalculate takes the panel's search items and edits
 * that list in place. Each valid item receives rubber-band measures, route information texts, an
 * NG flag and a confirmed flag; items whose entities cannot be found are removed, and the list is
 * handed back to the panel. In the sleeve path, a beam's base box is split at its pillars, and the
 * beams, penetration areas and sleeves in each piece are measured and judged against the panel's
 * beam penetration area setting. In the fire path, the structure at the crossing point is resolved
 * from the host and external reference databases, penetration settings are looked up, and length,
 * material, damper and fire compartment parts are checked. The document and database passed to the
 * constructor serve every lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Entities.General.PolygonMesh;

namespace ValleLia
{
	/// <summary>パーツ検索パネルのデータベースのラッパー</summary>
	public class PartsSearchPanelDatabase : ValleLia.Drawing.PartsSearchPanelDatabase
	{
		#region メンバー変数

		/// <summary>図面</summary>
		private ValleLia.Drawing.Document document;

		/// <summary>データベース</summary>
		private Database database;

		#endregion

		#region Constructors

		/// <summary>コンストラクタ</summary>
		/// <param name="document">図面</param>
		/// <param name="database">データベース</param>
		public PartsSearchPanelDatabase(ValleLia.Drawing.Document document, Database database)
		{
			this.document = document;
			this.database = database;
		}

		#endregion

		#region	Public メソッド

		/// <summary>
		/// 部品一覧を再計算する
		/// </summary>
		public override void Recalculate()
		{
			// The same list object is filled below and passed back to the panel, so removals made
			// by the setters are what the panel receives.
			List<PartsSearchPanel.SearchItem> list = this.document.PartsSearchPanel.GetSearchItems(true);
			// The mode decides which setter runs; each setter casts items with as, so items of the
			// other kind are neither changed nor removed.
			if (this.document.PartsSearchPanel.SleeveCheckMode)
			{
				this.SetSleeveCheckRubberCreateItems(list);
				this.document.PartsSearchPanel.SetListSearchItemOfSleeveChecks(list);
			}
			else
			{
				this.SetFireCompartmentCheckRubberCreateItems(list);
				this.document.PartsSearchPanel.SetListSearchItemOfFireCompartmentChecks(list);
			}
			// GC.KeepAlive(this) keeps this wrapper reachable until that point; most methods here
			// end their return paths with the same call.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定した配置情報の図面情報を含めて、UNDOが取得する図面情報を取得する
		/// </summary>
		/// <param name="ids">配置情報</param>
		/// <returns>UNDOが取得する図面情報を含める場合は true 、含めない場合は false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IncludingDocumentSettingsEntity(UInt32Collection ids)
		{
			// Returns false when the database has no document settings entity; otherwise the
			// result is true only when that entity's ID is one of the given IDs.
			DbEntity entity = this.database.FindDocumentSettingsEntity();
			if (entity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			bool ret = ids.Contains(entity.ID);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>構造物の貫通部検討確認済みファイルからスリーブ情報を取得する</summary>
		/// <param name="idKey">スリーブの実体ID</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool InIdleByExternalBeamComfirmed(EntityKey idKey)
		{
			// Reads the beam-confirmed flag for the key from the database's document settings; the
			// sleeve path uses the same lookup for target entities whose external ID is nonzero.
			bool isComfirmed = DocumentSettings.IsBeamComfirmed(this.database.DocumentSettings, idKey);
			GC.KeepAlive(this);
			return isComfirmed;
		}

		/// <summary>防火区画用貫通部検討確認済みファイルから防火区画情報を取得する</summary>
		/// <param name="idKey">スリーブの実体ID</param>
		/// <param name="idKey2">防火区画の実体ID</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool InIdleByExternalFirePenetrationComfirmed(EntityKey idKey, EntityKey idKey2)
		{
			// Like the beam lookup, but keyed by the pair of sleeve and fire compartment keys, so
			// one sleeve can be confirmed for one compartment and not another.
			bool isComfirmed = DocumentSettings.IsFirePenetrationComfirmed(this.database.DocumentSettings, idKey, idKey2);
			GC.KeepAlive(this);
			return isComfirmed;
		}

		#endregion

		#region Private メソッド

		/// <summary>貫通部用の図形を更新する</summary>
		/// <param name="items">検索項目のリスト</param>
		private void SetSleeveCheckRubberCreateItems(List<PartsSearchPanel.SearchItem> items)
		{
			// Nothing is computed without the panel's beam penetration area setting, because the
			// sleeve diameter and spacing limits are read from it; with a null list or no setting,
			// the items are left as they are.
			if (items != null && document.PartsSearchPanel.BeamPenetrationAreaSetting != null)
			{
				for (int i = 0; i < items.Count; ++i)
				{
					// Only sleeve-check items flagged IsCreate are rebuilt; other items stay in
					// the list untouched.
					PartsSearchPanel.SearchItemOfSleeveCheck item = items[i] as PartsSearchPanel.SearchItemOfSleeveCheck;
					if (item != null && item.IsCreate)
					{
						// The target is looked up by the item's external ID and ID; when it is
						// missing, not an IBeamPenetrationAreaTarget, or not flagged as a target,
						// the item is removed further down.
						DbEntity targetEntity = database.FindEntity(item.ExternalID, item.ID);
						IBeamPenetrationAreaTarget bp = targetEntity as IBeamPenetrationAreaTarget;
						if (bp != null && bp.IsBeamPenetrationAreaTarget)
						{
							// Old texts and measures are cleared first because everything below
							// only adds to them.
							item.ClearRubberRouteInfomationTexts();
							item.ClearRubberMeasures();
							Box baseBox = bp.GetBeamPenetrationAreaBaseBox();

							// Fixes which way the box's Vector runs, based on YVector. If YVector
							// points along (-1,-1,0), Vector is reversed; if it points along
							// (1,1,0), Vector is kept; otherwise Vector is reversed when YVector
							// has a negative component along (-1,1,0). For example, YVector
							// (0,1,0) gives a component of 1 and keeps Vector, while YVector
							// (1,0,0) gives -1 and reverses it.
							Point reverseDirection = new Point(-1, -1, 0);
							if (reverseDirection.IsSameDirection(baseBox.YVector))
							{
								baseBox.Vector = -baseBox.Vector;
							}
							else if (!reverseDirection.IsSameDirection(-baseBox.YVector))
							{
								Point checkDirection = new Point(-1, 1, 0);
								if (checkDirection.ComponentsOfVector(baseBox.YVector) < 0)
								{
									baseBox.Vector = -baseBox.Vector;
								}
							}

                            // Stored after the flip so the viewport bar matches the direction used
                            // by every measure and text built from baseBox below.
                            item.ViewportBarNormal = baseBox.YVector;
                            item.ViewportBarVector = baseBox.Vector;

							// 区間寸法用の寸法を取得する
							Dictionary<uint, DbEntities> beamPenetrationAreas = this.IDsToEntities(item.BeamPenetrationAreaIDs);
                            // Penetration area boxes are plain bounding boxes, whereas the beam
                            // and pillar boxes below come from the target beam's envelope against
                            // each entity, so they are empty lists unless the target is an ABeam
                            // that can auto-envelope.
                            List<KeyValuePair<Box, DbEntity>> beamPenetrationAreaBoxs = this.GetBoundingBoxs(beamPenetrationAreas);

                            List<KeyValuePair<Box, DbEntity>> beamBoxs = this.GetBoundingBoxs(targetEntity, baseBox, this.IDsToEntities(item.BeamIDs));

							List<KeyValuePair<Box, DbEntity>> pillarBoxs = this.GetBoundingBoxs(targetEntity, baseBox, this.IDsToEntities(item.PillarIDs));
							Box edgeBox = baseBox;
							this.TrimEdgeBaseBox(ref edgeBox, pillarBoxs);
							this.TrimEdgeBaseBox(ref edgeBox, beamBoxs);
							// The edge box is cut at each pillar span, and every resulting piece
							// is measured and judged separately in the loop below; with no pillars
							// there is one piece.
							List<Box> baseBoxs = this.DivideBaseBox(edgeBox, pillarBoxs);
							// Reset on every recalculation and filled only while the panel asks
							// for the base boxes to be displayed.
							item.BeamBaseBoxs = null;
							if (this.document.PartsSearchPanel.IsBeamBaseBoxsDisp)
							{
								item.BeamBaseBoxs = baseBoxs;

							}
							Dictionary<uint, DbEntities> sleeves = this.IDsToEntities(item.SleeveIDs);

                            // Each piece adds its own measures and texts, so an item with two
                            // pieces carries two sets.
                            for (int j = 0; j < baseBoxs.Count; ++j)
							{
								// The sleeve boxes are rebuilt for each piece and sorted along
								// that piece's Vector from its start. All of the item's sleeves
								// are included, not only those inside the piece.
								List<KeyValuePair<Box, DbEntity>> sleeveBoxs = this.GetBoundingBoxs(sleeves);
								this.SortBoxs(baseBoxs[j], sleeveBoxs);

                                // Only beams and penetration areas whose median projects onto the
                                // piece's center line are measured with that piece.
                                List<KeyValuePair<Box, DbEntity>> beamBoxsInBase = GetInSideBaseBox(baseBoxs[j], beamBoxs);
                                List<KeyValuePair<Box, DbEntity>> lintelBoxsInBase = GetInSideBaseBox(baseBoxs[j], beamPenetrationAreaBoxs);

                                // Adds, in this order, the span measure across beams and areas, a
                                // lower and an upper measure for each penetration area, and the
                                // sleeve spacing measure.
                                item.AddRubberMeasures(this.GetRubberCreateItemOfMeasures(new KeyValuePair<Box, DbEntity>(baseBoxs[j], targetEntity), beamBoxsInBase, lintelBoxsInBase, sleeveBoxs));
								// Two text sets per piece: one gives each sleeve's outer diameter,
								// judged against the penetration area it sits in or the nearest
								// one; the other tells whether all the sleeve's check points lie
								// inside the penetration area boxes.
								item.AddRubberRouteInfomationTexts(this.GetRubberCreateItemOfRouteInfomationTexts(baseBoxs[j], beamPenetrationAreas, sleeveBoxs));
								item.AddRubberRouteInfomationTexts(this.GetRubberCreateItemOfRouteInfomationTexts(baseBoxs[j], beamPenetrationAreaBoxs, sleeveBoxs));
							}

                            // The height measure spans the whole base box rather than a piece, so
                            // it is added once per item after the loop.
                            item.AddRubberMeasures(this.GetMeasure(new KeyValuePair<Box, DbEntity>(baseBox, targetEntity)));

                            // Ng becomes true as soon as any route information text, or any OK/NG
                            // text of any measure, contains "NG"; for example, a diameter text
                            // "150mm (>100 NG)" sets it. The text scan runs first, and the measure
                            // scan stops once Ng is true.
                            item.Ng = false;
							for (int i1 = 0; i1 < item.RouteInfomationTextCount; i1++)
							{
                                if (item.Ng)
                                {
                                    break;
                                }
                                // 属性値が"NG"を含んでいれば抜ける
                                string ng = "NG";
                                if (item.get_RouteInfomationText(i1).Text.Contains(ng))
								{
									item.Ng = true;
									break;
								}
							}
							// Measures are scanned only while Ng is still false, and each inner
							// scan breaks on the first match.
							for (int i1 = 0; i1 < item.MeasureCount; i1++)
							{
								if (!item.Ng)
								{
									if (item.get_Measure(i1).NGorOKTextsCount() > 0)
									{
										for (int j1 = 0; j1 < item.get_Measure(i1).NGorOKTextsCount(); j1++)
										{
                                            if (item.Ng)
                                            {
                                                break;
                                            }
											string ng = "NG";
											if (item.get_Measure(i1).get_NGorOKText(j1).Contains(ng))
											{
												item.Ng = true;
												break;
											}
										}
									}
                                    if (item.Ng)
                                    {
                                        break;
                                    }
								}
								else
								{
									break;
								}
							}

                            // For an entity in the host drawing (external ID 0), the confirmed
                            // flag is read from the entity itself; for one from an external
                            // reference, it is read from the host document settings by key.
                            Entity safeCheckTargetEntity = targetEntity as Entity;
							if (safeCheckTargetEntity != null)
							{
								if (safeCheckTargetEntity.ExternalID == 0)
								{
									item.Comfirmed = safeCheckTargetEntity.SearchPanelBeamComfirmed;
								}
								else
								{
									EntityKey eKey = new EntityKey(safeCheckTargetEntity.ExternalID, safeCheckTargetEntity.ID);
									item.Comfirmed = DocumentSettings.IsBeamComfirmed(this.database.DocumentSettings, eKey);
								}
							}
							// 地域区分・面・階のフィルタの値を設定する
							if (item.FilterType == PartsSearchPanel.SearchItemOfSleeveCheck.FilterTypes.AreaDivisionFloorFilter)
							{
								// SetFilterKey receives whether the target is an architecture
								// entity.
								byte isArchitecture = (byte)(targetEntity as ArchitectureEntity == null ? 0 : 1);
								item.SetFilterKey(isArchitecture != 0);
							}
						}
						else
						{
							// Stepping i back after RemoveAt makes the next iteration visit the
							// item that moved into this index.
							items.RemoveAt(i);
							i--;
						}
					}
				}
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>実体IDのリストを外部参照ごとの図形に変換する</summary>
		/// <param name="ids">実体IDのリスト</param>
		/// <returns>外部参照IDごとの図形</returns>
		private Dictionary<uint, DbEntities> IDsToEntities(List<EntityKey> ids)
		{
			// Groups the found entities by external ID. Keys whose entity is not found are
			// skipped, and a null or empty list gives an empty dictionary, never null.
			Dictionary<uint, DbEntities> entitiesDic = new Dictionary<uint, DbEntities>();
			if (ids != null && ids.Count != 0)
			{
				for (int i = 0; i < ids.Count; ++i)
				{
					DbEntity entity = database.FindEntity(ids[i].ExternalID, ids[i].EntityID);
					if (entity != null)
					{
						if (!entitiesDic.ContainsKey(ids[i].ExternalID))
						{
							entitiesDic.Add(ids[i].ExternalID, new DbEntities());
						}
						entitiesDic[ids[i].ExternalID].Add(entity);
					}
				}
			}
			GC.KeepAlive(this);
			return entitiesDic;
		}

		/// <summary>梁との取り合い範囲を取得する</summary>
		/// <param name="entity">対象の梁</param>
		/// <param name="baseBox">基準範囲</param>
		/// <param name="entitiesDic">取り合う図形</param>
		/// <returns>範囲と図形のリスト</returns>
		private List<KeyValuePair<Box, DbEntity>> GetBoundingBoxs(DbEntity entity, Box baseBox, Dictionary<uint, DbEntities> entitiesDic)
		{
			// Returns an empty list unless entity is an ABeam that can auto-envelope. For each
			// target, the beam's border against it in the current viewport goes into an envelope,
			// which is turned into a box with GetBox(baseBox); empty envelopes and empty boxes are
			// dropped.
			List<KeyValuePair<Box, DbEntity>> boxs = new List<KeyValuePair<Box, DbEntity>>();
			if (entitiesDic != null && entitiesDic.Count != 0)
			{
				ABeam beam = entity as ABeam;
				if (beam != null && beam.CanAutoEnvelope)
				{
					foreach (DbEntities entities in entitiesDic.Values)
					{
						foreach (DbEntity target in entities.Values)
						{
							EnvelopeData envelope = new EnvelopeData();
							// The target is passed as an ArchitectureEntity, so a target of
							// another type is passed as null.
							beam.GetBorderOnArchitecture(database.CurrentViewport, target as ArchitectureEntity, envelope);
							if (envelope != null && !envelope.IsEmpty)
							{
								Box box = envelope.GetBox(baseBox);
								if (!box.IsEmpty())
								{
									boxs.Add(new KeyValuePair<Box, DbEntity>(box, target));
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return boxs;
		}

		/// <summary>図形の範囲を取得する</summary>
		/// <param name="entitiesDic">図形</param>
		/// <returns>範囲と図形のリスト</returns>
		private List<KeyValuePair<Box, DbEntity>> GetBoundingBoxs(Dictionary<uint, DbEntities> entitiesDic)
		{
			// One box per entity across all external IDs, in dictionary order; a null or empty
			// dictionary gives an empty list.
			List<KeyValuePair<Box, DbEntity>> boxs = new List<KeyValuePair<Box, DbEntity>>();
			if (entitiesDic != null && entitiesDic.Count != 0)
			{
				foreach (DbEntities entities in entitiesDic.Values)
				{
					foreach (DbEntity entity in entities.Values)
					{
						Box box = entity.GetBoundingBox();
						// The boxes of external entities are moved by their external base point,
						// so they can be compared with the host target's boxes.
						if (entity.IsExternal)
						{
							Point basePoint = entity.ExternalBasePoint;
							box += basePoint;
						}
						boxs.Add(new KeyValuePair<Box, DbEntity>(box, entity));
					}
				}
			}
			GC.KeepAlive(this);
			return boxs;
		}

		/// <summary>スリーブ径の判定文字列を取得する</summary>
		/// <param name="sleevePoint">スリーブの位置</param>
		/// <param name="sleeveDiameter">スリーブ径</param>
		/// <param name="beamPenetrationAreaEntitiesDic">梁貫通範囲</param>
		/// <param name="generalDiameter">一般部の最大径</param>
		/// <param name="smallDiameter">小径部の最大径</param>
		/// <returns>判定文字列</returns>
		private string GetNgOrOkStringOfSleeveSize(Point sleevePoint, double sleeveDiameter, Dictionary<uint, DbEntities> beamPenetrationAreaEntitiesDic, double generalDiameter, double smallDiameter)
		{
			// The limit starts at generalDiameter. The first penetration area whose width line
			// (median ± half width along Vector) contains the sleeve's projection decides the
			// limit and ends both loops; until that happens, each area closer than any earlier one
			// sets it. A Small-type area gives smallDiameter, any other gives generalDiameter.
			double maxDiameter = generalDiameter;
			double minDistance = -1;
			bool onLineFound = false;
			foreach (DbEntities entities in beamPenetrationAreaEntitiesDic.Values)
			{
				if (onLineFound)
				{
					break;
				}
				foreach (DbEntity entity in entities.Values)
				{
					Box box = entity.GetBoundingBox();
					if (entity.IsExternal)
					{
						Point basePoint = entity.ExternalBasePoint;
						box += basePoint;
					}
					// The area is reduced to a segment through its median along Vector, as long as
					// its width.
					Line line = new Line(box.Median - box.Vector * box.Width * 0.5, box.Median + box.Vector * box.Width * 0.5);
					Point projectPoint = line.Project(sleevePoint);
					if (line.IsOnLine(projectPoint))
					{
						ValleLia.Entities.Architecture.BeamPenetrationArea onLineArea = entity as ValleLia.Entities.Architecture.BeamPenetrationArea;
						if (onLineArea != null && onLineArea.Type == ValleLia.Entities.Architecture.BeamPenetrationArea.BeamPenetrationAreaType.Small)
						{
							maxDiameter = smallDiameter;
						}
						else
						{
							maxDiameter = generalDiameter;
						}
						onLineFound = true;
						break;
					}
					// A minDistance below zero means no area has been seen yet, so the first area
					// always sets the limit.
					if (box.Median.Distance(sleevePoint) < minDistance || minDistance < 0)
					{
						minDistance = box.Median.Distance(sleevePoint);
						ValleLia.Entities.Architecture.BeamPenetrationArea area = entity as ValleLia.Entities.Architecture.BeamPenetrationArea;
						if (area != null && area.Type == ValleLia.Entities.Architecture.BeamPenetrationArea.BeamPenetrationAreaType.Small)
						{
							maxDiameter = smallDiameter;
						}
						else
						{
							maxDiameter = generalDiameter;
						}
					}
				}
			}
			// A diameter equal to the limit is OK. For example, with a limit of 200, a 250 sleeve
			// gives " (>200 NG)" and a 200 sleeve gives " (<=200 OK)"; the leading space separates
			// the result from the diameter it follows.
			if (sleeveDiameter > maxDiameter)
			{
				string ngText = " (>" + maxDiameter.ToString() + " NG)";
				GC.KeepAlive(this);
				return ngText;
			}
			string okText = " (<=" + maxDiameter.ToString() + " OK)";
			GC.KeepAlive(this);
			return okText;
		}

		/// <summary>スリーブが梁貫通範囲内にあるかの経路情報テキストを取得する</summary>
		/// <param name="baseBox">基準範囲</param>
		/// <param name="linkedAreaBoxs">梁貫通範囲</param>
		/// <param name="sleeveBoxs">スリーブの範囲</param>
		/// <returns>経路情報テキストのリスト</returns>
		private List<PartsSearchPanel.RubberCreateItemOfRouteInfomationText> GetRubberCreateItemOfRouteInfomationTexts(Box baseBox, List<KeyValuePair<Box, DbEntity>> linkedAreaBoxs, List<KeyValuePair<Box, DbEntity>> sleeveBoxs)
		{
			List<PartsSearchPanel.RubberCreateItemOfRouteInfomationText> texts = new List<PartsSearchPanel.RubberCreateItemOfRouteInfomationText>();
			// The texts sit on a line that runs along Vector, offset from the box median along
			// Normal by half the depth plus 600.
			Point textLinePoint = baseBox.Median + baseBox.Normal * (baseBox.Depth * 0.5 + 600);
			Line textLine = new Line(textLinePoint, textLinePoint + baseBox.Vector);
			foreach (KeyValuePair<Box, DbEntity> sleeveBox in sleeveBoxs)
			{
				SleeveCylinder sleeve = sleeveBox.Value as SleeveCylinder;
				if (sleeve == null)
				{
					continue;
				}
				// Sleeves that return no check points get no text at all.
				PointArray checkPoints = sleeve.GetCheckPointByBeamPenetrationArea();
				if (checkPoints == null)
				{
					continue;
				}
				PartsSearchPanel.RubberCreateItemOfRouteInfomationText text = new PartsSearchPanel.RubberCreateItemOfRouteInfomationText();
				// The text is placed at the projection of the last check point onto the text line,
				// and its entity point is raised along Z by half the outer diameter.
				text.TextPoint = textLine.Project(checkPoints[checkPoints.Count - 1]);
				text.Anchor = PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Center;
				text.EntityPoint = new PartsSearchPanel.LinkagePoint(checkPoints[checkPoints.Count - 1] + Point.ZVector * sleeve.DiameterOutSide * 0.5);
				// Each area box removes the check points it contains from the running set, and the
				// loop stops early once none remain. The sleeve is OK only when every point has
				// been removed; with no area boxes, all points remain and the text is NG.
				foreach (KeyValuePair<Box, DbEntity> areaBox in linkedAreaBoxs)
				{
					Box box = areaBox.Key;
					checkPoints = box.GetOutSidePoints(checkPoints);
					if (checkPoints.Count == 0)
					{
						break;
					}
				}
				if (checkPoints.Count > 0)
				{
					text.Text = "NG";
				}
				else
				{
					text.Text = "OK";
				}
				texts.Add(text);
			}
			GC.KeepAlive(this);
			return texts;
		}

		/// <summary>スリーブ径の経路情報テキストを取得する</summary>
		/// <param name="baseBox">基準範囲</param>
		/// <param name="linkedAreasDic">梁貫通範囲</param>
		/// <param name="sleeveBoxs">スリーブの範囲</param>
		/// <returns>経路情報テキストのリスト</returns>
		private List<PartsSearchPanel.RubberCreateItemOfRouteInfomationText> GetRubberCreateItemOfRouteInfomationTexts(Box baseBox, Dictionary<uint, DbEntities> linkedAreasDic, List<KeyValuePair<Box, DbEntity>> sleeveBoxs)
		{
			List<PartsSearchPanel.RubberCreateItemOfRouteInfomationText> texts = new List<PartsSearchPanel.RubberCreateItemOfRouteInfomationText>();
			// Both limits are computed once per piece from the setting and the piece's depth, then
			// rounded to whole numbers, so the texts show integers.
			ValleLia.Tools.BeamPenetrationArea setting = document.PartsSearchPanel.BeamPenetrationAreaSetting;
			double generalDiameter = Calc.Round(setting.GetSleeveMaxDiameter(ValleLia.Tools.BeamPenetrationArea.PeneterationAreaKbn.General, baseBox.Depth), 0);
			double smallDiameter = Calc.Round(setting.GetSleeveMaxDiameter(ValleLia.Tools.BeamPenetrationArea.PeneterationAreaKbn.Small, baseBox.Depth), 0);
			// A plane through the piece's start end, with normal YVector, onto which the sleeve
			// centers are projected.
			Plane basePlane = default(Plane);
			basePlane.Point = baseBox.Median - baseBox.Vector * baseBox.Width * 0.5;
			basePlane.Normal = baseBox.YVector;
			foreach (KeyValuePair<Box, DbEntity> sleeveBox in sleeveBoxs)
			{
				PartsSearchPanel.RubberCreateItemOfRouteInfomationText text = new PartsSearchPanel.RubberCreateItemOfRouteInfomationText();
				SleeveCylinder sleeve = sleeveBox.Value as SleeveCylinder;
				if (sleeve == null)
				{
					continue;
				}
				Point centerPoint = basePlane.Project(sleeveBox.Key.Median);
				// For example, an outer diameter of 150 under a limit of 200 gives "150mm (<=200
				// OK)".
				text.Text = sleeve.DiameterOutSide.ToString() + "mm" + this.GetNgOrOkStringOfSleeveSize(centerPoint, sleeve.DiameterOutSide, linkedAreasDic, generalDiameter, smallDiameter);
				text.EntityPoint = new PartsSearchPanel.LinkagePoint(centerPoint, new EntityKey(sleeve.ExternalID, sleeve.ID), "CrenterPoint");
				text.Anchor = PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Left;
				// The initial text position is one outer diameter along Vector from the center,
				// anchored on its left; the loop below can move it.
				text.TextPoint = centerPoint + baseBox.Vector * sleeve.DiameterOutSide;
				texts.Add(text);
			}

			// 引出線の位置を調整する
			Point linePoint = baseBox.Median + baseBox.Normal * (baseBox.Depth * 0.5 + 600);
			// The leader layout starts on the left: leaders lean -30 degrees about YVector from
			// Normal, and text lines step 300 along Normal from 600 beyond half the depth.
			Point lineOffset = baseBox.Normal * 300;
			Point leaderVector = baseBox.Normal * Matrix.RotationV(baseBox.YVector, -30);
			double halfWidth = baseBox.Width * 0.5;
			PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes anchor = PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Left;
			for (int i = 0; i < texts.Count; ++i)
			{
				// The original leader length is taken before any point is moved, and it sets how
				// far the entity point is moved.
				double leaderLength = texts[i].EntityPoint.LinkPoint.Distance(texts[i].TextPoint);
				Point fromBase = texts[i].EntityPoint.LinkPoint - basePlane.Point;
				// The layout switches to the right side once, at the first text whose entity point
				// lies past the middle of the piece. Text lines then start (count + 1 - i) × 300
				// further out and step back 300 each time, leaders lean +30 degrees, and anchors
				// become Right. For example, with 3 texts and the switch at i = 1, the first line
				// lands at half depth + 600 + 900 - 300.
				if (fromBase.ComponentsOfVector(baseBox.Vector) > halfWidth && anchor == PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Left)
				{
					linePoint = baseBox.Median + baseBox.Normal * (baseBox.Depth * 0.5 + 600 + (texts.Count + 1 - i) * 300.0);
					lineOffset = baseBox.Normal * -300;
					leaderVector = baseBox.Normal * Matrix.RotationV(baseBox.YVector, 30);
					anchor = PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Right;
				}
				linePoint += lineOffset;
				Line crossLine = default(Line);
				// Points are moved only when GetCrossPoint finds the leader and the text line
				// crossing. The link point is set half the original leader length along
				// leaderVector, and the text point is set to crossLine.E. Texts that do not cross
				// keep their Left anchor and their earlier position.
				if (Line.GetCrossPoint(texts[i].EntityPoint.LinkPoint, texts[i].EntityPoint.LinkPoint + leaderVector, linePoint, linePoint + baseBox.Vector, ref crossLine))
				{
					PartsSearchPanel.LinkagePoint entityPoint = texts[i].EntityPoint;
					entityPoint.LinkPoint = entityPoint.LinkPoint + leaderVector * leaderLength * 0.5;
					texts[i].TextPoint = crossLine.E;
					texts[i].Anchor = anchor;
				}
			}
			GC.KeepAlive(this);
			return texts;
		}

		/// <summary>基準範囲内の寸法を取得する</summary>
		/// <param name="baseBox">基準範囲と図形</param>
		/// <param name="beamBoxs">梁の範囲</param>
		/// <param name="linkedAreaBoxs">梁貫通範囲</param>
		/// <param name="sleeveboxs">スリーブの範囲</param>
		/// <returns>寸法のリスト</returns>
		private List<PartsSearchPanel.RubberCreateItemOfMeasure> GetRubberCreateItemOfMeasures(KeyValuePair<Box, DbEntity> baseBox, List<KeyValuePair<Box, DbEntity>> beamBoxs, List<KeyValuePair<Box, DbEntity>> linkedAreaBoxs, List<KeyValuePair<Box, DbEntity>> sleeveboxs)
		{
			// Beams and penetration areas are combined into one span measure; the sleeves get a
			// separate measure, which also carries the spacing OK/NG texts.
			List<PartsSearchPanel.RubberCreateItemOfMeasure> measures = new List<PartsSearchPanel.RubberCreateItemOfMeasure>();
			List<KeyValuePair<Box, DbEntity>> boxs = new List<KeyValuePair<Box, DbEntity>>();
			boxs.AddRange(beamBoxs);
			boxs.AddRange(linkedAreaBoxs);
			measures.Add(this.GetMeasure(baseBox, boxs, false));
			measures.AddRange(this.GetMeasures(baseBox, linkedAreaBoxs));
			measures.Add(this.GetMeasure(baseBox, sleeveboxs, true));
			GC.KeepAlive(this);
			return measures;
		}

		/// <summary>各範囲の上下方向の寸法を取得する</summary>
		/// <param name="baseBox">基準範囲と図形</param>
		/// <param name="boxs">範囲と図形のリスト</param>
		/// <returns>寸法のリスト</returns>
		private List<PartsSearchPanel.RubberCreateItemOfMeasure> GetMeasures(KeyValuePair<Box, DbEntity> baseBox, List<KeyValuePair<Box, DbEntity>> boxs)
		{
			// Gives two measures along the base Normal for each box. The lower one links the
			// bottom of the box's vertical segment to the base entity's lower end, projected onto
			// that segment; the upper one does the same with the top ends. A box with no entity is
			// linked under key (0, 0).
			List<PartsSearchPanel.RubberCreateItemOfMeasure> measures = new List<PartsSearchPanel.RubberCreateItemOfMeasure>();
			Box box = baseBox.Key;
			// The base box's vertical segment runs through its median, half the depth each way
			// along Normal.
			Line baseLine = new Line(box.Median - box.Normal * box.Depth * 0.5, box.Median + box.Normal * box.Depth * 0.5);
			for (int i = 0; i < boxs.Count; ++i)
			{
				uint externalID = 0;
				uint id = 0;
				DbEntity entity = boxs[i].Value;
				if (entity != null)
				{
					externalID = entity.ExternalID;
					id = entity.ID;
				}
				Box targetBox = boxs[i].Key;
				Line line = new Line(targetBox.Median - targetBox.Normal * targetBox.Depth * 0.5, targetBox.Median + targetBox.Normal * targetBox.Depth * 0.5);

				PartsSearchPanel.RubberCreateItemOfMeasure lowerMeasure = new PartsSearchPanel.RubberCreateItemOfMeasure();
				lowerMeasure.MeasureVector = box.Normal;
				lowerMeasure.MeasurePoint = line.S;
				lowerMeasure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(line.S, new EntityKey(externalID, id), "CenterPointOfLower"));
				lowerMeasure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(line.Project(baseLine.S), new EntityKey(baseBox.Value.ExternalID, baseBox.Value.ID), "CenterPointOfLower"));
				measures.Add(lowerMeasure);

				PartsSearchPanel.RubberCreateItemOfMeasure upperMeasure = new PartsSearchPanel.RubberCreateItemOfMeasure();
				upperMeasure.MeasureVector = box.Normal;
				upperMeasure.MeasurePoint = line.E;
				upperMeasure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(line.E, new EntityKey(externalID, id), "CenterPointOfUpper"));
				upperMeasure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(line.Project(baseLine.E), new EntityKey(baseBox.Value.ExternalID, baseBox.Value.ID), "CenterPointOfUpper"));
				measures.Add(upperMeasure);
			}
			GC.KeepAlive(this);
			return measures;
		}

		/// <summary>基準範囲に沿った区間寸法を取得する</summary>
		/// <param name="baseBox">基準範囲と図形</param>
		/// <param name="boxs">範囲と図形のリスト</param>
		/// <param name="isSleeve">スリーブの寸法の場合は true</param>
		/// <returns>寸法</returns>
		private PartsSearchPanel.RubberCreateItemOfMeasure GetMeasure(KeyValuePair<Box, DbEntity> baseBox, List<KeyValuePair<Box, DbEntity>> boxs, [MarshalAs(UnmanagedType.U1)] bool isSleeve)
		{
			// The span measure lies on a line along Vector, raised by Depth along Normal from the
			// box center. sortKeyPoint starts at that line's start and moves to any projected
			// point lying earlier along the line, so it ends at the earliest of them.
			PartsSearchPanel.RubberCreateItemOfMeasure measure = new PartsSearchPanel.RubberCreateItemOfMeasure();
			Box box = baseBox.Key;
			Point halfWidth = box.Vector * box.Width * 0.5;
			Point upper = box.Normal * box.Depth;
			Line baseLine = new Line(box.Center + upper - halfWidth, box.Center + upper + halfWidth);
			Point sortKeyPoint = baseLine.S;
			// The boxes are copied so that duplicate removal and swaps here leave the caller's
			// list unchanged.
			List<KeyValuePair<Box, DbEntity>> targetBoxs = new List<KeyValuePair<Box, DbEntity>>();
			for (int i = 0; i < boxs.Count; ++i)
			{
				targetBoxs.Add(boxs[i]);
			}

			// 同じ位置のスリーブは大きい方を残す
			if (isSleeve)
			{
				// Of sleeves whose medians project to nearly the same point, only the wider one is
				// kept; with equal widths, the earlier one is removed. For example, widths 100 and
				// 150 at the same spot leave only the 150.
				for (int i = 0; i < targetBoxs.Count - 1; ++i)
				{
					Point point1 = baseLine.Project(targetBoxs[i].Key.Median);
					for (int j = i + 1; j < targetBoxs.Count; ++j)
					{
						Point point2 = baseLine.Project(targetBoxs[j].Key.Median);
						if (point1.IsNear(point2))
						{
							if (!(targetBoxs[i].Key.Width - targetBoxs[j].Key.Width > 0))
							{
								targetBoxs.RemoveAt(i);
								--i;
								break;
							}
							targetBoxs.RemoveAt(j);
							--j;
						}
					}
				}
			}

			measure.MeasureVector = baseLine.Vector;
			for (int i = 0; i < targetBoxs.Count; ++i)
			{
				DbEntity target = targetBoxs[i].Value;
				if (isSleeve)
				{
					// A sleeve contributes a single draw point at its box median.
					Point centerPoint = targetBoxs[i].Key.Median;
					sortKeyPoint = this.GetSortKeyPoint(baseLine, sortKeyPoint, centerPoint);
					measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(centerPoint, new EntityKey(target.ExternalID, target.ID), "CenterPoint"));
				}
				else
				{
					// Other boxes contribute the two ends of their center line along Vector,
					// raised by half their depth along Normal.
					Line centerLine = targetBoxs[i].Key.CenterLineOfVector;
					centerLine.Move(box.Normal * targetBoxs[i].Key.Depth * 0.5);
					// Penetration areas, re-identified by a database lookup, use the fixed left
					// and right parameter names. Other entities use whichever of their top and
					// bottom parameters matches the point, or an empty name if neither matches.
					if (database.FindEntity(target.ExternalID, target.ID) is ValleLia.Entities.Architecture.BeamPenetrationArea)
					{
						Point point = centerLine.S;
						sortKeyPoint = this.GetSortKeyPoint(baseLine, sortKeyPoint, point);
						measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(point, new EntityKey(target.ExternalID, target.ID), "LeftPointOfUpper"));
						point = centerLine.E;
						sortKeyPoint = this.GetSortKeyPoint(baseLine, sortKeyPoint, point);
						measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(point, new EntityKey(target.ExternalID, target.ID), "RightPointOfUpper"));
					}
					else
					{
						Point point = centerLine.S;
						sortKeyPoint = this.GetSortKeyPoint(baseLine, sortKeyPoint, point);
						string parameter = this.GeLinkageParameter(box.YVector, point, target, "TopPointOfUpper", "BottomPointOfUpper");
						measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(point, new EntityKey(target.ExternalID, target.ID), parameter));
						point = centerLine.E;
						sortKeyPoint = this.GetSortKeyPoint(baseLine, sortKeyPoint, point);
						parameter = this.GeLinkageParameter(box.YVector, point, target, "TopPointOfUpper", "BottomPointOfUpper");
						measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(point, new EntityKey(target.ExternalID, target.ID), parameter));
					}
				}
			}

			// For non-sleeve measures, the base box's own ends bracket the points: the start end
			// is inserted first, the far end appended last, each with the base entity's matching
			// left or right parameter.
			if (!isSleeve)
			{
				Point point = baseLine.S;
				string parameter = this.GeLinkageParameter(box.YVector, point, baseBox.Value, "LeftPointOfUpper", "RightPointOfUpper");
				measure.InsertDrawPoints(0, new PartsSearchPanel.LinkagePoint(point, new EntityKey(baseBox.Value.ExternalID, baseBox.Value.ID), parameter));
				point = baseLine.E;
				parameter = this.GeLinkageParameter(box.YVector, point, baseBox.Value, "LeftPointOfUpper", "RightPointOfUpper");
				measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(point, new EntityKey(baseBox.Value.ExternalID, baseBox.Value.ID), parameter));
			}

			// 基準点からの距離順に並べ替え、同じ位置の点は取り除く
			for (int i = 0; i < measure.DrawPointsCount() - 1; ++i)
			{
				// Exchange sort by the distance of each projected point from sortKeyPoint. When
				// two distances are nearly equal, the point lying further along Normal is kept and
				// the other removed, and after removing the earlier point the pass restarts at the
				// same index.
				for (int j = i + 1; j < measure.DrawPointsCount(); ++j)
				{
					double distance1 = sortKeyPoint.Distance(baseLine.Project(measure.get_DrawPoint(i).LinkPoint));
					double distance2 = sortKeyPoint.Distance(baseLine.Project(measure.get_DrawPoint(j).LinkPoint));
					if (Calc.IsNearValue(distance1, distance2))
					{
						Point difference = measure.get_DrawPoint(i).LinkPoint - measure.get_DrawPoint(j).LinkPoint;
						if (!(difference.ComponentsOfVector(box.Normal) > 0))
						{
							measure.RemoveAtDrawPoints(i);
							--i;
							break;
						}
						measure.RemoveAtDrawPoints(j);
						--j;
					}
					else if (distance1 > distance2)
					{
						measure.SwapDrawPoints(i, j);
						// For sleeves, the copied boxes are swapped along with the draw points, so
						// the spacing texts below follow the sorted order; the j bound keeps the
						// swap within the box list.
						if (isSleeve && j < targetBoxs.Count)
						{
							KeyValuePair<Box, DbEntity> tmp = targetBoxs[i];
							targetBoxs[i] = targetBoxs[j];
							targetBoxs[j] = tmp;
						}
					}
				}
			}

			// A measure with no points gets no measure point. The sleeve measure is placed Depth +
			// 1000 below the sort key point along Normal and carries the spacing texts; the span
			// measure sits 300 above that point.
			if (measure.DrawPointsCount() > 0)
			{
				Point measurePoint;
				if (isSleeve)
				{
					measurePoint = sortKeyPoint - box.Normal * (box.Depth + 1000);
					measure.OKorNGTexts = this.GetNgOrOkStringOfSleeveDistance(box, targetBoxs);
				}
				else
				{
					measurePoint = sortKeyPoint + box.Normal * 300;
				}
				measure.MeasurePoint = measurePoint;
			}
			GC.KeepAlive(this);
			return measure;
		}

		/// <summary>基準範囲の高さ寸法を取得する</summary>
		/// <param name="baseBox">基準範囲と図形</param>
		/// <returns>寸法</returns>
		private PartsSearchPanel.RubberCreateItemOfMeasure GetMeasure(KeyValuePair<Box, DbEntity> baseBox)
		{
			// The height measure stands 300 before the start end of the base box, along -Vector,
			// and spans from that end's base up by Depth along Normal.
			PartsSearchPanel.RubberCreateItemOfMeasure measure = new PartsSearchPanel.RubberCreateItemOfMeasure();
			Box box = baseBox.Key;
			Point halfWidth = box.Vector * box.Width * 0.5;
			measure.MeasureVector = box.Normal;
			measure.MeasurePoint = box.Center - halfWidth - box.Vector * 300;
			EntityKey baseKey = new EntityKey(baseBox.Value.ExternalID, baseBox.Value.ID);

			Point point = box.Center - halfWidth;
			// Each end is tagged with whichever of the four corner parameters of the base entity
			// matches it in the YVector plane, or an empty name if none matches.
			string parameter = this.GeLinkageParameter(box.YVector, point, baseBox.Value, "LeftPointOfUpper", "RightPointOfUpper", "LeftPointOfLower", "RightPointOfLower");
			measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(point, baseKey, parameter));

			point = box.Center - halfWidth + box.Normal * box.Depth;
			parameter = this.GeLinkageParameter(box.YVector, point, baseBox.Value, "LeftPointOfUpper", "RightPointOfUpper", "LeftPointOfLower", "RightPointOfLower");
			measure.AddDrawPoints(new PartsSearchPanel.LinkagePoint(point, baseKey, parameter));
			GC.KeepAlive(this);
			return measure;
		}

		/// <summary>並べ替えの基準点を取得する</summary>
		/// <param name="baseLine">基準線</param>
		/// <param name="sortKeyPoint">現在の基準点</param>
		/// <param name="checkPoint">確認する点</param>
		/// <returns>基準線の始点側にある点</returns>
		private Point GetSortKeyPoint(Line baseLine, Point sortKeyPoint, Point checkPoint)
		{
			// Returns the projection of checkPoint when it lies before the current key along the
			// line's Vector, otherwise the current key. For example, on a line along +X with the
			// key at x = 0, a point projecting to x = -50 becomes the key, while one at x = 30
			// does not.
			Point projectPoint = baseLine.Project(checkPoint);
			if (!sortKeyPoint.IsNear(projectPoint))
			{
				Point difference = projectPoint - sortKeyPoint;
				if (difference.ComponentsOfVector(baseLine.Vector) < 0)
				{
					GC.KeepAlive(this);
					return projectPoint;
				}
			}
			return sortKeyPoint;
		}

		/// <summary>スリーブ間隔の判定文字列を取得する</summary>
		/// <param name="baseBox">基準範囲</param>
		/// <param name="sleeveBoxs">スリーブの範囲</param>
		/// <returns>判定文字列のリスト</returns>
		private List<string> GetNgOrOkStringOfSleeveDistance(Box baseBox, List<KeyValuePair<Box, DbEntity>> sleeveBoxs)
		{
			// Fewer than two sleeves, or a setting with spacing checks turned off, gives an empty
			// list. Otherwise there is one text per adjacent pair in list order, so the list must
			// already be sorted along Vector.
			List<string> texts = new List<string>();
			if (sleeveBoxs.Count < 2)
			{
				GC.KeepAlive(this);
				return texts;
			}
			ValleLia.Tools.BeamPenetrationArea setting = document.PartsSearchPanel.BeamPenetrationAreaSetting;
			if (!setting.EnableSleeveDistance())
			{
				GC.KeepAlive(this);
				return texts;
			}
			Point linePoint = baseBox.Median - baseBox.Normal * (baseBox.Depth * 0.5 + 1000);
			Line baseLine = new Line(linePoint, linePoint + baseBox.Vector);
			for (int i = 0; i < sleeveBoxs.Count - 1; ++i)
			{
				// The required spacing comes from the two sleeve widths and the box depth, rounded
				// to a whole number.
				double minDistance = Calc.Round(setting.GetSleeveMinDistance(sleeveBoxs[i].Key.Width, sleeveBoxs[i + 1].Key.Width, baseBox.Depth), 0);
				Line line = new Line(baseLine.Project(sleeveBoxs[i].Key.Median), baseLine.Project(sleeveBoxs[i + 1].Key.Median));
				// The distance between the pair's centers is projected onto a line along Vector
				// and rounded before the comparison. For example, with a minimum of 300, a
				// distance of 299.6 rounds to 300 and gives "(>=300 OK)", while 280 gives "(<300
				// NG)".
				if (Calc.Round(line.Length(), 0) < minDistance)
				{
					texts.Add("(<" + minDistance.ToString() + " NG)");
				}
				else
				{
					texts.Add("(>=" + minDistance.ToString() + " OK)");
				}
			}
			GC.KeepAlive(this);
			return texts;
		}

		/// <summary>指定した点に一致する連携パラメータ名を取得する</summary>
		/// <param name="normal">投影面の法線</param>
		/// <param name="findPoint">検索点</param>
		/// <param name="dbEntity">図形</param>
		/// <param name="parameterKeys">パラメータ名の候補</param>
		/// <returns>パラメータ名、見つからない場合は空文字</returns>
		private string GeLinkageParameter(Point normal, Point findPoint, DbEntity dbEntity, params string[] parameterKeys)
		{
			// Only Normal is set on the plane, so comparing projections ignores any offset along
			// the normal: a parameter point matches even when it lies at a different depth along
			// the normal.
			Plane plane = default(Plane);
			plane.Normal = normal;
			Point projectFindPoint = plane.Project(findPoint);
			// The first key, in the order given, whose parameter exists and parses to a matching
			// point is returned; an empty string means no match.
			for (int i = 0; i < parameterKeys.Length; ++i)
			{
				string value = null;
				if (dbEntity.GetParameter(parameterKeys[i], ref value))
				{
					Point point = Point.Parse(value);
					if (plane.Project(point).IsNear(projectFindPoint))
					{
						GC.KeepAlive(this);
						return parameterKeys[i];
					}
				}
			}
			return "";
		}

		/// <summary>基準範囲の端を取り除く</summary>
		/// <param name="box">基準範囲</param>
		/// <param name="removeBoxs">取り除く範囲</param>
		private void TrimEdgeBaseBox(ref Box box, List<KeyValuePair<Box, DbEntity>> removeBoxs)
		{
		}

		/// <summary>基準範囲を分割する</summary>
		/// <param name="baseBox">基準範囲</param>
		/// <param name="pillarBoxs">柱の範囲</param>
		/// <returns>分割した範囲のリスト</returns>
		private List<Box> DivideBaseBox(Box baseBox, List<KeyValuePair<Box, DbEntity>> pillarBoxs)
		{
			List<Box> boxs = new List<Box>();
			// Each pillar cuts its span along Vector out of the base range. The pieces left between
			// the pillars are returned, or the whole range when no pillar crosses it.
			Point left = baseBox.Center - baseBox.Vector * baseBox.Width * 0.5;
			List<double[]> spans = new List<double[]>();
			if (pillarBoxs != null && pillarBoxs.Count > 0)
			{
				for (int i = 0; i < pillarBoxs.Count; ++i)
				{
					// Each pillar's median is measured from the start end along Vector and widened
					// by half the pillar width each way. For example, a pillar at 3000 with width
					// 600 covers 2700 to 3300, so a 10000-wide box becomes the pieces 0–2700 and
					// 3300–10000.
					double position = (pillarBoxs[i].Key.Median - left).ComponentsOfVector(baseBox.Vector);
					spans.Add(new double[] { position - pillarBoxs[i].Key.Width * 0.5, position + pillarBoxs[i].Key.Width * 0.5 });
				}
			}
			// The sentinel span at the far end makes the loop emit the last piece after the final
			// pillar.
			spans.Add(new double[] { baseBox.Width, baseBox.Width });
			double start = 0;
			foreach (double[] span in spans.OrderBy(s => s[0]))
			{
				double end = System.Math.Min(span[0], baseBox.Width);
				// Pieces of zero or nearly zero length are dropped; taking the larger of start and
				// the span end below keeps overlapping pillars from reopening a covered range.
				if (end > start && !Calc.IsNearValue(start, end))
				{
					Box box = baseBox;
					box.Width = end - start;
					box.Center = left + baseBox.Vector * ((start + end) * 0.5);
					boxs.Add(box);
				}
				start = System.Math.Max(start, span[1]);
			}
			GC.KeepAlive(this);
			return boxs;
		}

		/// <summary>基準範囲内にある範囲を取得する</summary>
		/// <param name="baseBox">基準範囲</param>
		/// <param name="boxs">範囲と図形のリスト</param>
		/// <returns>基準範囲内の範囲と図形のリスト</returns>
		private List<KeyValuePair<Box, DbEntity>> GetInSideBaseBox(Box baseBox, List<KeyValuePair<Box, DbEntity>> boxs)
		{
			// An empty base box or a null or empty list gives an empty result. A box is kept when
			// its median projects onto the base box's center line along Vector.
			List<KeyValuePair<Box, DbEntity>> insideBoxs = new List<KeyValuePair<Box, DbEntity>>();
			if (baseBox.IsEmpty())
			{
				GC.KeepAlive(this);
				return insideBoxs;
			}
			Line centerLine = baseBox.CenterLineOfVector;
			if (boxs != null && boxs.Count > 0)
			{
				for (int i = 0; i < boxs.Count; ++i)
				{
					Point projectPoint = centerLine.Project(boxs[i].Key.Median);
					if (centerLine.IsOnLine(projectPoint))
					{
						insideBoxs.Add(boxs[i]);
					}
				}
			}
			GC.KeepAlive(this);
			return insideBoxs;
		}

		/// <summary>スリーブを基準範囲の方向に並べ替える</summary>
		/// <param name="baseBox">基準範囲</param>
		/// <param name="sleeveBoxs">スリーブの範囲</param>
		private void SortBoxs(Box baseBox, List<KeyValuePair<Box, DbEntity>> sleeveBoxs)
		{
			// In-place exchange sort by each median's position along Vector, measured from the
			// piece's start end; only the plane's point is used.
			Plane basePlane = default(Plane);
			basePlane.Point = baseBox.Median - baseBox.Vector * baseBox.Width * 0.5;
			basePlane.Normal = baseBox.YVector;
			for (int i = 0; i < sleeveBoxs.Count - 1; ++i)
			{
				for (int j = i + 1; j < sleeveBoxs.Count; ++j)
				{
					double position1 = (sleeveBoxs[i].Key.Median - basePlane.Point).ComponentsOfVector(baseBox.Vector);
					double position2 = (sleeveBoxs[j].Key.Median - basePlane.Point).ComponentsOfVector(baseBox.Vector);
					if (position1 > position2)
					{
						KeyValuePair<Box, DbEntity> tmp = sleeveBoxs[i];
						sleeveBoxs[i] = sleeveBoxs[j];
						sleeveBoxs[j] = tmp;
					}
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>貫通部用の図形を更新する</summary>
        /// <param name="items">検索項目のリスト</param>
        private void SetFireCompartmentCheckRubberCreateItems(List<PartsSearchPanel.SearchItem> items)
		{
			// The penetration settings are reloaded from the application settings on every call,
			// and the fire compartment parts of the host and of every external reference are
			// gathered once for all items.
			if (items != null)
			{
				PartsSearchPanel.SearchItemOfFireCompartmentCheck item;
				FireCompartmentParts fireCompartmentParts;
				FireCompartmentPenetrationSettings settings = new FireCompartmentPenetrationSettings();
				settings.Load(Application.Settings);
				List<FireCompartmentParts> fcParts = new List<FireCompartmentParts>();
				foreach (DbEntity entity in database.FindEntities(typeof(FireCompartmentParts)))
				{
					fireCompartmentParts = entity as FireCompartmentParts;
					if (fireCompartmentParts != null)
					{
						fcParts.Add(fireCompartmentParts);
					}
				}
				foreach (ExternalReferenceDatabases.Item exItem in database.ExternalReferenceDatabases)
				{
					foreach (DbEntity tmpEntity in exItem.Database.FindEntities(typeof(FireCompartmentParts)))
					{
						fireCompartmentParts = tmpEntity as FireCompartmentParts;
						if (fireCompartmentParts != null)
						{
							fcParts.Add(fireCompartmentParts);
						}
					}
				}
				for (int i = 0; i < items.Count; ++i)
				{
					item = items[i] as PartsSearchPanel.SearchItemOfFireCompartmentCheck;
					if (item != null)
					{
						// Items whose fire compartment or facility entity can no longer be found
						// are removed, and i is stepped back so the next item is not skipped.
						FireCompartment fireCompartment = database.FindEntity(item.FireCompartmentID.ExternalID, item.FireCompartmentID.EntityID) as FireCompartment;
						if (fireCompartment == null)
						{
							items.RemoveAt(i);
							i--;
							continue;
						}
						FacilityEntity fEntity = database.FindEntity(item.ExternalID, item.ID) as FacilityEntity;
						if (fEntity == null)
						{
							items.RemoveAt(i);
							i--;
							continue;
						}
						// Results are rebuilt only for items flagged IsCreate that are not updated
						// in idle; IsCreate is cleared afterwards, but the confirmed flag and
						// filter key below are refreshed for every remaining item.
						if (!item.UpdaterRbberCreateItemsInIdle && item.IsCreate)
                        {
							// The target info is looked up with the item's cross point as stored.
							// The copy below is moved by the compartment's base point when the
							// compartment is external, and that copy is used for the length,
							// reconfirmation and parts checks.
							FireCompartmentPenetrationItem.PenetrationInfo info = this.GetTargetInfo(settings, fEntity, item.CrossEntityIDForNotRoute, fireCompartment, item.CrossPoint);
							Point crossPoint = item.CrossPoint;
							if (fireCompartment.IsExternal)
							{
								crossPoint += fireCompartment.ExternalBasePoint;
							}
							// For entities that are neither routes nor collecting pipes, the
							// structure check uses the cross entity when it is found; the lengths
							// are still taken from fEntity.
							FacilityEntity targetEntity = fEntity;
							if (!fEntity.IsRoute() && !fEntity.IsCollectingPipe())
							{
								FacilityEntity fEntityForNotRoute = database.FindEntity(item.CrossEntityIDForNotRoute.ExternalID, item.CrossEntityIDForNotRoute.EntityID) as FacilityEntity;
								if (fEntityForNotRoute != null)
								{
									targetEntity = fEntityForNotRoute;
								}
							}
							int errorIndex = 0;
							int errorIndexForDamper = 0;
							// Without matching settings, the item is not NG, and the parts check
							// below is skipped.
							if (info == null)
							{
								item.Ng = false;
							}
							else
							{
								double[] lengthList = this.GetPenetrationLength(info, fEntity, crossPoint, settings.CheckDamperDistance);
								item.Ng = this.ReconfirmationForFirePenetration(targetEntity, crossPoint, info, lengthList, ref errorIndex, ref errorIndexForDamper);
							}
							if (item.Ng)
							{
								// Code -3 marks a penetration length error and -2 a material
								// error; any other nonzero code keeps Ng set but leaves Property1
								// as it was.
								switch (errorIndex)
								{
								case -3:
									item.Property1 = "NG " + "貫通部の長さ";
									break;
								case -2:
									item.Property1 = "NG " + "貫通部の材料";
									break;
								default:
									break;
								}
                                
								// Only ducts consider the damper codes (-5 for damper length, -4
								// for the damper), and their text replaces a length or material
								// text set just above.
								if (fEntity.IsDuct())
								{
									string shortPipe = "Facility.ShortPipe.ShortPipe";
									// For a duct with a cross entity, a length error is ignored
									// when the duct is a T16 short pipe, elbow or S-curve, or when
									// the settings have no material path.
									if (errorIndex == -3 && item.CrossEntityIDForNotRoute != EntityKey.Empty)
									{
										if ((fEntity.T16 && (fEntity.EntityType == shortPipe || fEntity.IsElbow() || fEntity.IsScurve())) || string.IsNullOrEmpty(info.MaterialPath))
										{
											errorIndex = 0;
										}
									}
									switch (errorIndexForDamper)
									{
									case -5:
										item.Property1 = "NG " + "ダンパーの長さ";
										break;
									case -4:
										item.Property1 = "NG " + "ダンパー";
										break;
									default:
										break;
									}
                                    
								}
								// When both codes are zero after these adjustments, the item is
								// cleared back to OK with no text.
								if (errorIndex == 0 && errorIndexForDamper == 0)
								{
									item.Property1 = string.Empty;
									item.Ng = false;
								}
							}
							// A non-NG item whose settings name a parts type must have a fire
							// compartment part containing the cross point with that type and
							// certification number. The first match is linked to the item; if none
							// is found, the item becomes NG.
							if (!item.Ng && info != null && !string.IsNullOrEmpty(info.Parts.Item2))
							{
								bool found = false;
								for (int j = 0; j < fcParts.Count; ++j)
								{
									if (fcParts[j].IsInSidePoint(crossPoint) && fcParts[j].Type == info.Parts.Item2 && fcParts[j].CertificationNumber == info.Parts.Item3)
									{
										item.CrossFireCompartmentPartsID = new EntityKey(fcParts[j].ExternalID, fcParts[j].ID);
										found = true;
										break;
									}
								}
								if (!found)
								{
									item.Ng = true;
									item.Property1 = "NG " + "防火区画貫通";
								}
							}
							item.IsCreate = false;
						}
						// As in the sleeve path, host entities hold their own confirmed flag per
						// compartment, while those from external references are looked up in the
						// host document settings.
						Entity safeCheckTargetFireCompartment = fEntity as Entity;
						if (safeCheckTargetFireCompartment != null)
						{
							EntityKey fireCompartmentID = new EntityKey(fireCompartment.ExternalID, fireCompartment.ID);
							if (safeCheckTargetFireCompartment.ExternalID == 0)
							{
								item.Comfirmed = safeCheckTargetFireCompartment.get_SearchPanelFirePenetrationComfirmed(fireCompartmentID);
							}
							else
							{
								EntityKey eKey = new EntityKey(safeCheckTargetFireCompartment.ExternalID, safeCheckTargetFireCompartment.ID);
								item.Comfirmed = DocumentSettings.IsFirePenetrationComfirmed(this.database.DocumentSettings, eKey, fireCompartmentID);
							}
						}

						if (item.FilterType == PartsSearchPanel.SearchItemOfFireCompartmentCheck.FilterTypes.AreaDivisionFloorFilter)
						{
							item.SetFilterKey();
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 防火区画の場合の施工要領対象かを再取得する
		/// </summary>
		/// <param name="fEntity">チェック対象</param>
		/// <param name="crossPoint">クロスポイント</param>
		/// <param name="info">貫通情報</param>
		/// <param name="lengthList">貫通部長さのリスト</param>
		/// <param name="errorIndex">エラー番号</param>
		/// <param name="errorIndexForDamper">ダンパエラー番号</param>
		/// <returns>TRUE:貫部物の検討対象</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ReconfirmationForFirePenetration(FacilityEntity fEntity, Point crossPoint, FireCompartmentPenetrationItem.PenetrationInfo info, double[] lengthList, ref int errorIndex, ref int errorIndexForDamper)
		{
			// An entity without a container is reported as not NG, and its error codes stay at
			// their incoming values. Otherwise the result is the inverse of the container's
			// DefinedFireCompartment check, which also fills both error codes.
			Container container = fEntity.GetContainer();
			if (container == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (container.DefinedFireCompartment(fEntity, crossPoint, info, lengthList, ref errorIndex, ref errorIndexForDamper))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 対象情報を取得する
		/// </summary>
		/// <param name="settings">貫通物設定情報</param>
		/// <param name="fEntity">貫通物(設備)</param>
		/// <param name="routeEntityID">検索アイテムの配置ダクト情報</param>
		/// <param name="fireCompartment">防火区画(構造物)</param>
		/// <param name="crossPoint">交点</param>
		/// <returns>貫通物設定情報</returns>
		private FireCompartmentPenetrationItem.PenetrationInfo GetTargetInfo(ValleLia.Tools.FireCompartmentPenetrationSettings settings, FacilityEntity fEntity, EntityKey routeEntityID, FireCompartment fireCompartment, Point crossPoint)
		{
			FireCompartmentPenetrationItem.PenetrationInfo info = null;
			// The entity's own target info is tried first; its structure, compartment type and
			// material are filled in place before the settings lookup.
			FireCompartmentPenetrationItem.TargetInfo targetInfo = fEntity.GetFireCompartmentPenetrationTargetInfo();
			if (targetInfo != null)
			{
				// Area (floor) compartments are checked as floors and all others as walls. For walls, a
				// beam at the point takes priority over the wall material.
				if (fireCompartment.Type == FireCompartment.FireRetardingType.Floor)
				{
					targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Floor;
				}
				else
				{
					targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Wall;
				}
				targetInfo.CompartmentType = new FireCompartmentType(fireCompartment.DivisionTypeName, fireCompartment.DivisionName);
				if (targetInfo.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Wall)
				{
					if (!SetBeamMaterial(crossPoint, targetInfo, fireCompartment))
					{
						SetWallMaterial(crossPoint, targetInfo, fireCompartment);
					}
				}
				else
				{
					SetFloorMaterialAndThickness(crossPoint, targetInfo, fireCompartment);
				}
				info = settings.Get(targetInfo);
			}
			// When the settings have no entry and a route entity ID is given, the same steps are
			// repeated with the route entity's target info.
			if (info == null && routeEntityID.EntityID != 0)
			{
				FacilityEntity routeEntity = database.FindEntity(routeEntityID.ExternalID, routeEntityID.EntityID) as FacilityEntity;
				if (routeEntity != null)
				{
					FireCompartmentPenetrationItem.TargetInfo routeTargetInfo = routeEntity.GetFireCompartmentPenetrationTargetInfo();
					if (routeTargetInfo != null)
					{
						if (fireCompartment.Type == FireCompartment.FireRetardingType.Floor)
						{
							routeTargetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Floor;
						}
						else
						{
							routeTargetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Wall;
						}
						routeTargetInfo.CompartmentType = new FireCompartmentType(fireCompartment.DivisionTypeName, fireCompartment.DivisionName);
						if (routeTargetInfo.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Wall)
						{
							if (!SetBeamMaterial(crossPoint, routeTargetInfo, fireCompartment))
							{
								SetWallMaterial(crossPoint, routeTargetInfo, fireCompartment);
							}
						}
						else
						{
							SetFloorMaterialAndThickness(crossPoint, routeTargetInfo, fireCompartment);
						}
						info = settings.Get(routeTargetInfo);
					}
				}
			}
			GC.KeepAlive(this);
			return info;
		}

		/// <summary>
		/// 貫通部長さのリストを取得する
		/// </summary>
		/// <param name="info">設定情報</param>
		/// <param name="fEntity">検索アイテムの配置物</param>
		/// <param name="crossPoint">防火区画との交点</param>
		/// <param name="checkDamperLength">ダンパーの長さ</param>
		/// <returns>ダクトの場合は長さをリストに格納、それ以外は貫通物設定情報から取得した貫通長さ</returns>
		private double[] GetPenetrationLength(FireCompartmentPenetrationItem.PenetrationInfo info, FacilityEntity fEntity, Point crossPoint, double checkDamperLength)
		{
			// Returns the two penetration lengths. For a T16 short pipe or duct with a material
			// path, the length is split at the cross point's interpolater on the line from chained
			// item 1 to item 2, which requires at least three chained items.
			double[] ret = new double[2];
			ShortPipe spipe = fEntity as ShortPipe;
			Duct duct = fEntity as Duct;
			if ((spipe != null || duct != null) && fEntity.T16 && !string.IsNullOrEmpty(info.MaterialPath))
			{// T16号通達は短管とダクトが対象、材質情報が有ればL2/(L1+L2)
				double length;
				if (spipe != null)
				{
					length = spipe.Length;
				}
				else
				{
					length = duct.LengthRealLines;
				}
				Line line = new Line(fEntity.ChainedItems[1].Point, fEntity.ChainedItems[2].Point);
				double interpolater = line.GetProjectInterpolater(crossPoint);
				// When item 1 is the nearer end, ret[1] is the part toward it. For example, a
				// length of 1000 with an interpolater of 0.3 gives {700, 300}; if item 2 is
				// nearer, the split is reversed.
				if (crossPoint.Near(new Point[] { fEntity.ChainedItems[1].Point, fEntity.ChainedItems[2].Point }).IsNear(fEntity.ChainedItems[1].Point))
				{
					ret[1] = interpolater * length;
					ret[0] = (1 - interpolater) * length;
				}
				else
				{
					ret[0] = interpolater * length;
					ret[1] = (1 - interpolater) * length;
				}
			}
			else if (fEntity.IsDuct() && info.DamperLength > 0)
			{
				// Other ducts whose settings give a damper length are checked against the
				// configured damper distance on both sides.
				ret[0] = checkDamperLength;
				ret[1] = checkDamperLength;
			}
			else
			{// それ以外は設定情報から取得した貫通長さ
				ret[0] = info.Length;
				ret[1] = info.Length;
			}
			
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>最も近くにある壁材料をセットする</summary>
		/// <param name="point">検索点</param>
		/// <param name="targetInfo">対象情報</param>
		/// <param name="fireCompartment">防火区画</param>
		/// <remarks>
		/// 検索点を含む範囲に壁がある場合はその壁の材料を設定する
		/// 壁が無い場合は構造なしを設定する
		/// </remarks>
		private void SetWallMaterial(Point point, FireCompartmentPenetrationItem.TargetInfo targetInfo, FireCompartment fireCompartment)
		{
			// The default "すべて" remains when nothing contains the point. The search runs over host
			// walls, external walls, host IFC wall meshes and external IFC wall meshes, and the
			// first box containing the point with a non-empty material wins; distance is not
			// compared.
			targetInfo.StructureMaterial = "すべて";
			foreach (AWall wall in database.get_Entities(typeof(AWall)))
			{
				if (string.IsNullOrEmpty(wall.WallMaterialName))
				{
					continue;
				}

				Box box = wall.GetBoundingBox();
				if (box.Contains(point))
				{
					targetInfo.StructureMaterial = wall.WallMaterialName;
					GC.KeepAlive(this);
					return;
				}
			}
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				foreach (DbEntity entity in item.Database.get_Entities(typeof(AWall)))
				{
					AWall wall = (AWall)entity;
					if (string.IsNullOrEmpty(wall.WallMaterialName))
					{
						continue;
					}
					Box bbox = wall.GetBoundingBox();
					// An external wall's box is moved by its own base point only when the fire
					// compartment is not external; for an external compartment, the raw box is
					// compared.
					if (!fireCompartment.IsExternal)
					{
						Point basePoint = wall.ExternalBasePoint;
						bbox.Move(basePoint);
					}
					if (bbox.Contains(point))
					{
						targetInfo.StructureMaterial = wall.WallMaterialName;
						GC.KeepAlive(this);
						return;
					}
				}
			}
			// Only meshes whose IFC class is IfcWallStandardCase or IfcWall are considered; meshes
			// with no IFC information are skipped.
			foreach (PolygonMesh pm in database.get_Entities(typeof(PolygonMesh)))
            {
                IfcInformation info = pm.GetIfcInformation();
				if (info == null || (info.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && info.EntityClassIDOfLatestVersion != "IfcWall"))
				{
					continue;
				}
				Box box = pm.GetBoundingBox();
				if (!string.IsNullOrEmpty(pm.WallMaterialName) && box.Contains(point))
				{
					targetInfo.StructureMaterial = pm.WallMaterialName;
					GC.KeepAlive(this);
					return;
				}
			}
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				foreach (DbEntity entity in item.Database.get_Entities(typeof(PolygonMesh)))
				{
					PolygonMesh pm = (PolygonMesh)entity;
					IfcInformation info = pm.GetIfcInformation();
					if (info == null || (info.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && info.EntityClassIDOfLatestVersion != "IfcWall"))
					{
						continue;
					}
					Box bbox = pm.GetBoundingBox();
					if (!fireCompartment.IsExternal)
					{
						Point basePoint = pm.ExternalBasePoint;
						bbox.Move(basePoint);
					}
					if (!string.IsNullOrEmpty(pm.WallMaterialName) && bbox.Contains(point))
					{
						targetInfo.StructureMaterial = pm.WallMaterialName;
						GC.KeepAlive(this);
						return;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>最も近くにある床材料と床厚さをセットする</summary>
		/// <param name="point">検索点</param>
		/// <param name="targetInfo">対象情報</param>
		/// <param name="fireCompartment">防火区画</param>
		/// <remarks>
		/// 検索点を含む範囲に床がある場合はその床の材料を設定する
		/// 床が無い場合は構造なしを設定する
		/// </remarks>
		private void SetFloorMaterialAndThickness(Point point, FireCompartmentPenetrationItem.TargetInfo targetInfo, FireCompartment fireCompartment)
		{
			// The defaults are "すべて" with a thickness of 0. Host floors, external floors, host IFC
			// slab meshes and external IFC slab meshes are searched in that order, and the first
			// box containing the point ends the search.
			targetInfo.StructureMaterial = "すべて";
			targetInfo.FloorThickness = 0;
			foreach (AFloor floor in database.get_Entities(typeof(AFloor)))
			{
				Box box = floor.GetBoundingBox();
				if (box.Contains(point))
				{
					if (!string.IsNullOrEmpty(floor.FloorMaterialName))
					{
						targetInfo.StructureMaterial = floor.FloorMaterialName;
					}
					// A floor's slab thickness is taken even when its material name is empty, in
					// which case the default material stays.
					targetInfo.FloorThickness = floor.ThicknessOfSlab;
					GC.KeepAlive(this);
					return;
				}
			}
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				foreach (DbEntity entity in item.Database.get_Entities(typeof(AFloor)))
				{
					AFloor floor = (AFloor)entity;
					Box bbox = floor.GetBoundingBox();
					if (!fireCompartment.IsExternal)
					{
						Point basePoint = floor.ExternalBasePoint;
						bbox.Move(basePoint);
					}
					if (bbox.Contains(point))
					{
						if (!string.IsNullOrEmpty(floor.FloorMaterialName))
						{
							targetInfo.StructureMaterial = floor.FloorMaterialName;
						}
						targetInfo.FloorThickness = floor.ThicknessOfSlab;
						GC.KeepAlive(this);
						return;
					}
				}
			}
			foreach (PolygonMesh pm in database.get_Entities(typeof(PolygonMesh)))
			{
                IfcInformation info = pm.GetIfcInformation();
				if (info == null)
				{
					continue;
				}
                if (!info.IsIfcSlab())
                {
                    continue;
                }
				// Slab meshes set only the material; the thickness keeps its default of 0.
				Box box = pm.GetBoundingBox();
				if (box.Contains(point))
				{
					if (!string.IsNullOrEmpty(pm.FloorMaterialName))
					{
						targetInfo.StructureMaterial = pm.FloorMaterialName;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				foreach (DbEntity entity in item.Database.get_Entities(typeof(PolygonMesh)))
				{
					PolygonMesh pm = (PolygonMesh)entity;
					IfcInformation info = pm.GetIfcInformation();
					if (info == null)
					{
						continue;
					}
                    if (!info.IsIfcSlab())
                    {
                        continue;
                    }
					Box bbox = pm.GetBoundingBox();
					if (!fireCompartment.IsExternal)
					{
						Point basePoint = pm.ExternalBasePoint;
						bbox.Move(basePoint);
					}
					if (bbox.Contains(point))
					{
						if (!string.IsNullOrEmpty(pm.FloorMaterialName))
						{
							targetInfo.StructureMaterial = pm.FloorMaterialName;
						}
						GC.KeepAlive(this);
						return;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>最も近くにある梁材料をセットする</summary>
		/// <param name="point">検索点</param>
		/// <param name="targetInfo">対象情報</param>
		/// <param name="fireCompartment">防火区画</param>
		/// <returns>貫通部だったら true</returns>
		/// <remarks>
		/// 検索点を含む範囲に梁がある場合はその梁の材料を設定する
		/// 梁が無い場合は構造なしを設定する
		/// </remarks>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetBeamMaterial(Point point, FireCompartmentPenetrationItem.TargetInfo targetInfo, FireCompartment fireCompartment)
		{
			// Returns true when the point is treated as a beam, setting TargetStructure to Beam. A
			// false result leaves "すべて" in place, and the caller then searches walls.
			targetInfo.StructureMaterial = "すべて";
			foreach (ABeam beam in database.get_Entities(typeof(ABeam)))
			{
				Box box = beam.GetBoundingBox();
				// A beam whose box contains the point gives "H鋼梁" for type H and "RC梁" otherwise;
				// this material is set only in the beam loops.
				if (box.Contains(point))
				{
                    if (beam.Type == ABeam.BeamType.H)
                    {
                        targetInfo.StructureMaterial = "H鋼梁";
                    }
                    else
                    {
                        targetInfo.StructureMaterial = "RC梁";
                    }
					targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
					GC.KeepAlive(this);
					return true;
				}
			}
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				foreach (DbEntity entity in item.Database.get_Entities(typeof(ABeam)))
				{
					ABeam beam = (ABeam)entity;
					Box bbox = beam.GetBoundingBox();
					if (!fireCompartment.IsExternal)
					{
						Point basePoint = beam.ExternalBasePoint;
						bbox.Move(basePoint);
					}
					if (bbox.Contains(point))
					{
                        if (beam.Type == ABeam.BeamType.H)
                        {
                            targetInfo.StructureMaterial = "H鋼梁";
                        }
                        else
                        {
                            targetInfo.StructureMaterial = "RC梁";
                        }
						targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			// The wall and mesh checks below change only TargetStructure, so the material stays
			// "すべて" when they return true.
			foreach (AWall wall in database.get_Entities(typeof(AWall)))
			{
				Box bbox = wall.GetBoundingBox();
                bool hasOpening = wall.IsExistOpening();
				Box box1 = bbox;

                // A wall with no opening and a depth offset of nearly zero is tested only in the
                // band above it: the band's height is the compartment depth minus the wall box
                // height, and it is raised by half of wall.Depth plus that height. For example, a
                // wall height of 2700 in a 3000 compartment gives a 300 band raised 1500.
                bool onTheCeilingOfOpeningWall = !hasOpening && ValleLia.Math.Calc.IsNearZero(wall.OffsetOfDepth);


                box1.Height = fireCompartment.Depth - bbox.Height;
                if (onTheCeilingOfOpeningWall)
                {
                    box1.Center = bbox.Center + ValleLia.Math.Point.ZVector * ((wall.Depth + box1.Height) / 2);
                    if (box1.Contains(point))
                    {
                        targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                        GC.KeepAlive(this);
                        return true;

                    }
                }
                else
                {
                    // Other walls are tested against a box as tall as the compartment, raised by
                    // half that height. A point inside one of the wall's faces counts as the wall
                    // itself and returns false; otherwise the point is treated as a beam.
                    box1.Height = fireCompartment.Depth;
                    box1.Center = bbox.Center + ValleLia.Math.Point.ZVector * box1.Height / 2;
                    if(box1.Contains(point))
                    {
                        foreach (Polyface face in wall.GetWallPolyface())
                        {
	                        if (face.AlternateContains(point))
	                        {
		                        GC.KeepAlive(this);
		                        return false;
	                        }
                        }
                        targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
			}
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				foreach (DbEntity entity in item.Database.get_Entities(typeof(AWall)))
				{
					AWall wall = (AWall)entity;
					Box bbox = wall.GetBoundingBox();
					// The same base point rule as in the wall material search applies: the box is
					// moved only when the compartment is not external.
					if (!fireCompartment.IsExternal)
					{
						Point basePoint = wall.ExternalBasePoint;
						bbox.Move(basePoint);
					}
					Box box1 = bbox;
                    bool hasOpening = wall.IsExistOpening();
					bool onTheCeilingOfOpeningWall = !hasOpening && ValleLia.Math.Calc.IsNearZero(wall.OffsetOfDepth);
					box1.Height = bbox.Height;
					box1.Height = fireCompartment.Depth - box1.Height;
					if (onTheCeilingOfOpeningWall)
					{
						box1.Center = bbox.Center + ValleLia.Math.Point.ZVector * ((wall.Depth + box1.Height) / 2);
						if (box1.Contains(point))
						{
							targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
							GC.KeepAlive(this);
							return true;

						}
					}
					else
					{
						box1.Height = fireCompartment.Depth;
						box1.Center = bbox.Center + ValleLia.Math.Point.ZVector * box1.Height / 2;
                        if (box1.Contains(point))
                        {
	                        foreach (Polyface face in wall.GetWallPolyface())
	                        {
		                        if (face.AlternateContains(point))
		                        {
			                        GC.KeepAlive(this);
			                        return false;
		                        }
	                        }
	                        targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
	                        GC.KeepAlive(this);
	                        return true;
                        }
					}
				}
			}
			foreach (PolygonMesh pm in database.get_Entities(typeof(PolygonMesh)))
            {
                IfcInformation info = pm.GetIfcInformation();
				if (info == null)
				{
					continue;
				}
				Box bbox = pm.GetBoundingBox();
				// An IFC beam mesh containing the point counts as a beam; after that, only wall
				// meshes are tested further.
				if (pm.IsIfcBeam() == true)
				{
					if (bbox.Contains(point))
					{
						targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
						GC.KeepAlive(this);
						return true;
					}
				}

                if(info.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && info.EntityClassIDOfLatestVersion != "IfcWall")
                {
                    continue;
                }
                {
					Box box = bbox;
					// For wall meshes, depth is used rather than height: the tested box spans the
					// compartment depth minus the mesh depth and is raised by the mesh depth. For
					// example, a depth of 2700 in a 3000 compartment gives a 300 box raised 2700.
					box.Depth = fireCompartment.Depth - bbox.Depth;
					box.Center = bbox.Center + ValleLia.Math.Point.ZVector * bbox.Depth;
					if (box.Contains(point))
					{
						targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				foreach (DbEntity entity in item.Database.get_Entities(typeof(PolygonMesh)))
				{
					PolygonMesh pm = (PolygonMesh)entity;
					IfcInformation info = pm.GetIfcInformation();
					if (info == null)
					{
						continue;
					}
					Box bbox = pm.GetBoundingBox();
					if (!fireCompartment.IsExternal)
					{
						Point basePoint = pm.ExternalBasePoint;
						bbox.Move(basePoint);
					}
					if (pm.IsIfcBeam() == true)
					{
						if (bbox.Contains(point))
						{
							targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
							GC.KeepAlive(this);
							return true;
						}
					}

					if(info.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && info.EntityClassIDOfLatestVersion != "IfcWall")
					{
						continue;
					}
					{
						Box box = bbox;
						box.Depth = fireCompartment.Depth - bbox.Depth;
						box.Center = bbox.Center + ValleLia.Math.Point.ZVector * bbox.Depth;
						if (box.Contains(point))
						{
							targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			// No beam, wall band or mesh contains the point, so the caller falls back to the wall
			// material search.
			GC.KeepAlive(this);
			return false;
		}

		#endregion
	}
}
