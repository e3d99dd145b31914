/*
 * Builds the 2D export primitive list for an entity and supplies default hooks for interference
 * checks, links, CEQ strings and overlap comparison. Each export primitive gets the print design,
 * the external color and offset, and is then exploded to 2D. The results are concatenated and
 * sorted with paint areas first. When layout cutting info is given, the list is cut against labels
 * and viewports from back to front. Paint areas touched by cutting are collected in a dictionary
 * and spliced back in at their original positions. Many methods call GC.KeepAlive(this) just
 * before returning.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities {
	/// <summary>
	/// エンティティのクラス
	/// </summary>
	public abstract partial class Entity : DbEntity {
		#region プロパティ

		/// <summary>
		/// インポートファイルの種類
		/// </summary>
		public enum ImportFileTypes {
			/// <summary>
			/// 設定されていない
			/// </summary>
			None,
			/// <summary>
			/// IFC
			/// </summary>
			IFC,
			/// <summary>
			/// FactIFC
			/// </summary>
			FactIFC,
			/// <summary>
			/// CEQ
			/// </summary>
			CEQ,
			/// <summary>
			/// REVIT
			/// </summary>
			Revit,
			/// <summary>
			/// InfiPoints
			/// </summary>
			InfiPoints,
			/// <summary>
			/// OldFactIFC or OldCEQ
			/// </summary>
			OldFactIFCorCEQ,
			/// <summary>
			/// IFC (点群)
			/// </summary>
			IfcInfiPoints,
			/// <summary>
			/// IFC (CEQ 以外)
			/// </summary>
			IfcNonCEQ
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 外部出力のプリミッティブ列を取得
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="export2DSettings">外部出力用設定</param>
		/// <param name="cuttingInfoLayout">レイアウトのラベル切る</param>
		/// <param name="exportPrimitives">パーツの描画用クラス</param>
		/// <returns>プリミティブ列</returns>
		public PrimitiveList GetExport2DPrimitive(IDrawingSurface drawingSurface, Export2DSettings export2DSettings, CuttingLayoutInfoForExport2D cuttingInfoLayout, ExportPrimitives exportPrimitives) {
			// Stays null until the first primitive explodes to a non-null list; that first list
			// then becomes the accumulator itself, so a null return means no primitive produced
			// anything.
			PrimitiveList returnList = null;
			// NonePaint becomes true if the settings switch paint off in either way or the export
			// primitives ask for none; for example Paint=true and NonePaint=false still give true
			// when exportPrimitives.NonePaint is true.
			Explode2DSettings param = new Explode2DSettings() {
				Range = export2DSettings.Range,
				NonePaint = export2DSettings.NonePaint || !export2DSettings.Paint || exportPrimitives.NonePaint,
				PaintOnly = export2DSettings.PaintOnly,
				NotExplodeMeasure = export2DSettings.NotExplodeMeasure,
				FinishedHiddenLine = exportPrimitives.FinishedHiddenLine,
				DivideSplineInPaintArea = exportPrimitives.DivideSplineInPaintArea
			};

			//M2から作図範囲を取得。
			var transformData = GetEnvelopeData(drawingSurface);
			// The base GetEnvelopeData returns null, so without an override the transform is
			// skipped and Explode2D receives a null transform.
			transformData?.Transform(drawingSurface, true);

			//レイヤの単色設定を使用するか
			var useSingleByLayer = false;
			// If the layer is not found, useSingleByLayer stays false and the single pen is never
			// applied.
			var layer = Database.Layers.FindLayer(LayerID);
			if (layer != null) {
				useSingleByLayer = layer.EnabledSinglePen;
			}

			// In CheckMode no print design is fetched, so primitives keep their own pen settings.
			var printDesign = CheckMode ? null : new PrintDesignEx();
			if (printDesign != null) {
				this.Database.GetPrintDesign(this.LayerID, drawingSurface, printDesign);
			}
			foreach (var p in exportPrimitives) {
				if (printDesign != null) {
					// The single pen applies only when both the entity's per-surface answer and
					// the layer's EnabledSinglePen flag are true.
					p.SetPrintDesing(printDesign, IsUseSingleByLayer(drawingSurface) && useSingleByLayer);
				}
				//印刷からの出力時に印刷領域から線分が飛び出していた際などに、清音エンティティの線分がカットされません。
				//（清音ファイルを印刷からのPDF出力時の線分カットの仕組みを利用できます。）と要望がありました。
				//印刷ファイルから読み込んだエンティティのみ出力属性を変更します。ID=33321
				if (IsExternal) {
					// An ExternalColorId of 0 leaves colors unchanged, and primitives whose pen
					// color is 999 keep their color in every case.
					if (export2DSettings.ExternalColorId != 0 && p.GetPenColor() != 999) {
						p.SetPenColor(export2DSettings.ExternalColorId);
					}
					if (!export2DSettings.ExternalBasePoint.IsEmpty()) {
						// The offset is applied before Explode2D, so the exploded output already
						// carries it.
						p.Move(export2DSettings.ExternalBasePoint);
					}
				}


				// The same param object is shared by every primitive and by all later cutting
				// calls.
				PrimitiveList pList = p.Explode2D(param, drawingSurface, transformData);

				// The debug message reports the FinishedHiddenLine taken from exportPrimitives,
				// which is the same for every primitive.
				if (Application.DebugFlags != null) {
					var messageFinishedHiddenLine = param.FinishedHiddenLine;
					Application.Message.Debug("ExportPrimitive", $"primitiveClass : {p.ClassName} , 隠線処理 : {messageFinishedHiddenLine}");
				}
				if (pList != null) {
					if (returnList == null) {
						returnList = pList;
					}
					else {
						// AddRange grows the list that came from the first primitive rather than a
						// fresh copy.
						returnList.AddRange(pList);
					}
				}
			}
			// All sorting and cutting happens only when something was produced; otherwise null is
			// returned.
			if (returnList != null) {
				//面ハッチ以外をあと(手前)に。面ハッチから先(面ハッチにより隠される)に
				returnList.SortPaintAreaFirst();

				uint viewportID;
				if (drawingSurface != null) {
					// The mask clears the highest bit. A result of 0, like a null surface, selects
					// the paper-space branch below.
					viewportID = drawingSurface.ViewportID & 0x7FFF_FFFF;
				}
				else {
					viewportID = 0;
				}


				if (cuttingInfoLayout != null) {

					// Setting this debug flag skips all background cutting and paint splicing and
					// leaves the sorted list as is.
					if (!(Application.Debug && Application.get_Debug("DXF/DWG/JWW保存時に背景をカットしない"))) {
						//返しリストのBoundingBoxを求める。
						var minimum = new Point();
						var maximum = new Point();
						var first = false;

						// Builds an XY extent over all primitives. The first box seeds min and max
						// from Edge(0), then Edge(1) to Edge(7) of every box widen it; Z is
						// ignored.
						foreach (var primitive in returnList) {
							var box = primitive.GetBoundingBox();
							if (!first) {
								minimum = box.Edge(0);
								maximum = box.Edge(0);
								first = true;
							}

							for (var i = 1; i < 8; i++) {
								var point = box.Edge(i);
								var x = point.X;
								if (minimum.X > x) {
									minimum.X = x;
								}

								var y = point.Y;
								if (minimum.Y > y) {
									minimum.Y = y;
								}

								if (maximum.X < x) {
									maximum.X = x;
								}

								if (maximum.Y < y) {
									maximum.Y = y;
								}
							}
						}

						// Flat rectangle in the XY plane, 0.002 larger in each direction. For min
						// (0,0) and max (10,4) it gives center (5,2), width 10.002 and height
						// 4.002.
						var paintAreaBoundary = new Rectangle {
							Vector = Point.XVector,
							Normal = Point.ZVector,
							Center = (minimum + maximum) * 0.5,
							Width = maximum.X - minimum.X + 0.002,
							Height = maximum.Y - minimum.Y + 0.002
						};

						// Filled by each GetCuttingPrimitives call with point arrays per cut paint
						// area, and read in the Paint region after all cutting is done.
						var paintAreaPoints = new Dictionary<PaintArea, List<PointArray>>();

						#region CuttingInfoList
						// A viewport ID of 0 means the entity is cut only against the layout's own
						// cutting info list.
						if (viewportID == 0) {
							// FrontDraw entities are never cut in this branch.
							if (!FrontDraw) {
								//遠景を描くエンティティが印刷面の場合（数量表などは遠景を描くが印刷面には置けないので、遠景を描くエンティティは除く）
								var cuttingInfoStart = cuttingInfoLayout.get_CuttingInfoOrder(this.ID) + 1;

								// Applies only the cutting infos ordered after this entity, from
								// last to first. For example, with Count 5 and this entity at
								// order 2, the start is 3 and i runs 4, then 3. Each call returns
								// the replacement list, and the loop stops once it is empty.
								for (var i = cuttingInfoLayout.CuttingInfoList.Count - 1; i >= cuttingInfoStart; i--) {
									if (returnList.Count == 0)
										break;

									returnList = cuttingInfoLayout.CuttingInfoList[i].GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints);
								}

								// Measure and AngleMeasure entities are also cut by the earlier
								// infos, from the entity's own position down to 0, with the extra
								// true argument.
								if (returnList.Count != 0 && (this.EntityType == "General.Measure.Measure" || this.EntityType == "General.AngleMeasure.AngleMeasure")) {
									for (var i = cuttingInfoStart - 1; i >= 0; i--) {
										if (returnList.Count == 0)
											break;

										//余白表示追加　20200309
										returnList = cuttingInfoLayout.CuttingInfoList[i].GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints, true);

									}
								}
							}
						}
						else {
							// The range check protects the index below; an order outside the list
							// skips the hollow cutting and the part-label cutting further down.
							var viewportCuttingInfoStart = cuttingInfoLayout.get_CuttingViewportOrder(viewportID);
							if (viewportCuttingInfoStart >= 0 && viewportCuttingInfoStart < cuttingInfoLayout.CuttingViewportList.Count) {
								//親ビューポートの不可視結果領域を隠線処理
								foreach (var cuttingInfo in cuttingInfoLayout.CuttingViewportList[viewportCuttingInfoStart].HollowInfoList) {
									// The list is first cut by the hollow regions of the entity's
									// own viewport.
									returnList = cuttingInfo.GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints);
								}
							}

							//当該以下のビューポートに対して領域カット、当該ビューポートを除く
							var cuttingViewportStart = cuttingInfoLayout.get_CuttingViewportOrder(viewportID) + 1;
							// Viewports after this one run from the last down to
							// cuttingViewportStart; if the start is past the end, both viewport
							// loops do nothing.
							var cuttingViewportMax = cuttingInfoLayout.CuttingViewportList.Count - 1;
							#region 領域カット(背景)
							// First pass: background viewports only. NonBackground ones are
							// skipped here and handled after the paper labels.
							for (var cuttingViewport = cuttingViewportMax; cuttingViewport >= cuttingViewportStart; cuttingViewport--) {
								if (returnList.Count == 0)
									break;

								var cuttingViewportInfo = cuttingInfoLayout.CuttingViewportList[cuttingViewport];
								if (cuttingViewportInfo.NonBackground) {
									continue;
								}

								returnList = cuttingViewportInfo.GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints);
							}
							#endregion

							//viewportDispMaxよりも後にあるラベル情報で当該ビューポートのラベル情報より前にあるものはカットできないが、今は無視する。印刷面にあるラベル情報は隠線処理できない
							#region 印刷面ラベル情報領域カット
							for (var cutColumn = cuttingInfoLayout.CuttingInfoList.Count - 1; cutColumn >= 0; cutColumn--) {
								if (returnList.Count == 0)
									break;

								// Every paper-space cutting info is applied here, whatever this
								// entity's position.
								returnList = cuttingInfoLayout.CuttingInfoList[cutColumn].GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints);
							}
							#endregion

							#region 領域カット(非背景)
							// Second pass over the same viewports, taking only NonBackground ones.
							// For these, each viewport's own cutting infos are applied from last
							// to first instead of the viewport as a whole.
							for (var cuttingViewport = cuttingViewportMax; cuttingViewport >= cuttingViewportStart; cuttingViewport--) {
								if (returnList.Count == 0)
									break;

								var cuttingViewportInfo = cuttingInfoLayout.CuttingViewportList[cuttingViewport];
								if (!cuttingViewportInfo.NonBackground) {
									continue;
								}

								for (var cutColumn = cuttingViewportInfo.CuttingInfoList.Count - 1; cutColumn >= 0; cutColumn--) {
									if (returnList.Count == 0)
										break;

									returnList = cuttingViewportInfo.CuttingInfoList[cutColumn].GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints);
								}
							}
							#endregion

							// Non-FrontDraw entities in a known viewport are also cut by the
							// labels of that viewport's space that come after them.
							if (!FrontDraw && viewportCuttingInfoStart >= 0 && viewportCuttingInfoStart < cuttingInfoLayout.CuttingViewportList.Count) {
								//パーツ分のラベル情報領域カット

								//当該ビューポートを除くスペース情報のカットラベル
								//親ビューポートのラベルより後ろ
								//親ビューポートの後ろにあるビューポートから後ろにあるビューポートのスペースから最大のラベルより後ろ
								var cuttingSpace = cuttingInfoLayout.CuttingViewportList[viewportCuttingInfoStart];
								// The position is looked up by ExternalID and ID; cutting starts
								// one past it.
								var startCutLabel = cuttingSpace.get_CuttingInfoOrder(ExternalID, ID) + 1;

								for (var i = cuttingSpace.CuttingInfoList.Count - 1; i >= startCutLabel; i--) {
									if (returnList.Count == 0)
										break;

									returnList = cuttingSpace.CuttingInfoList[i].GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints);
								}

								if (returnList.Count != 0 && (this.EntityType == "General.Measure.Measure" || this.EntityType == "General.AngleMeasure.AngleMeasure")) {
									// The indexer gives the lowest index for this ExternalID. A
									// negative value skips the extra Measure and AngleMeasure
									// cutting.
									var startDrawingCuttingInfoCount = cuttingSpace[ExternalID];
									if (startDrawingCuttingInfoCount >= 0) {
										for (var i = startCutLabel - 1; i >= startDrawingCuttingInfoCount; i--) {
											if (returnList.Count == 0)
												break;
											returnList = cuttingSpace.CuttingInfoList[i].GetCuttingPrimitives(param, paintAreaBoundary, returnList, paintAreaPoints, true);
										}
									}
								}
							}
						}
						#endregion

						#region Paint
						// Each recorded paint area is searched in the final list with ==. If
						// found, that single entry is replaced at the same index by the primitives
						// CuttingForExplode2D_PaintArea builds, which keeps the draw order. Areas
						// no longer in the list are ignored.
						foreach (var paintarea in paintAreaPoints.Keys) {
							var i = 0;
							for (; i < returnList.Count; i++) {
								//返しリストと同じインスタンスを探して、見つかれば返しリストのそのインスタンスに置き換えて飛び出してるかもしれない線分を格納した面ハッチを挿入する。
								if (returnList[i] == paintarea) {
									break;
								}
							}

							if (i != returnList.Count) {
								returnList.RemoveAt(i);
								returnList.InsertRange(i, paintarea.CuttingForExplode2D_PaintArea(param, paintAreaPoints[paintarea]));
							}
						}
						#endregion
					}
				}

			}

			// Keeps this entity reachable until the primitives have been built.
			GC.KeepAlive(this);
			return returnList;
		}

		/// <summary>
		/// 外部出力用プリミッティブ列を取得(機械CEQ出力用)
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="export2DSettings">外部出力用設定</param>
		/// <param name="exportPrimitives">外部出力用のプリミティブ</param>
		/// <returns>外部出力用のPrimitiveList</returns>
		/// <remarks>範囲はCEQ図面編集のキャプチャー範囲が指定されても全て出力する</remarks>
		public PrimitiveList GetExport2DPrimitiveListMachineCEQ(IDrawingSurface drawingSurface, Export2DSettings export2DSettings, ExportPrimitives exportPrimitives) {
			// The range is replaced by a 100000 by 100000 square centered at the origin, so the
			// whole entity is exported whatever capture range was set. Passing a null layout below
			// also turns off all cutting.
			var export2DSettingsForMachine = new Export2DSettings();
			//下地や上回りの線幅算出に使う rangeは切る下地に影響を与えるため、大きい範囲を与えて計算されるPrimitiveListには同じ内容で反映させる
			export2DSettingsForMachine.Copy(export2DSettings);
			var center = Point.Empty;
			export2DSettingsForMachine.Range.Center = center;
			export2DSettingsForMachine.Range.Width = 100000;
			export2DSettingsForMachine.Range.Height = 100000;

			GC.KeepAlive(this);
			return GetExport2DPrimitive(drawingSurface, export2DSettingsForMachine, null, exportPrimitives);
		}

		/// <summary>
		/// 外部出力時に正規化を行うための部材スペースを生成。<br/>
		/// 部材スペースが生成可能な場合は<see cref="CuttingSpacesForExport2D"/>が返り、生成不可能であればnullが返る
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="export2DSettings">外部出力用設定</param>
		/// <returns>外部出力時に正規化を行うための部材スペース</returns>
		public virtual CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(IDrawingSurface drawingSurface, Export2DSettings export2DSettings) {
			// The base class cannot build member spaces; overrides return an instance when they
			// can.
			return null;
		}

		/// <summary>
		/// エンべロープとハッチつかう情報を返します。
		/// </summary>
		public virtual EnvelopeData GetEnvelopeData(IDrawingSurface drawingSurface) {
			// A null result makes GetExport2DPrimitive skip the envelope transform.
			return null;
		}

		/// <summary>
		/// スリーブカット用の境界ボックスを取得。既定ではBoundingBoxを返す。
		/// </summary>
		/// <param name="sleeveVector">スリーブベクター</param>
		/// <param name="sleevePoint">スリーブ編集点</param>
		/// <param name="isMaxBox">常にMaxBoxを求めるか</param>
		/// <returns>境界ボックス</returns>
		public virtual Box GetSleeveBoundingBox(Point sleeveVector, Point sleevePoint, bool isMaxBox) {
			// The default ignores all three arguments.
			return GetBoundingBox();
		}

		/// <summary>
		/// 干渉チェック用のアイテムを取得。
		/// </summary>
		/// <param name="clearances">クリアランスリスト</param>
		/// <param name="insulation">保温フラグ</param>
		/// <param name="resistCover">被覆フラグ</param>
		/// <returns>干渉アイテム</returns>
		public virtual InterferenceItem GetInterferenceItem(double[] clearances, bool insulation, bool resistCover) {
			// Returns null when the entity does not implement ICreatePrimitiveList, when the list
			// is null, or when only 2D primitives remain.
			InterferenceItem returnItem = null;
			if (this is ICreatePrimitiveList priList) {
				var pList = priList.CreatePrimitiveList();
				if (pList != null) {
					// 2Dプリミティブを除外
					for (var i = pList.Count - 1; i >= 0; i--) {
						if (pList[i].Is2D)
							pList.RemoveAt(i);
					}

					if (pList.Count > 0) {
						Dictionary<double, Box> clerance = null;
						// Clearance boxes are built only for a non-empty array; otherwise the item
						// is created with a null dictionary.
						if (clearances != null && clearances.Length >= 1) {
							var interNormal = GetInterferenceNormal();
							var interVector = GetInterferenceVector();

							// 干渉用の向きで全体のボックスを求める
							var tempBox = new Box {
								Normal = interNormal,
								Vector = interVector
							};

							// All boxes are measured in the interference orientation. The first
							// box seeds the center, and each box then widens the total.
							for (var i = 0; i < pList.Count; i++) {
								var boundingBox = pList[i].GetBoundingBox(interNormal, interVector);
								if (i == 0) {
									tempBox.Center = boundingBox.Center;
								}

								tempBox.ExpandArea(boundingBox);
							}

							// An empty total box leaves the clearance dictionary null.
							if (!tempBox.IsEmpty()) {
								clerance = new Dictionary<double, Box>();
								for (var i = 0; i < clearances.Length; i++) {
									var tempBox2 = tempBox;
									// Each clearance c inflates the box by 2c and shifts it by c
									// against the normal. With the default Z normal and c = 50, it
									// is inflated by 100 and moved 50 down in Z. Duplicate values
									// make Dictionary.Add throw.
									tempBox2.Inflate(clearances[i] * 2);
									var vector = -tempBox2.Normal * clearances[i];
									tempBox2.Move(vector);
									clerance.Add(clearances[i], tempBox2);
								}
							}
						}

						returnItem = new InterferenceItem(this, pList, clerance);
					}
				}
			}

			return returnItem;
		}

		/// <summary>
		/// 干渉情報の法線を取得
		/// </summary>
		/// <returns>法線。既定はZVector</returns>
		public virtual Point GetInterferenceNormal() {
			// Default interference normal; overrides change the orientation of the boxes in
			// GetInterferenceItem.
			var ret = Point.ZVector;

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 干渉情報の向きを取得
		/// </summary>
		/// <returns>向きのベクター。既定はXVector</returns>
		public virtual Point GetInterferenceVector() {
			// Default interference direction, used with the normal for the bounding boxes.
			var ret = Point.XVector;

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 干渉情報の名称を取得
		/// </summary>
		/// <returns>干渉情報の名称</returns>
		public virtual string GetInterferenceName() {
			// Modules are named by their module type instead of their own appellation.
			if (IsModule) {
				return GetAppellation(ModuleType);
			}

			return Appellation;
		}

		/// <summary>
		/// 干渉情報のフロア情報格納
		/// </summary>
		/// <returns>フロア情報</returns>
		public virtual string GetInterferenceFloor() {
			return null;
		}

		/// <summary>
		/// 渡されたパーツが干渉チェック対象外か
		/// </summary>
		/// <param name="entity">パーツ</param>
		/// <returns>対象外:true/対象内:false</returns>
		public virtual bool IsSkipInterferenceWith(Entity entity) {
			return false;
		}

		/// <summary>
		/// 渡されたパーツのクリアランス算出対象外か
		/// </summary>
		/// <param name="entity">パーツ</param>
		/// <returns>対象外:true/対象内:false</returns>
		public virtual bool IsSkipInterferenceClearanceWith(Entity entity) {
			return false;
		}

		/// <summary>
		/// リンクを切る。
		/// </summary>
		public virtual void RemoveLink() {
		}

		/// <summary>
		/// <see cref="Viewport.ClipBox"/>内と交差判定。
		/// </summary>
		/// <param name="viewport">交差判定にするビューポート</param>
		/// <returns>交差判定結果</returns>
		public virtual bool IntersectsViewportClipBox(Viewport viewport) {
			// Only the base point is tested, not the entity's extent.
			var ret = viewport.ClipBox.Intersects(BasePoint);

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// このエンティティとリンクしている寸法のリンクを全部切りたい場合はこの関数を呼ぶ
		/// </summary>
		public virtual void RemoveMeasureLink() {
			// For each linked entity that still exists, DragPoint0 and DragPoint1 are deleted only
			// when they point at this entity's ID; other links stay.
			var linkedList = GetLinkedList();
			if (linkedList != null && linkedList.Count != 0) {
				foreach (var linkID in linkedList) {
					var linkedEntity = FindEntity(linkID);
					if (linkedEntity != null) {
						var dragId0 = linkedEntity.GetLinkageItem("DragPoint0");
						var dragId1 = linkedEntity.GetLinkageItem("DragPoint1");
						if (dragId0 != null && dragId0.ID == ID) {
							linkedEntity.DeleteLinkageItem("DragPoint0");
						}
						if (dragId1 != null && dragId1.ID == ID) {
							linkedEntity.DeleteLinkageItem("DragPoint1");
						}
					}
				}

				GC.KeepAlive(this);
			}
			else {
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// アーキテクチャ(建築,CEQ図面編集)に送る時に使用する項目を取得する。
		/// </summary>
		/// <param name="fileVersion">ファイルのバージョン</param>
		/// <param name="activeViewport">対象のビューポート</param>
		/// <param name="isIfcLoad">IFCからロードした図面であるか判定する</param>
		/// <returns>取得した文字列</returns>
		public virtual string[] GetArchitectureCEQFormat(double fileVersion, Viewport activeViewport, bool isIfcLoad) {
			return null;
		}

		/// <summary>
		/// アーキテクチャ(建築,CEQ図面編集)に送る時に使用する項目を取得する。<br/>
		/// 何かしらの理由によりエンティティ内で2パーツ以上に分ける為に文字列を複数持たせたい場合に利用する。<br/>
		/// </summary>
		/// <param name="fileVersion">ファイルのバージョン</param>
		/// <param name="activeViewport">対象のビューポート</param>
		/// <param name="isIfcLoad">IFCからロードした図面であるか判定する</param>
		/// <returns>文字列配列</returns>
		public virtual List<string[]> GetArchitectureCEQFormatList(double fileVersion, Viewport activeViewport, bool isIfcLoad) {
			// Wraps the single array. A null array gives an empty list, so the result is never
			// null.
			var list = new List<string[]>();
			var stuff = GetArchitectureCEQFormat(fileVersion, activeViewport, isIfcLoad);

			// 返し文字列がnullなら無視
			if (stuff != null) {
				list.Add(stuff);
			}

			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// 外部出力時のソート値を取得
		/// </summary>
		/// <param name="viewport">基準になるビューポート</param>
		/// <returns>Z順ソート値</returns>
		public override double GetZOrderForExport2D(Viewport viewport) {
			// Without a viewport the model Z of the base point is used; otherwise the Z after
			// conversion to paper coordinates.
			if (viewport == null) {
				return BasePoint.Z;
			}

			var point = BasePoint;
			var ret = viewport.PointToPaper(point);

			GC.KeepAlive(this);
			return ret.Z;
		}

		/// <summary>
		/// スリーブカットを行わないパーツを判定
		/// </summary>
		public virtual bool IsNearShape(Entity entity) {
			return false;
		}

		/// <summary>
		/// エンティティのインポートファイルタイプをツールチップのメッセージに使う文字列を返します。
		/// </summary>
		/// <returns>ツールチップ用の文字列</returns>
		public override string GetToolTipMessageForImportFileType() {
			// Converts through int to the nested enum, so the text becomes, for example,
			// "ImportFileType=IFC". A value outside the enum prints as its number.
			var importFileTypes = (int)this.ImportFileType;

			var message = "ImportFileType=" + ((ImportFileTypes)importFileTypes).ToString();

			GC.KeepAlive(this);
			return message;
		}

		/// <summary>
		/// 重なり図形の基準点を作成
		/// </summary>
		/// <returns>基準点集合</returns>
		public override PointArray GetBasePointForOverlapEntity() {
			// One point, shifted by ExternalBasePoint for entities read from external files.
			var ret = new PointArray();
			ret.Add(BasePoint);
			if (IsExternal) {
				var p = ExternalBasePoint;
				ret.Move(p);
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 複数のエンティティを結合または除外可能か判定
		/// </summary>
		/// <param name="dbEntity">比較元エンティティ</param>
		/// <returns>true:可能 false:不可能</returns>
		public override bool IsNearDesign(DbEntity dbEntity) {
			// Non-entities never match. Ten pen, hatch, paint and color properties are then
			// compared in order, and the first difference returns false.
			if (!(dbEntity is Entity entity)) {
				return false;
			}

			if (PenColor != entity.PenColor) {
				GC.KeepAlive(this);
				return false;
			}

			if (PenWidth != entity.PenWidth) {
				GC.KeepAlive(this);
				return false;
			}

			if (PenPattern != entity.PenPattern) {
				GC.KeepAlive(this);
				return false;
			}

			if (HatchStyle != entity.HatchStyle) {
				GC.KeepAlive(this);
				return false;
			}

			if (HatchStyleType != entity.HatchStyleType) {
				GC.KeepAlive(this);
				return false;
			}

			if (HatchPitch != entity.HatchPitch) {
				GC.KeepAlive(this);
				return false;
			}

			if (HatchWidth != entity.HatchWidth) {
				GC.KeepAlive(this);
				return false;
			}

			if (Paint != entity.Paint) {
				GC.KeepAlive(this);
				return false;
			}

			if (AlwaysPaint != entity.AlwaysPaint) {
				GC.KeepAlive(this);
				return false;
			}

			if (CGColor != entity.CGColor) {
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 複数のエンティティを結合または除外可能か判定
		/// </summary>
		/// <param name="dbEntity">比較元エンティティ</param>
		/// <returns>true:可能 false:不可能</returns>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity) {
			if (!(dbEntity is Entity entity)) {
				return false;
			}

			// Non-entities never match; otherwise the answer comes from the virtual IsNearShape,
			// which is false by default.
			return IsNearShape(entity);
		}

		/// <summary>
		/// 範囲で<see cref="PenColor"/>、<see cref="PenWidth"/>、<see cref="PenPattern"/>を使用するか判定
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>true:使用する false:使用しない</returns>
		public virtual bool IsUseSingleByLayer(IDrawingSurface drawingSurface) {
			// The default ignores the surface and returns the entity's own flag.
			return UseSingleByLayer;
		}

		/// <summary>
		/// データベースに追加・削除された場合のイベント
		/// </summary>
		/// <param name="arg">イベントパラメータ</param>
		public override void AddToDatabaseEvent(DatabaseEventArg arg) {
			base.AddToDatabaseEvent(arg);
			// The base handler runs first; only Create clears externalProperties.
			if (arg == DatabaseEventArg.Create) {
				externalProperties = null;
			}
		}

		/// <summary>
		/// 画像個別情報のID取得
		/// </summary>
		/// <param name="imageIDs">IDコレクション</param>
		public override void UseEmbeddedImageInfo(StringCollection imageIDs) {
			// Only embedded images are collected, and each ID is added once, even if several
			// properties share it.
			var imgeInfog = imageProperties;
			if (imgeInfog != null) {
				foreach (ImageProperty infog in imgeInfog) {
					if (!infog.Embedded) {
						continue;
					}

					if (!imageIDs.Contains(infog.EmbeddedID)) {
						imageIDs.Add(infog.EmbeddedID);
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 外部拡張キャッシュをクリア
		/// </summary>
		protected virtual void ClearExternalPartsPropertyCache() { }
		#endregion
	}
}
