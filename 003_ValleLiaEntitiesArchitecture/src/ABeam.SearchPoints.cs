using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam
	{
		/// <summary>
		/// Snap points and lines of the beam: the named points its GetParameter reads back (the
		/// centre and corners of the upper and lower faces and the bend corners), the cover
		/// corners while the cover shows in that viewport, and on a straight beam the edge lines
		/// whose points the get_OnLine*Point helpers give (from ratio 0 to 1).
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints result = new SearchPoints();
			result.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
			result.AddPoint("LeftPointOfLower", this.LeftPointOfLower, drawingSurface);
			result.AddPoint("RightPointOfLower", this.RightPointOfLower, drawingSurface);
			result.AddPoint("TopPointOfLower", this.TopPointOfLower, drawingSurface);
			result.AddPoint("BottomPointOfLower", this.BottomPointOfLower, drawingSurface);
			result.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
			result.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
			result.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
			result.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
			result.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
			result.AddPoint("LeftPointOfUpper", this.LeftPointOfUpper, drawingSurface);
			result.AddPoint("RightPointOfUpper", this.RightPointOfUpper, drawingSurface);
			result.AddPoint("TopPointOfUpper", this.TopPointOfUpper, drawingSurface);
			result.AddPoint("BottomPointOfUpper", this.BottomPointOfUpper, drawingSurface);
			result.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
			result.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
			result.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
			result.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
			result.AddPoint("LeftTopPointOfBend", this.LeftTopPointOfBend, drawingSurface);
			result.AddPoint("LeftBottomPointOfBend", this.LeftBottomPointOfBend, drawingSurface);
			result.AddPoint("RightTopPointOfBend", this.RightTopPointOfBend, drawingSurface);
			result.AddPoint("RightBottomPointOfBend", this.RightBottomPointOfBend, drawingSurface);
			if (this.IsResistCover && (drawingSurface == null || !this[drawingSurface.ViewportID]))
			{
				Point cover = new Point();
				foreach (string name in new string[] { "CoverRightTopPointOfUpper", "CoverRightTopPointOfLower", "CoverRightBottomPointOfLower", "CoverRightBottomPointOfUpper", "CoverLeftTopPointOfUpper", "CoverLeftTopPointOfLower", "CoverLeftBottomPointOfLower", "CoverLeftBottomPointOfUpper" })
				{
					if (this.GetCoverPoint(name, ref cover))
						result.AddPoint(name, cover, drawingSurface);
				}
			}
			if (!this.IsShapeArc())
			{
				result.AddOnLine("OnLineRightOfLower", new Line(this.get_OnLineRightOfLowerPoint(0.0), this.get_OnLineRightOfLowerPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineTopOfLower", new Line(this.get_OnLineTopOfLowerPoint(0.0), this.get_OnLineTopOfLowerPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineLeftOfLower", new Line(this.get_OnLineLeftOfLowerPoint(0.0), this.get_OnLineLeftOfLowerPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineBottomOfLower", new Line(this.get_OnLineBottomOfLowerPoint(0.0), this.get_OnLineBottomOfLowerPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineRightOfUpper", new Line(this.get_OnLineRightOfUpperPoint(0.0), this.get_OnLineRightOfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineTopOfUpper", new Line(this.get_OnLineTopOfUpperPoint(0.0), this.get_OnLineTopOfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineLeftOfUpper", new Line(this.get_OnLineLeftOfUpperPoint(0.0), this.get_OnLineLeftOfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineBottomOfUpper", new Line(this.get_OnLineBottomOfUpperPoint(0.0), this.get_OnLineBottomOfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineRightOfBend", new Line(this.get_OnLineRightOfBendPoint(0.0), this.get_OnLineRightOfBendPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineTopOfBend", new Line(this.get_OnLineTopOfBendPoint(0.0), this.get_OnLineTopOfBendPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineLeftOfBend", new Line(this.get_OnLineLeftOfBendPoint(0.0), this.get_OnLineLeftOfBendPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineBottomOfBend", new Line(this.get_OnLineBottomOfBendPoint(0.0), this.get_OnLineBottomOfBendPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineTop1", new Line(this.get_OnLineTop1Point(0.0), this.get_OnLineTop1Point(1.0)), drawingSurface);
				result.AddOnLine("OnLineTop2", new Line(this.get_OnLineTop2Point(0.0), this.get_OnLineTop2Point(1.0)), drawingSurface);
				result.AddOnLine("OnLineBottom1", new Line(this.get_OnLineBottom1Point(0.0), this.get_OnLineBottom1Point(1.0)), drawingSurface);
				result.AddOnLine("OnLineBottom2", new Line(this.get_OnLineBottom2Point(0.0), this.get_OnLineBottom2Point(1.0)), drawingSurface);
				result.AddOnLine("OnLineTop1OfUpper", new Line(this.get_OnLineTop1OfUpperPoint(0.0), this.get_OnLineTop1OfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineTop2OfUpper", new Line(this.get_OnLineTop2OfUpperPoint(0.0), this.get_OnLineTop2OfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineBottom1OfUpper", new Line(this.get_OnLineBottom1OfUpperPoint(0.0), this.get_OnLineBottom1OfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineBottom2OfUpper", new Line(this.get_OnLineBottom2OfUpperPoint(0.0), this.get_OnLineBottom2OfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineRightBottom", new Line(this.get_OnLineRightBottomPoint(0.0), this.get_OnLineRightBottomPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineRightTop", new Line(this.get_OnLineRightTopPoint(0.0), this.get_OnLineRightTopPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineLeftTop", new Line(this.get_OnLineLeftTopPoint(0.0), this.get_OnLineLeftTopPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineLeftBottom", new Line(this.get_OnLineLeftBottomPoint(0.0), this.get_OnLineLeftBottomPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineCenterOfUpper", new Line(this.get_OnLineCenterOfUpperPoint(0.0), this.get_OnLineCenterOfUpperPoint(1.0)), drawingSurface);
				result.AddOnLine("OnLineCenterOfLower", new Line(this.get_OnLineCenterOfLowerPoint(0.0), this.get_OnLineCenterOfLowerPoint(1.0)), drawingSurface);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Point at the ratio read from the first bracketed parameter of name, along the beam line
		/// that prmName names, as text. A name the beam has no line for gives an empty string.
		/// </summary>
		private string GetParameterOfSerchOnLinePoint(string name, string prmName)
		{
			double ratio = StringConvert.GetParameterBracketToDouble(name, 0);
			Point p;
			switch (prmName)
			{
				case "OnLineRightOfLower": p = this.get_OnLineRightOfLowerPoint(ratio); break;
				case "OnLineTopOfLower": p = this.get_OnLineTopOfLowerPoint(ratio); break;
				case "OnLineLeftOfLower": p = this.get_OnLineLeftOfLowerPoint(ratio); break;
				case "OnLineBottomOfLower": p = this.get_OnLineBottomOfLowerPoint(ratio); break;
				case "OnLineRightOfUpper": p = this.get_OnLineRightOfUpperPoint(ratio); break;
				case "OnLineTopOfUpper": p = this.get_OnLineTopOfUpperPoint(ratio); break;
				case "OnLineLeftOfUpper": p = this.get_OnLineLeftOfUpperPoint(ratio); break;
				case "OnLineBottomOfUpper": p = this.get_OnLineBottomOfUpperPoint(ratio); break;
				case "OnLineRightOfBend": p = this.get_OnLineRightOfBendPoint(ratio); break;
				case "OnLineTopOfBend": p = this.get_OnLineTopOfBendPoint(ratio); break;
				case "OnLineLeftOfBend": p = this.get_OnLineLeftOfBendPoint(ratio); break;
				case "OnLineBottomOfBend": p = this.get_OnLineBottomOfBendPoint(ratio); break;
				case "OnLineTop1": p = this.get_OnLineTop1Point(ratio); break;
				case "OnLineTop2": p = this.get_OnLineTop2Point(ratio); break;
				case "OnLineBottom1": p = this.get_OnLineBottom1Point(ratio); break;
				case "OnLineBottom2": p = this.get_OnLineBottom2Point(ratio); break;
				case "OnLineTop1OfUpper": p = this.get_OnLineTop1OfUpperPoint(ratio); break;
				case "OnLineTop2OfUpper": p = this.get_OnLineTop2OfUpperPoint(ratio); break;
				case "OnLineBottom1OfUpper": p = this.get_OnLineBottom1OfUpperPoint(ratio); break;
				case "OnLineBottom2OfUpper": p = this.get_OnLineBottom2OfUpperPoint(ratio); break;
				case "OnLineRightBottom": p = this.get_OnLineRightBottomPoint(ratio); break;
				case "OnLineRightTop": p = this.get_OnLineRightTopPoint(ratio); break;
				case "OnLineLeftTop": p = this.get_OnLineLeftTopPoint(ratio); break;
				case "OnLineLeftBottom": p = this.get_OnLineLeftBottomPoint(ratio); break;
				case "OnLineCenterOfUpper": p = this.get_OnLineCenterOfUpperPoint(ratio); break;
				case "OnLineCenterOfLower": p = this.get_OnLineCenterOfLowerPoint(ratio); break;
				default:
					// The H-steel inner and haunch level lines have no point helper on the beam.
					GC.KeepAlive(this);
					return "";
			}
			GC.KeepAlive(this);
			return p.ToString();
		}

		/// <summary>
		/// Point at a ratio along a vertical edge of the fire-resistant cover, as text: a name
		/// "OnLineCover" + corner + "OfUpper"/"OfLower" (for example "OnLineCoverRightTopOfUpper")
		/// runs from that corner of the cover at the upper face to the one at the lower face
		/// (GetCoverPoint). Other cover lines give an empty string.
		/// </summary>
		private string GetParameterOfSerchOnLineMeshPoint(string name, string prmName)
		{
			const string prefix = "OnLineCover";
			if (!prmName.StartsWith(prefix))
				return "";
			string corner = prmName.Substring(prefix.Length);
			string s, e;
			if (corner.EndsWith("OfUpper") || corner.EndsWith("OfLower"))
			{
				// A vertical cover edge at one corner: upper face to lower face.
				string c = corner.Substring(0, corner.Length - 7);
				s = "Cover" + c + "PointOfUpper";
				e = "Cover" + c + "PointOfLower";
			}
			else
			{
				return "";
			}
			Point ps = new Point(), pe = new Point();
			if (!this.GetCoverPoint(s, ref ps) || !this.GetCoverPoint(e, ref pe))
				return "";
			double ratio = StringConvert.GetParameterBracketToDouble(name, 0);
			Point p = Line.Lerp(ps, pe, ratio);
			GC.KeepAlive(this);
			return p.ToString();
		}

		/// <summary>
		/// Corner point of the fire-resistant cover named prmName ("Cover" + corner + "PointOf" +
		/// Upper/Lower), as text; an empty string for any other name.
		/// </summary>
		private string GetParameterOfSerchMeshPoint(string prmName)
		{
			Point p = new Point();
			if (!this.GetCoverPoint(prmName, ref p))
				return "";
			return p.ToString();
		}

		/// <summary>
		/// The cover wraps the two sides and the underside of the beam, not its top, which lies
		/// against the slab. A corner of the cover is the beam's own corner pushed out by the cover
		/// thickness away from the opposite side and, on the lower face, downward too. Without a
		/// cover the beam's own corner is given.
		/// </summary>
		private bool GetCoverPoint(string prmName, ref Point point)
		{
			bool right = prmName.StartsWith("CoverRight");
			if (!right && !prmName.StartsWith("CoverLeft"))
				return false;
			string rest = prmName.Substring(right ? 10 : 9);
			bool top = rest.StartsWith("Top");
			if (!top && !rest.StartsWith("Bottom"))
				return false;
			rest = rest.Substring(top ? 3 : 6);
			bool upper = rest == "PointOfUpper";
			if (!upper && rest != "PointOfLower")
				return false;

			Point corner, other, upperPoint, lowerPoint;
			if (right)
			{
				upperPoint = top ? this.RightTopPointOfUpper : this.RightBottomPointOfUpper;
				lowerPoint = top ? this.RightTopPointOfLower : this.RightBottomPointOfLower;
				other = upper ? (top ? this.RightBottomPointOfUpper : this.RightTopPointOfUpper)
							  : (top ? this.RightBottomPointOfLower : this.RightTopPointOfLower);
			}
			else
			{
				upperPoint = top ? this.LeftTopPointOfUpper : this.LeftBottomPointOfUpper;
				lowerPoint = top ? this.LeftTopPointOfLower : this.LeftBottomPointOfLower;
				other = upper ? (top ? this.LeftBottomPointOfUpper : this.LeftTopPointOfUpper)
							  : (top ? this.LeftBottomPointOfLower : this.LeftTopPointOfLower);
			}
			corner = upper ? upperPoint : lowerPoint;
			if (this.IsResistCover)
			{
				double t = this.ResistCoverThickness;
				corner = corner + (corner - other).UnitVector() * t;
				if (!upper)
					corner = corner + (lowerPoint - upperPoint).UnitVector() * t;
			}
			point = corner;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Adds the fire-resistant cover of one clipped piece of an H beam as a mesh, from the
		/// section points GetHTypePoints gives: along the beam the right end, the right haunch's
		/// straight and haunch points (when the piece holds that haunch), the left haunch and
		/// straight points (likewise) and the left end, each
		/// a 12-point covered outline followed by the 12-point steel outline. The ends join steel
		/// to cover; the cover's long faces join each covered outline to the next. A Rectangle
		/// cover takes only the four outer corners of each outline.
		/// </summary>
		protected void GetResistCoverPrimitive(PrimitiveList prims, IDrawingSurface drawingSurface, ViewportClipBox.ClipLineResult clipLineResult, bool isHideEntity)
		{
			if (!this.IsResistCover || this.Type != BeamType.HType)
				return;

			PointArray points;
			bool containsLeftHaunch = false, containsRightHaunch = false;
			unsafe
			{
				points = this.GetHTypePoints(clipLineResult, &containsLeftHaunch, &containsRightHaunch);
			}
			// Start of each 24-point section (covered then bare) in the order along the beam; the
			// haunch sections count only where the piece holds that end's haunch.
			System.Collections.Generic.List<int> sections = new System.Collections.Generic.List<int>();
			sections.Add(0);
			if (containsRightHaunch)
			{
				sections.Add(48);
				sections.Add(72);
			}
			if (containsLeftHaunch)
			{
				sections.Add(120);
				sections.Add(96);
			}
			sections.Add(24);
			// Corners of the outline kept by a Rectangle cover: top, top of lower, bottom of
			// lower, bottom.
			int[] corners = this.ResistCoverShape == ResistCoverSetting.Shape.HShape
				? new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }
				: new int[] { 0, 5, 6, 11 };
			short ring = (short)(corners.Length + 1);

			PointArray meshEdges = new PointArray();
			foreach (int section in sections)
			{
				// Covered outline, then steel outline, each closed by repeating its first point.
				for (int block = 0; block < 2; block++)
				{
					int first = section + block * 12;
					foreach (int c in corners)
						meshEdges.Add(points[first + c]);
					meshEdges.Add(points[first + corners[0]]);
				}
			}

			ValleLia.Primitives.Mesh mesh = new ValleLia.Primitives.Mesh();
			// A zero in a cover pen setting means the beam's own pen value.
			mesh.SetPenColor(this.ResistCoverColor == 0 ? this.PenColor : this.ResistCoverColor);
			mesh.SetPenWidth(this.ResistCoverWidth == 0 ? this.PenWidth : this.ResistCoverWidth);
			mesh.SetPenPattern(this.ResistCoverPattern == 0 ? this.PenPattern : this.ResistCoverPattern);
			mesh.SetHatchStyle(this.ResistCoverHatchStyleType);
			mesh.SetHatchPitch(this.ResistCoverHatchPitch);
			mesh.SetHatchWidth(this.ResistCoverHatchWidth);
			mesh.SetCGColor(this.CGColor);
			mesh.Paint = this.ResistCoverPaint;
			mesh.ShadingAlphaType = ValleLia.Tools.ShadingSettings.AlphaTypes.Alpha1;
			ValleLia.Math.Mesh shape = new ValleLia.Math.Mesh();
			mesh.Shape = shape;
			shape.AddVertex(meshEdges);

			ValleLia.Math.Mesh.FaceEdgeFlags visible = ValleLia.Math.Mesh.FaceEdgeFlags.Visible;
			ValleLia.Math.Mesh.FaceEdgeFlags invisible = ValleLia.Math.Mesh.FaceEdgeFlags.Invisible;
			short last = (short)((sections.Count - 1) * ring * 2);
			// Right end: steel outline to covered outline; left end wound the other way so it
			// faces outward.
			shape.AddStripFace(ring, 0, ring, visible, invisible, visible, visible, visible);
			shape.AddStripFace(last, (short)(last + ring), ring, invisible, visible, visible, visible, visible);
			for (int i = 0; i < sections.Count - 1; i++)
			{
				short cover = (short)(i * ring * 2);
				shape.AddStripFace(cover, (short)(cover + ring * 2), ring, invisible, invisible, invisible, invisible, invisible);
			}
			prims.Add(mesh);
			GC.KeepAlive(this);
		}
	}
}
