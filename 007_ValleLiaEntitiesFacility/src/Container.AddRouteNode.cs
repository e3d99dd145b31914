/*
 * Edits a graph of container nodes: it splits a route by inserting a new node, grows route
 * segments out to a chained item's port, and rebuilds route segments after a neighbouring node is
 * deleted. Nodes are linked through a parent side and indexed branch sides, changed with
 * AddBranch, InsertOfNodeSide and RemoveOfNodeSide, and a route node's geometry is the line held
 * by its Movement. New end nodes go at the line's S when they become the route's parent and at E
 * when they become a branch. AddRouteNodeToChainedItem feeds AddRouteNode, which calls
 * AddRouteNodeEdge and then AddRouteNodeEdgeNode to cap the new route. The Revise methods detach a
 * deleted neighbour and regrow a capped route from a port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Splits a route next to node: routenode[1] is node's neighbour and the last entry is the
		/// route whose line places the new node. The result is that new node, or null when node or
		/// routenode is null, routenode has fewer than two entries, or node creation fails.
		/// </summary>
		private ContainerNode BetweenNode( ContainerNode node, List<ContainerNode> routenode, List<ContainerNode> onlineroutenode, bool ductFlag )
		{
			if( node != null && routenode != null && routenode.Count >= 2 ) {
				// Captured before the graph is changed, then stamped onto the route node created
				// below.
				List<UInt32> workhideviewport_ids = GetHideViewportIDs( node );
				// The notch toward the neighbour is removed before the middle entries are dropped,
				// because routenode[1] changes once the list is trimmed.
				if( routenode.Count > 2 ) {
					RemoveNotch( node, routenode[1] );
				}
				// Collapses the path to its two ends, so [a, b, c, d] becomes [a, d]. From here
				// on, index 1 and Count - 1 name the same entry.
				if( routenode.Count > 2 ) {
					do {
						routenode.RemoveAt( 1 );
					} while( routenode.Count > 2 );
				}
				// The online path is optional and is trimmed the same way.
				if( onlineroutenode != null ) {
					if( onlineroutenode.Count > 2 ) {
						RemoveNotch( node, onlineroutenode[1] );
					}
					while( onlineroutenode.Count > 2 ) {
						onlineroutenode.RemoveAt( 1 );
					}
				}
				ContainerNode newnode;
				ContainerNode tempnode;

				// If the route is node's parent, the new node sits at the line's start S;
				// otherwise it sits at the end E.
				if( routenode[1].IsParent( node ) ) {
					Line line_1 = routenode[(routenode.Count - 1)].Movement.GetLine();
					newnode = CreateNode( routenode[(routenode.Count - 1)].PurposeID, routenode[(routenode.Count - 1)].PartsSubSetID, line_1.S );
				} else {
					Line line_1 = routenode[(routenode.Count - 1)].Movement.GetLine();
					newnode = CreateNode( routenode[(routenode.Count - 1)].PurposeID, routenode[(routenode.Count - 1)].PartsSubSetID, line_1.E );
				}
				if( newnode == null ) {
					GC.KeepAlive( this );
					return null;
				}
				// WorkID precedence: node.ID when the purposes match; else the route's own ID if
				// it is nonzero; else node.ID when there is no CommonAttribute. In the remaining
				// case the value CreateNode gave is kept.
				if( routenode[(routenode.Count - 1)].PurposeID == node.PurposeID ) {
					newnode.WorkID = node.ID;
				} else if( routenode[(routenode.Count - 1)].ID != 0 ) {
					newnode.WorkID = routenode[(routenode.Count - 1)].ID;
				} else if( CommonAttribute == null ) {
					newnode.WorkID = node.ID;
				}
				// Taken when the online neighbour is node's parent, or when node has no parent and
				// the online neighbour is its first branch.
				if( onlineroutenode != null && onlineroutenode.Count > 1 && ( node.IsParent( onlineroutenode[1] ) || ( node.Parent == null && object.ReferenceEquals( node.get_Node(0), onlineroutenode[1] ) ) ) ) {
					tempnode = CreateRouteNode( onlineroutenode[(onlineroutenode.Count - 1)] );
					if( tempnode == null ) {
						GC.KeepAlive( this );
						return null;
					}
					tempnode.SetWorkHideViewportIDs( workhideviewport_ids );
					// Two inserts on the online neighbour put tempnode next to node and then
					// newnode next to tempnode. The old route is then unlinked from node and hung
					// under newnode.
					onlineroutenode[1].InsertOfNodeSide( node, tempnode );
					onlineroutenode[1].InsertOfNodeSide( tempnode, newnode );

					node.RemoveOfNodeSide( routenode[1] );
					routenode[1].RemoveOfNodeSide( node );

					newnode.AddBranch( routenode[1] );
				} else {
					if( onlineroutenode != null && onlineroutenode.Count > 1 ) {
						// The copied route comes from the online path when one is given, and
						// otherwise from the route path.
						tempnode = CreateRouteNode( onlineroutenode[(routenode.Count - 1)] );
					} else {
						tempnode = CreateRouteNode( routenode[(routenode.Count - 1)] );
					}
					if( tempnode == null ) {
						GC.KeepAlive( this );
						return null;
					}
					tempnode.SetWorkHideViewportIDs( workhideviewport_ids );
					// The copied route's WorkID overrides the one chosen above when a
					// CommonAttribute exists or the copy carries a nonzero WorkID.
					if( CommonAttribute != null || tempnode.WorkID != 0 ) {
						newnode.WorkID = tempnode.WorkID;
					}

					// The route hangs as a branch of node, so newnode and tempnode are inserted on
					// node's own side of that branch.
					if( node.IsBranch( routenode[1] ) ) {
						node.InsertOfNodeSide( routenode[1], newnode );
						node.InsertOfNodeSide( newnode, tempnode );

						if( onlineroutenode != null && onlineroutenode.Count > 1 ) {
							if( node.IsBranch( onlineroutenode[1] ) ) {
								node.RemoveOfNodeSide( onlineroutenode[1] );
								onlineroutenode[1].RemoveOfNodeSide( node );
								newnode.AddBranch( onlineroutenode[1] );
							} else {
								node.RemoveOfNodeSide( onlineroutenode[1] );
								onlineroutenode[1].RemoveOfNodeSide( node );
								onlineroutenode[1].AddBranch( newnode );
							}
						}

						// Below, each other branch of node is checked; branches whose far route
						// overlaps the route being split are moved under newnode.
						ChainedItem downitem = GetChainedItem( routenode[(routenode.Count - 1)] );

						ChainedItem parentitem = null;
						int j = 0;
						// When node has no parent-side route, branch 0 stands in as the parent
						// reference. j starts at 1 so that branch is not checked against itself.
						ContainerNode tempn = node.GetRouteNodeOfParentSide();
						if( tempn == null ) {
							j = 1;
							tempn = node.GetRouteNodeOfBranchSide( 0 );
						}
						if( tempn != null ) {
							parentitem = GetChainedItem( tempn );
						}

						if( j < node.BranchNodeCount ) {
							do {
								List<ContainerNode> lst = node.get_Node(j).GetNodesToRouteNodeOfOtherNodeSide( node );
								// The walk must reach a route other than tempnode, which was just
								// inserted, and must have at least two entries.
								if( lst != null && lst.Count > 1 && !object.ReferenceEquals( lst[(lst.Count - 1)], tempnode ) ) {
									Point p = GetRouteNodePoint( lst[(lst.Count - 2)], lst[(lst.Count - 1)] );
									// Branches whose route already ends at node's origin, within
									// 0.02, are left in place.
									if( !p.IsNear( node.Movement.OrignPoint, 0.02 ) ) {
										ChainedItem upitem = GetChainedItem( lst[(lst.Count - 1)] );
										if( downitem != null && upitem != null ) {
											// A branch is moved only when its item does not
											// overlap the parent-side item. Node is flagged for a
											// point remake as soon as that test passes, even if no
											// move follows.
											if( parentitem == null || !IsLapOver( parentitem, upitem ) ) {
												node.FlagOr = ContainerNode.WorkFlag.RemakePoint;

												// Only branches whose item overlaps the split
												// route's item are detached, trimmed to two entries
												// and re-hung under newnode.
												if( IsLapOver( downitem, upitem ) ) {
													if( lst.Count > 2 ) {
														RemoveNotch( node, lst[1] );
													}
													if( lst.Count > 2 ) {
														do {
															lst.RemoveAt( 1 );
														} while( lst.Count > 2 );
													}
													node.RemoveOfNodeSide( lst[1] );
													lst[1].RemoveOfNodeSide( node );
													newnode.AddBranch( lst[1] );
													// Removing the branch shifts the later branches down
													// by one, so j is stepped back to revisit the same
													// index.
													--j;
												}
											}
										}
									}
								}
								++j;
							} while( j < node.BranchNodeCount );
						}
					} else {
						routenode[1].InsertOfNodeSide( node, tempnode );
						routenode[1].InsertOfNodeSide( tempnode, newnode );
						if( onlineroutenode != null && onlineroutenode.Count > 1 ) {
							node.RemoveOfNodeSide( onlineroutenode[1] );
							onlineroutenode[1].RemoveOfNodeSide( node );
							newnode.AddBranch( onlineroutenode[1] );
						}
					}

					// When node and newnode coincide, node is projected onto the other route's
					// line so that t1 and t2 do not give tempnode a zero-length line.
					Point t1 = node.Movement.OrignPoint;
					Point t2 = newnode.Movement.OrignPoint;
					if( t1.IsNear( t2 ) ) {
						ContainerNode rnode = GetRouteNode_OtherRouteNode( node, tempnode );
						if( rnode != null && rnode.Movement.IsRoute() ) {
							Line l = rnode.Movement.GetLine();
							t1 = l.Project( t1 );
							node.Movement.Set( t1 );
						}
					}
					// For ducts, t1 is projected onto the lines through t2 along the route's
					// YVector and Normal, and the farther result is kept. With t2 = (0,0,0), Y =
					// (0,1,0), Normal = (0,0,1) and t1 = (1,2,3), the projections are (0,2,0) with
					// length 2 and (0,0,3) with length 3, so t1 becomes (0,0,3).
					if( ductFlag ) {
						Point nyZ = routenode[(routenode.Count - 1)].Movement.YVector;
						Point tmpP1 = t2 + nyZ;
						Point ptY = Line.Project( t2, tmpP1, t1 );

						Point nDz = routenode[(routenode.Count - 1)].Movement.Normal;
						Point tmpP2 = t2 + nDz;
						Point DY = Line.Project( t2, tmpP2, t1 );

						Point kyori1 = ptY - t2;
						Point kyori2 = DY - t2;

						if( kyori1.Length() > kyori2.Length() ) t1 = ptY;
						else t1 = DY;

					} else if( ( tempnode.Parent != null ) && ( tempnode.get_Node(0) != null ) ) {
						t1 = tempnode.Parent.Movement.OrignPoint;
						t2 = tempnode.get_Node(0).Movement.OrignPoint;
					} else if( ( tempnode.get_Node(0) != null ) && ( tempnode.get_Node(1) != null ) ) {
						t1 = tempnode.get_Node(0).Movement.OrignPoint;
						t2 = tempnode.get_Node(1).Movement.OrignPoint;
					}

					// When an online path exists and t1 - t2 lies parallel to it in XY, node is
					// trimmed instead and tempnode keeps its copied geometry. A vertical online
					// route with a vertical t1 - t2 skips that test.
					bool setRoute = true;
					if( onlineroutenode != null && onlineroutenode.Count > 1 ) {
						Point yZ = Point.ZVector;
						Point onlineZ = onlineroutenode[(routenode.Count - 1)].Movement.Vector;
						bool vertical = false;
						if( onlineZ.IsParallel( yZ ) ) {
							Point z = Point.ZVector;
							Point zkan = t1 - t2;
							vertical = zkan.IsParallel( z );
						}
						if( !vertical ) {
							Point tkan = t1 - t2;
							Point vec = onlineroutenode[(routenode.Count - 1)].Movement.Vector;
							if( vec.IsParallelXY( tkan ) ) {
								TrimNode( node );
								setRoute = false;
							}
						}
					}

					// The route line runs from t1 to t2 using the split route's vector, and the
					// normal is then matched to that route.
					if( setRoute ) {
						Point t = routenode[(routenode.Count - 1)].Movement.Vector;
						tempnode.Movement.Set( t1, t2, t );
						AdjustRouteNormal( tempnode, routenode[(routenode.Count - 1)] );
					}
				}

				// newnode is trimmed and then takes the parts subset found for it, if the check
				// finds one.
				TrimNode( newnode );
				PartsSubSet pss = null;
				PartsSubSetCheck( newnode, ref pss );
				if( pss != null ) {
					newnode.PartsSubSetID = pss.ID;
				}

				GC.KeepAlive( this );
				return newnode;
			}

			GC.KeepAlive( this );
			return null;
		}
		/// <summary>
		/// Same as the list form with the duct handling off.
		/// </summary>
		private ContainerNode BetweenNode( ContainerNode node, List<ContainerNode> routenode, List<ContainerNode> onlineroutenode )
		{
			return BetweenNode( node, routenode, onlineroutenode, false );
		}
		/// <summary>
		/// Single-node form of the split. It does no path trimming, no branch regrouping and no
		/// parallel check. The new node takes node's purpose and subset and always node's ID as its
		/// WorkID.
		/// </summary>
		private ContainerNode BetweenNode( ContainerNode node, ContainerNode routenode, ContainerNode onlineroutenode, bool ductFlag )
		{
			if( node != null && routenode != null ) {
				List<UInt32> workhideviewport_ids = GetHideViewportIDs( node );

				ContainerNode newnode;
				if( routenode.IsParent( node ) ) {
					Line line_1 = routenode.Movement.GetLine();
					newnode = CreateNode( node.PurposeID, node.PartsSubSetID, line_1.S );
				} else {
					Line line_1 = routenode.Movement.GetLine();
					newnode = CreateNode( node.PurposeID, node.PartsSubSetID, line_1.E );
				}
				if( newnode == null ) {
					GC.KeepAlive( this );
					return null;
				}
				newnode.WorkID = node.ID;
				// Only a parent-side online neighbour takes this path; the list form also accepts
				// a first branch when node has no parent.
				if( onlineroutenode != null && node.IsParent( onlineroutenode ) ) {
					ContainerNode newnode2 = CreateRouteNode( onlineroutenode );
					if( newnode2 == null ) return null;
					newnode2.SetWorkHideViewportIDs( workhideviewport_ids );
					onlineroutenode.InsertOfNodeSide( node, newnode2 );
					onlineroutenode.InsertOfNodeSide( newnode2, newnode );

					node.RemoveOfNodeSide( routenode );
					routenode.RemoveOfNodeSide( node );

					newnode.AddBranch( routenode );
				} else {
					ContainerNode newnode2 = CreateRouteNode( routenode );
					if( newnode2 == null ) return null;
					newnode2.SetWorkHideViewportIDs( workhideviewport_ids );

					if( node.IsBranch( routenode ) ) {
						node.InsertOfNodeSide( routenode, newnode );
						node.InsertOfNodeSide( newnode, newnode2 );
						if( onlineroutenode != null ) {
							if( node.IsBranch( onlineroutenode ) ) {
								node.RemoveOfNodeSide( onlineroutenode );
								onlineroutenode.RemoveOfNodeSide( node );
								newnode.AddBranch( onlineroutenode );
							} else {
								node.RemoveOfNodeSide( onlineroutenode );
								onlineroutenode.RemoveOfNodeSide( node );
								onlineroutenode.AddBranch( newnode );
							}
						}
					} else {
						routenode.InsertOfNodeSide( node, newnode2 );
						routenode.InsertOfNodeSide( newnode2, newnode );
						if( onlineroutenode != null ) {
							node.RemoveOfNodeSide( onlineroutenode );
							onlineroutenode.RemoveOfNodeSide( node );
							newnode.AddBranch( onlineroutenode );
						}
					}

					// Same coincidence handling and endpoint choice as the list form, applied to
					// newnode2.
					Point t1 = node.Movement.OrignPoint;
					Point t2 = newnode.Movement.OrignPoint;
					if( t1.IsNear( t2 ) ) {
						ContainerNode rnode = GetRouteNode_OtherRouteNode( node, newnode2 );
						if( rnode != null && rnode.Movement.IsRoute() ) {
							Line l = rnode.Movement.GetLine();
							t1 = l.Project( t1 );
							node.Movement.Set( t1 );
						}
					}

					if( ductFlag ) {
						Point nyZ = routenode.Movement.YVector;
						Point tmpP1 = t2 + nyZ;
						Point ptY = Line.Project( t2, tmpP1, t1 );

						Point nDz = routenode.Movement.Normal;
						Point tmpP2 = t2 + nDz;
						Point DY = Line.Project( t2, tmpP2, t1 );

						Point kyori1 = ptY - t2;
						Point kyori2 = DY - t2;

						if( kyori1.Length() > kyori2.Length() ) t1 = ptY;
						else t1 = DY;

					} else if( ( newnode2.Parent != null ) && ( newnode2.get_Node(0) != null ) ) {
						t1 = newnode2.Parent.Movement.OrignPoint;
						t2 = newnode2.get_Node(0).Movement.OrignPoint;
					} else if( ( newnode2.get_Node(0) != null ) && ( newnode2.get_Node(1) != null ) ) {
						t1 = newnode2.get_Node(0).Movement.OrignPoint;
						t2 = newnode2.get_Node(1).Movement.OrignPoint;
					}
					Point t = routenode.Movement.Vector;
					newnode2.Movement.Set( t1, t2, t );
					AdjustRouteNormal( newnode2, routenode );
				}
				return newnode;
			}
			return null;
		}
		/// <summary>
		/// Same as the single-node form with the duct handling off.
		/// </summary>
		private ContainerNode BetweenNode( ContainerNode node, ContainerNode routenode, ContainerNode onlineroutenode )
		{
			return BetweenNode( node, routenode, onlineroutenode, false );
		}
		/// <summary>
		/// Creates a route between nodePoint and edgePoint plus an end node. The returned list
		/// holds the route first, followed by the end node when one is made.
		/// </summary>
		List<ContainerNode> AddRouteNode( ContainerNode node, Point nodePoint, Point edgePoint, ChainedItem item, string nodeShapeType )
		{
			List<ContainerNode> lst = new List<ContainerNode>();
			ContainerNode routenode;
			// A parentless node gets the route as its parent, running from edgePoint to nodePoint
			// with the item vector reversed. Otherwise the route becomes a branch running from
			// nodePoint to edgePoint.
			if( node.Parent == null ) {

				Point vec = -item.Vector;
				routenode = CreateRouteNode( node.PurposeID, node.PartsSubSetID, edgePoint, nodePoint, vec, nodeShapeType );
				lst.Add( routenode );
				routenode.AddBranch( node );
			} else {
				routenode = CreateRouteNode( node.PurposeID, node.PartsSubSetID, nodePoint, edgePoint, item.Vector, nodeShapeType );
				lst.Add( routenode );
				node.AddBranch( routenode );
			}
			Size itemSize = item.Size;
			// A rectangular duct item lying near the XY plane hands its normal to the route as the
			// upper normal.
			if( ( itemSize != null ) && itemSize.IsRectDuctType() && item.Vector.IsNearXY() ) lst[0].Movement.UpperNormal = item.Normal;
			Size itemCopySize;
			// The route's work size is a separate copy of the item's size.
			itemCopySize = new Size();
			itemCopySize.Copy( item.Size );
			lst[0].SetWorkSize( itemCopySize );
			lst.AddRange( AddRouteNodeEdge( lst[0] ) );

			GC.KeepAlive( this );
			return lst;

		}
		/// <summary>
		/// Acts only on an item flagged ConnectEnd. The route runs from node's origin projected
		/// onto the item to the item's point. Otherwise it returns null.
		/// </summary>
		List<ContainerNode> AddRouteNodeToChainedItem( ContainerNode node, FacilityEntity fent, short no, string nodeShapeType )
		{
			ChainedItem item = fent.GetChainedItem( no );
			if( item != null && item.ConnectEnd ) {
				Point np = node.Movement.OrignPoint;
				Point itemPoint = item.Project( np );

				GC.KeepAlive( this );
				return AddRouteNode( node, itemPoint, item.Point, item, nodeShapeType );
			}

			GC.KeepAlive( this );
			return null;
		}
		List<ContainerNode> AddRouteNodeToChainedItem( ContainerNode node, FacilityEntity fent, short no )
		{
			// The shape string becomes "S(F)" instead of "S(T)" when node's parts subset reports a
			// flexible shape.
			string shapeType = "S(T)";
			PartsSubSet pss = FindPartsSubSet( node.PartsSubSetID );
			if( pss != null && pss.IsShapeFlexible() ) {
				shapeType = "S(F)";
			}

			GC.KeepAlive( this );
			return AddRouteNodeToChainedItem( node, fent, no, shapeType );
		}
		/// <summary>
		/// Returns null when routenode is not a route, and an empty list when no end node could be
		/// added.
		/// </summary>
		List<ContainerNode> AddRouteNodeEdge( ContainerNode routenode )
		{
			if( routenode != null && routenode.Movement.IsRoute() ) {
				List<ContainerNode> lst = new List<ContainerNode>();
				ContainerNode newnode = AddRouteNodeEdgeNode( routenode );
				if( newnode != null ) {
					lst.Add( newnode );
				}

				GC.KeepAlive( this );
				return lst;
			}

			GC.KeepAlive( this );
			return null;
		}
		ContainerNode AddRouteNodeEdgeNode( ContainerNode routenode )
		{
			if( routenode != null && routenode.Movement.IsRoute() ) {
				ContainerNode newnode;
				Point point;
				// A route with no parent gets a new parent at its line start S. A route with a
				// parent but no first branch gets a new branch at its end E. A route already
				// bounded on both sides gets nothing, and null is returned.
				if( routenode.Parent == null ) {
					Line line = routenode.Movement.GetLine();
					point = line.S;
					newnode = CreateNode( routenode.PurposeID, routenode.PartsSubSetID, point );
					newnode.AddBranch( routenode );

					GC.KeepAlive( this );
					return newnode;
				} else {
					if( routenode[0] == null ) {
						Line line = routenode.Movement.GetLine();
						point = line.E;
						newnode = CreateNode( routenode.PurposeID, routenode.PartsSubSetID, point );
						routenode.AddBranch( newnode );

						GC.KeepAlive( this );
						return newnode;
					}
				}
			}

			GC.KeepAlive( this );
			return null;
		}
		/// <summary>
		/// Rebuilds the open end of a route after deletenode, its parent or its first branch, is
		/// removed. The list holds the new end node, or is empty when deletenode is neither.
		/// </summary>
		List<ContainerNode> ReviseRouteNodeEdge( ContainerNode routenode, ContainerNode deletenode )
		{
			if( routenode != null && routenode.Movement.IsRoute() && deletenode != null ) {
				List<ContainerNode> lst = new List<ContainerNode>();
				FacilityEntity comp = FindFacilityEntity( routenode );
				if( object.ReferenceEquals( routenode.Parent, deletenode ) ) {
					routenode.RemoveOfNodeSide( deletenode, false );
					deletenode.RemoveOfNodeSide( routenode );
					Line line2 = routenode.Movement.GetLine();
					Point point = line2.S;
					// With a component, the end moves to chained item 1's point and is pushed out
					// along the item vector until its distance from the far line end is at least
					// the child's minimum bend length. For example, a length of 0.3 against a
					// distance of 0.1 moves the point 0.2 along the vector.
					if( comp != null ) {
						ChainedItem item = comp.ChainedItems[1];
						if( item != null ) {
							point = item.Point;
							comp.SetConnectEnd( 1, true );

							FacilityEntity chiled_comp = FindFacilityEntity( routenode[0] );
							Double childLength = GetMinBendLength( chiled_comp );

							Line line1 = routenode.Movement.GetLine();
							Double pointLength = line1.E.Distance( point );

							if( childLength > pointLength ) {
								Point v = item.Vector * ( childLength - pointLength );
								point += v;
							}
						}
					}

					ContainerNode newnode = CreateNode( routenode.PurposeID, routenode.PartsSubSetID, point );
					newnode.AddBranch( routenode );
					lst.Add( newnode );
					TrimNode( newnode );
				} else if( object.ReferenceEquals( routenode[0], deletenode ) ) {
					routenode.RemoveOfNodeSide( deletenode );
					deletenode.RemoveOfNodeSide( routenode );
					Line line2 = routenode.Movement.GetLine();
					Point point = line2.E;

					if( comp != null ) {
						ChainedItem item = comp.ChainedItems[2];
						if( item != null ) {
							point = item.Point;
							comp.SetConnectEnd( 2, true );

							FacilityEntity partent_comp = FindFacilityEntity( routenode.Parent );
							Double childLength = GetMinBendLength( partent_comp );

							Line line1 = routenode.Movement.GetLine();

							Double pointLength = line1.S.Distance( point );

							if( childLength > pointLength ) {
								Point v = item.Vector * ( childLength - pointLength );
								point += v;
							}
						}
					}

					ContainerNode newnode = CreateNode( routenode.PurposeID, routenode.PartsSubSetID, point );
					routenode.AddBranch( newnode );
					lst.Add( newnode );
					TrimNode( newnode );
				}
				return lst;
			}

			GC.KeepAlive( this );
			return null;
		}
		/// <summary>
		/// Regrows a route on a pipe bend after one of its routes is deleted. It returns null for a
		/// route node or a non-bend entity, and an empty list when the deleted route is neither
		/// parent nor first branch.
		/// </summary>
		List<ContainerNode> ReviseBendNodeEdge( ContainerNode node, ContainerNode deleteroutenode )
		{
			if( node != null && !node.Movement.IsRoute() && deleteroutenode != null ) {
				List<ContainerNode> lst = new List<ContainerNode>();
				FacilityEntity fent = FindFacilityEntity( node );
				if( fent != null && fent.IsPipeBend() ) {
					double minbend = GetMinBendLength( fent );
					if( object.ReferenceEquals( node.Parent, deleteroutenode ) ) {
						// The port number must be read before the link is removed, since it is
						// looked up through that link.
						int portno = node.GetPortNo( deleteroutenode );
						node.RemoveOfNodeSide( deleteroutenode );
						deleteroutenode.RemoveOfNodeSide( node );

						ChainedItem item = fent.GetChainedItem( (short)portno );
						if( item != null ) {
							Point ap = new Point( 0.0, 0.0, 0.0 );
							double itemLength = item.Length;
							// The route's far point is item.Point, pushed out by any shortfall of
							// the item length against the minimum bend length, so that segment is
							// never shorter than minbend.
							if( minbend > itemLength ) {
								ap = item.Vector * ( minbend - itemLength );
							}
							Point v = -item.Vector;
							Point orignpoint = node.Movement.OrignPoint;
							Point apPoint;
							apPoint = item.Point + ap;
							// The deleted route's shape type is reused. Because the route becomes
							// node's parent, it runs toward node with the vector reversed.
							ContainerNode newnode = CreateRouteNode( node.PurposeID, node.PartsSubSetID, apPoint, orignpoint, v, deleteroutenode.ShapeType );
							// A fresh stack replaces any work sizes, holding one copy of the
							// port's size.
							newnode.WorkSize = new System.Collections.Generic.Stack<Size>();
							Size s;
							s = new Size();
							s.Copy( item.Size );
							newnode.WorkSize.Push( s );
							newnode.WorkID = node.ID;
							newnode.AddBranch( node );
							lst.Add( newnode );
							lst.AddRange( AddRouteNodeEdge( newnode ) );
						}

						GC.KeepAlive( this );
						return lst;
					} else if( object.ReferenceEquals( node.get_Node(0), deleteroutenode ) ) {
						int portno = node.GetPortNo( deleteroutenode );
						node.RemoveOfNodeSide( deleteroutenode );
						deleteroutenode.RemoveOfNodeSide( node );

						ChainedItem item = fent.GetChainedItem( (short)portno );
						if( item != null ) {
							Point ap = new Point( 0.0, 0.0, 0.0 );
							double itemLength = item.Length;
							if( minbend > itemLength ) {
								ap = item.Vector * ( minbend - itemLength );
							}
							Point apPoint;
							apPoint = item.Point + ap;
							Point orignpoint = node.Movement.OrignPoint;
							// The branch case runs from node's origin out to the pushed point
							// along the item vector and, unlike the parent case, leaves WorkID as
							// created.
							ContainerNode newnode = CreateRouteNode( node.PurposeID, node.PartsSubSetID, orignpoint, apPoint, item.Vector, deleteroutenode.ShapeType );
							newnode.WorkSize = new System.Collections.Generic.Stack<Size>();
							Size s;
							s = new Size();
							s.Copy( item.Size );
							newnode.WorkSize.Push( s );
							node.AddBranch( newnode );
							lst.Add( newnode );
							lst.AddRange( AddRouteNodeEdge( newnode ) );
						}

						GC.KeepAlive( this );
						return lst;
					}
					return lst;
				}

				GC.KeepAlive( this );
				return null;
			}

			GC.KeepAlive( this );
			return null;
		}
		/// <summary>
		/// Regrows a route only on port 2 of a wedge node. It returns an empty list for any other
		/// port or a missing entity, and null when the inputs do not qualify.
		/// </summary>
		List<ContainerNode> ReviseWedgeNodeEdge( ContainerNode node, ContainerNode deleteroutenode )
		{
			if( node != null && node.Movement.IsWedge() && deleteroutenode != null ) {
				List<ContainerNode> lst = new List<ContainerNode>();
				FacilityEntity fent = FindFacilityEntity( node );
				if( fent != null && node.GetPortNo( deleteroutenode ) == 2 ) {
					node.RemoveOfNodeSide( deleteroutenode );
					deleteroutenode.RemoveOfNodeSide( node );
					ChainedItem item = fent.GetChainedItem( 2 );
					if( item != null ) {
						string shapeType = "S(T)";
						PartsSubSet pss = FindPartsSubSet( node.PartsSubSetID );
						if( pss != null && pss.IsShapeFlexible() ) {
							shapeType = "S(F)";
						}
						ContainerNode newnode;
						// A parentless wedge gets the route as its parent with the item vector
						// reversed; otherwise the route becomes its branch.
						if( node.Parent == null ) {
							Point v = -item.Vector;
							Point orignpoint = node.Movement.OrignPoint;
							newnode = CreateRouteNode( node.PurposeID, node.PartsSubSetID, item.Point, orignpoint, v, shapeType );
							newnode.AddBranch( node );
						} else {
							Point orignpoint = node.Movement.OrignPoint;
							newnode = CreateRouteNode( node.PurposeID, node.PartsSubSetID, orignpoint, item.Point, item.Vector, shapeType );
							node.AddBranch( newnode );
						}
						Size itemSize;
						itemSize = new Size();
						itemSize.Copy( item.Size );
						Size sz = item.Size;
						// For rectangular ducts: a near-horizontal item passes its normal as the
						// upper normal. Otherwise, when the route's Y vector is parallel to the
						// item normal, width and height are swapped on the copied size to match
						// the route's orientation.
						if( ( sz != null ) && sz.IsRectDuctType() ) {
							if( item.Vector.IsNearXY() ) {
								newnode.Movement.UpperNormal = item.Normal;
							} else {
								Point ny = newnode.Movement.YVector;
								if( ny.IsParallel( item.Normal ) ) {
									itemSize.SwapWHSize();
								}
							}
						}
						newnode.WorkSize = new System.Collections.Generic.Stack<Size>();
						newnode.WorkSize.Push( itemSize );
						lst.Add( newnode );
						lst.AddRange( AddRouteNodeEdge( newnode ) );
					}
					GC.KeepAlive( this );
					return lst;
				}

				GC.KeepAlive( this );
				return lst;
			}

			GC.KeepAlive( this );
			return null;
		}

	}
}
