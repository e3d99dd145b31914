/*
 * Keeps an electric wire's point list and its symbol-related state consistent. ArrangePoints
 * removes near-duplicate and collinear points unless IsSkipNearPointDelete finds one of the
 * guarded three- or four-point layouts next to linked symbols. Other methods work out where the
 * wire's ends, edge directions and gap-adjusted points sit relative to the symbols linked at its
 * start and end linkages. Manual hidden-line ranges are kept per viewport or for all viewports.
 * Methods that change state call Backup() before the change. After a hidden-line range changes,
 * the linked start and end symbols that move with the wire, or are height symbols, are redrawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;

namespace ValleLia.Entities.Facility
{
	public partial class ElectricWire:CommonEntity,IMove,IRotate,IScale,IReverse,IModifyPoint,IBaseFloorName,IDeleteRange,IRouteInfomation
	{
		/// <summary>
		/// Looks at the entity linked at the chosen end. If it is a symbol that moves with the
		/// wire, or a height symbol, this looks for the one other wire linked to it. Returns true
		/// when there are zero or exactly one such other wires. Returns false when the entity is
		/// neither kind of symbol, when there are two or more other wires, or when the single entry
		/// is not an ElectricWire. A true result can still leave wire null, so callers must check
		/// wire as well as the return value.
		/// </summary>
		public bool GetParallelWireAndSymbol(bool start, ValleLia.Math.Point vector, ref Entity withWireSymbol,
		                                             ref ElectricWire wire, ref int lineNo)
		{
			// Reset first, so every false path and every "not touching" path leaves lineNo at -1.
			lineNo = -1;
			LinkageItem s=null;
			Object linked = GetLinkageEntity(start,ref s);
			withWireSymbol = linked as Entity;
			// withWireSymbol が符号で名前がつきうごかないようにの条件中から移動可能符号中から
			if ((withWireSymbol is FacilityEntity && ((FacilityEntity)withWireSymbol).IsElectricSymbolMoveWithWire()) ||
			    withWireSymbol is ElectricWireHeightSymbol)
			{
				DbEntities	entities	= GetLinkedElectricWireEntities(withWireSymbol);
				// Removes this wire's own ID so that only the other wires are counted.
				entities.Remove(ID);
				if (entities.Count == 1)
				{
					IEnumerator enumerator = entities.Values.GetEnumerator();

					enumerator.MoveNext();
					wire = enumerator.Current as ElectricWire;
					if (wire == null)
					{
						return false;
					}
					// The other wire's start linkage is checked first. If it names the symbol,
					// segment 0 is the one that touches it.
					LinkageItem	connectLinkage	= wire.GetLinkageItem(GetLinkageName(true));
					if (connectLinkage != null && 
					    connectLinkage.ID == withWireSymbol.ID)
					{
						lineNo  = 0;
					}
					else
					{
						LinkageItem	connectLinkage_1	= wire.GetLinkageItem(GetLinkageName(false));
						if (connectLinkage_1 != null && 
						    connectLinkage_1.ID == withWireSymbol.ID)
						{
							// The symbol sits at the other wire's end, so the touching segment is
							// its last one.
							lineNo  = wire.GetLineCount() - 1;
						}
						
						// Neither end of the other wire references the symbol, so no neighbour is
						// reported, but the method still returns true.
						if (lineNo < 0)
						{
							wire = null;
						}
					}

					if (lineNo >= 0)
					{
						Math.Line	line        = wire.GetLine(lineNo);
						Math.Point	wireVector  = line.Vector;

						// The neighbour is only kept when its touching segment runs parallel to
						// the caller's vector.
						if (!(wireVector.IsParallel(vector)))
						{
							wire = null;
						}
					}
				
					return true;
				}
				else if(entities.Count == 0)
				{
					// 配線がつがっていないとき
					wire    = null;
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Walks adjacent point pairs (i, i1 = i + 1), reading each point from the parameter named
		/// base name plus "(index)". If two consecutive points are near each other, point i is
		/// deleted. If point i lies on a straight line between point i-1 and point i+1, point i is
		/// deleted. The loop runs only while more than two points remain, so this pass never leaves
		/// fewer than two. If backupArticleMarkPoints is given, it drops the same index so its
		/// revisions stay aligned with the points.
		/// </summary>
		public void ArrangePoints(ArticleMarkPoints backupArticleMarkPoints /*nullable*/)
		{
			int	i;

			// When a guarded layout near a symbol is detected, the whole pass is skipped and no
			// backup is taken.
			if (!(IsSkipNearPointDelete()))
			{
				Backup();
				i = 0;
				if (0 < GetPointCount())
				{
					string	lpoint;
					int	n;
					int i1 = 1;
					while (GetPointCount() > 2 && i1 < GetPointCount())
					{
						lpoint	= null;
						// If a point parameter cannot be read, the scan stops and the points
						// handled so far keep their changes.
						if (!(GetParameter(String.Concat(String.Concat(GetPointBaseName(), "(", i), ")"), ref lpoint)))
						{	// Pn ParamName 、取得できない場合--> post処理
							break;
						}
						Math.Point		start1	= Math.Point.Parse(lpoint);
						if (!(GetParameter(String.Concat(String.Concat(GetPointBaseName(), "(", i1), ")"), ref lpoint)))
						{	// Pn ParamName 、次数の取得できない場合--> post処理
							break;
						}
						Math.Point		next	= Math.Point.Parse(lpoint);
						// ポイント短すぎ
						if (start1.IsNear(next))
						{	// 前2点は近ければ後者の削除
							DeletePointArg	arg1;
							arg1	= new DeletePointArg();
							arg1.Name	= String.Concat(String.Concat(GetPointBaseName(), "(", i), ")");
							DeletePoint(arg1);
							if(backupArticleMarkPoints!=null)
							{
								backupArticleMarkPoints.RemovePointRevision((Int16)i);
							}
							// Both indices are decremented and then incremented again below, so
							// the next pass compares the same slots. After the deletion those
							// slots hold the points that followed.
							i	= i - 1;
							i1	= i1 - 1;
						}
						else
						{
							if (i > 0)
							{
								n	= i - 1;
								if (i < 1)
								{
									n	= GetPointCount() - 1;
								}
								// The previous point comes from the Points collection, while the
								// current pair comes from parameters.
								Math.Point	prevs	= Points[n];
								Math.Point	l0		= next - start1;
								Math.Point	l1		= start1 - prevs;
								Boolean		b = false;
								// Example: prev (0,0), start1 (5,0), next (10,0) gives l1 = (5,0)
								// and l0 = (5,0), which are parallel, so (5,0) is removed.
								if(l1.IsParallel(l0,ref b))
								{	// 3点が直線状にある場合に中間点の削除
									DeletePointArg	arg	=new DeletePointArg();
									arg.Name	=String.Concat(String.Concat(GetPointBaseName(), "(", i), ")");	
									DeletePoint(arg);
									if(backupArticleMarkPoints!=null)
									{
										backupArticleMarkPoints.RemovePointRevision((Int16)i);
									}
									// After the increment below, i returns to the same slot, so
									// the point that moved into it is tested against its new
									// predecessor.
									i	= n;
									i1	= i1 - 1;
								}
							}
						}
						i	= i + 1;
						i1	= i1 + 1;
						
						// Stops once i passes the last point, because deletions shrink the count
						// during the loop.
						if (i >= GetPointCount())
						{
							break;
						}
					}
				}
				// GC.KeepAlive keeps this object reachable until this point. The same call appears
				// before the returns of the other methods.
				System.GC.KeepAlive(this);
			}
		}
		
		public void ArrangePoints()
		{
			ArrangePoints(null);
		}

		/// <summary>
		/// 始点付近の点を削除しない か
		/// </summary>
		/// <returns></returns>
		public bool IsSkipNearPointDelete()
		{
			// The four-point rule is tried first. The three-point rule is only consulted when it
			// does not apply.
			if(IsSkipNearPointDeleteBy4Point())
			{
				return true;
			}
			return IsSkipNearPointDeleteBy3Point();
		}

		/// <summary>
		/// <para>始点付近の点を削除しない か。4点の場合</para>
		/// <para>鉄骨符号入り配線</para>
		/// <para>2点目と3点目が近距離なら、ロック</para>
		/// <para>2点目と3点目が平行なら、ロック</para>
		/// </summary>
		/// <returns></returns>
		public bool IsSkipNearPointDeleteBy4Point()
		{
			// Applies only to a four-point wire with symbols linked at both ends. It returns true
			// only when points 1 and 2 are near each other, the outer segments have real length,
			// and those outer segments are parallel.
			string	lpoint1	= null;
			if (GetPointCount() == 4)
			{
				if (IsLinkedSymbolS && IsLinkedSymbolE)
				{
					if (!(GetParameter(String.Concat(GetPointBaseName(), "(1)"), ref lpoint1)))
					{	// Pn ParamName 、取得できない場合--> post処理
						System.GC.KeepAlive(this);
						return false;
					}
					Math.Point p1 = Math.Point.Parse(lpoint1);
					if (!(GetParameter(String.Concat(GetPointBaseName(), "(2)"), ref lpoint1)))
					{	// Pn ParamName 、取得できない場合--> post処理
						System.GC.KeepAlive(this);
						return false;
					}
					Math.Point p2 = Math.Point.Parse(lpoint1);
					if(!p1.IsNear(p2))
					{	// 2点目と3点目が近距離なら、ロック
						System.GC.KeepAlive(this);
						return false;
					}
					
					if (!(GetParameter(String.Concat(GetPointBaseName(), "(0)"), ref lpoint1)))
					{	// Pn ParamName 、取得できない場合--> post処理
						System.GC.KeepAlive(this);
						return false;
					}
					Math.Point p0 = Math.Point.Parse(lpoint1);
					if (!(GetParameter(String.Concat(GetPointBaseName(), "(3)"), ref lpoint1)))
					{	// Pn ParamName 、取得できない場合--> post処理
						System.GC.KeepAlive(this);
						return false;
					}
					Math.Point	p3	= Math.Point.Parse(lpoint1);
					// Example: points (0,0),(10,0),(10,0),(20,0) give v2 = (-10,0) and v3 =
					// (-10,0). These are parallel, so the result is true and near-point deletion
					// is skipped.
					if (!p0.IsNear(p1) && !p2.IsNear(p3))
					{	// 2点目と3点目が筋なら、ロック
						Math.Point v3 = p2 - p3;
						Math.Point v2 = p0 - p1;
						bool a = v2.IsParallel(v3);
						System.GC.KeepAlive(this);
						return a;
					}
					System.GC.KeepAlive(this);
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// <para>始点付近の点を削除しない か。3点の場合</para>
		/// <para>鉄骨符号入り配線</para>
		/// <para>2点目が近距離なら、ロック</para>
		/// <para>2点目が1点目と3点目の間にあるなら、ロック</para>
		/// </summary>
		/// <returns></returns>
		public bool IsSkipNearPointDeleteBy3Point()
		{
			// Applies only to a three-point wire with a symbol at exactly one end. The middle
			// point must be near the point on the side away from the symbol, and clear of the
			// point on the symbol's side. The result is true when the segment from the symbol's
			// end is not parallel to the symbol's offset.
			string lpoint1 = null;
			lpoint1		= null;
			if (GetPointCount() == 3)
			{
				// True only when exactly one end has a linked symbol. If both or neither are
				// linked, the method returns false.
				if (!(IsLinkedSymbolS == IsLinkedSymbolE))
				{
					if (IsLinkedSymbolS)
					{	// 始点符号
						if (!(GetParameter(String.Concat(GetPointBaseName(), "(1)"), ref lpoint1)))
						{	// Pn ParamName 、取得できない場合--> post処理
							System.GC.KeepAlive(this);
							return false;
						}
						Math.Point p1 = Math.Point.Parse(lpoint1);
						if (!(GetParameter(String.Concat(GetPointBaseName(), "(2)"), ref lpoint1)))
						{	// Pn ParamName 、取得できない場合--> post処理
							System.GC.KeepAlive(this);
							return false;
						}
						Math.Point	p2	= Math.Point.Parse(lpoint1);
						if(!p1.IsNear(p2))
						{	// 2点目と3点目が近距離なら、ロック
							System.GC.KeepAlive(this);
							return false;
						}
						if (!(GetParameter(String.Concat(GetPointBaseName(), "(0)"), ref lpoint1)))
						{	// Pn ParamName 、取得できない場合--> post処理
							System.GC.KeepAlive(this);
							return false;
						}
						Math.Point p0=Math.Point.Parse(lpoint1);
						if (p0.IsNear(p1))
						{	// 2点目と3点目が近距離なら、ロック
							System.GC.KeepAlive(this);
							return false;
						}
						// If there is no linked entity or no current viewport, this branch ends in
						// the false at the bottom of the method.
						FacilityEntity sn		= GetLinkageEntity(true);
						Math.Point	   osOffset;
						if (sn != null && CurrentViewport!=null)
						{
							osOffset=sn.GetSingleOffsetToModel(this.CurrentViewport);
							// A zero offset has no direction to compare against, so the wire is
							// not locked.
							if(osOffset.IsNear())
							{	// 符号のオフセットが原点なら、ロック
								System.GC.KeepAlive(this);
								return false;
							}
							// The first segment p0→p1 is compared with the symbol's model offset.
							// The lock applies only when they point in different directions.
							Math.Point a = p1 - p0;
							bool b = !a.IsParallel(osOffset);
							System.GC.KeepAlive(this);
							return b;
						}
					}
					else
					{	// 先端符号
						if (!(GetParameter(String.Concat(GetPointBaseName(), "(1)"), ref lpoint1)))
						{	// Pn ParamName 、取得できない場合--> post処理
							System.GC.KeepAlive(this);
							return false;
						}
						Math.Point p1 = Math.Point.Parse(lpoint1);
						if (!(GetParameter(String.Concat(GetPointBaseName(), "(0)"), ref lpoint1)))
						{	// Pn ParamName 、取得できない場合--> post処理
							System.GC.KeepAlive(this);
							return false;
						}
						Math.Point	p0	= Math.Point.Parse(lpoint1);
						if(!p1.IsNear(p0))
						{	// 2点目と3点目が近距離なら、ロック
							System.GC.KeepAlive(this);
							return false;
						}
						if (!(GetParameter(String.Concat(GetPointBaseName(), "(2)"), ref lpoint1)))
						{	// Pn ParamName 、取得できない場合--> post処理
							System.GC.KeepAlive(this);
							return false;
						}
						Math.Point	p2	= Math.Point.Parse(lpoint1);
						if (p2.IsNear(p1))
						{	// 2点目と3点目が近距離なら、ロック
							System.GC.KeepAlive(this);
							return false;
						}
						FacilityEntity	sa	= GetLinkageEntity(false);
						if (sa != null && CurrentViewport!=null)
						{
							Math.Point p = sa.GetSingleOffsetToModel(this.CurrentViewport);
							if(p.IsNear())
							{	// 符号のオフセットが原点なら、ロック
								System.GC.KeepAlive(this);
								return false;
							}
							// This mirrors the start-symbol case. The end segment is compared with
							// the end symbol's offset.
							Math.Point rn = p1 - p2;
							bool a = !rn.IsParallel(p);
							System.GC.KeepAlive(this);
							return a;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the fraction of the wire's linked length at which a point lies, measured the
		/// given length from the chosen end. For the end side, the fraction is taken as 1 minus the
		/// value. Returns -1.0 when there are fewer than two link points or when the adjusted
		/// length comes out negative.
		/// </summary>
		public double GetLengthInterpolater(ValleLia.Drawing.IDrawingSurface drawingSurface, bool start, double length/* 鉄骨符号ボードと配線の間隔*/)
		{
			Math.PointArray	points;
			double	interpolater	= -1.0, blength;
			Primitives.Primitives	primitivesS;
			Primitives.Primitives	primitivesE;
			FacilityEntity	steelS;
			FacilityEntity	steelE;

			Math.Point gapS = GetStartGapVector(drawingSurface);
			Math.Point gapE = GetEndGapVector(drawingSurface);
			primitivesS = null;
			primitivesE = null;
			steelS      = null;
			steelE      = null;
			// The link points already include the start and end gaps. steelS and steelE are filled
			// with the entities found at each end.
			points		= GetLinkPoints(drawingSurface,gapS,gapE,false,ref primitivesS,ref primitivesE,ref steelS,ref steelE);
			blength		= length;

			if (points != null && points.Count > 1)
			{
				if (start)
				{
					if (steelS != null)
					{	// 始点に鉄骨符号ボードリンクした配線
						Math.Point	p1	= points[0];
						Math.Point	p =points[1];
						Math.Line line=new Math.Line(p1,p);
						Math.Point basePoint=steelS.BasePoint;
						// The steel entity's base point is projected onto the end segment. If the
						// projection falls on the segment, the distance from the segment's S end
						// is added to length. Otherwise it is subtracted.
						Math.Point project = line.Project(basePoint);
						if(line.IsOnLine(project))
						{
							blength	= project.Distance(line.S) + length;
						}
						else
						{
							blength	= length - project.Distance(line.S);
						}
					}
				}
				else
				{
					if (steelE != null)
					{	// 末端に補助記号(高さ符号、符号)リンクした配線
						Math.Point	p1	= points[points.Count - 1];
						Math.Point p = points[points.Count - 2];
						Math.Line line = new Math.Line(p1, p);
						Math.Point basePoint=steelE.BasePoint;
						Math.Point project = line.Project(basePoint);
						if(line.IsOnLine(project))
						{
							blength = project.Distance(line.S) + length;
						}
						else
						{
							blength = length - project.Distance(line.S);
						}
					}
				}
				if (blength >= 0.0)
				{
					// Example: link length 100 and length 10 with no steel entity give 0.1 from
					// the start, or 0.9 from the end. A projection 5 along the segment gives
					// blength 15, which is 0.15 from the start.
					interpolater	= blength / GetLength(points);
					if (start==false)
					{
						interpolater	= 1.0 - interpolater;
					}
				}
			}
			return interpolater;
		}

		/// <summary>
		/// Planeの方向ベクトルを指定して、Planeに垂直にすぐ近くにあるPlane上の点を求める
		/// </summary>
		/// <returns></returns>
		public Math.Point GetPlanePoint(Math.Point point)
		{
			// Projects point onto the plane through the first wire point with this wire's Normal.
			// With no points, the input point is returned unchanged.
			if(Points.Count>0)
			{
				Math.Point normal	= Normal;
				Math.Point planePoint=ValleLia.Math.Plane.Project(Points[0], normal,point);
				System.GC.KeepAlive(this);
				return planePoint;
			}
			System.GC.KeepAlive(this);
			return point;
		}
		
		public Math.Point GetEdgePoint(bool start)
		{
			string	lparam1S;
			string	lparam1E;
			LinkageItem	connectLinkage	= null;
			Entity localLinkedEntity = GetLinkageEntity(start,ref connectLinkage) as Entity;
			FacilityEntity		linkedFacilitiesEntity	= localLinkedEntity as FacilityEntity;
			// If no facility entity is linked at this end, the raw start or end point is returned.
			if (linkedFacilitiesEntity == null)
			{
				return start==true?StartPoint:EndPoint;
			}
			{
				Math.Point	edgeP	=start==true?StartPoint:EndPoint;
				Math.Point    ps  = default(Math.Point);
				Math.Point    pe  = default(Math.Point);

				if (OwnerDrawingSurface != null)
				{
					{
						// For a connecting-port design symbol, ps is taken from one design-symbol
						// variant with the owner surface, and pe from the other variant with no
						// surface. The edge point is then shifted by ps - pe.
						if (connectLinkage.Parameter1.Contains("(DesignSymbolConnectingPortElectric)"))
						{
							lparam1S	= connectLinkage.Parameter1;
							GetLinkPoint(
								linkedFacilitiesEntity.GetPrimitivesElectricDesignSymbol(OwnerDrawingSurface,false), lparam1S, linkedFacilitiesEntity,
								OwnerDrawingSurface,ref ps);
							lparam1E	= connectLinkage.Parameter1;
							GetLinkPoint(
								linkedFacilitiesEntity.GetPrimitivesElectricDesignSymbol(OwnerDrawingSurface,true) , lparam1E, linkedFacilitiesEntity,
								null, ref pe);
						}
						else
						{
							lparam1S	= connectLinkage.Parameter1;
							GetLinkPoint(
								linkedFacilitiesEntity.GetPrimitives(OwnerDrawingSurface), lparam1S, linkedFacilitiesEntity,
								OwnerDrawingSurface,ref ps);
							lparam1E	= connectLinkage.Parameter1;
							GetLinkPoint(
								linkedFacilitiesEntity.GetPrimitives(OwnerDrawingSurface), lparam1E, linkedFacilitiesEntity,
								OwnerDrawingSurface,ref pe);
						}
					}
				}
				// When OwnerDrawingSurface is null, ps and pe keep their default values.
				Math.Point point	= edgeP - pe + ps;
				System.GC.KeepAlive(this);
				return point;
			}
		}
		
		public Math.Point GetEdgeVector(Boolean start)
		{
			// 開始端ベクトル
			if (Points.Count>1)
			{
				if (start)
				{
					// The start direction points from the first point toward the second.
					Math.Point isPoint = Points[0];
					Math.Point isVector	= Points[1]-isPoint;
                                        Math.Point unit = isVector.UnitVector();

					System.GC.KeepAlive(this);
					return unit;
				}
				else
				{	// 終了端ベクトル
					int pointIndex=Points.Count-1;
					Math.Point edPoint	= Points[pointIndex];
					pointIndex=Points.Count-2;
                                        // The end direction points from the last point back toward
                                        // the second-to-last, so both results point into the wire.
                                        Math.Point edVector	= Points[pointIndex]-edPoint;
                                        Math.Point unit = edVector.UnitVector();
					
					System.GC.KeepAlive(this);
					return unit;
				}
			}
			// With fewer than two points there is no direction, so Point.Empty is returned.
			ValleLia.Math.Point d = ValleLia.Math.Point.Empty;
			System.GC.KeepAlive(this);
			return d;
		}

		public void ManualGapAdjustmentPoint(ValleLia.Drawing.IDrawingSurface drawingSurface,
		                                     Math.Point gapSVector /*NUlLABLE*/, Math.Point gapEVector /*NUlLABLE*/, Boolean divide)
		{	// post処理用
			Math.Point ptN;
			int        idx = 0;
			// The first point is pulled back by the start gap and the last point by the end gap.
			// The idx value is shared between the two AdjustmentPoint calls.
			Math.Point ptZ0 = Points[0] - gapSVector;
			AdjustmentPoint(ptZ0, true, false, false, ref idx, divide);
			// The last index is read after the first adjustment, so it uses the point count as
			// left by that call.
			int last = Points.Count - 1;
			ptN     = Points[last] - gapEVector;
			AdjustmentPoint(ptN, false, false, false, ref idx, divide);
			System.GC.KeepAlive(this);
		}

		public void ManualGapAdjustmentPoint(ValleLia.Drawing.IDrawingSurface drawingSurface,
		                              ValleLia.Math.Point gapSVector /*NUlLABLE*/, ValleLia.Math.Point gapEVector /*NUlLABLE*/)
		{
			ManualGapAdjustmentPoint(drawingSurface, gapSVector, gapEVector, false);
		}

		public void ManualGapAdjustmentPoint(ValleLia.Drawing.IDrawingSurface drawingSurface, Boolean divide)
		{
			// gapSVector,gapEVectorは配線符号のGap
			Math.Point gapSVector = default(Math.Point);
			// Both gap vectors are read from the drawing surface before any override is applied.
			GetStartGapVector(drawingSurface, ref gapSVector);
			Math.Point gapEVector = default(Math.Point);
			GetEndGapVector(drawingSurface, ref gapEVector);
			// On a two-point wire with a symbol at only one end, that end's gap is copied to the
			// unlinked end. For example, if only the end is linked, gapS becomes gapE.
			if (divide)
			{	// 始点線点を手動編集した場合、消えるギャップを力技対応
				if(Points.Count==2)
				{
					if(!IsLinkedSymbolS)
					{	// 配線符号が始点にリンクしていなければ、
						if(IsLinkedSymbolE)
						{
							gapSVector	= gapEVector;
						}
					}
					else if(!IsLinkedSymbolE)
					{
						gapEVector	= gapSVector;
					}
				}

			}
			ManualGapAdjustmentPoint(drawingSurface, gapSVector, gapEVector, divide);
		}

		public void ManualGapAdjustmentPoint(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			ManualGapAdjustmentPoint(drawingSurface, false);
		}

		public LinkageItem GetConnectLinkageItem(bool start)
		{
			return GetLinkageItem(GetLinkageName(start));
		}

		public bool IsConnected(DbEntity linkEntity, ref bool start)
		{	//接続あり確認
			// The start linkage is checked first. If the same entity is linked at both ends, start
			// is reported as true. On a false result, start is left unchanged.
			LinkageItem l1 = GetConnectLinkageItem(true);
			LinkageItem l2 = GetConnectLinkageItem(false);
			if (l1 != null && l1.ID == linkEntity.ID)
			{
				start	= true;
				System.GC.KeepAlive(this);
				return true;
			}

			if (l2 != null && l2.ID == linkEntity.ID)
			{
				start	= false;
				System.GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsConnected(DbEntity linkEntity)
		{	// 接続あり確認
			bool	start=false;
			return IsConnected(linkEntity, ref start);
		}

		public void ClearStartGap()
		{	// 配線の始点符号位置調整のクリア
			// Returns early when there are no gaps, so no backup is taken when nothing would
			// change.
			if(gapSs.Count==0)
			{
				System.GC.KeepAlive(this);
				return;
			}
			Backup();
			gapSs.Clear();
			System.GC.KeepAlive(this);
		}

		public void ClearEndGap()
		{	// 配線の終点符号位置調整のクリア
			if(gapEs.Count==0)
			{
				System.GC.KeepAlive(this);
				return;
			}
			Backup();
			gapEs.Clear();
			System.GC.KeepAlive(this);
		}

		public void SetAutoBoardNameS()
		{
			// No backup is taken when the board name already equals the auto key.
			if(BoardNameS==AutoBoardNameKey)
			{
				System.GC.KeepAlive(this);
				return;
			}
			Backup();
			BoardNameS	= AutoBoardNameKey;
		}
		public void SetAutoBoardNameE()
		{
			if(BoardNameE==AutoBoardNameKey)
			{
				System.GC.KeepAlive(this);
				return;
			}
			Backup();
			BoardNameE	= AutoBoardNameKey;
		}

		public void AddManualHiddenLineRange(IDrawingSurface drawingSurface, Math.Rectangle hiddenLineRange, ValleLia.Drawing.ElectricWireMark.Type markType)
		{
			// A backup is taken before the ID is chosen and the range is stored.
			Backup();
			ManualHiddenLineItem	item;
			Int16	id=1;
			// Picks the smallest unused ID from 1 upward. For example, with keys {1,2,4} the new
			// ID is 3.
			if(manualHiddenLineRanges.ContainsKey(1))
			{	// 未使用のIDを抽出
				do
				{
					id	= (Int16)(id + 1);
				}
				while(manualHiddenLineRanges.ContainsKey(id));
			}

			UInt32             viewportID=0;
			if (drawingSurface != null)
			{
				viewportID	= drawingSurface.ViewportID;
			}
			item	= new ManualHiddenLineItem();
			item.ID	= id;
			item.Range	= hiddenLineRange;
			item.MarkType	= markType;
			item.IsAllViewport	= false;
			item.ViewportIDs	= new ValleLia.Tools.UInt32Collection();
			// Viewport ID 0, which is also used when there is no drawing surface, marks the range
			// as applying to every viewport.
			if(viewportID==0)
			{
				item.IsAllViewport	= true;
			}
			else
			{
				item.ViewportIDs.Add(viewportID);
			}					

            manualHiddenLineRanges[item.ID] = item;
			List<LinkageItem>	linkageItems;
			linkageItems	= GetLinkageItems();
			if (linkageItems != null)
			{
				LinkageItem	linkageItem;
				foreach(LinkageItem local_0 in linkageItems)
				{
					linkageItem	= local_0;

					// Only the start and end linkages are considered. Their symbols are redrawn
					// when they move with the wire or are height symbols. entity is non-null
					// whenever that test passes.
					if(linkageItem.Name==WireStartPointLinkageName || linkageItem.Name==WireEndPointLinkageName)
					{
						DbEntity		entity	= FindEntity(linkageItem.ID);
						FacilityEntity fe   = entity as FacilityEntity;
						ElectricWireHeightSymbol    ws  = entity as ElectricWireHeightSymbol;
						if ((fe != null && fe.IsElectricSymbolMoveWithWire()) || ws != null)
						{	// リンクの符号立体表示第2は図面に反映できないので立寸法符号のワークアラウンド
							entity.UpdateDrawEntity();
						}
					}
				}
			}
			System.GC.KeepAlive(this);
		}

		public void RemoveManualHiddenLineRange(Int16 id)
		{
			// A backup is taken even when the given id is not present.
			Backup();
			manualHiddenLineRanges.Remove(id);
			List<LinkageItem>	linkageItems	=GetLinkageItems();
			if(linkageItems!=null)
			{
				LinkageItem	linkageItem;
				foreach(LinkageItem local_0 in linkageItems)
				{
					linkageItem	= local_0;

					if(linkageItem.Name==WireStartPointLinkageName || linkageItem.Name==WireEndPointLinkageName)
					{
						DbEntity		entity	= FindEntity(linkageItem.ID);
						FacilityEntity fe   = entity as FacilityEntity;
						ElectricWireHeightSymbol    ws  = entity as ElectricWireHeightSymbol;
						if ((fe != null && fe.IsElectricSymbolMoveWithWire()) || ws != null)
						{	// リンクの符号立体表示第2は図面に反映できないので立体寸法符号のワークアラウンド
							entity.UpdateDrawEntity();
						}
					}
				}
			}
			System.GC.KeepAlive(this);
		}

		public void ClearManualHiddenLineRanges(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			Backup();
			UInt32		viewportID;
			if(drawingSurface!=null)
			{
				viewportID	= drawingSurface.ViewportID;
				// With a specific viewport, that viewport is added to the ID list of each
				// all-viewport item. For other items it is removed, and an item whose list becomes
				// empty is deleted. Keys are copied first so that entries can be removed during
				// the loop.
				if(viewportID!=0)
				{	// ビューポートを絞ったクリア
					foreach(Int16 id in new List<Int16>(manualHiddenLineRanges.Keys))
					{
						ManualHiddenLineItem	item;
						item	= manualHiddenLineRanges[id];
						if(item.IsAllViewport)
						{	// 全ビュー ポート
							if(!item.ViewportIDs.Contains(viewportID))
							{
								item.ViewportIDs.Add(viewportID);
							}
						}
						else
						{	// 指定
							if(item.ViewportIDs.Contains(viewportID))
							{
								item.ViewportIDs.Remove(viewportID);
								if(item.ViewportIDs.Count==0)
								{
									manualHiddenLineRanges.Remove(id);
								}
							}
						}
					}
				}
				else
				{	// 全て
					manualHiddenLineRanges.Clear();
				}
			}
			else
			{	// 念のため
				// A null surface, or viewport ID 0, removes every range.
				manualHiddenLineRanges.Clear();
			}
			List<LinkageItem>	linkageItems	= GetLinkageItems();
			if (linkageItems != null)
			{
				LinkageItem	linkageItem;
				foreach(LinkageItem local_0 in linkageItems)
				{
					linkageItem	= local_0;

					if(linkageItem.Name==WireStartPointLinkageName || linkageItem.Name==WireEndPointLinkageName)
					{
						DbEntity		entity		= FindEntity(linkageItem.ID);
						FacilityEntity fe   = entity as FacilityEntity;
						ElectricWireHeightSymbol ws = entity as ElectricWireHeightSymbol;
						if ((fe != null && fe.IsElectricSymbolMoveWithWire()) || ws != null)
						{	// リンクの符号立体表示第2は図面に反映できないので立体寸法符号のワークアラウンド
							entity.UpdateDrawEntity();
						}
					}
				}
			}
			System.GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 区間を保持するためのマークリストの全ビューポートの操作のための転換
		/// </summary>
		public void ConvertAllViewManualHiddenLineRanges()
		{
			Backup();
			ValleLia.Tools.UInt32Collection uInts = new ValleLia.Tools.UInt32Collection();
			// Collects the viewports whose transformed Z axis passes IsNearXY and has positive Z.
			foreach (ValleLia.Drawing.Viewport viewport in Database.Viewports.Values)
			{
				ValleLia.Math.Matrix matrix	= viewport.TransformMatrix;
				ValleLia.Math.Point zvec  = ValleLia.Math.Point.ZVector * matrix;
				if(zvec.IsNearXY())
				{
					if (zvec.Z > 0.0)
					{
						uInts.Add( viewport.ID);
					}
				}
			}
			ManualHiddenLineItem	manualMark;
			List<ManualHiddenLineItem>	items	=new List<ManualHiddenLineItem>(manualHiddenLineRanges.Values);
			List<ManualHiddenLineItem>	converteds	= new List<ManualHiddenLineItem>();
			Int16	id	= 1;
			foreach(ManualHiddenLineItem item in items)
			{
				manualMark	= item;
				// For an all-viewport item, ViewportIDs lists viewports to skip. One
				// single-viewport copy is made for each collected viewport not in that list.
				if(manualMark.IsAllViewport)
				{
					foreach(UInt32 vid in uInts)
					{
						if(manualMark.ViewportIDs.Contains(vid))
						{
							continue;
						}
						ManualHiddenLineItem	item1	= new ManualHiddenLineItem();
						item1.ID	= id;
						id	= (Int16)(id + 1);
						item1.Range	= manualMark.Range;
						item1.MarkType	= manualMark.MarkType;
						item1.IsAllViewport	= false;
						item1.ViewportIDs	= new ValleLia.Tools.UInt32Collection();
						item1.ViewportIDs.Add(vid);
						converteds.Add(item1);
					}
				}
				else
				{
					// A per-viewport item keeps one copy for each of its viewports that was
					// collected. Viewports that were not collected are dropped.
					foreach(UInt32 vid in manualMark.ViewportIDs)
					{
						if(!uInts.Contains(vid))
						{
							continue;
						}
						ManualHiddenLineItem	item1	= new ManualHiddenLineItem();
						item1.ID	= id;
						id	= (Int16)(id + 1);
						item1.Range	= manualMark.Range;
						item1.MarkType	= manualMark.MarkType;
						item1.IsAllViewport	= false;
						item1.ViewportIDs	= new ValleLia.Tools.UInt32Collection();
						item1.ViewportIDs.Add(vid);
						converteds.Add(item1);
					}
				}
			}
			// The table is rebuilt with IDs renumbered from 1. For example, an all-viewport item
			// skipping {5}, with collected {3,5,7}, becomes items 1 and 2 for viewports 3 and 7.
			manualHiddenLineRanges.Clear();
			foreach(ManualHiddenLineItem mli in converteds)
			{
				manualHiddenLineRanges[mli.ID]	= mli;
			}

			List<LinkageItem>	linkageItems	= GetLinkageItems();
			if (linkageItems != null)
			{
				LinkageItem linkageItem;
				foreach(LinkageItem local_0 in linkageItems)
				{
					linkageItem	= local_0;

					if(linkageItem.Name==WireStartPointLinkageName || linkageItem.Name==WireEndPointLinkageName)
					{
						DbEntity		entity		= FindEntity(linkageItem.ID);
						FacilityEntity fe   = entity as FacilityEntity;
						ElectricWireHeightSymbol ws = entity as ElectricWireHeightSymbol;
						if ((fe != null && fe.IsElectricSymbolMoveWithWire()) || ws != null)
						{	// リンクの符号立体表示第2は図面に反映できないので立体寸法符号のワークアラウンド
							entity.UpdateDrawEntity();
						}
					}
				}
			}
			System.GC.KeepAlive(this);
		}

	}
}
