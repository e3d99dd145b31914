/*
 * Holds the separator's data and geometry: the width list, the formatted size text, and the two
 * ways of building and drawing connectors. For flexible nodes, SetChainedItemFlexibleNode rebuilds
 * up to four connectors. Each must carry a refrigerant pipe size, and each is pushed outward by
 * lengths derived in GetDoubleSize. The junction form instead gets four fixed connectors sized
 * from the width. GetPrimitivesFlexibleNode draws from those connectors, either as a single-line
 * symbol or as double-line rounded-rectangle solids, using GetArcData for bends. A "ルーツ位置" of "③"
 * swaps roles so that connection 3 is the incoming pipe. The refrigerant size text is formatted
 * and parsed here and handed to the route's container.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Primitives.Line;
using Arc = ValleLia.Primitives.Arc;
using Circle = ValleLia.Primitives.Circle;
using TriangleFace = ValleLia.Primitives.TriangleFace;

namespace ValleLia.Entities.Facility
{
	[Serializable]
	public partial class Separator : DuctParts
	{
		//=== データ変数 ===
		// 追加データ
		//	[0] 幅
		
		public virtual object this[int no]
		{
			// An index outside the data list reads as null, and writing to it is ignored.
			get
			{
				// 配列
                if (no >= 0 & no < data.Count) {
                	object tmp = data[no];
                	GC.KeepAlive(this);
                	return tmp;
                }
                GC.KeepAlive(this);
                return null;
			}
			set
			{
				// 配列
				if (no >= 0 & no < data.Count) {
				    // Values are compared by reference, so assigning an equal number boxed anew
				    // still counts as a change and triggers Backup.
				    if (object.ReferenceEquals(data[no], value) == true) {
				    	//値変更なし
				    	GC.KeepAlive(this);
				    } else {
				    	Backup();
				    	data[no] = value;
				    	GC.KeepAlive(this);
				    }
                } else {
			        GC.KeepAlive(this);
		        }
			}
		}
		public List<object> Data
		{
			get
			{
				return this.data;
			}
			set
			{
				// The list reference itself is stored after Backup; it is not copied.
				Backup();
				this.data = value;
			}
		}
		public string FormatedSize
		{
			get
			{
				short i;
				string ret = "";
				int j;
				string lf;
				string sf;
				string cs;
				string hs;
				string rs;
				string re;
				string nc;
				string dn;
				string mn;
				double refrigerantPipeSize2W;
				double refrigerantPipeSize2H;
				double refrigerantPipeSize3W;

				// An unfixed size and a missing connection set are handled before any size is
				// read.
				if (this.UnfixedSize == true) {
					GC.KeepAlive(this);
					return "[サイズ未定]";
				}
				if (this.ChainedItems == null) {
					GC.KeepAlive(this);
					return "";
				}

				// Connections 1 to 4 are joined in order. Pair sizes read "gasφ(liquidφ)", triple
				// sizes "gasφ,gas2φ(liquidφ)" and others "insideφ". For example, pair 15.88/9.52
				// on connection 1 and 12.7/6.35 on connection 3 give "15.88φ(9.52φ)×12.7φ(6.35φ)".
				if (this.IsFlexibleNodeType() == true) {
					lf = "";
					for (j = 1; j < 5; j++) {
						i = (short)j;
						if (ChainedItems.ContainsKey(i)) {
							if (this.get_ChainedItem(i).Size.IsRefrigerantPipe3Type() == true) {
								mn = this.get_ChainedItem(i).Size.GasInside.ToString();
								refrigerantPipeSize3W = this.get_ChainedItem(i).Size.Gas2Inside;
								dn = refrigerantPipeSize3W.ToString();
								refrigerantPipeSize2H = this.get_ChainedItem(i).Size.LiquidInside;
								cs = refrigerantPipeSize2H.ToString();
								nc = "φ)";
								hs = "φ(";
								re = "φ,";
								ret = ret + lf + mn + re + dn + hs + cs + nc;
							} else if (this.get_ChainedItem(i).Size.IsRefrigerantPipe2Type() == true) {
								refrigerantPipeSize2W = this.get_ChainedItem(i).Size.GasInside;
								dn = refrigerantPipeSize2W.ToString();
								refrigerantPipeSize2H = this.get_ChainedItem(i).Size.LiquidInside;
								cs = refrigerantPipeSize2H.ToString();
								re = "φ(";
								nc = "φ)";
								ret = ret + lf + dn + re + cs + nc;
							} else {
								refrigerantPipeSize2W = this.get_ChainedItem(i).Size.Inside;
								rs = refrigerantPipeSize2W.ToString();
								nc = "φ";
								ret = ret + lf + rs + nc;
							}
						}
						// The separator is empty only on the first pass, so every connection other
						// than number 1 is prefixed with "×".
						lf = "×";
					}
					
				} else if (ChainedItems.ContainsKey(1)) {
					// The junction form shows only connection 1 as "gasφ×liquidφ", for example
					// "12.7φ×6.35φ".
					refrigerantPipeSize2W = this.get_ChainedItem(1).Size.GasInside;
					dn = refrigerantPipeSize2W.ToString();
					refrigerantPipeSize2H = this.get_ChainedItem(1).Size.LiquidInside;
					sf = refrigerantPipeSize2H.ToString();
					nc = "φ";
					ret = dn + "φ×" + sf + nc;
				}
				
				GC.KeepAlive(this);
				return ret;
			}
		}
		
		//=== 共通コード ===
		//描画用プリミティブ取得（フレキ管用）
		private ValleLia.Primitives.Primitives GetPrimitivesFlexibleNode(IDrawingSurface drawingSurface)
		{
			// Default roles: connection 1 is the incoming pipe, 2 the branch on the opposite side,
			// and 3 and 4 the outlets.
			ValleLia.Primitives.Primitives ret = new ValleLia.Primitives.Primitives();
			double Re = default;
			double Re1 = default;
			double Re2 = default;
			double Re3 = default;
			ChainedItem exitItem1;
			ChainedItem exitItem2;
			ChainedItem exitItem3;
			ChainedItem exitItem4;

			exitItem1 = this.get_ChainedItem(1);
			exitItem2 = this.get_ChainedItem(2);
			exitItem3 = this.get_ChainedItem(3);
			exitItem4 = this.get_ChainedItem(4);
			// With the root at "③" and no connection 4, connection 3 becomes the incoming pipe,
			// the branch is dropped, and 1 and 2 become the outlets.
			if (this.IsEqualsPartsData("ルーツ位置", "③") == true && exitItem4 == null) {
				exitItem1 = this.get_ChainedItem(3);
				exitItem2 = null;
				exitItem3 = this.get_ChainedItem(1);
				exitItem4 = this.get_ChainedItem(2);
			}
			// Drawing needs an incoming pipe, a first outlet and at least three connections;
			// otherwise null is returned at the end.
			if (exitItem1 != null && exitItem3 != null && ((this.ChainedItems.Count >= 3))) {
				PartsAlignmentInfo partsAlignment = this.PartsAlignmentInfo;
				// The view direction in model coordinates is the Z axis mapped through the
				// surface's reverse transform.
				Point viewNormal = Point.ZVector;
				Matrix tsm = drawingSurface.TransformReverseMatrix;
				viewNormal *= tsm;
				// A single-line symbol is drawn when the surface allows it; otherwise the else
				// branch builds double-line solids.
				if (this.canSingleDepiction(drawingSurface) == true) {
					Circle Circle;
					Point VectorEda;
					TriangleFace TriangleFace;
					Line Line;
					double ArcRadius;
					Point arcPoint;
					Point ArcVector;
					Point Normal;
					Point rEda1EndPoint;
					Point arcStartPoint;
					Point AEda1EndPoint;
					double radius;
					Point Residue;
					Point dV_W;
					Point vrPt;
					Point basePoint;
					Point BV_Normal;

					// A hidden single line, or a hidden mark scale below, draws only the
					// base-point primitives.
					if (this.get_SingleHide(drawingSurface.ViewportID) == true) {
						GC.KeepAlive(this);
						return this.GetPrimitivesBasePoint(drawingSurface);
					}

					// The branch-side vector defaults to the incoming YVector. When the view lies
					// along a model axis it is rebuilt as cross(incoming vector, view), which
					// keeps the symbol in the screen plane.
					Normal = exitItem1.Normal;
					VectorEda = exitItem1.YVector;
					if (viewNormal.IsParallel(Point.ZVector) == true || viewNormal.IsParallel(Point.YVector) == true || viewNormal.IsParallel(Point.XVector) == true) {

						VectorEda = Point.Cross(exitItem1.Vector, viewNormal);
						Normal = viewNormal;
					}

					double propertyMarkInterpolater = this.GetMarkInterpolater(drawingSurface);
					if (this.IsHideMarkScale(drawingSurface, propertyMarkInterpolater) == true) {
						return this.GetPrimitivesBasePoint(drawingSurface);
					}
					// currentSingleLength converts stored single lengths into drawing units: mark
					// scale / surface scale × interpolater, for example 2 / 0.5 × 1 = 4. Marks use
					// 0.8 × interpolater.
					double InverseOfViewScale = 1 / drawingSurface.TransformScale;
					double currentSingleLength = this.GetMarkScale(drawingSurface) * InverseOfViewScale * propertyMarkInterpolater;
					double BranchSingleLength = propertyMarkInterpolater * 0.8d;
					
					//= R計算 =
                	double EdaSingleLength = exitItem3.SingleLength;
                	// The triangle is equilateral: its height is cos 30° times the outlet single
                	// length and its base is the outlet single length. For length 2 at scale 1,
                	// the height is about 1.732 and the base corners lie ±1 to the side, giving
                	// sides of 2.
                	double RefrigerantTypeLen = (System.Math.Cos(30 * System.Math.PI / 180) * EdaSingleLength);
                	
                	// arcCenter is the triangle tip, reached by going out along the incoming pipe
                	// by its single length. EdaSingleLen is the midpoint of the triangle's base,
                	// back toward the base point.
                	Point arcCenter = partsAlignment.Point + (exitItem1.Vector * (exitItem1.SingleLength * currentSingleLength));
                	
                	Point EdaSingleLen = arcCenter + (-exitItem1.Vector * (RefrigerantTypeLen * currentSingleLength) * 1);
                	
                	// The two base corners lie half the outlet single length to either side along
                	// the branch-side vector.
                	Point dRightEndPoint = EdaSingleLen + (VectorEda * (exitItem3.SingleLength * 0.5d * currentSingleLength) * 1);
                	
                	Point dLeftEndPoint = EdaSingleLen + (-VectorEda * (exitItem3.SingleLength * 0.5d * currentSingleLength) * 1);
					
					// The main line starts behind the base point by the branch's single length
					// when a branch exists.
					Point BEda1StartPoint = partsAlignment.Point;
					if (exitItem2 != null) {
						Point T1Len = exitItem1.Vector * exitItem2.SingleLength * currentSingleLength;
						BEda1StartPoint -= T1Len;
					}
					
                	// Residue is the direction from the base point to arcCenter projected onto the
                	// view plane, and the start is moved along it by the mark length.
                	if (exitItem3.Vector.IsNear(viewNormal) == true || (exitItem4 != null && exitItem4.Vector.IsNear(viewNormal) == true)) {
                		//垂直方向への分岐の場合は、主ラインの始点を視線に垂直な方向へ修正
	                	Residue = ValleLia.Math.Plane.Project(partsAlignment.Point, viewNormal, arcCenter) - partsAlignment.Point;
	                	BEda1StartPoint = partsAlignment.Point + (Residue.UnitVector() * this.GetSingleLength(BranchSingleLength, drawingSurface));
                	}
                	// A circle replaces the triangle when the incoming pipe points toward the
                	// viewer with a connected end, or when it points away and the branch end is
                	// connected.
                	if ((exitItem1.Vector.IsNear(viewNormal) == true && exitItem1.ConnectEnd == true) || (exitItem2 != null && exitItem1.Vector.IsNear(-viewNormal) == true && exitItem2.ConnectEnd == true)) {
						//= 冷媒管ペア到着側が終端の場合 =
						
                		// 円を描画する
						radius = this.GetSingleLength(BranchSingleLength, drawingSurface);
						Circle = new Circle();
						Circle.Shape.Center = partsAlignment.Point;
						Circle.Shape.Normal = exitItem1.Vector;
						Circle.Shape.Vector = exitItem1.Normal;
						Circle.Shape.Radius = radius;
						SetJointBarbPenWidth(Circle, drawingSurface);
						
						ret.Add("circle1", Circle);
						
					} else {
						
						// 逆三角形を描画する
						TriangleFace = new TriangleFace();
						// A setting switches the filled triangle to pen pattern 1.
						if (this.SingleLineSetting.UseSolidLineJointBarb == true) {
							TriangleFace.PenPattern = 1;
						}
						
						TriangleFace.Shape.SetPoint(exitItem1.Vector, Normal, arcCenter, dRightEndPoint, dLeftEndPoint);
						ret.Add("triangle", TriangleFace);
					}

					// The branch connecting line runs from the main line start to the triangle's
					// base midpoint.
					if (exitItem2 != null) {
						// 冷媒管ペアの到着側に、分岐側からの接続線を描画
						Line = new Line();
						Line.Shape.S = BEda1StartPoint;
						Line.Shape.E = EdaSingleLen;
						ret.Add("mainLine", Line);
					}
					
					//== 流出側 ==
					BV_Normal = -viewNormal;
	                // An outlet pointing away from the viewer, with no second outlet, is marked by
	                // two 120° arcs (30° to 150° and -150° to -30°) around the base point, which
	                // leave gaps at 0° and 180°.
	                if (exitItem3.Vector.IsNear(BV_Normal) == true) {
	                	if (exitItem4 == null) {
		                	basePoint = partsAlignment.Point + exitItem1.Vector;
		                	//円弧の基準方向を視線に垂直な方向へ修正
		                	Residue = ValleLia.Math.Plane.Project(partsAlignment.Point, viewNormal, basePoint) - partsAlignment.Point;
		                	
		                	// 円弧を描画する
		                	ArcVector = Residue.UnitVector();
		                	ArcRadius = this.GetSingleLength(BranchSingleLength, drawingSurface);
		                	
		                	Arc Arc1 = new Arc();
		                	Arc1.Shape.Center = partsAlignment.Point;
		                	Arc1.Shape.Normal = exitItem3.Vector;
		                	Arc1.Shape.Vector = ArcVector;
		                	Arc1.Shape.Radius = ArcRadius;
							// Both arcs use the same reference vector, which is the incoming
							// direction projected onto the view plane.
							Arc1.Shape.StartAngle = 30;
							Arc1.Shape.SweepAngle = 120;
							SetJointBarbPenWidth(Arc1, drawingSurface);
							ret.Add("arc1", Arc1);
							
		                	Arc Arc2 = new Arc();
		                	Arc2.Shape.Center = partsAlignment.Point;
		                	Arc2.Shape.Normal = exitItem3.Vector;
		                	Arc2.Shape.Vector = ArcVector;
		                	Arc2.Shape.Radius = ArcRadius;
							Arc2.Shape.StartAngle = -150;
							Arc2.Shape.SweepAngle = 120;
							SetJointBarbPenWidth(Arc2, drawingSurface);
							ret.Add("arc2", Arc2);
	                	}
						
	                } else if (exitItem3.Vector.IsNear(viewNormal) == true) {
	                	
						// An outlet pointing toward the viewer gets a circle only when
						// IsSingleEdgeSymbol allows it, plus a short line from the triangle base
						// to the mark length along the incoming pipe.
						ContainerNode edgeNode = null;
						if (this.IsSingleEdgeSymbol(exitItem3, drawingSurface, ref edgeNode) == true) {
							Circle = new Circle();
							Circle.Shape.Center = partsAlignment.Point;
							Circle.Shape.Normal = exitItem3.Vector;
							Circle.Shape.Vector = exitItem3.Normal;
							Circle.Shape.Radius = this.GetSingleLength(BranchSingleLength, drawingSurface);
							SetJointBarbPenWidth(Circle, drawingSurface);
							ret.Add("circle1", Circle);
						}
						Line = new Line();
						Line.Shape.S = EdaSingleLen;
						Point tmpV = exitItem1.Vector * GetSingleLength(BranchSingleLength, drawingSurface);
						Point tmpV2 = partsAlignment.Point + tmpV;
						Line.Shape.E = tmpV2;
						ret.Add("line1", Line);
						
					} else {
						
						// An outlet lying in the view plane gets a bent line.
						double DiAnser0;
						//冷媒管ペア経路線と流出側の方向ベクトル情報
						Point VperpV = exitItem1.YVector;
						// The side vector is the incoming YVector, flipped so that its component
						// along the outlet direction is not negative.
						Point exitItem3YVector = exitItem1.YVector;
						if (exitItem3YVector.ComponentsOfVector(exitItem3.Vector) < 0) {

							VperpV = -VperpV;
						}

						//流出部の連絡線を描画分の準備
						DiAnser0 = (exitItem3.SingleLength / 4) * currentSingleLength;
						// arcPoint and arcStartPoint are the triangle base and the base point,
						// both shifted sideways by a quarter of the outlet single length. The line
						// through them runs parallel to the incoming pipe.
						Point TmpV0 = VperpV * DiAnser0;
						arcPoint = EdaSingleLen + TmpV0;
						DiAnser0 = (exitItem3.SingleLength / 4) * currentSingleLength;
						TmpV0 = VperpV * DiAnser0;
						arcStartPoint = partsAlignment.Point + TmpV0;
						double PointD = (exitItem3.SingleLength) * currentSingleLength;
						TmpV0 = exitItem3.Vector * PointD;
						// rEda1EndPoint is the outlet end, one outlet single length along the
						// outlet direction.
						rEda1EndPoint = partsAlignment.Point + TmpV0;

						//円弧中心情報計算
						ValleLia.Math.Line Line1 = default(ValleLia.Math.Line);
						// The corner cdivLineE is where the offset line meets the line from the
						// base point to the outlet end.
						ValleLia.Math.Line.GetCrossPoint(arcPoint, arcStartPoint, partsAlignment.Point, rEda1EndPoint, ref Line1);
						Point cdivLineE = Line1.E;

						//円弧描画
						Arc Arc1 = new Arc();
						Point arcEnd = rEda1EndPoint;
						Point arcEnd2 = arcPoint;

						// With the incoming pipe along the view direction, no bend is drawn; edge
						// symbols and a projected outlet line are used instead.
						if (exitItem1.Vector.IsParallel(viewNormal)) {

							// Toward the viewer, the incoming end may get a circle and a short
							// line from the triangle base.
							if (exitItem1.Vector.IsNear(viewNormal)) {

								ContainerNode edgeNode = null;
								if (this.IsSingleEdgeSymbol(exitItem1, drawingSurface, ref edgeNode) == true) {
									// 円を描画する
									radius = this.GetSingleLength(BranchSingleLength, drawingSurface);
									Circle = new Circle();
									Circle.Shape.Center = partsAlignment.Point;
									Circle.Shape.Normal = exitItem1.Vector;
									Circle.Shape.Vector = exitItem1.Normal;
									Circle.Shape.Radius = radius;
									SetJointBarbPenWidth(Circle, drawingSurface);
									ret.Add("circle1", Circle);
								}
								Line = new Line();
								Line.Shape.S = EdaSingleLen;
								dV_W = exitItem1.Vector * this.GetSingleLength(BranchSingleLength, drawingSurface);
								vrPt = partsAlignment.Point + dV_W;
								Line.Shape.E = vrPt;
								ret.Add("line1", Line);
								
							} else if (exitItem2 != null) {

								// Away from the viewer, the branch end may get a circle, and the
								// short line runs the other way along the incoming pipe.
								ContainerNode edgeNode = null;
								if (this.IsSingleEdgeSymbol(exitItem2, drawingSurface, ref edgeNode) == true) {
									// 円を描画する
									radius = this.GetSingleLength(BranchSingleLength, drawingSurface);
									Circle = new Circle();
									Circle.Shape.Center = partsAlignment.Point;
									Circle.Shape.Normal = exitItem2.Vector;
									Circle.Shape.Vector = exitItem2.Normal;
									Circle.Shape.Radius = radius;
									SetJointBarbPenWidth(Circle, drawingSurface);
									ret.Add("circle1", Circle);
								}
								Line = new Line();
								Line.Shape.S = EdaSingleLen;
								dV_W = exitItem1.Vector * this.GetSingleLength(BranchSingleLength, drawingSurface);
								vrPt = partsAlignment.Point - dV_W;
								Line.Shape.E = vrPt;
								ret.Add("line1", Line);

							} else if (exitItem1.Vector.IsNear(BV_Normal)) {

								// With no branch, an incoming pipe pointing away is marked by the
								// two gapped arcs, referenced on the projected outlet direction.
								basePoint = partsAlignment.Point + exitItem3.Vector;
								Residue = ValleLia.Math.Plane.Project(partsAlignment.Point, viewNormal, basePoint) - partsAlignment.Point;
								ArcVector = Residue.UnitVector();
								ArcRadius = this.GetSingleLength(BranchSingleLength, drawingSurface);

								// 円弧を描画する
								Arc arcMark1 = new Arc();
								arcMark1.Shape.Center = partsAlignment.Point;
								arcMark1.Shape.Normal = exitItem1.Vector;
								arcMark1.Shape.Vector = ArcVector;
								arcMark1.Shape.Radius = ArcRadius;
								arcMark1.Shape.StartAngle = 30;
								arcMark1.Shape.SweepAngle = 120;
								SetJointBarbPenWidth(arcMark1, drawingSurface);
								ret.Add("arc1", arcMark1);

								Arc arcMark2 = new Arc();
								arcMark2.Shape.Center = partsAlignment.Point;
								arcMark2.Shape.Normal = exitItem1.Vector;
								arcMark2.Shape.Vector = ArcVector;
								arcMark2.Shape.Radius = ArcRadius;
								arcMark2.Shape.StartAngle = -150;
								arcMark2.Shape.SweepAngle = 120;
								SetJointBarbPenWidth(arcMark2, drawingSurface);
								ret.Add("arc2", arcMark2);
							}

							// The outlet line starts at the mark radius along the outlet direction
							// projected onto the view plane, so it meets the symbol's edge.
							Residue = ValleLia.Math.Plane.Project(partsAlignment.Point, viewNormal, rEda1EndPoint) - partsAlignment.Point;
							VperpV = Residue.UnitVector(); //垂直方向ベクトル情報
							AEda1EndPoint = partsAlignment.Point + (VperpV * this.GetSingleLength(BranchSingleLength, drawingSurface));

							Line = new Line();
							Line.Shape.S = AEda1EndPoint;
							Line.Shape.E = rEda1EndPoint;
							ret.Add("edaLine3", Line);
							
							// A line from the centre to that edge is added only when the incoming
							// pipe does not face the viewer and there is no branch.
							if (exitItem1.Vector.IsNear(viewNormal) == false
							    && exitItem2 == null) {
								Line = new Line();
								Line.Shape.S = partsAlignment.Point;
								dV_W = VperpV * (GetSingleLength(BranchSingleLength, drawingSurface));
								vrPt = partsAlignment.Point + dV_W;
								Line.Shape.E = vrPt;
								ret.Add("mainLine3", Line);
							}
							
						} else if (this.GetArcData(cdivLineE,
						                           ref arcEnd, 
						                           ref arcEnd2, 
						                           ref Arc1.Shape.Center, 
						                           ref Arc1.Shape.Normal, 
						                           ref Arc1.Shape.Vector,
						                           ref Arc1.Shape.Radius ) == true) {
							
							//接続種類が平行でない時
							Arc1.Shape.StartAngle = Angle.Revise360( Arc1.Shape.GetAngle(arcEnd));
							// GetArcData fillets the corner, and the arc runs from the outlet-side
							// tangent point to the incoming-side one. When that sweep exceeds
							// 180°, the ends are swapped so that the shorter arc is drawn.
							double arcStartAngle = Arc1.Shape.StartAngle;
							double BArcEndValAngle1 = Angle
							    .GetSweepAngle(arcStartAngle,
							                   Angle.Revise360(Arc1.Shape.GetAngle(arcEnd2)));
							Arc1.Shape.SweepAngle = BArcEndValAngle1;
							if (BArcEndValAngle1 > 180) {
								Arc1.Shape.StartAngle = Angle.Revise360(Arc1.Shape.GetAngle(arcEnd2));
								arcStartAngle = Arc1.Shape.StartAngle;
								Arc1.Shape.SweepAngle = Angle
									.GetSweepAngle(arcStartAngle,
									               Angle.Revise360(Arc1.Shape.GetAngle(arcEnd)));
							}

							ret.Add("arc1", Arc1);
							
							// Straight pieces join each tangent point to its line end, unless the
							// two points already coincide.
							if (!(arcEnd - rEda1EndPoint).IsNear()) {
								Line = new Line();
								Line.Shape.S = arcEnd;
								Line.Shape.E = rEda1EndPoint;
								ret.Add("eda1Line1", Line);
							}

							if (!(arcEnd2 - arcPoint).IsNear()) {
								Line = new Line();
								Line.Shape.S = arcEnd2;
								Line.Shape.E = arcPoint;
								ret.Add("eda1Line0", Line);
							}

						} else {
							// When GetArcData fails, the bend is drawn as two straight lines
							// through the corner.
							Line = new Line();
							Line.Shape.S = arcPoint;
							Line.Shape.E = cdivLineE;
							ret.Add("eda1Line1", Line);
							
							Line = new Line();
							Line.Shape.S = cdivLineE;
							Line.Shape.E = rEda1EndPoint;
							ret.Add("eda1Line0", Line);
						}

					}
					
					//== 流出側2 ==
					if ((exitItem4 != null)) {
		                if( exitItem4.Vector.IsNear(viewNormal) == true ) {
							ContainerNode edgeNode = null;
							if (this.IsSingleEdgeSymbol(exitItem4, drawingSurface, ref edgeNode) == true) {
								Circle = new Circle();
								Circle.Shape.Center = partsAlignment.Point;
								Circle.Shape.Normal = exitItem4.Vector;
								Circle.Shape.Vector = exitItem4.Normal;
								Circle.Shape.Radius = this.GetSingleLength(BranchSingleLength, drawingSurface);
								SetJointBarbPenWidth(Circle, drawingSurface);
								ret.Add("circle1", Circle);
							}
		                	
		                	Line = new Line();
		                	Line.Shape.S = EdaSingleLen;
		                	Point tmpV = exitItem1.Vector * GetSingleLength(BranchSingleLength, drawingSurface);
		                	Point tmpV2 = partsAlignment.Point + tmpV;
		                	Line.Shape.E = tmpV2; 
		                	ret.Add("line1", Line);
		                	
		                } else if (exitItem4.Vector.IsNear(BV_Normal) == false) {

							// This is the same bend construction as for the first outlet, with the
							// side vector oriented toward connection 4.
							double DiAnser0;
							//冷媒管ペア経路線と流出側の方向ベクトル情報
							Point VperpV = exitItem1.YVector;
							Point exitItem3YVector = exitItem1.YVector;
							if (exitItem3YVector.ComponentsOfVector(exitItem4.Vector) < 0) {
								VperpV = -VperpV;
							}

							//流出部の連絡線を描画分の準備
							DiAnser0 = (exitItem4.SingleLength / 4) * currentSingleLength;
							Point TmpV0 = VperpV * DiAnser0;
							arcPoint = EdaSingleLen + TmpV0;
							DiAnser0 = (exitItem4.SingleLength / 4) * currentSingleLength;
							TmpV0 = VperpV * DiAnser0;
							arcStartPoint = partsAlignment.Point + TmpV0;
							double PointD = (exitItem4.SingleLength) * currentSingleLength;
							TmpV0 = exitItem4.Vector * PointD;
							rEda1EndPoint = partsAlignment.Point + TmpV0;

							//円弧中心情報計算
							ValleLia.Math.Line Line1 = default(ValleLia.Math.Line);
							ValleLia.Math.Line.GetCrossPoint(arcPoint, arcStartPoint, partsAlignment.Point, rEda1EndPoint, ref Line1);
							Point cdivLineE = Line1.E;

							//円弧描画
							Arc Arc1 = new Arc();
							Point arcEnd = rEda1EndPoint;
							Point arcEnd2 = arcPoint;

							if (exitItem1.Vector.IsParallel(viewNormal)) {

								if (exitItem1.Vector.IsNear(viewNormal)) {
									ContainerNode edgeNode = null;
									if (this.IsSingleEdgeSymbol(exitItem1, drawingSurface, ref edgeNode) == true) {
										// 円を描画する
										radius = this.GetSingleLength(BranchSingleLength, drawingSurface);
										Circle = new Circle();
										Circle.Shape.Center = partsAlignment.Point;
										Circle.Shape.Normal = exitItem1.Vector;
										Circle.Shape.Vector = exitItem1.Normal;
										Circle.Shape.Radius = radius;
										SetJointBarbPenWidth(Circle, drawingSurface);
										ret.Add("circle1", Circle);
									}
									
								} else if (exitItem2 != null) {
									ContainerNode edgeNode = null;
									if (this.IsSingleEdgeSymbol(exitItem2, drawingSurface, ref edgeNode) == true) {
										// 円を描画する
										radius = this.GetSingleLength(BranchSingleLength, drawingSurface);
										Circle = new Circle();
										Circle.Shape.Center = partsAlignment.Point;
										Circle.Shape.Normal = exitItem2.Vector;
										Circle.Shape.Vector = exitItem2.Normal;
										Circle.Shape.Radius = radius;
										SetJointBarbPenWidth(Circle, drawingSurface);
										ret.Add("circle1", Circle);
									}
								}

								Residue = ValleLia.Math.Plane.Project(partsAlignment.Point, viewNormal, rEda1EndPoint) - partsAlignment.Point;
								VperpV = Residue.UnitVector(); //垂直方向ベクトル情報
								AEda1EndPoint = partsAlignment.Point + (VperpV * this.GetSingleLength(BranchSingleLength, drawingSurface));

								Line = new Line();
								Line.Shape.S = AEda1EndPoint;
								Line.Shape.E = rEda1EndPoint;
								ret.Add("edaLine4", Line);
								
								if (exitItem1.Vector.IsNear(viewNormal) == false && exitItem2 == null) {
									Line = new Line();
									Line.Shape.S = partsAlignment.Point;
									dV_W = VperpV * (GetSingleLength(BranchSingleLength, drawingSurface));
									vrPt = partsAlignment.Point + dV_W;
									Line.Shape.E = vrPt;
									ret.Add("mainLine4", Line);
								}
							} else if (this.GetArcData(cdivLineE,
							                           ref arcEnd, 
							                           ref arcEnd2, 
							                           ref Arc1.Shape.Center, 
							                           ref Arc1.Shape.Normal, 
							                           ref Arc1.Shape.Vector,
							                           ref Arc1.Shape.Radius ) == true) {
								//接続種類が平行でない時
								Arc1.Shape.StartAngle = Angle.Revise360( Arc1.Shape.GetAngle(arcEnd));
								double arcStartAngle = Arc1.Shape.StartAngle;
								double BArcEndValAngle1 = Angle
								    .GetSweepAngle(arcStartAngle,
								                   Angle.Revise360(Arc1.Shape.GetAngle(arcEnd2)));
								Arc1.Shape.SweepAngle = BArcEndValAngle1;
								if (BArcEndValAngle1 > 180) {
									Arc1.Shape.StartAngle = Angle.Revise360(Arc1.Shape.GetAngle(arcEnd2));
									arcStartAngle = Arc1.Shape.StartAngle;
									Arc1.Shape.SweepAngle = Angle
										.GetSweepAngle(arcStartAngle,
										               Angle.Revise360(Arc1.Shape.GetAngle(arcEnd)));
								}

								ret.Add("arc2", Arc1);
								
								if (!(arcEnd - rEda1EndPoint).IsNear()) {
									Line = new Line();
									Line.Shape.S = arcEnd;
									Line.Shape.E = rEda1EndPoint;
									ret.Add("eda2Line1", Line);
								}

								if (!(arcEnd2 - arcPoint).IsNear()) {
									Line = new Line();
									Line.Shape.S = arcEnd2;
									Line.Shape.E = arcPoint;
									ret.Add("eda2Line0", Line);
								}

							} else {
								Line = new Line();
								Line.Shape.S = arcPoint;
								Line.Shape.E = cdivLineE;
								ret.Add("eda2Line1", Line);
								
								Line = new Line();
								Line.Shape.S = cdivLineE;
								Line.Shape.E = rEda1EndPoint;
								ret.Add("eda2Line0", Line);
							}
                		}
					}        
					// Vertical pipe correction runs over the finished single-line symbol.
					CorrectSymbolByVerticalPipe(ret, drawingSurface, false);
				} else {
					// 二重線
					Line line;
					Primitive roundedRectangleSolid;
					// The pipe centre line's pen settings are shared by all centre lines drawn
					// below.
					short pcLinePenWidth = this.Database.PipeCenterLine.PenWidth;
					short pcLinePenPattern = this.Database.PipeCenterLine.PenPattern;
					short pcLinePenColor = this.Database.PipeCenterLine.PenColor;
					bool addVertical = this.Database.PipeCenterLine.AddVertical;
					// Extra vertical solids are switched off on shading and immovable surfaces.
					if (addVertical == false || drawingSurface.Type == DrawingSurfaceType.Shading || drawingSurface.Type == DrawingSurfaceType.Immovable) {
						addVertical = false;
					}

					FacilityItems.Size size1 = null;
					FacilityItems.Size size2 = null;
					FacilityItems.Size size3 = null;
					FacilityItems.Size size4 = null;
					
					// GetDoubleSize supplies Re (incoming length), Re1 (outlet length), Re2
					// (branch-end length), Re3 (maximum height) and the projected sizes; a failure
					// means nothing can be drawn.
					if (this.GetDoubleSize(ref Re, ref Re1, ref Re2, ref size1, ref size2, ref size3, ref size4, ref Re3) == false) {
						return null;
					}
					double widthRefrigerantPipePair = 0;
					if (size1 != null) {
						widthRefrigerantPipePair = size1.Width;
					}
					double widthRefrigerantPipePairBranch = 0;
					if (size2 != null) {
						widthRefrigerantPipePairBranch = size2.Width;
					}
					double widthRefrigerantPipePairExit = 0;
					if (size3 != null) {
						widthRefrigerantPipePairExit = size3.Width;
					}
					double widthRefrigerantPipePairExit2 = 0;
					if (size4 != null) {
						widthRefrigerantPipePairExit2 = size4.Width;
					}
					// The combined section is as wide as both outlets plus the branch.
					double widthAll = widthRefrigerantPipePairExit + widthRefrigerantPipePairBranch + widthRefrigerantPipePairExit2;
					//冷媒管ペア経路線と流出側の方向ベクトル情報
					Point VperpV = Point.Cross(exitItem1.Vector, exitItem3.Vector);
					// VperpV2 is the normal of the plane spanned by the incoming and outlet
					// directions; the connection normals below are aligned to it.
					Point VperpV2 = VperpV.UnitVector();
					
					// VperpV0 is the incoming pipe's rectangular axis closest to the outlet,
					// turned toward the outlet.
					Point VperpV0 = exitItem1.GetNearRectDuctVector(exitItem3.Vector);
					if (VperpV0.ComponentsOfVector(exitItem3.Vector) < 0) {
						VperpV0 = -VperpV0;
					}

					//流出部の連絡線を描画分の準備
					Point dPipePairCenterPoint = new Point(); //エルボの始点
					Point dPipePairDivPoint = new Point(); //エルボの終点
					Point TmpV;
					Point TmpV2;
					Point TmpV3;
					// The outlet's centre line sits half the outlet width plus half the branch
					// width from the axis; for branch 20 and outlet 30 that is 10 + 15 = 25.
					double DiAnser0 = widthRefrigerantPipePairBranch * 0.5;
					double DiAnser1 = widthRefrigerantPipePairExit * 0.5 + DiAnser0;

					TmpV = VperpV0 * DiAnser1;
					// The outlet elbow starts at Re1 along the incoming pipe, shifted sideways by
					// that offset, and ends at Re2 along the outlet.
					Point arcPoint = partsAlignment.Point + (exitItem1.Vector * Re1) + TmpV;
					TmpV2 = VperpV0 * DiAnser1;
					Point arcStartPoint = partsAlignment.Point + TmpV2;
					TmpV3 = exitItem3.Vector * Re2;
					Point rEda1EndPoint = partsAlignment.Point + TmpV3;
					ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
					ValleLia.Math.Line cl = default(ValleLia.Math.Line);
					ValleLia.Math.Line.GetCrossPoint(arcPoint, arcStartPoint, partsAlignment.Point, rEda1EndPoint, ref cl);
					dPipePairCenterPoint = arcPoint;
					Point cdivLineE = cl.E;
					TmpV3 = exitItem3.Vector * Re2;
					rEda1EndPoint = partsAlignment.Point + TmpV3;
					// The elbow uses the points saved here, because GetArcData moves rEda1EndPoint
					// and arcPoint; the elbow is built only when GetArcData succeeds.
					dPipePairDivPoint = rEda1EndPoint;

					//接続種類が平行でない時
					if (this.GetArcData(cdivLineE, ref rEda1EndPoint, ref arcPoint, ref arc.Center, ref arc.Normal, ref arc.Vector, ref arc.Radius) == true) {
						ChainedItem elbowStart = new ChainedItem();
						elbowStart.Copy(exitItem1);
						elbowStart.Vector *= -1;
						elbowStart.Point = dPipePairCenterPoint;
						elbowStart.ConnectEnd = false;
						// The elbow ends are copies of the incoming and outlet connections, with
						// the incoming vector reversed and both sized to the outlet.
						elbowStart.Size.Copy(size3);
						elbowStart.Normal = exitItem1.GetNearRectDuctVector(VperpV2);

						ChainedItem elbowEnd = new ChainedItem();
						elbowEnd.Copy(exitItem3);
						elbowEnd.Point = dPipePairDivPoint;
						elbowEnd.ConnectEnd = true;
						elbowEnd.Size.Copy(size3);
						elbowEnd.Normal = exitItem3.GetNearRectDuctVector(VperpV2);

						//流出設定
						roundedRectangleSolid = this.GetPrimitiveRoundedRectangleSolid(
							elbowStart, elbowEnd, viewNormal);
						if (roundedRectangleSolid != null)
						{
							ret.Add("elbow1", roundedRectangleSolid);
						}
						//== 流出側に縦方向の追加 ==
						if (addVertical == true && exitItem4 == null) {
							// The extra vertical solid is added only for a single outlet, pushed
							// back along the view using the branch size; it reuses the "elbow1"
							// key.
							Point TmpV4 = -viewNormal;
							roundedRectangleSolid = this.GetPrimitiveAddRoundedRectangle(
								elbowEnd, exitItem2, TmpV4);
							if (roundedRectangleSolid != null)
							{
								ret.Add("elbow1", roundedRectangleSolid);
							}
						}

						//接続部の中心線設定
						if (drawingSurface.Type == DrawingSurfaceType.Model1 || drawingSurface.Type == DrawingSurfaceType.Model0 || drawingSurface.Type == DrawingSurfaceType.Immovable) {
							// Centre lines are drawn only on Model0, Model1 and immovable
							// surfaces.
							line = new Line();
							line.Shape.S = partsAlignment.Point;
							line.Shape.E = dPipePairDivPoint;
							line.PenWidth = pcLinePenWidth;
							line.PenPattern = pcLinePenPattern;
							line.PenColor = pcLinePenColor;
							this.SetRouteCenterLineHLAttribute(line);
							ret.Add("centerline1", line);
						}

					}
					//== 流出側2 ==
					if (exitItem4 != null && size4 != null) {
						// The second outlet's side axis is oriented toward connection 4, and its
						// offset uses the second outlet's width plus half the branch width.
						Point VperpV2D = exitItem1.GetNearRectDuctVector(exitItem4.Vector);
						if (VperpV2D.ComponentsOfVector(exitItem4.Vector) < 0) {
							VperpV2D = -VperpV2D;
						}
						double DiAnser2 = widthRefrigerantPipePairExit2 * 0.5 + DiAnser0;
						TmpV = VperpV2D * DiAnser2;
						arcPoint = partsAlignment.Point + (exitItem1.Vector * Re1) + TmpV;
						TmpV2 = VperpV2D * DiAnser2;
						arcStartPoint = partsAlignment.Point + TmpV2;
						// The crossing test uses a point on connection 4's direction; the end is
						// then reset to Re2 before GetArcData.
						TmpV3 = exitItem4.Vector * widthRefrigerantPipePairExit2;
						rEda1EndPoint = partsAlignment.Point + TmpV3;
						ValleLia.Math.Line.GetCrossPoint(arcPoint, arcStartPoint, partsAlignment.Point, rEda1EndPoint, ref cl);
						dPipePairCenterPoint = arcPoint;
						cdivLineE = cl.E;
						TmpV3 = exitItem4.Vector * Re2;
						rEda1EndPoint = partsAlignment.Point + TmpV3;
						dPipePairDivPoint = rEda1EndPoint;
	
						//接続種類が平行でない時
						if (GetArcData(cdivLineE, ref rEda1EndPoint, ref arcPoint, ref arc.Center, ref arc.Normal, ref arc.Vector, ref arc.Radius) == true) {

							ChainedItem elbowStart = new ChainedItem();
							elbowStart.Copy(exitItem1);
							elbowStart.Vector *= -1;
							elbowStart.Point = dPipePairCenterPoint;
							elbowStart.ConnectEnd = false;
							elbowStart.Size.Copy(size4);
							elbowStart.Normal = exitItem1.GetNearRectDuctVector(VperpV2);

							ChainedItem elbowEnd = new ChainedItem();
							elbowEnd.Copy(exitItem4);
							elbowEnd.Point = dPipePairDivPoint;
							elbowEnd.ConnectEnd = true;
							elbowEnd.Size.Copy(size4);
							elbowEnd.Normal = exitItem4.GetNearRectDuctVector(VperpV2);

							//流出設定
							roundedRectangleSolid = this.GetPrimitiveRoundedRectangleSolid(
								elbowStart, elbowEnd, viewNormal);
							if (roundedRectangleSolid != null) {
								ret.Add("elbow2", roundedRectangleSolid);
							}

							//接続部の中心線設定
							if (drawingSurface.Type == DrawingSurfaceType.Model1 || drawingSurface.Type == DrawingSurfaceType.Model0 || drawingSurface.Type == DrawingSurfaceType.Immovable) {
								line = new Line();
								line.Shape.S = partsAlignment.Point;
								line.Shape.E = dPipePairDivPoint;
								line.PenWidth = pcLinePenWidth;
								line.PenPattern = pcLinePenPattern;
								line.PenColor = pcLinePenColor;
								this.SetRouteCenterLineHLAttribute(line);
								ret.Add("centerline2", line);
							}
	
						}
					}
					//冷媒管ペア内位置へ調整
					TmpV = exitItem1.Vector * Re1;
					// The combined section's centre is the midpoint between the outlet edge on one
					// side and the second outlet edge on the other. For branch 20, outlet 30 and
					// no second outlet, the edges are +40 and -10, so the centre is +15.
					Point basePoint = partsAlignment.Point + TmpV;
					TmpV = VperpV0 * (DiAnser0 + widthRefrigerantPipePairExit);
					dPipePairCenterPoint = basePoint + TmpV;
					TmpV = -VperpV0 * (DiAnser0 + widthRefrigerantPipePairExit2);
					dPipePairDivPoint = basePoint + TmpV;
					basePoint = (dPipePairCenterPoint + dPipePairDivPoint) / 2;

					// The first solid starts at the combined section with widthAll by Re3.
					ChainedItem chainedItem = new ChainedItem();
					chainedItem.Copy(exitItem1);
					chainedItem.Point = basePoint;
					chainedItem.Size.Category = "冷媒ペア管系";
					chainedItem.Size.Width = widthAll;
					chainedItem.Size.Height = Re3;
					chainedItem.Normal = exitItem1.GetNearRectDuctVector(VperpV2);
					chainedItem.ConnectEnd = false;

					ChainedItem chainedItem2 = new ChainedItem();
					chainedItem2.Copy(chainedItem);
					// The first solid runs (Re - Re1) / 2 along the incoming pipe. GetDoubleSize
					// makes Re - Re1 twice the incoming width, so this length equals one incoming
					// width.
					TmpV = chainedItem.Vector * (Re - Re1) / 2;
					chainedItem2.Point += TmpV;
					chainedItem2.ConnectEnd = true;
					
					//描画
					roundedRectangleSolid = this.GetPrimitiveRoundedRectangleSolid(
						chainedItem, chainedItem2, viewNormal);
					if (roundedRectangleSolid != null) {
						ret.Add("roundedRectangleSolid1", roundedRectangleSolid);
					}
					
					// The second solid continues from there to Re along the incoming pipe and
					// narrows to the incoming pipe's own width.
					chainedItem.Point = chainedItem2.Point;
					chainedItem.ConnectEnd = true;
					TmpV = exitItem1.Vector * Re;
					chainedItem2.Point = partsAlignment.Point + TmpV;
					chainedItem2.Size.Width = widthRefrigerantPipePair;
					chainedItem2.ConnectEnd = false;
					
					roundedRectangleSolid = this.GetPrimitiveRoundedRectangleSolid(
						chainedItem, chainedItem2, viewNormal);
					if (roundedRectangleSolid != null) {
						ret.Add("roundedRectangleSolid2", roundedRectangleSolid);
					}
					//分岐設定
					if (exitItem2 != null && size2 != null) {
						// The branch solid runs from Re1 against the branch direction up to the
						// base point, using the branch size.
						ChainedItem branchItem = new ChainedItem();
						branchItem.Copy(exitItem2);
						TmpV = branchItem.Vector * Re1;
						branchItem.Point = partsAlignment.Point - TmpV;
						branchItem.ConnectEnd = false;
						branchItem.Size.Copy(size2);
						branchItem.Normal = exitItem2.GetNearRectDuctVector(VperpV2);

						ChainedItem branchItem2 = new ChainedItem();
						branchItem2.Copy(branchItem);
						TmpV = branchItem.Vector * 0;
						branchItem2.Point = partsAlignment.Point + TmpV;
						branchItem2.ConnectEnd = true;

						//描画
						roundedRectangleSolid = this.GetPrimitiveRoundedRectangleSolid(
							branchItem, branchItem2, viewNormal);
						if (roundedRectangleSolid != null) {
							ret.Add("roundedRectangleSolid0", roundedRectangleSolid);
						}
					}

					//二重線の中心線設定
					if (drawingSurface.Type == DrawingSurfaceType.Model1 || drawingSurface.Type == DrawingSurfaceType.Model0 || drawingSurface.Type == DrawingSurfaceType.Immovable) {
						// The double-line centre line covers the incoming length Re from the base
						// point.
						Line Line5 = new Line();
						Line5.Shape.S = partsAlignment.Point;
						TmpV = exitItem1.Vector * Re;
						Point TmpV4 = partsAlignment.Point + TmpV;
						Line5.Shape.E = TmpV4;
						Line5.PenWidth = pcLinePenWidth;
						Line5.PenPattern = pcLinePenPattern;
						Line5.PenColor = pcLinePenColor;
						this.SetRouteCenterLineHLAttribute(Line5);
						ret.Add("centerline", Line5);
					}
				}

				GC.KeepAlive(this);
				return ret;
			}
			// Reached when the incoming pipe or first outlet is missing, or fewer than three
			// connections exist.
			GC.KeepAlive(this);
			return null;
		}
	  
		//描画用プリミティブ取得（十反管用）
		private ValleLia.Primitives.Primitives GetPrimitivesJunctionType(IDrawingSurface drawingSurface)
		{
			double DIAM;
			CylinderLean Cylinder;
			ValleLia.Primitives.Primitives ret = new ValleLia.Primitives.Primitives();
			// The cylinder's depth is the width, its lower radius is half the width and its upper
			// radius is 0.5.
			DIAM = (double)this.data[0];

			Cylinder = new CylinderLean();
			Cylinder.Depth = DIAM;
			Point TmpV;
			Point TmpV2;
			// The lower face sits on connector 2 facing back along it when that connector exists;
			// otherwise it sits half the width along the alignment vector.
			if (this.items.ContainsKey(2)) {
				Cylinder.ShapeOfLower.Center = this.items[2].Point;
				TmpV = -this.items[2].Vector;
				Cylinder.ShapeOfLower.Normal = TmpV;
				TmpV2 = -this.items[2].Normal;
				Cylinder.ShapeOfLower.Vector = TmpV2;
			} else {
				PartsAlignmentInfo partsAlignment;
				Point dV;
				Point cNormal;
				Point cCenter;

				partsAlignment = this.PartsAlignmentInfo;
				dV = partsAlignment.Vector * (DIAM * 0.5d);
				cCenter = this.PartsAlignmentInfo.Point + dV;
				Cylinder.ShapeOfLower.Center = cCenter;
				
				cNormal = -this.PartsAlignmentInfo.Vector;
				Cylinder.ShapeOfLower.Normal = cNormal;
				
				Cylinder.ShapeOfLower.Vector = this.PartsAlignmentInfo.Normal;
			}
			Cylinder.ShapeOfLower.Radius = DIAM * 0.5;
			Cylinder.RadiusOfUpper = 0.5d;
			ret.Add("cylinderLean", Cylinder);
			GC.KeepAlive(this);
			return ret;
		}
		
		
		//接続部更新実行（フレキ管用）
		private void SetChainedItemFlexibleNode(ChainedItems chains)
		{
			
            this.Backup();
			// A stored single length follows the root: with the root at "③", a "単線距離①" value moves
			// to "単線距離③", and otherwise the reverse happens.
			if (this.IsEqualsPartsData("ルーツ位置","③") == true ) {
				if (this.ContainsPropertySystem("単線距離①") == true) {
					string singleLength1 = this.GetPropertyValue("単線距離①");
					this.ResetPropertyValue("単線距離①");
					this.SetPropertySystemValue("単線距離③", singleLength1);
				}
			} else {
				if (this.ContainsPropertySystem("単線距離③") == true) {
					string singleLength3 = this.GetPropertyValue("単線距離③");
					this.ResetPropertyValue("単線距離③");
					this.SetPropertySystemValue("単線距離①", singleLength3);
				}
				
			}
			
			FacilityItems.ChainedItem item;
			
			// The set is rebuilt from chains 1 to 4. Any present connection without a refrigerant
			// pipe size clears the whole set and stops, leaving no connections.
			this.items = new FacilityItems.ChainedItems();
			short index;
			for (int j = 1; j < 5; j ++) {
				index = (short)j;
				item = MakeChainedItem(index, chains[index] ) ;
				if (item != null) {
					FacilityItems.Size sizeRefrigerantType = item.Size;
					
					
					if (sizeRefrigerantType == null || sizeRefrigerantType.IsRefrigerantPipeType() == false) {
						this.items.Clear();
						return;
					} else {
						this.items.Add(item);
					}
				}
				
			}
			// Connections are pushed outward along their own vectors by the lengths from
			// GetDoubleSize. For incoming width 40, outlets 30 and 25 and branch 20, the outlet
			// length is 30, the incoming length 40×2+30 = 110 and the branch-end length 30×1.5+20
			// = 65.
			double shomoteLength = 0;
			double kamiteLength = 0;
			double edaLength = 0;
			
			if (this.GetDoubleSize(ref shomoteLength, ref kamiteLength, ref edaLength) == true) {
				Point TmpV;

				// With the root at "③", connection 3 takes the incoming length and connections 1
				// and 2 the branch-end length.
				if (IsEqualsPartsData("ルーツ位置","③") == true ) {

					if (this.items != null) {
						if (this.items.ContainsKey(3)) {
							TmpV = this.items[3].Vector * shomoteLength;
							this.items[3].Point += TmpV;
							this.items[3].Length = shomoteLength;
							this.items[3].InsertLength = shomoteLength;
						}

						if (this.items.ContainsKey(1)) {
							TmpV = this.items[1].Vector * edaLength;
							this.items[1].Point += TmpV;
							this.items[1].Length = edaLength;
							this.items[1].InsertLength = edaLength;
						}

						if (this.items.ContainsKey(2)) {
							TmpV = this.items[2].Vector * edaLength;
							this.items[2].Point += TmpV;
							this.items[2].Length = edaLength;
							this.items[2].InsertLength = edaLength;
						}
						
					}
					
				} else {

					// Otherwise connection 1 takes the incoming length, connections 3 and 4 the
					// branch-end length, and connection 2 stays at the base point with zero
					// length.
					if (this.items != null) {
						if (this.items.ContainsKey(1)) {
							TmpV = this.items[1].Vector * shomoteLength;
							this.items[1].Point += TmpV;
							this.items[1].Length = shomoteLength;
							this.items[1].InsertLength = shomoteLength;
						}

						if (this.items.ContainsKey(3)) {
							TmpV = this.items[3].Vector * edaLength;
							this.items[3].Point += TmpV;
							this.items[3].Length = edaLength;
							this.items[3].InsertLength = edaLength;
						}

						if (this.items.ContainsKey(4)) {
							TmpV = this.items[4].Vector * edaLength;
							this.items[4].Point += TmpV;
							this.items[4].Length = edaLength;
							this.items[4].InsertLength = edaLength;
						}

						if (this.items.ContainsKey(2)) {
							TmpV = this.items[2].Vector * 0;
							this.items[2].Point += TmpV;
							this.items[2].Length = 0;
							this.items[2].InsertLength = 0;
						}
					}



				}

			}

			GC.KeepAlive(this);
			return;
		}
		
		//接続部更新実行（十反管用）
		private void SetChainedItemJunctionType(ChainedItems chains)
		{
			
            this.Backup();
			// The junction connectors are laid out as in CreateChainedItem, but from the alignment
			// point, vector and normal instead of the origin, and without CheckLink.
			this.items = new FacilityItems.ChainedItems();
			
			FacilityItems.ChainedItem item = new ChainedItem();
			
			if (item != null) {
				item.Point = PartsAlignmentInfo.Point;
				// Each connector extends half the width in data[0].
				item.Length = (double)this.data[0] * 0.5;
				item.SingleLength = (double)this.data[0] * 0.5;
				item.Point -= PartsAlignmentInfo.Vector * item.Length;
				item.Vector = -PartsAlignmentInfo.Vector;
				item.Normal = PartsAlignmentInfo.Normal;
				item.No = 1;
				item.Size = new FacilityItems.Size();
				item.Size.Category = "冷媒ペア管系";
				item.ConnectEnd = true;
				
				items.Add(item);
				

				item = new ChainedItem();
				if (item != null) {
					item.Point = PartsAlignmentInfo.Point;
					item.Length = (double)this.data[0] * 0.5;
					item.SingleLength = (double)this.data[0] * 0.5;
					item.Point += PartsAlignmentInfo.Vector * item.Length;
					item.Vector = PartsAlignmentInfo.Vector;
					item.Normal = PartsAlignmentInfo.Normal;
					item.No = 2;
					item.Size = new FacilityItems.Size();
					item.Size.Category = "冷媒ペア管系";
					item.ConnectEnd = true;
					items.Add(item);
					

					item = new ChainedItem();
					if (item != null) {
						item.Point = PartsAlignmentInfo.Point;
						item.Length = (double)this.data[0] * 0.5;
						item.SingleLength = (double)this.data[0] * 0.5;
						item.Point += PartsAlignmentInfo.Vector * item.Length;
						// Connectors 3 and 4 are shifted sideways along the alignment vector's
						// perpendicular by Length / 2.5.
						item.Point -= PartsAlignmentInfo.Vector.Vertical() * item.Length / 2.5d;
						item.Vector = PartsAlignmentInfo.Vector;
						item.Normal = PartsAlignmentInfo.Normal;
						item.No = 3;
						item.Size = new FacilityItems.Size();
						item.Size.Category = "冷媒ペア管系";
						item.ConnectEnd = true;
						items.Add(item);
						

						item = new ChainedItem();
						if (item != null) {
							item.Point = PartsAlignmentInfo.Point;
							item.Length = (double)this.data[0] * 0.5;
							item.SingleLength = (double)this.data[0] * 0.5;
							item.Point += PartsAlignmentInfo.Vector * item.Length;
							item.Point += PartsAlignmentInfo.Vector.Vertical() * item.Length / 2.5d;
							item.Vector = PartsAlignmentInfo.Vector;
							item.Normal = PartsAlignmentInfo.Normal;
							item.Size = new FacilityItems.Size();
							item.Size.Category = "冷媒ペア管系";
							item.ConnectEnd = true;
							item.No = 4;
							items.Add(item);
							
						}
					}

				}
			}
			GC.KeepAlive(this);

		}
		
		private bool GetDoubleSize(ref double shomoteLength, ref double kamiteLength, ref double edaLength, ref FacilityItems.Size size1, ref FacilityItems.Size size2, ref FacilityItems.Size size3, ref FacilityItems.Size size4, ref double height)
		{
		    FacilityItems.ChainedItem item1;
		    FacilityItems.ChainedItem item2;
			FacilityItems.ChainedItem item3;
			FacilityItems.ChainedItem item4;
		    // Sizes are derived from up to four connections, each projected onto the
		    // incoming/outlet plane.
		    item1 = this.get_ChainedItem(1);
		    item2 = this.get_ChainedItem(2);
		    item3 = this.get_ChainedItem(3);
		    item4 = this.get_ChainedItem(4);
		    
			// The presence and count check uses connections 1 and 3 before any role swap.
			if (item1 != null & item3 != null && ((this.ChainedItems.Count >= 3))) {
				// With the root at "③", roles swap here regardless of connection 4: 3 is the
				// incoming pipe, 1 and 2 the outlets, and there is no branch.
				if (this.IsEqualsPartsData("ルーツ位置","③") == true ) {
					item1 = get_ChainedItem(3);
				    item2 = null;
				    item3 = get_ChainedItem(1);
				    item4 = get_ChainedItem(2);
				}
				// Any present connection with no Size makes the whole calculation fail.
				if (item1.Size != null & item3.Size != null) {
					if (item2 != null) {
						if (item2.Size == null) {
							return false;
						}
					}
					if (item4 != null) {
						if (item4.Size == null) {
							return false;
						}
					}

					// Sizes are projected with GetNearRectDuctSize along the unit normal of the
					// incoming and outlet directions.
					Point Line1 = new Point();
					Line1 = Point.Cross(item1.Vector, item3.Vector);
					Point VperpV = new Point();
					VperpV = Line1.UnitVector();
					size1 = item1.GetNearRectDuctSize(VperpV);
					size2 = null;
					if (item2 != null) {
						size2 = item2.GetNearRectDuctSize(VperpV);
					}
					size3 = item3.GetNearRectDuctSize(VperpV);
					size4 = null;
					if (item4 != null) {
						size4 = item4.GetNearRectDuctSize(VperpV);
					}

					// height is the largest height among the incoming pipe, branch, outlet and
					// second outlet.
					if (size1 != null & size3 != null) {
						height = size1.Height;

						if (size2 != null) {
							if (height < size2.Height) {
								height = size2.Height;
							}
						}
						if (height < size3.Height) {
							height = size3.Height;
						}

						if (size4 != null) {
							if (height < size4.Height) {
								height = size4.Height;
							}
						}

						// The outlet length is the wider of the two outlets.
						kamiteLength = size3.Width;

						if ((size4 != null)) {
							if (kamiteLength < size4.Width) {
								kamiteLength = size4.Width;
							}
						}

						// The incoming length is twice the incoming width plus the outlet length,
						// and the branch-end length is 1.5 times the outlet length plus the branch
						// width.
						shomoteLength = size1.Width * 2 + kamiteLength;
						edaLength = kamiteLength * 0.5d + kamiteLength;
						if ((size2 != null)) {
							edaLength = edaLength + size2.Width;
						}
						return true;
					} else {
						return false;
					}
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
		
		private bool GetDoubleSize(ref double shomoteLength, ref double kamiteLength, ref double edaLength)
		{

			// This overload discards the sizes and height and keeps only the three lengths.
			FacilityItems.Size size1 = null;
			FacilityItems.Size size2 = null;
			FacilityItems.Size size3 = null;
			FacilityItems.Size size4 = null;
			double Height = default;
			return this.GetDoubleSize(ref shomoteLength, ref kamiteLength, ref edaLength, ref size1, ref size2, ref size3, ref size4, ref Height);
		}
		
		private bool GetArcData(Point p0, ref Point p1, ref Point p2, ref Point center, ref Point normal, ref Point vector, ref double r)
		{
			//三角関数で求める
			double base_;
			double angle;
			
			Point P3 = p1 - p0;
			
			Point P4 = new Point();
			Point PVtemp = new Point();
			
			Point TmpV2;
			Point PVtemp2;
			Point PVtemp3;
			Point PVtemp4;
			
			double Line0Distance;
			
			Point p11;
			Point p22;
			
			// The fillet's tangent distance is the shorter of the two ray lengths from p0 to p1
			// and to p2.
			Line0Distance = P3.Length();
			
			TmpV2 = p2 - p0;
			base_ = TmpV2.Length();
			if (base_ > Line0Distance)
			{
				base_ = Line0Distance;
			}
			PVtemp2 = p1 - p0;
			// P3 and P4 are the unit directions of the two rays.
			P3 = PVtemp2.UnitVector();
			
			PVtemp3 = p2 - p0;
			P4 = PVtemp3.UnitVector();

			// A direction of near zero length, where p1 or p2 equals p0, fails and leaves every
			// ref argument untouched.
			if (!P3.IsNear() && !P4.IsNear())
			{
				angle = Point.Angle(P3, P4);

				// normal is perpendicular to both rays. vector is perpendicular to P3 within that
				// plane and flipped away from P4.
				PVtemp4 = Point.Cross(P3, P4);
				normal = PVtemp4.UnitVector();
				PVtemp = Point.Cross(P3, normal);
				PVtemp = PVtemp.UnitVector();
				vector = PVtemp;
				if (vector.ComponentsOfVector(P4) > 0)
				{
					PVtemp2 = -vector;
					vector = PVtemp2;
				}
				// The radius is base_ / tan((180 - angle) / 2). For perpendicular rays with base
				// 10: tan 45° = 1, so r = 10, and the centre lies 10 along each ray from p0.
				r = base_ / System.Math.Tan(Angle.ToRadian((180 - angle) * 0.5d));
				// p1 and p2 become the tangent points at base_ along each ray, and the centre is
				// found from p1 by moving toward P4 by r.
				PVtemp2 = P3 * base_;
				p11 = p0 + PVtemp2;
				p1 = p11;
				PVtemp3 = P4 * base_;
				p22 = p0 + PVtemp3;
				p2 = p22;
				PVtemp2 = vector * r;
				center = p11 - PVtemp2;
				GC.KeepAlive(this);
				return true;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			
		}
		
		
		//サイズ設定用のパラメータ名を取得（ペアは2件、トリプルは3件）
		private string[] GetParameterKeyForRefrigerantSize(bool isTriple)
		{
			// A pair fills only the first two slots (liquid, gas) and leaves the third empty; a
			// triple fills all three.
			string[] ret = new string[3];
			ret[0] = "";
			ret[1] = "";
			ret[2] = "";
			if (isTriple == true) {
				ret[0] = "Pipe_3Liquid";
				ret[1] = "Pipe_InGas";
				ret[2] = "Pipe_OutGas";
			} else {
				ret[0] = "Pipe_Liquid";
				ret[1] = "Pipe_Gas";
			}
			return ret;
		}

		//文字列で冷媒管ペアあるいはトリプルサイズ情報を取得
		private bool GetParameterForRefrigerantSize(ref string value)
		{
			// The text is built from connection 1's size; a missing connection, or a size in
			// neither category, returns false.
			if (this.ChainedItems != null) {
				if ((this.ChainedItems.ContainsKey(1))) {
					//P 冷媒管ペア
					if (this.get_ChainedItem(1).Size.IsRefrigerantPipe2Category() == true) {
						if (this.UnfixedSize == true) {
							value = UnfixedSizeText;
						} else {
							double gasSize = this.get_ChainedItem(1).Size.GasInside;
							double liquidSize = this.get_ChainedItem(1).Size.LiquidInside;
							
							// A gas/liquid combination registered in the refrigerant size setting
							// is shown as "gas,liquid", for example "12.7,6.35". Otherwise the
							// view type decides whether the "φ×" text starts with gas or with
							// liquid.
							if (this.Database.RefrigerantSizeSetting.IndexOf(gasSize, liquidSize) != -1) {
								value = gasSize.ToString() + "," + liquidSize.ToString();
							} else {
								if (this.Database.RefrigerantSizeSetting.SizeViewType == ValleLia.Tools.RefrigerantSizeSetting.SizeViewTypeFlags.GasLiquid) {
									value = gasSize.ToString() + "φ×" + liquidSize.ToString() + "φ";
								} else {
									value = liquidSize.ToString() + "φ×" + gasSize.ToString() + "φ";
								}
							}
						}
						GC.KeepAlive(this);
						return true;
					} else if (this.get_ChainedItem(1).Size.IsRefrigerantPipe3Category() == true) {
						if (this.UnfixedSize == true) {
							value = UnfixedSizeText;
						} else {
							double gasSize = this.get_ChainedItem(1).Size.GasInside;
							double liquidSize = this.get_ChainedItem(1).Size.LiquidInside;
							double gas2Size = this.get_ChainedItem(1).Size.Gas2Inside;
							
							// Registered triples read "gas,gas2,liquid", the same field order that
							// the setter splits.
							if (this.Database.RefrigerantSizeSetting.IndexOf(gasSize, 
							                                                 gas2Size, 
							                                                 liquidSize) != -1) {
								value = gasSize.ToString() + "," + gas2Size.ToString() + "," + liquidSize.ToString();
							} else {
								if (this.Database.RefrigerantSizeSetting.SizeViewType == ValleLia.Tools.RefrigerantSizeSetting.SizeViewTypeFlags.GasLiquid) {
									value = gasSize.ToString() + "φ×" + gas2Size.ToString() + "φ×" + liquidSize.ToString() + "φ";
								} else {
									value = liquidSize.ToString() + "φ×" + gasSize.ToString() + "φ×" + gas2Size.ToString() + "φ";
								}
							}
						}
						GC.KeepAlive(this);
						return true;
					}
					return false;
				}
			}

			GC.KeepAlive(this);
			return false;
		}
		
		//文字列でペア・トリプルサイズ情報を設定
		private bool SetParameterForRefrigerantSize(string value)
		{
			// The number of comma-separated fields picks pair or triple. Display text such as
			// "12.7φ×6.35φ" has no comma, so it counts as one field.
			if ((!string.IsNullOrEmpty(value))) {
				//冷媒管ペア　ペアサイズ形式
				string[] valueArray = value.Split(new char[]{','});
				//ペアサイズ・・・２、トリプルサイズ・・・３
				int lengthValue = valueArray.Length;
				if (lengthValue == 2) {
					double gasSize = StringConvert.ToDouble(valueArray[0]);
					double liquidSize = StringConvert.ToDouble(valueArray[1]);
					
					// The size is applied through the route's container and covers only this route
					// entity; without a refrigerant route or a container, false is returned.
					FacilityEntity routeEntity = this.GetRouteEntity() as FacilityEntity;
					if (routeEntity != null) {
						if (routeEntity.IsRefrigerantPipe() == true) {
							Container container = this.FindEntity(routeEntity.ContainerID) as Container;
							if (container != null) {
								DbEntities dbEntities = new DbEntities();
								dbEntities.Add(routeEntity);
								string[] dataName = GetParameterKeyForRefrigerantSize(false);

								// The pair values are passed in the same positions as the key
								// names, so the first field goes with "Pipe_Gas" and the second
								// with "Pipe_Liquid".
								container.SetSize(dbEntities,dataName[0],dataName[1],dataName[2],liquidSize, gasSize , 0, false);
								GC.KeepAlive(this);
								return true;
							}
						}
					}
					
				} else if (lengthValue == 3) {
					double gasSize = StringConvert.ToDouble(valueArray[0]);
					double liquidSize = StringConvert.ToDouble(valueArray[1]);
					double gas2Size = StringConvert.ToDouble(valueArray[2]);
					
					FacilityEntity routeEntity2 = this.GetRouteEntity() as FacilityEntity;
					if (routeEntity2 != null) {
						if (routeEntity2.IsRefrigerantPipe() == true) {
							Container container2 = this.FindEntity(routeEntity2.ContainerID) as Container;
							if (container2 != null) {
								DbEntities dbEntities = new DbEntities();
								dbEntities.Add(routeEntity2);
								string[] dataName = GetParameterKeyForRefrigerantSize(true);

								// By position, the first field goes with "Pipe_InGas", the second
								// with "Pipe_OutGas" and the third with "Pipe_3Liquid", matching
								// the gas, gas2, liquid order of the getter.
								container2.SetSize(dbEntities,dataName[0],dataName[1],dataName[2],gas2Size, gasSize , liquidSize, false);
								GC.KeepAlive(this);
								return true;
							}
						}
					}
				} else {
					// Any other field count marks the size as unfixed in plan mode; outside plan
					// mode it returns false.
					if ((ValleLia.Application.PlanMode == true)) {
						this.UnfixedSize = true;
						return true;
					}
				}


			}

			return false;
		}
		//十反管か
		public bool IsJunctionType()
		{
			string sb;
			
			// Unit charts are judged by their origin type name. Only an exact string match counts,
			// so a separator with another type name is neither junction nor flexible node.
			if (this.IsUnitChart()) {
				sb = "Facility.Separator.Separator";
				var bRet = (this.OriginEntityTypeName == sb);
				GC.KeepAlive(this);
				return bRet;
			}
			
			sb = "Facility.Separator.Separator";
			var bRet2 = (this.EntityTypeName == sb);
			GC.KeepAlive(this);
			return bRet2;
			
		}
	    
		//フレキ管か
		public bool IsFlexibleNodeType()
		{
			string sb;
			
			// Flexible nodes are recognised by the exact "Separator2" type name, using the origin
			// name for unit charts.
			if (this.IsUnitChart()) {
				sb = "Facility.Separator.Separator2";
				var bRet = (this.OriginEntityTypeName == sb);
				GC.KeepAlive(this);
				return bRet;
			}
			
			sb = "Facility.Separator.Separator2";
			var bRet2 = (this.EntityTypeName == sb);

			GC.KeepAlive(this);
			return bRet2;
			
		}

		//角丸矩形ソリッドを取得
		private Primitive GetPrimitiveRoundedRectangleSolid(ChainedItem item1, ChainedItem item2, Point viewNormal)
		{
			// Returns null when either end is missing.
			bool isReverse = false;
			if (item1 != null && item2 != null) {
				// A connected end that points the same way as the view has ConnectEnd cleared so
				// its face stays visible. This changes the passed items, which callers create as
				// copies.
				if (item1.ConnectEnd && item1.Vector.IsParallel(viewNormal, ref isReverse) && !isReverse) {
					item1.ConnectEnd = false;
				}
				if (item2.ConnectEnd && item2.Vector.IsParallel(viewNormal, ref isReverse) && !isReverse) {
					item2.ConnectEnd = false;
				}
				RoundedRectangleSolid solid = new RoundedRectangleSolid();
				// A connected end hides its face.
				solid.HideShapeOfLower = item1.ConnectEnd;
				solid.HideShapeOfUpper = item2.ConnectEnd;
				// Corner rounding is 0.45 of each end's smallest outside size.
				solid.RoundOfLower = item1.Size.MinOutsideSize * 0.45;
				solid.RoundOfUpper = item2.Size.MinOutsideSize * 0.45;
				solid.ShapeOfLower.Center = item1.Point;
				solid.ShapeOfLower.Normal = item1.Vector;
				solid.ShapeOfUpper.Center = item2.Point;
				solid.ShapeOfUpper.Normal = item2.Vector;
				solid.ShapeOfLower.Width = item1.Size.Width;
				solid.ShapeOfLower.Height = item1.Size.Height;
				solid.ShapeOfUpper.Width = item2.Size.Width;
				solid.ShapeOfUpper.Height = item2.Size.Height;
				solid.ShapeOfLower.Vector = item1.YVector;
				solid.ShapeOfUpper.Vector = item2.YVector;
				// Parallel ends give a straight solid. Otherwise a bend is made, and each face
				// vector is flipped toward the bisector of the reversed first direction and the
				// second direction.
				if (item1.Vector.IsParallel(item2.Vector)) {
					solid.SolidType = RoundedRectangleSolid.SolidTypeFlag.Straight;
				} else {
					solid.SolidType = RoundedRectangleSolid.SolidTypeFlag.Bend;
					Point bendDirection = ((-item1.Vector + item2.Vector) / 2).UnitVector();
					if (bendDirection.ComponentsOfVector(solid.ShapeOfLower.Vector) < 0) {
						solid.ShapeOfLower.Vector = -solid.ShapeOfLower.Vector;
					}
					if (bendDirection.ComponentsOfVector(solid.ShapeOfUpper.Vector) < 0) {
						solid.ShapeOfUpper.Vector = -solid.ShapeOfUpper.Vector;
					}
				}
				solid.HL_NoneCrossLineMeshInEntity = true;
				GC.KeepAlive(this);
				return solid;
			}
			return null;
		}

		//視線方向へ向かう接続部に縦方向の角丸矩形を追加
		private Primitive GetPrimitiveAddRoundedRectangle(ChainedItem item1, ChainedItem item2, Point viewNormal)
		{
			// A solid is produced only when item1 is a connected end pointing along viewNormal;
			// callers pass the reversed view direction.
			ChainedItem baseItem = null;
			bool isReverse = false;
			if (item1.ConnectEnd && item1.Vector.IsParallel(viewNormal, ref isReverse) && !isReverse) {
				baseItem = item1;
			}
			if (baseItem != null) {
				Point center = baseItem.CenterPoint;
				// The centre is pulled back along viewNormal by half of item2's width when item2's
				// YVector lies along the view, and by half its height otherwise.
				if (item2 != null && item2.Size != null) {
					Point item2YVector = item2.YVector;
					if (item2YVector.IsParallel(viewNormal)) {
						center -= viewNormal * item2.Size.Width / 2;
					} else {
						center -= viewNormal * item2.Size.Height / 2;
					}
				}
				// Both faces share one centre and size, making a zero-length straight solid drawn
				// with pen pattern 29 and hidden-line exclusions.
				RoundedRectangleSolid solid = new RoundedRectangleSolid();
				solid.HideShapeOfLower = false;
				solid.HideShapeOfUpper = false;
				double round = baseItem.Size.MinOutsideSize * 0.45;
				solid.RoundOfLower = round;
				solid.RoundOfUpper = round;
				solid.ShapeOfLower.Center = center;
				solid.ShapeOfLower.Normal = baseItem.Vector;
				solid.ShapeOfUpper.Center = solid.ShapeOfLower.Center;
				solid.ShapeOfUpper.Normal = solid.ShapeOfLower.Normal;
				solid.ShapeOfLower.Width = baseItem.Size.Width;
				solid.ShapeOfLower.Height = baseItem.Size.Height;
				solid.ShapeOfUpper.Width = solid.ShapeOfLower.Width;
				solid.ShapeOfUpper.Height = solid.ShapeOfLower.Height;
				solid.ShapeOfLower.Vector = baseItem.YVector;
				solid.ShapeOfUpper.Vector = solid.ShapeOfLower.Vector;
				solid.SolidType = RoundedRectangleSolid.SolidTypeFlag.Straight;
				solid.PenPattern = 29;
				solid.HL_NoneHideMeshInEntity = true;
				solid.HL_NoneCrossLineMeshInEntity = true;
				solid.HL_NotHiddenInEntity = true;
				GC.KeepAlive(this);
				return solid;
			}
			return null;
		}
	}
}
