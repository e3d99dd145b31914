/*
 * Computes what a beam hands to the rest of the program: the box around a route crossing an
 * arc-shaped beam, export selection labels, IFC primitives, trimmed envelope data, auto-envelope
 * ranges, interference items, and the move, rotate, scale and reverse edits. Most results are
 * built either from GetPrimitives or from the beam's polygon, rectangle or arc outline. Whether
 * the beam counts as curved is decided by Type == ArcType together with a non-zero OffsetOfArc in
 * the envelope code, but by IsShapeArc in the sleeve box. Each of the four edits calls Backup
 * before changing any field and ends by applying the same transformation to the manual envelope
 * data, so the beam and its envelope stay in step.
 */
using System;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Primitives;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		/// <summary>
		/// For curved beams, returns a box around the point where the route line meets the beam's
		/// lower arc, sized to the beam section plus a 10-unit margin on each side. For any other
		/// shape it returns the plain bounding box.
		/// </summary>
		public override Math.Box GetSleeveBoundingBox(Point routeVector, Point routePoint, bool isMaxBox)
		{
			if (IsShapeArc())
			{
				// The first primitive of a curved beam is read as its CubeBend. The arc is then
				// rebuilt from it: it sweeps Theta about the lower face's Y vector, and its centre
				// sits Deflection back along the lower face vector.
				CubeBend bend = GetPrimitives(null)[0] as CubeBend;

				Arc arc = new Arc();
				arc.StartAngle = 0;
				arc.SweepAngle = bend.Theta;
				arc.Vector = bend.ShapeOfLower.Vector;
				arc.Vector.RotateV(-bend.ShapeOfLower.YVector, bend.Theta);
				arc.Normal = bend.ShapeOfLower.YVector;
				arc.Radius = bend.Deflection;
				arc.Center = bend.ShapeOfLower.Center - bend.ShapeOfLower.Vector * bend.Deflection;
				
				Point s = routePoint;
				Point e = routePoint + routeVector;
				// The route is treated as the line from routePoint to routePoint + routeVector.
				// Zero crossings, or more than two, fall through to an empty box.
				PointArray array = arc.GetCrossPoint(s, e);
				Point cross;
				if (array.Count == 1)
				{
					cross = array[0];
				}
				else if (array.Count == 2)
				{
					Point a = array[0];
					Line l1 = new Line(s, a);
					Point v1 = l1.Vector;
					double l1l2Angle = (-routeVector).Angle(v1);
					
					Point b = array[0];
					double l1cpDistance = s.Distance(b);
					
					Point c = array[1];
					Line l2 = new Line(s, c);
					Point v2 = l2.Vector;
					double l2l3Angle = (-routeVector).Angle(v2);
					
					Point d = array[1];
					double l2cpDistance = s.Distance(d);
					
					// With two crossings, the direction from s to each crossing is compared with
					// the reversed route vector. If the two angles differ by more than 45, the
					// crossing lying more against the route is used. Otherwise the crossing nearer
					// to s is used.
					if (System.Math.Abs(l1l2Angle - l2l3Angle) > 45.0)
					{
						if (l1l2Angle < l2l3Angle)
						{
							cross = array[0];
						}
						else
						{
							cross = array[1];
						}
					}
					else
					{
						if (l1cpDistance < l2cpDistance)
						{
							cross = array[0];
						}
						else
						{
							cross = array[1];
						}
					}
				}
				else
				{
					GC.KeepAlive(this);
					return (new Math.Box());
				}

				Math.Box box = new Math.Box();
				Line line = new Line(arc.Center, cross);
				Point l = line.Vector;
				// The box normal runs from the arc centre to the crossing. Its width direction is
				// perpendicular both to that normal and to the beam's own Normal.
				box.Normal = l;
				Point temp = Normal;
				Point r = Point.Cross(box.Normal, temp);
				Point uv = r.UnitVector();
				box.Vector = uv;
				
				// The centre is moved back from the crossing along the box normal by half the
				// breadth plus 10. Depth = breadth + 20 then spans the section with a 10 margin on
				// each side.
				double width = breadthOfBeam * 0.5 + 10.0;
				Point vw = box.Normal * width;
				Point po = cross - vw;
				box.Center = po;
				box.Depth = breadthOfBeam + 20.0;
				box.Height = backOfBeam;
				
				Point p1s = arc.Center + box.Vector;
				// Crossings of the arc with the line from the centre along the box width direction
				// show how much of the arc lies across the box. These crossings choose which width
				// rule applies below.
				PointArray lc = arc.GetCrossPoint(arc.Center, p1s);
				
				double l1w, l2w;
				
				Point d1s = arc.S;
				Point vs = arc.Center - d1s;
				Point r1s = vs.UnitVector() * (breadthOfBeam * 0.5 + 10.0);
				// l1w and l2w are Point.Valvavan values, measured against box.Vector, for the
				// arc's start and end points after each is pulled inward by half the breadth plus
				// 10, relative to the crossing.
				l1w = Point.Valvavan((arc.S + r1s) - cross, box.Vector);

				Point d1e = arc.E;
				Point ve = arc.Center - d1e;
				Point r1e = ve.UnitVector() * (breadthOfBeam * 0.5 + 10.0);
				l2w = Point.Valvavan((arc.E + r1e) - cross, box.Vector);

				// Two crossings give a width symmetric about the centre: twice the absolute value
				// of the first crossing's measure.
				if (lc.Count == 2)
				{
					Point lc1l = lc[0] - arc.Center;
					double w = Point.Valvavan(lc1l, box.Vector);
					box.Width = System.Math.Abs(w) * 2.0;
				}
				else if (lc.Count == 1)
				{
					double lc1l = Point.Valvavan(lc[0] - box.Center, box.Vector);

					double w;
					// With one crossing, the end measure chosen lies on the opposite side of lc1l
					// where one exists. For example, with lc1l = 40 and l1w = -20, w = -20, so the
					// width is 60 and the centre shifts by +10.
					if (lc1l > 0.0)
					{
						if (l1w < 0.0)
						{
							w = l1w;
						}
						else
						{
							w = l2w;
						}
					}
					else
					{
						if (l1w >= 0.0)
						{
							w = l1w;
						}
						else
						{
							w = l2w;
						}
					}
					box.Width = System.Math.Abs(w) + System.Math.Abs(lc1l);
					Point vc = box.Vector * ((w + lc1l) * 0.5);
					box.Center += vc;
				}
				else
				{
					// With no crossing, the box spans between the two pulled-in ends. For example,
					// l1w = -30 and l2w = 50 give a width of 80 and shift the centre by +10.
					box.Width = System.Math.Abs(l2w) + System.Math.Abs(l1w);
					Point vc = box.Vector * ((l2w + l1w) * 0.5);
					box.Center += vc;
				}

				GC.KeepAlive(this);
				return(box);
			}
			
			return(GetBoundingBox());
		}
        
        public override bool IsExpSelItem()
        {
			return(true);
        }

		public override string GetExpSelFloor()
		{
			return(BaseFloorName);
		}

		public override string GetExpSelGroup()
		{
			// The group label is EntityType and Type joined by a backslash.
			string s =  EntityType + "\\" + Type.ToString();
			GC.KeepAlive(this);
			return(s);
		}

		public override string GetExpSelItem()
		{
			// The item label adds the section as breadth×back. For example, breadth 300 and back
			// 600 end in "\300×600".
			string s = EntityType + "\\" + Type.ToString() + "\\" + breadthOfBeam + "×" + backOfBeam;
			GC.KeepAlive(this);
			return(s);
		}
		
		/// <summary>
		/// Copies the beam's primitives for IFC output. The first primitive alone is replaced by an
		/// ordinary Cube when it is an IFC swept shape of the exact type CubeLean; subclasses of
		/// CubeLean are not replaced.
		/// </summary>
		public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
		{
			PrimitiveList prList = new PrimitiveList();
			PrimitiveList pList = GetPrimitives(null, false, false, false);
			
			for (int i = 0; i < pList.Count; i++)
			{
				Primitive p = pList[i];
				if (i == 0 && p.IsIfcSweptShape() && p.GetType() == typeof(CubeLean))
				{
					CubeLean cubeLean = p as CubeLean;
					Cube cube = new Cube();
					
					// Only the drawing attributes are carried over from the CubeLean. The geometry
					// is rebuilt from the beam's own dimensions.
					cube.PenColor = cubeLean.PenColor;
					cube.PenPattern = cubeLean.PenPattern;
					cube.PenWidth = cubeLean.PenWidth;
					cube.HatchStyle = cubeLean.HatchStyle;
					cube.HatchPitch = cubeLean.HatchPitch;
					cube.HatchWidth = cubeLean.HatchWidth;
					cube.Paint = cubeLean.Paint;
					cube.CGColor = cubeLean.CGColor;

					Point upVector = Vector * (Length * 0.5);
					Point wLength = Normal * (BackOfBeam * 0.5);
					// The lower face centre starts half a Length back along Vector from BasePoint
					// and half a BackOfBeam down along Normal. The cube is extruded along Vector
					// by Length, with face normal Vector and face vector YVector.
					Point newCenter = BasePoint - wLength - upVector;

					cube.ShapeOfLower.Center = newCenter;
					cube.ShapeOfLower.Width = BreadthOfBeam;
					cube.ShapeOfLower.Height = BackOfBeam;
					cube.Depth = Length;
					
					cube.ShapeOfLower.Vector = YVector;
					cube.ShapeOfLower.Normal = Vector;
					
					// Haunch lengths are cut out of the cube. For example, with Length 6000,
					// HaunchLength1 500 and HaunchLength2 300, the depth becomes 5200 and the
					// start moves 500 along the axis.
					if (IsShapeLeftHaunch())
					{
						double w = cube.Depth;
						cube.Depth = w - HaunchLength1;
						Point hv = cube.ShapeOfLower.Normal * (HaunchLength1);
						cube.ShapeOfLower.Center += hv;
					}
					if (IsShapeRightHaunch())
					{
						double w = cube.Depth;
						cube.Depth = w - HaunchLength2;
					}
					
					prList.Add(cube);
				}
				else
				{
					prList.Add(p);
				}
			}
			
			GC.KeepAlive(this);
			return(prList);
		}
		
		/// <summary>
		/// Returns null for null or empty input. Otherwise it returns a copy of the envelope lines
		/// with the lines flagged by the beam's primitives removed.
		/// </summary>
		public override EnvelopeData GetNormalizedEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			if (envelopeData != null && !envelopeData.IsEmpty)
			{
				EnvelopeData workEnvelopeData = envelopeData.Clone();
				// Only the work copy is transformed to the drawing surface for checking.
				// StartCheck must come before the primitive checks and EndCheck after them,
				// because EndCheck yields one flag per line.
				workEnvelopeData.Transform(drawingSurface, false);
				workEnvelopeData.StartCheck();

				PrimitiveList primitives = GetPrimitives(drawingSurface);
				if (primitives != null && primitives.Count > 0)
				{
					foreach (Primitive primitive in primitives)
					{
						primitive.CheckEnvelopeData(drawingSurface, workEnvelopeData);
					}
				}

				bool[] check = workEnvelopeData.EndCheck();
				// The flags are applied to a fresh clone of the untransformed input rather than to
				// the work copy. The returned lines therefore keep the input's coordinates.
				EnvelopeData postprocessEnvelopeData = envelopeData.Clone();
				postprocessEnvelopeData.RemoveLines(check);

				GC.KeepAlive(this);
				return(postprocessEnvelopeData);
			}

			GC.KeepAlive(this);
			return(null);
		}

		/// <summary>
		/// Decides whether an envelope can be found automatically between this beam and another
		/// vertical-normal beam or pillar. H-type members, non-vertical normals and any other
		/// entity type all return false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]public override bool EnableAutoEnvelopeTarget(ArchitectureEntity entity)
		{
			if (Type == BeamType.HType) return(false);

			Point zAxis = Point.ZVector;
			Point thisNormal = Normal;
			if (thisNormal.IsParallel(zAxis) == false)
			{
				GC.KeepAlive(this);
				return(false);
			}
			
			// The exact type is compared, so subclasses of ABeam or APillar fall through to false.
			if (entity.GetType() == typeof(ABeam))
			{
				ABeam beam = entity as ABeam;
				if (beam.Type == BeamType.HType) return(false);

				Point wZAxis = Point.ZVector;
				Point wNormal = beam.Normal;
				if (wNormal.IsParallel(wZAxis) == false)
				{
					GC.KeepAlive(this);
					return(false);
				}
				
				// Only the narrower or equal beam of a pair is checked, so a wider beam returns
				// false here.
				if (breadthOfBeam <= beam.BreadthOfBeam)
				{
					// The FindEnvelopeLine overload is chosen by outline. A curved beam with a
					// non-zero OffsetOfArc is passed as its arc and breadth. A plain box, with no
					// cut angles and haunches absent or level with unchanged breadth, is passed as
					// a rectangle. Anything else is passed as a polygon.
					if (Type == BeamType.ArcType && OffsetOfArc != 0.0)
					{
						if (beam.Type == BeamType.ArcType && beam.OffsetOfArc != 0.0)
						{
							Arc arc1 = beam.GetArc();
							bool r = EnvelopeData.FindEnvelopeLine(GetArc(), breadthOfBeam, arc1, beam.BreadthOfBeam);
							GC.KeepAlive(this);
							return(r);
						}
						else
						{
							bool r = EnvelopeData.FindEnvelopeLine(GetArc(), breadthOfBeam, beam.GetPolygonPoints());
							GC.KeepAlive(this);
							return(r);
						}
					}
					else if (beam.Type == BeamType.ArcType && beam.OffsetOfArc != 0.0)
					{
						Arc arc1 = beam.GetArc();
						bool r = EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), arc1, beam.BreadthOfBeam);
						GC.KeepAlive(this);
						return(r);
					}
					else if (CutAngle1 == 0.0 &&
						CutAngle2 == 0.0 &&
						beam.CutAngle1 == 0.0 && 
						beam.CutAngle2 == 0.0 &&
						(HaunchStyle1 == HaunchStyle.None || 
							((HaunchStyle1 == HaunchStyle.LevelHaunch || HaunchStyle1 == HaunchStyle.LevelDrop) && Breadth1 == BreadthOfBeam)) &&
						(HaunchStyle2 == HaunchStyle.None || 
							((HaunchStyle2 == HaunchStyle.LevelHaunch || HaunchStyle2 == HaunchStyle.LevelDrop) && Breadth2 == BreadthOfBeam)) &&
						(beam.HaunchStyle1 == HaunchStyle.None ||
							((beam.HaunchStyle1 == HaunchStyle.LevelHaunch || beam.HaunchStyle1 == HaunchStyle.LevelDrop) && beam.Breadth1 == beam.BreadthOfBeam)) &&
						(beam.HaunchStyle2 == HaunchStyle.None ||
							((beam.HaunchStyle2 == HaunchStyle.LevelHaunch || beam.HaunchStyle2 == HaunchStyle.LevelDrop) && beam.Breadth2 == beam.BreadthOfBeam)))
					{
						Rectangle rect2 = beam.GetRectangle();
						bool r = EnvelopeData.FindEnvelopeLine(GetRectangle(), rect2);
						GC.KeepAlive(this);
						return(r);
					}
					else
					{
						bool r = EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), beam.GetPolygonPoints());
						GC.KeepAlive(this);
						return(r);
					}
				}
			}
			else if (entity.GetType() == typeof(APillar))
			{
				APillar pillar = entity as APillar;
				if (pillar.Type == APillar.PillarType.HType) {
					GC.KeepAlive(this);
					return (false);
				}

				Point wZAxis = Point.ZVector;
				Point wNormal = pillar.Normal;
				if (wNormal.IsParallel(wZAxis) == false)
				{
					GC.KeepAlive(this);
					return(false);
				}
				
				// Pillars are checked only when both their offsets are zero. A cylinder is passed
				// as its circle.
				if (pillar.OffsetOfWidth == 0.0 && pillar.OffsetOfHeight == 0.0)
				{
					if (Type == BeamType.ArcType && OffsetOfArc != 0.0)
					{
						if (pillar.Type == APillar.PillarType.Cylinder)
						{
							Circle cir = pillar.GetCircle();
							bool r = EnvelopeData.FindEnvelopeLine(GetArc(), breadthOfBeam, cir);
							GC.KeepAlive(this);
							return(r);
						}
						else
						{
							bool r = EnvelopeData.FindEnvelopeLine(GetArc(), breadthOfBeam, pillar.GetPolygonPoints());
							GC.KeepAlive(this);
							return(r);
						}
					}
					else if (pillar.Type == APillar.PillarType.Cylinder)
					{
						Circle cir = pillar.GetCircle();
						bool r = EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), cir);
						GC.KeepAlive(this);
						return(r);
					}
					else if (CutAngle1 == 0.0 &&
						CutAngle2 == 0.0 &&
						(HaunchStyle1 == HaunchStyle.None ||
							((HaunchStyle1 == HaunchStyle.LevelHaunch || HaunchStyle1 == HaunchStyle.LevelDrop) && Breadth1 == BreadthOfBeam)) &&
						(HaunchStyle2 == HaunchStyle.None ||
							((HaunchStyle2 == HaunchStyle.LevelHaunch || HaunchStyle2 == HaunchStyle.LevelDrop) && Breadth2 == BreadthOfBeam)))
					{
						Rectangle rect2 = pillar.GetRectangle();
						bool r = EnvelopeData.FindEnvelopeLine(GetRectangle(), rect2);
						GC.KeepAlive(this);
						return(r);
					}
					else
					{
						bool r = EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), pillar.GetPolygonPoints());
						GC.KeepAlive(this);
						return(r);
					}
				}
			}
			
			GC.KeepAlive(this);
			return(false);
		}

		/// <summary>
		/// Builds the search range for auto-envelopes: a Z band through the beam's depth and an XY
		/// rectangle around its plan, each padded by epsilonEnvAuto.
		/// </summary>
		public override AutoEnvelopeRangeInfo CreateAutoEnvelopeRangeInfo()
		{
			AutoEnvelopeRangeInfo info = new AutoEnvelopeRangeInfo();
			info.Entity = this;

			// When the normal points down, the depth lies above the upper centre; otherwise it
			// lies below. For example, with Normal up, upper Z 3000 and depth 600, Z runs from
			// 2400+ε to 3000−ε.
			if (Normal.Z < 0.0)
			{
				info.Minimum.Z = CenterPointOfUpper.Z + epsilonEnvAuto;
				info.Maximum.Z = CenterPointOfUpper.Z + BackOfBeamWithOffsetOfBack - epsilonEnvAuto;
			}
			else
			{
				info.Minimum.Z = CenterPointOfUpper.Z - BackOfBeamWithOffsetOfBack + epsilonEnvAuto;
				info.Maximum.Z = CenterPointOfUpper.Z - epsilonEnvAuto;
			}

			// A back offset widens both ends by half its absolute size.
			if (IsShapeOffsetOfBack())
			{
				info.Minimum.Z -= System.Math.Abs(OffsetOfBack) * 0.5;
				info.Maximum.Z += System.Math.Abs(OffsetOfBack) * 0.5;
			}
			else
			{
				// Without a back offset, the deeper haunch extends the far end of the band by its
				// Back minus the beam depth. For example, Back1 900 with a depth of 600 extends it
				// by 300; a shallower haunch makes the offset negative and narrows the band
				// instead.
				double max = 0.0;
				
				if (IsShapeLeftHaunch() || IsShapeRightHaunch())
				{
					if (IsShapeLeftHaunch()) max = Back1;
					if (IsShapeRightHaunch())
					{
						if (max < Back2) max = Back2;
					}
					
					if (Normal.Z < 0)
					{
						double offset = max - BackOfBeamWithOffsetOfBack;
						info.Maximum.Z += offset;
					}
					else
					{
						double offset = max - BackOfBeamWithOffsetOfBack;
						info.Minimum.Z -= offset;
					}
				}
			}

			Point cPoint = new Point();
			// Only an H-type beam whose Vector equals the X or Y axis, with no cut angles and
			// haunches none or level, takes the simple rectangle around CenterPointOfLower. Length
			// and breadth swap between X and Y according to the axis.
			bool parallelX = Vector == Point.XVector;
			bool parallelY = Vector == Point.YVector;
			if (Type == BeamType.HType &&
				((parallelX || parallelY) &&
					CutAngle1 == 0.0 &&
					CutAngle2 == 0.0 &&
					(HaunchStyle1 == HaunchStyle.None ||
						HaunchStyle1 == HaunchStyle.LevelHaunch ||
						HaunchStyle1 == HaunchStyle.LevelDrop) &&
					(HaunchStyle2 == HaunchStyle.None ||
						HaunchStyle2 == HaunchStyle.LevelHaunch ||
						HaunchStyle2 == HaunchStyle.LevelDrop)))
			{
				cPoint = CenterPointOfLower;

				double xLength;
				double yLength;

				if (parallelY)
				{
					xLength = BreadthOfBeam * 0.5;
					yLength = Length * 0.5;
				}
				else
				{
					xLength = Length * 0.5;
					yLength = BreadthOfBeam * 0.5;
				}
				
				info.Minimum.X = cPoint.X - xLength - epsilonEnvAuto;
				info.Minimum.Y = cPoint.Y - yLength - epsilonEnvAuto;
				info.Maximum.X = cPoint.X + xLength + epsilonEnvAuto;
				info.Maximum.Y = cPoint.Y + yLength + epsilonEnvAuto;

				GC.KeepAlive(this);
				return(info);
			}

			// A curved beam takes a square around the arc centre with half-size radius + half
			// breadth, which covers the whole circle.
			if (Type == BeamType.ArcType && OffsetOfArc != 0.0)
			{
				Arc arc = GetArc();
				double r = BreadthOfBeam * 0.5 + arc.Radius;
				cPoint = arc.Center;

				double xLength = r;
				double yLength = r;
				
				info.Minimum.X = cPoint.X - xLength - epsilonEnvAuto;
				info.Minimum.Y = cPoint.Y - yLength - epsilonEnvAuto;
				info.Maximum.X = cPoint.X + xLength + epsilonEnvAuto;
				info.Maximum.Y = cPoint.Y + yLength + epsilonEnvAuto;

				GC.KeepAlive(this);
				return(info);
			}
			
			// Everything else uses the min and max of the polygon points. The first point seeds
			// both extremes, so the polygon must not be empty.
			PointArray pArray = GetPolygonPoints();
			Point ptr = pArray[0];
			double max_X = ptr.X, min_X = max_X;
			double max_Y = ptr.Y, min_Y = max_Y;
			for (int i = 1; i < pArray.Count; i++)
			{
				Point p = pArray[i];
				double x = p.X;
				double y = p.Y;
				if (x > max_X) max_X = x; else if (x < min_X) min_X = x;
				if (y > max_Y) max_Y = y; else if (y < min_Y) min_Y = y;
			}

			cPoint.X = (min_X + max_X) * 0.5;
			cPoint.Y = (min_Y + max_Y) * 0.5;
			double xxLength = (max_X - min_X) * 0.5;
			double yyLength = (max_Y - min_Y) * 0.5;

			info.Minimum.X = cPoint.X - xxLength - epsilonEnvAuto;
			info.Minimum.Y = cPoint.Y - yyLength - epsilonEnvAuto;
			info.Maximum.X = cPoint.X + xxLength + epsilonEnvAuto;
			info.Maximum.Y = cPoint.Y + yyLength + epsilonEnvAuto;
			
			GC.KeepAlive(this);
			return(info);
		}
		
		public override InterferenceItem GetInterferenceItem(double[] clearances, bool insulation, bool resistCover)
		{
			InterferenceItem interferenceItem = null;
			InterferenceDrawingSurface drawingSurface = new InterferenceDrawingSurface();
			// Primitives are generated on an InterferenceDrawingSurface with resistCover passed
			// through. The result is null only when GetPrimitives returns null.
			PrimitiveList pList = GetPrimitives(drawingSurface, resistCover, false, false);
			if (pList != null)
			{
				interferenceItem = new InterferenceItem(this, pList);
			}
			
			return(interferenceItem);
		}
		
		public override InterferenceFilterCategory InterferenceFilterCategory => InterferenceFilterCategory.Beam;

		public override Point GetInterferenceNormal()
		{
			return(Normal);
		}

		public override Point GetInterferenceVector()
		{
			return(Vector);
		}

		public virtual void Move(MoveArg arg)
		{
			// Backup is called before any field changes in each edit.
			Backup();
			
			basePoint += arg.MoveVector;

			MoveManualEnvelopeData(arg);
		}
		
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

			// The base point is moved so that arg.BasePoint is the origin, rotated, then moved
			// back. Direction vectors and both cut vectors are rotated only, never translated.
			basePoint -= arg.BasePoint;
			
			basePoint *= arg.RotateMatrix;
			normal *= arg.RotateMatrix;
			vector *= arg.RotateMatrix;
			cutVector1 *= arg.RotateMatrix;
			cutVector2 *= arg.RotateMatrix;

			basePoint += arg.BasePoint;

			RotateManualEnvelopeData(arg);
		}
		
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

			// Lengths, offsets, thicknesses and haunch dimensions are scaled by the same factor
			// about arg.BasePoint. Direction vectors and angles are left unchanged.
			basePoint -= arg.BasePoint;
			
			basePoint *= arg.Scale;
			breadthOfBeam *= arg.Scale;
			backOfBeam *= arg.Scale;
			length *= arg.Scale;
			offsetOfBack *= arg.Scale;
			offsetOfArc *= arg.Scale;
			webThickness *= arg.Scale;
			flangeThickness *= arg.Scale;
			if (haunch1 != null)
			{
				haunch1.breadth *= arg.Scale;
				haunch1.back *= arg.Scale;
				haunch1.offsetOfBreadth *= arg.Scale;
				haunch1.length *= arg.Scale;
			}
			if (haunch2 != null)
			{
				haunch2.breadth *= arg.Scale;
				haunch2.back *= arg.Scale;
				haunch2.offsetOfBreadth *= arg.Scale;
				haunch2.length *= arg.Scale;
			}
			
			basePoint += arg.BasePoint;

			ScaleManualEnvelopeData(arg);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

			basePoint -= arg.BasePoint;
			
			basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			// The axis is flipped before mirroring, so the beam's ends trade places. For that
			// reason the cut vectors and haunches are swapped between ends and the back offset is
			// negated.
			vector.Reverse();
			vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			cutVector1.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			cutVector2.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			Point temp = cutVector2;
			cutVector2 = cutVector1;
			cutVector1 = temp;
			HaunchValues workHaunch = haunch2;
			haunch2 = haunch1;
			haunch1 = workHaunch;
			offsetOfBack = -offsetOfBack;
			
			basePoint += arg.BasePoint;

			ReverseManualEnvelopeData(arg);
		}

		/// <summary>
		/// Builds the list with no drawing surface.
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			return(GetPrimitives(null));
		}
	}
}
