/*
 * Turns a CEQ duct-fitting record into DuctJoint parameters and connector geometry. Items whose
 * BECodeL and BECodeS match a listed pair go to CEQDuct_SetParameterElbow. Any other item is
 * matched on its four-character BECode string. Each string branch measures distances from
 * connector 0 along the facility's Major, Minor or Normal vector and writes them, with values read
 * from shape data, into item.Duct.Parameters. It then sets each connector's direction and the
 * facility's NodeBasePoint. A final step sets the T16 flag from Thickness2 for most matched codes,
 * and the returned boolean tells the caller whether the item was recognised.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
	{

		/// <summary>
		/// Returns true when the item's code is handled; on false this method has written no
		/// parameter or connector. It changes item.Duct.Parameters and item.Facility in place, and
		/// each branch expects ConnectItems to hold as many entries as the indexes it uses, up to
		/// four for 0401.
		/// </summary>
		public static bool CEQDuct_SetParameter(CEQItem item)
		{
			bool result = false;
			CEQFacilityItem fac;
			CEQDuctItem dct;

			dct = item.Duct;
			fac = item.Facility;

			// The numeric BECodeL/BECodeS pair is checked first. BECodeS 7, or any value outside
			// the list, leaves result false, so the string checks below still run for that item.
			switch (item.BECodeL)
			{
				case 1:
					{
						switch (item.BECodeS)
						{
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6:
							case 8:
							case 9:
							case 10:
							case 11:
							case 12:
								result = true;
								// The elbow routine does all the elbow work and the string
								// branches are skipped. The T16 step at the end still runs unless
								// BECode is one of the codes excluded there.
								CEQDuct_SetParameterElbow(item);
								break;
						}
					}
					break;
			}
			// BECode is read once for the outer checks, though some inner checks read item.BECode
			// again.
			string bECode = item.BECode;
			if (!result)
			{
				// Every branch repeats one measurement: p1 is one unit along MajorVector from
				// connector 0, Line.Project gives connector 1's foot on that axis, and the
				// distance is the run along the axis rounded to two places. Example: connector 0
				// at (0,0,0), connector 1 at (1000,300,0) and MajorVector (1,0,0) give p2
				// (1000,0,0) and length 1000.00.
				if ((bECode == "0201") || (bECode == "0204"))//L_Auto
				{
					result = true;
					// This branch stores its flags and CeqLength as strings, while most later
					// branches use set_Double.
					item.Duct.Parameters["CurvatureMax"] = "True";
					item.Duct.Parameters["DisplayMark"] = "True";
					item.Duct.Parameters["Curvature"] = "1.0";
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					// -- Data --
					item.Duct.Parameters["CeqLength"] = length.ToString();
					// NA and NB from shape data are copied across unchanged as the two straight
					// lengths.
					item.Duct.Parameters.set_Double("StraightLength1", dct.ShapeDatas.get_Double("NA"));
					item.Duct.Parameters.set_Double("StraightLength2", dct.ShapeDatas.get_Double("NB"));
					// -- Facility --
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				}
				else if ((bECode == "0705"))//L_Other
				{
					result = true;
					// Same axial run as above, written to Length as a string instead of CeqLength.
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					// -- Data --
					item.Duct.Parameters["Length"] = length.ToString();
					item.Duct.Parameters.set_Double("StraightLength1", dct.ShapeDatas.get_Double("NA"));
					item.Duct.Parameters.set_Double("StraightLength2", dct.ShapeDatas.get_Double("NB"));
					// -- Facility --
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				}
				else if ((bECode == "0801"))//L_Gozui
				{
					// Only Length is written here; no straight lengths are copied for this code.
					result = true;
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					// -- Data --
					item.Duct.Parameters.set_Double("Length", length);
					// -- Facility --
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				}
				else if ((bECode == "0804"))//R_Joint
				{
					result = true;
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					// -- Data --
					item.Duct.Parameters.set_Double("Length", length);
					item.Duct.Parameters.set_Double("StraightLength1", dct.ShapeDatas.get_Double("NA"));
					item.Duct.Parameters.set_Double("StraightLength2", dct.ShapeDatas.get_Double("NB"));
					// -- Facility --
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				}
				else if ((bECode == "0302"))//E_Chuzuri
				{
					// CeqLength is the only data value; the connector vectors and base point
					// follow the same pattern as the branches above.
					result = true;
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					// -- Data --
					item.Duct.Parameters.set_Double("CeqLength", length);
					// -- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
					item.Facility.NodeBasePoint = fac.ConnectItems[0].Point;
				}
				else if ((bECode == "0303"))//E_Zuri
				{
					// Same as the previous branch, plus the NA and NB straight lengths.
					result = true;
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					// -- Data --
					item.Duct.Parameters.set_Double("CeqLength", length);
					item.Duct.Parameters.set_Double("StraightLength1", dct.ShapeDatas.get_Double("NA"));
					item.Duct.Parameters.set_Double("StraightLength2", dct.ShapeDatas.get_Double("NB"));
					// -- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
					item.Facility.NodeBasePoint = fac.ConnectItems[0].Point;
				}
				else if (((bECode == "0502") || (bECode == "0510") || (bECode == "0511")))//E_FiveR(SR, LR)
				{
					// Three-connector branch. The X lengths are runs along MajorVector to
					// connectors 1 and 2, and the Y lengths are runs along MinorVector. Each is
					// reduced by half of a width from shape data.
					result = true;
					// -- Data --
					double topA = dct.ShapeDatas.get_Double("WA");
					double topB = dct.ShapeDatas.get_Double("WB");
					double topC = dct.ShapeDatas.get_Double("WC");

					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					// Example: a run of 800 to connector 1 with WB 200 gives LengthX2 = 800 - 100
					// = 700. Connector 2 uses WC the same way for LengthX1.
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topB * 0.5;
					item.Duct.Parameters.set_Double("LengthX2", length);

					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topC * 0.5;
					item.Duct.Parameters.set_Double("LengthX1", length);

					// p1 now sits one unit along MinorVector and is reused for both Y lengths;
					// both subtract half of WA, not WB or WC.
					p1 = fac.ConnectItems[0].Point + fac.MinorVector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topA * 0.5;
					item.Duct.Parameters.set_Double("LengthY2", length);

					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topA * 0.5;
					item.Duct.Parameters.set_Double("LengthY1", length);

					// -- Elbow --
					if (item.BECode == "0502")
					{
						item.Duct.Parameters["ElbowType2"] = "RR";
					}
					else if (item.BECode == "0511")
					{
						item.Duct.Parameters["ElbowType2"] = "LR";
					}
					else if (item.BECode == "0510")
					{
						item.Duct.Parameters["ElbowType2"] = "SR";
						// For 0510 only, each inside radius is the smaller of that side's LX and
						// LY values. For example, LXB 150 and LYB 120 give 120.
						double length1 = System.Math.Min(dct.ShapeDatas.get_Double("LXB"), dct.ShapeDatas.get_Double("LYB"));
						double length2 = System.Math.Min(dct.ShapeDatas.get_Double("LXC"), dct.ShapeDatas.get_Double("LYC"));
						item.Duct.Parameters["CurveRadiusOfInside2"] = length1.ToString();
						item.Duct.Parameters["CurveRadiusOfInside1"] = length2.ToString();
					}

					double distributeSize = dct.ShapeDatas.get_Double("SB");
					// Distribution is written only when SB lies strictly between 0 and WA;
					// otherwise this branch sets no Distribution key. Example: WA 600 and SB 200
					// give sizes 200 and 400.
					if (0.0 < distributeSize && distributeSize < topA)
					{
						item.Duct.Parameters["Distribution"] = "2";
						item.Duct.Parameters.set_Double("DistributeSize1", distributeSize);
						item.Duct.Parameters.set_Double("DistributeSize2", topA - distributeSize);
						item.Duct.Parameters.set_Point("DirectionVector", item.Facility.MinorVector);
					}

					//-- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					// The directions must be set here first, because the rotation and the lines
					// below read ConnectItems[n].Vector.
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
					item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
					// RB and RC are read with 90.0 supplied as the fallback. Connector 1 is turned
					// by +RB and connector 2 by -RC about NormalVector, so the two branches turn
					// to opposite sides.
					double angle1 = dct.ShapeDatas.GetDouble("RB", 90.0);
					double angle2 = dct.ShapeDatas.GetDouble("RC", 90.0);
					item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, angle1);
					item.Facility.ConnectItems[2].Vector.RotateV(item.Facility.NormalVector, angle2 * -1.0);

					// NodeBasePoint is taken as line3.S from GetCrossPoint of connector 0's axis
					// and connector 1's axis. It depends on the vectors assigned just above.
					CEQConnectItem connector = item.Facility.ConnectItems[0];
					Point point = connector.Point + connector.Vector;
					Line line = new Line(item.Facility.ConnectItems[0].Point, point);
					CEQConnectItem connector2 = item.Facility.ConnectItems[1];
					Point point2 = connector2.Point + connector2.Vector;
					Line line2 = new Line(item.Facility.ConnectItems[1].Point, point2);
					Line line3 = new Line();
					line.GetCrossPoint(line2, ref line3);
					item.Facility.NodeBasePoint = line3.S;
				}
				else if ((bECode == "0509"))//E_FiveT3
				{
					// Here connector 2 is measured along NormalVector (LengthZ2, less half of HA)
					// instead of MinorVector, and its X length uses HC as the width.
					result = true;
					// -- Data --
					double topA = dct.ShapeDatas.get_Double("WA");
					double topB = dct.ShapeDatas.get_Double("WB");
					double topD = dct.ShapeDatas.get_Double("HA");
					double topE = dct.ShapeDatas.get_Double("HC");

					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topB * 0.5;
					item.Duct.Parameters.set_Double("LengthX1", length);
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topE * 0.5;
					item.Duct.Parameters.set_Double("LengthX2", length);

					p1 = fac.ConnectItems[0].Point + fac.MinorVector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topA * 0.5;
					item.Duct.Parameters.set_Double("LengthY1", length);

					// The p2 from this projection is used again below to choose connector 2's
					// direction.
					p1 = fac.ConnectItems[0].Point + fac.NormalVector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topD * 0.5;
					item.Duct.Parameters.set_Double("LengthZ2", length);

					// -- Elbow --
					item.Duct.Parameters["ElbowType2"] = "RR";

					double distributeSize = dct.ShapeDatas.get_Double("SB");
					// An SB below 1.0 counts as no distribution (0). Otherwise Distribution is 2
					// with a single DistributeSize, unlike the two-size form in the branch above.
					if (distributeSize < 1.0)
					{
						item.Duct.Parameters.set_Double("Distribution", 0);
					}
					else
					{
						item.Duct.Parameters.set_Double("Distribution", 2.0);
						item.Duct.Parameters.set_Double("DistributeSize", distributeSize);
					}

					// -- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
					double angle = dct.ShapeDatas.GetDouble("RB", 90.0);
					item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, angle);

					// vector2 runs from connector 0 to connector 2's foot on the normal axis. The
					// sign of its component along NormalVector decides whether connector 2 points
					// with or against NormalVector.
					Point vector2 = p2 - fac.ConnectItems[0].Point;
					if (vector2.ComponentsOfVector(item.Facility.NormalVector) < 0)
					{
						Point cVector3 = -item.Facility.NormalVector;
						item.Facility.ConnectItems[2].Vector = cVector3;
					}
					else
					{
						item.Facility.ConnectItems[2].Vector = item.Facility.NormalVector;
					}
					Line line = new Line(item.Facility.ConnectItems[0].Point, item.Facility.ConnectItems[0].Point + item.Facility.ConnectItems[0].Vector);
					Line line2 = new Line(item.Facility.ConnectItems[1].Point, item.Facility.ConnectItems[1].Point + item.Facility.ConnectItems[1].Vector);
					Line line3 = new Line();
					line.GetCrossPoint(line2, ref line3);
					item.Facility.NodeBasePoint = line3.S;
				}
				else if ((bECode == "0508"))//E_S_Curve
				{
					// Both lengths are plain runs along MajorVector, to connector 1 and connector
					// 2, with no width subtracted.
					result = true;
					// -- Data --
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					item.Duct.Parameters.set_Double("Length1", length);

					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					item.Duct.Parameters.set_Double("Length2", length);

					double distributeSize = dct.ShapeDatas.get_Double("SB");
					if (distributeSize < 1.0)
					{
						item.Duct.Parameters.set_Double("Distribution", 0);
					}
					else
					{
						item.Duct.Parameters.set_Double("Distribution", 2);
						item.Duct.Parameters.set_Double("DistributeSize", distributeSize);
					}
					// FGSR and FGSC each choose the straight type for their own side: exactly 0
					// gives Hopper, and any other value gives Scurve.
					if (dct.ShapeDatas.get_Double("FGSR") == 0)
					{
						item.Duct.Parameters["StraightType1"] = "Hopper";
					}
					else
					{
						item.Duct.Parameters["StraightType1"] = "Scurve";
					}

					if (dct.ShapeDatas.get_Double("FGSC") == 0)
					{
						item.Duct.Parameters["StraightType2"] = "Hopper";
					}
					else
					{
						item.Duct.Parameters["StraightType2"] = "Scurve";
					}

					//-- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
					item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
					// No crossing is computed for this code; the node base stays on connector 0.
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
				}
				else if ((bECode == "0501"))//E_S_R_Curve
				{
					// Length here is the run to connector 2, not connector 1.
					result = true;
					// -- Data --
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					item.Duct.Parameters.set_Double("Length", length);

					// -- Elbow --
					item.Duct.Parameters["ElbowType"] = "RR";
					double distributeSize = dct.ShapeDatas.get_Double("SB");
					if (distributeSize < 1.0)
					{
						item.Duct.Parameters.set_Double("Distribution", 0);
					}
					else
					{
						item.Duct.Parameters.set_Double("Distribution", 2);
						item.Duct.Parameters.set_Double("DistributeSize", distributeSize);
					}
					// The angle is read before the connector vectors are reset, and it is applied
					// only after connector 1 has been given MajorVector.
					double angle = dct.ShapeDatas.GetDouble("RB", 90.0);

					// -- Straight --
					if (dct.ShapeDatas.get_Double("FGS") == 0)
					{
						item.Duct.Parameters["StraightType"] = "Hopper";
					}
					else
					{
						item.Duct.Parameters["StraightType"] = "Scurve";
					}
					//-- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
					item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
					//-- Node --
					item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, angle);

					CEQConnectItem connector = item.Facility.ConnectItems[0];
					Point point = connector.Point + connector.Vector;
					Line line = new Line(item.Facility.ConnectItems[0].Point, point);
					CEQConnectItem connector2 = item.Facility.ConnectItems[1];
					Point point2 = connector2.Point + connector2.Vector;
					Line line2 = new Line(item.Facility.ConnectItems[1].Point, point2);
					Line line3 = new Line();
					line.GetCrossPoint(line2, ref line3);
					item.Facility.NodeBasePoint = line3.S;

					// LengthX is the run from connector 0 along its own vector to the node
					// crossing, less half of WB. It needs the line3 found just above.
					double topB = dct.ShapeDatas.get_Double("WB");
					CEQConnectItem extend = fac.ConnectItems[0];
					Point p3 = extend.Point + extend.Vector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p3, line3.S);
					double distance = fac.ConnectItems[0].Point.Distance(p2);
					double length2 = Calc.Round(distance, 2) - topB * 0.5;
					item.Duct.Parameters.set_Double("LengthX", length2);

					// LengthY is measured the same way from connector 1 along its rotated vector,
					// less half of WA. CurveRadiusOfInside below uses the same distance and half
					// width.
					double topA = dct.ShapeDatas.get_Double("WA");
					CEQConnectItem extend2 = fac.ConnectItems[1];
					Point p4 = extend2.Point + extend2.Vector;
					p2 = Line.Project(fac.ConnectItems[1].Point, p4, line3.S);
					distance = fac.ConnectItems[1].Point.Distance(p2);
					double halfWidth = topA * 0.5;
					double length3 = Calc.Round(distance, 2) - halfWidth;
					item.Duct.Parameters.set_Double("LengthY", length3);

					double length4 = Calc.Round(distance, 2) - halfWidth;
					item.Duct.Parameters.set_Double("CurveRadiusOfInside", length4);
				}
				else if ((bECode == "0505") || (bECode == "0506") || (bECode == "0507"))
				{
					// Length is the full run to connector 2. LengthX and LengthY are runs to
					// connector 1 along the Major and Minor vectors, less half of WB and half of
					// WA.
					result = true;
					// -- Data --
					double topA = item.Duct.ShapeDatas.get_Double("WA");
					double topB = item.Duct.ShapeDatas.get_Double("WB");

					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					item.Duct.Parameters.set_Double("Length", length);

					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topB * 0.5;
					item.Duct.Parameters.set_Double("LengthX", length);

					p1 = fac.ConnectItems[0].Point + fac.MinorVector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topA * 0.5;
					item.Duct.Parameters.set_Double("LengthY", length);

					// 0505 copies LX and LY as LengthCX and LengthCY, 0506 copies RIB as the
					// inside radius, and 0507 sets only the elbow type.
					if (item.BECode == "0505")
					{
						item.Duct.Parameters["ElbowType2"] = "SR";
						item.Duct.Parameters.set_Double("LengthCX", item.Duct.ShapeDatas.get_Double("LX"));
						item.Duct.Parameters.set_Double("LengthCY", item.Duct.ShapeDatas.get_Double("LY"));
					}
					else if (item.BECode ==  "0506")
					{
						item.Duct.Parameters["ElbowType2"] = "RR";
						item.Duct.Parameters.set_Double("CurveRadiusOfInside", item.Duct.ShapeDatas.get_Double("RIB"));
					}
					else
					{
						item.Duct.Parameters["ElbowType2"] = "LR";
					}

					//-- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					// Connector 1 points along MinorVector, so the node base becomes the crossing
					// of the main axis with that side axis.
					item.Facility.ConnectItems[1].Vector = item.Facility.MinorVector;
					item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
					//-- Node --
					CEQConnectItem connector = item.Facility.ConnectItems[0];
					Point point = connector.Point + connector.Vector;
					Line line = new Line(item.Facility.ConnectItems[0].Point, point);
					CEQConnectItem connector2 = item.Facility.ConnectItems[1];
					Point point2 = connector2.Point + connector2.Vector;
					Line line2 = new Line(item.Facility.ConnectItems[1].Point, point2);
					Line line3 = new Line();
					line.GetCrossPoint(line2, ref line3);
					item.Facility.NodeBasePoint = line3.S;
				}
				else if ((bECode == "0504") || (bECode == "0512"))//E_FiveT
				{
					// Unlike the other branches, Length here adds half of WB to the run to
					// connector 1 instead of subtracting it. Example: a run of 500 with WB 200
					// gives 600.
					result = true;
					// -- Data --
					double topA = dct.ShapeDatas.get_Double("WA");
					double topB = dct.ShapeDatas.get_Double("WB");

					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) + topB * 0.5;
					item.Duct.Parameters.set_Double("Length", length);

					// Connector 1's minor-axis run is stored as LengthY2 and connector 2's as
					// LengthY1; both are less half of WA.
					p1 = fac.ConnectItems[0].Point + fac.MinorVector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topA * 0.5;
					item.Duct.Parameters.set_Double("LengthY2", length);

					p1 = fac.ConnectItems[0].Point + fac.MinorVector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[2].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topA * 0.5;
					item.Duct.Parameters.set_Double("LengthY1", length);

					//-- Elbow --
					if (item.BECode == "0504")
					{
						item.Duct.Parameters["ElbowType2"] = "RR";
					}
					else
					{
						item.Duct.Parameters["ElbowType2"] = "SR";
						// For 0512, each inside radius is the smaller of that side's LX and LY;
						// CurveRadiusOfInside2 comes from side B and CurveRadiusOfInside1 from
						// side C.
						double lx1 = dct.ShapeDatas.get_Double("LXB");
						double ly1 = dct.ShapeDatas.get_Double("LYB");
						double lx2 = dct.ShapeDatas.get_Double("LXC");
						double ly2 = dct.ShapeDatas.get_Double("LYC");
						double length1 = System.Math.Min(lx1, ly1);
						double length2 = System.Math.Min(lx2, ly2);
						item.Duct.Parameters["CurveRadiusOfInside2"] = length1.ToString();
						item.Duct.Parameters["CurveRadiusOfInside1"] = length2.ToString();
					}

					//-- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					// Connectors 1 and 2 point to opposite sides along MinorVector, and the node
					// base is found from connectors 0 and 1 only.
					item.Facility.ConnectItems[1].Vector = item.Facility.MinorVector;
					Point vector2 = -item.Facility.MinorVector;
					item.Facility.ConnectItems[2].Vector = vector2;

					CEQConnectItem connector = item.Facility.ConnectItems[0];
					Point point = connector.Point + connector.Vector;
					Line line = new Line(item.Facility.ConnectItems[0].Point, point);
					CEQConnectItem connector2 = item.Facility.ConnectItems[1];
					Point point2 = connector2.Point + connector2.Vector;
					Line line2 = new Line(item.Facility.ConnectItems[1].Point, point2);
					Line line3 = new Line();
					line.GetCrossPoint(line2, ref line3);
					item.Facility.NodeBasePoint = line3.S;

				}
				else if ((bECode == "0503"))//E_S_F_Curve
				{
					// The heights HA and HB are used instead of widths: LengthX uses HB along
					// MajorVector, and LengthZ uses HA along NormalVector.
					result = true;
					// -- Data --
					double topA = dct.ShapeDatas.get_Double("HA");
					double topB = dct.ShapeDatas.get_Double("HB");

					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topB * 0.5;
					item.Duct.Parameters.set_Double("LengthX", length);

					p1 = fac.ConnectItems[0].Point + fac.NormalVector;
					p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					length = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2) - topA * 0.5;
					item.Duct.Parameters.set_Double("LengthZ", length);

					double distributeSize = dct.ShapeDatas.get_Double("SB");
					if (distributeSize < 1.0)
					{
						item.Duct.Parameters.set_Double("Distribution", 0);
					}
					else
					{
						item.Duct.Parameters.set_Double("Distribution", 2);
						item.Duct.Parameters.set_Double("DistributeSize", distributeSize);
					}
					//-- Straight --
					if (dct.ShapeDatas.get_Double("FGS") == 0)
					{
						item.Duct.Parameters["StraightType"] = "Hopper";
					}
					else
					{
						item.Duct.Parameters["StraightType"] = "Scurve";
					}

					//-- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
					// p2 is connector 1's foot on the normal axis, so the sign of its offset along
					// NormalVector picks connector 1's direction. Connector 2 stays along
					// MajorVector.
					Point vector2 = p2 - fac.ConnectItems[0].Point;
					if (vector2.ComponentsOfVector(fac.NormalVector) < 0)
					{
						Point cVector3 = -fac.NormalVector;
						item.Facility.ConnectItems[1].Vector = cVector3;
					}
					else
					{
						item.Facility.ConnectItems[1].Vector = fac.NormalVector;
					}

					CEQConnectItem connector = item.Facility.ConnectItems[0];
					Point point = connector.Point + connector.Vector;
					Line line = new Line(item.Facility.ConnectItems[0].Point, point);
					CEQConnectItem connector2 = item.Facility.ConnectItems[1];
					Point point2 = connector2.Point + connector2.Vector;
					Line line2 = new Line(item.Facility.ConnectItems[1].Point, point2);
					Line line3 = new Line();
					line.GetCrossPoint(line2, ref line3);
					item.Facility.NodeBasePoint = line3.S;
				}
				else if ((bECode == "0401"))//E_Curve
				{
					// WA is split into three distribution sizes: SD, SB and the remainder.
					// Example: WA 900, SD 200 and SB 300 give 200, 300 and 400. Both curvatures
					// are fixed at 1.0.
					result = true;
					// -- Data --
					double topA = dct.ShapeDatas.get_Double("WA");
					double distA = dct.ShapeDatas.get_Double("SD");
					double distB = dct.ShapeDatas.get_Double("SB");
					item.Duct.Parameters.set_Double("Curvature1", 1.0);
					item.Duct.Parameters.set_Double("Curvature2", 1.0);
					item.Duct.Parameters.set_Double("Distribution", 2);
					item.Duct.Parameters.set_Double("DistributeSize1", distA);
					item.Duct.Parameters.set_Double("DistributeSize2", distB);
					item.Duct.Parameters.set_Double("DistributeSize3", topA - distA - distB);
					item.Duct.Parameters.set_Point("DirectionVector", item.Facility.MinorVector);
					double angle1 = dct.ShapeDatas.GetDouble("RB", 90.0);
					double angle2 = dct.ShapeDatas.GetDouble("RD", 90.0);

					// -- Straight --
					if (dct.ShapeDatas.get_Double("FGS") == 0)
					{
						item.Duct.Parameters["StraightType"] = "Hopper";
					}
					else
					{
						item.Duct.Parameters["StraightType"] = "Scurve";
					}

					//-- Facility --
					Point vector = item.Facility.MajorVector * -1.0;
					// Four connectors: 1 is turned by +RB, 3 by -RD, and 2 stays along
					// MajorVector. The node base is the crossing of the axes of connectors 0 and
					// 1.
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
					item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
					item.Facility.ConnectItems[3].Vector = item.Facility.MajorVector;
					item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, angle1);
					item.Facility.ConnectItems[3].Vector.RotateV(item.Facility.NormalVector, angle2 * -1.0);

					CEQConnectItem connector = item.Facility.ConnectItems[0];
					Point point = connector.Point + connector.Vector;
					Line line = new Line(item.Facility.ConnectItems[0].Point, point);
					CEQConnectItem connector2 = item.Facility.ConnectItems[1];
					Point point2 = connector2.Point + connector2.Vector;
					Line line2 = new Line(item.Facility.ConnectItems[1].Point, point2);
					Line line3 = new Line();
					line.GetCrossPoint(line2, ref line3);
					item.Facility.NodeBasePoint = line3.S;
				}
				else if ((bECode == "0706") || (bECode == "0707") || (bECode == "0708"))//E_Hopper
				{
					// Length is the axial run to connector 1, and Tumor starts as WA minus WB.
					result = true;
					// -- Data --
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double round = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					item.Duct.Parameters.set_Double("Length", round);
					double totalA = dct.ShapeDatas.get_Double("WA");
					double totalB = totalA - dct.ShapeDatas.get_Double("WB");

					// OneSide needs connector 1 to sit off the main axis, with that offset not
					// parallel to NormalVector and the code not 0708. Every other case halves the
					// difference and uses Both. Example: WA 600 and WB 400 give Tumor 200 for
					// OneSide or 100 for Both.
					Point vector2 = p2 - fac.ConnectItems[1].Point;
					if (!p2.IsNear(fac.ConnectItems[1].Point) && 
						!vector2.IsParallel(fac.NormalVector) && item.BECode != "0708")
					{
						item.Duct.Parameters.set_String("BumpHopperType", "OneSide");
					}
					else
					{
						totalB *= 0.5;
						item.Duct.Parameters.set_String("BumpHopperType", "Both");
					}
					item.Duct.Parameters.set_Double("Tumor", totalB);
					item.Duct.Parameters.set_Point("DirectionVector", item.Facility.MinorVector);
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				}
				else if ((bECode == "0709") || (bECode == "0710") || (bECode == "1805"))//E_Cross
				{
					// Only the node base and connector 0's direction are set. These codes are also
					// left out of the T16 step.
					result = true;
					// -- Facility --
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
				}
				else if ((bECode == "0803"))//R_Wye
				{
					// Tumor is WA minus DB with no halving, and no hopper type is written.
					result = true;
					// -- Data --
					Point p1 = fac.ConnectItems[0].Point + fac.MajorVector;
					Point p2 = Line.Project(fac.ConnectItems[0].Point, p1, fac.ConnectItems[1].Point);
					double round = Calc.Round(fac.ConnectItems[0].Point.Distance(p2), 2);
					item.Duct.Parameters.set_Double("Length", round);
					double totalA = dct.ShapeDatas.get_Double("WA");
					double totalB = totalA - dct.ShapeDatas.get_Double("DB");
					item.Duct.Parameters.set_Double("Tumor", totalB);
					item.Duct.Parameters.set_Point("DirectionVector", item.Facility.MinorVector);
					item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
					Point vector = item.Facility.MajorVector * -1.0;
					item.Facility.ConnectItems[0].Vector = vector;
					item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				}
				else if ((bECode == "0402") || (bECode == "0403") || (bECode == "0404"))
				{
					// These codes are accepted without writing anything, and they are excluded
					// from the T16 step below.
					result = true;
				}
			}
			// T16 is set to true when Thickness2 is at least 1.5, or near it by Calc.IsNearValue,
			// and below 5.0. Example: 1.6 sets it, while 1.2 and 5.0 leave it untouched. The flag
			// is never cleared here.
			if (result &&
				(bECode != "0709") && (bECode != "0710") && (bECode != "1805") &&
				(bECode != "0402") && (bECode != "0403") && (bECode != "0404"))
			{
				if(dct.Thickness2 > 1.5 || Calc.IsNearValue(dct.Thickness2,1.5) )
				{
					if(dct.Thickness2 < 5.0 )
					{
						dct.Parameters["T16"] = "true";
					}
				}
			}
			return result;
		}
	}
}
