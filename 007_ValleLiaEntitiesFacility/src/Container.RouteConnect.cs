/*
 * Joins two route ends with duct geometry in one of three shapes: an L in a vertical plane, an L
 * across heights, or a T. Each method reads the edgeNode and routeNode fields of two
 * RutCntParameter objects and often reassigns them. It picks a branch from info.Type, and
 * sometimes from info.GroupId, then moves and trims the existing edge nodes, creates intermediate
 * nodes with CreateNode, and joins the ends with ConnectContainerToNode or a hopper helper. The
 * method returns the resulting junction node, or null when a precondition fails or no branch
 * matches, and callers see the updated edgeNode fields afterwards.
 */
using System;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	// クラス : Container
	// サブシステム : 配路接続
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		#region メソッド

		/// <summary>
		/// 配路の指定点が、鉛直面上に矩形位置となるダクト組みを作成する
		/// </summary>
		/// <param name="plane">鉛直面</param>
		/// <param name="info">配路接続情報</param>
		/// <param name="prm1">対象配路親情報１</param>
		/// <param name="prm2">対象配路親情報２</param>
		/// <param name="points">指定点配列</param>
		/// <param name="revBase">連続ダクトセットの反転指示</param>
		/// <returns>接続したコンテナノード</returns>
		private ContainerNode RutCnt_ConnectLPlane( Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase )
		{
			// Stays null when no Type branch matches or a guard rejects the input, so callers must
			// handle a null result.
			ContainerNode node = null;

			// 二通路が同一直線上にある場合は作成しない
			ContainerNode rootNode1 = prm1.edgeNode;
			// An edge node that already has two links in total is not a free end. For example, one
			// parent plus one branch gives 2 and the method stops before touching either run.
			if( 2 <= rootNode1.ParentNodeCount + rootNode1.BranchNodeCount )
			{
				return null;
			}
			ContainerNode rootNode2 = prm2.edgeNode;
			if( 2 <= rootNode2.ParentNodeCount + rootNode2.BranchNodeCount )
			{
				return null;
			}

			Point p1;
			ContainerNode root;
			ContainerNode root2;

			// An Angle of exactly 0.0 skips this check. Otherwise the measured angle between the
			// two run vectors must lie within 3.0 of info.Angle: with Angle 45, a measured 47
			// passes.
			if( info.Angle != 0.0 )
			{
				// 角度選択で角度が異なる場合は作成しない
				if( !Calc.IsNearValue( info.Angle, Point.Angle( prm1.line.Vector, prm2.line.Vector ), 3.0 ) )
				{
					return null;
				}
			}

			// 矩形配路作成( パターン１　直角(ドン付け) )
			if( info.Type == "Type1" )
			{
				// 配路間フレキシブルダクト系の連結
				node = RutCnt_ConnectShapeFlexible( plane, info, prm1, prm2, points, revBase );
				// A non-null result means the flexible helper has already made the connection, so
				// only the bend at the junction is adjusted here.
				if( node != null )
				{
					// 接続ノードを折れ調整
					root = node;
					// When both runs are flexible, the prm2 assignment below runs second and
					// decides which node BetweenNodeJunction receives.
					if( prm1.routeNode.Movement.IsShapeFlexible() == true )
					{
						root = prm1.routeNode.GetNodeToBranchingNodeOfOtherNodeSide( prm1.edgeNode );
					}
					if( prm2.routeNode.Movement.IsShapeFlexible() == true )
					{
						root = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide( prm2.edgeNode );
					}
					BetweenNodeJunction( root, 180.0 );
				}
				else
				{
					if( info.GroupId == "Spiral.ShapeFlexibleDuct" )
					{
						// Each relocation in this file uses the same sequence: Movement.Set, then
						// the RemakeUnconditional flag, then TrimNode.
						prm1.edgeNode.Movement.Set( points[2] );
						prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode( prm1.edgeNode );
						p1 = prm2.edgeNode.Movement.OrignPoint;
						// The new node is placed at prm2's own origin, so the join below links two
						// coincident points. prm2's parameter data is then discarded through
						// RutCnt_DeleteRutCntParameter.
						root2 = CreateNode( prm1.edgeNode, p1 );
						prm1.edgeNode = root2;
						prm2.edgeNode = ConnectContainerToNode( root2, prm2.edgeNode );
						RutCnt_DeleteRutCntParameter( prm2 );
						node =  prm2.edgeNode;
					}
					else
					if( info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct" )
					{
						prm1.edgeNode.Movement.Set( points[2] );
						prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode( prm1.edgeNode );
						// A new node at points[1] becomes prm1's end, and both sides meet exactly
						// at points[1].
						root2 = CreateNode( prm1.edgeNode, points[1] );
						prm1.edgeNode = root2;
						node = ConnectContainerToNode( root2, points[1], prm2.edgeNode, points[1] );
					}
					else
					{
						// This is the default for other groups: a direct connection between
						// points[2] on run 1 and points[3] on run 2, with the horizontal bend path
						// applied to the new node.
						node = ConnectContainerToNode( prm1.edgeNode, points[2], prm2.edgeNode, points[3] );
						RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, node );

						// 接続後の分岐ノードの自在区間を継承する
						if( prm1.routeNode.Movement.IsShapeFlexible() == true )
						{
							// If both routes are flexible, prm2's subset ID is written last and
							// wins.
							node.PartsSubSetID = prm1.routeNode.PartsSubSetID;
						}
						if( prm2.routeNode.Movement.IsShapeFlexible() == true )
						{
							node.PartsSubSetID = prm2.routeNode.PartsSubSetID;
						}
					}
				}
			}

			// 矩形配路作成( パターン２　Ｓ曲げ付き Ａ＝１５０ )
			else
			if( info.Type == "Type2" )
			{
				// 短い方に 90 度の起点移動指示がある
				RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, prm1.edgeNode );
				// The corner point p1 lies along the direction from points[3] to points[1], offset
				// from points[3] by the distance from points[0] to points[2]. For example, a 300
				// distance and a direction of (1,0,0) give p1 = points[3] + (300,0,0).
				double distance = points[0].Distance( points[2] );
				Point subv = points[1] - points[3];
				Point unitv = subv.UnitVector();
				Point scaledv = unitv * distance;
				p1 = points[3] + scaledv;
				// Run 1 is extended to p1, and run 2's edge is moved onto p1, so both ends meet at
				// one point.
				prm1.edgeNode = CreateNode( prm1.edgeNode, p1 );
				prm2.edgeNode.Movement.Set( p1 );
				prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				TrimNode( prm2.edgeNode );
				node = ConnectContainerToNode( prm1.edgeNode, p1, prm2.edgeNode, p1 );
				RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, node );
			}

			// 矩形配路作成( パターン３　直結 )
			else
			if( info.Type == "Type3" )
			{
				// Uses the node-only overload, so no designated points take part in this join.
				node = ConnectContainerToNode( prm1.edgeNode, prm2.edgeNode );
			}

			// 矩形配路作成( パターン４　一方分岐 )
			else
			if( info.Type == "Type4" )
			{
				// 配路間フレキシブルダクト系の連結
				if( info.GroupId == "Spiral.ShapeFlexibleDuct" )
				{
					p1 = prm2.edgeNode.Movement.OrignPoint;
					root = CreateNode( prm1.edgeNode, p1 );
					prm1.edgeNode = root;
					prm2.edgeNode = ConnectContainerToNode( root, prm2.edgeNode );
					RutCnt_DeleteRutCntParameter( prm2 );
					node =  prm2.edgeNode;
					// 接続ノードを折れ調整
					BetweenNodeJunction( node, 180.0 );
				}
				else
				{
					node = ConnectContainerToNode( prm1.edgeNode, prm2.edgeNode );
					// The subset ID is copied after the connection, so run 2's edge takes run 1's
					// flexible section.
					prm2.edgeNode.PartsSubSetID = prm1.edgeNode.PartsSubSetID;
				}
			}

			// 矩形配路作成( パターン５　Ｓ曲げ付き Ａ＝１００も選択可 )
			else
			if( info.Type == "Type5" )
			{
				node = ConnectContainerToNode( prm1.edgeNode, points[2], prm2.edgeNode, points[3] );
				RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, node );

				// 接続後の分岐ノードの自在区間を継承する
				if( prm1.routeNode.Movement.IsShapeFlexible() == true )
				{
					node.PartsSubSetID = prm1.routeNode.PartsSubSetID;
				}
				if( prm2.routeNode.Movement.IsShapeFlexible() == true )
				{
					node.PartsSubSetID = prm2.routeNode.PartsSubSetID;
				}
			}

			// 矩形配路作成( パターン６　エルボホッパ付 )
			else
			if( info.Type == "Type6" )
			{
				node = RutCnt_ConnectLPlaneWithElbowHopper( plane, prm1, prm2, points );
			}

			// 矩形配路作成( パターン７, ８　ホッパ付 )
			else
			if( info.Type == "Type7" || info.Type == "Type8" )
			{
				// Types 7 and 8 share a helper. The last argument is true only for Type8.
				node = RutCnt_ConnectLPlaneWithHopper( plane, prm1, prm2, points, ( info.Type == "Type8" ) );
			}

			return node;
		}

		/// <summary>
		/// 配路の指定点が、鉛直方向に矩形位置となるダクト組みを作成する
		/// </summary>
		/// <param name="plane">鉛直面</param>
		/// <param name="info">配路接続情報</param>
		/// <param name="prm1">対象配路親情報１</param>
		/// <param name="prm2">対象配路親情報２</param>
		/// <param name="points">指定点配列</param>
		/// <param name="revBase">連続ダクトセットの反転指示</param>
		/// <returns>接続したコンテナノード</returns>
		private ContainerNode RutCnt_ConnectLHeight( Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase )
		{
			// Stays null for any rejected case, including the overlap and direction checks in
			// Types 6 and 10 to 18.
			ContainerNode node = null;

			// 二通路が同一直線上にある場合は作成しない
			ContainerNode rootNode1 = prm1.edgeNode;
			if( 2 <= rootNode1.ParentNodeCount + rootNode1.BranchNodeCount )
			{
				return null;
			}
			ContainerNode rootNode2 = prm2.edgeNode;
			if( 2 <= rootNode2.ParentNodeCount + rootNode2.BranchNodeCount )
			{
				return null;
			}

			// This settings object is filled and attached only in the Type3 branch.
			SettingsProvider prop = new SettingsProvider();

			// 矩形配路作成( パターン１　直角(ドン付け) )
			if( info.Type == "Type1" )
			{
				// フレキ系での二方向直結しない系統は作成しない
				if( info.GroupId != "Duct.Spiral" && info.GroupId != "Duct.ShapeFlexibleDuct" )
				{
					// Run 1 is moved to points[2], and a new node at points[3] bridges to run 2,
					// which is also moved to points[3]. RutCnt_ElBetweenNode is then applied with
					// the rebuilt prm2 edge.
					prm1.edgeNode.Movement.Set( points[2] );
					prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					TrimNode( prm1.edgeNode );
					RutCnt_SetBendrackPath( RutCnt_Types.None, info, prm1.edgeNode );

					node = CreateNode( prm1.edgeNode, points[3] );
					prm2.edgeNode.Movement.Set( points[3] );
					prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					TrimNode( prm2.edgeNode );
					prm2.edgeNode = ConnectContainerToNode( node, points[3], prm2.edgeNode, points[3] );

					RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, node );
					RutCnt_ElBetweenNode( RutCnt_Types.None, info, prm1, prm2.edgeNode, prm1.edgeNode, prm1.routeNode );
				}
				else
				{
					prm1.edgeNode.Movement.Set( points[2] );
					prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					TrimNode( prm1.edgeNode );
					// Builds a two-node chain from points[2] to points[3] to points[1].
					// prm1.edgeNode ends on the last node, which joins run 2 at points[1].
					ContainerNode p3 = CreateNode( prm1.edgeNode, points[3] );
					prm1.edgeNode = p3;
					ContainerNode r2 = CreateNode( p3, points[1] );
					prm1.edgeNode = r2;
					node = ConnectContainerToNode( r2, points[1], prm2.edgeNode, points[1] );
				}
			}

			// 矩形配路作成( パターン２　Ｓ曲げ付き Ａ＝１５０ )
			else
			if( info.Type == "Type2" )
			{
				// 配路が直交関係にある場合以外は作成しない
				Line lineP1 = prm2.line;
				Line lineP2 = prm1.line;
				// The runs must be perpendicular within 3.0 degrees, or nothing is built.
				if( !Calc.IsNearValue( 90.0, Point.Angle( lineP2.Vector, lineP1.Vector ), 3.0 ) )
				{
					return null;
				}

				Point p0;
				Point p4;
				// p0 is offset from points[2] along the straight vector of run 1 at points[0]. The
				// offset length equals the gap from points[2] to points[3]: a 200 gap moves p0 200
				// along that vector.
				double len = points[2].Distance( points[3] );
				p4 = RutCnt_GetStraightVector( points[0], prm1 ) * len;
				p0 = points[2] + p4;
				node = ConnectContainerToNode( prm1.edgeNode, p0, prm2.edgeNode, points[3] );
			}

			// 矩形配路作成( パターン３　短い方を  の字に曲げてＳ曲げ付き )
			else
			if( info.Type == "Type3" )
			{
				// 長い方に追加する移動量を求める
				double len = RutCnt_GetElbowDistance( false, 90.0, plane, prm2 );

				Point v = new Point();
				// When points[0] is nearer the line's end than its start, the shift goes against
				// the line vector and also includes the default S-curve length. Otherwise only the
				// elbow allowance is added, along the vector.
				if( points[0].Distance( prm1.line.S ) > points[0].Distance( prm1.line.E ) )
				{
					v = -prm1.line.Vector * ( DuctJoint.DefaultScurveLength + len );
				}
				else
				{
					v = prm1.line.Vector * len;
				}

				// 短い方の配路ノードを長い方の終点位置へ移動
				Point p2 = points[2] + v;
				prm1.edgeNode.Movement.Set( p2 );
				prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				TrimNode( prm1.edgeNode );

				prm2.edgeNode.Movement.Set( points[3] );
				prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				TrimNode( prm2.edgeNode );

				// 短い方の接続点を新規作成し、短い方を移動した終点と新規作成した配路接続点を結ぶ
				Point p3 = points[3] + v;
				ContainerNode r2 = CreateNode( prm2.edgeNode, p3 );
				prm2.edgeNode = r2;
				// The two ends are merged rather than connected. The merged node carries the "Ｓ管"
				// part path and a Length parameter equal to DuctJoint.DefaultScurveLength.
				node = RutCnt_UnionNode( prm1.edgeNode, r2 );
				node.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode, "Ｓ管" ) );
				prop.set_Double( "Length", DuctJoint.DefaultScurveLength );
				node.WorkDuctParameter = prop;
			}

			// 矩形配路作成( パターン４　等長Ｚ管 )
			else
			if( info.Type == "Type4" )
			{
				// p2 lies behind points[4] by the points[2] to points[3] distance, measured along
				// run 1's straight vector at points[2]. The new node from run 1 goes there.
				Point p = RutCnt_GetStraightVector( points[2], prm1 ) * points[2].Distance( points[3] );
				Point p2 = points[4] - p;
				RutCnt_SetBendrackPath( RutCnt_Types.None, info, prm1.edgeNode );
				node = CreateNode( prm1.edgeNode, p2 );

				RutCnt_SetBendrackPath( RutCnt_Types.None, info, node );
				RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, prm2.edgeNode );
				node = ConnectContainerToNode( node, p2, prm2.edgeNode, points[3] );
			}

			// 矩形配路作成( パターン５　垂直の Ｚ管 )
			else
			if( info.Type == "Type5" )
			{
				RutCnt_SetBendrackPath( RutCnt_Types.None, info, prm1.edgeNode );

				// An intermediate node at points[4] becomes run 1's end, and it is then joined to
				// run 2 at points[3].
				ContainerNode p3 = CreateNode( prm1.edgeNode, points[4] );
				prm1.edgeNode = p3;
				RutCnt_SetBendrackPath( RutCnt_Types.None, info, p3 );

				RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, prm2.edgeNode );
				node = ConnectContainerToNode( prm1.edgeNode, points[4], prm2.edgeNode, points[3] );
			}

			// 矩形配路作成( パターン６　エルボ管 )
			else
			if( info.Type == "Type6" )
			{
				Line lineP1 = new Line( points[2], points[0] );
				Line lineP2 = new Line( points[3], points[1] );
				// RutCnt_Get45AngleLength may rewrite both lines through ref. When it returns
				// false, nothing moves and the result stays null.
				if( RutCnt_Get45AngleLength( ref lineP1, ref lineP2 ) )
				{
					prm1.edgeNode.Movement.Set( lineP1.S );
					prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					TrimNode( prm1.edgeNode );
					// Each run's edge node is moved to its own start point. The connection is
					// made between lineP1.S and lineP2.S.
					prm2.edgeNode.Movement.Set( lineP2.S );
					prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					TrimNode( prm2.edgeNode );
					node = ConnectContainerToNode( prm1.edgeNode, lineP1.S, prm2.edgeNode, lineP2.S );
				}
			}

			// 矩形配路作成( パターン７　接続 )
			else
			if( info.Type == "Type7" )
			{
				// This branch follows the same sequence as the matching flexible branch in the
				// vertical-plane method, except that run 1 is first moved to points[2].
				if( info.GroupId == "Spiral.ShapeFlexibleDuct" )
				{
					prm1.edgeNode.Movement.Set( points[2] );
					prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					TrimNode( prm1.edgeNode );
					Point p1 = prm2.edgeNode.Movement.OrignPoint;
					ContainerNode root2 = CreateNode( prm1.edgeNode, p1 );
					prm1.edgeNode = root2;
					prm2.edgeNode = ConnectContainerToNode( root2, prm2.edgeNode );
					RutCnt_DeleteRutCntParameter( prm2 );
					node =  prm2.edgeNode;
					// 接続ノードを折れ調整
					BetweenNodeJunction( node, 180.0 );
				}
				else
				{
					prm1.edgeNode.Movement.Set( points[2] );
					prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					TrimNode( prm1.edgeNode );
					// Run 1 is moved to points[2] before the direct node-to-node join. Run 2 is
					// left where it is.
					node = ConnectContainerToNode( prm1.edgeNode, prm2.edgeNode );
				}
			}

			// 矩形配路作成( パターン８　等長エルボ付 )
			else
			if( info.Type == "Type8" )
			{
				// 配路間フレキシブルダクト系の連結
				node = RutCnt_ConnectShapeFlexible( plane, info, prm1, prm2, points, revBase );
				if( node != null )
				{
					// 接続ノードを折れ調整
					ContainerNode root = node;
					if( prm1.routeNode.Movement.IsShapeFlexible() == true )
					{
						root = prm1.routeNode.GetNodeToBranchingNodeOfOtherNodeSide( prm1.edgeNode );
					}
					if( prm2.routeNode.Movement.IsShapeFlexible() == true )
					{
						root = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide( prm2.edgeNode );
					}
					BetweenNodeJunction( root, 180.0 );
				}
				else
				{
					if( info.GroupId == "Spiral.ShapeFlexibleDuct" )
					{
						Point p1 = prm2.edgeNode.Movement.OrignPoint;
						ContainerNode root2 = CreateNode( prm1.edgeNode, p1 );
						prm1.edgeNode = root2;
						prm2.edgeNode = ConnectContainerToNode( root2, prm2.edgeNode );
						RutCnt_DeleteRutCntParameter( prm2 );
						node =  prm2.edgeNode;
						// 接続ノードを折れ調整
						BetweenNodeJunction( node, 180.0 );
					}
					else
					{
						node = ConnectContainerToNode( prm1.edgeNode, prm2.edgeNode );
						// 自在区間を継承
						prm2.edgeNode.PartsSubSetID = prm1.edgeNode.PartsSubSetID;
						// 接続ノードを折れ調整
						BetweenNodeJunction( prm2.edgeNode, 180.0 );
					}
				}
			}

			// 矩形配路作成( パターン９　エルボ付 )
			else
			if( info.Type == "Type9" )
			{
				prm1.edgeNode.Movement.Set( points[2] );
				prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				TrimNode( prm1.edgeNode );

				// ELBO.J三寸法対応では、通路寸法２倍を加算する
				double len = prm1.fEntity.get_ChainedItem( 1 ).Size.Value1 * 2;
				double p4 = DuctJoint.DefaultHopperLength + len;
				Point p = points[3] - points[1];
				Point p2 = p.UnitVector() * p4;
				Point p3 = points[1] + p2;
				// Creates two nodes in sequence, at p3 and then at points[1], so run 1 reaches
				// points[1] through the offset point.
				ContainerNode r2 = CreateNode( prm1.edgeNode, p3 );
				prm1.edgeNode = r2;
				ContainerNode r3 = CreateNode( r2, points[1] );
				prm1.edgeNode = r3;
				node = ConnectContainerToNode( r3, points[1], prm2.edgeNode, points[1] );
			}

			// 矩形配路作成( パターン10　エルボ付 )
			else
			if( info.Type == "Type10" )
			{
				// もう片方のダクトと重なっている場合は作成しない
				bool dpt = ( RutCnt_IsDuctRange( prm1.fEntity as Duct, prm2.line ) || RutCnt_IsDuctRange( prm2.fEntity as Duct, prm1.line ) );

				Point vec = RutCnt_GetStraightVector( points[2], prm1 ) * points[2].Distance( points[3] );
				// p1 is points[4] pulled back along run 1's straight vector by the points[2] to
				// points[3] distance. It is both the tested corner and the point passed to the
				// hopper helper.
				Point p1 = points[4] - vec;

				// ****これから接続しようとしている配路と反対側に位置するドンツキ部分と重なる時は作成しない
				Point v4 = points[2] - p1;
				Point v1 = v4.UnitVector();                        // 配路先端とドンツキ部分とのベクトル

				Point v5 = points[2] - points[4];
				Point v2 = v5.UnitVector();                        // 配路先端から湾曲開始点とのベクトル

				// A negative valvavan product means the corner point p1 lies behind the run tip
				// relative to points[4], which would overlap the dead end on the far side.
				int intProc = ( 0 <= Point.Valvavan( v2, v1 ) ) ? 1 : 0;  // 内積が０以上ならコンテナノードを作成する
				if( !dpt && intProc == 1 )
				{
					node = RutCnt_ConnectLHeightWithElbowHopper( plane, prm1, prm2, points, p1 );
				}
			}

			// 矩形配路作成( パターン11, 12　ギザホッパ )
			else
			if( info.Type == "Type11" || info.Type == "Type12" )
			{
				bool dpt = ( RutCnt_IsDuctRange( prm1.fEntity as Duct, prm2.line ) || RutCnt_IsDuctRange( prm2.fEntity as Duct, prm1.line ) );
				// Mirrors Type10 using run 2's straight vector at points[3] and points[5] as the
				// reference, with the same non-negative Point.Valvavan rule.
				Point vec = RutCnt_GetStraightVector( points[3], prm2 ) * points[2].Distance( points[3] );
				Point p1 = points[5] - vec;

				//**** これから接続しようとしている配路と反対側に位置するギザホッパ部分と重なる時は作成しない
				Point v4 = points[3] - p1;
				Point v1 = v4.UnitVector();                        // 配路先端とギザホッパ部分とのベクトル

				Point v5 = points[3] - points[5];
				Point v2 = v5.UnitVector();                        // 配路先端からの指定点とのベクトル

				int intProc = ( 0 <= Point.Valvavan( v2, v1 ) ) ? 1 : 0;  // 内積が０以上ならコンテナノードを作成する
				if( !dpt && intProc == 1 )
				{
					// Type11 and Type12 share this helper. The last argument is true only for
					// Type12.
					node = RutCnt_ConnectLHeightWithHopper( plane, prm1, prm2, points, p1, ( info.Type == "Type12" ) );
				}
			}

			// 矩形配路作成( パターン13　滑らかホッパ )
			else
			if( info.Type == "Type13" )
			{
				// もう片方のダクトと重なっている場合は作成しない
				if( !RutCnt_IsDuctRange( prm1.fEntity as Duct, prm2.line ) && !RutCnt_IsDuctRange( prm2.fEntity as Duct, prm1.line ) )
				{
					// Type13 passes points[4] directly as the corner point instead of deriving
					// one.
					node = RutCnt_ConnectLHeightWithElbowHopper( plane, prm1, prm2, points, points[4] );
				}
			}

			// 矩形配路作成( パターン14, 15　滑らかホッパ )
			else
			if( info.Type == "Type14" || info.Type == "Type15" )
			{
				// もう片方のダクトと重なっている場合は作成しない
				if( !RutCnt_IsDuctRange( prm1.fEntity as Duct, prm2.line ) && !RutCnt_IsDuctRange( prm2.fEntity as Duct, prm1.line ) )
				{
					node = RutCnt_ConnectLHeightWithHopper( plane, prm1, prm2, points, points[5], ( info.Type == "Type15" ) );
				}
			}

			// 矩形配路作成( パターン16　滑らかホッパ )
			else
			if( info.Type == "Type16" )
			{
				// もう片方のダクトと重なっている場合のみ作成する
				if( RutCnt_IsDuctRange( prm1.fEntity as Duct, prm2.line ) || RutCnt_IsDuctRange( prm2.fEntity as Duct, prm1.line ) )
				{
					// Type16 to Type18 are the reverse of Type13 to Type15: they build only when
					// the runs overlap, and they use the vertical-plane hopper helpers.
					node = RutCnt_ConnectLPlaneWithElbowHopper( plane, prm1, prm2, points );
				}
			}

			// 矩形配路作成( パターン17, 18　滑らかホッパ )
			else
			if( info.Type == "Type17" || info.Type == "Type18" )
			{
				// もう片方のダクトと重なっている場合のみ作成する
				if( RutCnt_IsDuctRange( prm1.fEntity as Duct, prm2.line ) || RutCnt_IsDuctRange( prm2.fEntity as Duct, prm1.line ) )
				{
					node = RutCnt_ConnectLPlaneWithHopper( plane, prm1, prm2, points, ( info.Type == "Type18" ) );
				}
			}

			return node;
		}

		/// <summary>
		/// 配路の指定点が、Ｔ字に矩形位置となるダクト組みを作成する
		/// </summary>
		/// <param name="plane">鉛直面</param>
		/// <param name="info">配路接続情報</param>
		/// <param name="prm1">対象配路親情報１</param>
		/// <param name="prm2">対象配路親情報２</param>
		/// <param name="points">指定点配列</param>
		/// <param name="revBase">連続ダクトセットの反転指示</param>
		/// <returns>接続したコンテナノード</returns>
		private ContainerNode RutCnt_ConnectTPlane( Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase )
		{
			// Only run 1's edge is checked for being free. Run 2 may be a through route that is
			// divided or branched below.
			ContainerNode node = null;

			// 自身をコンテナに接続済みは作成しない
			ContainerNode pressNode = prm1.edgeNode;
			if( 2 <= pressNode.ParentNodeCount + pressNode.BranchNodeCount )
			{
				return null;
			}

			// 矩形配路作成( パターン１　直角(ドン付け) )
			if( info.Type == "Type1" )
			{
				prm1.edgeNode.Movement.Set( points[1] );
				prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				TrimNode( prm1.edgeNode );
				// Run 1's moved edge is attached as a branch of run 2's route node, and the route
				// node's flag is passed to its neighbours. The returned node is run 1's edge, not
				// a new node.
				prm2.routeNode.AddBranch( prm1.edgeNode );
				// 経路検討/ピン移動は付け根のノードで判定する
				prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
				node = prm1.edgeNode;
			}

			// 矩形配路作成( パターン２　Ｔ字付き垂直 )
			else
			if( info.Type == "Type2" )
			{
				prm1.edgeNode.Movement.Set( points[1] );
				prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				TrimNode( prm1.edgeNode );
				prm2.routeNode.AddBranch( prm1.edgeNode );
				// 経路検討/ピン移動は付け根のノードで判定する
				prm2.routeNode.SetRemakeFlag_AroundNode( prm2.routeNode.Flag );
				node = prm1.edgeNode;

				// ドン付け（スパイラル・フレキ系は角丸ホッパーを適用する）
				if( info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct" )
				{
					node.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode, "ドン付け(角丸ホッパー)" ) );
				}
				else
				{
					node.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode, "ドン付け(ホッパー)" ) );
				}
			}

			// 矩形配路作成( パターン３　Ｔ字付き斜め(45度) )
			else
			if( info.Type == "Type3" )
			{
				//----------長い方は途中（スライド）分岐させる
				prm2.edgeNode = DivideNode( prm2.routeNode, points[1] );

				// 配路間フレキシブルダクト系の連結
				node = RutCnt_ConnectShapeFlexible( plane, info, prm1, prm2, points, revBase );
				if( node == null )
				{
					// フレキ系での二方向直結しない系統は作成しない
					if( info.GroupId != "Duct.Spiral" && info.GroupId != "Duct.ShapeFlexibleDuct" )
					{
						prm1.edgeNode.Movement.Set( points[1] );
						prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode( prm1.edgeNode );
						node = ConnectContainerToNode( prm1.edgeNode, points[1], prm2.edgeNode, points[1] );
					}
					else
					{
						// For the two groups listed in the condition above, a node at points[0] is
						// created from the split node, and run 1 joins it there without being
						// moved.
						ContainerNode root = CreateNode( prm2.edgeNode, points[0] );
						prm2.edgeNode = root;
						node = ConnectContainerToNode( prm1.edgeNode, points[0], root, points[0] );
					}
				}
			}

			// 矩形配路作成( パターン４　Ｔ字付き２段(長さ自動) )
			else
			if( info.Type == "Type4" )
			{
				// 指定点から配路への垂線の足を、垂線の長さだけ配路方向へずらした点を求める
				Line line = new Line( points[1], points[4] );
				// v starts at the foot of the perpendicular from points[0] onto the
				// points[1]–points[4] line, then shifts along the line by the perpendicular
				// length. For example, a foot at (500,0,0) with a distance of 300 gives (800,0,0).
				double dist = line.Distance( points[0] );
				Point v = line.Project( points[0] );
				Point d = line.Vector * ( dist );
				v = v + d;

				// 接続元の配路にノードを作成する
				prm1.edgeNode = CreateNode( prm1.edgeNode, v );

				// П部の指定点により配路Ａを分岐させる
				ContainerNode root = DivideNode( prm2.routeNode, v );
				prm2.edgeNode = root;
				node = ConnectContainerToNode( prm1.edgeNode, v, root, v );
			}

			// 矩形配路作成( パターン５　Ｔ字付き２段(長さ指定) )
			else
			if( info.Type == "Type5" )
			{
				Line line = new Line( points[4], points[1] );
				// The search span runs from points[1] to a point twice the line length beyond it,
				// in the direction of the points[4]→points[1] vector.
				Point v = line.Vector * ( line.Length() * 2 );
				Point d = points[1] + v;
				ContainerNode divNode = RutCnt_FindNearEndNode( prm2.routeNode, points[1], d );
				// prm2.edgeNode is replaced even when the search returns null and nothing is
				// built.
				prm2.edgeNode = divNode;
				//　バック先がない場合は作成不可
				if( divNode != null && !divNode.Movement.IsRoute() )
				{
					//２つ以上配路が接続されている場合は、作成不可
					if( prm2.edgeNode.ParentNodeCount + prm2.edgeNode.BranchNodeCount <= 1 )
					{
						RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, prm1.edgeNode );
						RutCnt_SetBendrackPath( RutCnt_Types.Horizontal, info, prm2.edgeNode );
						node = ConnectContainerToNode( prm1.edgeNode, points[1], prm2.edgeNode, points[1] );
					}
				}
			}

			// 矩形配路作成( パターン６，７　ホッパー付き )
			else if( info.Type == "Type6" || info.Type == "Type7" )
			{
				//----------長い方は途中（スライド）分岐させる
				prm2.edgeNode = DivideNode( prm2.routeNode, points[1] );
				prm1.edgeNode.Movement.Set( points[1] );
				prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				TrimNode( prm1.edgeNode );
				node = ConnectContainerToNode( prm1.edgeNode, points[1], prm2.edgeNode, points[1] );

				string json;
				if( info.Type == "Type6" )
				{
					json = "二方分岐(T字)";
				}
				else
				{
					json = "T字分岐";
				}
				// The part path for the junction is looked up with the key chosen above: one for
				// Type6, the other for Type7.
				node.SetWorkPath( RutCnt_GetPartsPath( prm2.edgeNode, json ) );
			}

			return node;
		}
		#endregion
	}
}
