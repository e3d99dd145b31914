/*
 * Turns an arc-shaped beam into clipped curved solids for drawing, exports beam geometry as
 * 37-slot CEQ string rows, and copies or serialises the beam's state. GetArchitectureCEQFormatList
 * chooses the export by file version and shape: arc beams go to GetArchitectureArcCEQFormatList
 * and give one or two rows, and all other beams give one row from GetArchitectureCubeCEQFormat.
 * The two CEQ builders follow the same slot layout: a shape code, width and height, shape
 * parameters, end points, and two direction vectors. Read and Write use the same keys in the same
 * order. In both, the haunch sections depend on whether each haunch is present, and the H-type
 * extras depend on IsShapeHType.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Math.Arc;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		/// <summary>
		/// Builds a CubeBend template for the beam and rebuilds the full arc of its lower face. It
		/// clips that arc against the viewport and adds one CubeBend per surviving piece to prims.
		/// If clipping leaves nothing, it returns false and prims is left unchanged.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool GetPrimitives_ArcType(IDrawingSurface drawingSurface, PrimitiveList prims, [MarshalAs(UnmanagedType.U1)] bool clipCheck, ref bool clipped)
		{
			CubeBend arcTypePrimitive = GetArcTypePrimitive(BasePoint, Length, OffsetOfArc, Vector, Normal);
			Arc arc = default(Arc);
			arc.StartAngle = 0.0;
			arc.SweepAngle = arcTypePrimitive.Theta;
			arc.Vector = arcTypePrimitive.ShapeOfLower.Vector;
			// The arc's plane normal is the reversed Y axis of the lower face, which sets the
			// direction in which positive sweep angles turn.
			arc.Normal = -arcTypePrimitive.ShapeOfLower.YVector;
			double deflection = arcTypePrimitive.Deflection;
			arc.Radius = deflection;
			// The centre is stepped back one radius along the face Vector, so the lower face
			// centre lies at angle 0 of the arc. The Deflection value serves as the radius.
			arc.Center = arcTypePrimitive.ShapeOfLower.Center - arcTypePrimitive.ShapeOfLower.Vector * deflection;
			ViewportClipBox.ClipArcResultList clipArcResultList = base.GetClipArcResult(ClipCutType, false, arc, drawingSurface, clipCheck, ref clipped);

			if (clipArcResultList.Count == 0)
			{
				// Keeps this object reachable until the method returns, as at the other exits in
				// this file.
				System.GC.KeepAlive(this);
				return false;
			}

			Point point = Point.ZVector;
			if (drawingSurface != null)
			{
				Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				point *= transformReverseMatrix;
			}
			point.IsParallel(Normal);
			foreach (ViewportClipBox.ClipArcResult clipArcResult in clipArcResultList)
			{
				// Each piece gets its own clone, so the template and the other pieces are never
				// changed. Vector and Y axis are rotated by the piece's start angle so the clone's
				// frame begins where the clipped piece begins.
				CubeBend cubeBend = arcTypePrimitive.Clone() as CubeBend;
				Point arcVector = clipArcResult.Arc.Vector;
				Point arcYVector = clipArcResult.Arc.YVector;
				arcVector.RotateV(clipArcResult.Arc.Normal, clipArcResult.Arc.StartAngle);
				arcYVector.RotateV(clipArcResult.Arc.Normal, clipArcResult.Arc.StartAngle);
				cubeBend.ShapeOfLower.Vector = arcVector;
				cubeBend.ShapeOfLower.Normal = arcYVector;
				cubeBend.Theta = clipArcResult.Arc.SweepAngle;
				cubeBend.Deflection = clipArcResult.Arc.Radius;
				// The clipped arc's start point becomes the new face centre, which matches the
				// frame rotated above.
				cubeBend.ShapeOfLower.Center = clipArcResult.Arc.S;
				prims.Add(cubeBend);
			}
			System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Returns null for file versions below 4.0, so callers must handle a null list. Otherwise
		/// the list holds one row for a straight beam, or one or two rows for an arc beam.
		/// </summary>
		public override List<string[]> GetArchitectureCEQFormatList(double fileVersion, Viewport activeViewport, [MarshalAs(UnmanagedType.U1)] bool isIfcLoad)
		{
			if (fileVersion < 4.0)
			{
				return null;
			}
			List<string[]> list;
			if (IsShapeArc())
			{
				list = GetArchitectureArcCEQFormatList(fileVersion, activeViewport, isIfcLoad);
			}
			else
			{
				list = new List<string[]>();
				string[] architectureCubeCEQFormat = GetArchitectureCubeCEQFormat(fileVersion, activeViewport, isIfcLoad);
				list.Add(architectureCubeCEQFormat);
			}
			System.GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Fills one 37-slot row. Slots 0 and 1 are not set and stay null. Slot 3 holds the shape
		/// code, slots 6 to 11 hold the shape parameters, slots 24 to 26 hold the points, slot 29
		/// the unit direction and slot 30 the side vector.
		/// </summary>
		public string[] GetArchitectureCubeCEQFormat(double fileVersion, Viewport activeViewport, [MarshalAs(UnmanagedType.U1)] bool isIfcLoad)
		{
			string[] array = new string[37];
			Point point = this.Normal * this.OffsetOfBack * 0.5;
			Point point2 = this.Vector * (this.Length * 0.5);
			// The start point lies half the length back along Vector and half OffsetOfBack down
			// along Normal, and the end point is the mirror of it. For example, base (0,0,0),
			// Vector (1,0,0), Length 6000, Normal (0,0,1) and OffsetOfBack 600 give a start of
			// (-3000,0,-300) and an end of (3000,0,300).
			Point point3 = this.BasePoint - point2 - point;
			Point point4 = this.Normal * this.OffsetOfBack * 0.5;
			Point point5 = this.Vector * (this.Length * 0.5);
			Point point6 = this.BasePoint + point5 + point4;
			array[2] = "2";
			string text = "W=" + this.BreadthOfBeam;
			array[4] = text;
			string heightField = "H=" + this.BackOfBeam;
			array[5] = heightField;
			array[6] = "0";
			array[7] = "0";
			array[8] = "0";
			array[9] = "0";
			array[10] = "0";
			array[11] = "0";
			// H-type beams keep HaunchStyle.None here. That matters for the downward-normal test
			// further below.
			HaunchStyle haunchStyle = HaunchStyle.None;
			if (this.IsShapeHType())
			{
				// Shape code 7 is the H type, with web and flange thickness in slots 6 and 7.
				array[3] = "7";
				string webField = "T1=" + this.WebThickness;
				array[6] = webField;
				string flangeField = "T2=" + this.FlangeThickness;
				array[7] = flangeField;
			}
			else
			{
				double endLength1 = 0.0;
				double endLength2 = 0.0;
				double endBack1 = 0.0;
				double endBack2 = 0.0;
				double offset11 = 0.0;
				double offset21 = 0.0;
				double offset12 = 0.0;
				double value = 0.0;
				// Each haunched end is checked on its own. Haunch and Drop styles compare the
				// haunch depth with the beam depth, and the level styles compare the haunch
				// breadth with the beam breadth. If the haunch is not larger, that end's length is
				// reset to 0.
				haunchStyle = this.GetCEQHaunchStyle();
				if (haunchStyle != HaunchStyle.None)
				{
					if (this.IsShapeLeftHaunch())
					{
						HaunchValues haunchValues = this.haunch1;
						endLength1 = haunchValues.length;
						if (haunchStyle != HaunchStyle.Drop && haunchStyle != HaunchStyle.Haunch)
						{
							if (haunchValues.breadth > this.BreadthOfBeam)
							{
								HaunchValues haunchValues2 = this.haunch1;
								double haunchBreadth = haunchValues2.breadth;
								double beamBreadth = this.breadthOfBeam;
								// The split of extra breadth between the two sides comes from the
								// haunch's breadth offset. For example, haunch breadth 500, beam
								// breadth 300 and offsetOfBreadth 20 give O11 = 250 - 20 - 150 =
								// 80 and O12 = 500 - 300 - 80 = 120. The two offsets always add up
								// to the haunch breadth minus the beam breadth.
								offset11 = haunchBreadth * 0.5 - haunchValues2.offsetOfBreadth - beamBreadth * 0.5;
								offset12 = haunchBreadth - beamBreadth - offset11;
							}
							else
							{
								endLength1 = 0.0;
							}
						}
						else if (haunchValues.back > this.BackOfBeam)
						{
							// endBack1 is set only when the haunch is deeper than the beam.
							// Otherwise it stays 0 and the length is cleared as well.
							endBack1 = this.haunch1.back;
						}
						else
						{
							endLength1 = 0.0;
						}
					}
					if (this.IsShapeRightHaunch())
					{
						HaunchValues haunchValues3 = this.haunch2;
						endLength2 = haunchValues3.length;
						if (haunchStyle != HaunchStyle.Drop && haunchStyle != HaunchStyle.Haunch)
						{
							if (haunchValues3.breadth > this.BreadthOfBeam)
							{
								HaunchValues haunchValues4 = this.haunch2;
								double haunchBreadth2 = haunchValues4.breadth;
								double beamBreadth2 = this.breadthOfBeam;
								// Same breadth split as the first end, worked out with haunch2.
								offset21 = haunchBreadth2 * 0.5 - haunchValues4.offsetOfBreadth - beamBreadth2 * 0.5;
								value = haunchBreadth2 - beamBreadth2 - offset21;
							}
							else
							{
								endLength2 = 0.0;
							}
						}
						else if (haunchValues3.back > this.BackOfBeam)
						{
							endBack2 = this.haunch2.back;
						}
						else
						{
							endLength2 = 0.0;
						}
					}
					// Shape codes are 2 for Haunch, 4 for Drop, 3 for LevelHaunch and 5 for
					// LevelDrop. Vertical styles write lengths and depths, and level styles write
					// lengths and the four side offsets.
					string[] columns = array;
					if (haunchStyle == HaunchStyle.Haunch)
					{
						columns[3] = "2";
						columns[6] = "L1=" + endLength1;
						columns[7] = "H1=" + endBack1;
						columns[8] = "L2=" + endLength2;
						columns[9] = "H2=" + endBack2;
					}
					else if (haunchStyle == HaunchStyle.Drop)
					{
						columns[3] = "4";
						columns[6] = "L1=" + endLength1;
						columns[7] = "H1=" + endBack1;
						columns[8] = "L2=" + endLength2;
						columns[9] = "H2=" + endBack2;
					}
					else if (haunchStyle == HaunchStyle.LevelHaunch)
					{
						columns[3] = "3";
						columns[6] = "L1=" + endLength1;
						columns[7] = "L2=" + endLength2;
						columns[8] = "O11=" + offset11;
						columns[9] = "O12=" + offset12;
						columns[10] = "O21=" + offset21;
						columns[11] = "O22=" + value;
					}
					else if (haunchStyle == HaunchStyle.LevelDrop)
					{
						columns[3] = "5";
						columns[6] = "L1=" + endLength1;
						columns[7] = "L2=" + endLength2;
						columns[8] = "O11=" + offset11;
						columns[9] = "O12=" + offset12;
						columns[10] = "O21=" + offset21;
						columns[11] = "O22=" + value;
					}
				}
				else
				{
					// Code 1 is a plain rectangular beam with no haunch.
					array[3] = "1";
				}
			}
			// The unit direction from start to end is taken before any shift. A shift below moves
			// both points by the same amount, so it would not change this vector anyway.
			Point point7 = point6 - point3;
			Point point8 = point7.UnitVector();
			Point point9 = -this.YVector;
			Point zVector = Point.ZVector;
			Point normal = this.Normal;
			// When the normal points down (Z component below -0.001), only the H-type, plain and
			// level-style beams are changed. Their side vector is reversed, and both points are
			// moved by BackOfBeam against the normal, which is upward. For example, Normal
			// (0,0,-1) with BackOfBeam 700 raises both points by 700 in Z. Haunch and Drop beams
			// are left unshifted.
			if (normal.ComponentsOfVector(zVector) < -0.001 && (this.IsShapeHType() || haunchStyle == HaunchStyle.None || haunchStyle == HaunchStyle.LevelHaunch || haunchStyle == HaunchStyle.LevelDrop))
			{
				point9.Reverse();
				Point point10 = this.Normal * this.BackOfBeam;
				point3 -= point10;
				Point point11 = this.Normal * this.BackOfBeam;
				point6 -= point11;
			}
			array[12] = "0";
			array[13] = "0";
			array[14] = "0";
			array[15] = "0";
			array[16] = "0";
			array[17] = "0";
			array[18] = "0";
			array[19] = "0";
			array[20] = "0";
			array[21] = "0";
			array[22] = "0";
			array[23] = "0";
			// The start point fills both slot 24 and slot 25, and the end point goes in slot 26.
			array[24] = point3.ToCEQString();
			array[25] = point3.ToCEQString();
			array[26] = point6.ToCEQString();
			array[27] = "0";
			array[28] = "0";
			array[29] = point8.ToCEQString();
			array[30] = point9.ToCEQString();
			array[31] = "0";
			array[32] = "0";
			array[33] = "0";
			array[34] = "0";
			// Files before version 7.0 get "0" in the last two slots, and newer versions get empty
			// strings.
			if (fileVersion < 7.0)
			{
				array[35] = "0";
				array[36] = "0";
			}
			else
			{
				array[35] = "";
				array[36] = "";
			}
			System.GC.KeepAlive(this);
			return array;
		}

		/// <summary>
		/// Builds shape-code-6 rows for an arc beam, with the radius in slot 6. Each row writes the
		/// arc end point E in slots 24 and 25 and the start point S in slot 26. directions holds
		/// the slot 29 vector for each row, and slot 30 is recomputed for each row.
		/// </summary>
		public List<string[]> GetArchitectureArcCEQFormatList(double fileVersion, Viewport activeViewport, [MarshalAs(UnmanagedType.U1)] bool isIfcLoad)
		{
			List<string[]> list = new List<string[]>();
			List<Arc> arcs = new List<Arc>();
			List<Point> directions = new List<Point>();
			Arc arc = this.GetArc();
			Point point = default(Point);
			Point point2 = default(Point);
			bool offsetNegative;
			// Offsets within 0.001 of zero count as non-negative.
			if (this.offsetOfArc < -0.001)
			{
				offsetNegative = true;
			}
			else
			{
				offsetNegative = false;
			}
			Point normal = this.Normal;
			bool reverseArc;
			// reverseArc is true when exactly one of these holds: the normal points down, or the
			// offset is negative. For example, a normal Z of -1 with offset 200 gives true, and a
			// normal Z of -1 with offset -200 gives false.
			if (normal.Z < -0.001)
			{
				reverseArc = !offsetNegative;
			}
			else
			{
				reverseArc = offsetNegative;
			}
			if (reverseArc)
			{
				// Points Vector from the centre to the former end point and flips the normal. The
				// sweep then runs the other way from there.
				Point point3 = arc.E - arc.Center;
				Point point4 = point3.UnitVector();
				arc.Vector = point4;
				arc.Normal.Reverse();
			}
			// Reference side for the first direction: YVector, or its negation when the arc offset
			// is negative.
			Point point5 = this.YVector;
			if (this.offsetOfArc < -0.001)
			{
				point5 = -this.YVector;
			}
			Point e = arc.E;
			Point point6 = arc.Center - e;
			// The first direction is perpendicular both to the line from E toward the centre and
			// to the beam normal. It is turned around if it points against the reference side.
			point = point6.UnitVector();
			Point point7 = Point.Cross(point, this.normal);
			point2 = point7.UnitVector();
			if (point2.ComponentsOfVector(point5) < -0.001)
			{
				point2.Reverse();
			}
			directions.Add(point2);
			Point zVector = Point.ZVector;
			Point normal2 = this.Normal;
			// With a downward normal the arc centre is raised by BackOfBeam. Unlike the
			// straight-beam case, this does not depend on any shape style.
			if (normal2.ComponentsOfVector(zVector) < -0.001)
			{
				Point point8 = this.Normal * this.BackOfBeam;
				arc.Center -= point8;
			}
			double sweepAngle = arc.SweepAngle;
			// Sweeps over 180 degrees are split into two equal halves. For example, 240 degrees
			// gives a first half starting at 120 and sweeping 120, and a second half starting at 0
			// and sweeping 120. Each half gets its own direction in directions, so directions always has the
			// same count as arcs.
			if (sweepAngle > 180.0)
			{
				double halfSweep = sweepAngle * 0.5;
				arc.StartAngle = halfSweep;
				arc.SweepAngle = halfSweep;
				Arc arc2 = default(Arc);
				arc2.Center = arc.Center;
				arc2.Vector = arc.Vector;
				arc2.Normal = arc.Normal;
				arc2.Radius = arc.Radius;
				arc2.StartAngle = 0.0;
				arc2.SweepAngle = halfSweep;
				arcs.Add(arc);
				arcs.Add(arc2);
				// The second half's direction is the beam Vector, negated when the arc was
				// reversed.
				point2 = this.Vector;
				if (reverseArc)
				{
					point2 = -this.Vector;
				}
				directions.Add(point2);
			}
			else
			{
				arcs.Add(arc);
			}
			int arcIndex = 0;
			// arcs always holds at least one arc here. The guard only keeps the do-while loop
			// from running on an empty list.
			if (0 < arcs.Count)
			{
				do
				{
					string[] array = new string[37];
					array[2] = "2";
					array[3] = "6";
					string text = "W=" + this.BreadthOfBeam;
					array[4] = text;
					string heightField = "H=" + this.BackOfBeam;
					array[5] = heightField;
					array[6] = "R=" + arcs[arcIndex].Radius;
					array[7] = "0";
					array[8] = "0";
					array[9] = "0";
					array[10] = "0";
					array[11] = "0";
					array[12] = "0";
					array[13] = "0";
					array[14] = "0";
					array[15] = "0";
					array[16] = "0";
					array[17] = "0";
					array[18] = "0";
					array[19] = "0";
					array[20] = "0";
					array[21] = "0";
					array[22] = "0";
					array[23] = "0";
					array[24] = arcs[arcIndex].E.ToCEQString();
					array[25] = arcs[arcIndex].E.ToCEQString();
					array[26] = arcs[arcIndex].S.ToCEQString();
					array[27] = "0";
					array[28] = "0";
					// The side vector for each row is the unit vector from that row's end point E
					// toward its centre, so each half of a split arc gets its own.
					point6 = arcs[arcIndex].Center - arcs[arcIndex].E;
					point = point6.UnitVector();
					array[29] = directions[arcIndex].ToCEQString();
					array[30] = point.ToCEQString();
					array[31] = "0";
					array[32] = "0";
					array[33] = "0";
					array[34] = "0";
					if (fileVersion < 7.0)
					{
						array[35] = "0";
						array[36] = "0";
					}
					else
					{
						array[35] = "";
						array[36] = "";
					}
					list.Add(array);
					arcIndex++;
				}
				while (arcIndex < arcs.Count);
			}
			System.GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Creates a fresh ABeam and fills it through Copy, so Clone copies exactly the state that
		/// Copy copies.
		/// </summary>
		public override DbEntity Clone()
		{
			DbEntity dbEntity = new ABeam();
			dbEntity.Copy(this);
			return dbEntity as ABeam;
		}

		/// <summary>
		/// Base state is copied first. Beam fields are copied only when the source is an ABeam; for
		/// any other entity only the base state changes. Each haunch gets a new HaunchValues with
		/// all seven values copied, and the resist cover setting is cloned, so the copy shares
		/// neither with the source.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			ABeam aBeam = sourceEntity as ABeam;
			if (aBeam != null)
			{
				this.type = aBeam.type;
				this.basePoint = aBeam.basePoint;
				this.baseFloorName = aBeam.baseFloorName;
				this.vector = aBeam.vector;
				this.normal = aBeam.normal;
				this.breadthOfBeam = aBeam.breadthOfBeam;
				this.backOfBeam = aBeam.backOfBeam;
				this.length = aBeam.length;
				this.offsetOfBack = aBeam.offsetOfBack;
				this.offsetOfArc = aBeam.offsetOfArc;
				this.cutVector1 = aBeam.cutVector1;
				this.cutVector2 = aBeam.cutVector2;
				this.webThickness = aBeam.webThickness;
				this.flangeThickness = aBeam.flangeThickness;
				this.paint = aBeam.paint;
				this.cgColor = aBeam.cgColor;
				this.penColor = aBeam.penColor;
				this.penWidth = aBeam.penWidth;
				this.penPattern = aBeam.penPattern;
				this.hatchStyle = aBeam.hatchStyle;
				this.hatchPitch = aBeam.hatchPitch;
				this.hatchWidth = aBeam.hatchWidth;
				this.haveBrokenLine = aBeam.haveBrokenLine;
				if (aBeam.haunch1 != null)
				{
					HaunchValues haunchValues = new HaunchValues();
					this.haunch1 = haunchValues;
					haunchValues.style = aBeam.haunch1.style;
					this.haunch1.length = aBeam.haunch1.length;
					this.haunch1.straightLength = aBeam.haunch1.straightLength;
					this.haunch1.breadth = aBeam.haunch1.breadth;
					this.haunch1.levelLength = aBeam.haunch1.levelLength;
					this.haunch1.back = aBeam.haunch1.back;
					this.haunch1.offsetOfBreadth = aBeam.haunch1.offsetOfBreadth;
				}
				else
				{
					this.haunch1 = null;
				}
				if (aBeam.haunch2 != null)
				{
					HaunchValues haunchValues2 = new HaunchValues();
					this.haunch2 = haunchValues2;
					haunchValues2.style = aBeam.haunch2.style;
					this.haunch2.length = aBeam.haunch2.length;
					this.haunch2.straightLength = aBeam.haunch2.straightLength;
					this.haunch2.breadth = aBeam.haunch2.breadth;
					this.haunch2.levelLength = aBeam.haunch2.levelLength;
					this.haunch2.back = aBeam.haunch2.back;
					this.haunch2.offsetOfBreadth = aBeam.haunch2.offsetOfBreadth;
				}
				else
				{
					this.haunch2 = null;
				}
				this.resistCover = aBeam.resistCover;
				ResistCoverSetting resistCoverSetting = aBeam.resistCoverSetting;
				if (resistCoverSetting != null)
				{
					this.resistCoverSetting = resistCoverSetting.Clone() as ResistCoverSetting;
				}
				else
				{
					this.resistCoverSetting = null;
				}
				this.beamNumberCode = aBeam.beamNumberCode;
				this.beamNumberSubCode = aBeam.beamNumberSubCode;
				this.searchFloorName = aBeam.searchFloorName;
				this.isUserInput = aBeam.isUserInput;
				this.userInputDistance = aBeam.userInputDistance;
			}
		}

		/// <summary>
		/// Reads keys in the same order and under the same conditions that Write uses.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			reader.ReadEnum<BeamType>("BeamType", ref this.type);
			reader.ReadPoint("BasePoint", ref this.basePoint);
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
			reader.ReadVector("Vector", ref this.vector);
			reader.ReadVector("Normal", ref this.normal);
			reader.ReadDouble("BreadthOfBeam", ref this.breadthOfBeam);
			reader.ReadDouble("BackOfBeam", ref this.backOfBeam);
			reader.ReadDouble("Length", ref this.length);
			reader.ReadDouble("OffsetOfBack", ref this.offsetOfBack);
			reader.ReadDouble("OffsetOfArc", ref this.offsetOfArc);
			reader.ReadVector("CutVector1", ref this.cutVector1);
			reader.ReadVector("CutVector2", ref this.cutVector2);
			reader.ReadDouble("WebThickness", ref this.webThickness);
			reader.ReadDouble("FlangeThickness", ref this.flangeThickness);
			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			reader.ReadInt16("HatchStyle", ref this.hatchStyle);
			reader.ReadSingle("HatchPitch", ref this.hatchPitch);
			reader.ReadInt16("HatchWidth", ref this.hatchWidth);
			reader.ReadEnum<PaintFlags>("Paint", ref this.paint);
			// When ReadUInt32 reports false for CGColor, the colour is taken from the application
			// palette entry at PenColor if that index is enabled, and is 0 otherwise.
			if (!reader.ReadUInt32("CGColor", ref this.cgColor))
			{
				short colorIndex = this.penColor;
				if (ValleLia.Application.Colors.IsEnableIndex((int)colorIndex))
				{
					int colorIndex2 = (int)this.penColor;
					this.cgColor = (uint)ValleLia.Application.Colors[colorIndex2].Color.ToArgb();
				}
				else
				{
					this.cgColor = 0u;
				}
			}
			reader.ReadBoolean("HaveBrokenLine", ref this.haveBrokenLine);
			// A HaunchValues is created first because its style is read by reference into it. If
			// the style is None, the object is dropped to null and none of that haunch's size keys
			// are read.
			HaunchValues haunchValues = new HaunchValues();
			this.haunch1 = haunchValues;
			reader.ReadEnum<HaunchStyle>("HaunchStyle1", ref haunchValues.style);
			if (this.haunch1.style != HaunchStyle.None)
			{
				reader.ReadDouble("HaunchLength1", ref this.haunch1.length);
				reader.ReadDouble("Breadth1", ref this.haunch1.breadth);
				reader.ReadDouble("OffsetOfBreadth1", ref this.haunch1.offsetOfBreadth);
				reader.ReadDouble("Back1", ref this.haunch1.back);
			}
			else
			{
				this.haunch1 = null;
			}
			HaunchValues haunchValues2 = new HaunchValues();
			this.haunch2 = haunchValues2;
			reader.ReadEnum<HaunchStyle>("HaunchStyle2", ref haunchValues2.style);
			if (this.haunch2.style != HaunchStyle.None)
			{
				reader.ReadDouble("HaunchLength2", ref this.haunch2.length);
				reader.ReadDouble("Breadth2", ref this.haunch2.breadth);
				reader.ReadDouble("OffsetOfBreadth2", ref this.haunch2.offsetOfBreadth);
				reader.ReadDouble("Back2", ref this.haunch2.back);
			}
			else
			{
				this.haunch2 = null;
			}
			// H-type beams carry extra keys. For each haunch present, its style is overwritten by
			// the HaunchStyle1HType or HaunchStyle2HType value and the straight and level lengths
			// are read. Then the resist cover flag is read, and a new setting is read only when
			// the flag is true.
			if (this.IsShapeHType())
			{
				HaunchValues haunchValues3 = this.haunch1;
				if (haunchValues3 != null)
				{
					reader.ReadEnum<HaunchStyle>("HaunchStyle1HType", ref haunchValues3.style);
					reader.ReadDouble("HaunchStraightLength1", ref this.haunch1.straightLength);
					reader.ReadDouble("LevelHaunchLength1", ref this.haunch1.levelLength);
				}
				HaunchValues haunchValues4 = this.haunch2;
				if (haunchValues4 != null)
				{
					reader.ReadEnum<HaunchStyle>("HaunchStyle2HType", ref haunchValues4.style);
					reader.ReadDouble("HaunchStraightLength2", ref this.haunch2.straightLength);
					reader.ReadDouble("LevelHaunchLength2", ref this.haunch2.levelLength);
				}
				reader.ReadBoolean("IsResistCoverSetting", ref this.resistCover);
				if (this.resistCover)
				{
					ResistCoverSetting resistCoverSetting = new ResistCoverSetting();
					this.resistCoverSetting = resistCoverSetting;
					resistCoverSetting.Read(reader, "ResistCoverSetting");
				}
			}
			// Beam number, user input and search floor keys are read for every beam type, after
			// the type-specific section.
			reader.ReadString("BeamNumberCode", ref this.beamNumberCode);
			reader.ReadString("BeamNumberSubCode", ref this.beamNumberSubCode);
			reader.ReadBoolean("IsUserInput", ref this.isUserInput);
			reader.ReadDouble("UserInputDistance", ref this.userInputDistance);
			reader.ReadString("SearchFloorName", ref this.searchFloorName);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the keys Read expects, in the same order.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WriteEnum<BeamType>("BeamType", this.type);
			writer.WritePoint("BasePoint", this.basePoint);
			writer.WriteString("BaseFloorName", this.baseFloorName);
			writer.WriteVector("Vector", this.vector);
			writer.WriteVector("Normal", this.normal);
			writer.WriteDouble("BreadthOfBeam", this.breadthOfBeam);
			writer.WriteDouble("BackOfBeam", this.backOfBeam);
			writer.WriteDouble("Length", this.length);
			writer.WriteDouble("OffsetOfBack", this.offsetOfBack);
			writer.WriteDouble("OffsetOfArc", this.offsetOfArc);
			writer.WriteVector("CutVector1", this.cutVector1);
			writer.WriteVector("CutVector2", this.cutVector2);
			writer.WriteDouble("WebThickness", this.webThickness);
			writer.WriteDouble("FlangeThickness", this.flangeThickness);
			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteInt16("HatchStyle", this.hatchStyle);
			writer.WriteSingle("HatchPitch", this.hatchPitch);
			writer.WriteInt16("HatchWidth", this.hatchWidth);
			writer.WriteEnum<PaintFlags>("Paint", this.paint);
			writer.WriteUInt32("CGColor", this.cgColor);
			writer.WriteBoolean("HaveBrokenLine", this.haveBrokenLine);
			HaunchValues haunchValues = this.haunch1;
			if (haunchValues != null)
			{
				writer.WriteEnum<HaunchStyle>("HaunchStyle1", haunchValues.style);
				writer.WriteDouble("HaunchLength1", this.haunch1.length);
				writer.WriteDouble("Breadth1", this.haunch1.breadth);
				writer.WriteDouble("OffsetOfBreadth1", this.haunch1.offsetOfBreadth);
				writer.WriteDouble("Back1", this.haunch1.back);
			}
			else
			{
				// A missing haunch is written as style None alone, and Read turns that back into a
				// null haunch.
				writer.WriteEnum<HaunchStyle>("HaunchStyle1", HaunchStyle.None);
			}
			HaunchValues haunchValues2 = this.haunch2;
			if (haunchValues2 != null)
			{
				writer.WriteEnum<HaunchStyle>("HaunchStyle2", haunchValues2.style);
				writer.WriteDouble("HaunchLength2", this.haunch2.length);
				writer.WriteDouble("Breadth2", this.haunch2.breadth);
				writer.WriteDouble("OffsetOfBreadth2", this.haunch2.offsetOfBreadth);
				writer.WriteDouble("Back2", this.haunch2.back);
			}
			else
			{
				writer.WriteEnum<HaunchStyle>("HaunchStyle2", HaunchStyle.None);
			}
			// The H-type section mirrors Read. The resist cover setting itself is written only
			// when the flag is true and a setting object exists, and it is passed the database's
			// viewports.
			if (this.IsShapeHType())
			{
				HaunchValues haunchValues3 = this.haunch1;
				if (haunchValues3 != null)
				{
					writer.WriteEnum<HaunchStyle>("HaunchStyle1HType", haunchValues3.style);
					writer.WriteDouble("HaunchStraightLength1", this.haunch1.straightLength);
					writer.WriteDouble("LevelHaunchLength1", this.haunch1.levelLength);
				}
				HaunchValues haunchValues4 = this.haunch2;
				if (haunchValues4 != null)
				{
					writer.WriteEnum<HaunchStyle>("HaunchStyle2HType", haunchValues4.style);
					writer.WriteDouble("HaunchStraightLength2", this.haunch2.straightLength);
					writer.WriteDouble("LevelHaunchLength2", this.haunch2.levelLength);
				}
				writer.WriteBoolean("IsResistCoverSetting", this.IsResistCover);
				if (this.resistCoverSetting != null && this.IsResistCover)
				{
					this.resistCoverSetting.Write(writer, base.Database.Viewports, "ResistCoverSetting");
				}
			}
			// These trailing keys are written for every beam type.
			writer.WriteString("BeamNumberCode", this.beamNumberCode);
			writer.WriteString("BeamNumberSubCode", this.beamNumberSubCode);
			writer.WriteBoolean("IsUserInput", this.isUserInput);
			writer.WriteDouble("UserInputDistance", this.userInputDistance);
			writer.WriteString("SearchFloorName", this.searchFloorName);
			System.GC.KeepAlive(this);
		}
	}
}
