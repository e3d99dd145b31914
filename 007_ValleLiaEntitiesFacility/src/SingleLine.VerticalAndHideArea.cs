/*
 * Builds the primitives that show a single-line route seen end-on, and adjusts a route's drawn end
 * points and hidden stretches where it meets wedges, junctions and branches running toward the
 * viewer. GetPrimitivesVirtical either draws a cross at the route's viewed end, aligned using
 * GetJointSideVector on the entities at both ends of OnLineIDs, or collects each member entity's
 * own vertical primitives. ReviceRouteEdgePoint uses ReviceRouteEdgePoint_ForWedge to move the
 * edge points and fills a HideAreaList with the spans covered by branches. SetHideArea then uses
 * such a list to split a line area into alternating visible and Hide segments.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Drawing;
using pPrimitives = ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
	public partial class SingleLine:FacilityEntity,IRoute
	{
		#region "描写用"
		/// <summary>
		/// 縦描写用のPrimitivesを取得する
		/// </summary>
		protected pPrimitives.Primitives GetPrimitivesVirtical(IDrawingSurface drawingSurface)
		{
			// Center-line mode draws one cross aligned with the side branches at either end;
			// rectangular ducts skip it and use the per-entity drawing below.
			if(CenterLineMode && !IsRectangleDuct())
			{
				//相手とアラインするモード
				SideVectorState sideStateUnderSide;
				SideVectorState sideStateOnSide;
				Point vectorUnderSide;
				Point vectorOnSide;
				double underPipeSize;
				double onPipeSize;

				underPipeSize = 0;
				vectorUnderSide = default(Point);
				sideStateUnderSide = GetJointSideVector(OnLineIDs[0],drawingSurface,ref vectorUnderSide,ref underPipeSize);	
				// If the first entity yields ErrorID, the second one is tried; the last end falls
				// back to the second-to-last in the same way.
				if(sideStateUnderSide == SideVectorState.ErrorID  && OnLineIDs.Count > 1)
				{
					sideStateUnderSide = GetJointSideVector(OnLineIDs[1],drawingSurface,ref vectorUnderSide,ref underPipeSize);	
				}

				onPipeSize = 0;
				vectorOnSide = default(Point);
				sideStateOnSide = GetJointSideVector(OnLineIDs[OnLineIDs.Count - 1],drawingSurface,ref vectorOnSide,ref onPipeSize);		
				if(sideStateOnSide == SideVectorState.ErrorID  && OnLineIDs.Count > 1)
				{
					sideStateOnSide = GetJointSideVector(OnLineIDs[OnLineIDs.Count - 2],drawingSurface,ref vectorOnSide,ref onPipeSize);	
				}

				// Branches in more than one direction at either end give no single alignment, so
				// nothing is drawn and null is returned.
				if(sideStateUnderSide != SideVectorState.MultiVector && sideStateOnSide != SideVectorState.MultiVector)
				{
					// Both ends have a side branch but in non-parallel directions, so no common
					// cross orientation exists and null is returned.
					if(sideStateUnderSide == SideVectorState.Ok && sideStateOnSide == SideVectorState.Ok
						&& vectorUnderSide.IsParallel(vectorOnSide) == false)
					{
						//m_Vectorの値により直線部が検出されない場合
						GC.KeepAlive(this);
						return null;
					}

					double wpipeSize;
					// The larger of the two end sizes sets the arm length, e.g. sizes 50 and 80
					// give GetLength(80).
					wpipeSize = System.Math.Max(underPipeSize,onPipeSize);

					double len;
					len =Database.PipeCenterLine.GetLength(wpipeSize);

					Point side;
					//配管芯の長さ分のcross線を描く
					const string crossKey1 ="cross1";
					const string crossKey2 ="cross2";
					pPrimitives.Primitives primitives;
					primitives = new pPrimitives.Primitives();

					Point pt1;
					Point pt2;
					Point pt3;
					Point vector;

					pt2 = StartPoint;
					pt1 = EndPoint;
					Point point;
					// The cross is placed at whichever of StartPoint and EndPoint has the larger Z
					// after TransformMatrix.
					if((pt2 *drawingSurface.TransformMatrix).Z > (pt1*drawingSurface.TransformMatrix).Z)
					{
						point = pt2;
					}
					else
					{
						point = pt1;
					}

					// With no side branch at either end, the arms follow the screen X and Y axes
					// mapped back to model space by TransformReverseMatrix, each with half-length
					// len.
					if(sideStateUnderSide == SideVectorState.NoVector && sideStateOnSide == SideVectorState.NoVector)
					{
						vector = Point.XVector*drawingSurface.TransformReverseMatrix*len;
						side = Point.YVector*drawingSurface.TransformReverseMatrix*len;
						pt2 = point-vector;
						pt1 = point+vector;
						primitives.Add(crossKey1,GetPrimitiveLine(pt1,pt2));
						pt2 = point-side;
						pt1 = point+side;
						primitives.Add(crossKey2,GetPrimitiveLine(pt1,pt2));
					}
					else if(sideStateUnderSide == SideVectorState.Ok)
					{
						// One arm lies along the under-side branch direction; the other is that
						// direction rotated 90 degrees about the view axis in model space.
						Matrix matrix;
						matrix = drawingSurface.TransformReverseMatrix;
						matrix = Matrix.RotationV(Point.ZVector*matrix,90);
						vectorUnderSide = vectorUnderSide.UnitVector()*len;
						pt3 = vectorUnderSide * matrix;
						pt2 = point-pt3;
						pt1 = point+pt3;
						primitives.Add(crossKey1,GetPrimitiveLine(pt1,pt2));
						pt2 = point-vectorUnderSide;
						pt1 = point+vectorUnderSide;
						primitives.Add(crossKey2,GetPrimitiveLine(pt1,pt2));
					}
					else if(sideStateOnSide == SideVectorState.Ok)
					{
						// Same construction as above, using the branch direction found at the last
						// end.
						Matrix matrix;
						matrix = drawingSurface.TransformReverseMatrix;
						matrix = Matrix.RotationV(Point.ZVector*matrix,90);
						vectorOnSide = vectorOnSide.UnitVector()*len;
						pt3 = vectorOnSide * matrix;
						pt2 = point-pt3;
						pt1 = point+pt3;
						primitives.Add(crossKey1,GetPrimitiveLine(pt1,pt2));
						pt2 = point-vectorOnSide;
						pt1 = point+vectorOnSide;
						primitives.Add(crossKey2,GetPrimitiveLine(pt1,pt2));
					}

					// In zone check mode every cross line takes the check color for the cross
					// point.
					if(this.CheckModeSetting.IsZoneCheckMode())
					{
						var c = base.GetDisplayCheckColor(point);

						foreach(pPrimitives.Primitive pri in primitives.Values)
						{
							pri.SetPenColor(c);
							pri.SetCGColor(c);
						}
					}
					// GC.KeepAlive(this) before each return keeps this instance reachable up to
					// that point and does not affect the result.
					GC.KeepAlive(this);
					return primitives;
				}
				GC.KeepAlive(this);
				return null;
			}

			pPrimitives.Primitives primitives2;
			primitives2 = new pPrimitives.Primitives();

			// The same container reference is passed to every GetContainerNode call in the loop.
			Container container;
			container = null;
			foreach(uint id in OnLineIDs)
			{
				FacilityEntity entity;
				entity = FindEntity(id) as FacilityEntity;
				if(entity != null)
				{
					// Only entities that can be drawn as a single line contribute; Pipe and Duct
					// supply their own vertical primitives for their container node.
					if(entity.canSingleDepiction(drawingSurface))
					{
						ContainerNode thisNode;
						thisNode = entity.GetContainerNode(ref container);
						pPrimitives.Primitives prs;
						prs = null;

						Pipe pipe;
						pipe = entity as Pipe;
						if(pipe != null)
						{
							prs = pipe.GetPrimitivesSingleVertical(drawingSurface,thisNode);
						}

						Duct duct;
						duct = entity as Duct;
						if(duct != null)
						{
							prs = duct.GetPrimitivesSingleVertical(drawingSurface,thisNode);
						}

						if(prs != null && prs.Count > 0)
						{
							// Each contributed primitive is copied under its own key into the
							// combined collection.
							foreach(var key in prs.Keys)
							{
								primitives2.Add(key,prs[key]);
							}
						}
					}
				}
			}

			if(primitives2!=null && primitives2.Count >0 )
			{
				GC.KeepAlive(this);
				return primitives2;
			}
			else if(drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.DrawEntityAtInitialize
				&& drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.MeasureTagParts
				)
			{
				// When no entity drew anything, a sphere point mark at StartPoint stands in,
				// except during DrawEntityAtInitialize and MeasureTagParts, which get null.
				primitives2 = new pPrimitives.Primitives();
				pPrimitives.Point pripoint;
				pripoint = new pPrimitives.Point();
				Point point;
				point = StartPoint;
				pripoint.Location = point;
				pripoint.Type = PointMark.Type.Sphere;
				primitives2.Add("point",pripoint);
				GC.KeepAlive(this);
				return primitives2;
			}
			return null;
		}

		/// <summary>
		/// 中心線描写用スネークラインの分岐に接続された配管(ダクト）のサイドベクトルを返します
		/// </summary>
		SideVectorState GetJointSideVector(UInt32 id,IDrawingSurface drawingSurface,ref Point vector,ref double pipeSize)
		{
			FacilityEntity entity;

			entity = FindEntity(id) as FacilityEntity;
			// An id that finds no FacilityEntity, or one with no chained items, gives ErrorID,
			// which lets the caller try the neighboring id.
			if(entity !=null && entity.ChainedItems != null && entity.ChainedItems.Count != 0 )
			{
				// A route entity gives no side direction; only pipeSize is set: the 0.8 single
				// length when drawn as a single line, otherwise Size.Value2 of chained item 1, or
				// Value1 when Value2 is near zero.
				if(entity.IsRoute()==true)
				{
					if(entity.canSingleDepiction(drawingSurface))
					{
						pipeSize = GetSingleLength(0.8,drawingSurface);
					}
					else if(Calc.IsNearZero(entity.get_ChainedItem(1).Size.Value2) == false)
					{
						pipeSize = entity.get_ChainedItem(1).Size.Value2;
					}
					else
					{
						pipeSize = entity.get_ChainedItem(1).Size.Value1;
					}
					GC.KeepAlive(this);
					return SideVectorState.NoVector;
				}

				short count = 0;
				Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
				Point zVector = Point.ZVector * reverseMatrix;

				// Chained items parallel to the view axis belong to the run seen end-on and supply
				// pipeSize; the others are side branches whose directions are collected.
				foreach(ChainedItem citem in entity.ChainedItems.Dictionary.Values)
				{			
					if(zVector.IsParallel(citem.Vector)== false)
					{
						// A second side direction not parallel to the first gives MultiVector;
						// e.g. branches along +X and -X pass, but +X and +Y do not.
						if(count > 0 && citem.Vector.IsParallel(vector)== false)
						{
							GC.KeepAlive(this);
							return SideVectorState.MultiVector;
						}

						vector = citem.Vector;
						count ++;
					}
					else if(entity.canSingleDepiction(drawingSurface))
					{
						pipeSize = GetSingleLength(0.8,drawingSurface);
					}
					else if(Calc.IsNearZero(citem.Size.Value2) == false)
					{
						pipeSize = citem.Size.Value2;
					}
					else
					{
						pipeSize = citem.Size.Value1;
					}
				}

				// The last side direction found is moved into view coordinates, its Z is dropped
				// and it is normalized, so the caller gets a unit on-screen direction.
				if(count > 0)
				{
					Matrix matrix;
					matrix = drawingSurface.TransformMatrix;
					Point point;
					point = vector * matrix;
					vector =point;
					vector.Z = 0;
					Point point2;
					point2 = vector.UnitVector();
					vector =point2;
					GC.KeepAlive(this);
					return SideVectorState.Ok;
				}
				else
				{
					GC.KeepAlive(this);
					return SideVectorState.NoVector;
				}
			}
			GC.KeepAlive(this);
			return SideVectorState.ErrorID;
		}
		#endregion

		/// <summary>
		/// Reports whether any of the entities at OnLineIDs[0], [1], the last or the second-to-last
		/// has a RectDuct size on chained item 1; an empty list gives false.
		/// </summary>
		protected bool IsRectangleDuct()
		{
			if(OnLineIDs.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			FacilityEntity entity;	
			entity = FindEntity(OnLineIDs[0]) as FacilityEntity;	
			if(entity != null
				&& entity.get_ChainedItem(1) !=null
				&& entity.get_ChainedItem(1).Size.Type == SizeType.RectDuct)
			{
				GC.KeepAlive(this);
				return true;
			}
			if(OnLineIDs.Count > 1)
			{
				entity = FindEntity(OnLineIDs[1]) as FacilityEntity;	
				if(entity != null
					&& entity.get_ChainedItem(1) !=null
					&& entity.get_ChainedItem(1).Size.Type == SizeType.RectDuct)
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			entity = FindEntity(OnLineIDs[OnLineIDs.Count - 1]) as FacilityEntity;	
			if(entity != null
				&& entity.get_ChainedItem(1) !=null
				&& entity.get_ChainedItem(1).Size.Type == SizeType.RectDuct)
			{
				GC.KeepAlive(this);
				return true;
			}
			if(OnLineIDs.Count > 1)
			{
				entity = FindEntity(OnLineIDs[OnLineIDs.Count - 2]) as FacilityEntity;	
				if(entity != null
					&& entity.get_ChainedItem(1) !=null
					&& entity.get_ChainedItem(1).Size.Type == SizeType.RectDuct)
				{
					GC.KeepAlive(this);
					return true;
				}
			}		
			return false;
		}

		/// <summary>
		/// When hidelist has areas and area is a single line, the area is split into visible pieces
		/// of area.Type and Hide pieces, each keeping the hatching lines inside it; otherwise area
		/// is added unchanged.
		/// </summary>
		protected void SetHideArea(LineArea area,HideAreaList hidelist,ref List<LineArea> areas)
		{	
			if(hidelist != null && hidelist.Areas != null && hidelist.Areas.Count > 0 
				&& area.Type == LineArea.LineType.SingleLine)
			{
				int j;
				// The leading visible piece runs from area.S to the start of the first hide area
				// and is skipped when area.S is itself hidden.
				if(hidelist.IsHide(area.S) == false)
				{
					LineArea areahide1;
					areahide1 = new LineArea();
					areahide1.S = area.S;
					areahide1.E = hidelist.Areas[0].S;
					Line l1;
					l1 = new Line(areahide1.S,areahide1.E);
					areahide1.CopyHatchingLinesInsideOfLine(area,l1);
					areahide1.Type = area.Type;
					areas.Add(areahide1);
				}	

				// Gaps are taken between consecutive entries in list order; e.g. S=0, E=10 with
				// hides [2,3] and [6,7] gives 0-2, hide 2-3, 3-6, hide 6-7, 7-10.
				for(j=0;j <hidelist.Areas.Count;j++)
				{
					LineArea areahide3;
					areahide3 = new LineArea();
					areahide3.S = hidelist.Areas[j].S;
					areahide3.E = hidelist.Areas[j].E;
					Line l3;
					l3 = new Line(areahide3.S,areahide3.E);
					areahide3.CopyHatchingLinesInsideOfLine(area,l3);
					areahide3.Type = LineArea.LineType.Hide;
					if(j > 0)
					{
						LineArea areahide2;
						areahide2 = new LineArea();
						areahide2.S = hidelist.Areas[j-1].E;
						areahide2.E = hidelist.Areas[j].S;
						Line l2;
						l2 = new Line(areahide2.S,areahide2.E);
						areahide2.CopyHatchingLinesInsideOfLine(area,l2);
						areahide2.Type = area.Type;
						areas.Add(areahide2);
					}
					areas.Add(areahide3);
				}
				// The trailing visible piece runs from the end of the last hide area to area.E
				// unless area.E is hidden.
				if(hidelist.IsHide(area.E) == false)
				{
					LineArea areahide4;
					areahide4 = new LineArea();
					areahide4.S = hidelist.Areas[hidelist.Areas.Count-1].E;
					areahide4.E = area.E;
					Line l4;
					l4 = new Line(areahide4.S,areahide4.E);
					areahide4.CopyHatchingLinesInsideOfLine(area,l4);
					areahide4.Type = area.Type;
					areas.Add(areahide4);
				}
			}
			else
			{
				areas.Add(area);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Works on p1 and p2, which are startPoint and endPoint swapped when citems[0] is not
		/// chained item 1, so each side pairs with citems[crossIndex_A] or citems[crossIndex_B];
		/// results are swapped back at the end.
		/// </summary>
		protected void ReviceRouteEdgePoint(FacilityEntity route,Container container,ContainerNode thisNode,ChainedItem[] citems,IDrawingSurface drawingSurface,bool start,bool end,ref Point startPoint,ref Point endPoint,ref HideAreaList hidelist,ref LineArea starthideArea,ref LineArea endhideArea)
		{
			Point p1;
			Point p2;

			bool isCrossSection;
			int  crossIndex_A;
			int  crossIndex_B;

			hidelist = new HideAreaList();
			if(citems[0].No == 1)
			{
				isCrossSection = false;
			}
			else
			{
				isCrossSection = true;
			}
			crossIndex_A = 0;
			crossIndex_B = 1;
			p1 = startPoint;
			p2 = endPoint;
			if(isCrossSection == true)
			{
				p1 = endPoint;
				p2 = startPoint;
				crossIndex_A = 1;
				crossIndex_B = 0;
			}

			if(thisNode != null)
			{
				// When the parent node belongs to a junction, an end whose neighboring node there
				// is a notch or chip is treated as a connected end.
				if(thisNode.Parent != null && thisNode.Parent.GetMainNode().Movement.IsJunction())
				{
					ContainerNode wnode;
					if(start == false)
					{	
						wnode = thisNode.Parent.GetMainNode().Find(OnLineIDs[0]);
						if(wnode !=null)
						{
							if(wnode.Movement.IsNotch() || wnode.Movement.IsChip())
							{
								start = true;
							}
						}
					}
					if(end == false)
					{
						wnode = thisNode.Parent.GetMainNode().Find(OnLineIDs[OnLineIDs.Count - 1]);
						if(wnode !=null)
						{
							if(wnode.Movement.IsNotch() || wnode.Movement.IsChip())
							{
								end = true;
							}
						}
					}
				}

				// The same check is made against the junction containing branch 0.
				if(thisNode.get_Branch(0) != null && thisNode.get_Branch(0).GetMainNode().Movement.IsJunction())
				{
					ContainerNode wnode;
					if(start == false)
					{	
						wnode = thisNode.get_Branch(0).GetMainNode().Find(OnLineIDs[0]);
						if(wnode !=null)
						{
							if(wnode.Movement.IsNotch() || wnode.Movement.IsChip())
							{
								start = true;
							}
						}
					}
					if(end == false)
					{
						wnode = thisNode.get_Branch(0).GetMainNode().Find(OnLineIDs[OnLineIDs.Count - 1]);
						if(wnode !=null)
						{
							if(wnode.Movement.IsNotch() || wnode.Movement.IsChip())
							{
								end = true;
							}
						}
					}
				}

				int sid =0;
				int eid = 0;
				bool isBranchPipe = false;
				if(start == false && end == false)
				{
					isBranchPipe =false;
				}
				else
				{
					isBranchPipe =true;
				}

				// The start side is revised when its chained item extends, or when an end is
				// connected and the parent's main node is not part of this line.
				if(citems[crossIndex_A].IsExtend() == true ||(isBranchPipe == true && thisNode.Parent != null && OnLineIDs.Contains(thisNode.Parent.GetMainNode().ID)== false))
				{
					sid = crossIndex_A;
					if(ReviceRouteEdgePoint_ForWedge(true,route,container,thisNode,route.get_ChainedItem(1)
						,drawingSurface,citems[sid],thisNode.Parent,start,ref p1,ref starthideArea) == true)
					{
						double n;
						Point v;
						Point v2;

						// If the wedge moved p1 past p2 along this node's direction, the
						// projection of p2-p1 is negative and the line collapses to the single
						// point p1.
						v = thisNode.Movement.Vector;
						v2 = p2 - p1;
						n = v2.ComponentsOfVector(v);
						if(n < 0)
						{
							p2 = p1;
						}
					}
					else
					{
						ReviceRouteEdgePoint_ForJunction(true,container,thisNode,route.get_ChainedItem(1),drawingSurface,citems[sid],thisNode.Parent,p1,p2,ref p1,ref starthideArea);
					}
				}

				// The end side mirrors the start side, using chained item 2, branch 0 and the
				// reversed direction, collapsing p1 onto p2 when they cross.
				if(citems[crossIndex_B].IsExtend() == true ||(isBranchPipe == true && thisNode.get_Branch(0) != null && OnLineIDs.Contains(thisNode.get_Branch(0).GetMainNode().ID)== false))
				{
					eid = crossIndex_B;
					if(ReviceRouteEdgePoint_ForWedge(false,route,container,thisNode,route.get_ChainedItem(2)
						,drawingSurface,citems[eid],thisNode.get_Branch(0),end,ref p2,ref endhideArea) == true)
					{
						double n;
						Point v;
						Point v3;

						v = -thisNode.Movement.Vector;
						v3 = p1 - p2;
						n = v3.ComponentsOfVector(v);
						if(n < 0)
						{
							p1 = p2;
						}
					}
					else
					{
						ReviceRouteEdgePoint_ForJunction(false,container,thisNode,route.get_ChainedItem(2),drawingSurface,citems[eid],thisNode.get_Branch(0),p1,p2,ref p2,ref endhideArea);
					}
				}
				Matrix matrix;
				matrix = drawingSurface.TransformReverseMatrix;
				Point v1;
				// v1 is the view axis in model space; branches whose direction is near it are
				// taken as running toward the viewer and hide part of this line.
				v1 = Point.ZVector*matrix;

				int j;
				for(j=1;j < thisNode.BranchNodeCount;j++)
				{
					Point w,u;

					w = thisNode.get_Branch(j).Movement.Vector;

					if(w.IsNear(v1))
					{
						ContainerNode cn;
						cn = thisNode.get_Branch(j).GetNodeToBranchingNodeOfOtherNodeSide(thisNode);
						if(cn != null)
						{

							FacilityEntity entity;
							entity = FindEntity(cn.ID) as FacilityEntity;
							if(entity !=null)
							{
								Point hidePoint;
								Point sizeOffset;
								Point pos;

								sizeOffset = new Point(0,0,0);
								pos = thisNode.get_Branch(j).Movement.OrignPoint;

								// The hidden span is centred on the branch origin projected onto
								// this line.
								u = thisNode.Movement.GetOnLinePoint(pos);

								if(entity.GetType() == typeof(Pipe))
								{
									double w1; 
									w1 = entity.GetVerticalPipeSingleSize(drawingSurface);  
									// For a pipe the half width is its vertical single size
									// divided by TransformScale, laid along this line's direction.
									sizeOffset = thisNode.Movement.Vector*w1*0.5/drawingSurface.TransformScale;
								}
								else if(entity.GetType() == typeof(Duct))
								{
									ChainedItem citem;
									citem = entity.get_ChainedItem(1);
									// With paper-size vertical ducts, H or W is chosen from which
									// duct axis, Normal or YVector, is parallel to this line and
									// from isH, which is true when IsHorizontalVector returns
									// false; if neither axis is parallel, sizeOffset stays zero.
									if(base.SingleLineSetting.VertialDuctPaperSize ==true)
									{
										if(citem != null)
										{
											Point yv;
											bool isH;
											yv = citem.YVector;
											isH = IsHorizontalVector(yv,drawingSurface)== false;


											if(citem.Normal.IsParallel(thisNode.Movement.Vector))
											{
												if(isH ==false)
												{
													double w1; 
													w1 = entity.GetVerticalDuctHSingleSize(drawingSurface);
													sizeOffset = thisNode.Movement.Vector*w1*0.5/drawingSurface.TransformScale;
												}
												else
												{
													double w1; 
													w1 = entity.GetVerticalDuctWSingleSize(drawingSurface);
													sizeOffset = thisNode.Movement.Vector*w1*0.5/drawingSurface.TransformScale;
												}
											}
											else if(citem.YVector.IsParallel(thisNode.Movement.Vector))
											{
												if(isH ==false)
												{
													double w1; 
													w1 = entity.GetVerticalDuctWSingleSize(drawingSurface);
													sizeOffset = thisNode.Movement.Vector*w1*0.5/drawingSurface.TransformScale;
												}
												else
												{
													double w1; 
													w1 = entity.GetVerticalDuctHSingleSize(drawingSurface);
													sizeOffset = thisNode.Movement.Vector*w1*0.5/drawingSurface.TransformScale;
												}
											}
										}
									}
									else
									{
										if(citem != null)
										{
											// Otherwise the real rectangular duct size along this
											// line's direction is halved.
											sizeOffset = thisNode.Movement.Vector*citem.GetRectDuctSize(thisNode.Movement.Vector)/2;
										}
									}
								}
								hidePoint = u + sizeOffset;
								Point p4;
								p4 = u - sizeOffset;

								// The hidden span runs from u - sizeOffset to u + sizeOffset.
								hidelist.Add(p4,hidePoint,Vector);
							}
						}
					}
				}
			}

			if(isCrossSection == true)
			{
				endPoint = p1;
				startPoint = p2;
			}
			else
			{
				startPoint = p1;
				endPoint = p2;
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Only acts when nextNode is a wedge node; it then sets revisedEdgePoint and returns true,
		/// even if no later step changes the point, and otherwise returns false and leaves both ref
		/// arguments untouched.
		/// </summary>
		bool ReviceRouteEdgePoint_ForWedge(bool isStartEdge,FacilityEntity route,Container container,ContainerNode thisNode,ChainedItem routeEdgeChainedItem
			,IDrawingSurface drawingSurface,ChainedItem citem,ContainerNode nextNode,bool isNeedBumpArc,ref Point revisedEdgePoint,ref LineArea revisedEdgeHideArea)
		{
			if(nextNode != null && nextNode.IsWedgeNode()== true)
			{

				FacilityEntity iEntity;
				FacilityEntity entity;
				ContainerNode cNode;
				Point p;

				p = revisedEdgePoint;

				iEntity = FindEntity(nextNode.ID) as FacilityEntity;
				// A wedge drawn as a single line pulls the edge back from its mark point, or from
				// the chained item's center point when no mark is shown, by the single length
				// along the edge direction.
				if(iEntity != null && iEntity.canSingleDepiction(drawingSurface) == true)
				{
					if(iEntity.IsShowSingleMark(drawingSurface.ViewportID) == true)
					{
						Point pv2;
						double psingle;
						psingle = iEntity.GetSingleLength(routeEdgeChainedItem.No,drawingSurface);

						pv2 = routeEdgeChainedItem.Vector * psingle;
						p = iEntity.MarkPoint - pv2;
					}
					else
					{
						Point pv;
						pv = routeEdgeChainedItem.Vector * routeEdgeChainedItem.SingleLength;
						p = routeEdgeChainedItem.CenterPoint - pv ;
					}
				}

				// The route on the far side of the wedge decides how the edge ends and whether a
				// hide area is produced.
				cNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(thisNode);
				if(cNode != null && cNode.Movement.IsRoute() ==true)
				{
					entity = FindEntity(cNode.ID) as FacilityEntity;
					if(entity != null)
					{
						Point op;
						// op is the edge chained item's point projected onto the far route, then
						// through the chained item's Project.
						op= cNode.Movement.GetOnLinePoint(routeEdgeChainedItem.Point);
						op = routeEdgeChainedItem.Project(op);
						Point topPoint = Point.ZVector;
						Matrix matrix;
						matrix = drawingSurface.TransformMatrix;
						Point p3;
						p3 = entity.Vector * matrix;
						bool isParal;
						// isParal is true when the far route is seen end-on in the view.
						isParal= p3.IsParallel(topPoint);
						if(entity.canSingleDepiction(drawingSurface)== true
							&& isParal == false)
						{
							p = op;

							// For a bump arc, Type is Arc, S is the X unit vector scaled by the
							// route's 2.0 single length times the container's mark interpolater,
							// and E is the far node's vector.
							if(entity.IsSquareDuctJointMark() ==false && isNeedBumpArc == true)
							{
								double markip;
								markip = container.GetMarkInterpolater(nextNode,drawingSurface);	
								double mark;

								mark = route.GetSingleLength(2.0,drawingSurface) * markip;
								revisedEdgeHideArea = new LineArea();
								revisedEdgeHideArea.Type = LineArea.LineType.Arc;
								Point point2;
								point2 = Point.XVector * mark;
								revisedEdgeHideArea.S =point2;
								Point point;
								point = cNode.GetVector();
								revisedEdgeHideArea.E =point;
								revisedEdgeHideArea.ID =0;
							}

						}
						else if(base.SingleLineSetting.VertialDuctPaperSize ==true)
						{
							// The hide offset is half of the duct's vertical H or W single size
							// over TransformScale, chosen by which duct axis is parallel to the
							// route and by isH.
							Point v;
							v= entity.get_ChainedItem(1).YVector;
							bool isH;
							isH = IsHorizontalVector(v,drawingSurface)== false;

							if(entity.get_ChainedItem(1) != null)
							{
								Point vecA;
								vecA = route.Vector;
								double sizeOffset;
								sizeOffset = 0;
								if(entity.get_ChainedItem(1).Normal.IsParallel(vecA))
								{
									if(isH ==false)
									{
										sizeOffset = entity.GetVerticalDuctHSingleSize(drawingSurface) * 0.5 / drawingSurface.TransformScale;
									}
									else
									{
										sizeOffset = entity.GetVerticalDuctWSingleSize(drawingSurface) * 0.5 / drawingSurface.TransformScale;
									}
								}
								else if(entity.get_ChainedItem(1).YVector.IsParallel(vecA))
								{
									if(isH ==false)
									{
										sizeOffset = entity.GetVerticalDuctWSingleSize(drawingSurface) * 0.5 / drawingSurface.TransformScale;
									}
									else
									{
										sizeOffset = entity.GetVerticalDuctHSingleSize(drawingSurface) * 0.5 / drawingSurface.TransformScale;
									}
								}
								if(sizeOffset != 0)
								{
									Point direction;
									direction = p - op;
									Point p0;
									p0 = op + direction.UnitVector() * sizeOffset;
									Point p1;
									p1 = op;
									// For a start edge the hide area runs from op outward toward
									// p; for an end edge it runs from that outer point back to op.
									if(isStartEdge == true)
									{
										Calc.Swap< Point>(ref p0,ref p1);
									}
									revisedEdgeHideArea = new LineArea();
									revisedEdgeHideArea.Type = LineArea.LineType.None;
									revisedEdgeHideArea.S = p0;
									revisedEdgeHideArea.E = p1;
									revisedEdgeHideArea.ID =0;
								}
							}
						}
						else 
						{
							Point ps,pe;

							// The hidden span lies between the edge point p and op, with p as S
							// for a start edge and as E for an end edge.
							ps = p;
							pe = op;
							if(isStartEdge == false)
							{
								Calc.Swap< Point>(ref ps,ref pe);
							}

							revisedEdgeHideArea = new LineArea();
							revisedEdgeHideArea.Type = LineArea.LineType.None;
							revisedEdgeHideArea.S = ps;
							revisedEdgeHideArea.E = pe;
							revisedEdgeHideArea.ID =0;
						}
					}
				}
				GC.KeepAlive(this);
				// The possibly moved point is written back before returning true.
				revisedEdgePoint = p;
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
	}
}
