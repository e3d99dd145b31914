/*
 * Joins two electric wires end to end, moves one segment of a wire (optionally with the symbols
 * and chained drop wires attached at its ends), offsets a segment from a base line, and reports a
 * length ratio. Connect works on display points from a viewport. It resets gaps on both wires and
 * finds a joining point. It then merges the second wire's points, article marks, linkage items and
 * hidden ranges into this wire, copies over the far end's settings and deletes the second wire.
 * MoveLine first collects the wires and symbols to move. It then edits pass points through
 * CalcMoveVector and ModifyPoint, moves the symbols, and re-arranges each wire against the backup
 * taken before its points changed. The OffsetLine overloads turn a base line and a distance into a
 * move vector and hand it to MoveLine or MoveLineOnlyWire.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;



namespace ValleLia.Entities.Facility
{

	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
		//---------------------------------------------------------------------
		// 電線の接続
		//---------------------------------------------------------------------
		public bool Connect( bool start0, ElectricWire electricWire1, bool start1, bool deleteArticleMark1 )
		{
			// A viewport is required to get display points; the owner surface is used when it is
			// itself a Viewport, and without either the method returns false before anything is
			// touched.
			Viewport viewport = this.CurrentViewport ?? this.OwnerDrawingSurface as Viewport;
			if ( viewport == null )
			{
				return false;
			}

			IDrawingSurface ownerDrawingSurface = this.OwnerDrawingSurface;
			this.Backup();
			//按电线是否为曲线分类讨论
			bool isCurve2 = IsCurve;
			// The curve flag is cleared on both wires so that GetDisplayPoints yields polyline
			// points; this wire's own flag is put back near the end, just before the second wire
			// is deleted.
			IsCurve = false;
			electricWire1.IsCurve = false;
			var displayPoints0 = GetDisplayPoints( viewport);
			var displayPoints1 = electricWire1.GetDisplayPoints( viewport);

			// Each wire needs at least two display points to have an end segment at the joining
			// side; otherwise the connect stops with false.
			if ( null != displayPoints0 && displayPoints0.Count < 2 )
			{
				GC.KeepAlive( this );
				return false;
			}

			if ( null != displayPoints1 && displayPoints1.Count < 2 )
			{
				GC.KeepAlive( this );
				return false;
			}

			//判断是否需要添加全局坐标下水平电线（需满足两电线成直角水平相交、且ppoints大于等于三个）
			var ishasHorizonWire = false;
			// Detects the horizontal case: one wire has more than two points and the other exactly
			// two. The multi-point wire's end segment at the joining side must be parallel to the
			// two-point wire, and its end point must project onto that wire's infinite line at the
			// same spot. Example: two-point wire (0,0)-(10,0), other wire ending (15,0) after
			// (20,0): the vectors are parallel and (15,0) projects to itself, so the flag is true.
			if ( displayPoints0.Count > 2 && displayPoints1.Count == 2 )
			{
				if ( start0 )
				{
					var p1 = displayPoints0[ 1 ];
					var vector = displayPoints0[ 0 ] - p1;
					var sp1 = displayPoints1[ 1 ];
					if ( Point.IsParallel( displayPoints1[ 0 ] - sp1, vector ) )
					{
						var r1 = displayPoints0[ 0 ];
						var ep1 = displayPoints0[ 0 ];
						var r2 = displayPoints1[ 1 ];
						var po = Line.Project( displayPoints1[ 0 ], r2, ep1 );
						ishasHorizonWire = po.IsNear( r1 );
					}
				}
				else
				{
					var p1 = displayPoints0[ displayPoints0.Count - 2 ];
					var vector = displayPoints0[ displayPoints0.Count - 1 ] - p1;
					var sp1 = displayPoints1[ 1 ];
					if ( Point.IsParallel( displayPoints1[ 0 ] - sp1, vector ) )
					{
						Point p;
						var r1 = displayPoints0[ displayPoints0.Count - 1 ];
						var ep1 = displayPoints0[ displayPoints0.Count - 1 ];
						var r2 = displayPoints1[ 1 ];
						p = Line.Project( displayPoints1[ 0 ], r2, ep1 );
						ishasHorizonWire = p.IsNear( r1 );
					}
				}
			}

			// Same test with the roles swapped, using start1 to pick the joining end of the
			// multi-point second wire.
			if ( displayPoints0.Count == 2 && displayPoints1.Count > 2 )
			{
				if ( start1 )
				{
					var p1 = displayPoints1[ 1 ];
					var vector = displayPoints1[ 0 ] - p1;
					var sp1 = displayPoints0[ 1 ];
					if ( Point.IsParallel( displayPoints0[ 0 ] - sp1, vector ) )
					{
						var r1 = displayPoints1[ 0 ];
						var ep1 = displayPoints1[ 0 ];
						var r2 = displayPoints0[ 1 ];
						var po = Line.Project( displayPoints0[ 0 ], r2, ep1 );
						ishasHorizonWire = po.IsNear( r1 );
					}
				}
				else
				{
					var p1 = displayPoints1[ displayPoints1.Count - 2 ];
					var vector = displayPoints1[ displayPoints1.Count - 1 ] - p1;
					var sp1 = displayPoints0[ 1 ];
					if ( Point.IsParallel( displayPoints0[ 0 ] - sp1, vector ) )
					{
						Point p;
						var r1 = displayPoints1[ displayPoints1.Count - 1 ];
						var ep1 = displayPoints1[ displayPoints1.Count - 1 ];
						var r2 = displayPoints0[ 1 ];
						p = Line.Project( displayPoints0[ 0 ], r2, ep1 );
						ishasHorizonWire = p.IsNear( r1 );
					}
				}
			}







			// ２つの電線を接続するために、
			//１、電線の付属品を作成する
			// 2、次に、一番近い電線にくっつける点を求めてる

			// 薄い電線は２本の指定点のみで形成されるので
			// 接続するにあたり付属品を取り外す
			if ( deleteArticleMark1 )
			{
				// The mark IDs are read into an array first, and each mark is then removed from
				// the second wire by its ID.
				var mark1 = electricWire1.GetArticleMarkIDs();
				for ( var i = 0; i < mark1.Length; i++ )
				{
					electricWire1.RemoveArticleMark( mark1[ i ] );
				}
			}

			// 接続前の情報を入れておく
			var backup1 = this.BackupArticleMarkPoints();
			// Both backups are taken before any point is rewritten; each later AddPoint index is
			// recorded with AddPointRevision so ArrangePoints and ReNewArticleMarkPoints can
			// re-map marks onto the new point list.
			var backup2 = electricWire1.BackupArticleMarkPoints();

			// 線自身の描画
			// 点が３以上ある「本体線」の場合、接続する点に本体線を追加する
			//仕様変更により、自身の線の状態にかかわらず水平線に点は追加されない
			if ( displayPoints0.Count > 2 )
			{
				// A wire with more than two points takes its display points as stored points and
				// loses the gap at the joining end. The gap at the other end is cleared only when
				// no symbol is linked there, and gaps are then re-derived from manual settings and
				// linked entities. A two-point wire is reset only when neither of its ends is
				// linked to a symbol.
				Points = displayPoints0;
				if ( start0 )
				{
					ClearStartGap();
					if ( !IsLinkedSymbolE )
					{
						ClearEndGap();
					}
				}
				else
				{
					ClearEndGap();
					if ( !IsLinkedSymbolS )
					{
						ClearStartGap();
					}
				}
				ManualGapAdjustmentPoint( viewport );
				//----関連シンボルによるギャップ決定----
				AdjustmentPointByLinkedEntity( false );
			}
			else if ( !IsLinkedSymbolE && !IsLinkedSymbolS )
			{
				Points = displayPoints0;
				ClearStartGap();
				ClearEndGap();
			}
			// Taken after the gap adjustments so the steps below work from the adjusted end
			// points.
			displayPoints0 = Points.Clone();

			if ( displayPoints1.Count > 2 )
			{
				electricWire1.Points = displayPoints1;
				if ( start1 )
				{
					electricWire1.ClearStartGap();
					if ( !electricWire1.IsLinkedSymbolE )
					{
						electricWire1.ClearEndGap();
					}
				}
				else
				{
					electricWire1.ClearEndGap();
					if ( !electricWire1.IsLinkedSymbolS )
					{
						electricWire1.ClearStartGap();
					}
				}
				electricWire1.ManualGapAdjustmentPoint( viewport );
				//----関連シンボルによるギャップ決定----
				electricWire1.AdjustmentPointByLinkedEntity( false );
			}
			else if ( !electricWire1.IsLinkedSymbolE && !electricWire1.IsLinkedSymbolS )
			{
				electricWire1.Points = displayPoints1;
				electricWire1.ClearStartGap();
				electricWire1.ClearEndGap();
			}
			displayPoints1 = electricWire1.Points.Clone();
			//特定水平电线水平区域垂点修正
			if ( ishasHorizonWire )
			{
				// In the horizontal case, both points of the multi-point wire's joining segment
				// are projected onto the two-point wire's line. Example: with the two-point wire
				// on y=0, an end (15,0.2) and its neighbour (20,0.1) become (15,0) and (20,0), so
				// the segment lies exactly along it.
				if ( displayPoints0.Count > 2 && displayPoints1.Count == 2 )
				{
					if ( start0 )
					{
						var p1 = displayPoints0[ 0 ];
						var p2 = displayPoints1[ 1 ];
						var po = Line.Project( displayPoints1[ 0 ], p2, p1 );

						displayPoints0[ 0 ] = po;

						var p3 = displayPoints0[ 1 ];
						var p4 = displayPoints1[ 1 ];
						var po1 = Line.Project( displayPoints1[ 0 ], p4, p3 );

						displayPoints0[ 1 ] = po1;
					}
					else
					{
						var p1 = displayPoints0[ displayPoints0.Count - 1 ];
						var p2 = displayPoints1[ 1 ];
						var po = Line.Project( displayPoints1[ 0 ], p2, p1 );
						displayPoints0[ displayPoints0.Count - 1 ] = po;

						var p3 = displayPoints0[ displayPoints0.Count - 2 ];
						var p4 = displayPoints1[ 1 ];
						var po1 = Line.Project( displayPoints1[ 0 ], p4, p3 );

						displayPoints0[ displayPoints0.Count - 2 ] = po1;
					}
				}

				if ( displayPoints0.Count == 2 && displayPoints1.Count > 2 )
				{
					if ( start1 )
					{
						var p1 = displayPoints1[ 0 ];
						var p2 = displayPoints0[ 1 ];
						var po = Line.Project( displayPoints0[ 0 ], p2, p1 );
						displayPoints1[ 0 ] = po;

						var p3 = displayPoints1[ 1 ];
						var p4 = displayPoints0[ 1 ];
						var po1 = Line.Project( displayPoints0[ 0 ], p4, p3 );

						displayPoints1[ 1 ] = po1;
					}
					else
					{
						var p1 = displayPoints1[ displayPoints1.Count - 1 ];
						var p2 = displayPoints0[ 1 ];
						var po = Line.Project( displayPoints0[ 0 ], p2, p1 );
						displayPoints1[ displayPoints1.Count - 1 ] = po;

						var p3 = displayPoints1[ displayPoints1.Count - 2 ];
						var p4 = displayPoints0[ 1 ];
						var po1 = Line.Project( displayPoints0[ 0 ], p4, p3 );

						displayPoints1[ displayPoints1.Count - 2 ] = po1;
					}
				}
			}
			//得到最终修正后的点集合
			this.Points = displayPoints0;
			electricWire1.Points = displayPoints1;

			// 接続する座標の最適な点を求めて点を作る。
			//　電線１上の点を求める

			Line line0 =new Line(), line1 = new Line();
			// もし自分が電線1上の点と一致する場合は、より後ろの接続点で計算する
			var fp = new AddPointArg
			{
				Name = "StartPoint"
			};
			var sp = new AddPointArg
			{
				Name = "StartPoint"
			};
			// line0 and line1 are the joining end segments; S is the wire's end point being joined
			// and E its inner neighbour. fp and sp say on which end AddPoint inserts new points
			// for each wire.
			if ( start0 )
			{
				var p1 = displayPoints0[ 1 ];
				var p2 = displayPoints0[ 0 ];
				line0.Set( p2, p1 );
				fp.Name = "StartPoint";
			}
			else
			{
				var p1 = displayPoints0[ displayPoints0.Count - 2 ];
				var p2 = displayPoints0[ displayPoints0.Count - 1 ];
				line0.Set( p2, p1 );
				fp.Name = "EndPoint";
			}
			if ( start1 )
			{
				var p1 = displayPoints1[ 1 ];
				var p2 = displayPoints1[ 0 ];
				line1.Set( p2, p1 );
				sp.Name = "StartPoint";
			}
			else
			{
				var p1 = displayPoints1[ displayPoints1.Count - 2 ];
				var p2 = displayPoints1[ displayPoints1.Count - 1 ];
				line1.Set( p2, p1 );
				sp.Name = "EndPoint";
			}

			var startGapVector = new Point( 0, 0, 0 );
			var endGapVector = new Point( 0, 0, 0 );
			//ギャップを保存しておく線の端部を指定する
			var isReversePoints0 = start0 ? false : true;
				//falseならスタート側 trueならラスト側のギャップを参照している
			var lke = this.GetConnectLinkageItem( isReversePoints0 );
			// A linkage item at this wire's joining end is kept only while the wire has two
			// points; it later decides whether this wire's gap is reversed.
			if ( Points.Count > 2 )
			{
				lke = null;
			}

			// The end whose gap vector is read depends on both the joining end and whether the
			// wire has exactly two points. startGapVector holds this wire's vector and
			// endGapVector the second wire's; only their directions are used below, and the dGap
			// values are dropped.
			if ( ( start0 && Points.Count == 2 ) || ( !start0 && Points.Count > 2 ) )
			{
				var dGap0 = 0.0;
				GetEndGapVector( viewport, true, ref dGap0, ref startGapVector);
			}
			else
			{
				var dGap0 = 0.0;
				GetStartGapVector( viewport, true, ref dGap0, ref startGapVector);
			}

			if ( ( start1 && electricWire1.Points.Count == 2 ) || ( !start1 && electricWire1.Points.Count > 2 ) )
			{
				var dGap1 = 0.0;
				electricWire1.GetEndGapVector( viewport, true, ref dGap1, ref endGapVector);
			}
			else
			{
				var dGap1 = 0.0;
				electricWire1.GetStartGapVector( viewport, true, ref dGap1, ref endGapVector);
			}

			Point crossPoint1;
			crossPoint1 = new Point();
			var isCrossPointUsed = false;
			// Three cases set the joining point. Coinciding ends keep the shared point, and the
			// intersection test only decides whether it counts as a corner (never in the
			// horizontal case). Crossing lines keep the intersection unless it lies at or past
			// either inner point or, outside the horizontal case, the angle is under 10; then
			// line1.S is used. Otherwise the lines are parallel and line1.S is projected onto the
			// plane through line0.S that is normal to line0.
			if ( line0.S.IsNearXY( line1.S ) )
			{
				crossPoint1 = line0.S;
				var isCross = line0.GetCrossPointXY( line1.S, line1.E, ref crossPoint1);
				if ( ishasHorizonWire )
				{
					isCross = false;
				}

				isCrossPointUsed = isCross;
			}
			else if ( line0.GetCrossPointXY( line1.S, line1.E, ref crossPoint1) )
			{
				var retio0 = line0.GetProjectInterpolaterXY( crossPoint1);
				var retio1 = line1.GetProjectInterpolaterXY( crossPoint1);
				var vector0 = line1.Vector;
				var vector1 = line0.Vector;
				var dAngle = vector1.AngleXY( vector0);
				// Example: line0 S=(0,0) E=(-10,0), line1 S=(5,3) E=(5,13). The intersection (5,0)
				// lies outward past both end points at a right angle, so it is accepted as the
				// corner.
				if ( retio0 >= 1.0 || retio1 >= 1.0 || line0.E.IsNearXY( crossPoint1 ) || line1.E.IsNearXY( crossPoint1 ) ||
					 dAngle < 10.0 && !ishasHorizonWire )
					//向きの違うスタート-スタートのケースは無効の対処、その方法は向きの違う場合を除いてのみ90以下の角度が無効の判断基準
					//ishasHorizonWire水平電線のための処理
				{
					crossPoint1 = line1.S;
				}
				else
				{
					isCrossPointUsed = true;
				}
			}
			else
			{
				var plane = new Plane();
				plane.Point = line0.S;
				plane.Normal = line0.Vector;
				crossPoint1 = plane.Project( line1.S);
			}

			// With an accepted corner, it is added as a new end point to each wire whose end is
			// not already there. Each gap vector is then checked against the direction from the
			// corner into the other wire, and a negative component reverses that gap.
			if ( isCrossPointUsed )
			{
				fp.Point = crossPoint1;
				if ( !fp.Point.IsNearXY( line0.S ) )
				{
					var pos = this.AddPoint( fp );
					if ( pos >= 0 )
					{
						backup1.AddPointRevision(( short )pos );
					}
					ArrangePoints( backup1 );
					ReNewArticleMarkPoints( backup1 );
				}

				sp.Point = crossPoint1;
				if ( !sp.Point.IsNearXY( line1.S ) )
				{
					var pos = electricWire1.AddPoint( sp );
					if ( pos >= 0 )
					{
						backup2.AddPointRevision(( short )pos );
					}
					electricWire1.ArrangePoints( backup2 );
					electricWire1.ReNewArticleMarkPoints( backup2 );
				}

				if ( !startGapVector.IsEmpty() )
				{
					var v0 = line1.E - sp.Point;
					var v1 = v0.UnitVectorXY();
					if ( startGapVector.ComponentsOfVector( v1 ) < 0 )
					{
						ReverseGap();
					}
				}

				if ( !endGapVector.IsEmpty() )
				{
					var v0 = line0.E - fp.Point;
					var v1 = v0.UnitVectorXY();
					if ( endGapVector.ComponentsOfVector( v1 ) < 0 )
					{
						electricWire1.ReverseGap();
					}
				}
			}
			else if ( crossPoint1.IsNearXY( line0.S ) )
			{
				if ( !line0.S.IsNearXY( line1.S ) )
				{
					sp.Point = line0.S;
					var dPos1 = electricWire1.AddPoint( sp);
					if ( dPos1 >= 0 )
					{
						backup2.AddPointRevision(( short )dPos1 );
					}
					electricWire1.ArrangePoints( backup2 );
					electricWire1.ReNewArticleMarkPoints( backup2 );
				}
				if ( electricWire1.Points.Count == 2 )
				{
					if ( startGapVector.ComponentsOfVector( endGapVector ) < 0 )
					{
						electricWire1.ReverseGap();
					}
				}
				else if ( null != lke )
				{
					if ( startGapVector.ComponentsOfVector( endGapVector ) < 0 )
					{
						ReverseGap();
					}
				}
			}
			else
			{
				// No usable corner: the second wire gets the computed point (if new) and this
				// wire's end point, forming a bridging leg. The two gap vectors are then checked
				// along the direction between those two points.
				if ( !crossPoint1.IsNearXY( line1.S ) )
				{
					sp.Point = crossPoint1;
					var pos = electricWire1.AddPoint( sp);
					if ( pos >= 0 )
					{
						backup2.AddPointRevision(( short )pos );
					}
				}
				sp.Point = line0.S;
				var dPos0 = electricWire1.AddPoint( sp);
				if ( dPos0 >= 0 )
				{
					backup2.AddPointRevision(( short )dPos0 );
				}
				electricWire1.ArrangePoints( backup2 );
				electricWire1.ReNewArticleMarkPoints( backup2 );
				if ( start1 )
				{
					electricWire1.OffsetLinkageItem( 1, true );
				}
				if ( !startGapVector.IsEmpty() )
				{
					var v0 = crossPoint1 - line0.S;
					var v1 = v0.UnitVector();
					if ( startGapVector.ComponentsOfVector( v1 ) < 0 )
					{
						ReverseGap();
					}
				}
				if ( !endGapVector.IsEmpty() )
				{
					var v0 = line0.S - crossPoint1;
					var v1 = v0.UnitVector();
					if ( endGapVector.ComponentsOfVector( v1 ) < 0 )
					{
						electricWire1.ReverseGap();
					}
				}
			}

			// 接続した線の建屋IDは移動先の線を優先する
			electricWire1.ConstructDivisionID = this.ConstructDivisionID;

			// 付属品と接続線の座標情報の順番がで逆の場合があるので、
			// 有無を見て反転させる。
			if ( start0 == start1 )
			{
				// Equal end flags (start with start, or end with end) mean the wires run in
				// opposite directions, so the second wire's marks and linkage items are reversed
				// to follow this wire's order once merged.
				electricWire1.ReverseArticleMarkPoints();
				electricWire1.ReverseLinkageItem();
			}

			//　付属品を座標移動させる。
			// 接続差分+付属品と線との距離だけ移動させる。
			// 移動先の線にギャップが設定されている場合があるので、
			// 画面座標ではなく座標情報で判断をする
			// 都合によりstart1は意味を持たなくなったので代わりにstart0で判断する

			var length = GetLength();
			// The second wire's marks are shifted by this wire's length and linkage items offset
			// by point counts before merging, so their positions refer to the combined wire.
			electricWire1.OffSetArticleMarkPoints( length, start0);
			if ( start0 )
			{
				OffsetLinkageItem( electricWire1.GetPointCount() - 1, true);
				electricWire1.OffsetLinkageItem( electricWire1.GetPointCount() - 1, false);
			}
			else
			{
				electricWire1.OffsetLinkageItem( this.GetPointCount() - 1, true);
				OffsetLinkageItem( this.GetPointCount() - 1, false);
			}

			// points0 is ordered so the second wire's joining point comes first.
			var points0 = electricWire1.Points;
			if ( !start1 )
			{
				points0.Reverse();
			}
			var points1 = this.Points;
			// The first point is added only if it differs from this wire's joining end. The rest
			// go in from index 1; with StartPoint each is prepended, with EndPoint appended.
			// Example: (0,0)-(10,0) joined at its end with (10,0)-(10,5)-(20,5) gives
			// (0,0),(10,0),(10,5),(20,5).
			if ( start0 )
			{
				var p0 = points0[ 0 ];
				var p1 = points1[ 0 ];
				if ( !p1.IsNear( p0 ) )
				{
					var p2 = points0[ 0 ];
					fp.Point = p2;
					AddPoint( fp );
				}
			}
			else
			{
				var p0 = points0[ 0 ];
				var p1 = points1[ points1.Count - 1 ];
				if ( !p1.IsNear( p0 ) )
				{
					var p2 = points0[ 0 ];
					fp.Point = p2;
					AddPoint( fp);
				}
			}

			for ( var i = 1; i < points0.Count; i++ )
			{
				var p = points0[ i ];
				fp.Point = p;
				var pos = AddPoint( fp);
				if ( pos >= 0 )
				{
					backup1.AddPointRevision(( short )pos );
				}
			}

			ArrangePoints( backup1);
			ReNewArticleMarkPoints( backup1);

			// Marks, linkage items and hidden line ranges of the second wire are moved onto this
			// wire now that the point list is merged.
			ConnectArticleMarkPoints( electricWire1 );
			ConnectLinkageItem( electricWire1 );
			ConnectManualHiddenLineRanges( electricWire1);

			// この下、付属品合成の最後の処置
			// 接続する線の都合で削除される線がある場合、
			// その線の関連付けを取得するためのリンク情報があるので、
			// それを追加する。
			var isReversePoints1 = start1 ? false : true;
				//falseならスタート側 trueならラスト側のギャップを参照している
			var lik = electricWire1.GetConnectLinkageItem( isReversePoints1);
			// A linkage on the second wire at its joining end is removed from it and re-created on
			// this wire as a symbol linkage at this wire's joining end, using the entity found by
			// its ID, its first parameter in the point name and its second as the symbol ID.
			if ( null != lik )
			{
				electricWire1.DeleteLinkageItem( lik.Name );
				var symbolID = lik.Parameter2;
				AddSymbolLinkageItem( start0, FindEntity( lik.ID ),$"SymbolConnectPoint({lik.Parameter1})",
					symbolID );
			}

			//----ギャップ設定の引き継ぎ----
			if ( start0 )
			{
				// The settings of the second wire's far end (its end side when joined at its
				// start, else its start side) are copied to this wire's joined side, which after
				// merging is the combined wire's outer end.
				if ( start1 )
				{
					this.DisableAutoOffsetS = electricWire1.DisableAutoOffsetE;
					this.OmitMarkTypeS = electricWire1.OmitMarkTypeE;
					this.BoardNameS = electricWire1.BoardNameE;
					this.StartGaps = electricWire1.EndGaps;
				}
				else
				{
					this.DisableAutoOffsetS = electricWire1.DisableAutoOffsetS;
					this.OmitMarkTypeS = electricWire1.OmitMarkTypeS;
					this.BoardNameS = electricWire1.BoardNameS;
					this.StartGaps = electricWire1.StartGaps;
				}
			}
			else
			{
				if ( start1 )
				{
					this.DisableAutoOffsetE = electricWire1.DisableAutoOffsetE;
					this.OmitMarkTypeE = electricWire1.OmitMarkTypeE;
					this.BoardNameE = electricWire1.BoardNameE;
					this.EndGaps = electricWire1.EndGaps;
				}
				else
				{
					this.DisableAutoOffsetE = electricWire1.DisableAutoOffsetS;
					this.OmitMarkTypeE = electricWire1.OmitMarkTypeS;
					this.BoardNameE = electricWire1.BoardNameS;
					this.EndGaps = electricWire1.StartGaps;
				}
			}

			//----Gapによる点の自動計算とLinkageItemからの補正での
			//----始点-終点が一致してしまい４点線が２点線になってしまっている場合に補正を加える。
			var preEndGapLinkage
				= BackupArticleMarkPoints();
			// Records whether the merged wire has four points and captures both gap vectors before
			// the display points are regenerated. If regeneration collapses it to two points and
			// exactly one end is linked to a symbol, that end's gap is reversed when its direction
			// flipped, then copied to the other end.
			var preEndGap = Points.Count == 4;
			var gap = 0.0;
			Point tempPrestartgap, tempPreEndGap;
			tempPrestartgap = new Point();
			tempPreEndGap = new Point();
			GetStartGapVector( viewport, true, ref gap, ref tempPrestartgap);
			GetEndGapVector( viewport, true, ref gap, ref tempPreEndGap);
			// Points become the gap-applied display points, and marks are re-arranged against the
			// backup taken just before.
			Points = GetDisplayPoints( viewport );
			ArrangePoints( preEndGapLinkage );
			if ( preEndGap && Points.Count == 2 )
			{
				//----始点-終点のギャップによる補正----
				//- Backup()の中ではIsLinkedSymbolSとIsLinkedSymbolEを参照
				if ( IsLinkedSymbolS != IsLinkedSymbolE )
				{
					if ( IsLinkedSymbolS )
					{
						//始点がCSymbolPipeWithWire
						Point postStartGap;
						postStartGap = new Point();
						GetStartGapVector( viewport, true, ref gap, ref postStartGap);
						if ( tempPrestartgap.ComponentsOfVector( postStartGap ) < 0 )
						{
							ReverseGap();
						}
						EndGaps = StartGaps;
					}

					if ( IsLinkedSymbolE )
					{
						Point posttEndGap;
						posttEndGap = new Point();
						GetEndGapVector( viewport, true, ref gap, ref posttEndGap);
						if ( tempPreEndGap.ComponentsOfVector( posttEndGap ) < 0 )
						{
							ReverseGap();
						}
						StartGaps = EndGaps;
					}
				}
			}

			//----関連シンボルによるギャップ決定----
			AdjustmentPointByLinkedEntity( false );
			ReNewArticleMarkPoints( preEndGapLinkage );
			UpdateHiddenLineMarks();

			// 在司令中选择线路信息，将线路信息文字赋值
			AssignRouteInfomationTextsForConnect( electricWire1 );

			// The second wire is deleted only after all of its data has been copied onto this
			// wire.
			IsCurve = isCurve2;

			electricWire1.Delete();
			// Keeps this instance reachable until this point on each exit path of the method.
			GC.KeepAlive( this );
			return true;
		}
		
		/// <summary>
		/// handleのコネクトプロシージャ(vEquipHandleM.TransferLine)に該当する部分
		/// 垂直方向から鉛直方向に対しての接続を司る
		/// 面倒くさいメソッド.見えない引き込みの参照方法が少し複雑なので注意
		/// 引き込みの引き込み（連鎖した引き込み）が存在する構造だと正常に動作しない可能性あり
		/// ※長柱設備の電線、制限を解除しないと正常に動作しないかも
		/// </summary>
		/// <param name="vector">移動ベクトル（Z成分は使わない）</param>
		/// <param name="lineIndex">移動させる線のインデックス</param>
		/// <param name="isBendRevise">曲げ半径による補正を行うならtrue</param>
		/// <param name="viewport">呼び出し元の描画面</param>
		public void MoveLine( Point vector, int lineIndex, bool isBendRevise, Viewport viewport)
		{
			//--移動対象の線をリストにすべて格納
			Entity baseEntity = null;
			ElectricWire childWire = null;
			var movableIndex = 0;
			vector.Z = 0;
			// itemsToBeCorrected and parallelLineIndexs are parallel lists: entry i is a wire and
			// the index of its segment to move; this wire and lineIndex come first.
			var parallelLineIndexs = new List<int>();
			var itemsToBeCorrected = new List<ElectricWire>();
			var linkageEntitys = new List<Entity>();
			itemsToBeCorrected.Add( this);
			parallelLineIndexs.Add( lineIndex);
			var recievedBackupArticleMarkPoints = new List<ArticleMarkPoints>();
			// Pass 0 is the start side, pass 1 the end side; a side is handled only when the moved
			// segment is the first or last one, since only then does the move reach a wire end.
			// Example: with three segments and lineIndex 2, only the end side runs; a one-segment
			// wire runs both.
			for ( var a = 0; a < 2; a++ )
			{
				var isStart = a == 0;
				if ( ( isStart && lineIndex != 0 )
					|| ( !isStart && lineIndex != GetLineCount() - 1 ) )
				{
					continue;
				}

				//--移動可能線を取得----
				baseEntity = null;
				childWire = null;
				var Line
					= GetLine( lineIndex);
				var l1Vector = Line.Vector;
				// GetParallelWireAndSymbol fills the end symbol, a child wire and its segment
				// index; the symbol is queued to move, and the child is queued for correction.
				if ( GetParallelWireAndSymbol( isStart, l1Vector, ref baseEntity, ref childWire, ref movableIndex) )
				{
					//取得すべき情報はここで取れる
					//baseEntity連動部分のシンボル（ロスのシンボルなど）
					//childWire連動するために修正をかける必要のある線（この辺は把握できてない）
					//movableIndex連動するために修正をかける必要のある線の点情報
					if ( null != childWire )
					{
						itemsToBeCorrected.Add( childWire);
						parallelLineIndexs.Add( movableIndex);
					}
					linkageEntitys.Add( baseEntity);
					if ( null != childWire )
					{
						//割初えもし引き込みの引き込みがさらに存在するなら
						while ( childWire.GetLineCount() == 1 )
						{
							//引き込み線に引き込んでいるシンボルを取得（ロスシンボルの一部ならあんてるの場合もあるかも）
							var isReverse = isStart;
							// Follows a chain of single-segment child wires. Each step takes the
							// entity linked at the child's end and flips the side when it is the
							// same symbol already found. It then asks the child for its own
							// parallel wire and symbol. The loop ends when nothing is linked or no
							// further child is returned.
							LinkageItem lik = null;
							var childWireItems = childWire.GetLinkageEntity( isStart, ref lik) as Entity;
							if ( null == childWireItems )
							{
								//通常は通過しない（引き込みになっていなかったら終わるので）
								break;
							}

							if ( baseEntity == childWireItems )
							{
								//そもそも始めの電線にくっついていたシンボルと、さらに引き込みである電線にくっついてるシンボルがおなじなら
								isReverse = isStart ? false : true;
							}

							//引き込みを修正対象リストに登録
							var parentWire = childWire;
							childWire = null;
							if ( parentWire.GetParallelWireAndSymbol( isReverse, l1Vector, ref baseEntity, ref childWire, ref movableIndex) )
							{
								if ( null != childWire )
								{
									itemsToBeCorrected.Add( childWire);
									parallelLineIndexs.Add( movableIndex);
								}
								linkageEntitys.Add( baseEntity);
							}

							//さらなる引き込みがあるなら。ループ継続
							if ( null == childWire )
							{
								break;
							}
						}
					}
				}
			}

			// Second pass over every queued wire. An end symbol moves with the wire only if it is
			// a FacilityEntity reporting IsElectricSymbolMoveWithWire and was collected above. An
			// ElectricWireHeightSymbol at an end is always treated as moving.
			for ( var i = 0; i < itemsToBeCorrected.Count; i++ )
			{
				var ele = itemsToBeCorrected[ i ];
				var index = parallelLineIndexs[ i ];
				LinkageItem lke = null;
				LinkageItem lkeS = null;
				var baseEntity0 = ele.GetLinkageEntity( true, ref lke);
				var baseEntity1 = ele.GetLinkageEntity( false, ref lkeS);
				var baseEntity_S = baseEntity0 as FacilityEntity;
				var baseEntity_E = baseEntity1 as FacilityEntity;
				var isSymbol_S = false;
				var isSymbol_E = false;
				if ( null != baseEntity_S && baseEntity_S.IsElectricSymbolMoveWithWire() &&
					 linkageEntitys.Contains( ( Entity )baseEntity_S ) )
				{
					isSymbol_S = true;
				}

				if ( null != baseEntity_E && baseEntity_E.IsElectricSymbolMoveWithWire() &&
					 linkageEntitys.Contains( ( Entity )baseEntity_E ) )
				{
					isSymbol_E = true;
				}

				if ( baseEntity0 is ElectricWireHeightSymbol )
				{
					isSymbol_S = true;
				}

				if ( baseEntity1 is ElectricWireHeightSymbol )
				{
					isSymbol_E = true;
				}

				// Backups are stored in the same order as itemsToBeCorrected so the final pass can
				// pair each wire with its own backup.
				var backup = ele.BackupArticleMarkPoints();
				recievedBackupArticleMarkPoints.Add( backup);
				var displayPoints0 = ele.GetDisplayPoints( viewport);
				ele.Points = displayPoints0;
				//--移動処理の補正
				if ( 0 > index || index >= ele.GetPointCount() )
				{
					// An index outside the point range ends the whole method here, skipping symbol
					// moves and the final re-arrangement for every wire.
					GC.KeepAlive( this );
					return;
				}

				//元の付属品の座標を求めておく
				//付属品を移動する時に座標が分からなくなるので、あらかじめ求めておく
				// 移動先の座標は移動始点と同じか始点付近になるらしい
				// 移動先の座標を求める
				//まずは設備の制限を見るために移動始点の角度を確認
				if ( isSymbol_S && null != baseEntity_S )
				{
					var l1 = ele.GetLine( index);
					var moveStartVector
						= l1.Vector;
					// When the symbol declines to move for this segment direction, it is dropped
					// from the symbols to move and its end is handled as a fixed link.
					if ( !baseEntity_S.IsSituationMoveWithWire( ele.ID, moveStartVector ) )
					{
						linkageEntitys.Remove( ( Entity )baseEntity_S);
						isSymbol_S = false;
					}
				}

				if ( isSymbol_E && null != baseEntity_E )
				{
					var l1 =ele.GetLine(index);
					var moveStartVector =l1.Vector;
					if ( !baseEntity_E.IsSituationMoveWithWire( ele.ID, moveStartVector ) )
					{
						linkageEntitys.Remove( ( Entity )baseEntity_E);
						isSymbol_E = false;
					}
				}



				var movePoints = ele.GetPointCount();
				var start = index;
				int end;
				// end is the point after start, wrapping to 0 for the last point. Example: with 4
				// points, index 1 gives start 1 and end 2, index 3 gives end 0.
				if ( index >= movePoints - 1 )
				{
					end = 0;
				}
				else
				{
					end = index + 1;
				}
				Point passStart, passEnd,movement;
				movement =default(Point);
				passEnd =default(Point);
				passStart=default(Point);
				// The move is recorded in the backup first; CalcMoveVector then may adjust start
				// and end and returns the shifts for the two pass points.
				backup.MoveLineRevision( ( short )index, vector );
				// 差分のベクトルを求めて、連動している点の情報に差分を適用する。
				CalcMoveVector( ele, vector, ref movement, ref start, ref end, ref passEnd, ref passStart, backup);
				//同じ方向の曲げ半径で曲げ形状になったかを確認する。
				if ( isBendRevise )
				{
					ReviseMoveVectorByBendRadius( ele, viewport, movement, start, end, ref passEnd, ref passStart);
				}

				var ma = new ModifyPointArg
				{
					Viewport = viewport
				};
				// When the first point moves but the start symbol stays, the original first
				// display point is re-inserted so the wire still meets the symbol. start is then
				// bumped to keep addressing the same point. After ModifyPoint, end is nudged by
				// one if the point count changed.
				if ( !passEnd.IsEmpty() )
				{
					if ( start == 0 )
					{
						if ( ele.IsLinkedSymbolS && !isSymbol_S )
						{
							var passPoint = displayPoints0[ 0 ];
							ele.Points.Insert( 0, passPoint);
							backup?.AddPointRevision( 0 );
							ele.ReviseLinkFromAddPoint( 0);
							start ++;
						}
					}
					ma.Name = "PassPoint("+ start + ")";
					ma.Vector = passEnd;
					ele.ModifyPoint(ma);
					if ( ele.GetPointCount() < movePoints && end != 0 )
					{
						end --;
					}

					if ( ele.GetPointCount() > movePoints && end != 0 )
					{
						end ++;
					}
				}

				if ( !passStart.IsEmpty() )
				{
					// Same idea at the far end: when the last point moves and the end symbol
					// stays, the original last display point is appended and its link revised.
					if ( end == ele.GetPointCount() - 1 && ele.IsLinkedSymbolE && !isSymbol_E )
					{
						var passPoint =displayPoints0[displayPoints0.Count - 1];
						ele.Points.Add( passPoint);
						ele.ReviseLinkFromAddPoint( ele.Points.Count - 1 );
					}

					ma.Name = "PassPoint(" + end + ")";
					ma.Vector = passStart;
					ele.ModifyPoint(ma);
				}
			}

			// 移动剩余联动部件
			foreach ( var e in linkageEntitys )
			{
				// Each collected symbol is shifted by the full move vector.
				var movingPosition = e.BasePoint + vector;
				e.BasePoint = movingPosition;
			}
			// Runs after the symbols have moved, so each wire's gaps are recomputed against their
			// new positions before its marks are renewed.
			var j = 0;
			if ( j < itemsToBeCorrected.Count )
			{
				do
				{
					var Wire2 = itemsToBeCorrected[ j ];
					var backup = recievedBackupArticleMarkPoints[ j ];
					Wire2.ArrangePoints( backup);
					Wire2.ManualGapAdjustmentPoint( viewport);
					//----関連シンボルによるギャップ決定----
					Wire2.AdjustmentPointByLinkedEntity( false);
					Wire2.ReNewArticleMarkPoints( backup);
					j ++;
				} while ( j < itemsToBeCorrected.Count );
			}


			GC.KeepAlive( this );
		}

		//接続部分は平行移動しない（荒い仕様の修正）
		public void MoveLineOnlyWire( Point vector, int lineIndex, Viewport viewport)
		{
			// Moves only this wire's segment: no symbols, chained wires, bend revision or
			// end-point insertion. An out-of-range index leaves the points untouched but still
			// re-arranges against the backup.
			vector.Z = 0;
			var backup = this.BackupArticleMarkPoints();
			if ( lineIndex >= 0 && lineIndex < GetPointCount() )
			{
				var movePoints = GetPointCount();
				var start = lineIndex;
				int end;
				if ( lineIndex >= movePoints- 1 )
				{
					end = 0;
				}
				else
				{
					end = lineIndex + 1;
				}
				Point movement, passEnd, passStart;

				movement = default( Point);
				passEnd = default( Point );
				passStart = default( Point );
				backup.MoveLineRevision((short)lineIndex,vector);
				// 差分のベクトルを求めて、連動している点の情報に差分を適用する。
				CalcMoveVector(this, vector, ref movement, ref start, ref end, ref passEnd, ref passStart, backup );
				var ma = new ModifyPointArg
						 {
							 Viewport = viewport
						 };
				if ( !passEnd.IsEmpty() )
				{
					ma.Name = "PassPoint(" + start + ")";
					ma.Vector = passEnd;
					this.ModifyPoint( ma );
				}

				if ( !passStart.IsEmpty() )
				{
					ma.Name = "PassPoint(" + end + ")";
					ma.Vector = passStart;
					this.ModifyPoint( ma );
				}
			}
			ArrangePoints( backup );
			ReNewArticleMarkPoints( backup );
		}

		/// <summary>
		/// 電線を上下に移動する
		/// ※接続先が無ければ作図面に反映されないので注意が必要
		/// </summary>
		/// <param name="pointZ">アクティブレイヤ全体のZ座標</param>
		public void MoveHeight( double pointZ )
		{
			// Only stores the height in Interval.
			Interval = pointZ;
		}
		/// <summary>
		/// handleのオフセットプロシージャ(vEquipHandleM.vPipeToLine)に該当する部分
		/// （bHandleの飛ばす処理を除いて）
		/// </summary>
		/// <param name="baseLine">オフセットの方向を知るための基準線分（ベクトル算出に特化していて、線分の長さは使わない）</param>
		/// <param name="isLeftVector">左方向にオフセットさせる場合はtrue</param>
		/// <param name="lineIndex">オフセットを実行する線分のライン配列番号</param>
		/// <param name="interval">元の線分からオフセットさせる間隔</param>
		public void OffsetLine( Line baseLine, bool isLeftVector, int lineIndex, double interval, Viewport viewport)
		{
			// 移動する方向に垂直な方向のベクトル方向を求める
			var nv = new Point( 0, 0, 1 );
			// Crossing the base direction with +Z gives the horizontal perpendicular: (1,0,0)
			// becomes (0,-1,0), the right-hand side, and it is negated for the left.
			var shiftVector = Point.Cross( baseLine.Vector, nv );
			if ( isLeftVector )
			{
				shiftVector *= -1;
			}
			var Line = GetLine( lineIndex);
			// 移動させるベクトル
			var move_l = interval - baseLine.DistanceXY( Line.Middle );
			var move = shiftVector.UnitVector() * move_l;

			// 移動した電線に倍長設備がトドいているなら連動して移動するはず
			this.MoveLine(move, lineIndex, false, viewport );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// handleのオフセットプロシージャ(vEquipHandleM.vPipeToLine)に該当する部分
		/// 向きをユーザーが指定しない簡易版
		/// </summary>
		/// <param name="baseLine">オフセットの方向を知るための基準線分（ベクトル算出に特化していて、線分の長さは使わない）</param>
		/// <param name="lineIndex">オフセットを実行する線分のライン配列番号</param>
		/// <param name="interval">元の線分からオフセットさせる間隔</param>
		public void OffsetLine( Line baseLine, int lineIndex, double interval, Viewport viewport)
		{
			var Line = GetLine( lineIndex);
			// 向きを決める
			var vector
				= Line.Middle - baseLine.Project( Line.Middle);
			if ( vector.IsParallel( baseLine.Vector ))
			{
				var zVector = new Point( 0, 0, 1 );
				vector = Point.Cross( baseLine.Vector, zVector );
			}
			// The side is chosen from whether the segment midpoint lies left of the base line per
			// IsLeftVectorXY, and the first overload then places the segment at the interval on
			// that side.
			var Line1 = GetLine( lineIndex);
			//移动距离关系
			var v0 = Line1.Middle - baseLine.S;
			var bLeftVector = baseLine.Vector.IsLeftVectorXY( v0 );
			OffsetLine(baseLine, bLeftVector, lineIndex, interval, viewport );
		}

		/// <summary>
		/// 出来前月緯と同じ処理だが、引き込みについては移動の影響を受けない
		/// 引き込み線の連動はないので注意が必要？
		/// </summary>
		/// <param name="baseLine"></param>
		/// <param name="isLeftVector"></param>
		/// <param name="lineIndex"></param>
		/// <param name="interval"></param>
		/// <param name="viewport"></param>
		public void OffsetLineOnlyWire( Line baseLine, bool isLeftVector, int lineIndex, double interval, Viewport viewport)
		{
			var nv = new Point( 0, 0, 1 );
			var shiftVector = Point.Cross( baseLine.Vector, nv );
			if ( isLeftVector )
			{
				shiftVector *= -1;
			}
			// Unlike OffsetLine, the segment moves by the full interval rather than to that
			// distance from the base line.
			var move = shiftVector.UnitVector() * interval;
			this.MoveLineOnlyWire( move, lineIndex, viewport );
			GC.KeepAlive( this );
		}

		public double GetRealRatio( IDrawingSurface drawingSurface )
		{
			// Divides the length measured on the given surface by the stored length, so 1 means
			// the surface shows the wire at its stored length.
			return GetLength( drawingSurface ) / GetLength();
		}
	}
}//end of Facility
