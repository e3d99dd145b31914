/*
 * Holds one IFC shape item's geometry and tries to reduce a general shape to a parametric sweep.
 * The geometry covers shape and sweep type, section dimensions, base point and axis vectors,
 * bottom and inner outlines, polygon meshes and clipping planes. The public Convert methods each
 * start from a Sweep of type Points. They clone the bottom outline, map it into the section plane
 * with Matrix.ToPlane(Normal, Vector) and call RemoveOnLinePoint, then test it as a rectangle,
 * rectangular tube, trapezoid, H section or circle; on success they overwrite BasePoint, Vector,
 * the dimensions and SweepType and return true, otherwise false. The private TagShapeLine helpers
 * split an outline into up to four direction groups and check the order in which those groups
 * occur around it, while BrepConvertToRectangleSweep turns a single six-faced mesh into a
 * rectangular sweep and the Move and Rotate methods transform the stored geometry in place.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;
using ContainsFlags = ValleLia.Math.SpatialResult;

namespace ValleLia.Commands.IFCdirect
{
	/// <summary>
	/// Summary description for IfcShapeItem.
	/// </summary>
	public class IfcShapeItem
	{

		//------------------------
		// 等価判定用パラメータ
		//------------------------
		#region shape type
		public enum ShapeTypes
		{
			/// <summary>
			/// ShapeType starts as None in the constructor; BrepConvertToRectangleSweep accepts
			/// only Mesh and switches the item to Sweep.
			/// </summary>
			None	,
			Sweep		,	// スイープジオメトリー
			Mesh			// メッシュジオメトリー
		}

		/// <summary>
		/// Points is the input state that every Convert method in this class requires; each
		/// successful conversion replaces it with Rectangle, OShape, Trapezoid, HShape or Circle.
		/// </summary>
		public enum SweepTypes
		{
			None		,	// 不明	
			Rectangle	,	// 矩形
			Arc			,	// 円弧
			Circle		,	// 円	
			Points		,	// 閉じた2Dストリームポリガンス
			HShape		,	// H断面
			Trapezoid	,	// 台形
			OShape			// O断面
		}

		#endregion 

		public IfcEntity			IfcEntity;
		public string				BaseFloorName;		// 基準階名

		public string				EntityClass;		// IFCエンティティクラス名

			public string				ShapeClass;		// 形状クラス名

		/// <summary>
		/// Filled through AddP21ID, which skips an id that is already in the collection.
		/// </summary>
		public StringCollection		P21IDs;				// 値が同じ形状のIDリスト

		// 形状タイプ
		public ShapeTypes			ShapeType;			// 形状　none / sweep / mesh

		// スイープ用パラメータ
		public SweepTypes			SweepType;			// 形状サブタイプ	



		// ペン番号
		public uint				PenColor;

		// サーフェース求積モデルA(true)／ソリッドモデルB(false)
		public bool				SurfaceModel;

		// メッシュ形状を自動生成する
		public bool				AutoCreateMesh;

		// クリッピング形状
		public bool				Clipping;
		public bool				ClippingHalf;
		public bool				ClippingBox;
		public bool				ClippingPolygonalBoundedHalf;
		public bool				ClippingBooleanResult;
		public bool				IsNeedAutoFaceDirectionFixForIfcEngine;


		// 寸法
		public double			Width;
		/// <summary>
		/// After conversion Width is measured along Vector and Height across it; for Trapezoid
		/// Width is the first parallel side and Height the spacing of the two parallel sides, and
		/// for HShape Width is the length of the middle edge of flange group 0.
		/// </summary>
		public double			Height;
		/// <summary>
		/// Set by ConvertToCircleSweep; when positive, GetBottomPlane uses it ahead of Width and
		/// Height.
		/// </summary>
		public double			Radius;

		/// <summary>
		/// For HShape this is the spacing of direction groups 1 and 3 along the section direction;
		/// for OShape it is the common wall thickness between the outer and inner outlines.
		/// FlangeHeight is set only by the HShape conversion.
		/// </summary>
		public double			FlangeWidth;
		public double			FlangeHeight;

		/// <summary>
		/// 円弧形状　（２Dポリラインの円弧セグメント）
		/// </summary>
		public Arc				Arc;

		/// <summary>
		/// BrepConvertToRectangleSweep requires exactly one mesh in this list.
		/// </summary>
		public PolygonMeshList	MeshList;		// メッシュ形状リスト

			//---- 拡張スイープ形状パラメータ

			public double			Width2;
			public double			OffsetOfXVector;
			/// <summary>
			/// After a sweep conversion this is the section centre in model coordinates, rebuilt
			/// from the plane X and Y of the outline centre plus the part of the old BasePoint
			/// along Normal.
			/// </summary>
			public Point			BasePoint;
			/// <summary>
			/// Normal and Vector define the section plane used by Matrix.ToPlane and
			/// Matrix.FromPlane; YVector is derived from both, so changing either also changes
			/// YVector.
			/// </summary>
			public Point			Normal;
			public Point			Vector;
			/// <summary>
			/// SweepVector and SweepDepth are written only by BrepConvertToRectangleSweep.
			/// </summary>
			public Point			SweepVector;
			public double			SweepDepth;

			/// <summary>
			/// Outlines are closed, so the last point joins back to the first; the Convert methods
			/// work on clones of LinesBottom, and only BrepConvertToRectangleSweep replaces it.
			/// </summary>
			public PointArray		LinesTop;
			public PointArray		LinesBottom;
			/// <summary>
			/// ConvertToOShapeSweep needs exactly one inner loop; the other outline conversions
			/// reject any inner loop.
			/// </summary>
			public List<PointArray>	InnerLines;


		//-------------------------
		// 交差求積対象形状
		//-------------------------
		#region パラメータ

		public List<Plane>		Clippings;						// クリッピング平面リスト

		public Plane			ClippTop;						// クリッピング平面　上部
		public Plane			ClippBottom;					// クリッピング平面　下部

		#endregion 

		#region swape shaped linear cache

		/// <summary>
		/// One edge of a closed outline; LineNo is the index of its start point, so edge i runs
		/// from point i to point i+1 and the last edge returns to point 0. LengthXY and VectorXY
		/// are recomputed from Line on every read.
		/// </summary>
		private class TagShapeLine
		{
			public Line			Line;
			public int			LineNo;
			public double		LengthXY
			{
				get
				{
					return Line.LengthXY();
				}
			}

			public Point		VectorXY
			{
				get
				{
					return Line.Vector.UnitVectorXY();
				}
			}

		}

		private class TagShapeLineComparer : IComparer<TagShapeLine>
		{

			private bool isEffectLength;
			public TagShapeLineComparer( bool isEffectLength )
			{
				this.isEffectLength = isEffectLength;
			}
			#region IComparer

			/// <summary>
			/// Compare(a, b) &gt; 0 puts a after b. With isEffectLength, edges whose XY lengths
			/// differ beyond Calc.IsNearValue sort longest first (lengths 5 and 3 put the 5 first).
			/// Otherwise, or when the lengths are near equal, edges sort ascending by the Valvavan
			/// value of their middle with their own direction: values 1.0 and 2.0 put the 1.0 edge
			/// first.
			/// </summary>
			public virtual int Compare(TagShapeLine a, TagShapeLine b)
			{
				if ( isEffectLength && ! Calc.IsNearValue( b.LengthXY, a.LengthXY ) )
				{
					if ( b.LengthXY > a.LengthXY )
						return 1;
					else
						return -1;
				}

				double	abLineProjection	= Point.Valvavan( b.Line.Middle, b.VectorXY );
				double	abLineProjection1	= Point.Valvavan( a.Line.Middle, a.VectorXY );

				if ( Calc.IsNearValue( abLineProjection, abLineProjection1 ) )
					return 0;
				else if ( abLineProjection < abLineProjection1 )
					return 1;
				else
					return -1;
			}

			#endregion 
		}

		/// <summary>
		/// A group of outline edges that share one XY direction; edges arrive in length order from
		/// GetShapeLineLists, so the first one, which fixes the group's direction, is the longest.
		/// </summary>
		private class TagShapeLineList
		{
			// 線分リスト
			private List<TagShapeLine>	lineList;

			//方向判別 1-4: X,YVector XY/(-X,YVector XY), YVector Z/(YVector -Z)
			public uint				DirectionID;

			public	TagShapeLineList()
			{
				lineList = new List<TagShapeLine>();
			}

			public List<TagShapeLine>	LineList
			{
				get
				{
					return lineList;
				}
			}

			/// <summary>
			/// An empty group reports the X axis instead of throwing.
			/// </summary>
			public Point			VectorXY	// 方向
			{
				get
				{
					if ( lineList.Count != 0 )
						return lineList[0].VectorXY;
					else
						return Point.XVector;
				}
			}

			/// <summary>
			/// Needs at least three edges, sorted by position so edge 1 lies between 0 and 2. The
			/// ends of edges 0 and 2 are projected onto edge 1 as parameters (0 at S, 1 at E). The
			/// result is true when one outer edge starts at edge 1's start and ends strictly inside
			/// it while the other starts strictly inside and ends at edge 1's end, in either
			/// pairing. Example: edge 0 spans 0 to 0.4 and edge 2 spans 0.6 to 1, so this returns
			/// true. Because projections are compared, only the position along edge 1 counts, not
			/// the offset across it.
			/// </summary>
			public bool IsFlangeOfHShape()
			{
				// フランジ平面の判定：1,3番目の線分が中央の線分の範囲に収まり、片端が中央の線分の端点に一致する事

				Line	line0	= lineList[0].Line;
				Line	line1	= lineList[1].Line;
				Line	line2	= lineList[2].Line;

				double	pls0	= line1.GetProjectInterpolaterXY( line0.S );
				double	ple0	= line1.GetProjectInterpolaterXY( line0.E );

				double	pls2	= line1.GetProjectInterpolaterXY( line2.S );
				double	ple2	= line1.GetProjectInterpolaterXY( line2.E );
		
				Point	p0		= line1.Lerp( pls0 );
				Point	p1		= line1.Lerp( ple0 );

				Point	p2		= line1.Lerp( pls2 );
				Point	p3		= line1.Lerp( ple2 );

				if ( ( p0.IsNearXY( line1.S ) && p3.IsNearXY( line1.E ) && ple0 > 0 && ple0 < 1 && pls2 > 0 && pls2 < 1 )
						|| ( p2.IsNearXY( line1.S ) && p1.IsNearXY( line1.E ) && pls0 > 0 && pls0 < 1 && ple2 > 0 && ple2 < 1 ) )
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// The reverse case: true when one outer edge lies wholly before edge 1's start,
			/// touching it at or before S, and the other lies wholly past edge 1's end, touching it
			/// at or past E, in either pairing. Example: edge 0 spans -0.3 to 0 and edge 2 spans 1
			/// to 1.3, so this returns true.
			/// </summary>
			public bool	IsWebOfHShape()
			{
				// ウエブ平面の判定：1,3番目の線分が中央の線分の外側にあり、内側の端点が中央の線分の端点に連結している事

				Line	line0	= lineList[0].Line;
				Line	line1	= lineList[1].Line;
				Line	line2	= lineList[2].Line;

				double	pls0	= line1.GetProjectInterpolaterXY( line0.S );
				double	ple0	= line1.GetProjectInterpolaterXY( line0.E );

				double	pls2	= line1.GetProjectInterpolaterXY( line2.S );
				double	ple2	= line1.GetProjectInterpolaterXY( line2.E );
		
				Point	p0		= line1.Lerp( pls0 );
				Point	p1		= line1.Lerp( ple0 );

				Point	p2		= line1.Lerp( pls2 );
				Point	p3		= line1.Lerp( ple2 );

				if ( ( ( p1.IsNearXY( line1.S ) || ple0 < 0 ) && ( p2.IsNearXY( line1.E ) || pls2 > 1 ) && ( pls0 < 0 && ple2 > 1 ) )
						|| ( ( p3.IsNearXY( line1.S ) || ple2 < 0 ) && ( p0.IsNearXY( line1.E ) || pls0 > 1 ) && ( pls2 < 0 && ple0 > 1 ) ) )
				{
					return true;
				}
				return false;
			}


		}

		/// <summary>
		/// Sorting with this comparer orders groups by DirectionID 1, 2, 3, 4; a group left at 0
		/// would sort first.
		/// </summary>
		private class TagShapeLineListComparer : IComparer<TagShapeLineList>
		{
			public TagShapeLineListComparer()
			{
			}

			#region IComparer

			public virtual int Compare(TagShapeLineList a, TagShapeLineList b)
			{
				// DirectionID is unsigned, so the IDs are compared directly rather than
				// subtracted.
				return a.DirectionID.CompareTo( b.DirectionID );
			}

			#endregion 
		}
		#endregion 


		public CacheCfsFaces CacheCfsFaces;

		public Point			MappingOrigin;

		/// <summary>
		/// The lists and outlines are created empty so that the Move, Rotate and Convert methods
		/// can iterate them without null checks; the other fields keep their default values.
		/// </summary>
		public IfcShapeItem()
		{
			Clippings					= new List<Plane>();
			ShapeType	= ShapeTypes.None;
			LinesTop					= new PointArray();
			LinesBottom					= new PointArray();
			MeshList					= new PolygonMeshList();

			P21IDs						= new StringCollection();

			InnerLines					= new List<PointArray>();
		}

		/// <summary>
		/// Y方向ベクトル算出
		/// </summary>
		public Point YVector
		{
			get
			{
				// Recomputed on every read, so a method that assigns Vector before reading YVector
				// gets the new axis. The Trapezoid and Brep conversions do so, while the other
				// conversions read it before Vector changes.
				Point	cross1 = Point.Cross( Normal, Vector );

				return cross1.UnitVector();
			}
		}

		// 断面の線分を方向別のリストに分類する
		private List<TagShapeLineList> GetShapeLineLists( PointArray points )
		{
			// Builds one TagShapeLine per outline edge and sorts them longest first. Each edge
			// then goes into the first of four slots whose direction it matches without reversal,
			// and opens the first empty slot it reaches.
			bool isReversed = false;

			// 断面を構成する線分を長さ順に並ぶ
			var lines = new List<TagShapeLine>();
			for ( int i = 0 ; i < points.Count ; i++ )
			{
				int		index1;
				if ( i == points.Count - 1 )
					index1 = 0;
				else
					index1 = i + 1;

				var t1	= new TagShapeLine();
				t1.Line = new Line( points[i], points[index1] );
				t1.LineNo = i;

				lines.Add( t1 );
			}
			// Sorting first lets the longest edges seed the groups, so a group's direction comes
			// from a main side rather than a short corner segment.
			lines.Sort( new TagShapeLineComparer(true) );

			// 角の数分のリストを登録
			List<TagShapeLineList>		shapeLists = new List<TagShapeLineList>();
			// Slots that stay null mean fewer than four directions were found, and callers treat
			// that as failure; an edge that matches none of four full slots joins no group.
			for ( uint i = 0 ; i < 4 ; i ++ )
				shapeLists.Add( null );

			// 長さ順に並び替えられた線分を方向別にリストに登録
			int		index = 0;
			while ( index < lines.Count )
			{
				TagShapeLine		temp = lines[index];

				int i;
				for ( i = 0 ; i < 4 ; i ++ )
				{
					if ( shapeLists[i] == null )	// 該当方向リスト新規作成
					{
						shapeLists[i] = new TagShapeLineList();
						shapeLists[i].LineList.Add( temp );
						break;
					}

					// 平行判定
					Point		temp1 = temp.VectorXY;
					// Only same-direction parallels join a group; the two opposite sides of a
					// rectangle run in opposite directions around the outline, so they form
					// separate groups. isReversed is written through ref by each call.
					if ( shapeLists[i].VectorXY.IsParallelXY( temp1, ref isReversed ) && ! isReversed )
					{
						shapeLists[i].LineList.Add( temp );
						break;
					}
				}
				index ++;
			}


			return shapeLists;
		}
		/// <summary>
		/// 線分の並び順が規則通りか調べる
		/// </summary>
		private bool CheckRegulationTurn( Point vector, PointArray points, List<TagShapeLineList> shapeLists, int[] shapeIndexList, int[] lineIndexList, bool[] isCurveList )
		{
			// Walks the edges named by shapeIndexList and lineIndexList in order and checks that
			// their LineNo values advance around the outline, wrapping past the last point at most
			// once; totalCount records that single wrap.
			Point	directHolize = vector.Vertical();
			int		totalCount = 0;
			int		beforeLine = -1;
			for ( int index = 0 ; index < isCurveList.Length ; index ++ )
			{
				int		shapeIndex = shapeIndexList[index];
				int		lineIndex = lineIndexList[index];
				int		thisLine = shapeLists[shapeIndex].LineList[lineIndex].LineNo;
				// An entry flagged false must be the very next edge: after LineNo 5 in a 12-point
				// outline it must be 6, and after 11 it must be 0, which uses up the wrap.
				if ( index != 0 && ! isCurveList[index] )
				{
					int		temp = beforeLine + 1;
					if ( temp == points.Count )
					{
						if ( totalCount != 0 )
							return false;
						temp = 0;
						totalCount = 1;
					}
					if ( thisLine != temp )
						return false;
					beforeLine = thisLine;
				}
				else
				{
					// The first entry, and entries flagged true, may skip ahead. distCnt counts
					// the steps: going from 10 to 1 in a 12-point outline gives 12 + (1 - 10) = 3
					// and uses the wrap.
					int		oldBeforeLine = beforeLine;
					int		distCnt;
					if ( beforeLine < thisLine )
					{
						distCnt = thisLine - beforeLine;
						beforeLine = thisLine;
					}
					else
					{
						if ( totalCount != 0 )
							return false;
						distCnt = points.Count + ( thisLine - beforeLine );
						beforeLine = thisLine;
						totalCount = 1;
					}
					// When edges are skipped, the points in between must fall inside a rectangle
					// aligned with vector that spans from the point after the previous edge to
					// this edge's start point. Example: previous LineNo 2 and this 6 give distCnt
					// 4 and startIndex 3, so points 4 and 5 are tested.
					if ( index != 0 && distCnt >= 2 )
					{
						int		startIndex = oldBeforeLine+1;
						if ( startIndex >= points.Count )
							startIndex -= points.Count;

						var		rect	= new Rectangle();
						rect.Center		= ( points[thisLine] + points[startIndex] ) * 0.5;
						rect.Width		= System.Math.Abs( Point.Valvavan( points[thisLine] - points[startIndex], vector ) );
						rect.Height		= System.Math.Abs( Point.Valvavan( points[thisLine] - points[startIndex], directHolize ) );
						rect.Vector		= vector;
						rect.Normal		= Point.ZVector;
						int		distCnt2 = distCnt - 1;
						if ( distCnt2 > 1 )
						{
							int		pointIndex = startIndex+1;
							do
							{
								int		pointIndex2 = pointIndex;
								if ( pointIndex >= points.Count )
									pointIndex2 = pointIndex - points.Count;
								if ( ( rect.SpatialXY( points[pointIndex2] ) & ContainsFlags.In ) == 0 )
									return false;
								pointIndex ++;
							}
							while ( pointIndex - startIndex < distCnt2 );
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Expects exactly four points; each corner's two edges must be perpendicular in XY, and
		/// the first bent corner returns false.
		/// </summary>
		private bool IsRectangle_FourPoints( PointArray points )
		{
			bool	allRightAngles = true;
			for ( int index = 0 ; index < 4 ; index ++ )
			{
				int		index2;
				if ( index == 3 )
					index2 = 0;
				else
					index2 = index + 1;

				int		index3;
				if ( index2 == 3 )
					index3 = 0;
				else
					index3 = index2 + 1;

				if ( ! ( points[index3] - points[index2] ).IsVerticalXY( points[index2] - points[index] ) )
				{
					allRightAngles = false;
					break;
				}
			}

			return allRightAngles;
		}

		/// <summary>
		/// 長方形かどうかの判定をする
		/// </summary>
		/// <param name="points">バウンダリープギン</param>
		/// <returns></returns>
		private bool IsRectangle( PointArray points, ref List<TagShapeLineList> shapeLists )
		{
			// Succeeds only when each direction holds one edge and one opposite-parallel group
			// plus two perpendicular groups are found. The opposite sides' ends must also line up,
			// no side may be under half the matching spacing, and the sides must occur in order
			// around the outline; shapeLists then holds the groups sorted by DirectionID 1 to 4.
			bool	isReversed = false;

			// 線分を方向別に分ける --> 以下の操作は線分リストベースに行う
			shapeLists = GetShapeLineLists( points );

			// 各方向につき１リストになっているか確認
			for ( int i = 0 ; i < shapeLists.Count ; i ++ )
			{
				if (shapeLists[i] == null)
				{
					return false;
				}
				else if ( shapeLists[i].LineList.Count != 1 )
				{
					return false;
				}
			}

			// 転回方向が統一されているか確認
			//	   方向は不明だが
			//		1,3 が平行
			//		2,4 が直行

			Point		pos	 = shapeLists[0].VectorXY;
			Point		posh = pos.Vertical();
			// The first group gets 1, the opposite-parallel group 3, and the perpendicular groups
			// 2 then 4; a second opposite group or a third perpendicular group fails.
			shapeLists[0].DirectionID = 1;

			int		iKb = 0;
			int		iVt = 0;
			int		index = 1;
			while ( index < shapeLists.Count )
			{
				Point		work = shapeLists[index].VectorXY;

				// isReversed set by IsParallelXY marks an opposite direction; only an opposite parallel
				// group becomes side 3.
				if ( work.IsParallelXY( pos, ref isReversed ) && isReversed )	// 平行チェック
				{
					if ( iKb != 0 )
						return false;

					shapeLists[index].DirectionID = 3;
					iKb = 1;
				}
				else if ( shapeLists[index].VectorXY.IsVerticalXY( pos ) )
				{
					if ( iVt == 0 )
						shapeLists[index].DirectionID = 2;
					else if ( iVt == 1 )
						shapeLists[index].DirectionID = 4;
					else
						return false;
					iVt ++;
				}
				else
					return false;

				index ++;
			}


			// ID順にソートする
			shapeLists.Sort( new TagShapeLineListComparer() );

			// 作成された線分をチェック

			// 向きの整理
			if ( Point.Valvavan( shapeLists[2].LineList[0].Line.S - shapeLists[0].LineList[0].Line.E, shapeLists[1].VectorXY ) < 0 )
			{
				// Swapping groups 1 and 3 keeps group 1 as the perpendicular side on the positive
				// side of that Valvavan test, so the groups follow one consistent order.
				TagShapeLineList	listw3 = shapeLists[3];

				shapeLists[3] = shapeLists[1];
				shapeLists[1] = listw3;

				shapeLists[1].DirectionID = 2;
				shapeLists[3].DirectionID = 4;
			}
			
			// 始終が繋がっているか確認
			if ( ! Calc.IsNearZero( Point.Valvavan( shapeLists[0].LineList[0].Line.S - shapeLists[2].LineList[0].Line.E, pos ) ) )
				return false;
			if ( ! Calc.IsNearZero( Point.Valvavan( shapeLists[0].LineList[0].Line.E - shapeLists[2].LineList[0].Line.S, pos ) ) )
				return false;

			if ( ! Calc.IsNearZero( Point.Valvavan( shapeLists[1].LineList[0].Line.S - shapeLists[3].LineList[0].Line.E, posh ) ) )
				return false;
			if ( ! Calc.IsNearZero( Point.Valvavan( shapeLists[1].LineList[0].Line.E - shapeLists[3].LineList[0].Line.S, posh ) ) )
				return false;

			// hig1 is the spacing of groups 1 and 3 along pos, and wt1 the spacing of groups 0 and
			// 2 across it. A 400 by 200 outline with its long sides along pos gives hig1 400 and
			// wt1 200.
			double	hig1	= System.Math.Abs( Point.Valvavan( shapeLists[3].LineList[0].Line.Middle - shapeLists[1].LineList[0].Line.Middle, pos ) );
			double	wt1		= System.Math.Abs( Point.Valvavan( shapeLists[2].LineList[0].Line.Middle - shapeLists[0].LineList[0].Line.Middle, posh ) );

			// 各線分成分の長さで線分が短いものがないか確認
			for ( int i = 0 ; i < shapeLists.Count ; i ++ )
			{
				// With those numbers, sides 0 and 2 must be at least 200 long and sides 1 and 3 at
				// least 100, which rejects outlines whose corner segments take up most of a side.
				if ( ( i % 2 ) == 0 ) // 0 2
				{
					if ( shapeLists[i].LineList[0].LengthXY < ( hig1 * 0.5 ) )
						return false;
				}
				else					// 1 3
				{
					if ( shapeLists[i].LineList[0].LengthXY < ( wt1 * 0.5 ) )
						return false;
				}
			}


			// 線分の方向ベクトルが従来通りか調べる
			int[]		lineNoList1 = { 0, 1, 2, 3 };
			// Each group holds one edge, so every edge index is 0. All flags are true, so points
			// may be skipped at corners as long as they lie inside the corner rectangle.
			int[]		lineNoList2 = { 0, 0, 0, 0 };
			bool[]		isCurveList = { true, true, true, true };
			if ( ! this.CheckRegulationTurn( pos, points, shapeLists, lineNoList1, lineNoList2, isCurveList ) )
				return false;

			return true;
		}

		/// <summary>
		/// Makes one group per edge in outline order and leaves DirectionID at 0. It is used for
		/// four points already shown to be right-angled, so groups 0 and 2 are opposite sides and
		/// so are groups 1 and 3.
		/// </summary>
		private List<TagShapeLineList> CreateRectangleShapeList(  PointArray points )
		{
			var		shapeLists	= new List<TagShapeLineList>();
			for ( int i = 0 ; i < points.Count ; i ++ )
			{
				var		w1		= new TagShapeLine();
				int		index;

				if ( i + 1 != points.Count )
					index = i + 1;
				else
					index = 0;
				w1.Line = new Line( points[i], points[index] );
				w1.LineNo = i;

				var		w2		= new TagShapeLineList();
				w2.LineList.Add( w1 );

				shapeLists.Add( w2 );
			}
			return shapeLists;
		}

		/// <summary>
		/// アイテム形状の機械的移動行列計算
		/// </summary>
		public void RotateItem( Matrix matrix )
		{
			// Applies the matrix in place to the base point, axis vectors, arc, meshes and all
			// outlines; the clipping planes are handled only by RotateAll.
			BasePoint	*= matrix;

			Normal		*= matrix;
			Vector		*= matrix;
			SweepVector	*= matrix;

			Arc.Rotate( matrix );

			foreach ( PolygonMesh pm in MeshList )
				pm.Rotate( matrix );

			LinesTop.Rotate( matrix );
			LinesBottom.Rotate( matrix );

			foreach ( PointArray pa in InnerLines )
				pa.Rotate( matrix );
		}

		/// <summary>
		/// 機械的移動行列計算（形状・クリッピング平面）
		/// </summary>
		public void RotateAll( Matrix matrix )
		{
			RotateItem( matrix );

			for ( int index = 0 ; index < Clippings.Count ; index ++ )
			{
				Plane		plane;

				// The plane is read, changed and stored back, so the change reaches the list even
				// if Plane is a value type.
				plane		= Clippings[index];
				plane.Point	*= matrix;
				plane.Normal*= matrix;
				Clippings[index] = plane;
			}
		}

		/// <summary>
		/// アイテム形状の機械的移動
		/// </summary>
		public void MoveItem( Point move )
		{
			// Only positions move; Normal, Vector and SweepVector are directions and stay as they
			// are.
			BasePoint	+= move;
			
			Arc.Move( move );

			foreach ( PolygonMesh pm in MeshList )
			{
				// Meshes take a PointF, so the offset is converted before each call.
				PointF		threeDPointF		= (PointF)move;

				pm.Move( threeDPointF );
			}

			LinesTop.Move( move );
			LinesBottom.Move( move );

			foreach ( PointArray pa in InnerLines )
				pa.Move( move );
		}

		/// <summary>
		/// 機械的移動（形状・クリッピング平面）
		/// </summary>
		public void MoveAll( Point move )
		{
			MoveItem( move );

			int		index;

			for ( index = 0 ; index < Clippings.Count ; index ++ )
			{
				Plane		plane;

				plane		= Clippings[index];
				// A translation leaves a plane's normal unchanged, so only its point is moved.
				plane.Point	+= move;
				Clippings[index] = plane;
			}
		}



		/// <summary>
		/// 底面の外接矩形を新規Rectangleオブジェクトに格納して抽出
		/// </summary>
		public Rectangle GetBottomPlane()
		{
			Rectangle	rectangle;

			rectangle = new Rectangle();


			//-------- 断面リストを原点に移動し、回転行列を解除
			//         断面リストの外接矩形を割出
			//         回転行列を元に戻す

			PointArray		bottomPointarray;
			Point			moveVt;
			Matrix			movmat;
			Matrix			invMovmat;
			Box				box;
			Point			resultPoint;

			rectangle.Normal	= Normal;
			rectangle.Vector	= Vector;
			rectangle.Center	= BasePoint;

			// 底面をXY面上の原点に移動し、Vector,Normalの平面座標系に回転させる
			bottomPointarray	= LinesBottom.Clone();
			moveVt				= -rectangle.Center;

			bottomPointarray.Move( moveVt );
						
			movmat				= Matrix.ToPlane( Normal, Vector );

			bottomPointarray.Rotate( movmat );

			// 外接矩形を検出
			box					= bottomPointarray.GetBoundingBox();

			rectangle.Width		= box.Width;
			rectangle.Height	= box.Height;

			// 外接矩形の中心座標変換
			invMovmat			= Matrix.FromPlane( Normal, Vector );
			resultPoint			= box.Center * invMovmat;
			rectangle.Center	+= resultPoint;

			//直径があれば入力――　柱とかね
			if ( Radius > 0 )
			{
				double diameter = Radius * 2;
				rectangle.Width		= diameter;
				rectangle.Height	= diameter;
			}
			else
			{
				double	widthTemp = Width;
				if ( widthTemp > 0 )
				{
					rectangle.Width		= widthTemp;
					rectangle.Height	= Height;
				}
			}

			return rectangle;
		}

		/// <summary>
		///  形状のP21番号リストに新規リンクを追加
		/// </summary>
		public void AddP21ID( string p21 )
		{
			// A duplicate id is ignored, so each id is kept once.
			if ( ! P21IDs.Contains( p21 ) )
				P21IDs.Add( p21 );
		}

		/// <summary>
		/// 形状をスイープ形状に変換する
		/// </summary>
		public bool ConvertToOShapeSweep()
		{
			if ( ShapeType == ShapeTypes.Sweep )
			{
				if ( SweepType == SweepTypes.Points )
				{
					List<TagShapeLineList>		lineList1 = null;
					List<TagShapeLineList>		lineList2 = null;

					// Exactly one inner loop is required; none or several return false.
					if ( InnerLines.Count != 1 )	// 二重ラインでない
						return false;

					PointArray		lines1 = LinesBottom.Clone();
					lines1.RemoveOnLinePoint( true );
					PointArray		lines2 = InnerLines[0].Clone();
					lines2.RemoveOnLinePoint( true );

					Matrix			matrix = Matrix.ToPlane( Normal, Vector );
					
					lines1.Rotate( matrix );
					matrix = Matrix.ToPlane( Normal, Vector );
					lines2.Rotate( matrix );

					// Each loop needs at least four points after RemoveOnLinePoint.
					if ( lines1.Count < 4 || lines2.Count < 4 )
						return false;

					// A four-point loop only needs right angles, and its edges become four
					// single-edge groups in outline order.
					if ( lines1.Count == 4 )
					{
						if ( ! IsRectangle_FourPoints( lines1 ) )
							return false;
						lineList1 = CreateRectangleShapeList( lines1 );
					}
					else if ( ! IsRectangle( lines1, ref lineList1 ) )
						return false;

					if ( lines2.Count == 4 )
					{
						if ( ! IsRectangle_FourPoints( lines2 ) )
							return false;

						lineList2 = CreateRectangleShapeList( lines2 );
					}
					else if ( ! IsRectangle( lines2, ref lineList2 ) )
						return false;

					// 距離
					double		pos = 0;
					// For each outer side, the nearest non-zero spacing to a parallel inner side
					// is that side's wall thickness. All four must agree within Calc.IsNearValue:
					// 12, 12, 12, 12 passes, while 12, 12, 9, 12 fails, and a side with no such
					// spacing fails.
					for ( int index = 0 ; index < lineList1.Count ; index ++ )
					{
						double		dist = 0;
						for ( int index2 = 0 ; index2 < lineList2.Count ; index2 ++ )
						{
							if ( lineList1[index].VectorXY.IsParallelXY( lineList2[index2].VectorXY ) )
							{
								Point		wt3p = lineList1[index].VectorXY.Vertical();

								double		si = System.Math.Abs( Point.Valvavan( lineList1[index].LineList[0].Line.Middle - lineList2[index2].LineList[0].Line.Middle, wt3p ) );
								if ( ! Calc.IsNearZero( si ) )
								{
									if ( Calc.IsNearZero( dist ) )
										dist = si;
									else if ( dist > si )
										dist = si;
								}
							}
						}
						if ( Calc.IsNearZero( dist ) )
							return false;

						if ( Calc.IsNearZero( pos ) )
							pos = dist;
						else if ( ! Calc.IsNearValue( dist, pos ) )
							return false;
					}

					// 高さ・幅を取得する

					Point		tVector = lineList1[0].VectorXY;

					Point		posh2 = tVector.Vertical();	// tVector に垂直
					// w4 is the spacing of outer groups 1 and 3 along tVector, and w1 the spacing
					// of groups 0 and 2 across it.
					double		w4 = System.Math.Abs( Point.Valvavan( lineList1[3].LineList[0].Line.Middle - lineList1[1].LineList[0].Line.Middle, tVector ) );
					double		w1 = System.Math.Abs( Point.Valvavan( lineList1[2].LineList[0].Line.Middle - lineList1[0].LineList[0].Line.Middle, posh2 ) );
					Matrix		downToward1 = Matrix.FromPlane( Normal, Vector );

					// The section centre in plane coordinates is rebuilt in model space from
					// Vector, YVector and the old BasePoint's Normal part. This reads the old
					// Vector, so it must run before Vector is reassigned below.
					Point		downCenter = ( lineList1[0].LineList[0].Line.Middle + lineList1[2].LineList[0].Line.Middle ) * 0.5;
					Point		baseCenterSize = Normal * Point.Valvavan( BasePoint, Normal );
					Point		w2XVector = YVector * downCenter.Y;
					Point		wt = Vector * downCenter.X;
					Point		baseResult = wt + w2XVector + baseCenterSize;

					BasePoint = baseResult;

					Point		work3 = Point.XVector;

					bool		isReversed = false;
					// An X-aligned first direction keeps Width along it and flips a reversed
					// direction to +X. A Y-aligned one turns Vector to its perpendicular and swaps
					// Width and Height, so that Width is always measured along the new Vector.
					if ( tVector.IsParallelXY( work3, ref isReversed ) )
					{
						if ( isReversed )
						{
							Point		work6 = -tVector * downToward1;

							Vector = work6;
						}
						else
						{
							Point		work5 = tVector * downToward1;

							Vector = work5;
						}

						Width = w4;
						Height = w1;
					}
					else
					{
						Point pointYvector = Point.YVector;
						if ( tVector.IsParallelXY( pointYvector, ref isReversed ) )
						{
							if ( isReversed )
							{
								Point		work7 = tVector.Vertical() * downToward1;

								Vector = work7;
							}
							else
							{
								Point		work8 = -tVector.Vertical() * downToward1;

								Vector = work8;
							}

							Width = w1;
							Height = w4;
						}
						else
						{
							Point		work1 = tVector * downToward1;

							Vector = work1;
							Width = w4;
							Height = w1;
						}
					}
					FlangeWidth = pos;

					SweepType = SweepTypes.OShape;

					return true;
				}
				return false;
			}
			return false;
		}


		/// <summary>
		/// 形状を長方形スイープ形状に変換する
		/// </summary>
		public bool ConvertToRectangleSweep()
		{
			if ( ShapeType == ShapeTypes.Sweep )
			{
				if ( SweepType == SweepTypes.Points )
				{
					PointArray		lines1;

					// A plain rectangle must have no inner loop.
					if ( InnerLines != null && InnerLines.Count > 0 )
						return false;

					lines1 = LinesBottom.Clone();
					Matrix downToward1 = Matrix.ToPlane( Normal, Vector );
					lines1.Rotate( downToward1 );
					lines1.RemoveOnLinePoint( true );

					if ( lines1.Count < 4 )
						return false;

					// Four points: every corner must be a right angle, and the first edge must lie
					// along X or Y; Vector stays unchanged in this path.
					if ( lines1.Count == 4 )
					{
						for ( int i = 0 ; i < 4 ; i ++ )
						{
							int		index1;
							if ( i == 3 )
								index1 = 0;
							else
								index1 = i + 1;

							int		index2;
							if ( index1 == 3 )
								index2 = 0;
							else
								index2 = index1 + 1;

							if ( ! ( lines1[index2] - lines1[index1] ).IsVerticalXY( lines1[index1] - lines1[i] ) )
								return false;
						}

						if ( Point.IsParallelXY( lines1[1] - lines1[0], Point.XVector ) )
						{
							// For (0,0), (400,0), (400,200), (0,200) the first edge lies along X,
							// giving Width 400 and Height 200. When the first edge lies along Y,
							// edges 1 to 2 and 2 to 3 give Width and Height instead.
							Width = lines1[0].DistanceXY( lines1[1] );
							Height = lines1[1].DistanceXY( lines1[2] );
						}
						else if ( Point.IsParallelXY( lines1[1] - lines1[0], Point.YVector ) )
						{
							Width = lines1[1].DistanceXY( lines1[2] );
							Height = lines1[2].DistanceXY( lines1[3] );
						}
						else
							return false;

						// The base point is the middle of the diagonal of the reduced outline,
						// mapped back from the section plane to model coordinates.
						BasePoint = ( lines1[0] + lines1[2] ) * 0.5 * Matrix.FromPlane( Normal, Vector );
					}
					else
					{
						List<TagShapeLineList>		pos = GetShapeLineLists( lines1 );

						// 各方向につき１リストになっているか確認
						for ( int i = 0 ; i < pos.Count ; i ++ )
						{
							if ( pos[i] == null )
							{
								return false;
							}
							else if ( pos[i].LineList.Count != 1 )
							{
								return false;
							}
						}

						// 転回方向が統一されているか確認
						Point		pos1 = pos[0].VectorXY;
						Point		posh = pos1.Vertical();
						pos[0].DirectionID = 1;

						int		iKb = 0;
						int		iVt = 0;
						bool	isOpposite = false;

						for ( int index = 1 ; index < pos.Count ; index ++ )
						{
							Point		work = pos[index].VectorXY;
							if ( work.IsParallelXY( pos1, ref isOpposite ) && isOpposite )	// 平行チェック
							{
								if ( iKb != 0 )
									return false;

								pos[index].DirectionID = 3;
								iKb = 1;
							}
							else if ( pos[index].VectorXY.IsVerticalXY( pos1 ) )
							{
								if ( iVt == 0 )
									pos[index].DirectionID = 2;
								else if ( iVt == 1 )
									pos[index].DirectionID = 4;
								else
									return false;

								iVt = iVt + 1;
							}
							else
								return false;
						}

						// ID順にソートする
						pos.Sort( new TagShapeLineListComparer() );

						// 作成された線分をチェック

						// 向きの整理
						if ( Point.Valvavan( pos[2].LineList[0].Line.S - pos[0].LineList[0].Line.E, pos[1].VectorXY ) < 0 )
						{
							TagShapeLineList	listw3 = pos[3];

							pos[3] = pos[1];
							pos[1] = listw3;
							pos[1].DirectionID = 2;
							pos[3].DirectionID = 4;
						}

						// 始終が繋がっているか確認
						if ( ! Calc.IsNearZero( Point.Valvavan( pos[0].LineList[0].Line.S - pos[2].LineList[0].Line.E, pos1 ) ) )
							return false;

						if ( ! Calc.IsNearZero( Point.Valvavan( pos[0].LineList[0].Line.E - pos[2].LineList[0].Line.S, pos1 ) ) )
							return false;

						if ( ! Calc.IsNearZero( Point.Valvavan( pos[1].LineList[0].Line.S - pos[3].LineList[0].Line.E, posh ) ) )
							return false;

						if ( ! Calc.IsNearZero( Point.Valvavan( pos[1].LineList[0].Line.E - pos[3].LineList[0].Line.S, posh ) ) )
							return false;

						// width1 is the spacing of groups 1 and 3 along pos1, and height1 the
						// spacing of groups 0 and 2 across it.
						double	width1 = System.Math.Abs( Point.Valvavan( pos[3].LineList[0].Line.Middle - pos[1].LineList[0].Line.Middle, pos1 ) );
						double	height1 = System.Math.Abs( Point.Valvavan( pos[2].LineList[0].Line.Middle - pos[0].LineList[0].Line.Middle, posh ) );

						// 各線分成分の長さで線分が短いものがないか確認
						for ( int index2 = 0 ; index2 < pos.Count ; index2 ++ )
						{
							if ( ( index2 % 2 ) == 0 )	// 0 2
							{
								if ( pos[index2].LineList[0].LengthXY < width1 * 0.5 )
									return false;
							}
							else					// 1 3
							{
								if ( pos[index2].LineList[0].LengthXY < height1 * 0.5 )
									return false;
							}
						}

						// 線分の方向ベクトルが従来通りか調べる
						int [] wt6 = { 0, 1, 2, 3 };
						int [] wt7 = { 0, 0, 0, 0 };
						bool [] isCurveList = { true, true, true, true };
						if ( ! this.CheckRegulationTurn( pos1, lines1, pos, wt6, wt7, isCurveList ) )
							return false;

						// BasePoint is rebuilt with the old Vector, so this must stay ahead of the
						// Vector assignments below.
						Matrix		downToward2 = Matrix.FromPlane( Normal, Vector );
						Point		downCenter = ( pos[0].LineList[0].Line.Middle + pos[2].LineList[0].Line.Middle ) * 0.5;
						Point		baseCenterSize = Normal * Point.Valvavan( BasePoint, Normal );
						Point		w2XVector = YVector * downCenter.Y;
						Point		wt = Vector * downCenter.X;
						BasePoint = wt + w2XVector + baseCenterSize;

						bool		isReversed = false;
						// When pos1 lies along Y, Vector becomes its perpendicular and the
						// spacings swap, so Width stays the size measured along Vector.
						if ( pos1.IsParallelXY( Point.XVector, ref isReversed ) )
						{
							if ( isReversed )
								Vector = -pos1 * downToward2;
							else
								Vector = pos1 * downToward2;

							Width = width1;
							Height = height1;
						}
						else if ( pos1.IsParallelXY( Point.YVector, ref isReversed ) )
						{
							if ( isReversed )
								Vector = pos1.Vertical() * downToward2;
							else
								Vector = -pos1.Vertical() * downToward2;

							Width = height1;
							Height = width1;
						}
						else
						{
							Vector = pos1 * downToward2;
							Width = width1;
							Height = height1;
						}
					}

					SweepType = SweepTypes.Rectangle;

					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// 形状を台形スイープ形状に変換する
		/// </summary>
		public bool ConvertToTrapezoidSweep()
		{
			if ( ShapeType == ShapeTypes.Sweep )
			{
				if ( SweepType == SweepTypes.Points )
				{
					PointArray		lines1;
					Line		line4;
					Line		line5;

					if ( InnerLines != null && InnerLines.Count > 0 )
						return false;

					lines1 = LinesBottom.Clone();
					Matrix matrix = Matrix.ToPlane( Normal, Vector );
					lines1.Rotate( matrix );
					lines1.RemoveOnLinePoint( true );

					// Only four-point outlines are accepted.
					if ( lines1.Count != 4 )
						return false;

					bool	hasParallelPair = false;			// 平行線ペア
					bool	isXParallel = false;	// X軸に平行な線ペア

					line4 = default( Line );
					line5 = default( Line );

					// index 2 pairs edge 0 (point 0 to 1) with edge 2 (2 to 3), and index 3 pairs
					// edge 1 with edge 3. A pair counts only if its edges run in opposite
					// directions. A pair lying along X ends the search; otherwise the last pair
					// found is kept.
					int index = 2;
					while ( index < 4 )
					{
						int		index1;

						if ( index == 3 )
							index1 = 0;
						else
						{
							index1 = index + 1;
						}

						Point		work7 = lines1[(index - 1)] - lines1[index - 2];

						bool	isOpposite = false;
						if ( ( lines1[index1] - lines1[index] ).IsParallelXY( work7, ref isOpposite ) && isOpposite )
						{
							hasParallelPair = true;
							line5.S = lines1[index - 2];
							line5.E = lines1[index - 1];
							line4.S = lines1[index];
							line4.E = lines1[index1];

							if ( ( lines1[index1] - lines1[index] ).IsParallelXY( Point.XVector ) )
							{
								isXParallel = true;
								break;
							}
						}
						
						index++;
					}

					// For an X-aligned pair, the edges are swapped when needed so that line4 runs
					// toward +X.
					if ( isXParallel )
					{
						bool	isReversed = false;
						if ( line4.Vector.IsParallelXY( Point.XVector, ref isReversed ) && isReversed )
						{
							Line		wt5 = line4;
							line4 = line5;
							line5 = wt5;
						}
					}
					else if ( ! hasParallelPair )
						return false;

					double	line4Length = line4.LengthXY();
					double	line5Length = line5.LengthXY();
					double	dim = line4.DistanceXY( line5.Middle );
					// The trapezoid is rejected when both parallel sides are shorter than their
					// spacing.
					if ( line4Length < dim && line5Length < dim )
						return false;

					Matrix mt = Matrix.FromPlane( Normal, Vector );
					Point		work3 = line4.Vector;
					Point		work2 = work3 * mt;

					// Vector is assigned before YVector is read below, so the base offset uses the
					// new axis. Example: sides 600 and 400 at spacing 300 give Width 600, Width2
					// 400 and Height 300, with BasePoint 150 along YVector from line4's middle.
					Vector = work2;
					Width = line4Length;
					Width2 = line5Length;
					Height = dim;
					
					Point		work5 = line5.Middle;
					Point		work4 = line4.Middle;
					// The difference of the two middles' Valvavan values with line4's vector, as
					// stored unnormalised.
					OffsetOfXVector = Point.Valvavan( work5, work3 ) - Point.Valvavan( work4, work3 );
					Point		work1 = YVector * Height * 0.5;
					Point		work = line4.Middle * mt + work1;
					BasePoint = work;
					SweepType = SweepTypes.Trapezoid;

					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// 形状をH型鋼スイープ形状に変換する
		/// </summary>
		public bool ConvertToHShapeSweep()
		{

			if ( ShapeType == ShapeTypes.Sweep )
			{
				if ( SweepType == SweepTypes.Points )
				{
					PointArray		pointW3;
					List<TagShapeLineList>		shapeLines;

					if ( InnerLines != null && InnerLines.Count > 0 )
						return false;

					pointW3 = LinesBottom.Clone();
					Matrix w7 = Matrix.ToPlane( Normal, Vector );
					pointW3.Rotate( w7 );
					pointW3.RemoveOnLinePoint( true );

					// An H outline has twelve edges, and each of the four direction groups must
					// hold exactly three of them.
					if ( pointW3.Count < 12 )
						return false;

					// 系統化して分類する
					shapeLines = GetShapeLineLists( pointW3 );

					// 各方向につき3要素のリストになっているか確認
					for ( int i = 0 ; i < shapeLines.Count ; i ++ )
					{
						if ( shapeLines[i] == null || shapeLines[i].LineList.Count != 3 )
							return false;
					}

					// Sorting by position puts the middle edge of each group at index 1, which the
					// flange and web tests rely on.
					for ( int i = 0 ; i < shapeLines.Count ; i ++ )
						shapeLines[i].LineList.Sort( new TagShapeLineComparer(false) );

					int		numF = 0;
					int		numW = 0;

					// Flange groups get 1 then 3 and web groups 2 then 4; a third of either kind,
					// or a group that is neither, fails.
					for ( int i = 0 ; i < shapeLines.Count ; i ++ )
					{
						if ( shapeLines[i].IsFlangeOfHShape() )
						{
							if ( numF == 0 )
								shapeLines[i].DirectionID = 1;
							else if ( numF == 1 )
								shapeLines[i].DirectionID = 3;
							else
								return false;

							numF++;
						}
						else if ( shapeLines[i].IsWebOfHShape() )
						{
							if ( numW == 0 )
								shapeLines[i].DirectionID = 2;
							else if ( numW == 1 )
								shapeLines[i].DirectionID = 4;
							else
								return false;

							numW++;
						}
						else
							return false;
					}

					// ID順にソートする
					shapeLines.Sort( new TagShapeLineListComparer() );

					// 向きの整理
					if ( Point.Valvavan( shapeLines[2].LineList[1].Line.S - shapeLines[0].LineList[1].Line.E, shapeLines[1].VectorXY ) < 0 )
					{
						// As in IsRectangle, groups 1 and 3 are swapped when needed so that group
						// 1 lies on the positive side of the flange ends.
						TagShapeLineList	ww3 = shapeLines[3];

						shapeLines[3] = shapeLines[1];
						shapeLines[1] = ww3;

						shapeLines[1].DirectionID = 2;
						shapeLines[3].DirectionID = 4;
					}

					// Each group must be perpendicular to the next, wrapping from group 3 back to
					// 0.
					for ( int i = 0 ; i < shapeLines.Count ; i ++ )
					{
						int		next;
						if ( i == shapeLines.Count - 1 )
							next = 0;
						else
							next = i + 1;

						Point		nextVector = shapeLines[next].VectorXY;
						if ( ! shapeLines[i].VectorXY.IsVerticalXY( nextVector ) )
							return false;
					}

					// The flange middle edges must span the same range along tVector, and in each
					// web group the two outer edges must be equally long.
					Point		tVector = shapeLines[0].VectorXY;

					Point		posh2 = tVector.Vertical();

					// 始終が繋がっているか確認
					if ( ! Calc.IsNearValue( Point.Valvavan( shapeLines[0].LineList[1].Line.S, tVector ), Point.Valvavan( shapeLines[2].LineList[1].Line.E, tVector ) ) )
						return false;

					if ( ! Calc.IsNearValue( Point.Valvavan( shapeLines[0].LineList[1].Line.E, tVector ), Point.Valvavan( shapeLines[2].LineList[1].Line.S, tVector ) ) )
						return false;

                    if ( ! Calc.IsNearValue( shapeLines [ 1 ].LineList [ 0 ].LengthXY, shapeLines [ 1 ].LineList [ 2 ].LengthXY ) )
						return false;

                    if ( !Calc.IsNearValue(shapeLines [ 3 ].LineList [ 0 ].LengthXY, shapeLines [ 3 ].LineList [ 2 ].LengthXY))
						return false;

					// 線分の方向ベクトルが従来通りか調べる
					int[] w8 =
					{ 
						0,1,2,1,		0,1,2,3,		0,3,2,3
					};

					// For each of the 12 steps around the outline, w8 gives the group and w9 the
					// edge within it. is2 marks the steps where CheckRegulationTurn allows a skip
					// instead of requiring the very next edge.
					int[] w9 =
					{ 
						1,0,0,1,		2,2,1,0,		0,1,2,2
					};

					bool[] is2 =
					{ 
						false,false,false,true,  true,false,false,false,  false,true,true,false
					};
					
					if ( ! this.CheckRegulationTurn( tVector, pointW3, shapeLines, w8, w9, is2 ) )
						return false;

					// The centre lies between the flange middle edges, and it is computed with the
					// old Vector before Vector is set at the end.
					Matrix downToward1 = Matrix.FromPlane( Normal, Vector );
					Point		downCenter = ( shapeLines[0].LineList[1].Line.Middle + shapeLines[2].LineList[1].Line.Middle ) * 0.5;
					Point		baseCenterSize = Normal * Point.Valvavan( BasePoint, Normal );
					Point		w2XVector = YVector * downCenter.Y;
					Point		wt = Vector * downCenter.X;
					Point		baseResult = wt + w2XVector + baseCenterSize;
					BasePoint = baseResult;

					Width = shapeLines[0].LineList[1].LengthXY;

					double	wt2 = System.Math.Abs( Point.Valvavan( shapeLines[0].LineList[1].Line.S - shapeLines[2].LineList[1].Line.E, posh2 ) );

					Height = wt2;
					Point		work4 = shapeLines[1].LineList[1].Line.Middle;

					double	wt3 = System.Math.Abs( Point.Valvavan( shapeLines[3].LineList[1].Line.Middle - work4, tVector ) );

					FlangeWidth = wt3;

					Point		work3 = shapeLines[0].LineList[1].Line.Middle;

					// The spacing across tVector between the middle of flange 0's middle edge and
					// the middle of flange 2's first edge in sort order.
					double	flangeHeight = System.Math.Abs( Point.Valvavan( work3 - shapeLines[2].LineList[0].Line.Middle, posh2 ) );

					FlangeHeight = flangeHeight;

					SweepType = SweepTypes.HShape;

					Point		work1 = Point.XVector;

					bool	isReversed = false;
					// Only a direction reversed against +X is flipped; any other tVector is used
					// as it is.
					if ( tVector.IsParallelXY( work1, ref isReversed ) && isReversed )
					{
						Point		work8 = -tVector * downToward1;

						Vector = work8;
					}
					else
					{
						Point		work9 = tVector * downToward1;

						Vector = work9;
					}

					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// 形状を円形鋼スイープ形状に変換する
		/// </summary>
		public bool ConvertToCircleSweep()
		{
			if ( ShapeType == ShapeTypes.Sweep )
			{
				if ( SweepType == SweepTypes.Points )
				{
					PointArray		lines1;
					int				iNext;
					double		referenceProduct;
					bool		isRightTurn;
					Line		line;
					Line		line1;

					if ( InnerLines != null && InnerLines.Count > 0 )
						return false;

					lines1 = LinesBottom.Clone();
					Matrix downToward1 = Matrix.ToPlane( Normal, Vector );
					lines1.Rotate( downToward1 );
					lines1.RemoveOnLinePoint( true );

					// At least 12 points are required after RemoveOnLinePoint.
					if ( lines1.Count < 12 )
						return false;
					
					line1 = default( Line );

					referenceProduct  = 0;
					isRightTurn = false;
					// The loop runs one step past the last point so that the closing segment is
					// also compared with its neighbours; every pair of consecutive segments must
					// share the same valvavan product and turn the same way, which holds only for a
					// regular polygon.
					for ( int iPos = 0 ; iPos <= lines1.Count ; iPos ++ )
					{
						int		index;
						if ( iPos != lines1.Count )
							index = iPos;
						else
							index = 0;
						if ( index == lines1.Count - 1 )
							iNext = 0;
						else
							iNext = index + 1;
						line = new Line( lines1[index], lines1[iNext] );
						
						// The first pair sets the reference valvavan product and turn direction; index
						// 0 only seeds the previous segment and is never compared.
						if ( index == 1 )
						{
							Point		work5 = line1.Vector;
							referenceProduct = Point.Valvavan( line.Vector, work5 );
							Point		work4 = line1.Vector;
							isRightTurn = line.Vector.IsRightVectorXY( work4 );
						}
						else if ( index != 0 )
						{
							if ( ! Calc.IsNearValue( Point.Valvavan( line.Vector, line1.Vector ), referenceProduct ) || line.Vector.IsRightVectorXY( line1.Vector ) != isRightTurn )
								return false;
						}
						
						line1 = line;
					}

					// The centre is where the perpendicular bisectors of edge 0 and of edge
					// Count/4 cross; 16 points use edge 4 to 5. If GetCrossPointXY finds no
					// crossing, the conversion fails.
					Line		work3 = new Line( lines1[0], lines1[1] );
					Line		work2 = new Line( lines1[lines1.Count / 4], lines1[lines1.Count / 4 + 1] );
					Point		pos = default( Point );
					Point		poshy = work2.Vector.Vertical();
					Point		pt1 = work2.Middle + poshy;
					Point		pt2 = work2.Middle;

					Point		posh = work3.Vector.Vertical();

					Point		pt3 = work3.Middle + posh;
					if ( ! Line.GetCrossPointXY( work3.Middle, pt3, pt2, pt1, ref pos ) )
						return false;
					
					// Vector is unchanged here, so the centre maps back with the current axes;
					// Radius is the distance from the centre to point 0.
					Point		work1 = Normal * Point.Valvavan( BasePoint, Normal );
					Point		wt = YVector * pos.Y;
					Point		baseResult = Vector * pos.X + wt + work1;
					BasePoint = baseResult;
					Radius = pos.DistanceXY( work3.S );
					SweepType = SweepTypes.Circle;

					return true;
				}
				return false;
			}
			return false;
		}

		public bool BrepConvertToRectangleSweep(string ifcEntityClass)
		{
			// Only a Mesh item that has exactly one mesh is considered.
			if ( ShapeType != ShapeTypes.Mesh )
				return false;

			if ( MeshList.Count != 1 )
				return false;

			PolygonMesh		pm = null;
			foreach ( PolygonMesh mesh in MeshList )
			{
				pm = mesh;
				break;
			}

			if ( pm == null )
				return false;
			// Up to twelve faces are accepted, six sides at two triangles each; after
			// JointTriangleFaceOnSamePlane(0.001) exactly six faces must remain.
			if ( pm.FaceCount > 12 )
				return false;

			pm.JointTriangleFaceOnSamePlane( 0.001 );
			if ( pm.FaceCount != 6 )
				return false;

			// Every face must be a non-triangular, untwisted quad whose opposite edges are
			// parallel.
			foreach ( PolygonMesh.Face fc in pm.Faces )
			{
				if ( fc.IsTriangle() )					// 三角面判定
					return false;

				if ( fc.IsRectangleWithTwist() )		// 捻れ直方体判定
					return false;

				// 辺Ａ と 辺Ｃ 平行関係
				if ( ! Point.IsParallel( fc.Vertexs[1].Point - fc.Vertexs[0].Point, fc.Vertexs[2].Point - fc.Vertexs[3].Point ) )
					return false;

				// 辺Ｂ と 辺Ｄ 平行関係
				if ( ! Point.IsParallel( fc.Vertexs[2].Point - fc.Vertexs[1].Point, fc.Vertexs[3].Point - fc.Vertexs[0].Point ) )
					return false;
			}

			PolygonMesh.Face	faceStart = null;						// スイープ方向の始端面
			PolygonMesh.Face	faceEnd = null;							// スイープ方向の終端面
			PolygonMesh.Face	faceXPos = null;						// X方向側面
			PolygonMesh.Face	faceXNeg = null;						// -X方向側面
			PolygonMesh.Face	faceYPos = null;						// Y方向側面
			PolygonMesh.Face	faceYNeg = null;						// -Y方向側面
			Point		sweepVector = default( Point );					// スイープ方向
			Point		xVector = default( Point );						// 断面X方向
			Point		yVector = default( Point );						// 断面Y方向
			bool		isReversed = false;

			// Beams sweep horizontally: the faces whose normals lie along Z are the top and
			// bottom, and the longer edge of the bottom face gives the sweep direction.
			if ( ifcEntityClass == "IfcBeam" || ifcEntityClass == "IfcBeamStandardCase" )
			{
				// 梁：上下面の長辺方向をスイープ方向とする
				yVector = Point.ZVector;
				foreach ( PolygonMesh.Face fc in pm.Faces )
				{
					if ( Point.IsParallel( yVector, fc.Normal, ref isReversed ) )
					{
						if ( isReversed )
							faceYNeg = fc;
						else
							faceYPos = fc;
					}
				}

				if ( faceYNeg == null || faceYPos == null )
					return false;

				double		leg1 = faceYNeg.Vertexs[0].Point.DistanceXY( faceYNeg.Vertexs[1].Point );
				double		leg2 = faceYNeg.Vertexs[1].Point.DistanceXY( faceYNeg.Vertexs[2].Point );

				if ( leg1 > leg2 )
					sweepVector = faceYNeg.Vertexs[0].Point - faceYNeg.Vertexs[1].Point;
				else
					sweepVector = faceYNeg.Vertexs[1].Point - faceYNeg.Vertexs[2].Point;

				sweepVector.Normalize();
				// The section X axis is the XY unit of Z crossed with the sweep direction, and it
				// picks the side faces; faces along the sweep become the start and end caps.
				xVector = Point.Cross( yVector, sweepVector ).UnitVectorXY();

				foreach ( PolygonMesh.Face fc in pm.Faces )
				{
					if ( Point.IsParallel( xVector, fc.Normal, ref isReversed ) )
					{
						if ( isReversed )
							faceXNeg = fc;
						else
							faceXPos = fc;
					}
					else if ( Point.IsParallel( sweepVector, fc.Normal, ref isReversed ) )
					{
						if ( isReversed )
							faceStart = fc;
						else
							faceEnd = fc;
					}
				}

				if( faceXNeg == null || faceXPos == null || faceStart == null || faceEnd == null )
					return false;
			}
			else
			{
				// その他：Z方向をスイープ方向とする
				sweepVector = Point.ZVector;
				foreach ( PolygonMesh.Face fc in pm.Faces )
				{
					if ( Point.IsParallel( sweepVector, fc.Normal, ref isReversed ) )
					{
						if ( isReversed )
							faceStart = fc;
						else
							faceEnd = fc;
					}
				}

				if ( faceStart == null || faceEnd == null )
					return false;

				// For other classes the sweep runs along Z, and the longer edge of the start face
				// gives the section X axis.
				double		leg1 = faceStart.Vertexs[0].Point.DistanceXY( faceStart.Vertexs[1].Point );
				double		leg2 = faceStart.Vertexs[1].Point.DistanceXY( faceStart.Vertexs[2].Point );

				if ( leg1 > leg2 )
					xVector = faceStart.Vertexs[0].Point - faceStart.Vertexs[1].Point;
				else
					xVector = faceStart.Vertexs[1].Point - faceStart.Vertexs[2].Point;

				xVector.Normalize();
				yVector = Point.Cross( sweepVector, xVector ).UnitVectorXY();

				foreach ( PolygonMesh.Face fc in pm.Faces )
				{
					if ( Point.IsParallel( xVector, fc.Normal, ref isReversed ) )
					{
						if ( isReversed )
							faceXNeg = fc;
						else
							faceXPos = fc;
					}
					else if ( Point.IsParallel( yVector, fc.Normal, ref isReversed ) )
					{
						if ( isReversed )
							faceYNeg = fc;
						else
							faceYPos = fc;
					}
				}

				if( faceXNeg == null || faceXPos == null || faceYPos == null || faceYNeg == null )
					return false;
			}

			// 頂点解析
			//					 1----0
			//						E
			// 			 --->	2----3
			int [] ss1 = new int[8];
			// Eight corner slots start at -1: 0 to 3 for the start face and 4 to 7 for the end
			// face.
			for ( int i = 0 ; i < 8 ; i ++ )
			{
				ss1[i] = -1;
			}
						
			// Each vertex must touch the start or end face and one X and one Y side face. Its slot
			// is 0 for +X+Y, 1 for -X+Y, 2 for -X-Y and 3 for +X-Y, plus 4 on the end face; any
			// other vertex fails the conversion.
			foreach ( PolygonMesh.Vertex vt in pm.Vertexs )
			{
				bool		onStart = false;
				bool		onEnd = false;
				bool		onXPos = false;
				bool		onYPos = false;
				bool		onXNeg = false;
				bool		onYNeg = false;

				foreach ( PolygonMesh.Face fc in vt.Faces )
				{
					int		index = fc.Index;

					if ( index == faceStart.Index )
						onStart = true;
					else if ( index == faceEnd.Index )
						onEnd = true;
					else if ( index == faceXPos.Index )
						onXPos = true;
					else if ( index == faceYPos.Index )
						onYPos = true;
					else if ( index == faceXNeg.Index )
						onXNeg = true;
					else if ( index == faceYNeg.Index )
						onYNeg = true;
				}

				int		offset;
				if ( onStart )
					offset = 0;
				else if ( onEnd )
					offset = 4;
				else
					return false;

				if ( onXPos && onYPos )
					ss1[offset] = vt.Index;
				else if ( onYPos && onXNeg )
					ss1[offset + 1] = vt.Index;
				else if ( onXNeg && onYNeg )
					ss1[offset + 2] = vt.Index;
				else if ( onYNeg && onXPos )
					ss1[offset + 3] = vt.Index;
				else
					return false;
			}

			// All eight corner slots must be filled.
			for ( int i = 0 ; i < ss1.Length ; i ++ )
			{
				if ( ss1[i] == -1 )
					return false;
			}

			// The start face centre becomes the base point, the sweep direction becomes Normal and
			// the X axis becomes Vector.
			BasePoint = faceStart.CenterPoint;
			Normal = sweepVector;
			Vector = xVector;

			// Width is measured between corners 0 and 1 along X, Height between 0 and 3 along Y,
			// and depth between 0 and 4 along the sweep.
			Width = System.Math.Abs( Point.Valvavan( pm.Vertexs[ss1[0]].Point - pm.Vertexs[ss1[1]].Point, xVector ) );
			Height = System.Math.Abs( Point.Valvavan( pm.Vertexs[ss1[0]].Point - pm.Vertexs[ss1[3]].Point, yVector ) );
			SweepDepth = System.Math.Abs( Point.Valvavan( pm.Vertexs[ss1[0]].Point - pm.Vertexs[ss1[4]].Point, sweepVector ) );

			SweepVector = sweepVector;
			ShapeType = ShapeTypes.Sweep;
			SweepType = SweepTypes.Rectangle;

			// The bottom outline is replaced by four corners around BasePoint in the order +X+Y,
			// -X+Y, -X-Y, +X-Y. YVector here reflects the new Normal and Vector; Width 300 and
			// Height 500 give offsets of 150 and 250.
			LinesBottom = new PointArray();

			Point w19 = YVector * Height * 0.5;
			Point w20 = Vector * Width * 0.5;
			LinesBottom.Add( BasePoint + w20 + w19 );

			Point		w21 = YVector * Height * 0.5;
			Point		w22 = Vector * Width * 0.5;
			LinesBottom.Add( BasePoint - w22 + w21 );


			Point		w23 = YVector * Height * 0.5;
			Point		w24 = Vector * Width * 0.5;
			LinesBottom.Add( BasePoint - w24 - w23 );

			Point		w25 = YVector * Height * 0.5;
			Point		w26 = Vector * Width * 0.5;
			LinesBottom.Add( BasePoint + w26 - w25 );

			return true;
		}
	}
}
