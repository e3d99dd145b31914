/*
 * Part of the Diffuser entity. It builds the drag handles that start a pipe or duct from a
 * diffuser's free connection sides, mirrors the part's placement, guards the end of a measured
 * move, and decides whether two diffusers count as the same shape. CreateTrackers starts from the
 * base handles. It then adds handles for one kind group, chosen by the kind predicates at the end:
 * attached chamber sides, own sides, or hood faces. Box-type kinds get extra handles on top of
 * that. IsNearShape runs the base check first and then compares kind-specific sizes. The kind
 * predicates compare EntityTypeName with a fixed string.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Vector = ValleLia.Math.Point;
namespace ValleLia.Entities.Facility {
	public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser {
		//////////////////////////////////////////////////////////////////////
		#region 生成メソッド
		/// <summary>
		/// TrackerList
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {
			// Invalid parameters give no handles at all, not even the base ones.
			if(! this.CheckParameters(null)) {
				return null;
			}
			// The base list may be null. It is only replaced by an empty list after the
			// offset-pipe step below.
			Trackers trackers = base.CreateTrackers(drawingSurface);
			//2018/02/10
			if(Application.PlanMode && this.CanExtendChainedItem(drawingSurface) && this.SinglePaperMode) {
				return trackers;
			}
			//2022/07/05 Orthoの対応
			if(IsNozzle() || IsPanker() || IsBendcap() || IsGallery2()) {
				this.OffsetPipeCreateTracker(trackers, drawingSurface);
			}
			if(trackers == null) {
				trackers = new Trackers();
			}
			Tracker tracker = null;
			//2018/02/23
			//2019/01/15
			if((this.IsRegister2() || this.IsAnemo2() || this.IsPan2() || this.IsLinear2()) && this.IsPlaneView(drawingSurface) && this.canSingleDepiction(drawingSurface)) {
				Chamber chamber = GetConnectedBox();
				// Nothing is added unless the chamber is also drawn singly and hidden in that
				// plan.
				if(chamber != null && chamber.canSingleDepiction(drawingSurface) && chamber.HidePlaneSingle) {
					// A chamber already joined to a duct gets one handle. It sits at whichever of
					// this diffuser's connect points projects closest to the point of chained item
					// 1.
					if(chamber.IsConnectingDuct()) {
						ChainedItem chainedItem = chamber.get_ChainedItem(1);
						if(chainedItem != null && chainedItem.ConnectEnd) {
							PointArray points = this.GetConnectHandlePoints(true);
							if(points != null && points.Count > 0) {
								Point point, minPoint;
								minPoint = points[0];
								point = points[0];
								Point p1 = chainedItem.Project(point);
								double minDistanse = chainedItem.Point.Distance(p1);
								// Strict "<" keeps the earliest point on ties. With projected
								// distances 5, 3, 3 the second point wins.
								for(int i=1; i<points.Count; i++) {
									point = points[i];
									Point p2 = chainedItem.Project(point);
									double distanse = chainedItem.Point.Distance(p2);
									if(distanse < minDistanse) {
										minPoint = points[i];
										minDistanse = distanse;
									}
								}
								// The fourth field is the connection number the command will
								// extend: 1, the chamber's duct connection.
								string info = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", drawingSurface.LayoutID, drawingSurface.ViewportID, chamber.ID, 1, minPoint);
								tracker = base.CreateBasicTracker(drawingSurface, minPoint, "Cmd.Facility.PipingCreate.Duct", info);
								if(tracker != null) {
									tracker.ClientColorNo	= SystemColorNo.Virtual;
									tracker.Type			= TrackerType.Rectangle;
									tracker.CursorName		= "Move";
									tracker.Mode			= TrackerMode.Edit;
									trackers.Add(tracker);
								}
							}
						}
					} else {
						//2017/06/13
						//2024/09/05 複合ボックスで、接続側のトラッカーが半分点線で表示されない不具合
						PointArray points = GetConnectHandlePoints(true);
						// The handle points are dropped to the chamber centre's height, so they
						// line up with the box that is drawn.
						Point boxPoint = chamber.GetCenterPoint();
						double z = boxPoint.Z;
						for(int i=0; i<points.Count; i++) {
							Point point1 = points[i];
							point1.Z = z;
							points[i] = point1;
						}
						PointArray pointArray1 = new PointArray();
						PointArray pointArray2 = new PointArray();
						// Only branch connections (negative No) are collected. Their points and
						// directions are put into view coordinates. Directions lose Z so that the
						// side test below works in the view plane.
						if(chamber.ChainedItems != null) {
							foreach(ChainedItem chainedItem1 in chamber.ChainedItems.Dictionary.Values) {
								if(chainedItem1.No < 0) {
									Point point2 = chainedItem1.Point * (Matrix) drawingSurface.TransformMatrix;
									pointArray1.Add(point2);
									Point point3 = chainedItem1.Vector * (Matrix) drawingSurface.TransformMatrix;
									point3.Z = 0;
									pointArray2.Add(point3);
								}
							}
						}
						foreach(Point point4 in points) {
							bool sideTaken = false;
							for(int j = 0; j < pointArray1.Count; j ++) {
								// The handle's offset from the base point, in view coordinates. A
								// positive ComponentsOfVector against a branch direction marks
								// that side as already used.
								Point point5 = (point4 * (Matrix) drawingSurface.TransformMatrix) - ((Point) this.BasePoint * (Matrix) drawingSurface.TransformMatrix);
								Point point6 = pointArray2[j];
								if(point5.ComponentsOfVector(point6) > 0) {
									// Linear2 marks the side as taken only when the handle also
									// lies within 0.001 in XY of the line through the branch point
									// along its direction. A linear diffuser can have more than
									// one handle on the same side.
									if(this.IsLinear2()) {
										Point point7 = (point4 * (Matrix) drawingSurface.TransformMatrix);
										Point point8 = pointArray2[j];
										Point point9 = pointArray1[j] + point8;
										if(Line.DistanceXY(pointArray1[j], point9, point7) < 0.001) {
											sideTaken = true;
										}
									} else {
										sideTaken = true;
									}
								}
							}
							if(! sideTaken) {
								string info = null;
								if(chamber != null) {
									// The new connection number is one below the existing ones.
									// With 2 chained items it is -1-2 = -3. The count comes from
									// this diffuser, while the ID is the chamber's.
									info = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", drawingSurface.LayoutID, drawingSurface.ViewportID, chamber.ID, -1 - this.ChainedItems.Count, point4);
								}
								tracker = base.CreateBasicTracker(drawingSurface, point4, "Cmd.Facility.PipingCreate.Box", info);
								if(tracker != null) {
									tracker.ClientColorNo = SystemColorNo.Virtual;
									tracker.Type = TrackerType.Rectangle;
									tracker.CursorName = "Move";
									tracker.Mode = TrackerMode.Edit;
									trackers.Add(tracker);
								}
							}
						}
					}
				}
				//2019/01/15
			} else if(this.IsSmoke2() && this.IsPlaneView(drawingSurface) && this.canSingleDepiction(drawingSurface)) {
				PointArray points = GetConnectHandlePoints(true);
				PointArray pointArray1 = new PointArray();
				PointArray pointArray2 = new PointArray();
				if(ChainedItems != null && ChainedItems.Count > 0) {
					foreach(ChainedItem chainedItem1 in ChainedItems.Dictionary.Values) {
						if(chainedItem1.No < 0) {
							Point point2 = chainedItem1.Point * (Matrix) drawingSurface.TransformMatrix;
							pointArray1.Add(point2);
							Point point3 = chainedItem1.Vector * (Matrix) drawingSurface.TransformMatrix;
							point3.Z = 0;
							pointArray2.Add(point3);
						}
					}
				}
				foreach(Point point4 in points) {
					bool sideTaken = false;
					for(int j = 0; j < pointArray1.Count; j ++) {
						Point point5 = (point4 * (Matrix) drawingSurface.TransformMatrix) - ((Point) this.BasePoint * (Matrix) drawingSurface.TransformMatrix);
						Point point6 = pointArray2[j];
						if(point5.ComponentsOfVector(point6) > 0) {
							sideTaken = true;
						}
					}
					if(! sideTaken) {
						string info = null;
						//2019/12/04
						info = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", drawingSurface.LayoutID, drawingSurface.ViewportID, this.ID, -1 - this.ChainedItems.Count, point4);
						tracker = base.CreateBasicTracker(drawingSurface, point4, "Cmd.Facility.PipingCreate.Box", info);
						if(tracker != null) {
							tracker.ClientColorNo = SystemColorNo.Virtual;
							tracker.Type = TrackerType.Rectangle;
							tracker.CursorName = "Move";
							tracker.Mode = TrackerMode.Edit;
							trackers.Add(tracker);
						}
					}
				}
			} else if(this.IsHood()) {	//レンジフード
				//2024/10/02
				var chamber = this.GetConnectableBox();
				// Two boxes are used. The first is always the one that faces are tested on. The
				// second, obtained for the drawing surface, gives the handle position when the
				// hood is drawn singly.
				var chamber2 = this.GetConnectableBox(drawingSurface);
				//2024/06/30 テーパー対応
				//2024/10/10
				if(HoodTaper) {
					double w2 = (double)StringConvert.ToDouble(this.GetPropertyValue("W2(横)"));
					double h2 = (double)StringConvert.ToDouble(this.GetPropertyValue("H2(縦)"));
					double l1 = (double)StringConvert.ToDouble(this.GetParameter("L1(長さ)"));
					chamber.Width = w2;
					chamber.Height = h2;
					Vector vector = chamber.Normal * (chamber.Depth - l1);
					chamber.Center += vector;
					chamber.Depth = l1;
					//現在パイプが接続されていないチャンバーの辺にトラッカーを表示する類似処理が他にもあり、 そちらにもテーパー対応のコードを追加した
				}
				PointArray pointArray1 = new PointArray();
				PointArray pointArray = new PointArray();
				// Every face except index 1 is a candidate. A face is skipped when a chained item
				// already points from the box's normal-side centre toward that face's centre.
				for(int i = 0; i < 6; i ++) {
					if(i != 1) { 
						Vector direction = chamber.Normal * chamber.Depth * 0.5;
						Point startPoint = chamber.Center + direction;
						Vector vector1 = chamber.get_Plane(i).Center - startPoint;
						Vector unitVector = vector1.UnitVector();
						List<short> vectorlist = null;
						if(this.ChainedItems != null) {
							vectorlist = this.ChainedItems.FindVectors(unitVector);
							if(vectorlist != null && vectorlist.Count > 0) {
								continue;
							}
						}
						
						// Both lists are filled at the same index, so pointArray1[i] always
						// matches pointArray[i].
						pointArray.Add(chamber.get_Plane(i).Center);
						pointArray1.Add(chamber2.get_Plane(i).Center);
					}
				}
				if(pointArray != null && pointArray.Count > 0) {
					bool canSingleDepiction = this.canSingleDepiction(drawingSurface);
					for(int i=0; i < pointArray.Count; i ++) {
						Point c = pointArray[i];
						Point point2;						
						// The handle is placed on the drawing-surface box face when drawn singly,
						// otherwise on the model box face. The reference point c always comes from
						// the model box.
						if(canSingleDepiction) {
							point2 = pointArray1[i];
							tracker = this.CreatePipeCreateTracker(drawingSurface, this.ID, -1, point2, c);
							if(tracker != null) {
								tracker.Mode = TrackerMode.Select;
								// Hood handles go to the front of the list in Select mode, unlike
								// the Edit-mode handles that are appended elsewhere.
								trackers.Insert(0, tracker);
							}
						} else {
							point2 = pointArray[i];
							tracker = this.CreatePipeCreateTracker(drawingSurface, this.ID, -1, point2, c);
							if(tracker != null) {
								tracker.Mode = TrackerMode.Select;
								trackers.Insert(0, tracker);
							}
						}
					}
				}
			}
			//2022/05/01
			if(IsEnabledHaveBox()) {
				var chamber = this.GetConnectableBox();
				for(int i = 2; i < 6; i ++) {
					//四角の四辺の中心点のポイントを取得
					Rectangle plane = chamber.get_Plane(i);
					Point centerPoint = plane.Center;
					bool exist = false;
					// Without a chained-item collection no side handle is made for any face.
					if(this.ChainedItems == null) {
						continue;
					}
					// This equals Count > 0. Branches are looked up by number from -1 down to
					// -Count.
					if(this.ChainedItems.Count + 1 > 1) {
						for(short j = -1; j >= (short) (- this.ChainedItems.Count);j --) {
							ChainedItem defaultBranchItem = this.get_ChainedItem(j);
							if(defaultBranchItem != null) {
								Vector direction = chamber.Normal*chamber.Depth*0.5;
								Vector direction1 = centerPoint - (chamber.Center + direction);
								Vector unitVector = direction1.UnitVector();
								// A side counts as used when the unit direction from the box's
								// normal-side centre to the face centre is near a branch's vector.
								if(unitVector.IsNear(defaultBranchItem.Vector)) {
									exist = true;
									break;
								}
							}
						}
					}
					// Gallery never gets a handle on face 3, whether or not a branch uses it.
					if(IsGallery() && i == 3) {
						continue;
					}
					
					if(! exist) {
						string info = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", drawingSurface.LayoutID, drawingSurface.ViewportID,this.ID, -1 - this.ChainedItems.Count, centerPoint); 
						//この形状は不規則なためここで決めて対応。
						//2025/06/27
						tracker = null;
						// The command depends on the kind. Anemo and Pan use Duct3. Linear uses
						// Duct2, and only on faces 2 and 4. Every other box kind uses Duct2 on all
						// free faces.
						if(IsAnemo() || IsPan()) {
							tracker = base.CreateBasicTracker(drawingSurface, centerPoint, "Cmd.Facility.PipingCreate.Duct3", info);
						} else if(IsLinear()) {
							if(i == 2 || i == 4) {
								tracker = base.CreateBasicTracker(drawingSurface, centerPoint, "Cmd.Facility.PipingCreate.Duct2", info);
							}
						} else {
							tracker = base.CreateBasicTracker(drawingSurface, centerPoint, "Cmd.Facility.PipingCreate.Duct2", info);
						}
						
						if(tracker != null) {
							tracker.ClientColorNo = SystemColorNo.Virtual;
							tracker.Type = TrackerType.Rectangle;
							tracker.CursorName = "Move";
							tracker.Mode = TrackerMode.Edit;
							trackers.Add(tracker);
						}
					}

				}
			}
			// Keeps this entity reachable until the handles are built and returned.
			System.GC.KeepAlive(this);
			return trackers;
		}
		/// <summary>
		/// 実体の文字列表現
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			// The entity kind string is what the kind predicates below compare against.
			return this.EntityTypeName;
		}
		#endregion
		//////////////////////////////////////////////////////////////////////
		#region 動作メソッド
		/// <summary>
		/// 鏡像変換
		/// </summary>
		public override void Reverse(ReverseArg arg) {
			// The backup is taken before any change, so the whole mirror can be restored.
			base.Backup();
			//	ベースポイントを原点に
			Point point1 = ((Point) this.BasePoint - (Point) arg.BasePoint);
			this.BasePoint = point1;
			PartsAlignmentInfo partsAlignmentInfo3 = this.PartsAlignmentInfo;
			partsAlignmentInfo3.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			// The adjusted alignment info only takes effect once it is assigned back through the
			// property.
			this.PartsAlignmentInfo = partsAlignmentInfo3;
			//	ベースポイントを戻す
			Point point2 = ((Point) this.BasePoint + (Point) arg.BasePoint);
			this.BasePoint = point2;
			// Each set axis flag toggles ReverseX. With X and Y both set it flips twice and ends
			// unchanged. Each set flag recomputes the matrix from the same arguments, so the last
			// computed one is applied. With no flag set the matrix stays Identity.
			if(arg.PartsReverse) {
				Matrix matrix = Matrix.Identity;
				PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
				if(arg.ReverseX) {
					partsAlignmentInfo.ReverseX = ! partsAlignmentInfo.ReverseX;
					Vector yVector = partsAlignmentInfo.YVector;
					matrix = partsAlignmentInfo.GetReverseMatrix((Vector) yVector, (Vector) partsAlignmentInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if(arg.ReverseY) {
					partsAlignmentInfo.ReverseX = ! partsAlignmentInfo.ReverseX;
					Vector yVector = partsAlignmentInfo.YVector;
					matrix = partsAlignmentInfo.GetReverseMatrix((Vector) yVector, (Vector) partsAlignmentInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if(arg.ReverseZ) {
					partsAlignmentInfo.ReverseX = ! partsAlignmentInfo.ReverseX;
					Vector yVector = partsAlignmentInfo.YVector;
					matrix = partsAlignmentInfo.GetReverseMatrix((Vector) yVector, (Vector) partsAlignmentInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				// The direction and normal are transformed by the chosen matrix before the info is
				// stored back.
				partsAlignmentInfo.Vector *= matrix;
				partsAlignmentInfo.Normal *= matrix;
				this.PartsAlignmentInfo = partsAlignmentInfo;
			}
		}
		/// <summary>
		/// 移動終了処理
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg) {
			// A move onto the same named point changes nothing, so no backup is taken and false is
			// returned.
			if(arg.BasePointName == arg.MovePointName) {
				System.GC.KeepAlive(this);
				return false;
			}
			// The backup is taken before returning true, so the caller's move can be undone.
			base.Backup();
			return true;
		}
		//2017/06/19 
		//面取りの形状が違うパイプを判定するために、 同一判定をオーバーライド
		//IsSimilarShape も検討したが、 配置時のバックアップをとって確認して、 モデリング中に工事などの項目を入力したのでは
		//エンティティの同一判定の処理では違うものに見えてしまいそうだったのでIsNearShape
		/// <summary>
		/// すぐ近くにある実体かどうか
		/// </summary>
		/// <param name="entity">対象の実体</param>
		public override bool IsNearShape(Entity entity) {
			//2017/07/05
			Diffuser diffuser = entity as Diffuser;
			// Any non-diffuser is never a match, even before the base comparison runs.
			if(diffuser == null) {
				return false;
			}
			//2017/10/26
			if(!base.IsNearShape(entity)) {
				return false;
			}
			//2020/09/10 給排の区別を判定に追加
			if(! this.IsHood()) {
				string shapeDelineation = this.GetPropertyValue("給排の区別");
				string shapeDelineation2 = diffuser.GetPropertyValue("給排の区別");
				if(shapeDelineation != shapeDelineation2) {
					System.GC.KeepAlive(this);
					return false;
				}
			}
			//2017/12/01
			if(! this.IsRegister2() && ! this.IsSmoke2()) {
				if(this.IsLinear2()) {
					//2021/09/24
					if(this.PartsID.FolderFullID == PartsID.GetDiffuserCLPartsID().FolderFullID) {
						if(StringConvert.ToInt32(this.GetPropertyValue("羽根数")) != StringConvert.ToInt32(diffuser.GetPropertyValue("羽根数"))) {
							System.GC.KeepAlive(this);
							return false;
						}
					}
					double length = (double) StringConvert.ToDouble(this.GetPropertyValue("長さ"));
					double otherLength = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("長さ"));
					// Calc.IsNearValue is used, so sizes equal within its tolerance still match.
					if(! Calc.IsNearValue(length, otherLength)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double width = (double) StringConvert.ToDouble(this.GetPropertyValue("幅"));
					double otherWidth = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("幅"));
					if(! Calc.IsNearValue(width, otherWidth)) {
						System.GC.KeepAlive(this);
						return false;
					}
				} else if(this.IsWeatherCover()) {
					// The weather cover compares its six parametric dimensions, read through
					// GetParametricValue rather than the property values.
					double width = (double) StringConvert.ToDouble(this.GetParametricValue("W(幅)"));
					double otherWidth = (double) StringConvert.ToDouble(diffuser.GetParametricValue("W(幅)"));
					if(! Calc.IsNearValue(width, otherWidth)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double height = (double) StringConvert.ToDouble(this.GetParametricValue("H(高さ)"));
					double otherHeight = (double) StringConvert.ToDouble(diffuser.GetParametricValue("H(高さ)"));
					if(! Calc.IsNearValue(height, otherHeight)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double depth = (double) StringConvert.ToDouble(this.GetParametricValue("D(厚み)"));
					double otherDepth = (double) StringConvert.ToDouble(diffuser.GetParametricValue("D(厚み)"));
					if(! Calc.IsNearValue(depth, otherDepth)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double cutHeight = (double) StringConvert.ToDouble(this.GetParametricValue("L(カット部の高さ)"));
					double otherCutHeight = (double) StringConvert.ToDouble(diffuser.GetParametricValue("L(カット部の高さ)"));
					if(! Calc.IsNearValue(cutHeight, otherCutHeight)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double frameWidth = (double) StringConvert.ToDouble(this.GetParametricValue("W2(外枠の幅)"));
					double otherFrameWidth = (double) StringConvert.ToDouble(diffuser.GetParametricValue("W2(外枠の幅)"));
					if(! Calc.IsNearValue(frameWidth, otherFrameWidth)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double frameHeight = (double) StringConvert.ToDouble(this.GetParametricValue("H2(外枠の高さ)"));
					double otherFrameHeight = (double) StringConvert.ToDouble(diffuser.GetParametricValue("H2(外枠の高さ)"));
					if(! Calc.IsNearValue(frameHeight, otherFrameHeight)) {
						System.GC.KeepAlive(this);
						return false;
					}
				} else if(this.IsGallery2()) {
					double width = (double) StringConvert.ToDouble(this.GetPropertyValue("幅"));
					double otherWidth = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("幅"));
					if(! Calc.IsNearValue(width, otherWidth)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double height = (double) StringConvert.ToDouble(this.GetPropertyValue("高さ"));
					double otherHeight = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("高さ"));
					if(! Calc.IsNearValue(height, otherHeight)) {
						System.GC.KeepAlive(this);
						return false;
					}
				//2020/05/11
				} else if(this.IsHood()) {
					double horizontal = (double) StringConvert.ToDouble(this.GetPropertyValue("横"));
					double otherHorizontal = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("横"));
					if(! Calc.IsNearValue(horizontal, otherHorizontal)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double vertical = (double) StringConvert.ToDouble(this.GetPropertyValue("縦"));
					double otherVertical = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("縦"));
					if(! Calc.IsNearValue(vertical, otherVertical)) {
						System.GC.KeepAlive(this);
						return false;
					}
					double height = (double) StringConvert.ToDouble(this.GetPropertyValue("高さ"));
					double otherHeight = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("高さ"));
					if(! Calc.IsNearValue(height, otherHeight)) {
						System.GC.KeepAlive(this);
						return false;
					}
					//2024/10/10
					if(HoodTaper != diffuser.HoodTaper) {
						System.GC.KeepAlive(this);
						return false;
					}
					if(HoodTaper) {
						double horizontal2 = (double) StringConvert.ToDouble(this.GetPropertyValue("W2(横)"));
						double otherHorizontal2 = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("W2(横)"));
						if(! Calc.IsNearValue(horizontal2, otherHorizontal2)) {
							System.GC.KeepAlive(this);
							return false;
						}
						// The taper height is read with GetParameter, as in CreateTrackers, while
						// the other taper values are read as property values.
						double vertical2 = (double) StringConvert.ToDouble(this.GetParameter("H2(縦)"));
						double otherVertical2 = (double) StringConvert.ToDouble(diffuser.GetParameter("H2(縦)"));
						if(! Calc.IsNearValue(vertical2, otherVertical2)) {
							System.GC.KeepAlive(this);
							return false;
						}
						double length1 = (double) StringConvert.ToDouble(this.GetPropertyValue("L1(長さ)"));
						double otherLength1 = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("L1(長さ)"));
						if(! Calc.IsNearValue(length1, otherLength1)) {
							System.GC.KeepAlive(this);
							return false;
						}
						double length2 = (double) StringConvert.ToDouble(this.GetPropertyValue("L2(長さ)"));
						double otherLength2 = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("L2(長さ)"));
						if(! Calc.IsNearValue(length2, otherLength2)) {
							System.GC.KeepAlive(this);
							return false;
						}
						//方向が変わるだけで幅と高さは同じだが同一判定になってしまうためここで判定する必要あり
						string horizontalAlign = this.GetPropertyValue("揃え(横)");
						string otherHorizontalAlign = diffuser.GetPropertyValue("揃え(横)");
						if(horizontalAlign != otherHorizontalAlign) {
							System.GC.KeepAlive(this);
							return false;
						}
						string verticalAlign = this.GetPropertyValue("揃え(縦)");
						string otherVerticalAlign = diffuser.GetPropertyValue("揃え(縦)");
						if(verticalAlign != otherVerticalAlign) {
							System.GC.KeepAlive(this);
							return false;
						}
						// The offsets place the taper end. They are compared within tolerance,
						// like the sizes.
						double offsetX = (double) StringConvert.ToDouble(this.GetPropertyValue("OffsetX"));
						double otherOffsetX = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("OffsetX"));
						if(! Calc.IsNearValue(offsetX, otherOffsetX)) {
							System.GC.KeepAlive(this);
							return false;
						}
						double offsetY = (double) StringConvert.ToDouble(this.GetPropertyValue("OffsetY"));
						double otherOffsetY = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("OffsetY"));
						if(! Calc.IsNearValue(offsetY, otherOffsetY)) {
							System.GC.KeepAlive(this);
							return false;
						}
					}
				}
			} else {
				double horizontalSize = (double) StringConvert.ToDouble(this.GetPropertyValue("横サイズ"));
				double otherHorizontalSize = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("横サイズ"));
				if(! Calc.IsNearValue(horizontalSize, otherHorizontalSize)) {
					System.GC.KeepAlive(this);
					return false;
				}
				double verticalSize = (double) StringConvert.ToDouble(this.GetPropertyValue("縦サイズ"));
				double otherVerticalSize = (double) StringConvert.ToDouble(diffuser.GetPropertyValue("縦サイズ"));
				if(! Calc.IsNearValue(verticalSize, otherVerticalSize)) {
					System.GC.KeepAlive(this);
					return false;
				}
			}
			// Reached only when the base check and every check for this kind passed.
			return true;
		}
		#endregion
		//////////////////////////////////////////////////////////////////////
		#region 内部判定メソッド
		/// <summary>
		/// 表裏面の図面枠を作るかどうか
		/// </summary>
		/// <returns></returns>
		protected override bool IsDisplayInsulation() {
			// This class always reports false, whatever the base class would decide.
			return false;
		}
		#endregion
		//////////////////////////////////////////////////////////////////////
		#region 判定メソッド
		/// <summary>
		/// Cube型かどうかを返します。
		/// </summary>
		/// <returns>Cube型の時は true、それ以外の時は false</returns>
		public bool IsCube() {
			// The check is an exact, case-sensitive string comparison on the entity kind name. The
			// other predicates below work the same way.
			bool result = (this.EntityTypeName == "Facility.Diffuser.Cube");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Slender型かどうかを返します。
		/// </summary>
		/// <returns>Slender型の時は true、それ以外の時は false</returns>
		public bool IsSlender() {
			bool result = (this.EntityTypeName == "Facility.Diffuser.Slender");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// アネモ型かどうかを返します。
		/// </summary>
		/// <returns>アネモ型の時は true、それ以外の時は false</returns>
		public bool IsAnemo() {
			bool result = (this.EntityTypeName == "Facility.Diffuser.Anemo");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// パン型かどうかを返します。
		/// </summary>
		/// <returns>パン型の時は true、それ以外の時は false</returns>
		public bool IsPan() {
			bool result = (this.EntityTypeName == "Facility.Diffuser.Pan");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// レジスター型かどうかを返します。
		/// </summary>
		/// <returns>レジスター型の時は true、それ以外の時は false</returns>
		public bool IsRegister() {
			bool result = (this.EntityTypeName == "Facility.Diffuser.Register");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// 直線型かどうかを返します。
		/// </summary>
		/// <returns>直線型の時は true、それ以外の時は false</returns>
		public bool IsLinear() {
			bool result = (this.EntityTypeName == "Facility.Diffuser.Linear");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// ノズル型かどうかを返します。
		/// </summary>
		/// <returns>ノズル型の時は true、それ以外の時は false</returns>
		public bool IsNozzle() {
			// Together with Panker, Bendcap and Gallery2, this kind makes CreateTrackers add the
			// offset pipe handles.
			bool result = (this.EntityTypeName == "Facility.Diffuser.Nozzle");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// セミダウンドラフト排煙口型かどうかを返します。
		/// </summary>
		/// <returns>セミダウンドラフト排煙口型の時は true、それ以外の時は false</returns>
		public bool IsPanker() {
			bool result = (this.EntityTypeName == "Facility.Diffuser.Panker");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// 魚尾型かどうかを返します。
		/// </summary>
		/// <returns>魚尾型の時は true、それ以外の時は false</returns>
		public bool IsBendcap() {
			bool result = (this.EntityTypeName == "Facility.Diffuser.Bendcap");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// ギャラリー型かどうかを返します。
		/// </summary>
		/// <returns>ギャラリー型の時は true、それ以外の時は false</returns>
		public bool IsGallery() {
			// A Gallery never gets a side handle on box face 3 in CreateTrackers.
			bool result = (this.EntityTypeName == "Facility.Diffuser.Gallery");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// 排煙口型かどうかを返します。
		/// </summary>
		/// <returns>排煙口の時は true、それ以外の時は false</returns>
		public bool IsSmoke() {
			// This predicate checks only the plain Smoke name. CreateTrackers and IsNearShape use
			// IsSmoke2 instead.
			bool result = (this.EntityTypeName == "Facility.Diffuser.Smoke");
			System.GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// ウェザーカバー型かどうかを返します。
		/// </summary>
		/// <returns>ウェザーカバーの時は true、それ以外の時は false</returns>
		public bool IsWeatherCover() {
			// CreateTrackers does not use this predicate. IsNearShape uses it to compare the six
			// weather-cover dimensions.
			bool result = (this.EntityTypeName == "Facility.Diffuser.WeatherCover");
			System.GC.KeepAlive(this);
			return result;
		}
		#endregion
	}
}
