/*
 * Works out outline ("envelope") line data where this beam meets a neighbouring beam or pillar. It
 * also builds the base box for beam penetration areas, keeps linked penetration areas in step with
 * the beam's shape, and produces a sticker polyface, a haunch cube lean and an optional broken
 * line. GetBorderOnArchitecture is the public entry to the private GetAutoEnvelopeData, running it
 * in penetration-area mode with clipping off. Inside GetAutoEnvelopeData the shapes are chosen by
 * type. Arc beams with a non-zero arc offset go in as arcs plus breadth, plain beams as
 * rectangles, and every other shape as polygons. In penetration-area mode, external entities are
 * shifted by their ExternalBasePoint.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;

using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Math.Circle;
using Rectangle = ValleLia.Math.Rectangle;
using Polyface = ValleLia.Math.Polyface;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
    {
		/// <summary>
		/// Adds lines to envelopeData only when both shapes qualify; every excluded case returns
		/// with envelopeData untouched. Neither beam may be H-type outside penetration mode, and
		/// both normals must be parallel to Z. The entity must be exactly ABeam or APillar.
		/// </summary>
		private void GetAutoEnvelopeData(Viewport viewport,ArchitectureEntity entity,[MarshalAs(UnmanagedType.U1)] bool clipCheck,EnvelopeData envelopeData,[MarshalAs(UnmanagedType.U1)] bool isBeamPenetrationArea)
		{
			// H-type beams take part only when isBeamPenetrationArea is true.
			if(this.Type==BeamType.HType && !isBeamPenetrationArea)
			{
				GC.KeepAlive(this);
			}
			else if(!this.Normal.IsParallel(Point.ZVector))
			{
				GC.KeepAlive(this);
			}
			else
			{
				// Both offsets stay Empty unless penetration mode is on and that entity is
				// external, so ordinary envelope mode uses coordinates as returned.
				Point ownOffset=Point.Empty;
				if(isBeamPenetrationArea && this.IsExternal)
				{
					ownOffset=this.ExternalBasePoint;
				}

				Point otherOffset=Point.Empty;
				if(isBeamPenetrationArea && entity.IsExternal)
				{
					otherOffset=entity.ExternalBasePoint;
				}

				// This is an exact type comparison, so an entity of a class derived from ABeam or
				// APillar matches neither branch and adds nothing.
				if(entity.GetType()==typeof(ABeam))
				{
					ABeam aBeam=(ABeam)entity;
					if(aBeam.Type==BeamType.HType && !isBeamPenetrationArea)
					{
						GC.KeepAlive(this);
					}
					else
					{
						Point zVector=Point.ZVector;
						if(!aBeam.Normal.IsParallel(zVector))
						{
							GC.KeepAlive(this);
						}
						else
						{
							// Outside penetration mode, a wider beam adds nothing against a
							// narrower one. With breadths 400 and 300, only the 300 beam adds
							// lines. Equal breadths pass in both directions.
							if(this.BreadthOfBeam>aBeam.BreadthOfBeam && !isBeamPenetrationArea)
							{
								GC.KeepAlive(this);
							}
							else
							{
								// An arc beam whose OffsetOfArc is zero is not handled here and
								// falls through to the rectangle or polygon branches. Arcs are
								// passed with their breadth so envelopeData can give them width.
								if(this.Type==BeamType.ArcType && this.OffsetOfArc!=0.0)
								{
									if(aBeam.Type==BeamType.ArcType && aBeam.OffsetOfArc!=0.0)
									{
										List<Arc> ownArcs=this.GetArcs(viewport,clipCheck);
										List<Arc> otherArcs=aBeam.GetArcs(viewport,clipCheck);
										foreach(Arc ownArc in ownArcs)
										{
											foreach(Arc otherArc in otherArcs)
											{
												// Every pair is combined, so 2 own arcs and 3 other
												// arcs make 6 AddLines calls.
												envelopeData.AddLines(ownArc,this.BreadthOfBeam,otherArc,aBeam.BreadthOfBeam);
											}
										}
									}
									else
									{
										List<Arc> ownArcs=this.GetArcs(viewport,clipCheck);
										List<PointArray> otherPolygons=aBeam.GetPolygonPointsList(viewport,clipCheck);
										foreach(Arc ownArc in ownArcs)
										{
											foreach(PointArray otherPolygon in otherPolygons)
											{
												envelopeData.AddLines(ownArc,this.BreadthOfBeam,otherPolygon);
											}
										}
									}
								}
								else if(aBeam.Type==BeamType.ArcType && aBeam.OffsetOfArc!=0.0)
								{
									List<PointArray> ownPolygons=this.GetPolygonPointsList(viewport,clipCheck);
									List<Arc> otherArcs=aBeam.GetArcs(viewport,clipCheck);
									foreach(PointArray ownPolygon in ownPolygons)
									{
										foreach(Arc otherArc in otherArcs)
										{
											envelopeData.AddLines(ownPolygon,otherArc,aBeam.BreadthOfBeam);
										}
									}
								}
								else if(this.CutAngle1==0.0 && this.CutAngle2==0.0 && aBeam.CutAngle1==0.0 && aBeam.CutAngle2==0.0 && this.HaunchStyle1!=HaunchStyle.LevelHaunch && this.HaunchStyle1!=HaunchStyle.LevelDrop && this.HaunchStyle1!=HaunchStyle.Drop && this.HaunchStyle2!=HaunchStyle.LevelHaunch && this.HaunchStyle2!=HaunchStyle.LevelDrop && this.HaunchStyle2!=HaunchStyle.Drop && aBeam.HaunchStyle1!=HaunchStyle.LevelHaunch && aBeam.HaunchStyle1!=HaunchStyle.LevelDrop && aBeam.HaunchStyle1!=HaunchStyle.Drop && aBeam.HaunchStyle2!=HaunchStyle.LevelHaunch && aBeam.HaunchStyle2!=HaunchStyle.LevelDrop && aBeam.HaunchStyle2!=HaunchStyle.Drop)
								{
									List<Rectangle> ownRectangles=this.GetRectangles(viewport,clipCheck);
									int i=0;
									// The guarded do-while acts as a for loop and skips an empty
									// list. Each shifted rectangle is stored back into the list so
									// the pairing below uses shifted values.
									if(i<ownRectangles.Count)
									{
										do
										{
											Rectangle ownRectangle=ownRectangles[i];
											ownRectangle+=ownOffset;
											ownRectangles[i]=ownRectangle;
											i++;
										}
										while(i<ownRectangles.Count);
									}

									List<Rectangle> otherRectangles=aBeam.GetRectangles(viewport,clipCheck);
									int j=0;
									if(j<otherRectangles.Count)
									{
										do
										{
											Rectangle otherRectangle=otherRectangles[j];
											otherRectangle+=otherOffset;
											otherRectangles[j]=otherRectangle;
											j++;
										}
										while(j<otherRectangles.Count);
									}

									foreach(Rectangle ownRectangle in ownRectangles)
									{
										foreach(Rectangle otherRectangle in otherRectangles)
										{
											envelopeData.AddLines(ownRectangle,otherRectangle);
										}
									}
								}
								else
								{
									// Fallback for cut or haunched beams: full outline polygons,
									// shifted the same way as the rectangles.
									List<PointArray> ownPolygons=this.GetPolygonPointsList(viewport,clipCheck);
									int k=0;
									if(k<ownPolygons.Count)
									{
										do
										{
											PointArray ownPolygon=ownPolygons[k];
											ownPolygon+=ownOffset;
											ownPolygons[k]=ownPolygon;
											k++;
										}
										while(k<ownPolygons.Count);
									}

									List<PointArray> otherPolygons=aBeam.GetPolygonPointsList(viewport,clipCheck);
									int l=0;
									if(l<otherPolygons.Count)
									{
										do
										{
											PointArray otherPolygon=otherPolygons[l];
											otherPolygon+=otherOffset;
											otherPolygons[l]=otherPolygon;
											l++;
										}
										while(l<otherPolygons.Count);
									}

									foreach(PointArray ownPolygon in ownPolygons)
									{
										foreach(PointArray otherPolygon in otherPolygons)
										{
											envelopeData.AddLines(ownPolygon,otherPolygon);
										}
									}
								}
							}
						}
					}
				}
				else if(entity.GetType()==typeof(APillar))
				{
					APillar aPillar=(APillar)entity;
					if(aPillar.Type==APillar.PillarType.HType && !isBeamPenetrationArea)
					{
						GC.KeepAlive(this);
					}
					else
					{
						Point zVector=Point.ZVector;
						if(!aPillar.Normal.IsParallel(zVector))
						{
							GC.KeepAlive(this);
						}
						else
						{
							// A pillar with a non-zero OffsetOfWidth or OffsetOfHeight adds no
							// lines.
							if(aPillar.OffsetOfWidth==0.0 && aPillar.OffsetOfHeight==0.0)
							{
								if(this.Type==BeamType.ArcType && this.OffsetOfArc!=0.0)
								{
									List<Arc> ownArcs=this.GetArcs(viewport,clipCheck);
									if(aPillar.Type==APillar.PillarType.Cylinder)
									{
										// In penetration mode a cylinder pillar is represented by
										// the edge outline of its rectangle rather than by its
										// circle.
										if(isBeamPenetrationArea)
										{
											foreach(Arc ownArc in ownArcs)
											{
												Rectangle pillarRectangle=aPillar.GetRectangle();
												envelopeData.AddLines(ownArc,this.BreadthOfBeam,pillarRectangle.GetEdgePointArray());
											}
										}
										else
										{
											foreach(Arc ownArc in ownArcs)
											{
												Circle pillarCircle=aPillar.GetCircle();
												envelopeData.AddLines(ownArc,this.BreadthOfBeam,pillarCircle);
											}
										}
									}
									else
									{
										foreach(Arc ownArc in ownArcs)
										{
											envelopeData.AddLines(ownArc,this.BreadthOfBeam,aPillar.GetPolygonPoints());
										}
									}
								}
								else if(aPillar.Type==APillar.PillarType.Cylinder)
								{
									// Penetration mode is the only case that applies offsets here.
									// The circle branch below uses the polygons unshifted.
									List<PointArray> ownPolygons=this.GetPolygonPointsList(viewport,clipCheck);
									if(isBeamPenetrationArea)
									{
										Rectangle pillarRectangle=aPillar.GetRectangle();
										PointArray pillarEdge=pillarRectangle.GetEdgePointArray();
										pillarEdge+=otherOffset;
										int index=0;
										if(index<ownPolygons.Count)
										{
											do
											{
												// Each own polygon is shifted in place just before
												// it is paired, while the pillar edge was shifted
												// once before the loop.
												ownPolygons[index]+=ownOffset;
												envelopeData.AddLines(ownPolygons[index],pillarEdge);
												index++;
											}
											while(index<ownPolygons.Count);
										}
									}
									else
									{
										foreach(PointArray ownPolygon in ownPolygons)
										{
											Circle pillarCircle=aPillar.GetCircle();
											envelopeData.AddLines(ownPolygon,pillarCircle);
										}
									}
								}
								else if(this.CutAngle1==0.0 && this.CutAngle2==0.0 && (this.HaunchStyle1!=HaunchStyle.LevelHaunch && this.HaunchStyle1!=HaunchStyle.LevelDrop || this.Breadth1==this.BreadthOfBeam) && (this.HaunchStyle2!=HaunchStyle.LevelHaunch && this.HaunchStyle2!=HaunchStyle.LevelDrop || this.Breadth2==this.BreadthOfBeam))
								{
									List<Rectangle> ownRectangles=this.GetRectangles(viewport,clipCheck);
									Rectangle pillarRectangle=aPillar.GetRectangle();
									pillarRectangle+=otherOffset;
									int index=0;
									if(index<ownRectangles.Count)
									{
										do
										{
											ownRectangles[index]+=ownOffset;
											envelopeData.AddLines(ownRectangles[index],pillarRectangle);
											index++;
										}
										while(index<ownRectangles.Count);
									}
								}
								else
								{
									List<PointArray> ownPolygons=this.GetPolygonPointsList(viewport,clipCheck);
									PointArray pillarPolygon=aPillar.GetPolygonPoints();
									pillarPolygon+=otherOffset;
									int index=0;
									if(index<ownPolygons.Count)
									{
										do
										{
											ownPolygons[index]+=ownOffset;
											envelopeData.AddLines(ownPolygons[index],pillarPolygon);
											index++;
										}
										while(index<ownPolygons.Count);
									}
								}
							}
							else
							{
								GC.KeepAlive(this);
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Sets CGHeight to 0 on each linked BeamPenetrationArea. Arc-shaped beams then remove this
		/// beam's linkage from the area, and H-type beams set CGHeight to WebThickness. A null or
		/// empty list does nothing, and IDs that do not resolve to a BeamPenetrationArea are
		/// skipped.
		/// </summary>
		public void LinkedBeamPenetrationAreaOptimization()
		{
		    List<uint> linkedList = GetLinkedList();
			if(linkedList != null && linkedList.Count != 0)
			{
                foreach(uint linkedID in linkedList)
				{
					BeamPenetrationArea beamPenetrationArea = FindEntity(linkedID) as BeamPenetrationArea;
					if(beamPenetrationArea != null)
					{
						beamPenetrationArea.CGHeight = 0.0;
						if(this.IsShapeArc())
						{
				            beamPenetrationArea.DeleteLinkageItems(ID);
						}
						else if(this.IsShapeHType())
						{
							beamPenetrationArea.CGHeight = this.WebThickness;
						}
					}
				}
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns default(Box) when the beam is not a penetration-area target. Otherwise it
		/// returns a box of Length by BreadthOfBeam by BackOfBeam along the beam's Vector and
		/// Normal, trimmed for cuts or offset back and shifted when external.
		/// </summary>
		public virtual Box GetBeamPenetrationAreaBaseBox()
		{
			Box result;
			if(this.IsBeamPenetrationAreaTarget==false)
			{
				result=default(Box);
			}
			else
			{
				// The centre sits BackOfBeam back from BasePoint along Normal.
				Point point=this.Normal*this.BackOfBeam;
				result=default(Box);
				result.Center=this.BasePoint-point;
				result.Vector=this.Vector;
				result.Normal=this.Normal;
				result.Width=this.Length;
				result.Height=this.BreadthOfBeam;
				result.Depth=this.BackOfBeam;
				// For the offset-of-back shape, the box axis is rebuilt from the upper edge
				// (LeftPointOfUpper to RightPointOfUpper). The normal is perpendicular to that
				// edge and YVector, and is flipped when it points against the beam's Normal.
				if(this.IsShapeOffsetOfBack())
				{
					Point leftPointOfUpper=this.LeftPointOfUpper;
					Point vector=(this.RightPointOfUpper-leftPointOfUpper).UnitVector();
					Point normal=Point.Cross(vector,this.YVector).UnitVector();
					if((normal.ComponentsOfVector(this.Normal))<0.0)
					{
						normal*=-1.0;
					}
					Point startOfWidth=default(Point);
					Point endOfWidth=default(Point);
					// When the upper edge rises (positive Z), the left end is LeftPointOfUpper and
					// the right end comes from Plane.Project of RightPointOfLower. Otherwise the
					// roles swap. Both ends are moved half BackOfBeam against the new normal.
					if(vector.Z>0.0)
					{
						Point rightPointOfUpper=this.RightPointOfUpper;
						Point projectedRight=Plane.Project(this.RightPointOfLower,vector,rightPointOfUpper);
						Point startOffset=normal*this.BackOfBeam*0.5;
						startOfWidth=(this.LeftPointOfUpper-startOffset);
						Point endOffset=normal*this.BackOfBeam*0.5;
						endOfWidth=projectedRight-endOffset;
					}
					else
					{
						Point leftPointOfUpper2=this.LeftPointOfUpper;
						Point projectedLeft=Plane.Project(this.LeftPointOfLower,vector,leftPointOfUpper2);
						Point startOffset=normal*this.BackOfBeam*0.5;
						startOfWidth=(projectedLeft-startOffset);
						Point endOffset=normal*this.BackOfBeam*0.5;
						endOfWidth=(this.RightPointOfUpper-endOffset);
					}
					result.Vector=vector;
					result.Normal=normal;
					result.Width=startOfWidth.Distance(endOfWidth);
					Point centerOffset=normal*this.BackOfBeam*0.5;
					// The centre is the midpoint of the two ends, moved a further half BackOfBeam,
					// so it is a full BackOfBeam back from the upper edge's midpoint.
					Point center=(startOfWidth+endOfWidth)*0.5-centerOffset;
					result.Center=center;
				}
				else
				{
					if(this.IsShapeLeftCut())
					{
						// The trim is tan(|CutAngle1|) times breadth. At 45 degrees and breadth
						// 300, Width loses 300 and Center moves 150 along Vector, so the opposite
						// end stays put. The right cut mirrors this by moving Center back.
						double leftCut=System.Math.Tan(Angle.ToRadian(System.Math.Abs(this.CutAngle1)))*this.BreadthOfBeam;
						result.Width-=leftCut;
						Point leftCutOffset=result.Vector*(leftCut*0.5);
						result.Center+=leftCutOffset;
					}
					if(this.IsShapeRightCut())
					{
						double rightCut=System.Math.Tan(Angle.ToRadian(System.Math.Abs(this.CutAngle2)))*this.BreadthOfBeam;
						result.Width-=rightCut;
						Point rightCutOffset=result.Vector*(rightCut*0.5);
						result.Center-=rightCutOffset;
					}
				}
				// The external shift is applied last and covers both shape branches.
				if(this.IsExternal)
				{
					Point externalBasePoint=this.ExternalBasePoint;
					result+=externalBasePoint;
				}
				GC.KeepAlive(this);
			}
			return result;
		}

		/// <summary>
		/// Penetration-area mode with clipping disabled.
		/// </summary>
		public void GetBorderOnArchitecture(Viewport viewport,ArchitectureEntity entity,EnvelopeData envelopeData)
		{
			this.GetAutoEnvelopeData(viewport,entity,false,envelopeData,true);
		}

		/// <summary>
		/// Only Cube beams yield a polyface. Other types return an empty list, never null.
		/// </summary>
		public List<Polyface> GetPolyfaceListForSupportFrameSticker()
		{
			List<Polyface> list=new List<Polyface>();
			List<Polyface> result;
			if(this.Type!=BeamType.Cube)
			{
				result=list;
			}
			else
			{
				Polyface item=new Polyface();
				item.Vector=this.Vector;
				item.Normal=this.Normal;
				item.Point=this.CenterPointOfLower;
				item.AddPoint(this.LeftTopPointOfLower);
				item.AddPoint(this.LeftBottomPointOfLower);
				item.AddPoint(this.RightBottomPointOfLower);
				item.AddPoint(this.RightTopPointOfLower);
				item.Normalize();
				Plane plane=default(Plane);
				// The plane is perpendicular to YVector and the end-to-start direction, and lies
				// BackOfBeamWithOffsetOfBack back from BasePoint.
				plane.Normal=Point.Cross(this.YVector,(this.StartPoint-this.EndPoint).UnitVector());
				plane.Point=this.BasePoint-this.Normal*this.BackOfBeamWithOffsetOfBack;
				// The lower face's points are taken relative to the plane, then each is projected
				// onto it along -Normal.
				PointArray points=item.GetPoints(plane);
				PointArray pointArray=new PointArray();
				int i=0;
				if(i<points.Count)
				{
					do
					{
						Point normal=-this.Normal;
						Point point=points[i];
						Point value=plane.Project(point,normal);
						pointArray.Add(value);
						i++;
					}
					while(i<points.Count);
				}

				Point projectionDirection=-this.Normal;
				Point projectedPoint=plane.Project(item.Point,projectionDirection);
				item.Point=projectedPoint;
				// The face is re-oriented to the plane, with Vector rebuilt from YVector so it
				// lies in the plane.
				item.Normal=plane.Normal;
				item.Vector=Point.Cross(this.YVector,plane.Normal).UnitVector();
				item.SetPoints(pointArray);
				// Prickle points are removed first. A clockwise loop is then reversed, so the
				// result is never clockwise.
				item.Vertexs.RemovePricklePoint(true);
				if(item.Vertexs.IsClockwise())
				{
					item.Vertexs.Reverse();
				}
				// The move by ExternalBasePoint happens whether or not the beam is external,
				// unlike the IsExternal check in GetBeamPenetrationAreaBaseBox.
				Point externalBasePoint=this.ExternalBasePoint;
				item.Move(externalBasePoint);
				list.Add(item);
				result=list;
				GC.KeepAlive(this);
			}
			return result;
		}

        /// <summary>
        /// Pen, hatch, paint and colour settings are copied from this beam. The upper face's
        /// offsets are upperPoint minus lowerPoint passed to Point.Valvavan, once with vector and
        /// once with the YVector of a rectangle identical to ShapeOfLower.
        /// </summary>
        public CubeLean GetHaunchCubeLean(Point lowerPoint, double lowerWidth, double lowerHeight, Point normal, Point vector, Point upperPoint, double upperWidth, double upperHeight, double depth)
		{
			return new CubeLean
			{
				PenColor = this.PenColor,
				PenPattern = this.PenPattern,
				PenWidth = this.PenWidth,
				HatchStyle = this.HatchStyle,
				HatchPitch = this.HatchPitch,
				HatchWidth = this.HatchWidth,
				Paint = this.Paint,
				CGColor = this.CGColor,
				ShapeOfLower = new Rectangle
				{
					Center = lowerPoint,
					Width = lowerWidth,
					Height = lowerHeight,
					Normal = normal,
					Vector = vector
				},
				WidthOfUpper = upperWidth,
				HeightOfUpper = upperHeight,
				Depth = depth,
				OffsetOfXVector = Point.Valvavan(upperPoint - lowerPoint, vector),
				OffsetOfYVector = Point.Valvavan(upperPoint - lowerPoint, new Rectangle
				{
					Center = lowerPoint,
					Width = lowerWidth,
					Height = lowerHeight,
					Normal = normal,
					Vector = vector
				}.YVector)
			};
		}

        /// <summary>
        /// Returns null unless both isShowBrokenFlag and HaveBrokenLine are true, so callers must
        /// handle null. The line uses the caller's pen pattern with this beam's colour and width.
        /// </summary>
        public Line GetBrokenLine(Point startPoint, Point endPoint, short penPattern, [MarshalAs(UnmanagedType.U1)] bool isShowBrokenFlag)
		{
			Line result;
			if(isShowBrokenFlag && this.HaveBrokenLine)
			{
				result=new Line
				{
					Shape=new Math.Line(startPoint,endPoint),
					PenColor=this.PenColor,
					PenWidth=this.PenWidth,
					PenPattern=penPattern,
					HL_NotHiddenInEntity=true
				};
				GC.KeepAlive(this);
			}
			else
			{
				result=null;
			}
			return result;
		}
    }
}
