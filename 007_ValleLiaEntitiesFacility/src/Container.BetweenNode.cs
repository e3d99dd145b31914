/*
 * Inserts new route nodes between a reference node and a chain of other nodes by splitting an
 * existing route node, and repositions the neighbouring nodes around the split. The five-argument
 * BetweenNode works out a divide point on the reference item and, when there is an other item, an
 * add point on that item. It then calls DivideNode once or twice, corrects the edge directions on
 * each side of the new nodes, and repeats the bend set-back and joint creation until the two sides
 * settle. The four-argument overload only reads the shape flag from the last node and passes it
 * on. The list overload splits the last node of nodelist, moves the nearby node by moveVector, may
 * insert and rotate a second node, then creates joints, optionally centres them and sets the node
 * back. Every step changes the shared node graph through MoveNode, EdgeMove, TrimNode and the
 * joint calls, so the order of these calls matters.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility {
  /// <summary>
  /// ダクト経路を表すコンテナのクラスです。
  /// </summary>
  public partial class Container : SystemEntity, IMove, IFireCompartmentRoute {

    /// <summary>
    /// 指定されたノードとアイテムの間で、分岐ノードが作成されるまで、線形経路、ノードを伸長します。<br/>
    /// kijunNode：基準ノード、kijunItem：基準アイテム、otherlist：間のノードのリスト、otherItem：間の中間地点のアイテム<br/>
    /// 返却値：新規分岐ノードを返却します。
    /// </summary>
    /// <returns>BranchNode</returns>
    ContainerNode BetweenNode( ContainerNode kijunNode, ChainedItem kijuIitem, List<ContainerNode> otherlist, ChainedItem otherItem, Boolean shapeFlexibleRoute ) {
      // Everything below depends on this guard: otherlist needs at least two nodes, and the
      // reference item and its size must be present; otherwise the method falls through to the
      // final null. otherlist[0] is the node that gets snapped to otherItem, and the last element
      // is the node that DivideNode splits.
      if ( otherlist != null && otherlist.Count >= 2 && kijuIitem != null && kijuIitem.Size != null && kijunNode != null ) {
        // This is the index of the second-to-last element; with three nodes it is 1.
        Int32 otherNodeCount = otherlist.Count - 2;
        // Read before any node is split or moved, so it describes the original topology. The final
        // return uses it to choose between addNode and dividedNode.
        Boolean oldSideBranch = otherlist[ otherlist.Count - 1 ].IsBranchSide( otherlist[ otherNodeCount ] );
        Point pos = otherlist[ 0 ].Movement.OrignPoint;
        if ( otherItem != null ) {
          pos = otherItem.Point;
        }
        // The candidate split point on the reference item for pos. If it coincides with pos there
        // is nothing to extend, and null is returned before any node has moved.
        Point dividePoint = kijuIitem.GetDividePoint( pos, 0 );
        if ( dividePoint.IsNear( pos ) ) {
          GC.KeepAlive( this );
          return null;
        }
        // Stays true unless a flexible-shape branch below computes explicit corner points. It
        // gates the set-back loop near the end.
        Boolean flagDelta = true;
        // Taken before RouteEdgeMove changes anything, so the Move-command projections further
        // down use the line of the last node as it was on entry.
        Line existingLine = otherlist[ otherlist.Count - 1 ].Movement.GetLine();
        Point kijunPoint = kijuIitem.Point;
        // A reference node that can change parts is snapped onto the reference item's line. Its
        // origin is projected, the node moves only when the projection differs, and kijunPoint
        // becomes that projection.
        if ( kijunNode.Movement.CanChangeParts() ) {
          kijunPoint = kijuIitem.Project( kijunNode.Movement.OrignPoint );
          if( kijunPoint.IsNear( kijunNode.Movement.OrignPoint ) == false ) {
            kijunNode.Movement.Move( kijunPoint - kijunNode.Movement.OrignPoint );
          }
        }
        RouteEdgeMove( otherlist[ otherlist.Count - 1 ], kijunNode, kijunPoint );
        // Size fallback chain: reference size, then otherItem size, then GetSize of the last node,
        // then 1. This keeps the later offsets along item vectors from collapsing to zero; when
        // every source is near zero, points are stepped one unit.
        Double size = kijuIitem.Size.Value1;
        if( Calc.IsNearZero( size ) && otherItem != null && otherItem.Size != null ) {
          size = otherItem.Size.Value1;
        }
        if ( Calc.IsNearZero( size ) ) {
          Size osz = GetSize( otherlist[ otherlist.Count - 1 ], null );
          if ( osz != null ) {
             size = osz.Value1;
          }
        }
        if ( Calc.IsNearZero( size ) ) {
          size = 1;
        }
        // Stays the zero point when otherItem is null. That does no harm, because the second
        // DivideNode at addPoint runs only while otherItem is non-null.
        Point addPoint = new Point();
        // Does the same snapping as on the reference side, this time moving otherlist[0] onto the
        // other item's line.
        if ( otherItem != null ) {
          Point otherPoint = otherItem.Point;
          if ( otherlist[ 0 ].Movement.CanChangeParts() ) {
            otherPoint = otherItem.Project( otherlist[ 0 ].Movement.OrignPoint );
            if ( otherPoint.IsNear( otherlist[ 0 ].Movement.OrignPoint ) == false ) {
              otherlist[ 0 ].Movement.Move( otherPoint - otherlist[ 0 ].Movement.OrignPoint );
            }
          }
          RouteEdgeMove( otherlist[ otherlist.Count - 1 ], otherlist[ 0 ], otherPoint );
          // GetRouteCrossPoint fills dloot: E is used as the point on the reference line and S as
          // the point on the other item's line.
          Line dloot = new Line();
          Point p11 = kijuIitem.Point + kijuIitem.Vector;
          Point p21 = otherItem.Point + otherItem.Vector;
          if ( GetRouteCrossPoint( otherItem.Point, p21, kijuIitem.Point, p11, ref dloot ) == true ) {
            if ( shapeFlexibleRoute ) {
              dividePoint = dloot.E;
              addPoint = dloot.S;
              // The cross segment is used only when both of its ends lie away from the item points
              // and both lie forward along their item vectors, as checked by ComponentsOfVector
              // being zero or more.
              if ( dividePoint.IsNear( kijuIitem.Point ) == false && addPoint.IsNear( otherItem.Point ) == false ) {
                if ( otherItem.Vector.ComponentsOfVector( addPoint - otherItem.Point ) >= 0 && kijuIitem.Vector.ComponentsOfVector( dividePoint - kijuIitem.Point ) >= 0 ) {
                  // When E and S coincide the two lines meet in one point, so a single node is
                  // enough. Clearing otherItem skips the second DivideNode.
                  if ( dloot.E.IsNear( dloot.S ) ) {
                    otherItem = null;
                  }
                  else {
                    // Each point starts one size out from its item. The point that is farther from
                    // its cross end gets one more size step, clamped to the cross end, and the
                    // other point takes its cross end. Example: size 100, reference item at the
                    // origin along +X, E at x=500, other gap 200: dividePoint is 400 from E, so it
                    // moves to x=200 and is not clamped because 500 > 200.
                    dividePoint = kijuIitem.Point + kijuIitem.Vector * size;
                    addPoint = otherItem.Point + otherItem.Vector * size;
                    Boolean dividePointFarther = dividePoint.Distance( dloot.E ) > addPoint.Distance( dloot.S );
                    if ( dividePointFarther ) {
                      dividePoint += kijuIitem.Vector * size;
                      if ( kijuIitem.Point.Distance( dloot.E ) < kijuIitem.Point.Distance( dividePoint ) ) {
                        dividePoint = dloot.E;
                      }
                      addPoint = dloot.S;
                    }
                    else {
                      dividePoint = dloot.E;
                      addPoint += otherItem.Vector * size;
                      if ( otherItem.Point.Distance( dloot.S ) < otherItem.Point.Distance( addPoint ) ) {
                        addPoint = dloot.S;
                      }
                    }
                  }
                }
                else {
                  // A cross end lies behind one of the items, so both points are simply placed one
                  // size out along their vectors.
                  dividePoint = kijuIitem.Point + kijuIitem.Vector * size;
                  addPoint = otherItem.Point + otherItem.Vector * size;
                }
              }
              else {
                // The cross segment starts at an item point. Both points go one size out, and when
                // otherlist[0] has exactly one connection and ID 0, otherItem is cleared so only
                // one node is created.
                dividePoint = kijuIitem.Point + kijuIitem.Vector * size;
                addPoint = otherItem.Point + otherItem.Vector * size;
                ContainerNode otheritemNode = otherlist[ 0 ];
                if ( otheritemNode.ParentNodeCount + otheritemNode.BranchNodeCount == 1 && otherlist[ 0 ].ID == 0 ) {
                  otherItem = null;
                }
              }
            }
            else {
              // Without the flexible shape the cross segment ends are used directly as the two
              // split points.
              dividePoint = dloot.E;
              addPoint = dloot.S;
              if ( dividePoint.IsNear( kijuIitem.Point ) == false && addPoint.IsNear( otherItem.Point ) == false ) {
                if ( otherItem.Vector.ComponentsOfVector( addPoint - otherItem.Point ) >= 0 && kijuIitem.Vector.ComponentsOfVector( dividePoint - kijuIitem.Point ) >= 0 ) {
                  // The lines meet in one point. For an otherlist[0] with a single connection and
                  // ID 0, the divide point is recomputed from the other item's point, and
                  // otherItem is cleared in either case.
                  if ( dloot.E.IsNear( dloot.S ) ) {
                    ContainerNode otheritemNode = otherlist[ 0 ];
                    if ( otheritemNode.ParentNodeCount + otheritemNode.BranchNodeCount == 1 && otherlist[ 0 ].ID == 0 ) {
                      dividePoint = kijuIitem.GetDividePoint( otherItem.Point, 0 );
                    }
                    otherItem = null;
                  }
                }
                else {
                  // A cross end lies behind an item, so the two item points themselves become the
                  // split points.
                  dividePoint = kijuIitem.Point;
                  addPoint = otherItem.Point;
                }
              }
              else {
                dividePoint = kijuIitem.Point;
                addPoint = otherItem.Point;
                ContainerNode otheritemNode = otherlist[ 0 ];
                if ( otheritemNode.ParentNodeCount + otheritemNode.BranchNodeCount == 1 && otherlist[ 0 ].ID == 0 ) {
                  dividePoint = kijuIitem.GetDividePoint( otherItem.Point, 0 );
                  otherItem = null;
                }
              }
            }
          }
          else if( shapeFlexibleRoute ) {
            Boolean onExistingLine = false;
            // For the Move command both item points are projected onto the existing line. If each
            // projection lies in its item's direction, those projections are kept and the corner
            // calculation is skipped.
            if ( CommandName == "Move" ) {
              dividePoint = existingLine.Project( kijuIitem.Point );
              addPoint = existingLine.Project( otherItem.Point );
              onExistingLine = kijuIitem.Vector.IsSameDirection( dividePoint - kijuIitem.Point ) && otherItem.Vector.IsSameDirection( addPoint - otherItem.Point );
            }
            if ( onExistingLine == false ) {
              // 30 is added only for wedge nodes. Both offsets query GetNewHopeCollarLength with
              // the last node of otherlist and share hopeCollarCount through the ref argument.
              Double length = 30;
              Int32 hopeCollarCount = 0;
              if ( kijunNode.IsWedgeNode() == false ) {
                length = 0;
              }
              length = GetNewHopeCollarLength( otherlist[ otherlist.Count - 1 ], ref hopeCollarCount ) + length;
              Double len = 30;
              if ( otherlist[ 0 ].IsWedgeNode() == false ) {
                len = 0;
              }
              len = GetNewHopeCollarLength( otherlist[ otherlist.Count - 1 ], ref hopeCollarCount ) + len;
              // Both points are pushed out by collar length plus size. Example: a non-wedge
              // reference node with collar length 0 and size 200 puts dividePoint 200 along the
              // reference vector.
              dividePoint = kijuIitem.Point + kijuIitem.Vector * ( length + size );
              addPoint = otherItem.Point + otherItem.Vector * ( len + size );
              String settingKey = "StaticSettings.Facility.FlexRCornerRadiusMin";
              // The minimum bend scale is the FlexRCornerRadiusMin setting, defaulting to 1,
              // multiplied by size.
              Double opeSize = DrawingSettings.GetDouble( settingKey, 1 ) * size;
              // length1 is measured along the reference line from dividePoint to the foot of
              // addPoint; length2 is the perpendicular offset of addPoint from that line.
              Point intersectionPos = kijuIitem.Project( addPoint );
              Double length1 = intersectionPos.Distance( dividePoint );
              Double length2 = intersectionPos.Distance( addPoint );
              // There is room for the bend only if length1 exceeds opeSize and length2 exceeds
              // twice opeSize.
              if ( opeSize < length1 && opeSize * 2 < length2 ) {
                Double angle = kijuIitem.Vector.Angle( addPoint - dividePoint );
                // angle is in degrees, as the ToRadian call shows. For an acute angle both points
                // advance by the same amount: opeSize when length1 < length2, otherwise a quarter
                // of the gap divided by cos(angle). Example: gap 400 and angle 60 give 100 / 0.5 =
                // 200.
                if ( angle < 90 ) {
                  Double ang;
                  if ( length1 < length2 ) {
                    String settingKey2 = "StaticSettings.Facility.FlexRCornerRadiusMin";
                    ang = DrawingSettings.GetDouble( settingKey2, 1 ) * size;
                  }
                  else {
                    ang = addPoint.Distance( dividePoint ) / 4;
                    ang /= System.Math.Cos( ValleLia.Math.Angle.ToRadian( angle ) );
                  }
                  dividePoint += kijuIitem.Vector * ang;
                  addPoint += otherItem.Vector * ang;
                }
                else {
                  // At 90 degrees or more, dividePoint advances by opeSize and addPoint becomes
                  // its projection on the other line. Clearing flagDelta keeps the set-back loop
                  // from moving these corner points.
                  dividePoint += kijuIitem.Vector * opeSize;
                  addPoint = otherItem.Project( dividePoint );
                  flagDelta = false;
                }
              }
              else {
                // XY平面(Z = 0 )で90度の交差すると仮定θとして、下記のようにキャンセルされる
                Point cancelVector = new Point( 0, 0, 0 );
                // Builds a vector of length opeSize in the XY plane from whichever side is short.
                // Example: opeSize 100, length1 80 and length2 150 take this branch (150 < 160),
                // giving Y = 100 − 75 = 25 and X ≈ 96.8.
                if ( length2 < length1 * 2 ) {
                  cancelVector.Y = opeSize - length2 * 0.5;
                  cancelVector.X = System.Math.Sqrt( System.Math.Pow( opeSize, 2 ) - System.Math.Pow( cancelVector.Y, 2 ) );
                }
                else {
                  cancelVector.X = opeSize - length1;
                  cancelVector.Y = System.Math.Sqrt( System.Math.Pow( opeSize, 2 ) - System.Math.Pow( cancelVector.X, 2 ) );
                }
                // Continuing the example, crosstheta ≈ 75.5°, so deltaLength = tan(37.76°) × 100 ≈
                // 77.4, and addPoint ends up 2 × (100 − 77.4) ≈ 45.2 beyond dividePoint before it
                // is projected onto the other item.
                Double crosstheta = cancelVector.Angle( Point.YVector );
                Double deltaLength = System.Math.Tan( ValleLia.Math.Angle.ToRadian( crosstheta * 0.5 ) ) * opeSize;
                dividePoint += kijuIitem.Vector * deltaLength;
                addPoint = dividePoint + kijuIitem.Vector * ( ( opeSize - deltaLength ) * 2 );
                addPoint = otherItem.Project( addPoint );
                flagDelta = false;
              }
            }
          }
          else {
            // Non-flexible and no crossing: the split point is the other item's point mapped onto
            // the reference item. When that equals the other item's point, null is returned,
            // although the snapping moves above have already been applied.
            addPoint = kijuIitem.GetDividePoint( otherItem.Point, 0 );
            if ( addPoint.IsNear( otherItem.Point ) == false ) {
              dividePoint = kijuIitem.GetDividePoint( otherItem.Point, 0 );
              // Here dividePoint equals addPoint, so deltaPoint pulls both halfway back toward the
              // reference point. Example: reference at 0 and split at 10 give deltaPoint = 5 − 10
              // = −5, so dividePoint ends at 5.
              Point middlepoint = ( addPoint + dividePoint ) / 2;
              Point deltaPoint = ( kijuIitem.Point + addPoint ) / 2 - middlepoint;
              dividePoint += deltaPoint;
              addPoint += deltaPoint;
              addPoint = otherItem.GetDividePoint( addPoint, 0 );
            }
            else {
              GC.KeepAlive( this );
              return null;
            }
          }
        }
        // endnode is whatever GetNodeToBranchingNodeOfOtherNodeSide returns for otherlist[0] with
        // respect to otherlist[1]; the shortcut below applies only when it is a route node.
        ContainerNode endnode = otherlist[ 0 ].GetNodeToBranchingNodeOfOtherNodeSide( otherlist[ 1 ] );
        if ( endnode != null && endnode.Movement.IsRoute() ) {
            if ( endnode.PartsSubSetID == otherlist[ otherlist.Count - 1 ].PartsSubSetID ) {
              Point moveVector = dividePoint - otherlist[ 0 ].Movement.OrignPoint;
              // When moving otherlist[0] to dividePoint is parallel to endnode's vector, no split
              // is made. otherlist[0] itself is moved and returned, and a part-changeable
              // reference node is flagged for unconditional remake.
              if ( moveVector.IsNear() == false && moveVector.IsParallel( endnode.Movement.Vector ) ) {
                if ( kijunNode.Movement.CanChangeParts() ) {
                  kijunNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                }
                MoveNode( otherlist[ 0 ], moveVector );
                EdgeMove( otherlist[ 0 ] );
                ContainerNode otherNode1 = otherlist[ 0 ];
                GC.KeepAlive( this );
                return otherNode1;
              }
              // Applies to a single flexible node outside the Move command. dividePoint becomes
              // the projection of otherlist[0]'s origin when that lies within one size of the
              // reference point, and otherwise one size out.
              if ( otherItem == null && shapeFlexibleRoute && CommandName != "Move" ) {
                Point pos2 = otherlist[ 0 ].Movement.OrignPoint;
                Point endSidePos = kijuIitem.Project( pos2 );
                if ( kijuIitem.Point.Distance( endSidePos ) < size ) {
                  dividePoint = endSidePos;
                }
                else {
                  dividePoint = kijuIitem.Point + kijuIitem.Vector * size;
                }
              }
            }
          }
        ContainerNode addNode = null;
            // Splits the last node at dividePoint. The loop visits dividedNode's parent and then
            // its first branch, so it runs at most twice. It calls Movement.Set(true) where the
            // neighbour runs against the reference vector on the parent side or along it on the
            // branch side.
            ContainerNode dividedNode = DivideNode( otherlist[ otherlist.Count - 1 ], dividePoint );
            ContainerNode parentNode = dividedNode != null ? dividedNode.Parent : null;
        if ( parentNode != null ) {
          do {
            EdgeMove( parentNode, dividedNode, dividePoint );
            if ( parentNode.IsParent( kijunNode ) && parentNode.Movement.IsInversion( kijuIitem.Vector ) ) {
              parentNode.Movement.Set( true );
            }
            else if ( parentNode.IsBranch( kijunNode ) ) {
              Point newInverseVec = kijuIitem.Vector * -1;
              if ( parentNode.Movement.IsInversion( newInverseVec ) ) {
                parentNode.Movement.Set( true );
              }
            }
            if ( ReferenceEquals( parentNode, dividedNode.get_Branch( 0 ) ) ) {
              break;
            }
            parentNode = dividedNode.get_Branch( 0 );
          } while ( parentNode != null );
        }
        // The second split, at addPoint, targets the last node when otherlist[0] lies on its
        // branch or parent side. Otherwise it targets the node that GetRouteNode_OtherRouteNode
        // returns for dividedNode and that last node.
        if ( otherItem != null && dividedNode != null ) {
          ContainerNode otherDividedNode = otherlist[ otherlist.Count - 1 ];
          if ( otherlist[ 0 ].IsBranchOrParentSide( otherlist[ otherlist.Count - 1 ] ) == false ) {
            otherDividedNode = GetRouteNode_OtherRouteNode( dividedNode, otherlist[ otherlist.Count - 1 ] );
          }
          addNode = DivideNode( otherDividedNode, addPoint );
          // Repeats the direction fix of the first split, this time against otherlist[0] and the
          // other item's vector.
          ContainerNode parentNode1 = addNode.Parent;
          if ( parentNode1 != null ) {
            do {
              EdgeMove( parentNode1, addNode, addPoint );
              if ( parentNode1.IsParent( otherlist[ 0 ] ) && parentNode1.Movement.IsInversion( otherItem.Vector ) ) {
                parentNode1.Movement.Set( true );
              }
              else if ( parentNode1.IsBranch( otherlist[ 0 ] ) ) {
                Point newInverseVec = otherItem.Vector * -1;
                if ( parentNode1.Movement.IsInversion( newInverseVec ) ) {
                  parentNode1.Movement.Set( true );
                }
              }
              if ( ReferenceEquals( parentNode1, addNode.get_Branch( 0 ) ) ) {
                break;
              }
              parentNode1 = addNode.get_Branch( 0 );
            } while ( parentNode1 != null );
          }
        }
        if ( dividedNode != null ) {
          // Route points of the new nodes are replaced before the set-back loop, which reads their
          // origins.
          ReplaceRoutePoint( dividedNode );
          if ( addNode != null ) {
            ReplaceRoutePoint( addNode );
          }
          // funchaini is looked up once, on the first joint that is needed, and reused for every
          // later CreateJoint call in the loop.
          PartsSubSet funchaini = null;
          if ( flagDelta ) {
            Boolean restorePoint = false;
            Point oldPoint;
            // Each pass sets dividedNode back from the bend toward kijunNode and then handles the
            // opposite side, recreating joints. A failed set-back on the opposite side leaves with
            // restorePoint set. In the rigid case the loop ends once dividedNode no longer moves.
            for ( ; ; ) {
              Boolean dividedNodeSetBack = false;
              // Captured on every pass, so a restore returns dividedNode to where the failing pass
              // began.
              oldPoint = dividedNode.Movement.OrignPoint;
              if ( SetBackBendNode( dividedNode, kijunNode ) ) {
                EdgeMove( dividedNode );
                dividedNodeSetBack = true;
              }
              if ( addNode != null ) {
                if ( dividedNodeSetBack ) {
                  if ( funchaini == null ) {
                    funchaini = FindEntity( addNode.PartsSubSetID ) as PartsSubSet;
                  }
                  CreateJoint( addNode, funchaini, 0, null );
                }
                if ( SetBackBendNode( addNode, otherlist[ 0 ] ) == false ) {
                  restorePoint = true;
                  break;
                }
                EdgeMove( addNode );
              }
              else if ( otherlist[ 0 ].Movement.IsFlexible() ) {
                if ( dividedNodeSetBack ) {
                  if ( funchaini == null ) {
                    funchaini = FindEntity( otherlist[ 0 ].PartsSubSetID ) as PartsSubSet;
                  }
                  CreateJoint( otherlist[ 0 ], funchaini, 0, null );
                }
                if ( SetBackBendNode( otherlist[ 0 ], otherlist[ 0 ] ) == false ) {
                  restorePoint = true;
                  break;
                }
                EdgeMove( otherlist[ 0 ] );
              }
              else {
                // A rigid opposite node with one connection and ID 0 follows dividedNode by the
                // same displacement that this pass applied.
                ContainerNode otherOppositeNode = otherlist[ 0 ];
                if ( otherOppositeNode.ParentNodeCount + otherOppositeNode.BranchNodeCount == 1 && otherlist[ 0 ].ID == 0 ) {
                  Point moveVector2 = dividedNode.Movement.OrignPoint - oldPoint;
                  MoveNode( otherlist[ 0 ], moveVector2 );
                  EdgeMove( otherlist[ 0 ] );
                }
                if ( dividedNodeSetBack == false ) {
                  break;
                }
              }
              if ( funchaini == null ) {
                funchaini = FindEntity( dividedNode.PartsSubSetID ) as PartsSubSet;
              }
              CreateJoint( dividedNode, funchaini, 0, null );
            }
            // Moves dividedNode back by oldPoint minus its current origin, undoing only the last
            // pass.
            if ( restorePoint ) {
              Point oldOrignPoint = dividedNode.Movement.OrignPoint;
              Point deltaPoint = oldPoint - oldOrignPoint;
              MoveNode( dividedNode, deltaPoint );
              EdgeMove( dividedNode );
            }
          }
          // The new node on the other item's side is returned only when the last node was
          // originally on the branch side; otherwise the reference-side node is returned.
          if ( addNode != null && oldSideBranch ) {
            return addNode;
          }
          return dividedNode;
        }
        // Reached only when DivideNode returned null.
        return null;
      }
      GC.KeepAlive( this );
      return null;
    }

    /// <summary>
    /// 指定されたノードとアイテムの間で、分岐ノードが作成されるまで、線形経路を伸長します。<br/>
    /// kijunNode：基準ノード、kijunItem：基準アイテム、otherlist：間のノードのリスト、otherItem：間の中間地点のアイテム<br/>
    /// 返却値：新規分岐ノードを返却します。
    /// </summary>
    /// <returns>BranchNode</returns>
    ContainerNode BetweenNode( ContainerNode kijunNode, ChainedItem kijuIitem, List<ContainerNode> otherlist, ChainedItem otherItem ) {
      // Requires at least two nodes, because the shape flag is read from the last element.
      if ( otherlist != null && otherlist.Count >= 2 ) {
        ContainerNode node = BetweenNode( kijunNode, kijuIitem, otherlist, otherItem, otherlist[ otherlist.Count - 1 ].Movement.IsShapeFlexible() );
        GC.KeepAlive( this );
        return node;
      }
      GC.KeepAlive( this );
      return null;
    }

    /// <summary>
    /// 指定したノードの先頭側（子側）にノードを作成し、傾斜45度継手とともに戻り値のリストに格納して返します。
    /// </summary>
    /// <param name="nodelist">ノードリスト（先頭はルート側ノードで終端はプリヒート側ノードのリスト）</param>
    /// <param name="dividePoint">ここで指定したノードで分割する点</param>
    /// <param name="moveVector">分離後の継手セットの移動ベクトル</param>
    /// <param name="item">新ノードの向き</param>
    /// <param name="addRouteAngle">経路の傾斜角度</param>
    /// <param name="center">true で傾斜45度継手中心点寄りで分離する。</param>
    /// <returns>ノードリスト（先頭はルート側ノードで終端はプリヒート側ノードのリスト）</returns>
    List<ContainerNode> BetweenNode( List<ContainerNode> nodelist, Point dividePoint, Point moveVector, ChainedItem item, Double addRouteAngle, Boolean center ) {
      ContainerNode divideNode;
      // Collects the result nodes. It stays empty when nodelist has fewer than two nodes or the
      // split fails.
      List<ContainerNode> backnodelist = new List<ContainerNode>();
      if ( nodelist != null && nodelist.Count > 1 ) {
        // ノードリストの終端ノードを分割
        Line nodeline = nodelist[ nodelist.Count - 1 ].Movement.GetLine();
        // The length of the last node's line before splitting. It later caps how far the set-back
        // may move divideNode.
        Double charLen = nodeline.Length();
        divideNode = DivideNode( nodelist[ nodelist.Count - 1 ], dividePoint );
        if ( divideNode != null ) {
          backnodelist.Add( divideNode );
          List<ContainerNode> wedgeList2 = new List<ContainerNode>();
          List<ContainerNode> wedgeList1 = new List<ContainerNode>();
          wedgeList2.Add( nodelist[ nodelist.Count - 1 ] );
          // The neighbour of divideNode that is not the original last node goes to the front of
          // the result. wedgeList2 then holds the original last node and that neighbour.
          ContainerNode nextnode = divideNode.get_Node( 0 );
          if( nextnode != null ) {
            if( ReferenceEquals( nextnode, nodelist[ nodelist.Count - 1 ] ) ) {
              nextnode = divideNode.get_Node( 1 );
            }
            if ( nextnode != null ) {
              backnodelist.Insert( 0, nextnode );
              wedgeList2.Add( nextnode );
            }
          }
          ContainerNode skipIntervalNode = null;
          // 分割位置に向かって、検索（親側か子側）する
          ContainerNode searchNode = nodelist[ nodelist.Count - 1 ];
          if ( nodelist[ nodelist.Count - 1 ].IsBranchOrParent( nodelist[ nodelist.Count - 2 ] ) == false ) {
            if( divideNode.IsParent( nodelist[ nodelist.Count - 1 ] ) ) {
              searchNode = divideNode.get_Branch( 0 );
            }
            else {
              searchNode = divideNode.Parent;
            }
          }
          if ( searchNode != null ) {
            wedgeList1 = GetWedgeList( searchNode, false );
            // wAI and wBI are taken before and after searchNode moves by moveVector, and the
            // overlap and shape tests compare them.
            ChainedItem wAI = GetChainedItem( searchNode );
            searchNode.Movement.Move( moveVector );
            ChainedItem wBI = GetChainedItem( searchNode );
            // When both item and the moved chained item are rect duct sizes, searchNode gets
            // item's size with the RemakeSize flag, and wBI is replaced by item.
            if ( item != null ) {
              Size itemSize = item.Size;
              if ( itemSize != null && itemSize.IsRectDuctType() && wBI != null ) {
                Size wBISize = wBI.Size;
                if ( wBISize != null && wBISize.IsRectDuctType() ) {
                  if ( searchNode.WorkSize != null ) {
                    searchNode.WorkSize.Clear();
                  }
                  searchNode.SetWorkSize( item.Size );
                  searchNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                  wBI = item;
                }
              }
            }
            // A second node is inserted only when the two chained items do not lap over and no S
            // shape is found. The S check runs only when nodelist[0] cannot change parts or is a
            // module and route node. skipIntervalNode keeps the first split node, and its WorkID
            // is copied to the new one.
            Boolean lapflag = IsLapOver( wBI, wAI );
            if ( lapflag == false ) {
              Boolean shapeS = false;
              if ( nodelist[ 0 ].Movement.CanChangeParts() == false || IsModuleNodeAndRouteNode( nodelist[ 0 ] ) == true ) {
                Point wbiInverseVec = wBI.Vector * -1;
                shapeS = Movement.IsGetPartsShapeNameS( wBI.Point, wBI.Vector, wAI.Point, wbiInverseVec );
              }
              if ( shapeS == false ) {
                skipIntervalNode = divideNode;
                divideNode = BetweenNode( divideNode, searchNode, null );
                if ( divideNode != null ) {
                  divideNode.WorkID = skipIntervalNode.WorkID;
                }
                backnodelist.Add( divideNode );
                // Rotate45Node takes first the node with more than two connections when the other
                // has exactly two. Otherwise IsOnRemakeMove on nodelist[0] decides which node goes
                // first.
                if ( divideNode != null && addRouteAngle < 80 && Calc.IsNearZero( addRouteAngle ) == false ) {  // 角度が小さな線では、80度でチェックしている。
                  ContainerNode middleNode = GetBetweenRouteNode( skipIntervalNode, divideNode );
                  if ( middleNode != null ) {
                    List<ContainerNode> tmpList = new List<ContainerNode>();
                    tmpList.Add( skipIntervalNode );
                    tmpList.Add( middleNode );
                    tmpList.Add( divideNode );
                    if ( skipIntervalNode.ParentNodeCount + skipIntervalNode.BranchNodeCount > 2 && divideNode.ParentNodeCount + divideNode.BranchNodeCount == 2 ) {
                      Rotate45Node( skipIntervalNode, tmpList, divideNode, addRouteAngle, false );
                    }
                    else if ( divideNode.ParentNodeCount + divideNode.BranchNodeCount > 2 && skipIntervalNode.ParentNodeCount + skipIntervalNode.BranchNodeCount == 2 ) {
                      Rotate45Node( divideNode, tmpList, skipIntervalNode, addRouteAngle, false );
                    }
                    else if( nodelist[ 0 ].IsOnRemakeMove() ) {
                      Rotate45Node( skipIntervalNode, tmpList, divideNode, addRouteAngle, false ); // ダンパー継承のため。
                    }
                    else {
                      Rotate45Node( divideNode, tmpList, skipIntervalNode, addRouteAngle, false );
                    }
                  }
                }
              }
            }
          }
          // The joint entity created for divideNode provides the chained items used for centring.
          CreateJointAndNotch( nodelist[ 0 ], null, 0, null );
          FacilityEntity entity = CreateJointAndNotch( divideNode, null, 0, null );
          // With center, chained items 1 and 2 of divideNode's joint entity are used. When there
          // is a second node and the angle is over 80, skipIntervalNode is pushed one middle-line
          // length along item and the joint is rebuilt if twice jointItem2's length exceeds that
          // line.
          if ( center ) {
            ChainedItem jointItem2 = null;
            ChainedItem jointItem1 = null;
            if ( entity != null ) {
              jointItem2 = entity.get_ChainedItem( 1 );
              jointItem1 = entity.get_ChainedItem( 2 );
            }
            if ( jointItem2 != null && jointItem1 != null ) {
              if ( skipIntervalNode != null ) {
                ContainerNode middleNode = GetBetweenRouteNode( divideNode, skipIntervalNode );
                if ( middleNode != null && addRouteAngle > 80 ) {
                  Line middleNodeline = middleNode.Movement.GetLine();
                  Double leng = middleNodeline.Length();
                  if ( jointItem2.Length * 2 > leng ) {
                    Point addvec = item.Vector * leng;
                    MoveNode( skipIntervalNode, addvec );
                    EdgeMove( divideNode );
                    EdgeMove( skipIntervalNode );
                    CreateJointAndNotch( divideNode, null, 0, null );
                  }
                }
                Point point2 = skipIntervalNode.Movement.OrignPoint;
                Point point3 = item.Project( point2 );
                Point point4 = divideNode.Movement.OrignPoint;
                Point point5 = item.Project( point4 );
                // The three nodes shift back by half the distance between the two nodes projected
                // onto item. Example: projections 300 apart move them 150 against item's vector.
                Double lent = point5.Distance( point3 ) * 0.5;
                Point movep = -( item.Vector * lent );
                MoveNode( divideNode, movep );
                MoveNode( middleNode, movep );
                MoveNode( skipIntervalNode, movep );
                TrimNode( divideNode );
                TrimNode( skipIntervalNode );
              }
              else {
                Point endPoint = jointItem2.Project( jointItem1.Point );
                Point moveVec = -( item.Vector * endPoint.Distance( jointItem2.Point ) / 2 ); // 継手半分の初回移動⇒交わり地点が継手の中心になるように⇒分割位置は初期値
                MoveNode( divideNode, moveVec );
                TrimNode( divideNode );
              }
            }
          }
          divideNode.Flag = ContainerNode.WorkFlag.Remake;
          // keepLength is cleared only when nodelist[0] can change parts or no joint entity was
          // made, and nodelist[0] is not a module and route node.
          Boolean keepLength = true;
          if ( nodelist[ 0 ].Movement.CanChangeParts() || entity == null ) {
            if ( IsModuleNodeAndRouteNode( nodelist[ 0 ] ) == false ) {
              keepLength = false;
            }
          }
          ContainerNode searchNode1 = null;
          Point setBackNodeResult = SetBackNode( searchNode, divideNode, ref searchNode1, keepLength, false, true, CurrentViewport );
          // An empty result from SetBackNode means divideNode is left where it is.
          if ( setBackNodeResult.IsEmpty() == false ) {
            Point additionalVector = new Point( 0, 0, 0 );
            if ( keepLength ) {
              additionalVector = GetMinimumMoveVetor( setBackNodeResult, divideNode, CurrentViewport ) - setBackNodeResult;
            }
            // The 0.004 tolerance compares the move with charLen. Example: charLen 100, set-back
            // 90 and addition 20 exceed it, so the addition is dropped and 90 is kept. A set-back
            // of 120 alone is cut to 50 in the same direction.
            if ( additionalVector.Length() + setBackNodeResult.Length() + 0.004 > charLen ) {
              if ( setBackNodeResult.Length() + 0.004 > charLen ) {
                setBackNodeResult = setBackNodeResult.UnitVector() * ( charLen * 0.5 ); // 分離ノードとさし込みノードの距離が、なす線の物理距離より大きい場合⇒中間に移動
              }
            }
            else {
              setBackNodeResult += additionalVector;
            }
            MoveNode( divideNode, setBackNodeResult );
            // The second node and the middle node move by the same vector, so the inserted segment
            // keeps its length.
            if ( skipIntervalNode != null ) {
              ContainerNode middleNode2 = GetBetweenRouteNode( divideNode, skipIntervalNode );
              MoveNode( skipIntervalNode, setBackNodeResult );
              MoveNode( middleNode2, setBackNodeResult );
              TrimNode( skipIntervalNode );
            }
            TrimNode( divideNode );
          }
          if ( wedgeList1 != null && wedgeList1.Count > 0 ) {
            // WEDGEの転写を行って、前方では、FlagRemakeUnConditional をセットして、[削除・再作成]してもらう。
            // FlagRemake では、WedgeNode のサイズが変わらないので
            WedgeTransfer( wedgeList1, wedgeList2 );
            foreach ( ContainerNode item1 in wedgeList1 ) {
              item1.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            }
          }
        }
      }
      GC.KeepAlive( this );
      return backnodelist;
    }

  }
}
